// Stand-in for the custom-attribute lookups of the EC framework's IECClass and IECProperty (GetCustomAttributes by
// class name or class, GetCustomAttributeList): the custom attribute instances set on an in-memory class or property.
using System.Collections.Generic;
using System.Linq;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Schema
{
    public static class ECCustomAttributeExtensions
    {
        public static IList<IECInstance> GetCustomAttributeList(this IECClass ecClass) =>
            (ecClass as ECClass)?.CustomAttributes.ToList() ?? new List<IECInstance>();

        /// <summary>The custom attribute whose class has that name, or null.</summary>
        public static IECInstance GetCustomAttributes(this IECClass ecClass, string attributeClassName) =>
            ecClass.GetCustomAttributeList().FirstOrDefault(a => a.ClassDefinition.Name == attributeClassName);

        /// <summary>Whether the class carries a custom attribute whose class has that name.</summary>
        public static bool IsDefined(this IECClass ecClass, string attributeClassName) =>
            ecClass.GetCustomAttributes(attributeClassName) != null;

        public static IECInstance GetCustomAttributes(this IECClass ecClass, IECClass attributeClass) =>
            attributeClass == null ? null : ecClass.GetCustomAttributes(attributeClass.Name);

        /// <summary>The custom attribute of that class name set on a class or schema, or null.</summary>
        public static IECInstance GetCustomAttributes(this IExtensibleMetadata container, string attributeClassName) =>
            container is IECClass ecClass ? ecClass.GetCustomAttributes(attributeClassName)
            : (container as ECSchema)?.CustomAttributes.FirstOrDefault(a => a.ClassDefinition.Name == attributeClassName);

        public static IECInstance GetCustomAttributes(this IECProperty property, string attributeClassName) =>
            property.GetCustomAttributes().FirstOrDefault(a => a.ClassDefinition.Name == attributeClassName);

        public static IECInstance GetCustomAttributes(this IECProperty property, IECClass attributeClass) =>
            attributeClass == null ? null : property.GetCustomAttributes(attributeClass.Name);
    }
}
