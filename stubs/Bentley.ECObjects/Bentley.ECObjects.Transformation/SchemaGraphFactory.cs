// Stand-in for Bentley.ECObjects.Transformation.SchemaGraphFactory (EC framework: schema transformation): builds the
// graph of primary schemas (by full name) with the supplemental schemas that supplement them.
using System.Collections.Generic;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Transformation
{
    /// <summary>
    /// Files schemas lacking SupplementalSchemaMetaData as nodes by full name, first kept, then
    /// attaches each other schema to every node whose primary name equals its PrimarySchemaName.
    /// </summary>
    public static class SchemaGraphFactory
    {
        public static SchemaGraphNodeDictionary Create(IEnumerable<IECSchema> schemas)
        {
            var graph = new SchemaGraphNodeDictionary();
            var supplementals = new List<KeyValuePair<IECSchema, IECInstanceOwner>>();
            foreach (var schema in schemas)
            {
                var metaData = schema.GetCustomAttributes("SupplementalSchemaMetaData");
                if (metaData == null) { if (!graph.ContainsKey(schema.FullName)) graph.Add(schema.FullName, new SchemaGraphNode(schema)); continue; }
                supplementals.Add(new KeyValuePair<IECSchema, IECInstanceOwner>(schema, new IECInstanceOwner(metaData)));
            }
            foreach (var supplemental in supplementals)
                foreach (var node in graph.Values)
                    if (node.PrimarySchema.Name == supplemental.Value.PrimarySchemaName)
                        node.SupplementalSchemas.Add(supplemental.Key);
            return graph;
        }

        /// <summary>The primary schema a SupplementalSchemaMetaData custom attribute names.</summary>
        sealed class IECInstanceOwner
        {
            public IECInstanceOwner(Bentley.ECObjects.Instance.IECInstance metaData)
            {
                PrimarySchemaName = metaData["PrimarySchemaName"]?.StringValue;
            }
            public string PrimarySchemaName { get; }
        }
    }
}
