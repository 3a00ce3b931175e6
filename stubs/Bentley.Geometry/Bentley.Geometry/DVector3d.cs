// Stand-in for Bentley.Geometry.DVector3d (geometry library): a 3D vector with real arithmetic.
using System;

namespace Bentley.Geometry
{
    public struct DVector3d
    {
        public double X;
        public double Y;
        public double Z;

        public DVector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public DVector3d(double x, double y) : this(x, y, 0.0) { }
        /// <summary>The vector from start to end.</summary>
        public DVector3d(ref DPoint3d start, ref DPoint3d end) : this(end.X - start.X, end.Y - start.Y, end.Z - start.Z) { }

        /// <summary>The angle of the vector's projection in the XY plane, from the X axis.</summary>
        public Angle AngleXY => Angle.FromRadians(Math.Atan2(Y, X));
        /// <summary>The angle from the XY plane towards Z.</summary>
        public Angle AngleXYPlaneTowardsZ => Angle.FromRadians(Math.Atan2(Z, Math.Sqrt(X * X + Y * Y)));

        public static DVector3d Zero => new DVector3d(0, 0, 0);
        public static DVector3d UnitX => new DVector3d(1, 0, 0);
        public static DVector3d UnitY => new DVector3d(0, 1, 0);
        public static DVector3d UnitZ => new DVector3d(0, 0, 1);

        public static DVector3d FromXYZ(double x, double y, double z) => new DVector3d(x, y, z);

        public void Init(double x, double y, double z) { X = x; Y = y; Z = z; }
        public void Init(ref DPoint3d point) { X = point.X; Y = point.Y; Z = point.Z; }
        public void ScaleInPlace(double scale) { X *= scale; Y *= scale; Z *= scale; }
        public void NegateInPlace() { X = -X; Y = -Y; Z = -Z; }
        public void NormalizeInPlace() { this = Normalize(); }
        public void SubtractInPlace(ref DVector3d vector) { X -= vector.X; Y -= vector.Y; Z -= vector.Z; }
        /// <summary>The position vector of the point.</summary>
        public DVector3d(ref DPoint3d point) { X = point.X; Y = point.Y; Z = point.Z; }
        public void AddInPlace(ref DVector3d vector) { X += vector.X; Y += vector.Y; Z += vector.Z; }
        /// <summary>Sets this to the vector scaled.</summary>
        public void Scale(ref DVector3d vector, double scale) { this = vector * scale; }
        /// <summary>Sets this to the negated vector.</summary>
        public void Negate(ref DVector3d vector) { this = -vector; }
        /// <summary>The distance between the tips of the two vectors.</summary>
        public double Distance(ref DVector3d other) => (this - other).Magnitude;
        public double DotProduct(ref DVector3d other) => DotProduct(other);
        /// <summary>a x b scaled to length 1.</summary>
        public static DVector3d FromNormalizedCrossProduct(ref DVector3d a, ref DVector3d b) => a.CrossProduct(b).Normalize();
        /// <summary>The angle (0..pi) between this and the other vector.</summary>
        public Angle AngleTo(ref DVector3d other) => Angle.FromRadians(Math.Atan2(CrossProduct(other).Magnitude, DotProduct(other)));

        /// <summary>Lower-case names of X, Y, Z, as the native struct has them.</summary>
        public double x { get { return X; } set { X = value; } }
        public double y { get { return Y; } set { Y = value; } }
        public double z { get { return Z; } set { Z = value; } }

        /// <summary>Length r, turned by angleFromXY out of the XY plane and by angleInXY about Z from the X axis.</summary>
        public static DVector3d FromSpherical(double r, Angle angleFromXY, Angle angleInXY) =>
            new DVector3d(r * angleFromXY.Cos * angleInXY.Cos, r * angleFromXY.Cos * angleInXY.Sin, r * angleFromXY.Sin);

        /// <summary>True when both vectors lie on one line (same or opposite direction).</summary>
        public bool IsParallelOrOppositeTo(ref DVector3d other)
        {
            var c = CrossProduct(other);
            return c.Magnitude <= 1e-10 * Magnitude * other.Magnitude;
        }

        /// <summary>A vector used as the point at its tip.</summary>
        public static implicit operator DPoint3d(DVector3d v) => new DPoint3d(v.X, v.Y, v.Z);
        public DVector3d CrossProduct(ref DVector3d other) => CrossProduct(other);

        public double Magnitude => Math.Sqrt(X * X + Y * Y + Z * Z);

        public double DotProduct(DVector3d other) => X * other.X + Y * other.Y + Z * other.Z;

        public DVector3d CrossProduct(DVector3d other) =>
            new DVector3d(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);

        /// <summary>This vector scaled to length 1 (zero stays zero).</summary>
        public DVector3d Normalize()
        {
            var length = Magnitude;
            return length == 0 ? this : new DVector3d(X / length, Y / length, Z / length);
        }

        public static DVector3d FromCrossProduct(ref DVector3d a, ref DVector3d b) => a.CrossProduct(b);

        /// <summary>Sets this to a x b.</summary>
        public void CrossProduct(ref DVector3d a, ref DVector3d b) { this = a.CrossProduct(b); }

        /// <summary>Sets this to vector scaled to length 1; returns the original length.</summary>
        public double Normalize(ref DVector3d vector) { var length = vector.Magnitude; this = vector.Normalize(); return length; }

        /// <summary>Sets this to (target - origin) scaled to length 1; returns the distance.</summary>
        public double NormalizedDifferenceOf(ref DPoint3d target, ref DPoint3d origin) { var d = target - origin; return Normalize(ref d); }

        public static DVector3d operator +(DVector3d a, DVector3d b) => new DVector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static DVector3d operator -(DVector3d a, DVector3d b) => new DVector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static DVector3d operator -(DVector3d a) => new DVector3d(-a.X, -a.Y, -a.Z);
        public static DVector3d operator *(DVector3d a, double s) => new DVector3d(a.X * s, a.Y * s, a.Z * s);
        public static DVector3d operator *(double s, DVector3d a) => a * s;
        public static bool operator ==(DVector3d a, DVector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(DVector3d a, DVector3d b) => !(a == b);
        public override bool Equals(object obj) => obj is DVector3d v && v == this;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => $"{X},{Y},{Z}";
    }
}
