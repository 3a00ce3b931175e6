// Stand-in for Bentley.UI.Controls.WinForms.ImageListBox (Bentley UI controls library): a list box drawing each
// ImageListBoxItem with its image from ImageList, and separators as lines.
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms
{
    public class ImageListBox : ListBox
    {
        public ImageList ImageList { get; set; }
        public bool EnableMouseTracking { get; set; }

        public ImageListBox() { DrawMode = DrawMode.OwnerDrawFixed; }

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
            int x = e.Bounds.Left;
            var listItem = item as ImageListBoxItem;
            if (ImageList != null && listItem != null && listItem.ImageIndex >= 0 && listItem.ImageIndex < ImageList.Images.Count)
                e.Graphics.DrawImage(ImageList.Images[listItem.ImageIndex], x, e.Bounds.Top);
            if (ImageList != null) x += ImageList.ImageSize.Width + 2;
            TextRenderer.DrawText(e.Graphics, item.ToString(), e.Font, new Point(x, e.Bounds.Top), e.ForeColor);
            e.DrawFocusRectangle();
        }
    }
}
