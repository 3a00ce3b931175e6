// Stand-in for Bentley.SupplementedSchemaInfo (native EC-on-DGN library (ECXAttributes), reached from mixed-mode code in
// namespace Bentley: a primary schema and its supplemental schemas). The supplemented schema is the primary schema with
// the custom attributes of the supplemental schemas' classes added to its classes of the same name.
using System.Collections.Generic;
using Bentley.ECObjects.Schema;

namespace Bentley
{
    public class SupplementedSchemaInfo
    {
        readonly List<string> supplementalKeys = new List<string>();
        readonly SchemaCacheAdapter schemaCache;
        IECSchema primarySchema;
        IECSchema supplemented;

        public SupplementedSchemaInfo()
        {
        }

        /// <summary>The info of a primary schema not yet seen, with its first supplemental schema (by key).</summary>
        public SupplementedSchemaInfo(string supplementalSchemaKey, SchemaCacheAdapter schemaCache)
        {
            this.schemaCache = schemaCache;
            supplementalKeys.Add(supplementalSchemaKey);
        }

        /// <summary>The info of a primary schema, with no supplemental schema yet.</summary>
        public SupplementedSchemaInfo(IECSchema primarySchema, SchemaCacheAdapter schemaCache)
        {
            this.schemaCache = schemaCache;
            this.primarySchema = primarySchema;
        }

        public void AddSupplementalSchemaKey(string supplementalSchemaKey)
        {
            if (!supplementalKeys.Contains(supplementalSchemaKey)) supplementalKeys.Add(supplementalSchemaKey);
            supplemented = null;
        }

        public void SetPrimarySchema(IECSchema schema)
        {
            primarySchema = schema;
            supplemented = null;
        }

        /// <summary>The schema supplemented by the supplemental schemas found through the schema cache.</summary>
        public IECSchema GetSupplementedSchema(IECSchema schema)
        {
            if (supplemented != null && ReferenceEquals(primarySchema, schema)) return supplemented;
            primarySchema = schema;
            foreach (var key in supplementalKeys)
            {
                var supplemental = schemaCache?.GetSchemaByKey(key);
                if (supplemental == null) continue;
                foreach (var supplementalClass in supplemental.GetClasses())
                {
                    var attributes = (schema.GetClass(supplementalClass.Name) as ECClass)?.CustomAttributes;
                    if (attributes == null) continue;
                    foreach (var attribute in supplementalClass.GetCustomAttributeList())
                        if (!attributes.Contains(attribute)) attributes.Add(attribute);
                }
            }
            return supplemented = schema;
        }
    }
}
