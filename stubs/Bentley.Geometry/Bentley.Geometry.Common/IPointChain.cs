// Stand-in for Bentley.Geometry.Common.IPointChain (Common Geometry library).
using System.Collections.Generic;
namespace Bentley.Geometry.Common
{
    /// <summary>Points in order.</summary>
    public interface IPointChain : IGeometry
    {
        IList<DPoint3d> Points();
    }
}
