// Stand-in for Bentley.Geometry.Common.ICurve (Common Geometry library).
namespace Bentley.Geometry.Common
{
    public interface ICurve : IGeometry
    {
    }
}
