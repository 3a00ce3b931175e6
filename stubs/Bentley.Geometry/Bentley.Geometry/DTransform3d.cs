// Stand-in for Bentley.Geometry.DTransform3d (geometry library): a rotation matrix followed by a translation.
namespace Bentley.Geometry
{
    public struct DTransform3d
    {
        public DMatrix3d Matrix;
        public DVector3d Translation;

        public static DTransform3d Identity => new DTransform3d { Matrix = DMatrix3d.Identity };

        /// <summary>From the three rows of a 3x4 matrix: each row is three matrix entries then the translation.</summary>
        public DTransform3d(double m00, double m01, double m02, double m03, double m10, double m11, double m12, double m13,
            double m20, double m21, double m22, double m23)
        {
            Matrix = new DMatrix3d { XX = m00, XY = m01, XZ = m02, YX = m10, YY = m11, YZ = m12, ZX = m20, ZY = m21, ZZ = m22 };
            Translation = new DVector3d(m03, m13, m23);
        }

        public DVector3d ColumnX => Matrix.ColumnX;
        public DVector3d ColumnY => Matrix.ColumnY;
        public DVector3d ColumnZ => Matrix.ColumnZ;

        /// <summary>Sets the matrix columns (the translation stays).</summary>
        public void InitColumns(ref DVector3d x, ref DVector3d y, ref DVector3d z) { Matrix.InitColumns(ref x, ref y, ref z); }

        /// <summary>Sets the matrix rows (the translation stays).</summary>
        public void InitRows(ref DVector3d x, ref DVector3d y, ref DVector3d z) { Matrix.InitRows(ref x, ref y, ref z); }

        public void MultiplyInPlace(ref DPoint3d point) { point = Multiply(point); }

        /// <summary>result = this * point</summary>
        public void Multiply(ref DPoint3d result, ref DPoint3d point) { result = Multiply(point); }

        /// <summary>result = the vector rotated by the matrix (no translation)</summary>
        public void Multiply(ref DVector3d result, ref DVector3d vector) { result = Matrix.Multiply(vector); }

        /// <summary>Rotates the vector (no translation).</summary>
        public void MultiplyInPlace(ref DVector3d vector) { vector = Matrix.Multiply(vector); }

        public DPoint3d Multiply(DPoint3d point)
        {
            var v = Matrix.Multiply(new DVector3d(point.X, point.Y, point.Z));
            return new DPoint3d(v.X + Translation.X, v.Y + Translation.Y, v.Z + Translation.Z);
        }
    }
}
