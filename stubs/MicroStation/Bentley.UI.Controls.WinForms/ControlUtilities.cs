// Stand-in for Bentley.UI.Controls.WinForms.ControlUtilities (Bentley UI controls library): layout helpers.
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms
{
    public static class ControlUtilities
    {
        /// <summary>Fixes a control's width (its height stays free).</summary>
        public static void SetFixedWidth(Control control, int width)
        {
            control.MinimumSize = new Size(width, 0);
            control.MaximumSize = new Size(width, 0);
            control.Width = width;
        }
    }
}
