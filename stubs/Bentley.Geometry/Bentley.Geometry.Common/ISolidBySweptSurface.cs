// Stand-in for Bentley.Geometry.Common.ISolidBySweptSurface (Common Geometry library).
namespace Bentley.Geometry.Common
{
    /// <summary>The solid a base surface sweeps along a rail curve.</summary>
    public interface ISolidBySweptSurface : IGeometry
    {
        IGeometry GetBaseGeometry();
        ICurve GetRailCurve();
    }
}
