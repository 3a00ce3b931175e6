// Stand-in for Bentley.Geometry.Common.ILineString (Common Geometry library).
using System.Collections.Generic;
namespace Bentley.Geometry.Common
{
    public interface ILineString : IPrimitiveCurve
    {
        IList<DPoint3d> Points();
    }
}
