// Stand-in for Bentley.UI.Controls.WinForms.ColorDisplay (Bentley UI controls library): a swatch showing one colour.
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms
{
    public class ColorDisplay : Control
    {
        Color color;
        Bitmap bitmap;

        public ColorDisplay(Color color)
        {
            this.color = color;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        public Color Color
        {
            get { return color; }
            set { color = value; CreateBitmap(); Invalidate(); }
        }

        public Bitmap CreateBitmap()
        {
            var size = new Size(System.Math.Max(1, ClientSize.Width), System.Math.Max(1, ClientSize.Height));
            var created = new Bitmap(size.Width, size.Height);
            using (var g = Graphics.FromImage(created))
            using (var brush = new SolidBrush(color))
            {
                g.FillRectangle(brush, 0, 0, size.Width, size.Height);
                g.DrawRectangle(Pens.Gray, 0, 0, size.Width - 1, size.Height - 1);
            }
            bitmap?.Dispose();
            return bitmap = created;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (bitmap == null) CreateBitmap();
            e.Graphics.DrawImageUnscaled(bitmap, 0, 0);
        }
    }
}
