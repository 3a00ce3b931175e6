// Stand-in for Bentley.Internal.MicroStation.Elements.GradientKeyColor (MicroStation host API): a key colour of an
// element's gradient fill, at a location 0..1.
using System.Drawing;

namespace Bentley.Internal.MicroStation.Elements
{
    public class GradientKeyColor : ElementColor
    {
        public double Location { get; set; }
        public int Red => RGB.R;
        public int Green => RGB.G;
        public int Blue => RGB.B;

        public GradientKeyColor(double location, byte red, byte green, byte blue)
        {
            Location = location;
            Type = ColorType.True;
            RGB = System.Drawing.Color.FromArgb(red, green, blue);
        }
    }
}
