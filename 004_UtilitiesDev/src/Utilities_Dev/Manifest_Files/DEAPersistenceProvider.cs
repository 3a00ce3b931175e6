/*
 * Registers, as an EC extension, the persistence side of the Design Explorer adapter repository,
 * under the same plugin ID the adapter's connection provider uses. Its main observable role is
 * policy. The repository and connection policy callbacks compare the plugin ID and, only on a
 * match, delegate to GetProviderPolicy, which assigns an assertion to Updateable. The plugin
 * identifier is built once in the constructor and returned unchanged for every session, so all
 * callers share one object.
 */
using System;
using System.Collections.Generic;

using Bentley.EC.Persistence;
using Bentley.EC.Plugin;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

using Bentley.ECSystem;
using Bentley.ECSystem.Operations;
using Bentley.ECSystem.Session;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Repository;

using Bentley.Exceptions;


using Bentley.Collections;

namespace Bentley.ECUISupport.DesignExplorerAdapter
{
    /// <summary>
    /// The ECExtension attribute lets the extension directory discover and instantiate this class.
    /// </summary>
    [ECExtension]
    public class DEAPersistenceProvider : PersistenceProvider
    {
        /// <summary>
        /// Created once per provider instance and shared by every GetECPluginIdentifier call.
        /// </summary>
        private ECPluginIdentifier m_ecpluginIdentifier;
        /// <summary>
        /// Human-readable name paired with the repository provider ID in the plugin identifier.
        /// </summary>
        private static String PROVIDER_NAME = @"Design Explorer Adapter Persistence Provider";

        #region Construction
        public DEAPersistenceProvider()
        {
            // Uses AdapterConstants.REPOSITORY_PROVIDER_ID, the same ID the policy methods compare
            // against. Repositories and connections stamped with that ID are therefore recognised
            // as belonging to this provider.
            this.m_ecpluginIdentifier = new ECPluginIdentifier(AdapterConstants.REPOSITORY_PROVIDER_ID, DEAPersistenceProvider.PROVIDER_NAME);
        }
        #endregion

        #region CommitChangeSet
        public override void CommitChangeSet(RepositoryConnection connection, EC.Persistence.ChangeSet changeSet, string comments, WriteModifiers writeModifiers, IList<ECOperation> preCommitSequence, IList<ECOperation> postCommitSequence, BatchExecutionController<Bentley.ECObjects.Instance.IECInstance> batchExecutionController, IExtendedParameters extendedParameters)
        {
        }
        #endregion // CommitChangeSet

        #region ExecuteOperations
        public override void ExecuteOperations(RepositoryConnection connection, Bentley.EC.Persistence.Query.ECQuery query, string comments, IList<ECOperation> operationSequence, LoadModifiers loadModifiers, WriteModifiers writeModifiers, BatchExecutionController<Bentley.ECObjects.Instance.IECInstance> batchExecutionController, IExtendedParameters extendedParameters)
        {
        }
        public override void ExecuteOperations(RepositoryConnection connection, PageableContainer<Bentley.ECObjects.Instance.IECInstance> container, string comments, IList<ECOperation> operationSequence, LoadModifiers loadModifiers, WriteModifiers writeModifiers, BatchExecutionController<Bentley.ECObjects.Instance.IECInstance> batchExecutionController, IExtendedParameters extendedParameters)
        {
        }
        #endregion

        #region ExecuteQuery
        public override QueryResults ExecuteQuery(RepositoryConnection connection, EC.Persistence.Query.ECQuery query, int pageSize, LoadModifiers loadModifiers, IExtendedParameters extendedParameters)
        {
            return null;
        }
        #endregion // ExecuteQuery

        #region Schema
        public override string[] GetLocalSchemaNames(RepositoryConnection connection)
        {
            return null;
        }

        public override IECSchema GetSchema(RepositoryConnection connection, string schemaFullName)
        {
            return null;
        }
        #endregion // Schema

        #region GetECPluginIdentifier
        public override ECPluginIdentifier GetECPluginIdentifier(ECSession session)
        {
            return this.m_ecpluginIdentifier;
        }
        #endregion // GetECPluginIdentifier

        #region GetPolicy
        public override void GetProviderPolicy(EC.Persistence.PersistenceServicePolicy policy, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            // A new default-constructed assertion is assigned to Updateable on each call. No other
            // policy member is changed here.
            PolicyAssertion assertion = new PolicyAssertion();
            policy.Updateable = assertion;
        }

        public override void GetRepositoryConnectionPolicy(EC.Persistence.PersistenceServicePolicy policy, RepositoryConnection repositoryConnection, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            // Connections from other plugins leave the policy exactly as it came in. Matching ones
            // receive the provider-wide policy, so this entry point and the repository one grant
            // the same assertion.
            if (AdapterConstants.REPOSITORY_PROVIDER_ID == repositoryConnection.RepositoryIdentifier.ECPluginID)
                this.GetProviderPolicy(policy, policyAssertions, extendedParameters);
        }

        public override void GetRepositoryPolicy(EC.Persistence.PersistenceServicePolicy policy, RepositoryIdentifier repositoryIdentifier, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            // Same plugin-ID check as the connection variant, applied to a bare repository
            // identifier instead of a live connection.
            if (AdapterConstants.REPOSITORY_PROVIDER_ID == repositoryIdentifier.ECPluginID)
                this.GetProviderPolicy(policy, policyAssertions, extendedParameters);
        }
        #endregion
    }
}
