// Stand-in for members of the EC framework's IECInstance, IECStructValue and IECArrayValue that the in-memory instances
// answer from their values: GetRelationshipInstances (the relationship instances the instance takes part in),
// FindPropertyValue overloads, RemoveValue, ContainsValues, enumeration of array elements.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Bentley.ECObjects.Instance
{
    public static class ECInstanceExtensions
    {
        static readonly ConditionalWeakTable<IECInstance, ECRelationshipInstanceCollection> relationships =
            new ConditionalWeakTable<IECInstance, ECRelationshipInstanceCollection>();

        /// <summary>The named value kept in the instance's extended data.</summary>
        public static bool TryGetNamedValue<T>(this IECInstance instance, string name, out T value) =>
            Bentley.Collections.ExtendedDataExtensions.TryGetValueAs(Bentley.Collections.AttachedExtendedData.Of(instance), name, out value);

        public static IECRelationshipInstanceCollection GetRelationshipInstances(this IECInstance instance) =>
            relationships.GetValue(instance, i => new ECRelationshipInstanceCollection(i));

        public static IECPropertyValue FindPropertyValue(this IECInstance instance, string accessString) =>
            instance.FindPropertyValue(accessString, false, false, false);

        public static IECPropertyValue FindPropertyValue(this IECInstance instance, string accessString, bool includeNulls) =>
            instance.FindPropertyValue(accessString, includeNulls, false, false);

        public static IECPropertyValue FindPropertyValue(this IECInstance instance, string accessString, bool includeNulls, bool includeStructs) =>
            instance.FindPropertyValue(accessString, includeNulls, includeStructs, false);

        /// <summary>The member value of that name, or null.</summary>
        public static IECPropertyValue FindPropertyValue(this IECStructValue structValue, string accessString, bool includeNulls, bool includeStructs, bool includeArrays) =>
            structValue[accessString];

        /// <summary>Any value container: an instance answers itself, others by access string.</summary>
        public static IECPropertyValue FindPropertyValue(this IECValueContainer container, string accessString, bool includeNulls, bool includeStructs, bool includeArrays) =>
            container is IECInstance instance ? instance.FindPropertyValue(accessString, includeNulls, includeStructs, includeArrays) : container[accessString];

        /// <summary>The instance whose relationships the collection holds (null when unknown).</summary>
        extension(IECRelationshipInstanceCollection collection)
        {
            public IECInstance Owner => (collection as ECRelationshipInstanceCollection)?.Owner;

            /// <summary>The instances at the other end of the relationships (from the owner).</summary>
            public List<IECInstance> GetRelatedInstances()
            {
                var owner = (collection as ECRelationshipInstanceCollection)?.Owner;
                var related = new List<IECInstance>();
                foreach (var relationship in collection)
                {
                    var other = ReferenceEquals(relationship.Source, owner) ? relationship.Target : relationship.Source;
                    if (other != null && !related.Contains(other))
                        related.Add(other);
                }
                return related;
            }
        }

        /// <summary>Adds a new relationship of that class between the owner and the related instance (the owner is the
        /// source going forward, the target going backward).</summary>
        public static IECRelationshipInstance Add(this IECRelationshipInstanceCollection collection, Bentley.ECObjects.Schema.IECRelationshipClass relationshipClass,
            Bentley.EC.Persistence.Query.RelatedInstanceDirection direction, IECInstance related, string instanceId)
        {
            var relationship = (IECRelationshipInstance)relationshipClass.CreateInstance();
            var owner = collection.Owner;
            bool forward = direction == Bentley.EC.Persistence.Query.RelatedInstanceDirection.Forward;
            relationship.Source = forward ? owner : related;
            relationship.Target = forward ? related : owner;
            relationship.InstanceId = instanceId;
            collection.Add(relationship);
            return relationship;
        }

        /// <summary>The instance of the list with that class (of that schema) and id, or null.</summary>
        public static IECInstance FindInstance(this ECInstanceList list, string className, Bentley.ECObjects.Schema.IECSchema schema, string instanceId)
        {
            foreach (var instance in list)
                if (instance.InstanceId == instanceId && instance.ClassDefinition.Name == className
                    && (schema == null || instance.ClassDefinition.Schema == null || instance.ClassDefinition.Schema.Name == schema.Name))
                    return instance;
            return null;
        }

        /// <summary>Appends an element to the array and returns it.</summary>
        public static IECPropertyValue Add(this IECArrayValue array) => array[array.Count];

        extension(IECPropertyValue value)
        {
            /// <summary>The instance, struct or array holding the value.</summary>
            public IECValueContainer Container => (value as ECPropertyValue)?.Container ?? value.Instance;
        }

        /// <summary>Empties a relationship collection.</summary>
        public static void Clear(this IECRelationshipInstanceCollection collection)
        {
            foreach (var relationship in System.Linq.Enumerable.ToList(collection)) collection.Remove(relationship);
        }

        /// <summary>The value as an int; false when it is null or not a number.</summary>
        public static bool TryGetIntValue(this IECPropertyValue value, out int result)
        {
            result = 0;
            if (value == null || value.IsNull) return false;
            try { result = System.Convert.ToInt32(value.NativeValue, System.Globalization.CultureInfo.InvariantCulture); return true; }
            catch (System.Exception) { return int.TryParse(value.StringValue, out result); }
        }

        extension(IECStructValue structValue)
        {
            /// <summary>The struct class of the value.</summary>
            public Bentley.ECObjects.Schema.IECClass ClassDefinition =>
                structValue is ECStructValue value ? value.StructClass : structValue.Property?.Type as Bentley.ECObjects.Schema.IECClass;
        }

        /// <summary>Clears the value (a read-only value too).</summary>
        public static void RemoveValue(this IECInstance instance, IECPropertyValue value)
        {
            bool readOnly = instance.IsReadOnly;
            instance.IsReadOnly = false;
            value.NativeValue = null;
            instance.IsReadOnly = readOnly;
        }

        static readonly ConditionalWeakTable<IECInstance, Dictionary<string, object>> extendedData =
            new ConditionalWeakTable<IECInstance, Dictionary<string, object>>();

        extension(IECInstance instance)
        {
            /// <summary>Data a program attaches to the instance (not persisted).</summary>
            public IDictionary<string, object> ExtendedData => extendedData.GetValue(instance, i => new Dictionary<string, object>());
            public IDictionary<string, object> ExtendedDataValueSetter => extendedData.GetValue(instance, i => new Dictionary<string, object>());

            /// <summary>Whether any value of the instance is set.</summary>
            public bool ContainsValues
            {
                get
                {
                    foreach (var value in instance)
                        if (!value.IsNull) return true;
                    return false;
                }
            }
        }

        public static IEnumerator<IECPropertyValue> GetEnumerator(this IECArrayValue array)
        {
            for (int i = 0; i < array.Count; i++) yield return array[i];
        }
    }
}
