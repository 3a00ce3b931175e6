// Stand-in for Bentley.Internal.MicroStation.MSViews (MicroStation host API): the standard views.
using Bentley.Geometry;

namespace Bentley.Internal.MicroStation
{
    public static class MSViews
    {
        /// <summary>Whether the view matrix is a rotation about one axis (axis 0 X, 1 Y, 2 Z; angle the view's rotation,
        /// the opposite of the rotation the matrix is the transpose of) and the standard view it is (1 top, else 0).</summary>
        public static bool IsRotationFromStandardView(ref DMatrix3d viewMatrix, out int axis, out Angle angle, out int view, bool checkIsometric, bool checkRightIsometric, bool allowRotation)
        {
            const double tolerance = 1.0e-10;
            axis = -1;
            angle = Angle.Zero;
            view = 0;
            var m = viewMatrix;
            bool near(double a, double b) => System.Math.Abs(a - b) < tolerance;
            if (near(m.ZZ, 1) && near(m.XZ, 0) && near(m.YZ, 0) && near(m.ZX, 0) && near(m.ZY, 0)) { axis = 2; angle = Angle.FromRadians(System.Math.Atan2(m.YX, m.XX)); }
            else if (near(m.XX, 1) && near(m.XY, 0) && near(m.XZ, 0) && near(m.YX, 0) && near(m.ZX, 0)) { axis = 0; angle = Angle.FromRadians(System.Math.Atan2(m.ZY, m.YY)); }
            else if (near(m.YY, 1) && near(m.XY, 0) && near(m.YX, 0) && near(m.YZ, 0) && near(m.ZY, 0)) { axis = 1; angle = Angle.FromRadians(System.Math.Atan2(m.XZ, m.XX)); }
            else return false;
            if (near(angle.Radians, 0)) view = 1;
            return allowRotation || view == 1;
        }

        /// <summary>The view matrix of a standard view turned about one axis (0 X, 1 Y, 2 Z) by the angle; the inverse of
        /// IsRotationFromStandardView (the standard views other than top are not kept: view is 1).</summary>
        public static void RotationFromStandardView(out DMatrix3d viewMatrix, int axis, Angle angle, int view)
        {
            viewMatrix = DMatrix3d.Identity;
            viewMatrix.InitRotation(axis, angle);
        }
    }
}
