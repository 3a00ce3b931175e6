/*
 * Schemas become string keys by their full name, and keys become schemas again through the
 * connection given at construction, so the two methods pair up only while that connection can find
 * the schema.
 */
using Bentley.ECObjects.Schema;

namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// Adapts SchemaCacheAdapter to our RepositoryConnection Process-Wide ECSchemaCache
    /// </summary>
    internal partial class DgnSchemaCacheAdapter : SchemaCacheAdapter
        {
        public DgnSchemaCacheAdapter ( DgnRepositoryConnection connection )
            {
            m_connection = connection;
            }

        public override string GetKeyForSchema ( IECSchema schema )
            {
            return schema.FullName;
            }

        public override IECSchema GetSchemaByKey ( string schemaKey )
            {
            // The result for a key the connection does not know depends on its GetSchema.
            return m_connection.GetSchema ( schemaKey );
            }
        }
    }
