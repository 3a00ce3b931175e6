// Stand-in for Bentley.Geometry.Common.IGeometry (Common Geometry library).
namespace Bentley.Geometry.Common
{
    public interface IGeometry
    {
    }
}
