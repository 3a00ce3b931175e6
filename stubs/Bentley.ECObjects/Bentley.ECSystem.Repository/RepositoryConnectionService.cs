// Stand-in for Bentley.ECSystem.Repository.RepositoryConnectionService (EC framework): opens connections to the
// repository an EC plugin serves at a location, with the connection information it needs.
using Bentley.Collections;
using Bentley.ECSystem.Session;

namespace Bentley.ECSystem.Repository
{
    public class RepositoryConnectionService
    {
        /// <summary>The instances of each repository (EC plugin and location): the connections to it share them.</summary>
        static readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Bentley.ECObjects.Instance.IECInstance>> repositories =
            new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Bentley.ECObjects.Instance.IECInstance>>();

        public virtual void Close(RepositoryConnection connection, IExtendedParameters extendedParameters) => connection.Close();

        public virtual RepositoryConnection Open(ECSession session, string ecPluginId, string location, ConnectionInfo connectionInfo, IExtendedParameters extendedParameters)
        {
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
