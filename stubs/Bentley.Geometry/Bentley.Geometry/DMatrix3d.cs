// Stand-in for Bentley.Geometry.DMatrix3d (geometry library): a 3x3 matrix with real arithmetic (rows X, Y, Z;
// a point or vector is a column that the matrix multiplies from the left).
using System;

namespace Bentley.Geometry
{
    public struct DMatrix3d
    {
        public double XX, XY, XZ, YX, YY, YZ, ZX, ZY, ZZ;

        public static DMatrix3d Zero => new DMatrix3d();
        public static DMatrix3d Identity { get { var m = new DMatrix3d(); m.InitIdentity(); return m; } }

        /// <summary>The diagonal matrix with entries x, y, z.</summary>
        public DMatrix3d(double x, double y, double z) : this() { XX = x; YY = y; ZZ = z; }

        /// <summary>Rotation by angle about the axis of index 0 (X), 1 (Y) or 2 (Z).</summary>
        public void InitRotation(int axisIndex, Angle angle)
        {
            var axis = axisIndex == 0 ? DVector3d.UnitX : axisIndex == 1 ? DVector3d.UnitY : DVector3d.UnitZ;
            InitRotation(ref axis, angle);
        }

        /// <summary>Columns: xVector normalized, the part of zVector square to it as Z, Y = Z x X.</summary>
        public void InitFrom2Vectors(ref DVector3d xVector, ref DVector3d zVector)
        {
            var x = xVector.Normalize();
            var z = (zVector - x * x.DotProduct(zVector)).Normalize();
            var y = z.CrossProduct(x);
            InitColumns(ref x, ref y, ref z);
        }

        public void InitIdentity()
        {
            this = new DMatrix3d { XX = 1, YY = 1, ZZ = 1 };
        }

        public DVector3d GetColumn(int index) =>
            index == 0 ? new DVector3d(XX, YX, ZX) : index == 1 ? new DVector3d(XY, YY, ZY) : new DVector3d(XZ, YZ, ZZ);

        public DVector3d ColumnX => GetColumn(0);
        public DVector3d ColumnY => GetColumn(1);
        public DVector3d ColumnZ => GetColumn(2);
        public void TransposeInPlace()
        {
            var x = RowX; var y = RowY; var z = RowZ;
            InitColumns(ref x, ref y, ref z);
        }

        public DVector3d RowX => new DVector3d(XX, XY, XZ);
        public DVector3d RowY => new DVector3d(YX, YY, YZ);
        public DVector3d RowZ => new DVector3d(ZX, ZY, ZZ);

        public void InitRows(ref DVector3d x, ref DVector3d y, ref DVector3d z)
        {
            XX = x.X; XY = x.Y; XZ = x.Z;
            YX = y.X; YY = y.Y; YZ = y.Z;
            ZX = z.X; ZY = z.Y; ZZ = z.Z;
        }

        public void InitColumns(ref DVector3d x, ref DVector3d y, ref DVector3d z)
        {
            XX = x.X; YX = x.Y; ZX = x.Z;
            XY = y.X; YY = y.Y; ZY = y.Z;
            XZ = z.X; YZ = z.Y; ZZ = z.Z;
        }

        public DVector3d Multiply(DVector3d v) =>
            new DVector3d(XX * v.X + XY * v.Y + XZ * v.Z, YX * v.X + YY * v.Y + YZ * v.Z, ZX * v.X + ZY * v.Y + ZZ * v.Z);

        public void MultiplyInPlace(ref DVector3d v) { v = Multiply(v); }

        /// <summary>result = this * v</summary>
        public void Multiply(ref DVector3d result, ref DVector3d v) { result = Multiply(v); }

        public static DMatrix3d FromProductOf(ref DMatrix3d a, ref DMatrix3d b)
        {
            var m = new DMatrix3d();
            m.ProductOf(ref a, ref b);
            return m;
        }

        /// <summary>this = a * b</summary>
        public void ProductOf(ref DMatrix3d a, ref DMatrix3d b)
        {
            var c0 = a.Multiply(b.GetColumn(0));
            var c1 = a.Multiply(b.GetColumn(1));
            var c2 = a.Multiply(b.GetColumn(2));
            InitColumns(ref c0, ref c1, ref c2);
        }

        /// <summary>Rotation by angle about axis (right hand rule).</summary>
        public void InitRotation(ref DVector3d axis, Angle angle)
        {
            var u = axis.Normalize();
            double c = Math.Cos(angle.Radians), s = Math.Sin(angle.Radians), t = 1 - c;
            XX = t * u.X * u.X + c; XY = t * u.X * u.Y - s * u.Z; XZ = t * u.X * u.Z + s * u.Y;
            YX = t * u.X * u.Y + s * u.Z; YY = t * u.Y * u.Y + c; YZ = t * u.Y * u.Z - s * u.X;
            ZX = t * u.X * u.Z - s * u.Y; ZY = t * u.Y * u.Z + s * u.X; ZZ = t * u.Z * u.Z + c;
        }
    }
}
