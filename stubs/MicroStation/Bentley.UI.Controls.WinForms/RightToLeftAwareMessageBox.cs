// Stand-in for Bentley.UI.Controls.WinForms.RightToLeftAwareMessageBox (Bentley UI controls): a message box that follows
// the reading direction of the UI culture. The host stand-in has no screen to answer it: the message is written to the
// output and the default answer (OK) returned.
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms
{
    public static class RightToLeftAwareMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            System.Console.WriteLine("[" + icon + "] " + caption + ": " + text);
            return buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel ? DialogResult.Yes : DialogResult.OK;
        }

        public static DialogResult Show(string text, string caption) => Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
    }
}
