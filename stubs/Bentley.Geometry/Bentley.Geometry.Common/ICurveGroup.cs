// Stand-in for Bentley.Geometry.Common.ICurveGroup (Common Geometry library).
using System.Collections.Generic;
namespace Bentley.Geometry.Common
{
    public interface ICurveGroup : ICurve
    {
        IList<ICurve> Curves();
    }
}
