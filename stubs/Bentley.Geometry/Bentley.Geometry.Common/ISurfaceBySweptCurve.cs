// Stand-in for Bentley.Geometry.Common.ISurfaceBySweptCurve (Common Geometry library).
namespace Bentley.Geometry.Common
{
    /// <summary>The surface a base curve sweeps along a rail curve.</summary>
    public interface ISurfaceBySweptCurve : IGeometry
    {
        IGeometry GetBaseGeometry();
        ICurve GetRailCurve();
    }
}
