// Stand-in for Bentley.MicroStation.Text.RunProperties (MicroStation text API): the character properties of a run of
// a text block: font, size (x = width, y = height, UORs), italics and slant angle (radians), colour index, text style.
using Bentley.Geometry;
using Bentley.Internal.MicroStation;

namespace Bentley.MicroStation.Text
{
    public class RunProperties
    {
        double width, height;

        public MstnFont font { get; set; }
        public bool Italics { get; set; }
        public double slantangle { get; set; }
        public int color { get; set; }
        public int TextStyleID { get; set; }

        public RunProperties(MstnFont font, double width, double height)
        {
            this.font = font;
            this.width = width;
            this.height = height;
        }

        public void GetScale(ref DPoint2d scale) => scale = new DPoint2d(width, height);

        public void SetScale(ref DPoint2d scale)
        {
            width = scale.X;
            height = scale.Y;
        }

        public RunProperties Clone() => (RunProperties)MemberwiseClone();
    }
}
