// Stand-in for Bentley.Interop.MicroStationDGN.Range3d (MicroStation COM automation): the box an element occupies.
namespace Bentley.Interop.MicroStationDGN
{
    public struct Range3d
    {
        public Point3d Low;
        public Point3d High;
    }
}
