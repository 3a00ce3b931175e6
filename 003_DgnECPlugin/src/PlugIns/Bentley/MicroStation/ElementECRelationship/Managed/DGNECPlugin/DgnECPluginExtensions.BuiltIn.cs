namespace Bentley.DGNECPlugin
{
    using System.Collections.Generic;
    using Bentley.ECObjects.Schema;
    using Bentley.Properties;

    /// <summary>
    /// The plugin's own extension for the EC data stored as ECXAttributes: a DefaultPersistenceStrategy for the
    /// schemas stored in the file of the connection's root model.
    /// </summary>
    internal sealed class ECXAttributesExtension : DgnECPluginExtension
    {
        protected internal override unsafe IEnumerable<PersistenceStrategy> GetPersistenceStrategies (DgnRepositoryConnection repositoryConnection)
        {
            IList<IECSchema> schemas = ECXAttributesManager.GetStoredSchemas (repositoryConnection.RootDgnCache);
            if (0 == schemas.Count)
                return new PersistenceStrategy[0];
            return new PersistenceStrategy[] { new ComplexElementDefaultPersistenceStrategy (schemas) };
        }
    }

    /// <summary>
    /// The plugin's own extension for the properties of the host's property enablers: a
    /// PropertyEnablerPersistenceStrategies for the schemas of the enablers the PropertyManager holds (but the strategy
    /// adapters', whose schemas their own strategies handle).
    /// </summary>
    internal sealed class ExtensionForPropertyEnablers : DgnECPluginExtension
    {
        protected internal override IEnumerable<PersistenceStrategy> GetPersistenceStrategies (DgnRepositoryConnection repositoryConnection)
        {
            List<IECSchema> schemas = new List<IECSchema> ();
            List<IECSchema> adapted = new List<IECSchema> ();
            foreach (IPropertyEnabler enabler in PropertyManager.Instance.ElementPropertyEnablers ?? new List<IPropertyEnabler> ())
                if (enabler is StrategyAdapterForPropertyEnabler)
                    adapted.Add (enabler.Schema);
            foreach (IECSchema schema in PropertyManager.Instance.SchemaList)
                if (null != schema && !schemas.Contains (schema) && !adapted.Contains (schema))
                    schemas.Add (schema);
            if (0 == schemas.Count)
                return new PersistenceStrategy[0];
            return new PersistenceStrategy[] { new PropertyEnablerPersistenceStrategies (schemas) };
        }
    }
}
