// Stand-in for Bentley.Geometry.Common.IEllipticArc (Common Geometry library).
namespace Bentley.Geometry.Common
{
    /// <summary>An arc of an ellipse in a plane parallel to XY, primary axis along X; angles in radians.</summary>
    public interface IEllipticArc : IPrimitiveCurve
    {
        DPoint3d Center { get; }
        double PrimaryRadius { get; }
        double SecondaryRadius { get; }
        double StartAngle { get; }
        double SweepAngle { get; }
    }
}
