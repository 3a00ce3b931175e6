// Stand-in for Bentley.UI.Controls.WinForms.ImageComboBox (Bentley UI controls library): a combo box whose items may
// carry images; separators (SeparatorListBoxItem) are drawn as lines.
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms
{
    public class ImageComboBox : ComboBox
    {
        public ImageList ImageList { get; set; }

        public ImageComboBox() { DrawMode = DrawMode.OwnerDrawFixed; }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count) return;
            e.DrawBackground();
            var item = Items[e.Index];
            if (item is SeparatorListBoxItem)
            {
                int y = e.Bounds.Top + e.Bounds.Height / 2;
                e.Graphics.DrawLine(SystemPens.ControlDark, e.Bounds.Left, y, e.Bounds.Right, y);
                return;
            }
            TextRenderer.DrawText(e.Graphics, item.ToString(), e.Font, e.Bounds.Location, e.ForeColor);
        }
    }
}
