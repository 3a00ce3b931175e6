// Stand-in for Bentley.ECObjects.Instance.InstanceLabel (EC framework: the label of an instance: the value of the property its class names in its InstanceLabelSpecification custom attribute).
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Instance
{
    public static class InstanceLabel
    {
        /// <summary>The name of the property that labels instances of the class; null when the class names none.</summary>
        public static string GetPropertyName(IECClass ecClass)
        {
            var specification = ecClass?.GetCustomAttributes("InstanceLabelSpecification");
            return specification?.GetAsString("PropertyName");
        }

        /// <summary>The label of the instance: its labelling property's value, else its class name and instance id.</summary>
        public static string Get(IECInstance instance)
        {
            if (instance == null) return null;
            var propertyName = GetPropertyName(instance.ClassDefinition);
            var label = propertyName == null ? null : instance.GetAsString(propertyName);
            return string.IsNullOrEmpty(label) ? instance.ClassDefinition.Name + " " + instance.InstanceId : label;
        }
    }
}
