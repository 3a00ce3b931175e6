// Stand-in for Bentley.Geometry.Common.IBsplineCurve (Common Geometry library).
using System.Collections.Generic;
namespace Bentley.Geometry.Common
{
    public interface IBsplineCurve : IPrimitiveCurve
    {
        IList<DPoint3d> ControlPoints();
        int Order { get; }
    }
}
