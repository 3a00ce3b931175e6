// Stand-in for Bentley.Internal.MicroStation.Color (MicroStation host API): a colour, convertible to and from
// System.Drawing.Color, with the colour that best contrasts with it (for text drawn on it).
namespace Bentley.Internal.MicroStation
{
    public class Color
    {
        readonly System.Drawing.Color color;

        public Color(System.Drawing.Color color) { this.color = color; }

        /// <summary>Black on light colours, white on dark ones (by perceived luminance).</summary>
        public Color GetBestContrastColor()
        {
            double luminance = 0.299 * color.R + 0.587 * color.G + 0.114 * color.B;
            return new Color(luminance >= 128 ? System.Drawing.Color.Black : System.Drawing.Color.White);
        }

        public static implicit operator System.Drawing.Color(Color color) => color.color;
        public static implicit operator Color(System.Drawing.Color color) => new Color(color);
    }
}
