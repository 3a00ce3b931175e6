// Stand-in for Bentley.ECObjects.Transformation.SchemaGraphNode (EC framework: schema transformation): a primary
// schema in the graph of schemas an import brings, with the supplemental schemas that supplement it.
using System.Collections.Generic;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Transformation
{
    public class SchemaGraphNode
    {
        public SchemaGraphNode(IECSchema primarySchema)
        {
            PrimarySchema = primarySchema;
        }

        public IECSchema PrimarySchema { get; }
        public IList<IECSchema> SupplementalSchemas { get; } = new List<IECSchema>();
        public bool HasSupplementalSchema => SupplementalSchemas.Count > 0;
    }
}
