// Stand-in for Bentley.Geometry.Common.IGroup (Common Geometry library).
using System.Collections.Generic;
namespace Bentley.Geometry.Common
{
    public interface IGroup : IGeometry
    {
        IList<IGeometry> Members();
    }
}
