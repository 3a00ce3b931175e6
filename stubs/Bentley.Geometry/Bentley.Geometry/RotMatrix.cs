// Stand-in for Bentley.Geometry.RotMatrix (geometry library, the older name of the rotation matrix): its axis names,
// which DMatrix3d.InitRotation takes.
namespace Bentley.Geometry
{
    public struct RotMatrix
    {
        public enum Axis
        {
            X = 0,
            Y = 1,
            Z = 2
        }
    }
}
