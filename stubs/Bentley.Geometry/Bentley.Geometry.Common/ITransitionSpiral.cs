// Stand-in for Bentley.Geometry.Common.ITransitionSpiral (Common Geometry library).
namespace Bentley.Geometry.Common
{
    public interface ITransitionSpiral : IPrimitiveCurve
    {
    }
}
