// Stand-in for members of the EC framework's IECInstance, IECStructValue and IECArrayValue that the in-memory instances
// answer from their values: GetRelationshipInstances (the relationship instances the instance takes part in),
// FindPropertyValue overloads, RemoveValue, enumeration of array elements.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Bentley.ECObjects.Instance
{
    public static class ECInstanceExtensions
    {
        static readonly ConditionalWeakTable<IECInstance, ECRelationshipInstanceCollection> relationships =
            new ConditionalWeakTable<IECInstance, ECRelationshipInstanceCollection>();

        public static IECRelationshipInstanceCollection GetRelationshipInstances(this IECInstance instance) =>
            relationships.GetValue(instance, i => new ECRelationshipInstanceCollection());

        public static IECPropertyValue FindPropertyValue(this IECInstance instance, string accessString) =>
            instance.FindPropertyValue(accessString, false, false, false);

        public static IECPropertyValue FindPropertyValue(this IECInstance instance, string accessString, bool includeNulls) =>
            instance.FindPropertyValue(accessString, includeNulls, false, false);

        /// <summary>The member value of that name, or null.</summary>
        public static IECPropertyValue FindPropertyValue(this IECStructValue structValue, string accessString, bool includeNulls, bool includeStructs, bool includeArrays) =>
            structValue[accessString];

        /// <summary>Clears the value (a read-only value too).</summary>
        public static void RemoveValue(this IECInstance instance, IECPropertyValue value)
        {
            bool readOnly = instance.IsReadOnly;
            instance.IsReadOnly = false;
            value.NativeValue = null;
            instance.IsReadOnly = readOnly;
        }

        public static IEnumerator<IECPropertyValue> GetEnumerator(this IECArrayValue array)
        {
            for (int i = 0; i < array.Count; i++) yield return array[i];
        }
    }
}
