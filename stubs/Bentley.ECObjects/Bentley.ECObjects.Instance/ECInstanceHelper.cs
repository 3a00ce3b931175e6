// Stand-in for Bentley.ECObjects.Instance.ECInstanceHelper (EC framework): typed reads of an instance's property
// values, with a default where the instance lacks the property or its value is null; copies of values between instances.
namespace Bentley.ECObjects.Instance
{
    public static class ECInstanceHelper
    {
        public static int GetInstanceIntValue(IECValueContainer instance, string accessString, int defaultValue)
        {
            var value = instance?.GetPropertyValue(accessString);
            return value == null || value.IsNull ? defaultValue : value.IntValue;
        }

        public static string GetInstanceStringValue(IECValueContainer instance, string accessString, string defaultValue)
        {
            var value = instance?.GetPropertyValue(accessString);
            return value == null || value.IsNull ? defaultValue : value.StringValue;
        }

        /// <summary>The access strings of the class's properties.</summary>
        public static System.Collections.Generic.List<string> GetAsPropertyAccessors(Bentley.ECObjects.Schema.IECClass ecClass)
        {
            var accessors = new System.Collections.Generic.List<string>();
            foreach (var property in ecClass) accessors.Add(property.Name);
            return accessors;
        }

        /// <summary>Copies the values of the named properties that the source has to the target (null values too).</summary>
        public static void CopyInstanceData(IECInstance source, IECInstance target, System.Collections.Generic.IEnumerable<string> accessStrings)
        {
            foreach (var accessString in accessStrings)
            {
                var from = source.GetPropertyValue(accessString);
                var to = target.FindPropertyValue(accessString, true, false, false);
                if (from == null || to == null || !from.IsPrimitive) continue;
                if (from.IsNull) to.SetToNull(); else to.NativeValue = from.NativeValue;
            }
        }

        public static bool GetInstanceBoolValue(IECValueContainer instance, string accessString, bool defaultValue)
        {
            var value = instance?.GetPropertyValue(accessString);
            return value == null || value.IsNull ? defaultValue : System.Convert.ToBoolean(value.NativeValue);
        }

        /// <summary>Whether the instance holds a non-null primitive value at the access string (a struct or array: in a member).</summary>
        public static bool ContainsPrimitiveValue(IECInstance instance, string accessString) =>
            ContainsPrimitiveValue(instance?.GetPropertyValue(accessString));

        static bool ContainsPrimitiveValue(IECPropertyValue value) =>
            value != null && !value.IsNull && (value.IsPrimitive || value is IECValueContainer container && System.Linq.Enumerable.Any(System.Linq.Enumerable.Cast<IECPropertyValue>(container), ContainsPrimitiveValue));

        /// <summary>Adds the instance's non-null primitive values, members of structs and arrays included, to the list.</summary>
        public static void GetPrimitiveValues(IECValueContainer container, System.Collections.Generic.List<IECPropertyValue> values)
        {
            foreach (var value in container)
            {
                if (value is IECValueContainer inner) GetPrimitiveValues(inner, values);
                else if (!value.IsNull) values.Add(value);
            }
        }

        /// <summary>Removes the value: an array element leaves its array, any other value becomes null.</summary>
        public static bool RemovePropertyValue(IECPropertyValue value)
        {
            if (value == null) return false;
            if (value.ArrayIndex >= 0 && value.Container is IECArrayValue array) array.RemoveAt(value.ArrayIndex);
            else value.SetToNull();
            return true;
        }

        public static bool RemovePropertyValueFromInstance(IECInstance instance, string accessString) =>
            RemovePropertyValue(instance?.GetPropertyValue(accessString));
    }
}
