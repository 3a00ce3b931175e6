// Stand-in for Bentley.ECObjects.Instance.ECInstanceHelper (EC framework): typed reads of an instance's property
// values, with a default where the instance lacks the property or its value is null.
namespace Bentley.ECObjects.Instance
{
    public static class ECInstanceHelper
    {
        public static int GetInstanceIntValue(IECInstance instance, string accessString, int defaultValue)
        {
            var value = instance?.GetPropertyValue(accessString);
            return value == null || value.IsNull ? defaultValue : value.IntValue;
        }

        public static string GetInstanceStringValue(IECInstance instance, string accessString, string defaultValue)
        {
            var value = instance?.GetPropertyValue(accessString);
            return value == null || value.IsNull ? defaultValue : value.StringValue;
        }
    }
}
