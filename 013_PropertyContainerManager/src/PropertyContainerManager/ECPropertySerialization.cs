/*
 * Wraps a persistence service, a repository connection and a change set, and commits that change
 * set when asked to serialize. A terminated batch is reported as a false result, not as an
 * exception.
 */
using System;

using Bentley.ECSystem;
using Bentley.ECSystem.Repository;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;

using Bentley.EC.Persistence;

using IServiceProvider = System.IServiceProvider;
using Bentley.ApplicationFramework.Interfaces;

namespace Bentley.ApplicationFramework
{
    public class ECPropertySerialization : Bentley.ApplicationFramework.Interfaces.IPropertyContainerSerialization
    {
        private Bentley.EC.Persistence.PersistenceService _persistenceService;
        private Bentley.ECSystem.Repository.RepositoryConnection _connection;
        private Bentley.EC.Persistence.ChangeSet _changeSet;

        /// <summary>
        /// The constructor is private, so instances come only from code inside this class.
        /// </summary>
        private ECPropertySerialization(Bentley.EC.Persistence.PersistenceService persistenceService, Bentley.ECSystem.Repository.RepositoryConnection connection, Bentley.EC.Persistence.ChangeSet changeSet)
        {
            _persistenceService = persistenceService;
            _connection = connection;
            _changeSet = changeSet;
        }

        /// <summary>
        /// Returns true when the commit completes and false when it throws
        /// BatchExecutionTerminatedException. Any other exception from CommitChangeSet is not
        /// caught and reaches the caller.
        /// </summary>
        public bool Serialize()
        {
            bool didSucceed = true;

            try
            {
                _persistenceService.CommitChangeSet(_connection, _changeSet);
            }
            catch (Bentley.ECSystem.Operations.BatchExecutionTerminatedException)
            {
                didSucceed = false;
            }

            return didSucceed;
        }
    }
}
