// Stand-in for Bentley.Interop.MicroStationDGN.Matrix3d (MicroStation COM automation): a rotation matrix by rows.
namespace Bentley.Interop.MicroStationDGN
{
    public struct Matrix3d
    {
        public Point3d RowX;
        public Point3d RowY;
        public Point3d RowZ;
    }
}
