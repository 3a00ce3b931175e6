// Stand-in for Bentley.Geometry.Common.IPrimitiveCurve (Common Geometry library).
namespace Bentley.Geometry.Common
{
    public interface IPrimitiveCurve : ICurve
    {
    }
}
