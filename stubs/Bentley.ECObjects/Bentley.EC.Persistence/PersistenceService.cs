// Stand-in for Bentley.EC.Persistence.PersistenceService (EC framework): hands queries, commits and schema names to
// the persistence provider of the connection's EC plugin (one added, or registered as an extension), else works on the
// connection's in-memory store.
using System.Linq;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem.Operations;
using Bentley.ECSystem.Repository;

namespace Bentley.EC.Persistence
{
    public class PersistenceService
    {
        readonly System.Collections.Generic.List<Bentley.EC.Plugin.PersistenceProvider> providers = new System.Collections.Generic.List<Bentley.EC.Plugin.PersistenceProvider>();

        /// <summary>The context in which schemas of the connection are located: the connection itself.</summary>
        public object GetSchemaContext(RepositoryConnection connection) => connection;

        /// <summary>Adds an EC plugin's persistence provider.</summary>
        public void AddProvider(Bentley.EC.Plugin.PersistenceProvider provider)
        {
            if (!providers.Contains(provider)) providers.Add(provider);
        }

        /// <summary>The added persistence providers, then those registered as extensions (ExtensionDirectory).</summary>
        System.Collections.Generic.IEnumerable<Bentley.EC.Plugin.PersistenceProvider> Providers =>
            providers.Concat((Bentley.EC.Plugin.PersistenceProvider[])Bentley.ECSystem.Extensibility.ExtensionDirectory.GetSharedImplementationsOf(typeof(Bentley.EC.Plugin.PersistenceProvider))).Distinct();

        /// <summary>The provider of the connection's EC plugin; null when none is known.</summary>
        Bentley.EC.Plugin.PersistenceProvider ProviderOf(RepositoryConnection connection) =>
            connection.ECPluginId == null ? null : Providers.FirstOrDefault(p => p.GetECPluginIdentifier(connection.Session)?.ECPluginID == connection.ECPluginId);

        /// <summary>Writes each instance of the change set into the connection's store (replacing the one with the
        /// same InstanceId). A closed connection terminates the batch.</summary>
        public virtual void CommitChangeSet(RepositoryConnection connection, ChangeSet changeSet) =>
            CommitChangeSet(connection, changeSet, Bentley.Collections.ExtendedParameters.Create());

        /// <summary>Commits the change set with the extended parameters (the provider's, e.g. whether a new instance owns
        /// its element).</summary>
        public virtual void CommitChangeSet(RepositoryConnection connection, ChangeSet changeSet, Bentley.Collections.IExtendedParameters extendedParameters)
        {
            if (!connection.IsOpen)
                throw new BatchExecutionTerminatedException("connection " + connection.DisplayLabel + " is closed");
            var provider = ProviderOf(connection);
            if (provider != null)
            {
                provider.CommitChangeSet(connection, changeSet, "", WriteModifiers.None, null, null, new BatchExecutionController<IECInstance>(), extendedParameters ?? Bentley.Collections.ExtendedParameters.Create());
                return;
            }
            foreach (var instance in changeSet)
            {
                connection.Instances.RemoveAll(i => i.InstanceId == instance.InstanceId);
                if (changeSet.GetState(instance) != ChangeSetElementState.Deleted)
                    connection.Instances.Add(instance);
                else if (instance is Bentley.ECObjects.Instance.IECRelationshipInstance relationship)
                {
                    relationship.Source?.GetRelationshipInstances().Remove(relationship);
                    relationship.Target?.GetRelationshipInstances().Remove(relationship);
                }
            }
        }

        /// <summary>The schema of that name the connection's plugin holds in a version the match type accepts (exact: that
        /// version; latest write compatible: that major version, the minor at least as high); null when it holds none.</summary>
        public IECSchema SupportsSchema(RepositoryConnection connection, string ecPluginId, string schemaName, int versionMajor, int versionMinor, SchemaMatchType matchType)
        {
            foreach (var fullName in GetSchemaFullNames(connection))
            {
                var parts = fullName.Split('.');
                if (parts.Length < 3 || string.Join(".", parts.Take(parts.Length - 2)) != schemaName) continue;
                int major = int.Parse(parts[parts.Length - 2]), minor = int.Parse(parts[parts.Length - 1]);
                bool accepted = matchType == SchemaMatchType.Exact ? major == versionMajor && minor == versionMinor
                    : matchType == SchemaMatchType.LatestWriteCompatible ? major == versionMajor && minor >= versionMinor
                    : true;
                if (!accepted) continue;
                var provider = Providers.FirstOrDefault(p => p.GetECPluginIdentifier(connection.Session)?.ECPluginID == ecPluginId);
                return provider != null ? provider.GetSchema(connection, fullName) : Bentley.ECObjects.ECObjects.LocateSchema(fullName);
            }
            return null;
        }

        /// <summary>The full names of the schemas of the connection: those its plugin's provider reports, else those
        /// of the classes of the instances in its store.</summary>
        public string[] GetSchemaFullNames(RepositoryConnection connection)
        {
            var provider = ProviderOf(connection);
            if (provider != null)
                return provider.GetLocalSchemaNames(connection);
            return connection.Instances.Select(i => i.ClassDefinition.Schema.FullName).Distinct().ToArray();
        }


        public QueryResults ExecuteQuery(RepositoryConnection connection, Query.ECQuery query, int pageSize) =>
            ExecuteQuery(connection, query, pageSize, LoadModifiers.Default, null);

        public QueryResults ExecuteQuery(RepositoryConnection connection, Query.ECQuery query, int pageSize, Bentley.Collections.IExtendedParameters extendedParameters) =>
            ExecuteQuery(connection, query, pageSize, LoadModifiers.Default, extendedParameters);

        /// <summary>The instances of the connection's store that the query selects, in pages of pageSize (all in one
        /// page when pageSize is 0 or less).</summary>
        public virtual QueryResults ExecuteQuery(RepositoryConnection connection, Query.ECQuery query, int pageSize, LoadModifiers loadModifiers, Bentley.Collections.IExtendedParameters extendedParameters)
        {
            var provider = ProviderOf(connection);
            if (provider != null)
                return provider.ExecuteQuery(connection, query, pageSize, loadModifiers, extendedParameters ?? Bentley.Collections.ExtendedParameters.Create());
            bool all = query.ExtendedDataValueSetter.TryGetValue("SelectAllFromDatabase", out var selectAll) && "yes".Equals(selectAll);
            var found = new System.Collections.Generic.List<Bentley.ECObjects.Instance.IECInstance>();
            foreach (var instance in connection.Instances)
                if ((all || query.SearchClasses.Any(c => c.Name == instance.ClassDefinition.Name
                        || query.PolymorphicSearchClasses.Contains(c) && instance.ClassDefinition.Is(c)))
                    && query.WhereClause.All(w => w.Matches(instance)))
                    found.Add(instance);
            return new QueryResults(found, pageSize) { ContainerQuery = query };
        }
    }
}
