// Stand-in for Bentley.Geometry.Common.ILineSegment (Common Geometry library).
namespace Bentley.Geometry.Common
{
    public interface ILineSegment : IPrimitiveCurve
    {
        DPoint3d StartPoint { get; }
        DPoint3d EndPoint { get; }
    }
}
