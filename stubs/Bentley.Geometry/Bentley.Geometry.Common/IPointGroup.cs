// Stand-in for Bentley.Geometry.Common.IPointGroup (Common Geometry library).
using System.Collections.Generic;
namespace Bentley.Geometry.Common
{
    /// <summary>Loose points.</summary>
    public interface IPointGroup : IGeometry
    {
        IList<DPoint3d> Members();
    }
}
