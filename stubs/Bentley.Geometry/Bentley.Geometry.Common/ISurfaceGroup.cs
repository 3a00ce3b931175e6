// Stand-in for Bentley.Geometry.Common.ISurfaceGroup (Common Geometry library).
using System.Collections.Generic;
namespace Bentley.Geometry.Common
{
    public interface ISurfaceGroup : IGeometry
    {
        IList<IGeometry> Surfaces();
    }
}
