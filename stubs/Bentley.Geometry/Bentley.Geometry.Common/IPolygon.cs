// Stand-in for Bentley.Geometry.Common.IPolygon (Common Geometry library).
using System.Collections.Generic;
namespace Bentley.Geometry.Common
{
    /// <summary>A planar surface bounded by its points.</summary>
    public interface IPolygon : IGeometry
    {
        IList<DPoint3d> Points();
    }
}
