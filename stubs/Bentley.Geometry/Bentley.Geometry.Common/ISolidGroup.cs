// Stand-in for Bentley.Geometry.Common.ISolidGroup (Common Geometry library).
using System.Collections.Generic;
namespace Bentley.Geometry.Common
{
    public interface ISolidGroup : IGeometry
    {
        IList<IGeometry> Solids();
    }
}
