// Stand-in for Bentley.ECObjects.UI.ECMultiInstancePropertyAdapter (EC framework UI): the pane's view of one property
// over several instances; its default display string is the value's text ("" for null).
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.UI
{
    public static class ECMultiInstancePropertyAdapter
    {
        public static string GetDefaultDisplayString(IECPropertyValue propertyValue) =>
            propertyValue == null || propertyValue.IsNull ? string.Empty : propertyValue.StringValue;

        /// <summary>The value (of the first instance) that the grid's context edits, or null.</summary>
        public static IECPropertyValue GetPropertyValueFromContext(System.ComponentModel.ITypeDescriptorContext context) =>
            (context?.PropertyDescriptor as ECEnumerablePropertyDescriptor)?.FirstPropertyValue;
    }
}
