// Stand-in for Bentley.Geometry.Common.IPrimitiveCurveReference (Common Geometry library).
namespace Bentley.Geometry.Common
{
    /// <summary>A curve that stands for another curve.</summary>
    public interface IPrimitiveCurveReference : IPrimitiveCurve
    {
        IPrimitiveCurve ReferencedCurve { get; }
    }
}
