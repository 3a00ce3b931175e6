// Stand-in for Bentley.EC.Plugin.PersistenceProvider (EC framework): an EC plugin's provider of queries, commits and
// schemas for its repositories, which the PersistenceService holds (AddProvider).
using System.Collections.Generic;
using Bentley.Collections;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem;
using Bentley.ECSystem.Operations;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;

namespace Bentley.EC.Plugin
{
    public abstract class PersistenceProvider
    {
        public abstract void CommitChangeSet(RepositoryConnection connection, ChangeSet changeSet, string comments, WriteModifiers writeModifiers, IList<ECOperation> preCommitSequence, IList<ECOperation> postCommitSequence, BatchExecutionController<IECInstance> batchExecutionController, IExtendedParameters extendedParameters);
        public abstract void ExecuteOperations(RepositoryConnection connection, ECQuery query, string comments, IList<ECOperation> operationSequence, LoadModifiers loadModifiers, WriteModifiers writeModifiers, BatchExecutionController<IECInstance> batchExecutionController, IExtendedParameters extendedParameters);
        public abstract void ExecuteOperations(RepositoryConnection connection, PageableContainer<IECInstance> container, string comments, IList<ECOperation> operationSequence, LoadModifiers loadModifiers, WriteModifiers writeModifiers, BatchExecutionController<IECInstance> batchExecutionController, IExtendedParameters extendedParameters);
        public abstract QueryResults ExecuteQuery(RepositoryConnection connection, ECQuery query, int pageSize, LoadModifiers loadModifiers, IExtendedParameters extendedParameters);
        public abstract string[] GetLocalSchemaNames(RepositoryConnection connection);
        public abstract IECSchema GetSchema(RepositoryConnection connection, string schemaFullName);
        public abstract ECPluginIdentifier GetECPluginIdentifier(ECSession session);
        public abstract void GetProviderPolicy(PersistenceServicePolicy policy, ICollection<string> policyAssertions, IExtendedParameters extendedParameters);
        public abstract void GetRepositoryConnectionPolicy(PersistenceServicePolicy policy, RepositoryConnection repositoryConnection, ICollection<string> policyAssertions, IExtendedParameters extendedParameters);
        public abstract void GetRepositoryPolicy(PersistenceServicePolicy policy, RepositoryIdentifier repositoryIdentifier, ICollection<string> policyAssertions, IExtendedParameters extendedParameters);
        public virtual void GetClassPolicy(PersistenceServicePolicy policy, RepositoryConnection repositoryConnection, IECClass ecClass, ICollection<string> policyAssertions, IExtendedParameters extendedParameters) { }
        public virtual void GetInstancePolicy(PersistenceServicePolicy policy, RepositoryConnection repositoryConnection, ECTypedKey typedKey, ICollection<string> policyAssertions, IExtendedParameters extendedParameters) { }
        public virtual void GetInstancePolicy(PersistenceServicePolicy policy, RepositoryConnection repositoryConnection, IECInstance instance, ICollection<string> policyAssertions, IExtendedParameters extendedParameters) { }
        /// <summary>Providers that store schemas override these; the others cannot import or update one.</summary>
        public virtual void ImportSchema(RepositoryConnection connection, IECSchema schema, IExtendedParameters extendedParameters) =>
            throw new System.NotSupportedException(GetType().Name + " does not import schemas");
        public virtual void UpdateSchema(RepositoryConnection connection, Bentley.ECObjects.Transformation.SchemaGraphNodeDictionary schemaGraph, Bentley.ECObjects.Transformation.SchemaMapCollection schemaMaps, bool deleteSchemasMarkedForDeletion, IExtendedParameters extendedParameters) =>
            throw new System.NotSupportedException(GetType().Name + " does not update schemas");
    }
}
