// Stand-in for the native struct Bentley.Ustn._dPoint3d (MicroStation native API): a point of three doubles.
namespace Bentley.Ustn
{
    public struct _dPoint3d
    {
        public double x;
        public double y;
        public double z;
    }
}
