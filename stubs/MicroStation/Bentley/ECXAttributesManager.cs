// Stand-in for Bentley.ECXAttributesManager (native EC-on-DGN library (ECXAttributes), reached from mixed-mode code in
// namespace Bentley): reads and writes EC instances stored as XAttributes on elements. Here the XAttributes of an
// element are held in memory, by element (the one a ref the host handed names; else of the active file; else by id), each under its local key (the XAttribute id, a number).
using System.Collections.Generic;
using System.Linq;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;

namespace Bentley
{
    public static unsafe class ECXAttributesManager
    {
        static readonly Dictionary<object, SortedDictionary<uint, IECInstance>> stored = new Dictionary<object, SortedDictionary<uint, IECInstance>>();
        static readonly HashSet<object> owned = new HashSet<object>();

        /// <summary>The element of the active file the ref names (by id when the active file has none of that id).</summary>
        static object KeyOf(IElementRef* elementRef) => (object)global::Mdl.RecordOf(elementRef) ?? elementRef->ElementId;

        static SortedDictionary<uint, IECInstance> On(IElementRef* elementRef)
        {
            if (!stored.TryGetValue(KeyOf(elementRef), out var instances)) stored[KeyOf(elementRef)] = instances = new SortedDictionary<uint, IECInstance>();
            return instances;
        }

        /// <summary>The instances stored on the element, by local key, that the filter (when given) accepts.</summary>
        public static IEnumerable<KeyValuePair<string, IECInstance>> ReadInstances(IElementRef* elementRef, IECDeserializationFilter filter) =>
            elementRef == null ? Enumerable.Empty<KeyValuePair<string, IECInstance>>()
                : On(elementRef).Where(p => filter == null || (p.Value.ClassDefinition.Schema != null && filter.AcceptableSchema(p.Value.ClassDefinition.Schema)
                    && filter.AcceptableClass(p.Value.ClassDefinition.Schema, p.Value.ClassDefinition.Name)))
                  .Select(p => new KeyValuePair<string, IECInstance>(BuildLocalKey(p.Key), Copy(p.Value))).ToList();

        /// <summary>An XAttribute holds the instance's values, not the instance: what is stored or read is a copy (no relationships).</summary>
        static IECInstance Copy(IECInstance instance) => instance is System.ICloneable cloneable ? (IECInstance)cloneable.Clone() : instance;

        /// <summary>Stores the instance on the element under a new local key, which it returns.</summary>
        public static string AppendInstance(IElementRef* elementRef, IECInstance instance, bool elementIsOwned)
        {
            var instances = On(elementRef);
            var id = instances.Count == 0 ? 1u : instances.Keys.Max() + 1;
            instances[id] = Copy(instance);
            if (elementIsOwned) owned.Add(KeyOf(elementRef));
            return BuildLocalKey(id);
        }

        static readonly Dictionary<System.IntPtr, HashSet<string>> schemasByCache = new Dictionary<System.IntPtr, HashSet<string>>();

        /// <summary>Whether the schema is stored in the file of the given cache.</summary>
        public static bool IsSchemaStoredInGiveDgnCache(DgnCache* cache, Bentley.ECObjects.Schema.IECSchema schema) =>
            cache != null && schemasByCache.TryGetValue((System.IntPtr)cache, out var names) && names.Contains(schema.FullName);

        /// <summary>Stores the schema in the file of the model (the connection it is imported through is not kept).</summary>
        public static void ImportSchema(object connection, Bentley.Ustn.DgnModelRef* modelRef, Bentley.ECObjects.Schema.IECSchema schema, bool replace)
        {
            var model = modelRef == null ? null : (HostStandIn.ModelRecord)System.Runtime.InteropServices.GCHandle.FromIntPtr(modelRef->model).Target;
            if (model == null) return;
            var cache = (System.IntPtr)DgnCache.For(model);
            if (!schemasByCache.TryGetValue(cache, out var names)) schemasByCache[cache] = names = new HashSet<string>();
            names.Add(schema.FullName);
            if (!storedSchemas.TryGetValue(cache, out var schemas)) storedSchemas[cache] = schemas = new List<Bentley.ECObjects.Schema.IECSchema>();
            if (replace) schemas.RemoveAll(s => s.Name == schema.Name);
            if (!schemas.Exists(s => s.FullName == schema.FullName)) schemas.Add(schema);
        }

        static readonly Dictionary<System.IntPtr, List<Bentley.ECObjects.Schema.IECSchema>> storedSchemas = new Dictionary<System.IntPtr, List<Bentley.ECObjects.Schema.IECSchema>>();

        /// <summary>Imports the schema into the file of the model, replacing none.</summary>
        public static void ImportSchema(object connection, Bentley.Ustn.DgnModelRef* modelRef, Bentley.ECObjects.Schema.IECSchema schema) =>
            ImportSchema(connection, modelRef, schema, false);

        /// <summary>Brings the instances of the source schema stored in the file of the model over to the schema that
        /// replaces it: each stored instance of a class of the source schema becomes an instance of the class of the same
        /// name in the target schema, with the values of the properties both classes have.</summary>
        public static void UpdateInstancesForSchemaInDgnFileCache(Bentley.Ustn.DgnModelRef* modelRef, Bentley.ECObjects.Schema.IECSchema sourceSchema, Bentley.ECObjects.Schema.IECSchema targetSchema)
        {
            if (sourceSchema == null || targetSchema == null) return;
            foreach (var instances in stored.Values)
                foreach (var key in instances.Keys.ToList())
                {
                    var instance = instances[key];
                    if (instance.ClassDefinition.Schema?.FullName != sourceSchema.FullName) continue;
                    var targetClass = targetSchema.GetClass(instance.ClassDefinition.Name);
                    if (targetClass == null) continue;
                    var updated = targetClass.CreateInstance();
                    updated.InstanceId = instance.InstanceId;
                    foreach (var property in targetClass)
                    {
                        var value = instance[property.Name];
                        if (value != null && !value.IsNull && updated[property.Name] != null) updated[property.Name].NativeValue = value.NativeValue;
                    }
                    instances[key] = updated;
                }
        }

        /// <summary>The schemas stored in the file of the cache.</summary>
        public static IList<Bentley.ECObjects.Schema.IECSchema> GetStoredSchemas(DgnCache* cache) =>
            cache != null && storedSchemas.TryGetValue((System.IntPtr)cache, out var schemas) ? schemas.ToList() : new List<Bentley.ECObjects.Schema.IECSchema>();

        /// <summary>Imports the schema into the file of the connection's root model (the connection's RootDgnCache); the
        /// extended parameters are not read.</summary>
        public static void ImportSchema(object connection, Bentley.ECObjects.Schema.IECSchema schema, Bentley.Collections.IExtendedParameters extendedParameters)
        {
            var property = connection?.GetType().GetProperty("RootDgnCache");
            var cache = property == null ? null : (DgnCache*)System.Reflection.Pointer.Unbox(property.GetGetMethod(true).Invoke(connection, null));
            var model = DgnCache.ModelOf(cache);
            if (model == null) return;
            ImportSchema(connection, global::Mdl.ModelRefOf(model), schema, false);
        }

        /// <summary>Stores the target schema in the file of the cache in place of the source schema.</summary>
        public static void RenameAndReplaceSchema(DgnCache* cache, Bentley.ECObjects.Schema.IECSchema sourceSchema, Bentley.ECObjects.Schema.IECSchema targetSchema)
        {
            DeleteSchema(cache, sourceSchema);
            var model = DgnCache.ModelOf(cache);
            if (model != null) ImportSchema(null, global::Mdl.ModelRefOf(model), targetSchema, true);
        }

        public static bool DeleteSchema(DgnCache* cache, Bentley.ECObjects.Schema.IECSchema schema) => schema != null && DeleteSchema(cache, schema.FullName);

        /// <summary>Removes the schema (by name) from the file of the cache; false when it was not stored there.</summary>
        public static bool DeleteSchema(DgnCache* cache, string schemaName)
        {
            if (cache == null || !storedSchemas.TryGetValue((System.IntPtr)cache, out var schemas)) return false;
            var removed = schemas.RemoveAll(s => s.Name == schemaName || s.FullName == schemaName) > 0;
            if (removed && schemasByCache.TryGetValue((System.IntPtr)cache, out var names)) names.RemoveWhere(n => n == schemaName || n.StartsWith(schemaName + ".", System.StringComparison.Ordinal));
            return removed;
        }

        /// <summary>Whether the element is owned by the instance stored under the local key.</summary>
        public static bool IsElementOwnedByECInstance(IElementRef* elementRef, string localKey) =>
            elementRef != null && owned.Contains(KeyOf(elementRef)) && On(elementRef).ContainsKey(ParseLocalKey(localKey));

        /// <summary>Stores the instance on the element in place of the one under the local key.</summary>
        public static void ReplaceInstance(IElementRef* elementRef, string localKey, IECInstance instance) => On(elementRef)[ParseLocalKey(localKey)] = Copy(instance);

        /// <summary>Writes the instance's values over the one stored under the local key.</summary>
        public static void UpdateInstance(IElementRef* elementRef, string localKey, IECInstance instance) => On(elementRef)[ParseLocalKey(localKey)] = Copy(instance);

        /// <summary>Removes the instance stored under the local key.</summary>
        public static void RemoveInstance(IElementRef* elementRef, string localKey, IECInstance instance)
        {
            var instances = On(elementRef);
            instances.Remove(ParseLocalKey(localKey));
            if (instances.Count == 0) owned.Remove(KeyOf(elementRef));
        }

        /// <summary>An element copied with its XAttributes: the instances stored on it go with it to the copy, under the same local keys.</summary>
        public static void CopyInstances(IElementRef* source, IElementRef* copy)
        {
            foreach (var p in On(source).ToList()) On(copy)[p.Key] = Copy(p.Value);
            if (owned.Contains(KeyOf(source))) owned.Add(KeyOf(copy));
        }

        /// <summary>Removes every instance stored on the element.</summary>
        public static void Clear(IElementRef* elementRef) => stored.Remove(KeyOf(elementRef));

        public static string BuildLocalKey(uint xAttributeId) => xAttributeId.ToString(System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>The XAttribute id a local key names; 0 when it names none.</summary>
        public static uint ParseLocalKey(string localKey) =>
            uint.TryParse(localKey, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var id) ? id : 0;
    }
}
