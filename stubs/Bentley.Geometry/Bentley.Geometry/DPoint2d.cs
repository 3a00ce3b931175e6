// Stand-in for Bentley.Geometry.DPoint2d (geometry library): a 2D point / size.
namespace Bentley.Geometry
{
    public struct DPoint2d
    {
        public double X;
        public double Y;

        public DPoint2d(double x, double y) { X = x; Y = y; }
        public double x { get { return X; } set { X = value; } }
        public double y { get { return Y; } set { Y = value; } }
        public double Distance(ref DPoint2d other) => System.Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));
        public void SubtractInPlace(ref DVector2d vector) { X -= vector.X; Y -= vector.Y; }

        public static DPoint2d Zero => new DPoint2d(0, 0);

        public static bool operator ==(DPoint2d a, DPoint2d b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(DPoint2d a, DPoint2d b) => !(a == b);
        public override bool Equals(object obj) => obj is DPoint2d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
        public override string ToString() => $"{X},{Y}";
    }
}
