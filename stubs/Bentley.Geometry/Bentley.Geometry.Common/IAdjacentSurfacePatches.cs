// Stand-in for Bentley.Geometry.Common.IAdjacentSurfacePatches (Common Geometry library).
using System.Collections.Generic;
namespace Bentley.Geometry.Common
{
    /// <summary>Surfaces sharing edges.</summary>
    public interface IAdjacentSurfacePatches : IGeometry
    {
        IList<IGeometry> Patchs();
    }
}
