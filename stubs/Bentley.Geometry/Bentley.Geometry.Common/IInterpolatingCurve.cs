// Stand-in for Bentley.Geometry.Common.IInterpolatingCurve (Common Geometry library).
using System.Collections.Generic;
namespace Bentley.Geometry.Common
{
    /// <summary>A curve through its fit points.</summary>
    public interface IInterpolatingCurve : IPrimitiveCurve
    {
        IList<DPoint3d> FitPoints();
    }
}
