// Stand-in for Bentley.UI.Controls.WinForms.GradientDisplayControl (Bentley UI controls library): previews a
// gradient made of key colours, at an angle, in a display mode.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms
{
    public class GradientDisplayControl : Control
    {
        List<GradientKeyColor> keys;

        public GradientDisplayMode DisplayMode { get; set; }
        public float GradientAngleDegrees { get; set; }
        public float GradientShift { get; set; }
        public IList<GradientKeyColor> GradientKeyColors => keys;

        public GradientDisplayControl(List<GradientKeyColor> keys, GradientDisplayMode mode, float angleDegrees, float shift)
        {
            SetGradientKeyColors(keys);
            DisplayMode = mode;
            GradientAngleDegrees = angleDegrees;
            GradientShift = shift;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        public void SetGradientKeyColors(List<GradientKeyColor> keys)
        {
            this.keys = keys.OrderBy(k => k.KeyLocation).ToList();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (keys.Count == 0 || Width < 1 || Height < 1) return;
            using (var brush = new LinearGradientBrush(ClientRectangle, Color.Black, Color.White, GradientAngleDegrees))
            {
                if (keys.Count > 1)
                {
                    var blend = new ColorBlend(keys.Count);
                    blend.Colors = keys.Select(k => k.KeyColor).ToArray();
                    blend.Positions = keys.Select(k => (float)k.KeyLocation).ToArray();
                    blend.Positions[0] = 0f;
                    blend.Positions[blend.Positions.Length - 1] = 1f;
                    brush.InterpolationColors = blend;
                }
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
        }
    }
}
