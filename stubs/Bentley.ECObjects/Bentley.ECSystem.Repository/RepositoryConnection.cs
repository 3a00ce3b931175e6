// Stand-in for Bentley.ECSystem.Repository.RepositoryConnection (EC framework): an open connection to a repository,
// whose instances are held in memory.
using System.Collections.Generic;
using Bentley.ECObjects.Instance;

namespace Bentley.ECSystem.Repository
{
    public class RepositoryConnection
    {
        public RepositoryConnection(string displayLabel)
        {
            DisplayLabel = displayLabel;
        }

        /// <summary>A connection to a repository whose instances other connections share.</summary>
        public RepositoryConnection(string displayLabel, List<IECInstance> instances) : this(displayLabel)
        {
            Instances = instances;
        }

        public string DisplayLabel { get; set; }
        /// <summary>Extended data of the connection.</summary>
        public IDictionary<string, object> ExtendedDataValueSetter { get; } = new Dictionary<string, object>();
        public bool IsOpen { get; private set; } = true;

        /// <summary>The instances the repository holds.</summary>
        public List<IECInstance> Instances { get; } = new List<IECInstance>();

        public void Close() => IsOpen = false;

        /// <summary>Set by RepositoryConnectionService.Open: the session, the EC plugin, its location and connection fields.</summary>
        public Bentley.ECSystem.Session.ECSession Session { get; set; }
        public string ECPluginId { get; set; }
        public string Location { get; set; }
        public ConnectionInfo ConnectionInfo { get; set; }

        public override string ToString() => DisplayLabel;
    }
}
