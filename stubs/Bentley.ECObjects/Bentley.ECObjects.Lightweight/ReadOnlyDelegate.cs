// Stand-in for Bentley.ECObjects.Lightweight.ReadOnlyDelegate (EC framework): asks whether a lightweight property
// value of the object behind an instance is read-only.
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Lightweight
{
    public delegate bool ReadOnlyDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal);
}
