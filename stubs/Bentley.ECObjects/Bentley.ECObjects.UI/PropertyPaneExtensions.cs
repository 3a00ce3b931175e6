// Stand-in for the EC framework's property-pane extension calls on a property or class (prop.SetAlwaysExpand(...),
// prop.HideProperty(true, false), cls.SetDontShowNullProperties(), ...): the same settings ECPropertyPane keeps per property/class.
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.UI
{
    public static class PropertyPaneExtensions
    {
        public static void SetExtendedType(this IECProperty property, ECPropertyPane.PropertyExtendedType extendedType) => ECPropertyPane.SetExtendedType(property, extendedType);
        public static void SetExtendedType(this IECProperty property, IECInstance extendedType) => ECPropertyPane.SetExtendedType(property, extendedType);
        public static void SetMemberExtendedType(this IECProperty property, ECPropertyPane.PropertyExtendedType extendedType) => ECPropertyPane.SetMemberExtendedType(property, extendedType);
        public static void SetAlwaysExpand(this IECProperty property, bool expand) => ECPropertyPane.SetAlwaysExpand(property, expand);
        public static void SetRequiresReload(this IECProperty property) => ECPropertyPane.SetRequiresReload(property);
        public static void HideProperty(this IECProperty property, bool hide, bool hideMembers) => ECPropertyPane.HideProperty(property, hide, hideMembers);
        public static void SetBooleanDisplayStrings(this IECProperty property, string trueString, string falseString) => ECPropertyPane.SetBooleanDisplayStrings(property, trueString, falseString);
        public static void SetStandardIntValues(this IECProperty property, bool mustBeFromList, string[] displayStrings, int[] values) =>
            ECPropertyPane.SetStandardIntValues(property, mustBeFromList, displayStrings, values);
        public static void SetDontShowNullProperties(this IECClass ecClass) => ECPropertyPane.SetDontShowNullProperties(ecClass);

        /// <summary>Adds a custom attribute to a lightweight property (replacing one of the same class).</summary>
        public static void SetCustomAttribute(this Bentley.ECObjects.Lightweight.LightweightProperty property, IECInstance attribute)
        {
            property.CustomAttributes.RemoveAll(a => a.ClassDefinition?.Name == attribute.ClassDefinition?.Name);
            property.CustomAttributes.Add(attribute);
        }
    }
}
