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

        /// <summary>A connection that an EC plugin's connection provider opens on the repository it identifies.</summary>
        public RepositoryConnection(Bentley.ECSystem.Session.ECSession session, RepositoryIdentifier repositoryIdentifier, ConnectionInfo connectionInfo, string displayLabel) : this(displayLabel)
        {
            Session = session;
            this.repositoryIdentifier = repositoryIdentifier;
            ECPluginId = repositoryIdentifier.ECPluginID;
            Location = repositoryIdentifier.Location;
            ConnectionInfo = connectionInfo;
        }

        /// <summary>A connection an EC plugin's connection provider opens for a user, with extended data.</summary>
        public RepositoryConnection(Bentley.ECSystem.Session.ECSession session, RepositoryIdentifier repositoryIdentifier, ConnectionInfo connectionInfo, string userName, Bentley.Collections.IExtendedParameters extendedParameters)
            : this(session, repositoryIdentifier, connectionInfo, repositoryIdentifier.DisplayLabel ?? repositoryIdentifier.Location)
        {
            UserName = userName;
            if (extendedParameters != null)
                foreach (var entry in extendedParameters) ExtendedDataValueSetter[entry.Key] = entry.Value;
        }

        public string UserName { get; }

        /// <summary>A connection to a repository whose instances other connections share.</summary>
        public RepositoryConnection(string displayLabel, List<IECInstance> instances) : this(displayLabel)
        {
            Instances = instances;
        }

        public string DisplayLabel { get; set; }
        /// <summary>Extended data of the connection.</summary>
        public IDictionary<string, object> ExtendedDataValueSetter { get; } = new Bentley.Collections.ExtendedParameters();
        public Bentley.Collections.IExtendedParameters ExtendedData => (Bentley.Collections.IExtendedParameters)ExtendedDataValueSetter;
        RepositoryIdentifier repositoryIdentifier;
        /// <summary>The repository: the one a connection provider opened, else the EC plugin and location the
        /// connection was opened with.</summary>
        public RepositoryIdentifier RepositoryIdentifier =>
            repositoryIdentifier ?? (repositoryIdentifier = new RepositoryIdentifier(ECPluginId, Location, DisplayLabel, DisplayLabel, null));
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
