// Stand-in for Bentley.ECObjects.Lightweight.IsNullDelegate (EC framework): asks whether a lightweight value of the
// object behind an instance is null.
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Lightweight
{
    public delegate LWIsNullReturnValue IsNullDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
}
