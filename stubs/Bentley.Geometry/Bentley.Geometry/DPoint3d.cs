// Stand-in for Bentley.Geometry.DPoint3d (geometry library): a 3D point with real arithmetic.
using System;

namespace Bentley.Geometry
{
    public struct DPoint3d
    {
        public double X;
        public double Y;
        public double Z;

        /// <summary>Lower-case names of X, Y, Z, as the native struct has them.</summary>
        public double x { get { return X; } set { X = value; } }
        public double y { get { return Y; } set { Y = value; } }
        public double z { get { return Z; } set { Z = value; } }

        public DPoint3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public DPoint3d(double x, double y) : this(x, y, 0.0) { }

        public static DPoint3d Zero => new DPoint3d(0, 0, 0);
        public static DPoint3d UnitZ => new DPoint3d(0, 0, 1);

        /// <summary>This = a + fraction * (b - a).</summary>
        public void Interpolate(ref DPoint3d a, double fraction, ref DPoint3d b) =>
            this = new DPoint3d(a.X + fraction * (b.X - a.X), a.Y + fraction * (b.Y - a.Y), a.Z + fraction * (b.Z - a.Z));

        /// <summary>This = origin + scale * vector.</summary>
        public void SumOf(ref DPoint3d origin, ref DVector3d vector, double scale) =>
            this = new DPoint3d(origin.X + scale * vector.X, origin.Y + scale * vector.Y, origin.Z + scale * vector.Z);

        /// <summary>Whether every coordinate is within tolerance of the other's.</summary>
        public bool IsEqual(ref DPoint3d other, double tolerance) =>
            Math.Abs(X - other.X) <= tolerance && Math.Abs(Y - other.Y) <= tolerance && Math.Abs(Z - other.Z) <= tolerance;

        public static DPoint3d FromXYZ(double x, double y, double z) => new DPoint3d(x, y, z);

        public void Init(double x, double y, double z) { X = x; Y = y; Z = z; }
        public void Init(ref DPoint3d point) { X = point.X; Y = point.Y; Z = point.Z; }
        public void Init(ref DVector3d vector) { X = vector.X; Y = vector.Y; Z = vector.Z; }
        public void AddInPlace(ref DVector3d vector) { X += vector.X; Y += vector.Y; Z += vector.Z; }
        public void ScaleInPlace(double scale) { X *= scale; Y *= scale; Z *= scale; }

        /// <summary>The point at radius and angle about Z, at height z.</summary>
        public static DPoint3d FromCylindrical(double radius, Angle angle, double z) =>
            new DPoint3d(radius * angle.Cos, radius * angle.Sin, z);

        /// <summary>origin + DVector3d.FromSpherical(r, angleFromXY, angleInXY)</summary>
        public static DPoint3d FromSphericalOffset(ref DPoint3d origin, double r, Angle angleFromXY, Angle angleInXY) =>
            origin + DVector3d.FromSpherical(r, angleFromXY, angleInXY);

        /// <summary>a * scaleA + b * scaleB</summary>
        public static DPoint3d FromSumOf(ref DPoint3d a, double scaleA, ref DPoint3d b, double scaleB) =>
            new DPoint3d(a.X * scaleA + b.X * scaleB, a.Y * scaleA + b.Y * scaleB, a.Z * scaleA + b.Z * scaleB);

        /// <summary>origin + vector</summary>
        public static DPoint3d FromSumOf(ref DPoint3d origin, ref DVector3d vector) =>
            new DPoint3d(origin.X + vector.X, origin.Y + vector.Y, origin.Z + vector.Z);

        /// <summary>origin + vector * scale</summary>
        public static DPoint3d FromSumOf(ref DPoint3d origin, ref DVector3d vector, double scale) =>
            new DPoint3d(origin.X + vector.X * scale, origin.Y + vector.Y * scale, origin.Z + vector.Z * scale);

        public double Distance(ref DPoint3d other) => Distance(other);
        public double DistanceSquared(ref DPoint3d other) => (X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y) + (Z - other.Z) * (Z - other.Z);
        /// <summary>Distance from the origin.</summary>
        public double Magnitude => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool IsEqual(ref DPoint3d other) => X == other.X && Y == other.Y && Z == other.Z;
        public double Distance(DPoint3d other) => Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y) + (Z - other.Z) * (Z - other.Z));

        public static DPoint3d operator +(DPoint3d a, DVector3d v) => new DPoint3d(a.X + v.X, a.Y + v.Y, a.Z + v.Z);
        public static DPoint3d operator -(DPoint3d a, DVector3d v) => new DPoint3d(a.X - v.X, a.Y - v.Y, a.Z - v.Z);
        public static DVector3d operator -(DPoint3d a, DPoint3d b) => new DVector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static bool operator ==(DPoint3d a, DPoint3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(DPoint3d a, DPoint3d b) => !(a == b);
        public override bool Equals(object obj) => obj is DPoint3d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => $"{X},{Y},{Z}";
    }
}
