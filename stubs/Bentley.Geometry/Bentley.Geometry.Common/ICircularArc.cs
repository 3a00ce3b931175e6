// Stand-in for Bentley.Geometry.Common.ICircularArc (Common Geometry library).
namespace Bentley.Geometry.Common
{
    /// <summary>An arc of a circle in a plane parallel to XY; angles in radians.</summary>
    public interface ICircularArc : IPrimitiveCurve
    {
        DPoint3d Center { get; }
        double Radius { get; }
        double StartAngle { get; }
        double SweepAngle { get; }
    }
}
