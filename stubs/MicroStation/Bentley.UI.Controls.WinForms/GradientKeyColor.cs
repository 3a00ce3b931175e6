// Stand-in for Bentley.UI.Controls.WinForms.GradientKeyColor (Bentley UI controls library): one key of a colour
// gradient: its colour, its location 0..1 along the gradient, its index, and the colour book entry it came from.
using System.Drawing;

namespace Bentley.UI.Controls.WinForms
{
    public class GradientKeyColor
    {
        public Color KeyColor { get; set; }
        public double KeyLocation { get; set; }
        public int KeyIndex { get; set; }
        public bool ReadOnly { get; set; }
        public string ColorName { get; set; }
        public string ColorBookName { get; set; }

        public GradientKeyColor(Color keyColor, double keyLocation, int keyIndex)
        {
            KeyColor = keyColor;
            KeyLocation = keyLocation;
            KeyIndex = keyIndex;
        }

        public GradientKeyColor Clone() => (GradientKeyColor)MemberwiseClone();
    }
}
