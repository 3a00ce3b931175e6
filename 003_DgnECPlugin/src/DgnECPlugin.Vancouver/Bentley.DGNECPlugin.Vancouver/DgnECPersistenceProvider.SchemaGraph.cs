using System;
using System.Collections.Generic;
using Bentley.Collections;
using Bentley.EC.Persistence.Operations;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Transformation;

namespace Bentley.DGNECPlugin
{
    // The member of DgnECPersistenceProvider that runs a schema update.
    public partial class DgnECPersistenceProvider
    {
        /// <summary>
        /// Updates the schemas of the connection to the schema graph: the relationships of the updated schemas are
        /// transformed first, then each schema is deleted or updated (instances transformed, stored schema replaced in
        /// every model of the connection that holds it), then the transformed relationships are written back. Returns
        /// whether a model had to be opened (a schema was renamed, deleted or supplemented).
        /// </summary>
        bool UpdateSchemaGraph (DgnRepositoryConnection dgnConnection, SchemaGraphNodeDictionary schemaGraph, Dictionary<IECSchema, SchemaMap> schemasToUpdate, SchemaMapCollection schemaMaps, IExtendedParameters extendedParameters)
        {
            // The models are gathered once, before any schema changes, so every update works on
            // the same set.
            IList<IntPtr> models = dgnConnection.GetScopeModels ();

            Dictionary<string, IECInstance> transformedRelationships = new Dictionary<string, IECInstance> ();
            // This pass runs over the whole set before any schema is deleted or updated, so it
            // reads the relationships against the schemas as still stored. Deleted schemas are
            // skipped.
            foreach (KeyValuePair<IECSchema, SchemaMap> update in schemasToUpdate)
            {
                if (MappingType.Delete != update.Value.MappingType)
                    PreProcessRelationships (dgnConnection, update.Key, update.Value, schemaMaps, schemaGraph, transformedRelationships, extendedParameters);
            }

            bool modelOpened = false;
            foreach (KeyValuePair<IECSchema, SchemaMap> update in schemasToUpdate)
            {
                bool opened = (MappingType.Delete == update.Value.MappingType)
                    ? HandleSchemaDelete (dgnConnection, update.Key, models, extendedParameters)
                    : HandleSchemaUpdate (dgnConnection, update.Key, update.Value, schemaMaps, schemaGraph, models, extendedParameters);
                // The handler runs before the OR. Writing modelOpened || Handle... would
                // short-circuit and skip the remaining schemas once one opened a model.
                modelOpened = modelOpened || opened;
            }

            // The transformed relationships are inserted only after every schema update, so they
            // are written against the updated schemas.
            if (transformedRelationships.Count > 0)
                TransformExistingInstances (dgnConnection, transformedRelationships.Values, PersistenceOperation.Insert, extendedParameters);

            // This is set whether or not a model was opened.
            m_schemaHasChangedInRepository = true;
            return modelOpened;
        }
    }
}

namespace Bentley.DGNECPlugin
{
    // The constructor of DgnECPersistenceProvider.
    public partial class DgnECPersistenceProvider
    {
        /// <summary>
        /// The provider (the EC framework creates it as an [ECExtension]; the first one made is the plugin's instance), of
        /// the plugin's id.
        /// </summary>
        public DgnECPersistenceProvider ()
        {
            // Initialize runs before the identifier is set.
            Initialize ();
            m_ecpluginIdentifier = new Bentley.ECSystem.ECPluginIdentifier (DgnECPersistence.PluginID, "DGN EC Repository");
            // Later providers leave s_instance pointing at the first one.
            if (null == s_instance)
                s_instance = this;
        }
    }
}
