// Stand-in for Bentley.Collections.IExtendable: an object (a Common Geometry value, an EC instance) that carries
// named extended data beside its own values. It sits in the geometry stand-in so that both the geometry and the EC
// stand-ins can implement it.
using System.Collections.Generic;

namespace Bentley.Collections
{
    public interface IExtendable
    {
        IDictionary<string, object> ExtendedData { get; }
    }
}
