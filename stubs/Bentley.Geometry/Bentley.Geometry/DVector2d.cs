// Stand-in for Bentley.Geometry.DVector2d (geometry library): a 2D vector.
namespace Bentley.Geometry
{
    public struct DVector2d
    {
        public double X;
        public double Y;

        public DVector2d(double x, double y) { X = x; Y = y; }

        public static DVector2d FromXY(double x, double y) => new DVector2d(x, y);

        /// <summary>The vector from the origin to the point.</summary>
        public void Init(ref DPoint2d point) { X = point.X; Y = point.Y; }
    }
}
