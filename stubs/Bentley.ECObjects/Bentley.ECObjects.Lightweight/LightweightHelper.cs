// Stand-in for Bentley.ECObjects.Lightweight.LightweightHelper (EC framework): the full ("heavyweight") value behind a
// lightweight one; the stand-in's lightweight values already carry their class and schema, so it is the value itself.
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Lightweight
{
    public static class LightweightHelper
    {
        public static IECPropertyValue GetHeavyweightPropertyValue(IECPropertyValue propertyValue) => propertyValue;
    }
}
