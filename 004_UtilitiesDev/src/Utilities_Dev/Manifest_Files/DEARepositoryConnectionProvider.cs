/*
 * Opens, tracks and closes connections to the Design Explorer adapter repository. Each connection
 * wraps a Design Explorer IProvider that the caller places in extendedParameters under the
 * location string. Open enables that provider, builds a RepositoryIdentifier carrying the adapter
 * plugin ID and the location, stores the provider in the connection's extended data under the same
 * key, and records the connection in a lazily created dictionary. Close uses the location to find
 * the provider again, disables it and drops the connection; GetState and GetOpenConnections answer
 * from that dictionary. Policy callbacks mark the provider openable and hidden, and make
 * repositories openable only when they carry the adapter plugin ID.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Bentley.Logging;

using Bentley.ECSystem;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Operations;

using Bentley.DesignExplorer;

using Bentley.EC.Plugin;

using Bentley.ECObjects.Instance;

using Bentley.ECObjects.Schema;


using Bentley.Exceptions;
using Bentley.Collections;


namespace Bentley.ECUISupport.DesignExplorerAdapter
{
    /// <summary>
    /// Class: DEARepositoryConnectionProvider
    /// Description: Implements RepositoryConnectionProvider class for connecting to Design Explorer Adapter Provider.
    /// </summary>
    [ECExtension]
    public class DEARepositoryConnectionProvider : RepositoryConnectionProvider
    {
        /// <summary>
        /// Built once in the constructor and returned for every session.
        /// </summary>
        private ECPluginIdentifier m_ecpluginIdentifier;
        private static String PROVIDER_NAME = @"Design Explorer Adapter Repository Connection Provider";
        /// <summary>
        /// Stays null until the first successful Open. Key and value are the same connection, so
        /// the map acts as a set of connections this instance opened. Close removes entries, so
        /// only connections still open are listed.
        /// </summary>
        private Dictionary<RepositoryConnection, RepositoryConnection> m_openConnections;

        #region Static Methods
        /// <summary>
        /// Ownership is decided only by the plugin ID in the connection's identifier, not by
        /// whether this instance opened the connection.
        /// </summary>
        public static bool IsOurConnection(RepositoryConnection connection)
        {
            return (connection.RepositoryIdentifier.ECPluginID == AdapterConstants.REPOSITORY_PROVIDER_ID);
        }
        #endregion

        #region Construction
        public DEARepositoryConnectionProvider()
        {
            this.m_ecpluginIdentifier = new ECPluginIdentifier(AdapterConstants.REPOSITORY_PROVIDER_ID, DEARepositoryConnectionProvider.PROVIDER_NAME);
        }
        #endregion

        #region Connection Manipulation
        public override ConnectionFormatInfo GetConnectionFormat(ECSession session, bool includeValues, IExtendedParameters extendedParameters)
        {
            return null;
        }

        public override ConnectionState GetState(RepositoryConnection connection, IExtendedParameters extendedParameters)
        {
            if (null == connection)
                throw ThrowingPolicy.Apply(new ArgumentNullException(@"connection"));

            // This check runs before the ownership check. Until something has been opened here,
            // even a connection from another plugin reports eClosed rather than eDoesNotApply.
            if (null == m_openConnections)
            {
                return ConnectionState.eClosed;
            }

            if (!IsOurConnection(connection))
            {
                return ConnectionState.eDoesNotApply;
            }

            // A tracked connection reports both flags combined, eOpen |
            // eConnectedWithOtherProvider. A connection of this plugin that was never opened here,
            // or was already closed, falls through to eClosed.
            if (m_openConnections.ContainsKey(connection))
            {
                return (ConnectionState.eOpen | ConnectionState.eConnectedWithOtherProvider);
            }

            return ConnectionState.eClosed;
        }

        /// <summary>
        /// Method: Open
        /// Description: Connect with Design Explorer Adpater provider using the instance provided in extendedParameters.
        ///              A connection to the Design explorer adapter provider is established using the instance of Bentley.DesignExplorer.IProvider
        ///              class stored under the location key in extended parameters.
        ///              The instance of this class holds information about the source repository in whose context Design Explorer Adapter will provide navigation context.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="location">The key under which the provider instance is stored in extendedParameters.</param>
        /// <param name="connectionInfo">The connection info.</param>
        /// <param name="extendedParameters">Holds the Design Explorer provider instance under the location key.</param>
        /// <returns>
        /// A connection to the Design Explorer Adapter provider, or null, if no provider instance is found for the given location.
        /// </returns>
        public override RepositoryConnection Open(ECSession session, string location, ConnectionInfo connectionInfo, IExtendedParameters extendedParameters)
        {
            if (null == session)
                throw ThrowingPolicy.Apply(new ArgumentNullException(@"session"));

            // An empty location is rejected as well, because it is the key used both to find the
            // provider now and for Close to recover it later.
            if (String.IsNullOrEmpty(location))
                throw ThrowingPolicy.Apply(new ArgumentNullException(@"location"));

            // Missing parameters, a missing key or a null entry all yield null instead of an
            // exception. A non-null entry that is not an IProvider fails the cast with
            // InvalidCastException.
            if (null == extendedParameters)
                return null;

            if (!extendedParameters.ContainsKey(location))
                return null;
            IProvider desProvider = (IProvider)extendedParameters[location];
            if (null == desProvider)
                return null;
            // The provider is enabled before the connection exists. Close is where the matching
            // Disable happens.
            desProvider.Enable();
            RepositoryConnection repositoryConnection;
            string displayLabel = desProvider.LocalizedName;
            
            // The location is stored in the identifier so Close can read it back through
            // RepositoryIdentifier.Location. The provider's localized name serves as both
            // identifier labels and as the connection's display label.
            RepositoryIdentifier repositoryIdentifier = new RepositoryIdentifier(AdapterConstants.REPOSITORY_PROVIDER_ID, location, displayLabel, displayLabel, AdapterConstants.REPOSITORY_PROVIDER_IMAGE_MONIKER);
            repositoryConnection = new RepositoryConnection(session, repositoryIdentifier, null, displayLabel);
            
            ((IAddAndSetNamedValues<Object>)repositoryConnection.ExtendedDataValueSetter).Add(location, desProvider);
            // The provider has just been attached to the connection's extended data under the
            // location key, which is where Close looks it up. The tracking dictionary is created
            // on first use.
            if (null == m_openConnections)
            {
                m_openConnections = new Dictionary<RepositoryConnection, RepositoryConnection>();
            }
            // Dictionary.Add throws ArgumentException if an equal connection key is already
            // present.
            m_openConnections.Add(repositoryConnection,repositoryConnection);
            return repositoryConnection;
        }

        public override void Close(RepositoryConnection connection, IExtendedParameters extendedParameters)
        {
            if (null == connection)
                throw ThrowingPolicy.Apply(new ArgumentNullException(@"connection"));

            // Connections not opened by this instance, or already closed, are ignored, so closing
            // the same connection twice returns quietly the second time.
            Dictionary<RepositoryConnection, RepositoryConnection> connections = this.m_openConnections;
            if (null == connections || !connections.ContainsKey(connection))
                return;

            string location = connection.RepositoryIdentifier.Location;
            // Reads back the provider that Open stored under the location key. Disable undoes
            // Open's Enable before the connection stops being tracked.
            IProvider navProvider = (IProvider)connection.ExtendedData[location];
            navProvider.Disable();
            m_openConnections.Remove(connection);
        }
        
        #endregion

        #region Connection Querying
        public override RepositoryIdentifier GetIdentifier(ECSession session, string location, IExtendedParameters extendedParameters)
        {
            return null;
        }

        public override ICollection<RepositoryIdentifier> GetKnownRepositories(ECSession session, IExtendedParameters extendedParameters)
        {
            return null;
        }

        public override ICollection<RepositoryConnection> GetOpenConnections(ECSession session, RepositoryIdentifier repository, IExtendedParameters extendedParameters)
        {
            if (null == session)
                throw ThrowingPolicy.Apply(new ArgumentNullException(@"session"));

            // An empty list, not null, is returned when nothing is open.
            List<RepositoryConnection> repositoryConnections = new List<RepositoryConnection>();

            Dictionary<RepositoryConnection, RepositoryConnection> connections = m_openConnections;
            if (null == connections)
                return repositoryConnections;

            foreach (var connection in connections.Values)
            {
                // Only connections belonging to the calling session are listed; connections of
                // other sessions in the same provider are skipped.
                if (session.ID != connection.Session.ID)
                    continue;

                // A null repository means no repository filter. Otherwise each connection's
                // identifier is compared with the given one using ==.
                if (null == repository || connection.RepositoryIdentifier == repository)
                    repositoryConnections.Add(connection);
            }

            return repositoryConnections;
        }

        public override ICollection<RepositoryConnection> GetOpenConnections(ECSession session, IExtendedParameters extendedParameters)
        {
            // Lists every open connection of the session across all repositories.
            return GetOpenConnections(session, null, extendedParameters);
        }

        #endregion

        #region GetPolicy
        public override ECPluginIdentifier GetECPluginIdentifier(ECSession session)
        {
            return this.m_ecpluginIdentifier;
        }

        public override void GetProviderPolicy(RepositoryConnectionServicePolicy policy, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            // The same assertion instance is set for both Openable and Hidden.
            PolicyAssertion assertion = new PolicyAssertion();
            policy.Openable = assertion;
            policy.Hidden = assertion;
        }

        public override void GetRepositoryPolicy(RepositoryConnectionServicePolicy policy, RepositoryIdentifier repositoryIdentifier, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            // Only repositories carrying this adapter's plugin ID are marked openable. Others
            // leave the policy unchanged.
            if (repositoryIdentifier.ECPluginID == AdapterConstants.REPOSITORY_PROVIDER_ID)
            {
                PolicyAssertion assertion = new PolicyAssertion();
                policy.Openable = assertion;
            }
        }

        public override void GetRepositoryConnectionPolicy(RepositoryConnectionServicePolicy policy, RepositoryConnection repositoryConnection, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            // Connection, class and instance policies all reduce to the repository policy of the
            // connection's identifier. The class, key and instance arguments therefore do not
            // affect the result.
            this.GetRepositoryPolicy(policy, repositoryConnection.RepositoryIdentifier, policyAssertions, extendedParameters);
        }

        public override void GetClassPolicy(RepositoryConnectionServicePolicy policy, RepositoryConnection repositoryConnection, IECClass ecClass, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            this.GetRepositoryPolicy(policy, repositoryConnection.RepositoryIdentifier, policyAssertions, extendedParameters);
        }

        public override void GetInstancePolicy(RepositoryConnectionServicePolicy policy, RepositoryConnection repositoryConnection, ECTypedKey typedKey, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            this.GetRepositoryPolicy(policy, repositoryConnection.RepositoryIdentifier, policyAssertions, extendedParameters);
        }

        public override void GetInstancePolicy(RepositoryConnectionServicePolicy policy, RepositoryConnection repositoryConnection, IECInstance instance, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            this.GetRepositoryPolicy(policy, repositoryConnection.RepositoryIdentifier, policyAssertions, extendedParameters);
        }
        #endregion
    }
}
