/*
 * Implements a persistence provider that serves EC queries, change sets, operations, policies and
 * schema import or update over DGN repositories. A lazily created singleton keeps the list of open
 * RepositoryConnections and the repository of the active model. The Open methods wrap a model
 * reference and hand it to ConnectToModel, and CloseModelConnection undoes that through
 * DisconnectFromModel. Other public calls map a RepositoryConnection to its
 * DgnRepositoryConnection through Utils and delegate to its DgnECRepository or to a
 * PersistenceStrategy. Schema updates filter schema maps, transform or delete stored instances and
 * relationships, rewrite the schema in each model cache, re-register strategies and then refresh
 * open connections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Standards;
using Bentley.ECObjects.Transformation;
using Bentley.ECObjects.Units;
using Bentley.ECSystem;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Operations;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Operations;
using Bentley.EC.Persistence.Query;
using Bentley.EC.Plugin;
using Bentley.ECPlugin.Common;
using Bentley.ECObjects;
using Bentley.Exceptions;
using Bentley.Logging;
using Bentley.Collections;

namespace Bentley.DGNECPlugin
{   /// <summary>
    /// Provider for accessing data on a DGN ECRepository.
    /// </summary>
    [ECExtension]
    public partial class DgnECPersistenceProvider : PersistenceProvider
    {
        /// <summary>
        /// The singleton instance of this service provider.
        /// </summary>
        static DgnECPersistenceProvider s_instance = null;

        /// <summary>
        /// The list of open DgnECRepositoryConnections.
        /// </summary>
        List<RepositoryConnection> m_openConnectionsList;

        /// <summary>
        /// The DgnECRepository that is loaded in the Active DGNECModel if one exists.
        /// </summary>
        DgnECRepository m_activeRepository;

        /// <summary>
        /// Space holder in case we need any additional information for the PersistenceProvider.
        /// </summary>
        ECPluginIdentifier m_ecpluginIdentifier;

        /// <summary>
        /// Connection currently in the process of updating its schema. Repository Schema change event is ignored for this connection.
        /// </summary>
        RepositoryConnection m_connectionToSkipOnSchemaPersistenceChangedEventHandling = null;

        /// <summary>
        /// Flag indicating whether we should skip handling the schema changed event.
        /// </summary>
        bool m_skipSchemaPersistenceChangedEventHandling = false;

        /// <summary>
        /// Flag indicating that a schema has changed in repository
        /// </summary>
        bool m_schemaHasChangedInRepository = false;

        /// <summary>
        /// Gets an instance of the DgnECPersistenceProvider.
        /// </summary>
        /// <returns></returns>
        public static DgnECPersistenceProvider GetInstance()
        {
            // The first call creates the instance and later calls return that same object, so
            // every caller shares one list of open connections and one active repository.
            if (null == s_instance)
                s_instance = new DgnECPersistenceProvider();

            return s_instance;
        }

        /// <summary>
        /// Sets the AddIn on the EventManager, so it
        /// canat the appropriate time open DgnFiles (rdrawings) and wire up the events.
        /// </summary>
        /// <param name="addIn"></param>
        internal static void SetAddIn (MicroStation.AddIn addIn)
        {
            // This is static and does not touch the provider singleton. It only hands the add-in
            // to the EventManager singleton.
            EventManager.GetInstance().Init (addIn);
        }

        /// <summary>
        /// Collects the distinct DgnECRepository objects behind the open connections, in the order
        /// first seen. Several connections can map to the same repository, as ImportSchema's
        /// comparison shows, so duplicates are dropped. Example: three open connections where two
        /// share repository R1 and one uses R2 give [R1, R2]. With no open connections the result
        /// is empty.
        /// </summary>
        internal IEnumerable<DgnECRepository> GetOpenDgnECRepositories ()
        {
            List <DgnECRepository> openDgnECRepositories = new List<DgnECRepository>();

            foreach (RepositoryConnection connection in m_openConnectionsList)
            {
                // The result is dereferenced directly, so each listed connection must still carry
                // its plugin-side connection. DisconnectFromModel removes a connection from the
                // list in the same step that clears this mapping.
                DgnRepositoryConnection dgnConnection = Utils.GetDgnRepositoryConnection (connection);
                // Contains keeps each repository object once, however many connections point at
                // it.
                if (!openDgnECRepositories.Contains (dgnConnection.DgnECRepository))
                {
                    openDgnECRepositories.Add (dgnConnection.DgnECRepository);
                }
            }
            return openDgnECRepositories;
        }

        /// <summary>
        /// Executes a query against the specified repository.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="query"></param>
        /// <param name="pageSize"></param>
        /// <param name="loadModifiers"></param>
        /// <param name="extendedParameters"></param>
        /// <returns></returns>
        public override QueryResults ExecuteQuery (RepositoryConnection connection, ECQuery query, int pageSize,
                                                    LoadModifiers loadModifiers, IExtendedParameters extendedParameters)
        {
            // The stopwatch and the process handle are created only when the performance logger
            // enables the matching severity. The logging blocks below re-check the same severities
            // before using them.
            Stopwatch stopwatch = null;
            Process currentProcess = null;

            // Timing starts before the connection check and covers both query execution and
            // QueryResults construction.
            if (s_perfromanceLog.isSeverityEnabled (SEVERITY.SEVERITY_info))
            {
                stopwatch = new Stopwatch();
                stopwatch.Start();
            }

            if (s_perfromanceLog.isSeverityEnabled (SEVERITY.SEVERITY_trace))
            {
                currentProcess = Process.GetCurrentProcess();
            }

            // An invalid connection yields null rather than an exception, so callers receive no
            // result set at all.
            if (!global::Module1.IsValidConnection (connection))
                return null;

            // The query is checked after the connection, so an invalid connection with a null
            // query returns null instead of throwing.
            if (null == query)
                throw ThrowingPolicy.Apply(new ArgumentNullException("query"));

            QueryResults queryResults = null;

            try
            {
                // ExecuteQueryInternal runs the query through the repository. The supplier's Count
                // becomes the total count of the paged QueryResults, and the original query is
                // kept on the result.
                QueryResultsDataSupplier queryResultsDataSupplier = ExecuteQueryInternal (connection, query, pageSize, loadModifiers, extendedParameters);
                queryResults = new QueryResults (connection, queryResultsDataSupplier.Count, pageSize, queryResultsDataSupplier, query);
            }
            catch (Exception ex)
            {
                // The handling policy sees every failure, and then the bare throw rethrows the
                // original exception with its stack trace intact.
                HandlingPolicy.Apply (ex);
                throw;
            }

            if (s_perfromanceLog.isSeverityEnabled (SEVERITY.SEVERITY_info))
            {
                stopwatch.Stop();
                // Elapsed milliseconds are turned into a TimeSpan for the message.
                // queryResults.Count is only read on success, because any exception above has
                // already been rethrown.
                s_perfromanceLog.info (string.Format (CultureInfo.InvariantCulture, "Query '{0}' executed in '{1}' time span. {2} instances found", query, TimeSpan.FromMilliseconds (stopwatch.ElapsedMilliseconds), queryResults.Count));
            }

            if (s_perfromanceLog.isSeverityEnabled (SEVERITY.SEVERITY_trace))
            {
                long peakVirtualMemory = 0;

                if (!currentProcess.HasExited)
                {
                    currentProcess.Refresh();
                    peakVirtualMemory = currentProcess.PeakVirtualMemorySize64;
                }

                // The factor 0.00000095367431640625 equals 1/1048576 and converts bytes to
                // mebibytes; for example, 524288000 bytes prints as 500.00. If the process has
                // exited, the value stays 0. Refresh is called first because Process caches its
                // counters after the first read.
                s_perfromanceLog.trace (string.Format (CultureInfo.InvariantCulture, "Query '{0}' peak virtual memory '{1:f2}' MB.", query, peakVirtualMemory * 0.00000095367431640625));
            }


            return queryResults;
        }

        /// <summary>
        /// Get the names of schemas stored directly in this connection
        /// (a union of unpromoted schemas and schemas in promoted groups)
        ///</summary>
        /// <param name="connection">Repository Connection whose local schema names we are trying to find.</param>
        /// <returns></returns>
        public override string[] GetLocalSchemaNames (RepositoryConnection connection)
        {
            // An invalid connection gives null, not an empty array. A valid connection without a
            // plugin-side connection gives an empty array.
            if (!global::Module1.IsValidConnection (connection))
                return null;

            try
            {
                DgnRepositoryConnection dgnConnection = Utils.GetDgnRepositoryConnection (connection);

                List<string> schemaNames = new List<string>();

                if (null != dgnConnection)
                {
                    // Names are copied into a fresh list and then a new array, so changes to the
                    // returned array do not reach the connection's own collection.
                    foreach (string fullName in dgnConnection.GetLocalSchemaNames())
                    {
                        schemaNames.Add (fullName);
                    }
                }

                return schemaNames.ToArray ();
            }
            catch (Exception ex)
            {
                HandlingPolicy.Apply (ex);
                throw;
            }
        }


        /// <summary>
        /// Gets the specified schema.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="schemaFullName"></param>
        /// <returns></returns>
        public override IECSchema GetSchema (RepositoryConnection connection, string schemaFullName)
        {
            // Null is returned for an invalid connection or a missing plugin-side connection.
            // Otherwise the result comes straight from the connection's GetSchema.
            if (!global::Module1.IsValidConnection (connection))
                return null;

            try
            {
                DgnRepositoryConnection dgnConnection = Utils.GetDgnRepositoryConnection (connection);

                if (null != dgnConnection)
                {
                    return dgnConnection.GetSchema (schemaFullName);
                }
            }
            catch (Exception ex)
            {
                HandlingPolicy.Apply (ex);
                throw;
            }

            return null;
        }

        /// <summary>
        /// Opens a connection to a drawing model that has been loaded in memory.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="dgnModelRefWrapper"></param>
        internal virtual void ConnectToModel (RepositoryConnection connection, DgnModelRefWrapper dgnModelRefWrapper, DgnECConnectionOptions options)
        {
            // The plugin-side connection is created before the try so that the catch can dispose
            // it. The connection is added to the open list only after Initialize succeeds, so a
            // failed open leaves no entry behind and the exception propagates.
            DgnRepositoryConnection dgnRepository = new DgnRepositoryConnection (connection);

            try
            {
                s_log.info ("Opening ECRepository: " + connection.DisplayLabel);

                dgnRepository.Initialize (dgnModelRefWrapper, options);

                s_log.info ("Opened ECRepository: " + connection.DisplayLabel);
                m_openConnectionsList.Add (connection);

                // Only a wrapper for the active model sets the active repository. Opening a
                // non-active model leaves any earlier active repository in place until
                // DisconnectFromModel clears it.
                if (dgnModelRefWrapper.IsActiveModel)
                {
                    m_activeRepository = dgnRepository.DgnECRepository;
                }
            }
            catch (Exception)
            {
                // On failure, the half-initialized plugin-side connection is released before the
                // exception is rethrown.
                if (null != dgnRepository)
                    dgnRepository.Dispose ();

                throw;
            }
        }

        /// <summary>
        /// Closes a connection previously opened with OpenModelConnection.
        /// </summary>
        /// <param name="connection"></param>
        internal virtual void DisconnectFromModel (RepositoryConnection connection)
        {
            // Unlike most entry points, this one throws on a null connection. A connection that is
            // not in the open list only logs a warning and returns, so a second close produces
            // only that warning.
            if (null == connection)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("connection"));

            if (!m_openConnectionsList.Contains (connection))
            {
                s_log.warning ("Attempted to close connection " + connection.DisplayLabel + ", but that connection was not open.");
                return;
            }

            DgnRepositoryConnection dgnConnection = Utils.GetDgnRepositoryConnection (connection);
            // Order matters. The connection is first flagged as closed and its plugin-side mapping
            // cleared, so later Utils lookups no longer find it, and only then is it removed from
            // the open list.
            NamedValueAccessor<RepositoryConnectionClosed, bool>.SetIn (connection, true);
            Utils.SetDgnRepositoryConnection (connection, null);
            Utils.Assert (null != dgnConnection);

            m_openConnectionsList.Remove (connection);

            s_log.info ("Disconnected from model: " + connection.DisplayLabel);
            // The active repository is dropped only when the closing connection used it and no
            // remaining open connection maps to it. The removal above must come first, or
            // HasActiveConnections would still count this connection. Example: with two
            // connections on the active repository, closing one keeps it active and closing the
            // second clears it.
            if ((m_activeRepository == dgnConnection.DgnECRepository) && !HasActiveConnections())
            {
                m_activeRepository = null;
            }

            // The plugin-side connection is disposed last, after every field that referenced it
            // has been updated.
            if (null != dgnConnection)
                dgnConnection.Dispose ();
        }

        /// <summary>
        /// This is the shared core of ExecuteQuery and the query-based ExecuteOperations. It
        /// resolves the plugin-side connection, lets its DgnECRepository run the query and returns
        /// the raw data supplier. Validation, error handling and wrapping in QueryResults are left
        /// to the callers.
        /// </summary>
        internal virtual QueryResultsDataSupplier ExecuteQueryInternal
            (RepositoryConnection connection, ECQuery query, int pageSize, LoadModifiers loadModifiers, IExtendedParameters contextMap)
        {
            // Debug timing uses the repository's logger, separate from the performance logger in
            // ExecuteQuery. ElapsedMilliseconds times 0.001 gives seconds, so 1234 ms is logged as
            // 1.2340.
            bool logTime = DgnECRepository.Log.isSeverityEnabled (SEVERITY.SEVERITY_debug);
            Stopwatch sw = null;

            if (logTime)
            {
                sw = new Stopwatch ();
                sw.Start ();
            }

            OnStartExecuteQuery (connection);

            DgnRepositoryConnection dgnConnection = GetDgnRepositoryConnection (connection);
            // Each query is answered by the repository owning the connection, with the plugin-side
            // connection passed along so the repository knows which model it serves.
            QueryResultsDataSupplier queryResults = GetDgnECRepository (dgnConnection).ExecuteQuery (dgnConnection, query, pageSize, loadModifiers, contextMap);

            if (logTime)
            {
                sw.Stop ();
                DgnECRepository.Log.debug (string.Format (CultureInfo.InvariantCulture, "Executed {0} in {1:0.0000} seconds. Found {2} ECInstances", query.ToString (), (sw.ElapsedMilliseconds * 0.001), queryResults.Count));
            }
            return queryResults;
        }

        /// <summary>
        /// Commits the given change set to the specified connection.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="changeSet"></param>
        /// <param name="comments"></param>
        /// <param name="writeModifiers"></param>
        /// <param name="preCommitSequence"></param>
        /// <param name="postCommitSequence"></param>
        /// <param name="batchExecutionController"></param>
        /// <param name="extendedParameters"></param>
        public override void CommitChangeSet (RepositoryConnection connection,
                                              ChangeSet changeSet,
                                              string comments,
                                              WriteModifiers writeModifiers,
                                              IList<ECOperation> preCommitSequence,
                                              IList<ECOperation> postCommitSequence,
                                              BatchExecutionController<IECInstance> batchExecutionController,
                                              IExtendedParameters extendedParameters)
        {
            // An invalid connection turns the commit into a silent no-op, while a null change set
            // throws.
            if (!global::Module1.IsValidConnection (connection))
                return;

            if (null == changeSet)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("changeSet"));

            try
            {
                // An empty change set returns before the read-only check, so committing nothing to
                // a read-only connection succeeds without error.
                if (!changeSet.GetEnumerator(ChangeSetEnumeratorFlags.None).MoveNext())
                {
                    return;
                }

                DgnRepositoryConnection connectionDetails = GetDgnRepositoryConnection (connection);
                // A read-only connection rejects any non-empty change set with
                // OperationNotSupportedException, which still passes through the handling policy
                // below.
                if (connectionDetails.IsRootModelReadOnly)
                    throw ThrowingPolicy.Apply (new OperationNotSupportedException ("Cannot edit a read-only connection: " + connection.DisplayLabel));

                // This context overload takes pre- and post-commit operation sequences. The
                // overload in ExecuteOperationsOnInstance instead takes load modifiers and a
                // single operation sequence.
                DgnECOperationsContext context = new DgnECOperationsContext (connectionDetails,
                                                                             writeModifiers,
                                                                             preCommitSequence,
                                                                             postCommitSequence,
                                                                             batchExecutionController,
                                                                             comments,
                                                                             extendedParameters);
                // The whole change set is handed to the repository in one call, together with the
                // context.
                GetDgnECRepository (connectionDetails).CommitChangeSet (context, changeSet);
            }
            catch (Exception ex)
            {
                HandlingPolicy.Apply (ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the ECPersistence policy for DgnCommon.
        /// </summary>
        /// <param name="policy"></param>
        /// <param name="policyAssertions"></param>
        /// <param name="extendedParameters"></param>
        public override void GetProviderPolicy (PersistenceServicePolicy policy, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            // A fresh default policy is built on each call and its opt-in assertions are merged
            // into the caller's policy. The policyAssertions and extendedParameters arguments do
            // not affect the result.
            PersistenceServicePolicy persistenceServicePolicy = global::Module1.CreateDefaultPolicy ();
            policy.AcquireOptInPolicyAssertions (persistenceServicePolicy);

            return;
        }

        /// <summary>
        /// Gets the ECPersistence policy for DGN.
        /// </summary>
        /// <param name="policy"></param>
        /// <param name="repositoryIdentifier"></param>
        /// <param name="policyAssertions"></param>
        /// <param name="extendedParameters"></param>
        public override void GetRepositoryPolicy (PersistenceServicePolicy policy, RepositoryIdentifier repositoryIdentifier, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            // Only repositories whose plugin id equals this exact string receive the provider
            // policy. For any other id, the supplied policy is left untouched.
            if (repositoryIdentifier.ECPluginID == "Bentley.DGNECPlugin")
            {
                GetProviderPolicy (policy, policyAssertions, extendedParameters);
            }
        }

        /// <summary>
        /// Gets the ECPersistence policy for the DGN Connection.
        /// </summary>
        /// <param name="policy"></param>
        /// <param name="repositoryConnection"></param>
        /// <param name="policyAssertions"></param>
        /// <param name="extendedParameters"></param>
        public override void GetRepositoryConnectionPolicy (PersistenceServicePolicy policy, RepositoryConnection repositoryConnection, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            if (!global::Module1.IsValidConnection (repositoryConnection))
                return;

            try
            {
                // Starts from the default policy and, when the root model is read-only, turns off
                // insert, update and delete before merging.
                PersistenceServicePolicy resultPolicy = BuildDefaultRepositoryConnectionPolicy (GetDgnRepositoryConnection(repositoryConnection));
                policy.AcquireOptInPolicyAssertions (resultPolicy);
            }
            catch (Exception ex)
            {
                HandlingPolicy.Apply (ex);
                throw;
            }
        }
        /// <summary>
        /// Gets the ECPersistence policy for the DGN Class.
        /// </summary>
        /// <param name="policy"></param>
        /// <param name="repositoryConnection"></param>
        /// <param name="ecClass"></param>
        /// <param name="policyAssertions"></param>
        /// <param name="extendedParameters"></param>
        public override void GetClassPolicy (PersistenceServicePolicy policy, RepositoryConnection repositoryConnection, IECClass ecClass, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            if (!global::Module1.IsValidConnection (repositoryConnection))
                return;

            // The instance-count and any-class standard classes belong to no schema strategy, so
            // they are only marked selectable. Every other class is answered by the strategy
            // registered for its schema.
            if ((ecClass != StandardClassesHelper.InstanceCountClass) && (ecClass != StandardClassesHelper.AnyClass))
            {
                try
                {
                    PersistenceStrategy strategy = Utils.FindStrategyForSchema (GetDgnRepositoryConnection (repositoryConnection), ecClass.Schema);
                    // A schema with no strategy on this connection logs a warning and leaves the
                    // policy unchanged, rather than failing.
                    if (null == strategy)
                    {
                        DgnECRepository.Log.warning ("GetInstancePolicy: PersistenceStrategy not found for ECClass - " + ecClass);
                        return;
                    }

                    // The strategy builds its own policy for the class, and only its opt-in
                    // assertions are merged into the caller's policy.
                    PersistenceServicePolicy resultPolicy = strategy.GetClassPolicy (repositoryConnection,
                                                                                     ecClass,
                                                                                     policyAssertions,
                                                                                     extendedParameters);
                    policy.AcquireOptInPolicyAssertions (resultPolicy);
                }
                catch (Exception ex)
                {
                    HandlingPolicy.Apply (ex);
                    throw;
                }
            }
            else
            {
                policy.Selectable = new PolicyAssertion (true);
            }
        }

        /// <summary>
        /// Gets the ECPersistence policy for the DGN Instance.
        /// </summary>
        /// <param name="policy"></param>
        /// <param name="repositoryConnection"></param>
        /// <param name="typedKey"></param>
        /// <param name="policyAssertions"></param>
        /// <param name="extendedParameters"></param>
        public override void GetInstancePolicy (PersistenceServicePolicy policy, RepositoryConnection repositoryConnection, ECTypedKey typedKey, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            if (!global::Module1.IsValidConnection (repositoryConnection))
                return;

            try
            {
                // The strategy is located by the schema name inside the typed key, without loading
                // the instance. A missing strategy again only logs a warning.
                PersistenceStrategy strategy = Utils.FindStrategyForSchemaName (GetDgnRepositoryConnection (repositoryConnection), typedKey.SchemaName);
                if (null == strategy)
                {
                    DgnECRepository.Log.warning ("GetInstancePolicy: PersistenceStrategy not found for ECTypedKey - " + typedKey);
                    return;
                }

                PersistenceServicePolicy resultPolicy = strategy.GetInstancePolicy (repositoryConnection,
                                                                                    typedKey,
                                                                                    policyAssertions,
                                                                                    extendedParameters);
                policy.AcquireOptInPolicyAssertions (resultPolicy);
            }
            catch (Exception ex)
            {
                HandlingPolicy.Apply (ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the ECPersistence policy for the DGN Instance.
        /// </summary>
        /// <param name="policy"></param>
        /// <param name="repositoryConnection"></param>
        /// <param name="instance"></param>
        /// <param name="policyAssertions"></param>
        /// <param name="extendedParameters"></param>
        public override void GetInstancePolicy (PersistenceServicePolicy policy, RepositoryConnection repositoryConnection, IECInstance instance, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            if (!global::Module1.IsValidConnection (repositoryConnection))
                return;

            // Instance-count instances short-circuit to selectable before any strategy lookup, as
            // in GetClassPolicy. This overload does not special-case the any-class.
            if (StandardClassesHelper.InstanceCountClass == instance.ClassDefinition)
            {
                policy.Selectable = new PolicyAssertion (true);
                return;
            }

            try
            {
                // Here the strategy is found from the schema object of the instance's class, not
                // from a name.
                PersistenceStrategy strategy = Utils.FindStrategyForSchema (GetDgnRepositoryConnection (repositoryConnection), instance.ClassDefinition.Schema);
                if (null == strategy)
                {
                    DgnECRepository.Log.warning ("GetInstancePolicy: PersistenceStrategy not found for ECInstance - " + instance);
                    return;
                }

                PersistenceServicePolicy resultPolicy = strategy.GetInstancePolicy (repositoryConnection,
                                                                                    instance,
                                                                                    policyAssertions,
                                                                                    extendedParameters);
                policy.AcquireOptInPolicyAssertions (resultPolicy);
            }
            catch (Exception ex)
            {
                HandlingPolicy.Apply (ex);
                throw;
            }
        }

        /// <summary>
        /// Executes the second provided container's operations on the given repository using the specified node container and operation sequence.
        /// </summary>
        /// <param name="connection">Repository on which the operation is to be performed</param>
        /// <param name="container">Container with the instances whose operation would be executed.</param>
        /// <param name="comments">Comments specified by the plugin implementing this interface.</param>
        /// <param name="operationSequence">Sequence of operation containing the operations that should be performed on the instance</param>
        /// <param name="loadModifiers">Load modifiers for the operation being performed.</param>
        /// <param name="writeModifiers">Write modifiers for the operation being performed.</param>
        /// <param name="batchExecutionController">Execution controller instance containing properties that affect the execution of the operation</param>
        /// <param name="extendedParameters">Reserved for future use.</param>
        public override void ExecuteOperations (RepositoryConnection connection,
                                                PageableContainer<IECInstance> container,
                                                string comments,
                                                IList<ECOperation> operationSequence,
                                                LoadModifiers loadModifiers,
                                                WriteModifiers writeModifiers,
                                                BatchExecutionController<IECInstance> batchExecutionController,
                                                IExtendedParameters extendedParameters)
        {
            if (!global::Module1.IsValidConnection (connection))
                return;

            // The repository is resolved before the try and before suppression starts, so if this
            // fails there is no suppression to undo.
            DgnECRepository dgnECRepository = GetDgnECRepository (GetDgnRepositoryConnection (connection));
            try
            {
                // The parameter check runs inside the try. If it throws, the finally still
                // re-enables events and triggers a persistence notification, even though
                // suppression never started.
                global::Module1.CheckWarnAndVerifyParameterCountForOperations (connection, container, comments, operationSequence);
                // Per-instance change events are held back during the loop. The finally block
                // releases them and triggers one persistence-classified notification, whether the
                // loop finished or threw.
                dgnECRepository.SuppressInstanceChangedEvents(true);

                // ElementsInAllPages walks every page of the container and processes each instance
                // separately. If a later instance fails, earlier instances have already been
                // handed to the repository.
                foreach (IECInstance instance in container.ElementsInAllPages)
                {
                    ExecuteOperationsOnInstance (connection, instance, comments, operationSequence, loadModifiers, writeModifiers, batchExecutionController, extendedParameters);
                }
            }
            catch (Exception ex)
            {
                HandlingPolicy.Apply (ex);
                throw;
            }
            finally
            {
                dgnECRepository.SuppressInstanceChangedEvents(false);
                dgnECRepository.TriggerInstanceChangedEvents (ChangeClassification.Persistence);
            }
        }

        /// <summary>
        /// Executes the provided operations with the specified query on the given connection.
        /// </summary>
        /// <param name="connection">Repository connection on which the operation is to be performed</param>
        /// <param name="query">Query that defines the instances whose operation would be executed.</param>
        /// <param name="comments">Comments specified by the plugin implementing this interface.</param>
        /// <param name="operationSequence">Sequence of operation containing the operations that should be performed on the instance</param>
        /// <param name="loadModifiers">Load modifiers for the operation being performed.</param>
        /// <param name="writeModifiers">Write modifiers for the operation being performed.</param>
        /// <param name="batchExecutionController">Execution controller instance containing properties that affect the execution of the operation</param>
        /// <param name="extendedParameters">Reserved for future use.</param>
        public override void ExecuteOperations (RepositoryConnection connection,
                                                ECQuery query,
                                                string comments,
                                                IList<ECOperation> operationSequence,
                                                LoadModifiers loadModifiers,
                                                WriteModifiers writeModifiers,
                                                BatchExecutionController<IECInstance> batchExecutionController,
                                                IExtendedParameters extendedParameters)
        {
            if (!global::Module1.IsValidConnection (connection))
                return;

            // Results are fetched in pages of 1000 instances while the operations walk them.
            int pageSize = 1000;
            DgnECRepository dgnECRepository = GetDgnECRepository (GetDgnRepositoryConnection (connection));
            // Suppression starts here, outside the try. The container overload called below ends
            // suppression and triggers a notification in its own finally, and this method's
            // finally repeats both steps after disposing the results.
            dgnECRepository.SuppressInstanceChangedEvents(true);
            QueryResults queryResults = null;

            try
            {
                QueryResultsDataSupplier queryResultsForRelatedInstanceUpdater = ExecuteQueryInternal (connection, query, pageSize,
                                                                                                       loadModifiers, extendedParameters);
                // The query results are wrapped as a pageable container so that the container
                // overload can be reused for the actual operations.
                queryResults = new QueryResults (connection, queryResultsForRelatedInstanceUpdater.Count, pageSize, queryResultsForRelatedInstanceUpdater, query);
                ExecuteOperations (connection, queryResults, comments, operationSequence, loadModifiers, writeModifiers,
                                   batchExecutionController, extendedParameters);
            }
            catch (Exception ex)
            {
                HandlingPolicy.Apply (ex);
                throw;
            }
            finally
            {
                // queryResults stays null when the query itself failed, so only a result set that
                // was actually created is disposed.
                if (null != queryResults)
                    queryResults.Dispose();
                dgnECRepository.SuppressInstanceChangedEvents(false);
                dgnECRepository.TriggerInstanceChangedEvents (ChangeClassification.Persistence);
            }
        }

        /// <summary>
        /// Executes the set of operations on the specified ECInstance.
        /// </summary>
        /// <param name="connection">Repository on which the operations are to be performed</param>
        /// <param name="instance">Instance whose operation must be executed</param>
        /// <param name="comments">Comments specified by the plugin implementing this interface.</param>
        /// <param name="operationSequence">Sequence of operation containing the operations that should be performed on the instance</param>
        /// <param name="loadModifiers">Load modifiers for the operation being performed.</param>
        /// <param name="writeModifiers">Write modifiers for the operation being performed.</param>
        /// <param name="batchExecutionController">Execution controller instance containing properties that affect the execution of the operation</param>
        /// <param name="extendedParameters">Reserved for future use.</param>
        internal virtual void ExecuteOperationsOnInstance (RepositoryConnection connection,
                                                           IECInstance instance,
                                                           string comments,
                                                           IList<ECOperation> operationSequence,
                                                           LoadModifiers loadModifiers,
                                                           WriteModifiers writeModifiers,
                                                           BatchExecutionController<IECInstance> batchExecutionController,
                                                           IExtendedParameters extendedParameters)
        {
            // Each instance re-resolves the connection and re-checks read-only, so a batch on a
            // read-only connection throws on its first instance.
            DgnRepositoryConnection connectionDetails = GetDgnRepositoryConnection (connection);
            if (connectionDetails.IsRootModelReadOnly)
                throw ThrowingPolicy.Apply (new OperationNotSupportedException ("Cannot edit a read-only connection: " + connection.DisplayLabel));

            // A new context is built for each instance from the load modifiers and the operation
            // sequence. The repository then applies the sequence to this one instance.
            DgnECOperationsContext context = new DgnECOperationsContext (connectionDetails,
                                                                         loadModifiers,
                                                                         writeModifiers,
                                                                         operationSequence,
                                                                         batchExecutionController,
                                                                         comments,
                                                                         extendedParameters);

            GetDgnECRepository (connectionDetails).ExecuteOperationsOnInstance (context, instance);
        }

        /// <summary>
        /// Imports the given schema into the specified connection.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="schema"></param>
        /// <param name="extendedParameters"></param>
        public override void ImportSchema (RepositoryConnection connection, IECSchema schema, IExtendedParameters extendedParameters)
        {
            DgnRepositoryConnection dgnConnection = null;
            IECSchema[] paramSchemas = null;
            SchemaGraphNodeDictionary schemaGraphNodeDictionary = null;
            bool replaceExistingSchema;
            RefreshConnectionStartedEvent refreshConnection = null;
            Exception exc = null;
            if (!global::Module1.IsValidConnection (connection))
                return;

            try
            {
                // Marks this connection so that the repository's schema-change event is ignored
                // for it during the import. The finally block clears the mark even on failure.
                m_connectionToSkipOnSchemaPersistenceChangedEventHandling = connection;

                dgnConnection = GetDgnRepositoryConnection (connection);

                // The lookup uses the schema name alone, so any version already registered counts
                // as existing.
                IECSchema existingSchema = dgnConnection.GetRegisteredSchemaByName (schema.Name);
                // Replacement is requested by the mere presence of the replace key in the extended
                // parameters; its value is never read. Without the key, importing a name that is
                // already registered throws a ProgrammerException.
                replaceExistingSchema = (null != extendedParameters && extendedParameters.ContainsKey (DgnECPersistence.DgnPersistenceProviderImportSchemaReplaceExistingSchemaKey));
                if (null != existingSchema)
                {
                    if (!replaceExistingSchema)
                        throw ThrowingPolicy.Apply (new ProgrammerException ("You attempted to import an ECSchema that is already handled in this connection. (You can use PersistenceService.GetSchemaFullNames to see if an ECSchema is handled in a connection.)"));

                    // Replacing goes through UpdateSchema with a graph of just the new schema and
                    // no schema maps. UpdateSchema then generates maps from the connection's
                    // current schemas to this one and transforms stored data as needed.
                    paramSchemas = new IECSchema[] { schema };
                    schemaGraphNodeDictionary = SchemaGraphFactory.Create (paramSchemas);

                    UpdateSchema (connection, schemaGraphNodeDictionary, null, false, extendedParameters);
                }
                else
                {
                    // The external-schema flag defaults to false. Only a non-external schema is
                    // written into the DGN through ECXAttributesManager.
                    bool isExternalSchema = Extended.Get<bool>(extendedParameters, DgnECPersistence.ExternalSchema, false);

                    if (!isExternalSchema)
                        ECXAttributesManager.ImportSchema(dgnConnection, schema, extendedParameters);

                    // For a supplemental schema, a refresh-started event is triggered for this
                    // connection before the schema is processed and registered.
                    if (Utils.IsSupplementalSchema (schema))
                    {
                        refreshConnection = new RefreshConnectionStartedEvent(connection);
                        refreshConnection.Trigger(false, EventHookManager.TriggerEventFlags.None);
                    }

                    // ProcessSchema runs before strategy registration.
                    // RegisterDefaultStrategiesForSchema then attaches the schema to the
                    // connection's default strategy, or creates one if none exists.
                    SupplementedSchemasManager.ProcessSchema (schema, dgnConnection);
                    DgnECPersistenceProvider.RegisterDefaultStrategiesForSchema (dgnConnection, schema, replaceExistingSchema);

                    // the schema stored in the file: the other connections to its repository take up its schemas again
                    foreach (RepositoryConnection conn in m_openConnectionsList)
                        if (!isExternalSchema && conn != m_connectionToSkipOnSchemaPersistenceChangedEventHandling && GetDgnRepositoryConnection (conn).DgnECRepository == dgnConnection.DgnECRepository)
                            GetDgnRepositoryConnection (conn).RefreshAllSchemas ();
                }

                // Unit customization schemas are loaded into the units framework after either
                // branch, so a replaced customization schema is applied again.
                if (UnitInitialization.IsUnitCustomizationSchema (schema.Name))
                {
                    paramSchemas = new IECSchema[] {schema};
                    UnitInitialization.LoadUnitsFrameworkCustomizations(paramSchemas);
                }
            }
            catch (Exception ex)
            {
                exc = ex;
                HandlingPolicy.Apply (exc);
                throw;
            }
            finally
            {
                // The skip marker is reset on every exit path, so a failed import never leaves
                // this connection's schema events ignored.
                m_connectionToSkipOnSchemaPersistenceChangedEventHandling = null;
            }
        }

        /// <summary>
        /// Takes a SchemaGraphNodeDictionary, SchemaMapDictionary, and a RepositoryIdentifier that represents the DGNECRepository that is to be
        /// modified to the SchemaGraphNodeDictionary
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="schemaGraph"></param>
        /// <param name="schemaMaps"></param>
        /// <param name="deleteSchemasMarkedForDeletion"></param>
        /// <param name="extendedParameters"></param>
        public override void UpdateSchema (RepositoryConnection connection,
                                            SchemaGraphNodeDictionary schemaGraph,
                                            SchemaMapCollection schemaMaps,
                                            bool deleteSchemasMarkedForDeletion,
                                            IExtendedParameters extendedParameters)
        {
            // Null arguments throw before the validity check, so a null connection raises
            // ArgumentNullException here instead of taking the silent return used for invalid
            // connections.
            if (null == connection)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("connection"));

            if (null == schemaGraph)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("schemaGraph"));

            if (!global::Module1.IsValidConnection (connection))
                return;

            bool modelOpened = false;

            try
            {
                // These flags hold for the duration of the update: schema-change event handling is
                // skipped, and the changed-in-repository flag starts false. The finally block
                // refreshes connections only if that flag became true during the update.
                m_skipSchemaPersistenceChangedEventHandling = true;
                m_schemaHasChangedInRepository = false;
                IECSchema identifiedSourceSchema = null;
                DgnRepositoryConnection dgnConnection = GetDgnRepositoryConnection (connection);

                // Create a SchemaMapCollection if none was given.
                if (null == schemaMaps)
                {
                    List<IECSchema> schemasInDgn = new List<IECSchema>();

                    // Builds the current schema list for map generation. A supplemented schema is
                    // replaced by the primary schema recorded on it, so the maps compare
                    // unsupplemented schemas; schemas without that record are used as they are.
                    foreach (IECSchema plausibleSchema in dgnConnection.Schemas)
                    {
                        identifiedSourceSchema = null;

                        if (plausibleSchema.IsSupplemented
                            && NamedValueAccessor<PrimarySchemaAccessor, IECSchema>.TryGetFrom (plausibleSchema, out identifiedSourceSchema)
                            && null != identifiedSourceSchema)
                        {
                            schemasInDgn.Add (identifiedSourceSchema);
                        }
                        else
                        {
                            schemasInDgn.Add (plausibleSchema);
                        }
                    }

                    // Maps are generated from a graph of the current schemas to the requested
                    // target graph.
                    schemaMaps = SchemaMapFactory.GenerateSchemaMaps (SchemaGraphFactory.Create (schemasInDgn), schemaGraph);
                }

                Dictionary<IECSchema, SchemaMap> schemasInRepositoryToBeUpdated = new Dictionary<IECSchema, SchemaMap>();

                // Filters the maps down to the source schemas that need work, keyed by the schema
                // object held by the connection. A source schema that appears in two maps makes
                // Dictionary.Add throw.
                foreach (IECSchemaMap ecs in schemaMaps)
                {
                    SchemaMap schemaMap = (SchemaMap)ecs;

                    // Any undefined mapping aborts the whole update before anything is changed.
                    if (MappingType.Undefined == schemaMap.MappingType)
                    {
                        throw ThrowingPolicy.Apply (new ProgrammerException ("UpdateSchema failed because there was an undefined schema mapping."));
                    }

                    // Added schemas have no stored data to transform, so they are skipped here.
                    if (MappingType.Add == schemaMap.MappingType)
                        continue;

                    // Delete mappings are acted on only when the caller asked for deletions.
                    if ((MappingType.Delete == schemaMap.MappingType)
                        && !deleteSchemasMarkedForDeletion)
                    {
                        continue;
                    }

                    // An update that needs no transform and brings no new elements is skipped. An
                    // update that needs a transform but brings no new elements throws, and the
                    // message reports this as source and target sharing name and version.
                    if ((MappingType.Update == schemaMap.MappingType)
                        && !schemaMap.RequiresTransform
                        && (!schemaMap.HasNewElements))
                    {
                        continue;
                    }

                    if ((MappingType.Update == schemaMap.MappingType)
                        && !schemaMap.HasNewElements)
                    {
                        throw ThrowingPolicy.Apply (new ProgrammerException ("UpdateSchema failed because the source and target schema have the same name and version. Schema: " + schemaMap.SourceSchemaFullName));
                    }

                    // The source schema must be present on this connection; a missing one throws
                    // SchemaNotFound.
                    IECSchema sourceSchema = dgnConnection.GetSchema (schemaMap.SourceSchemaFullName);

                    if (null == sourceSchema)
                    {
                        throw ThrowingPolicy.Apply (new Bentley.ECObjects.ECObjectsException.SchemaNotFound (schemaMap.SourceSchemaFullName));
                    }

                    // An unsupported schema is skipped when it is being deleted, but makes an
                    // update fail.
                    if (!dgnConnection.SupportsSchema (sourceSchema))
                    {
                        if (MappingType.Delete == schemaMap.MappingType)
                            continue;

                        throw ThrowingPolicy.Apply (new SchemaNotSupportedException (schemaMap.SourceSchemaFullName));
                    }

                    schemasInRepositoryToBeUpdated.Add (sourceSchema, schemaMap);
                }

                // Having nothing left to update is treated as an error, not as a no-op.
                if (schemasInRepositoryToBeUpdated.Count <= 0)
                    throw ThrowingPolicy.Apply (new EnvironmentalException ("There are no schemas to be updated."));

                //If we fail to transform all instances given these schemas, we will receive an exception and the schema update will fail.
                modelOpened = UpdateSchemaGraph (dgnConnection, schemaGraph, schemasInRepositoryToBeUpdated, schemaMaps, extendedParameters);
            }
            catch (Exception ex)
            {
                HandlingPolicy.Apply (ex);
                throw;
            }
            finally
            {
                // This runs even on failure, and the skip flag is cleared first so later schema
                // events are handled again.
                m_skipSchemaPersistenceChangedEventHandling = false;

                //Activate Schema upgrade, so that the new schema handled instances are reflected in UI
                if (m_schemaHasChangedInRepository)
                {
                    foreach (RepositoryConnection conn in m_openConnectionsList)
                    {
                        // Example: with open connections A (the one updating), B and C, a false
                        // modelOpened refreshes only B and C, while a true modelOpened refreshes
                        // A, B and C. Each refresh is framed by started and post events around
                        // RefreshAllSchemas.
                        if (modelOpened || connection != conn)
                        {
                            (new RefreshConnectionStartedEvent(conn)).Trigger(false, EventHookManager.TriggerEventFlags.None);
                            GetDgnRepositoryConnection(conn).RefreshAllSchemas();
                            (new RefreshConnectionPostEvent(conn)).Trigger(false, EventHookManager.TriggerEventFlags.None);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Information about the ECPersistenceProvider
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public override ECPluginIdentifier GetECPluginIdentifier (ECSession session)
        {
            // Returns the stored identifier; the session argument is not consulted.
            return m_ecpluginIdentifier;
        }

        /// <summary>
        /// Set by ConnectToModel for an active-model wrapper and cleared by DisconnectFromModel.
        /// HasActiveConnections reads it.
        /// </summary>
        internal DgnECRepository ActiveDgnECRepository
        {
            get
            {
                return m_activeRepository;
            }
        }

        /// <summary>
        /// Opens a connection to a drawing model that has been loaded in memory.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="modelName"></param>
        internal void OpenModelConnectionInActiveFile (RepositoryConnection connection, string modelName, DgnECConnectionOptions options)
        {
            // Each Open method silently ignores an invalid connection. They differ only in how the
            // model reference wrapper is built; here it is built from a model name in the active
            // file.
            if (!global::Module1.IsValidConnection (connection))
                return;

            DgnModelRefWrapper dgnModelRefWrapper = new DgnModelRefWrapper (modelName);
            ConnectToModel (connection, dgnModelRefWrapper, options);
        }

        /// <summary>
        /// Opens a connection to the active drawing model that has been loaded in memory.
        /// </summary>
        /// <param name="connection"></param>
        internal void OpenActiveModelConnection (RepositoryConnection connection, DgnECConnectionOptions options)
        {
            if (!global::Module1.IsValidConnection (connection))
                return;

            // The parameterless wrapper refers to the active model, so ConnectToModel also records
            // this connection's repository as the active one.
            DgnModelRefWrapper dgnModelRefWrapper = new DgnModelRefWrapper ();
            ConnectToModel (connection, dgnModelRefWrapper, options);
        }

        /// <summary>
        /// Opens a connection to a drawing model that has been loaded in memory.
        /// </summary>
        /// <param name="connection"></param>
        internal void OpenWorkDgnModelConnection (RepositoryConnection connection, string filePath, string modelName, DgnECConnectionOptions options)
        {
            if (!global::Module1.IsValidConnection (connection))
                return;

            // The file path, model name and options all go into the wrapper, and the same options
            // are passed again to ConnectToModel.
            DgnModelRefWrapper dgnModelRefWrapper = new DgnModelRefWrapper (filePath, modelName, options);
            ConnectToModel (connection, dgnModelRefWrapper, options);
        }

        /// <summary>
        /// Opens a connection to the DgnCache
        /// </summary>
        /// <param name="connection"></param>
        internal unsafe void OpenModelConnectionFromCache (RepositoryConnection connection, 
                                                                     DgnCache* rootDgnCache, 
                                                                     DgnECConnectionOptions options)
        {
            if (!global::Module1.IsValidConnection (connection))
                return;

            // The raw DgnCache pointer goes straight into the wrapper without being checked here.
            DgnModelRefWrapper dgnModelRefWrapper = new DgnModelRefWrapper (rootDgnCache);
            ConnectToModel (connection, dgnModelRefWrapper, options);
        }

        /// <summary>
        /// Opens a connection to the DgnCache which the ModelRef belongs to
        /// </summary>
        /// <param name="connection"></param>
        internal unsafe void OpenModelConnectionFromModelRef (RepositoryConnection connection,
                                                           Bentley.Ustn.DgnModelRef* rootModelRef, 
                                                           DgnECConnectionOptions options)
        {
            if (!global::Module1.IsValidConnection (connection))
                return;

            // The raw model reference pointer goes straight into the wrapper, which connects to
            // the cache that this model belongs to.
            DgnModelRefWrapper dgnModelRefWrapper = new DgnModelRefWrapper (rootModelRef);
            ConnectToModel (connection, dgnModelRefWrapper, options);
        }

        /// <summary>
        /// Closes a model connection that was previously opened with OpenActiveModelConnection or OpenModelConnectionInActiveFile.
        /// </summary>
        /// <param name="connection"></param>
        internal void CloseModelConnection(RepositoryConnection connection)
        {
            // An invalid connection is ignored. Otherwise DisconnectFromModel removes the
            // connection from the open list, clears the active repository when needed and disposes
            // the plugin-side connection.
            if (global::Module1.IsValidConnection (connection))
                DisconnectFromModel (connection);
        }

        //------------------------------------------------------
        // Implementation internals
        //------------------------------------------------------

        #region Class internals

        static Bentley.Logging.ILogger s_log = Bentley.ECSystem.Logging.LoggerManager.CreateLogger ("DgnECPlugin.DgnECPersistenceProvider");
        /// <summary>
        /// This separate logger gates the timing and peak-memory records written by ExecuteQuery.
        /// </summary>
        static Bentley.Logging.ILogger s_perfromanceLog = Bentley.ECSystem.Logging.LoggerManager.CreateLogger("DgnECPlugin.Performance");

        /// <summary>
        /// Used by GetRepositoryConnectionPolicy. One false assertion object is assigned to all
        /// three write rights of a read-only connection, while selection keeps its default value.
        /// </summary>
        internal static PersistenceServicePolicy BuildDefaultRepositoryConnectionPolicy (DgnRepositoryConnection dgnRepository)
        {
            PersistenceServicePolicy policy = global::Module1.CreateDefaultPolicy ();

            if (dgnRepository.IsRootModelReadOnly)
            {
                PolicyAssertion disallowed = new PolicyAssertion (false);
                policy.Insertable = disallowed;
                policy.Updateable = disallowed;
                policy.Deleteable = disallowed;
            }

            return policy;
        }

        // Sets the supplied schema as the schema for our ECClasses. A strategy for the supplied schema is created using
        // the connections existing PropertySerializer.
        internal static unsafe void RegisterDefaultStrategiesForSchema (DgnRepositoryConnection dgnConnection, IECSchema schema, bool replaceExistingSchema)
        {
            // Looks for the first registered strategy whose runtime type name is exactly
            // DefaultPersistenceStrategy or ComplexElementDefaultPersistenceStrategy. Other
            // subclasses pass the as-cast but fail the name comparison. The first matching
            // strategy takes the schema and the method returns; only when none exists is a new
            // complex-element strategy registered for the schema alone.
            DefaultPersistenceStrategy reusedUnitsStrategy = null;

            foreach (PersistenceStrategy registeredStrategy in dgnConnection.RegisteredStrategies)
            {
                reusedUnitsStrategy = registeredStrategy as DefaultPersistenceStrategy;
                if (null != reusedUnitsStrategy)
                {
                    if (((typeof(DefaultPersistenceStrategy).Name == reusedUnitsStrategy.GetType().Name) || (typeof(ComplexElementDefaultPersistenceStrategy).Name == reusedUnitsStrategy.GetType().Name)))
                    {
                        IECSchema oldSchemaToRemove = null;

                        // Finds a handled schema with the same name, whatever its version; the
                        // first match wins.
                        foreach (IECSchema handledSchema in reusedUnitsStrategy.SchemasBeingHandled)
                        {
                            if (schema.Name == handledSchema.Name)
                            {
                                oldSchemaToRemove = handledSchema;
                                break;
                            }
                        }

                        // With replacement requested and an older schema present, the strategy
                        // swaps in the new schema and the connection drops the old full name
                        // before registering it. Example: with S.01.00 handled and S.02.00
                        // imported with replace true, S.01.00 is removed and S.02.00 added.
                        // Without replacement the schema is simply added to the strategy.
                        if (replaceExistingSchema && null != oldSchemaToRemove)
                        {
                            reusedUnitsStrategy.ReplaceSchema (schema);
                            dgnConnection.RemoveSchema (oldSchemaToRemove.FullName);
                            dgnConnection.AddSchema (registeredStrategy, schema);
                        }
                        else
                        {
                            reusedUnitsStrategy.AddSchema (schema);
                            dgnConnection.AddSchema (registeredStrategy, schema);

                            // In normal flow cases, when an unsupplemented schema still has supplementation rules in the connection,
                            // we will obtain the supplemented schema and use it wherever we use the secondary schama.
                            // In this method -
                            // (1) "schema"  - will be the schema that is currently getting imported into, or updated into the connection.
                            // It is very possible that it is supplemented by supplemental schemas producing schemas already registered as primary schema.
                            // In this case we need not process the "schema", because it is the primary, and is not a supplemental schema.
                            // (2) If the schema is a supplemental schemas, then we need to ensure the schemas that they supplement are registered
                            // as the supplemented schemas in the DgnCache, and are used in the strategies.

                            SupplementalSchemaMetaData supplementedMetaData = null;
                            // Only schemas carrying supplemental metadata enter this block. Their
                            // primary schema must already be registered by name, otherwise nothing
                            // further happens.
                            if (SupplementalSchemaMetaData.TryGetFromSchema (schema, out supplementedMetaData))
                            {
                                IECSchema primaryIECSchema = dgnConnection.GetRegisteredSchemaByName (supplementedMetaData.PrimarySchemaName);
                                if (null != primaryIECSchema)
                                {
                                    // The copy stored in the root cache is preferred, matched by
                                    // name and by major and minor version; failing that, the
                                    // connection's own copy is used. That copy is processed for
                                    // supplementation and then takes the primary schema's place in
                                    // the strategy and on the connection.
                                    IECSchema supplementedSchemaInCache = ECXAttributes.ECXAttributes.FindStoredSchema ((IntPtr)dgnConnection.RootDgnCache, primaryIECSchema.Name,
                                                                                                          primaryIECSchema.VersionMajor, primaryIECSchema.VersionMinor);

                                    if (null == supplementedSchemaInCache)
                                        supplementedSchemaInCache = dgnConnection.GetSchema (primaryIECSchema.FullName);

                                    SupplementedSchemasManager.ProcessSchema (supplementedSchemaInCache, dgnConnection);

                                    reusedUnitsStrategy.ReplaceSchema (supplementedSchemaInCache);
                                    dgnConnection.RemoveSchema (primaryIECSchema.FullName);
                                    dgnConnection.AddSchema (registeredStrategy, supplementedSchemaInCache);
                                }
                            }
                        }

                        return;
                    }
                }
            }

            // No reusable strategy exists, so a new complex-element strategy is created for this
            // single schema and registered on the connection.
            List<IECSchema> schemas = new List<IECSchema> (1);
            schemas.Add (schema);
            ComplexElementDefaultPersistenceStrategy unitsStrategy = new ComplexElementDefaultPersistenceStrategy (schemas);
            List<PersistenceStrategy> unitsStrategies = new List<PersistenceStrategy> (1);
            unitsStrategies.Add (unitsStrategy);
            dgnConnection.RegisterStrategies (unitsStrategies);
        }

        /// <summary>
        /// Thin helpers so that every method resolves the plugin-side connection and its repository
        /// the same way.
        /// </summary>
        static DgnECRepository GetDgnECRepository (DgnRepositoryConnection dgnConnection)
        {
            return dgnConnection.DgnECRepository;
        }

        static DgnRepositoryConnection GetDgnRepositoryConnection (RepositoryConnection connection)
        {
            return Utils.GetDgnRepositoryConnection (connection);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        void Initialize ()
        {
            // Creates an empty open list and clears the import and update markers. The active
            // repository and the changed-in-repository flag are not reset here.
            m_openConnectionsList = new List<RepositoryConnection>();
            m_connectionToSkipOnSchemaPersistenceChangedEventHandling = null;
            m_skipSchemaPersistenceChangedEventHandling = false;
        }

        static void OnStartExecuteQuery (RepositoryConnection connection)
        {
        }

        bool HasActiveConnections ()
        {
            // Without an active repository there is nothing to match, so false is returned at
            // once. Otherwise any open connection whose repository is the active one counts.
            if (null == ActiveDgnECRepository)
                return false;

            foreach (RepositoryConnection existingConnection in m_openConnectionsList)
            {
                if (GetDgnRepositoryConnection(existingConnection).DgnECRepository == ActiveDgnECRepository)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Collects the stored instances of the source schema that need a new shape and transforms
        /// each into its target class. Instances whose class map names no target class go to
        /// removedInstances instead. Both lists are always created, and they stay empty when no
        /// class qualifies.
        /// </summary>
        void GetTransformedInstances (RepositoryConnection connection,
                                      IECSchema sourceSchema,
                                      IECSchema targetSchema,
                                      SchemaGraphNodeDictionary targetSchemas,
                                      SchemaMap schemaMap,
                                      SchemaMapCollection schemaMaps,
                                      out IList<IECInstance> transformedInstances,
                                      out IList<IECInstance> removedInstances,
                                      IExtendedParameters extendedParameters)
        {
            if (null == connection)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("connection"));

            if (null == sourceSchema)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("sourceSchema"));

            if (null == targetSchema)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("targetSchema"));

            if (null == schemaMap)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("schemaMap"));

            if (null == schemaMaps)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("schemaMaps"));

            IDictionary <IECClass, ClassMap> selectableClasses = new Dictionary <IECClass, ClassMap>();
            ClassMap classMap = null;

            foreach (ClassMap cm in schemaMap.ClassMaps.Values)
            {
                classMap = cm;

                // A class map is kept when it needs a transform, or when its target schema differs
                // from the schema map's target so the class moves to another schema. Maps that do
                // neither are skipped.
                if (!classMap.RequiresTransform && (!(schemaMap.TargetSchemaFullName != classMap.TargetSchemaFullName)))
                {
                    continue;
                }

                // An empty source class name means the class is new in the target, so there is
                // nothing stored to transform.
                if (!string.IsNullOrEmpty (classMap.SourceClassName))
                {
                    IECClass ecClass = sourceSchema.GetClass (classMap.SourceClassName);

                    if (null == ecClass)
                        throw ThrowingPolicy.Apply (new Bentley.ECObjects.ECObjectsException.ClassNotFound (classMap.SourceClassName, sourceSchema.FullName));

                    // Since we aren't selecting the specified class - we are selecting all its derived
                    // classes, if it is a EntityClass, we need to filter out struct and custom attribute classes.
                    if (ecClass.IsCustomAttribute || ecClass.IsStruct || (null != ecClass as IECRelationshipClass))
                        continue;

                    // Relationship classes are left to GetTransformedRelationshipInstances. Only
                    // entity-like classes are queried here.
                    selectableClasses.Add (ecClass, classMap);
                }
            }

            transformedInstances = new List <IECInstance>();
            removedInstances = new List <IECInstance>();

            if (selectableClasses.Count > 0)
            {
                ECQuery query = new ECQuery(new List<IECClass> (selectableClasses.Keys));
                query.SelectClause.SelectAllProperties = true;

                // All selected classes go into one query that loads all properties. Each result is
                // matched back to its class map by its exact class definition, so the result's
                // class must be one of the dictionary keys, or the indexer throws
                // KeyNotFoundException.
                using (QueryResults results = ExecuteQuery (connection, query, -1, LoadModifiers.None, extendedParameters))
                {
                    foreach (IECInstance foundInstance in results.ElementsInAllPages)
                    {
                        // A read-only instance aborts the whole update, because its transformed
                        // form could not replace it.
                        if (foundInstance.IsReadOnly)
                            throw ThrowingPolicy.Apply (new Bentley.ECObjects.ECObjectsException.ReadOnly (foundInstance.InstanceId));

                        ClassMap map = selectableClasses[foundInstance.ClassDefinition];

                        if (string.IsNullOrEmpty (map.TargetClassName))
                        {
                            // The schema map specifies that the transformed instance is now removed.
                            removedInstances.Add (foundInstance);
                            continue;
                        }

                        // The target class is resolved through GetTargetClass, which consults the
                        // schema maps and the target graph rather than map.TargetClassName alone.
                        // A null result is reported using the map's target name.
                        IECClass targetClass = GetTargetClass (foundInstance.ClassDefinition, schemaMaps, targetSchemas);

                        if (null == targetClass)
                            throw ThrowingPolicy.Apply (new Bentley.ECObjects.ECObjectsException.ClassNotFound (map.TargetClassName, targetSchema.FullName));

                        IECInstance transformedInstance = targetClass.CreateInstance();

                        string hintMessage = null;                // If failure to transform, this may contain a message explaining why.

                        // Transform fills the new instance from the old one according to the class
                        // map. A false result aborts the update with the hint message it produced.
                        if (!InstanceTransformation.Transform (map,
                                                               foundInstance,
                                                               transformedInstance,
                                                               schemaMaps,
                                                               out hintMessage))
                        {
                            throw ThrowingPolicy.Apply (new ProgrammerException (string.Format (System.Globalization.CultureInfo.CurrentCulture, "UpdateSchema failed when transforming between source: {0}.{1} and target {2}.{3} on the instance with Id: {4}.  Failure message: {5}.",
                                                                                 foundInstance.ClassDefinition.Schema.FullName,
                                                                                 foundInstance.ClassDefinition.Name,
                                                                                 targetSchema.FullName,
                                                                                 targetClass.Name,
                                                                                 foundInstance.InstanceId,
                                                                                 hintMessage)));
                        }

                        // Keeping the instance id lets the later Replace operation overwrite the
                        // stored instance in place.
                        transformedInstance.InstanceId = foundInstance.InstanceId;
                        transformedInstances.Add (transformedInstance);
                    }
                }
            }
        }

        /// <summary>
        /// Finds stored relationships of the mapped relationship classes and records every one
        /// found for removal. It builds each transformed replacement in the caller's dictionary,
        /// keyed by instance id. A relationship whose new class cannot be resolved is removed
        /// without a replacement.
        /// </summary>
        void GetTransformedRelationshipInstances (DgnRepositoryConnection dgnConnection,
                                                                IECSchema sourceSchema,
                                                                IECSchema targetSchema,
                                                                SchemaGraphNodeDictionary targetSchemas,
                                                                SchemaMap schemaMap,
                                                                SchemaMapCollection schemaMaps,
                                                                IDictionary <string, IECInstance> transformedRelationshipInstances,
                                                                out IList<IECInstance> removedRelationshipInstances,
                                                                IExtendedParameters extendedParameters)
        {
            if (null == dgnConnection)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("dgnConnection"));

            if (null == sourceSchema)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("sourceSchema"));

            if (null == targetSchema)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("targetSchema"));

            if (null == targetSchemas)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("targetSchemas"));

            if (null == schemaMap)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("schemaMap"));

            if (null == schemaMaps)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("schemaMaps"));

            IECRelationshipInstance foundRelationship;
            ECQuery relatedQuery;
            IECInstance targetEnd;
            IECInstance sourceEnd;
            IECRelationshipClass targetInstanceClass;
            ClassMap classMap;

            removedRelationshipInstances = new List<IECInstance>();

            IDictionary<IECClass, ClassMap> selectableClasses = new Dictionary<IECClass, ClassMap>();

            IECClass sourceClass;
            IECClass targetClass;
            QueryRelatedClassSpecifier queryRelatedClassSpecifier;

            // One query over the any-class, loading no properties, collects the instances at the
            // source end of any mapped relationship.
            relatedQuery = new ECQuery(new IECClass[] { StandardClassesHelper.AnyClass });
            relatedQuery.SelectClause.SelectAllProperties = false;

            // We have to query for instances that will have new relationships on update.
            // We do so by constructing a query for the instances related via relationship A in schema A.
            foreach (ClassMap sm in schemaMap.RelationshipMappings)
            {
                classMap = sm;

                if (MappingType.Undefined == classMap.MappingType)
                {
                    throw ThrowingPolicy.Apply (new ProgrammerException ("UpdateSchema failed because there was an undefined ClassMap for the schema " + schemaMap.SourceSchemaFullName));
                }

                if (MappingType.Add == classMap.MappingType)
                    continue;

                // The ECRelationshipClass we want to look up.
                IECRelationshipClass sourceInstanceClass = sourceSchema.GetClass (classMap.SourceClassName) as IECRelationshipClass;

                // Each non-added mapping must name a relationship class in the source schema; a
                // missing or non-relationship class throws ClassNotFound.
                if (null == sourceInstanceClass)
                    throw ThrowingPolicy.Apply (new Bentley.ECObjects.ECObjectsException.ClassNotFound (classMap.SourceClassName, schemaMap.SourceSchemaFullName));

                selectableClasses.Add (sourceInstanceClass, classMap);

                IECRelationshipConstraintClass[] targetConstraints = sourceInstanceClass.Target.GetClasses();

                // For each target constraint class of each mapped relationship, adds a forward
                // related-instance selection and a matching criterion, joined by Or. Example: two
                // criteria become C0 Or C1 via SetLogicalOperatorAfter(0), and a third adds Or
                // after index 1.
                for (int i = 0; i < targetConstraints.Length; i++)
                {
                    IECRelationshipConstraintClass pointedToConstraint = targetConstraints[i];
                    queryRelatedClassSpecifier = new QueryRelatedClassSpecifier(sourceInstanceClass, false, RelatedInstanceDirection.Forward, pointedToConstraint.Class, sourceInstanceClass.Target.IsPolymorphic);
                    relatedQuery.SelectClause.SelectedRelatedInstances.Add(new RelatedInstanceSelectCriteria(queryRelatedClassSpecifier, false));
                    relatedQuery.WhereClause.Add(new RelatedCriterion(queryRelatedClassSpecifier));
                    if (relatedQuery.WhereClause.Count > 1)
                        relatedQuery.WhereClause.SetLogicalOperatorAfter(relatedQuery.WhereClause.Count - 2, LogicalOperator.Or);
                }
            }

            // A query runs only when at least one relationship class was mapped.
            if (selectableClasses.Count > 0)
            {
                // This will find the instances whose Navigation properties or References will have to be updated, once we have created
                // the new relationship instances.
                using (QueryResults results = ExecuteQuery (dgnConnection.ECConnection, relatedQuery, -1, LoadModifiers.None, extendedParameters))
                {
                    foreach (IECInstance instance in results.ElementsInAllPages)
                    {
                        IList <IECRelationshipInstance> relationships = instance.GetRelationshipInstances ();

                        foreach (IECRelationshipInstance relationship in relationships)
                        {
                            foundRelationship = relationship;

                            // Each relationship is queued for deletion before any decision about
                            // its replacement, so a relationship that is skipped below is still
                            // deleted.
                            removedRelationshipInstances.Add (foundRelationship);

                            // The relationship's exact class must be a mapped key. Its ends are
                            // rebuilt as bare instances of their target classes with the old ids,
                            // and an end stays null when its class is deleted by its map.
                            classMap = selectableClasses[foundRelationship.ClassDefinition];
                            sourceClass = GetTargetClass (foundRelationship.Source.ClassDefinition, schemaMaps, targetSchemas);
                            sourceEnd = null;
                            if (null != sourceClass)
                            {
                                sourceEnd = sourceClass.CreateInstance();
                                sourceEnd.InstanceId = foundRelationship.Source.InstanceId;
                            }
                            targetClass = GetTargetClass (foundRelationship.Target.ClassDefinition, schemaMaps, targetSchemas);
                            targetEnd = null;
                            if (null != targetClass)
                            {
                                targetEnd = targetClass.CreateInstance();
                                targetEnd.InstanceId = foundRelationship.Target.InstanceId;
                            }

                            //Supplemented primary instances are replaced with supplemental version
                            PersistenceStrategy strategy = dgnConnection.GetStrategy (targetSchema);

                            targetInstanceClass = null;

                            // For a deleted relationship class, a replacement exists only if the
                            // strategy supplies a class. In every other case a mapped class is
                            // required, and a missing one throws ClassNotFound.
                            if (MappingType.Delete == classMap.MappingType)
                            {
                                if (null != strategy)
                                {
                                    strategy.SchemaUpdateCheckRelationshipUpgrade (dgnConnection.ECConnection, schemaMaps, ref targetInstanceClass, ref sourceEnd, ref targetEnd, foundRelationship, extendedParameters);
                                }

                                if (null == targetInstanceClass)
                                    continue;
                            }
                            else
                            {
                                targetInstanceClass = GetTargetClass (foundRelationship.ClassDefinition, schemaMaps, targetSchemas) as IECRelationshipClass;

                                if (null == targetInstanceClass)
                                    throw ThrowingPolicy.Apply (new Bentley.ECObjects.ECObjectsException.ClassNotFound (classMap.TargetClassName, schemaMap.TargetSchemaFullName));

                                if (null != strategy)
                                {
                                    strategy.SchemaUpdateCheckRelationshipUpgrade (dgnConnection.ECConnection, schemaMaps, ref targetInstanceClass, ref sourceEnd, ref targetEnd, foundRelationship, extendedParameters);

                                    if (null == targetInstanceClass)
                                        continue;
                                }
                            }

                            IECRelationshipInstance transformedRelationship = targetInstanceClass.CreateInstance() as IECRelationshipInstance;

                            // After the transform, extended data is copied key by key, and then
                            // the original id and the rebuilt ends are applied.
                            InstanceTransformation.Transform (classMap, foundRelationship, transformedRelationship, schemaMaps, true);

                            foreach (string propertyName in foundRelationship.ExtendedData.Keys)
                            {
                                object extendedValue = foundRelationship.ExtendedData[propertyName];
                                transformedRelationship.ExtendedDataValueSetter.Add (propertyName, extendedValue);
                            }

                            transformedRelationship.InstanceId = foundRelationship.InstanceId;
                            transformedRelationship.Source = sourceEnd;
                            transformedRelationship.Target = targetEnd;
                            // Entries are keyed by relationship id, so a relationship reached
                            // through more than one instance is stored once, holding the last
                            // value written.
                            transformedRelationshipInstances[foundRelationship.InstanceId] = transformedRelationship;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a source class to its class in the target schemas. The schema map for the source
        /// schema gives the target schema, taken from the target graph's primary schema or located
        /// globally, and a class map marked Delete yields null. Example: class A of S.01.00 mapped
        /// to B in T.02.00 returns B from T.02.00; with no class map, the same-named class is used.
        /// </summary>
        static IECClass GetTargetClass (IECClass sourceClass, SchemaMapCollection schemaMaps, SchemaGraphNodeDictionary targetSchemas)
        {
            if (null == sourceClass)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("sourceClass"));

            if (null == schemaMaps)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("schemaMaps"));

            if (null == targetSchemas)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("targetSchemas"));

            IECSchema targetSchema = null;
            ClassMap classMap = null;
            IECClass targetClass;

            // Prepare the target class to receive the transformed instance.
            IECSchemaMap schemaMap = schemaMaps[sourceClass.Schema.FullName];

            // The schema maps are indexed by the source schema's full name. When the target graph
            // entry is null, the schema is located through ECObjects instead.
            SchemaGraphNode targetNode = targetSchemas[schemaMap.TargetSchemaFullName];

            if (null != targetNode)
            {
                // Untill we implement the schema handling, the targetSchema will always be - then primary schema.
                targetSchema = targetNode.PrimarySchema;
            }

            if (null == targetSchema)
                targetSchema = ECObjects.ECObjects.LocateSchema (schemaMap.TargetSchemaFullName);

            classMap = schemaMap.GetClassMapping (sourceClass.Name);

            if (null != classMap && MappingType.Delete == classMap.MappingType)
                return null;

            if (null != classMap)
            {
                // A class map that targets a different schema switches the lookup to that schema
                // before the class is fetched.
                if (targetSchema.FullName != classMap.TargetSchemaFullName)
                {
                    targetSchema = ECObjects.ECObjects.LocateSchema(classMap.TargetSchemaFullName);
                }

                targetClass = targetSchema.GetClass(classMap.TargetClassName);
            }
            else
            {
                targetClass = targetSchema.GetClass (sourceClass.Name);
            }

            // A target schema without the class throws ClassNotFound, so callers see null only for
            // deleted classes.
            if (null == targetClass)
            {
                throw ThrowingPolicy.Apply (new Bentley.ECObjects.ECObjectsException.ClassNotFound (sourceClass.Name, targetSchema.FullName));
            }

            return targetClass;
        }

        /// <summary>
        /// Applies one persistence operation to each instance through a single shared context with
        /// no modifiers, an empty comment and a new batch controller built with false. It is used
        /// with Delete to drop old instances and with Replace to write transformed ones. An empty
        /// sequence does nothing.
        /// </summary>
        static void TransformExistingInstances (DgnRepositoryConnection dgnConnection, IEnumerable<IECInstance> transformedInstances, PersistenceOperation operation, IExtendedParameters extendedParameters)
        {
            if (null == dgnConnection)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("dgnConnection"));

            if (null == transformedInstances)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("transformedInstances"));

            DgnECRepository dgnECRepository = GetDgnECRepository (dgnConnection);
            ECOperation [] paramECOperations = new ECOperation[] { operation };
            DgnECOperationsContext context = new DgnECOperationsContext (dgnConnection,
                                                                         LoadModifiers.None,
                                                                         WriteModifiers.None,
                                                                         OperationSequenceHelper.CreateSequence (paramECOperations),
                                                                         new BatchExecutionController<IECInstance> (false),
                                                                         "",
                                                                         extendedParameters);

            foreach (IECInstance instance in transformedInstances)
            {
                dgnECRepository.ExecuteOperationsOnInstance (context, instance);
            }

            return;
        }

        /// <summary>
        /// Updates one source schema to its target. Old instances are transformed and removed ones
        /// deleted, the stored schema is replaced in model caches, the target schema and its
        /// supplementals are registered, and transformed instances are written back. Returns true
        /// when the schema name changed or supplemental schemas were updated.
        /// </summary>
        bool HandleSchemaUpdate (DgnRepositoryConnection dgnConnection, IECSchema sourceSchema, SchemaMap schemaMap, SchemaMapCollection schemaMaps, SchemaGraphNodeDictionary targetSchemas, IList<IntPtr> modelsNeedToUpgrade, IExtendedParameters extendedParameters)
        {
            SchemaGraphNode targetSchemaNode = targetSchemas [schemaMap.TargetSchemaFullName];
            if (null == targetSchemaNode)
                throw ThrowingPolicy.Apply (new Bentley.ECObjects.ECObjectsException.SchemaNotFound (schemaMap.TargetSchemaFullName));

            IECSchema targetSchema = targetSchemaNode.PrimarySchema;

            if (null == targetSchema)
            {
                //There'll always be a primary schema, our missing logic
                throw ThrowingPolicy.Apply (new Bentley.ECObjects.ECObjectsException.SchemaNotFound (schemaMap.TargetSchemaFullName));
            }

            IECSchema supplementedTargetSchema = null;
            // A supplemented target is built only when the target node has supplemental schemas.
            // It then serves as the transform target, so supplemental classes take part.
            if (targetSchemaNode.HasSupplementalSchema)
            {
                SupplementedSchemaBuilder supplementedSchemaBuilder = new SupplementedSchemaBuilder();
                supplementedTargetSchema = supplementedSchemaBuilder.BuildSchema (targetSchemaNode.PrimarySchema, targetSchemaNode.SupplementalSchemas);
            }

            IList<IECInstance> modelHeadersToBeTransformed = null;
            IList<IECInstance> transformedInstances = null;

            // Transform existing model headers.
            if (!Utils.IsSupplementalSchema (sourceSchema) && schemaMap.RequiresTransform)
            {
                SchemaUpdateHelper.TransformModelHeaderInstances (dgnConnection, schemaMap, schemaMaps, sourceSchema, targetSchema);

                IECSchema supplementedTargetSchemaThatWasTransformed;
                if (null != supplementedTargetSchema)
                    supplementedTargetSchemaThatWasTransformed = supplementedTargetSchema;
                else
                    supplementedTargetSchemaThatWasTransformed = targetSchema;

                // The second out list receives the instances whose class has no target. They are
                // deleted next, before the schema itself is replaced.
                GetTransformedInstances (dgnConnection.ECConnection, sourceSchema, supplementedTargetSchemaThatWasTransformed, targetSchemas, schemaMap, schemaMaps, out transformedInstances, out modelHeadersToBeTransformed, extendedParameters);
            }

            // Delete existing model headers.
            if (null != modelHeadersToBeTransformed && modelHeadersToBeTransformed.Count > 0)
                TransformExistingInstances (dgnConnection, modelHeadersToBeTransformed, PersistenceOperation.Delete, extendedParameters);

            bool isExternalSchema = Extended.Get<bool>(extendedParameters, DgnECPersistence.ExternalSchema, false);
            
            // External schemas are not stored in the DGN, so only non-external ones are rewritten
            // in model caches.
            if (!isExternalSchema)
            {
                // Replace the stored schema in every model that holds it.
                foreach (IntPtr model in modelsNeedToUpgrade)
                {
                    unsafe
                    {
                        Bentley.Ustn.DgnModelRef* unsafeModel = (Bentley.Ustn.DgnModelRef*)model.ToPointer ();

                        // Only models whose cache stores the source schema are rewritten. With the
                        // same name the target is imported with replace; with a renamed schema it
                        // is renamed and replaced in the cache.
                        if (ECXAttributesManager.IsSchemaStoredInGiveDgnCache(global::Module1.mdlModelRef_getCache(unsafeModel), sourceSchema))
                        {
                            if (sourceSchema.Name == targetSchema.Name)
                            {
                                ECXAttributesManager.ImportSchema(dgnConnection, unsafeModel, targetSchema, true);
                            }
                            else
                            {
                                ECXAttributesManager.RenameAndReplaceSchema(global::Module1.mdlModelRef_getCache(unsafeModel), sourceSchema, targetSchema);
                            }
                        }
                    }
                }
            }

            // A rename counts as having opened models, which makes UpdateSchema refresh the
            // updating connection as well.
            bool modelOpened = (sourceSchema.Name != targetSchema.Name);
            
            SupplementedSchemasManager.ProcessSchema (targetSchema, dgnConnection);
            // The target is registered with replacement, so the strategy swaps out the older
            // schema of the same name.
            RegisterDefaultStrategiesForSchema (dgnConnection, targetSchema, true);

            // Updated supplemental schemas also force a refresh of every connection, including the
            // updating one.
            if (UpdateSupplementalSchemas (dgnConnection, targetSchemaNode, modelsNeedToUpgrade))
                modelOpened = true;

            // Add new transformed model headers.
            if (null != transformedInstances && transformedInstances.Count > 0)
            {
                // Transformed instances are written with Replace only after the target schema is
                // registered, because their classes belong to it.
                TransformExistingInstances (dgnConnection, transformedInstances, PersistenceOperation.Replace, extendedParameters);
            }

            return modelOpened;
        }

        /// <summary>
        /// Runs the relationship part of the update for one schema. Transformed relationships go
        /// into the caller's dictionary and the old relationship instances are deleted immediately.
        /// Supplemental sources and maps without transforms do nothing beyond the target schema
        /// checks.
        /// </summary>
        void PreProcessRelationships (DgnRepositoryConnection dgnConnection, IECSchema sourceSchema, SchemaMap schemaMap, SchemaMapCollection schemaMaps, SchemaGraphNodeDictionary targetSchemas, IDictionary<string, IECInstance> transformedRelationshipInstances, IExtendedParameters extendedParameters)
        {
            SchemaGraphNode targetSchemaNode = targetSchemas[schemaMap.TargetSchemaFullName];
            if (null == targetSchemaNode)
                throw ThrowingPolicy.Apply (new Bentley.ECObjects.ECObjectsException.SchemaNotFound (schemaMap.TargetSchemaFullName));

            IECSchema targetSchema = targetSchemaNode.PrimarySchema;

            if (null == targetSchema)
            {
                //There'll always be a primary schema, our missing logic
                throw ThrowingPolicy.Apply (new Bentley.ECObjects.ECObjectsException.SchemaNotFound (schemaMap.TargetSchemaFullName));
            }

            // Transform existing relationships.
            if (!Utils.IsSupplementalSchema (sourceSchema) && schemaMap.RequiresTransform)
            {
                IList<IECInstance> relationshipsToBeRemoved = null;
                GetTransformedRelationshipInstances (dgnConnection, sourceSchema, targetSchema, targetSchemas, schemaMap, schemaMaps, transformedRelationshipInstances, out relationshipsToBeRemoved, extendedParameters);

                // Delete existing relationships.
                if (null != relationshipsToBeRemoved && relationshipsToBeRemoved.Count > 0)
                    TransformExistingInstances (dgnConnection, relationshipsToBeRemoved, PersistenceOperation.Delete, extendedParameters);
            }
        }

        /// <summary>
        /// Deletes a schema. For a primary schema, all instances of its entity classes are queried
        /// without properties and deleted, and a read-only instance throws before anything is
        /// deleted. Then the schema is deleted from each model cache that stores it. Returns true
        /// when at least one cache held it.
        /// </summary>
        bool HandleSchemaDelete (DgnRepositoryConnection dgnConnection, IECSchema sourceSchema, IList<IntPtr> modelsNeedToUpgrade, IExtendedParameters extendedParameters)
        {
            IList<IECInstance> instancesToBeRemoved = null;

            // Delete existing instances.
            if (!Utils.IsSupplementalSchema(sourceSchema))
            {
                List<IECClass> sourceClasses = new List<IECClass>();

                foreach (IECClass sourceClass in sourceSchema.GetDomainClasses())
                {
                    if (sourceClass.IsCustomAttribute || sourceClass.IsStruct || (null != sourceClass as IECRelationshipClass))
                        continue;

                    sourceClasses.Add(sourceClass);
                }

                // A schema with no entity-like domain classes skips the query and leaves the list
                // null, so no delete runs.
                if (sourceClasses.Count > 0)
                {
                    ECQuery query = new ECQuery(sourceClasses);
                    query.SelectClause.SelectAllProperties = false;

                    using (QueryResults results = ExecuteQuery(dgnConnection.ECConnection, query, -1, LoadModifiers.None, extendedParameters))
                    {
                        instancesToBeRemoved = new List<IECInstance>();

                        foreach (IECInstance instance in results.ElementsInAllPages)
                        {
                            if (instance.IsReadOnly)
                                throw ThrowingPolicy.Apply(new Bentley.ECObjects.ECObjectsException.ReadOnly(instance.InstanceId));

                            instancesToBeRemoved.Add(instance);
                        }
                    }
                }
            }

            if (null != instancesToBeRemoved && instancesToBeRemoved.Count > 0)
                TransformExistingInstances (dgnConnection, instancesToBeRemoved, PersistenceOperation.Delete, extendedParameters);

            bool modelOpened = false;
            // Each model pointer is checked separately, so a schema stored in several model caches
            // is deleted from each of them.
            foreach (IntPtr model in modelsNeedToUpgrade)
            {
                unsafe
                {
                    Bentley.Ustn.DgnModelRef* unsafeModel = (Bentley.Ustn.DgnModelRef*)model.ToPointer ();
                    if (ECXAttributesManager.IsSchemaStoredInGiveDgnCache(global::Module1.mdlModelRef_getCache(unsafeModel), sourceSchema))
                    {
                        modelOpened = true;
                        ECXAttributesManager.DeleteSchema(global::Module1.mdlModelRef_getCache(unsafeModel), sourceSchema);
                    }
                }
            }

            return modelOpened;
        }

        /// <summary>
        /// For each supplemental schema of the target node, imports it with replace into every
        /// model whose cache stores the registered schema of the same name. When no such schema is
        /// registered, it is imported into every model. Each schema is then processed and
        /// registered. Returns true once any supplemental schema has been handled.
        /// </summary>
        static bool UpdateSupplementalSchemas (DgnRepositoryConnection dgnConnection, 
                                                     SchemaGraphNode targetSchemaNode, 
                                                     IList<IntPtr> modelsNeedToUpgrade)
        {
            bool modelOpened = false;

            if (targetSchemaNode.HasSupplementalSchema)
            {
                foreach (IECSchema supplementalSchema in targetSchemaNode.SupplementalSchemas)
                {
                    IECSchema urd = dgnConnection.GetRegisteredSchemaByName (supplementalSchema.Name);

                    foreach (IntPtr model in modelsNeedToUpgrade)
                    {
                        unsafe
                        {
                            Bentley.Ustn.DgnModelRef* unsafeModel = (Bentley.Ustn.DgnModelRef*)model.ToPointer ();
                            
                            // A null registration means the supplemental schema is new to the
                            // connection, so the condition holds for every model.
                            if (null == urd 
                                || ECXAttributesManager.IsSchemaStoredInGiveDgnCache(
                                       global::Module1.mdlModelRef_getCache(unsafeModel), urd))
                            {
                                ECXAttributesManager.ImportSchema(dgnConnection, unsafeModel, supplementalSchema, true);
                            }
                        }
                    }

                    SupplementedSchemasManager.ProcessSchema(supplementalSchema, dgnConnection);
                    DgnECPersistenceProvider.RegisterDefaultStrategiesForSchema(dgnConnection, supplementalSchema, true);
                    // The result turns true after the first supplemental schema; a node that
                    // reports supplementals but lists none returns false.
                    modelOpened = true;
                }
            }

            return modelOpened;
        }

        #endregion //Class internals
    }
}
