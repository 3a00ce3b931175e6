// Stand-in for Bentley.Interop.MicroStationDGN.Point3d (MicroStation COM automation): a point.
namespace Bentley.Interop.MicroStationDGN
{
    public struct Point3d
    {
        public double X;
        public double Y;
        public double Z;
    }
}
