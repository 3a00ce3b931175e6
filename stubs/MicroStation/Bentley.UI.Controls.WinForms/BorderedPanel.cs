// Stand-in for Bentley.UI.Controls.WinForms.BorderedPanel (Bentley UI controls library): a panel drawing a one-pixel
// border whose four sides may have their own colours.
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms
{
    public class BorderedPanel : Panel
    {
        public Color BorderTopColor { get; set; } = SystemColors.ControlDark;
        public Color BorderLeftColor { get; set; } = SystemColors.ControlDark;
        public Color BorderRightColor { get; set; } = SystemColors.ControlDark;
        public Color BorderBottomColor { get; set; } = SystemColors.ControlDark;

        public Color BorderColor
        {
            get { return BorderTopColor; }
            set { BorderTopColor = BorderLeftColor = BorderRightColor = BorderBottomColor = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int r = Width - 1, b = Height - 1;
            using (var pen = new Pen(BorderTopColor)) e.Graphics.DrawLine(pen, 0, 0, r, 0);
            using (var pen = new Pen(BorderLeftColor)) e.Graphics.DrawLine(pen, 0, 0, 0, b);
            using (var pen = new Pen(BorderRightColor)) e.Graphics.DrawLine(pen, r, 0, r, b);
            using (var pen = new Pen(BorderBottomColor)) e.Graphics.DrawLine(pen, 0, b, r, b);
        }
    }
}
