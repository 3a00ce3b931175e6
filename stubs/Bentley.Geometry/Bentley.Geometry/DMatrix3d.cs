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

        /// <summary>This = the rotation by the angle in the XY plane (about Z).</summary>
        public void InitXYRotation(Angle angle)
        {
            InitIdentity();
            XX = angle.Cos; XY = -angle.Sin;
            YX = angle.Sin; YY = angle.Cos;
        }

        /// <summary>A uniform scale matrix (the identity for 1.0).</summary>
        public DMatrix3d(double scale) : this(scale, scale, scale) { }

        /// <summary>The identity when asked for (else zero).</summary>
        public DMatrix3d(bool identity) : this() { if (identity) InitIdentity(); }

        /// <summary>This = transpose of the matrix.</summary>
        public void TransposeOf(ref DMatrix3d matrix) { var m = matrix; m.TransposeInPlace(); this = m; }

        /// <summary>This = RotZ(z) * RotY(y) * RotX(x) * scale (angles in radians).</summary>
        public void InitXRotationYRotationZRotationScale(double xAngle, double yAngle, double zAngle, double scale)
        {
            double cx = Math.Cos(xAngle), sx = Math.Sin(xAngle), cy = Math.Cos(yAngle), sy = Math.Sin(yAngle), cz = Math.Cos(zAngle), sz = Math.Sin(zAngle);
            XX = scale * cz * cy; XY = scale * (cz * sy * sx - sz * cx); XZ = scale * (cz * sy * cx + sz * sx);
            YX = scale * sz * cy; YY = scale * (sz * sy * sx + cz * cx); YZ = scale * (sz * sy * cx - cz * sx);
            ZX = scale * -sy;     ZY = scale * cy * sx;                   ZZ = scale * cy * cx;
        }

        public void InitXRotationYRotationZRotationScale(Angle xAngle, Angle yAngle, Angle zAngle, double scale) =>
            InitXRotationYRotationZRotationScale(xAngle.Radians, yAngle.Radians, zAngle.Radians, scale);

        public bool IsXRotationYRotationZRotationScale(out Angle xAngle, out Angle yAngle, out Angle zAngle, out double scale)
        {
            bool isRotation = IsXRotationYRotationZRotationScale(out double x, out double y, out double z, out scale);
            xAngle = Angle.FromRadians(x); yAngle = Angle.FromRadians(y); zAngle = Angle.FromRadians(z);
            return isRotation;
        }

        /// <summary>Whether this is RotZ(z) * RotY(y) * RotX(x) * scale (orthogonal columns of one length, no mirror); the
        /// angles (radians) and scale.</summary>
        public bool IsXRotationYRotationZRotationScale(out double xAngle, out double yAngle, out double zAngle, out double scale)
        {
            var c0 = GetColumn(0); var c1 = GetColumn(1); var c2 = GetColumn(2);
            scale = c0.Magnitude;
            xAngle = yAngle = zAngle = 0.0;
            const double tol = 1.0e-9;
            if (scale < tol || Math.Abs(c1.Magnitude - scale) > tol * scale || Math.Abs(c2.Magnitude - scale) > tol * scale ||
                Math.Abs(c0.DotProduct(c1)) > tol * scale * scale || Math.Abs(c0.DotProduct(c2)) > tol * scale * scale || Math.Abs(c1.DotProduct(c2)) > tol * scale * scale ||
                c0.CrossProduct(c1).DotProduct(c2) < 0)
                return false;
            yAngle = Math.Asin(Math.Max(-1.0, Math.Min(1.0, -ZX / scale)));
            xAngle = Math.Atan2(ZY, ZZ);
            zAngle = Math.Atan2(YX, XX);
            return true;
        }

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

        /// <summary>Rotation by angle about the axis X, Y or Z.</summary>
        public void InitRotation(RotMatrix.Axis axis, Angle angle) => InitRotation((int)axis, angle);
        public void InitRotation(AxisIndex axis, Angle angle) => InitRotation((int)axis, angle);

        /// <summary>Columns: X toward xPoint from origin, Y the part toward yPoint square to it, Z = X x Y.</summary>
        public void InitOrthogonalFrameFromOriginXY(ref DPoint3d origin, ref DPoint3d xPoint, ref DPoint3d yPoint)
        {
            var x = (xPoint - origin).Normalize();
            var toY = yPoint - origin;
            var y = (toY - x * x.DotProduct(toY)).Normalize();
            var z = x.CrossProduct(y);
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
