// Stand-in for Bentley.UI.Controls.WinForms.EnterKeyImageListBox (Bentley UI controls): an image list box that reports
// the Enter key as a choice.
using System;
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms
{
    public class EnterKeyImageListBox : ImageListBox
    {
        public event EventHandler EnterPressed;

        protected override bool IsInputKey(Keys keyData) => keyData == Keys.Enter || base.IsInputKey(keyData);

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter) EnterPressed?.Invoke(this, EventArgs.Empty);
            base.OnKeyDown(e);
        }
    }
}
