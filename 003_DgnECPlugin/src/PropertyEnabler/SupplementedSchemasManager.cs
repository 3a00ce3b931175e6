/*
 * Keeps track of which schemas are supplemented and returns the supplemented form of a schema when
 * asked. One manager is created per DGN repository connection and cached in the extended data of
 * its ECConnection. ProcessSchema records each schema under the full name of its primary schema: a
 * supplemental schema is added by name to its primary's entry, and a supplemented primary schema
 * is stored as that entry's primary. GetSupplementedSchema looks a schema up by full name and
 * returns it unchanged when it has no entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Bentley.Collections;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem;
using Bentley.ECSystem.Repository;
using Bentley.Exceptions;

namespace Bentley.DGNECPlugin
{
    // For ECSchemas that have Supplemental ECSchemas, this class handles returning the supplemented ECSchema
    internal partial class SupplementedSchemasManager : NamedValueAccessor<SupplementedSchemasManager, SupplementedSchemasManager>
    {       
        /// <summary>
        /// Keyed by primary schema full name; one entry gathers the primary schema and the names of
        /// all its supplemental schemas.
        /// </summary>
        Dictionary<string, SupplementedSchemaInfo> m_supplementedSchemaInfoMap;
        DgnRepositoryConnection m_connection;
        
        private SupplementedSchemasManager (DgnRepositoryConnection connection)
        {
            m_connection = connection;
            m_supplementedSchemaInfoMap = new Dictionary<string, SupplementedSchemaInfo> ();
            // The schema cache adapter built from the connection is handed to every
            // SupplementedSchemaInfo this manager creates.
            m_schemaCacheAdapter = new DgnSchemaCacheAdapter (m_connection);
        }

        private void AddMappingForSchema (SupplementalSchemaMetaData schemaMetaData, string supplementalSchemaFullName)
        {
            // The key is the primary's full name, formatted from the primary name, major and minor
            // version in the supplemental schema's metadata.
            string primarySchemaFullName = Bentley.ECObjects.ECObjects.FormatFullSchemaName (schemaMetaData.PrimarySchemaName, schemaMetaData.PrimarySchemaMajorVersion, schemaMetaData.PrimarySchemaMinorVersion);

            SupplementedSchemaInfo info = null;
            // The first supplemental schema seen for a primary creates the entry; later ones are
            // added to it, so schemas can be processed in any order.
            if (!m_supplementedSchemaInfoMap.TryGetValue (primarySchemaFullName, out info))
                m_supplementedSchemaInfoMap.Add (primarySchemaFullName, new SupplementedSchemaInfo (supplementalSchemaFullName, m_schemaCacheAdapter));
            else
                info.AddSupplementalSchemaKey (supplementalSchemaFullName);
        }
        
        private void AddMappingForSchema (IECSchema primarySchema)
        {
            string primarySchemaFullName = primarySchema.FullName;
            SupplementedSchemaInfo info = null;
            // If supplemental schemas of this primary came first, the existing entry only gets its
            // primary schema set.
            if (!m_supplementedSchemaInfoMap.TryGetValue (primarySchemaFullName, out info))
                m_supplementedSchemaInfoMap.Add (primarySchemaFullName, new SupplementedSchemaInfo (primarySchema, m_schemaCacheAdapter));
            else
                info.SetPrimarySchema (primarySchema);
        }
        
        internal static IECSchema GetSupplementedSchema(IECSchema schema, DgnRepositoryConnection connection)
        {
            return GetInstance(connection).GetSupplementedSchema(schema);
        }

        private IECSchema GetSupplementedSchema(IECSchema schema)
        {
            SupplementedSchemaInfo info = null;
            // A schema with no entry is returned as it was passed in.
            if (m_supplementedSchemaInfoMap.TryGetValue (schema.FullName, out info))
                return info.GetSupplementedSchema (schema);

            return schema;
        }

        internal static SupplementedSchemasManager GetInstance (DgnRepositoryConnection connection)
        {
            if (null == connection)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("connection"));

		    RepositoryConnection ecConnection = connection.ECConnection;
            // Creates the manager lazily on first use, so every later call for the same connection
            // returns the same cached instance and its collected mappings.
            if (!IsContainedIn(ecConnection.ExtendedData))
            {
                // create only one SupplementedSchemasManager per connection - cache it away!
                SupplementedSchemasManager instance = new SupplementedSchemasManager (connection);
                SetIn (ecConnection, instance);
            }

            return GetFrom (ecConnection.ExtendedData);
        }               

        internal static void ProcessSchema (IECSchema schema, DgnRepositoryConnection connection)
        {
            SupplementedSchemasManager manager = GetInstance (connection);

            SupplementalSchemaMetaData schemaMetaData;
            // A schema that carries supplemental metadata is recorded as a supplemental; otherwise
            // a supplemented schema is recorded as a primary, and any other schema adds nothing.
            if (SupplementalSchemaMetaData.TryGetFromSchema (schema, out schemaMetaData))                
                manager.AddMappingForSchema (schemaMetaData, schema.FullName);
            else if (schema.IsSupplemented)
                manager.AddMappingForSchema (schema);
        }

        internal void Clear()
        {
            // Empties the mappings but leaves the manager cached on its connection.
            if (null != m_supplementedSchemaInfoMap)
                m_supplementedSchemaInfoMap.Clear();
        } 
    }
}
