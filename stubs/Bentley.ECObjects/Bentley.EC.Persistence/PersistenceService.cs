// Stand-in for Bentley.EC.Persistence.PersistenceService (EC framework): commits change sets to a repository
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

        /// <summary>Writes each instance of the change set into the connection's store (replacing the one with the
        /// same InstanceId). A closed connection terminates the batch.</summary>
        public virtual void CommitChangeSet(RepositoryConnection connection, ChangeSet changeSet)
        {
            if (!connection.IsOpen)
                throw new BatchExecutionTerminatedException("connection " + connection.DisplayLabel + " is closed");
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
                var provider = providers.FirstOrDefault(p => p.GetECPluginIdentifier(connection.Session)?.ECPluginID == ecPluginId);
                return provider != null ? provider.GetSchema(connection, fullName) : Bentley.ECObjects.ECObjects.LocateSchema(fullName);
            }
            return null;
        }

        /// <summary>The full names of the schemas of the connection: those its plugin's provider reports, else those
        /// of the classes of the instances in its store.</summary>
        public string[] GetSchemaFullNames(RepositoryConnection connection)
        {
            var provider = providers.FirstOrDefault(p => connection.ECPluginId != null && p.GetECPluginIdentifier(connection.Session)?.ECPluginID == connection.ECPluginId);
            if (provider != null)
                return provider.GetLocalSchemaNames(connection);
            return connection.Instances.Select(i => i.ClassDefinition.Schema.FullName).Distinct().ToArray();
        }

        public virtual void CommitChangeSet(RepositoryConnection connection, ChangeSet changeSet, Bentley.Collections.IExtendedParameters extendedParameters) =>
            CommitChangeSet(connection, changeSet);

        public QueryResults ExecuteQuery(RepositoryConnection connection, Query.ECQuery query, int pageSize) =>
            ExecuteQuery(connection, query, pageSize, LoadModifiers.Default, null);

        public QueryResults ExecuteQuery(RepositoryConnection connection, Query.ECQuery query, int pageSize, Bentley.Collections.IExtendedParameters extendedParameters) =>
            ExecuteQuery(connection, query, pageSize, LoadModifiers.Default, extendedParameters);

        /// <summary>The instances of the connection's store that the query selects, in pages of pageSize (all in one
        /// page when pageSize is 0 or less).</summary>
        public virtual QueryResults ExecuteQuery(RepositoryConnection connection, Query.ECQuery query, int pageSize, LoadModifiers loadModifiers, Bentley.Collections.IExtendedParameters extendedParameters)
        {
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
