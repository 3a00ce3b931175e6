// Stand-in for Bentley.Geometry.AxisIndex (geometry library): the index of a coordinate axis.
namespace Bentley.Geometry
{
    public enum AxisIndex
    {
        X = 0,
        Y = 1,
        Z = 2,
    }
}
