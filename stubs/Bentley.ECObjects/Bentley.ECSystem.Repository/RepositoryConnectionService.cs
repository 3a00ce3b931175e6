// Stand-in for Bentley.ECSystem.Repository.RepositoryConnectionService (EC framework): opens connections to the
// repository an EC plugin serves at a location, with the connection information it needs.
using Bentley.Collections;
using Bentley.ECSystem.Session;

namespace Bentley.ECSystem.Repository
{
    public class RepositoryConnectionService : System.IDisposable
    {
        /// <summary>The instances of each repository (EC plugin and location): the connections to it share them.</summary>
        static readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Bentley.ECObjects.Instance.IECInstance>> repositories =
            new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Bentley.ECObjects.Instance.IECInstance>>();

        readonly System.Collections.Generic.List<Bentley.EC.Plugin.RepositoryConnectionProvider> providers = new System.Collections.Generic.List<Bentley.EC.Plugin.RepositoryConnectionProvider>();

        /// <summary>Adds an EC plugin's connection provider, which is asked about the connections (GetState).</summary>
        public void AddProvider(Bentley.EC.Plugin.RepositoryConnectionProvider provider)
        {
            if (!providers.Contains(provider)) providers.Add(provider);
        }

        /// <summary>The added connection providers, then those registered as extensions (ExtensionDirectory).</summary>
        System.Collections.Generic.IEnumerable<Bentley.EC.Plugin.RepositoryConnectionProvider> Providers =>
            System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Concat(providers, (Bentley.EC.Plugin.RepositoryConnectionProvider[])
                Bentley.ECSystem.Extensibility.ExtensionDirectory.GetSharedImplementationsOf(typeof(Bentley.EC.Plugin.RepositoryConnectionProvider))));

        /// <summary>The state the first provider to which the connection applies tells; eDoesNotApply when none.</summary>
        public virtual ConnectionState GetState(RepositoryConnection connection, IExtendedParameters extendedParameters)
        {
            foreach (var provider in Providers)
            {
                var state = provider.GetState(connection, extendedParameters);
                if (state != ConnectionState.eDoesNotApply) return state;
            }
            return ConnectionState.eDoesNotApply;
        }

        public virtual void Close(RepositoryConnection connection, IExtendedParameters extendedParameters)
        {
            new CloseConnectionPreEvent(connection).Trigger(false, 0);
            connection.Close();
            new CloseConnectionPostEvent(connection).Trigger(false, 0);
        }

        /// <summary>Opens a connection: through the added connection provider of that EC plugin, if any; else on the
        /// in-memory repository of that EC plugin and location.</summary>
        /// <summary>Opens a connection to the repository the identifier names.</summary>
        public RepositoryConnection Open(ECSession session, RepositoryIdentifier repositoryIdentifier, ConnectionInfo connectionInfo, IExtendedParameters extendedParameters) =>
            Open(session, repositoryIdentifier.ECPluginID, repositoryIdentifier.Location, connectionInfo, extendedParameters);

        /// <summary>The service is shared: disposing it releases nothing.</summary>
        public void Dispose() { }

        public virtual RepositoryConnection Open(ECSession session, string ecPluginId, string location, ConnectionInfo connectionInfo, IExtendedParameters extendedParameters)
        {
            var opened = OpenConnection(session, ecPluginId, location, connectionInfo, extendedParameters);
            if (opened != null) openConnections.Add(opened);
            return opened;
        }

        /// <summary>The connections opened through the service in that session and not closed yet.</summary>
        public virtual System.Collections.Generic.ICollection<RepositoryConnection> GetOpenConnections(ECSession session, IExtendedParameters extendedParameters)
        {
            openConnections.RemoveAll(c => !c.IsOpen);
            return openConnections.FindAll(c => c.Session == null || c.Session == session);
        }

        static readonly System.Collections.Generic.List<RepositoryConnection> openConnections = new System.Collections.Generic.List<RepositoryConnection>();

        RepositoryConnection OpenConnection(ECSession session, string ecPluginId, string location, ConnectionInfo connectionInfo, IExtendedParameters extendedParameters)
        {
            foreach (var provider in Providers)
                if (provider.GetECPluginIdentifier(session)?.ECPluginID == ecPluginId)
                    return provider.Open(session, location, connectionInfo, extendedParameters);
            var key = ecPluginId + "|" + location;
            if (!repositories.TryGetValue(key, out var instances)) repositories[key] = instances = new System.Collections.Generic.List<Bentley.ECObjects.Instance.IECInstance>();
            var connection = new RepositoryConnection(string.IsNullOrEmpty(location) ? ecPluginId : location, instances);
            connection.Session = session;
            connection.ECPluginId = ecPluginId;
            connection.Location = location;
            connection.ConnectionInfo = connectionInfo;
            return connection;
        }
    }
}
