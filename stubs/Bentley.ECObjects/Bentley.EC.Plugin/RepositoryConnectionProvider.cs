// Stand-in for Bentley.EC.Plugin.RepositoryConnectionProvider (EC framework): an EC plugin's provider of repository
// connections, which the RepositoryConnectionService asks (AddProvider) to open connections and tell their state.
using System.Collections.Generic;
using Bentley.Collections;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;

namespace Bentley.EC.Plugin
{
    public abstract class RepositoryConnectionProvider
    {
        public abstract ConnectionFormatInfo GetConnectionFormat(ECSession session, bool includeValues, IExtendedParameters extendedParameters);
        public virtual ConnectionState GetState(RepositoryConnection connection, IExtendedParameters extendedParameters) => ConnectionState.eDoesNotApply;
        public abstract RepositoryConnection Open(ECSession session, string location, ConnectionInfo connectionInfo, IExtendedParameters extendedParameters);
        public abstract void Close(RepositoryConnection connection, IExtendedParameters extendedParameters);
        public abstract RepositoryIdentifier GetIdentifier(ECSession session, string location, IExtendedParameters extendedParameters);
        public virtual ICollection<RepositoryIdentifier> GetKnownRepositories(ECSession session, IExtendedParameters extendedParameters) => new List<RepositoryIdentifier>();
        public abstract ICollection<RepositoryConnection> GetOpenConnections(ECSession session, RepositoryIdentifier repository, IExtendedParameters extendedParameters);
        public abstract ICollection<RepositoryConnection> GetOpenConnections(ECSession session, IExtendedParameters extendedParameters);
        public abstract ECPluginIdentifier GetECPluginIdentifier(ECSession session);
        public abstract void GetProviderPolicy(RepositoryConnectionServicePolicy policy, ICollection<string> policyAssertions, IExtendedParameters extendedParameters);
        public abstract void GetRepositoryPolicy(RepositoryConnectionServicePolicy policy, RepositoryIdentifier repositoryIdentifier, ICollection<string> policyAssertions, IExtendedParameters extendedParameters);
        public abstract void GetRepositoryConnectionPolicy(RepositoryConnectionServicePolicy policy, RepositoryConnection repositoryConnection, ICollection<string> policyAssertions, IExtendedParameters extendedParameters);
        public abstract void GetClassPolicy(RepositoryConnectionServicePolicy policy, RepositoryConnection repositoryConnection, IECClass ecClass, ICollection<string> policyAssertions, IExtendedParameters extendedParameters);
        public abstract void GetInstancePolicy(RepositoryConnectionServicePolicy policy, RepositoryConnection repositoryConnection, ECTypedKey typedKey, ICollection<string> policyAssertions, IExtendedParameters extendedParameters);
        public abstract void GetInstancePolicy(RepositoryConnectionServicePolicy policy, RepositoryConnection repositoryConnection, IECInstance instance, ICollection<string> policyAssertions, IExtendedParameters extendedParameters);
        /// <summary>Providers that create repositories override these; the others create none.</summary>
        public virtual RepositoryIdentifier Create(ECSession session, IECInstance propertiesInstance, IExtendedParameters extendedParameters) =>
            throw new System.NotSupportedException(GetType().Name + " does not create repositories");
        public virtual ICollection<IECClass> GetCreationProperties(ECSession session, IExtendedParameters extendedParameters) => new List<IECClass>();
    }
}
