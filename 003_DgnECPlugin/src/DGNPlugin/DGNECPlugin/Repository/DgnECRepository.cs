#define DEBUG
using static Module1;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Bentley.Ustn;
using Bentley.Exceptions;
using Bentley.General;

using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.EC.Persistence.Operations;

using Bentley.ECObjects.Schema;
using Bentley.EC.Controls;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Operations;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;
using Bentley.ECPlugin.Common;
using Bentley.ECSystem;
using Bentley.Collections;
using Bentley.DGNECPlugin.MdlHelpers;
using Ustn = Bentley.Ustn;
using Bentley.Logging;

namespace Bentley.DGNECPlugin
{    
	internal unsafe partial class DgnECRepository : IDisposable
	{

		#region Fields

		/// <summary>
		/// Logger
		/// </summary>
		private static ILogger s_log = LoggerManager.CreateLogger("DgnECPlugin.DgnECRepository");

		/// <summary>
		/// Pointer to cache containing elements that do not belong to any model
		/// </summary>
		private DgnCache* m_nonModelCache;

		/// <summary>
		/// List of open connections
		/// </summary>
		private Dictionary<DgnRepositoryConnection,ChangeEventsSet> m_connections;

		/// <summary>
		/// List of active instance change triggers for those connections
		/// </summary>
		private IList<InstanceChangeEventTrigger> m_instanceChangeEventTriggers;

		///<summary>
		/// Indicator of how many open DGN repository connections care about ChangedEvents
		/// </summary>
		private bool m_noConnectionInterestedByChangesEvents;

        private bool m_disposed;

        private bool m_valid;

		private bool m_ignoreChanges;

        private bool m_ignoreRelChanges;

		#endregion

        #region Destructor

        /// <summary>
        /// Destructor
        /// </summary>
        ~DgnECRepository()
        {
            // The finalizer passes false so ReleaseResources, which touches managed objects and
            // the cache info, never runs during finalization.
            Dispose(false);
        }

        #endregion


		/// <summary>
		/// Gets the <see cref="ILogger"/> used by this plugin 
		/// </summary>
		public static ILogger Log
		{
			get { return s_log; }
		}

		#region Methods

		#region Public Methods

		#region Connection Management

		/// <summary>
		/// Adds a connection as open connection to this DgnECRepository.
		/// </summary>
		public void AddOpenConnection(DgnRepositoryConnection connection)
		{
			// A connection can be registered only once, and a duplicate throws before either
			// collection is changed.
			if (m_connections.ContainsKey(connection))
				throw ThrowingPolicy.Apply(new Exception(Resources.GetLocalizedString(LocalizedStrings.ExceptionAddAlreadyOpenedConnection)));

			m_connections.Add(connection, new ChangeEventsSet(connection));

			m_instanceChangeEventTriggers.Add(new InstanceChangeEventTrigger(connection));

			// The flag is only ever cleared here, so one interested connection is enough to enable
			// change events.
			if (m_noConnectionInterestedByChangesEvents && connection.IsInterestedByChangeEvents)
				m_noConnectionInterestedByChangesEvents = false;
		}

		/// <summary>
		/// Removes a connection from the list of open connections to this DgnECRepository.
		/// Invalidates the repository when all connections are removed.
		/// </summary>
		public void RemoveConnection(DgnRepositoryConnection connection)
		{
			if (!m_connections.ContainsKey(connection))
				throw ThrowingPolicy.Apply(new Exception(Resources.GetLocalizedString(LocalizedStrings.ExceptionRemoveNotOpenConnection)));

			m_connections.Remove(connection);

			foreach (InstanceChangeEventTrigger trigger in m_instanceChangeEventTriggers)
			{
				if (connection != trigger.DgnConnection)
					continue;

				// The loop must stop right after Remove, because continuing to enumerate a
				// modified list would throw.
				m_instanceChangeEventTriggers.Remove(trigger);

				break;
			}

			// Invalidate if no more connections exist to this DgnECRepository
			if (0 == m_connections.Count)
				Dispose();

			// Check if some other connection is interested by changes
			else if (!m_noConnectionInterestedByChangesEvents)
			{
				// The flag is recomputed only when it was false. It becomes true again only if
				// none of the remaining connections is interested in change events.
				foreach (DgnRepositoryConnection existingConnection in m_connections.Keys)
				{
					if (existingConnection.IsInterestedByChangeEvents)
						return;
				}

				// No more connections interested by Events
				m_noConnectionInterestedByChangesEvents = true;
			}
		}

		#endregion Connection Management

		#region Query Execution

		/// <summary>
		/// Constructor for the DgnECRepository class.
		/// </summary>
		public DgnECRepository(DgnCache* nonModelDgnCache)
		{
            m_valid = true;
            m_connections = new Dictionary<DgnRepositoryConnection,ChangeEventsSet>();
            m_instanceChangeEventTriggers = new List<InstanceChangeEventTrigger>();

			m_nonModelCache = nonModelDgnCache;
			// No connection is registered yet, so no connection can be interested in change
			// events.
			m_noConnectionInterestedByChangesEvents = true;
		}

		/// <summary>
		/// Evaluates a query against the DGN repository.
		/// The order in which query execution takes place are first by file, then within
		/// that file by model, then within that model by element and finally within that element
		/// by ECInstance.
		/// </summary>
		public virtual QueryResultsDataSupplier ExecuteQuery
		(
		DgnRepositoryConnection connection,
		ECQuery query,
		int pageSize,
		LoadModifiers loadModifiers,
		IExtendedParameters contextMap
		)
		{
			//Check if there's anything where we could possibly get results supplied
			if (null == query)
				throw ThrowingPolicy.Apply(new ArgumentNullException("query"));

			OnStartExecuteQuery(connection, query, pageSize, loadModifiers, contextMap);

			LoadSelectedRelatedInstancesDelegate loadSelectedRelatedInstancesDelegate
				= new LoadSelectedRelatedInstancesDelegate(LoadSelectedRelatedInstances);

			LoadInstanceDelegate loadInstance
				= new LoadInstanceDelegate(LoadInstance);

			ModelScannerCriteria modelScannerCriteria = null;
			query.ExtendedData.TryGetValueAs<ModelScannerCriteria>(DgnECPersistence.ECQueryExtendedDataKey_ModelScannerCriteria, out modelScannerCriteria);

			//We process SelectAllFromDatabase queries in a special way
			bool isSelectAllFromDatabaseQuery = query.ExtendedData.ContainsKey(DgnECPersistence.SelectAllFromDatabase);
			if (isSelectAllFromDatabaseQuery)
			{
				if (!query.ExtendedData.ContainsKey(DgnECPersistence.SelectAllFromDatabase_ProcessSelectedProperties))
				{
					// Unless selected-property processing is requested, a select-all-from-database
					// query loads every property in one unpaged result.
					pageSize = int.MaxValue;
					query.SelectClause.SelectAllProperties = true;
				}
			}

			DgnECQueryEvaluator evaluator = new DgnECQueryEvaluator(this, connection, query, pageSize, loadModifiers, contextMap, modelScannerCriteria);
			evaluator.LoadProperties = true;

			//i.e. it is page size is not whole resultset, populate only ECInstance Id results
			if (QueryResultsDataSupplier.UsePaging(pageSize))
			{
				// With paging, ordinary queries load ids only and properties are fetched later
				// through the LoadInstance delegate. Special queries cannot be paged, so they are
				// switched to a full load.
				if (evaluator.IsSpecialQuery) // we cant page search special queries. so we load all instances anyway.
					pageSize = int.MaxValue;
				else
					evaluator.LoadProperties = false;
			}

            // Let's check if this is a revision query or not
            bool isRevisionQuery = query.ExtendedData.ContainsKey("REVISIONQUERY");

            // Revision queries return here, so they skip the id, scan, sort and dictionary steps
            // below.
            if (isRevisionQuery)
            {
                string workDgnFile;

                // We should already have this set when we started the query (in DgnECStore)
                query.ExtendedData.TryGetValueAs<string>("REVISIONQUERY", out workDgnFile);

                // Returned instance dictionary
                Dictionary<string, IECInstance> revisionInstanceCollection = SelectAgainstRevisionUsingWorkDgn(connection, query, workDgnFile);
                return new QueryResultsDataSupplier(connection.ECConnection, revisionInstanceCollection, loadSelectedRelatedInstancesDelegate, loadInstance, evaluator, loadModifiers, query.SelectClause, pageSize, contextMap);
            }

			List<IECInstance> results = new List<IECInstance>();
            try
            {
                ECInstanceIdExpression instanceIdExpression;
                if (EvaluationHelper.IsConstrainedByInstanceId(query.WhereClause, out instanceIdExpression))
                {
                    // When the where clause already lists instance ids, those instances are loaded
                    // fully in one pass and paging is dropped.
                    if (QueryResultsDataSupplier.UsePaging(pageSize))
                    {
                        pageSize = int.MaxValue;
                        evaluator.LoadProperties = true;
                    }

                    LoadInstancesByIdAndEvaluateWhereCriteria(evaluator, instanceIdExpression.InstanceIdSet, results);
                }
                else
                {
                    ScanForInstancesAndEvaluateWhereCriteria(evaluator, results);
                }
            }
            catch (OutOfMemoryException e)
            {
                // The instance count found so far is logged before rethrowing, and sorting is not
                // attempted.
                s_log.error("OutOfMemory exception occured while executing the query. " + results.Count + " instance were found until then, for the query: " + query.ToString() + ". Message: " + e.Message);
                throw;
            }
            // Sort the query result.
			if (null != query.OrderBy && query.OrderBy.Count > 0)
			{
				int isNaturalSortedParam = 0;
				if (null != query.ExtendedData && query.ExtendedData.ContainsKey("NATURAL_SORTED_QUERY"))
					isNaturalSortedParam = 1;

				// Sorting happens on the list before it is copied into the returned collection.
				results.Sort
				(
				new OrderByCriterionComparer
				(
				query.OrderBy,
				PersistenceServiceFactory.GetService().GetSchemaContext(connection.ECConnection),
				0 != isNaturalSortedParam
				)
				);
			}

			// populate the ECInstances in a dictionary to pass to the QueryResultsDataSupplier.
			Dictionary<string, IECInstance> returnedInstanceCollection = new Dictionary<string, IECInstance>();

			foreach (IECInstance inst in results)
				DgnECRepository.AddInstanceToCollection(inst, returnedInstanceCollection, s_log);

			// If we are returning only ids, no need to pass the select clause.
			SelectCriteria selectCriteria = null;
			// A null select clause is what LoadSelectedRelatedInstances uses to pick the
			// select-all relationship traversal.
			if (isSelectAllFromDatabaseQuery)
				selectCriteria = null;
			else
				selectCriteria = query.SelectClause;

			return new QueryResultsDataSupplier(connection.ECConnection, returnedInstanceCollection, loadSelectedRelatedInstancesDelegate, loadInstance, evaluator, loadModifiers, selectCriteria, pageSize, contextMap);
		}

		/// <summary>
		/// Commits the instances in the ChangeSet to the repository.
		/// </summary>
		public virtual void CommitChangeSet(DgnECOperationsContext operationsContext, ChangeSet changeSet)
		{
			// We need to keep three separate lists of operations because we want to do all deletes first, before any updates and then any inserts.
			// We want to do all deletes first because a user may need to be able to delete one instance and replace it with a new one.
			// Having the operation list in a different order may cause the delete to happen after the replace/insert which is a bad situation.

			List<ECOperation> insertAndUpdateOperations = new List<ECOperation>(), updateOperations = new List<ECOperation>(), deleteOperations = new List<ECOperation>();
			List<IECInstance> instancesForInsert = new List<IECInstance>(), instancesForUpdate = new List<IECInstance>(), instancesForDelete = new List<IECInstance>();
			RelationshipGrouper relationshipGrouper = null;

			try
			{
				if (null == changeSet)
				{
					throw ThrowingPolicy.Apply(new ArgumentNullException("changeSet"));
				}

				BatchExecutionController<IECInstance> batchController = operationsContext.BatchController;
				if (null == batchController)
					throw ThrowingPolicy.Apply(new ArgumentNullException("operationsContext"));

				// Each of the three operation lists is built as pre-operations, then the one
				// persistence operation, then post-operations. For example, pre [A] and post [B]
				// give an insert list of [A, Insert, B]. ExecuteOperationsOnInstanceInternal runs
				// the list in that order for every instance.
				IList<ECOperation> preOps = operationsContext.PreOperations;
				if (null != preOps)
				{
					insertAndUpdateOperations.AddRange(preOps);
					updateOperations.AddRange(preOps);
					deleteOperations.AddRange(preOps);
				}
				insertAndUpdateOperations.Add(PersistenceOperation.Insert);
				updateOperations.Add(PersistenceOperation.Update);
				deleteOperations.Add(PersistenceOperation.Delete);
				IList<ECOperation> postOps = operationsContext.PostOperations;
				if (null != postOps)
				{
					insertAndUpdateOperations.AddRange(postOps);
					updateOperations.AddRange(postOps);
					deleteOperations.AddRange(postOps);
				}

				OnStartCommitChangeSet(operationsContext, changeSet);

				batchController.ThrowIfCanceled();

				bool hasRelationships = false;
				//Populate the instances we are inserting, updating or deleting in separate lists
				using (IEnumerator<IECInstance> elements = changeSet.GetEnumerator())
				{
					while (elements.MoveNext())
					{
						IECInstance changedInstance = elements.Current;
						batchController.ThrowIfCanceled();

						if (null != changedInstance)
						{
							// Once we find a relationship, we know the change set has a relationship
							if (changedInstance is IECRelationshipInstance)
								hasRelationships = true;

							ChangeSetElementState instanceState = changeSet.GetState(changedInstance);

							switch (instanceState)
							{
								case ChangeSetElementState.Unchanged:
									continue;
								case ChangeSetElementState.New:
									instancesForInsert.Add(changedInstance);
									break;
								case ChangeSetElementState.Changed:
									instancesForUpdate.Add(changedInstance);
									break;
								case ChangeSetElementState.Deleted:
									instancesForDelete.Add(changedInstance);
									break;
								default:
									Utils.Assert(false, "Unrecognized ChangeSetElementState");
									break;
							}
						}
					}
				}

				// Each PreProcessOperations call reads operationsContext.Operations, so it is set
				// to the list matching the instances first. Empty lists are skipped here, and
				// PreProcessOperations also returns early on them.
				if (instancesForInsert.Count > 0)
				{
					operationsContext.Operations = insertAndUpdateOperations;
					PreProcessOperations(operationsContext, instancesForInsert);
				}
				if (instancesForUpdate.Count > 0)
				{
					operationsContext.Operations = updateOperations;
					PreProcessOperations(operationsContext, instancesForUpdate);
				}
				if (instancesForDelete.Count > 0)
				{
					operationsContext.Operations = deleteOperations;
					PreProcessOperations(operationsContext, instancesForDelete);
				}

				// Non-relationship inserts run here, before the relationship pass, so that new
				// endpoints already have fully qualified ids when that pass checks them. After the
				// relationship pass come updates, and deletes run last. Relationship instances are
				// skipped in all three instance loops because the relationship pass below handles
				// them.
				operationsContext.Operations = insertAndUpdateOperations;
				foreach (IECInstance instance in instancesForInsert)
				{
					if (instance is IECRelationshipInstance)
						continue;
					ExecuteOperationsOnInstanceInternal(operationsContext, instance);
				}

				// The change set is enumerated a second time, and only relationship instances are
				// handled. Unchanged relationships are skipped. A New relationship goes either to
				// the bulk grouper or straight to AddECRelationshipInstance, depending on its
				// strategy. A Deleted one is removed. A Changed one is handled as a remove of its
				// baseline followed by an add of the current instance. Any relationship whose
				// source or target id is not fully qualified aborts the whole commit with
				// RelationshipEndpointNotExistException.
				if (hasRelationships)
				{
					foreach (IECInstance element in changeSet)
					{
						IECRelationshipInstance relationship = element as IECRelationshipInstance;
						if (null != relationship)
						{
							batchController.ThrowIfCanceled();

							ChangeSetElementState relationshipState = changeSet.GetState(relationship);

							if (ChangeSetElementState.Unchanged == relationshipState)
								continue;

							// At this point a relationship must have valid Id's on source and target or else throw an error                    
							if (Utils.IsFullyQualifiedInstanceId(relationship.Source.InstanceId) && Utils.IsFullyQualifiedInstanceId(relationship.Target.InstanceId))
							{
								switch (relationshipState)
								{
									case ChangeSetElementState.New:
										{
											PersistenceStrategy strategy = StrategyManager.GetPersistenceStrategy(operationsContext.DgnConnection, relationship.ClassDefinition.Schema);

											IECRelationshipClass relationshipClass = relationship.ClassDefinition as IECRelationshipClass;
											if (null == relationshipClass)
											{
												throw ThrowingPolicy.Apply(new DgnECPersistenceProviderException(
													"Not an IECRelationshipClass"));
											}
											bool relationshipNeedBulk = strategy.IsECRelationshipNeedBulkPersistence(relationshipClass);

											if (relationshipNeedBulk)
											{
												if (null == relationshipGrouper)
													relationshipGrouper = new RelationshipGrouper();

												relationshipGrouper.AddRelation(operationsContext.DgnConnection, relationship, this, operationsContext.ExtendedParameters);
											}
											else
											{
												AddECRelationshipInstance(operationsContext, relationship);
											}
										}
										break;
									case ChangeSetElementState.Deleted:
										RemoveRelationship(operationsContext, relationship);
										break;
									case ChangeSetElementState.Changed:
										//changeset does not have original relationship instance
										//we can use this instead of EC API's  Changeset.Baseline
										IECRelationshipInstance baseline = changeSet.GetBaseline(relationship) as IECRelationshipInstance;
										//we need to remove this
										RemoveRelationship(operationsContext, baseline);
										//and add the new instance
										AddECRelationshipInstance(operationsContext, relationship);
										break;
								}
							}
							else
								throw ThrowingPolicy.Apply(new RelationshipEndpointNotExistException(
									"Attempting to commit an ECRelationshipInstance " + relationship +
									" when either source: " + relationship.Source +
									" or target: " + relationship.Target +
									" is not already persisted"));
						}
					}
				}

				// Bulk-grouped relationships are written only after every relationship in the
				// change set has been examined, and before any update or delete runs.
				if (relationshipGrouper != null)
					relationshipGrouper.WriteRelationshipInstances(operationsContext, this);

				operationsContext.Operations = updateOperations;
				foreach (IECInstance instance in instancesForUpdate)
				{
					if (instance is IECRelationshipInstance)
						continue;
					ExecuteOperationsOnInstanceInternal(operationsContext, instance);
				}

				operationsContext.Operations = deleteOperations;
				foreach (IECInstance instance in instancesForDelete)
				{
					if (instance is IECRelationshipInstance)
						continue;
					ExecuteOperationsOnInstanceInternal(operationsContext, instance);
				}
			}
			finally
			{
				// This block also runs when a null check above throws. In that case all three
				// instance lists are empty, so PostProcessOperations returns at once.
				// OnEndCommitChangeSet is then still called, possibly with a null changeSet and
				// without OnStartCommitChangeSet having run. Operations is set to the matching
				// list before each call, as in the pre-processing step.
				operationsContext.Operations = insertAndUpdateOperations;
				PostProcessOperations(operationsContext, instancesForInsert);
				operationsContext.Operations = updateOperations;
				PostProcessOperations(operationsContext, instancesForUpdate);
				operationsContext.Operations = deleteOperations;
				PostProcessOperations(operationsContext, instancesForDelete);

				OnEndCommitChangeSet(operationsContext, changeSet);
			}
		}

		/// <summary>
		/// Commits an IECInstance to the repository.
		/// </summary>
		public virtual void ExecuteOperationsOnInstance(DgnECOperationsContext operationsContext, IECInstance instance)
		{
			if (null == instance)
				throw ThrowingPolicy.Apply(new SchemaNotSupportedException("Attempted a persistence operation on a null ECInstance."));

			// A single instance is wrapped in a one-item list so it goes through the same pre- and
			// post-processing path as a change set.
			List<IECInstance> instanceAsList = new List<IECInstance>(1);
			instanceAsList.Add(instance);

			PreProcessOperations(operationsContext, instanceAsList);

			IECRelationshipInstance relationship = instance as IECRelationshipInstance;
			if (null == relationship)
			{
				ExecuteOperationsOnInstanceInternal(operationsContext, instance);
			}
			else
			{
				ExecuteOperationsOnRelationshipInstanceInternal(operationsContext, relationship);
			}

			PostProcessOperations(operationsContext, instanceAsList);
			if (s_log.isSeverityEnabled(SEVERITY.LOG_TRACE))
				s_log.trace("ExecuteOperationsOnInstance: completed for " + instance);
		}

		/// <summary>
		/// Governs whether modifications done via operations are notified to this repository
		/// </summary>
		public bool IgnoreChanges
		{
			// The value is marshaled as a one-byte boolean.
			[param: MarshalAs(UnmanagedType.U1)]
			set { m_ignoreChanges = value; }
		}

        /// <summary>
        /// Governs whether modifications regarding relationships done via operations are notified to this repository
        /// </summary>
        public bool IgnoreRelChanges
        {
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_ignoreRelChanges = value; }
        }

		#endregion Query Execution

		#endregion Public Methods

		#region Non-Public Methods

		#region Changeset Operations

		/// <summary>
		/// Commits the supplied ECInstance instance with the set of operations of the operations context.
		/// </summary>
		private void ExecuteOperationsOnInstanceInternal
		(
		DgnECOperationsContext operationsContext,
		IECInstance instance
		)
		{
			IList<ECOperation> operationSequence;
			if (null == (operationSequence = operationsContext.Operations))
				return;// nothing to do

			bool isInsertOperation = false;
			string originalInstanceId = null;

			BatchExecutionController<IECInstance> batchController = operationsContext.BatchController;

			for (int opIndex = 0; opIndex < operationSequence.Count; ++opIndex)
			{
				ECOperation operation = operationSequence[opIndex];

				// record if operation was an Insert or an InsertOrUpdate.
				if ((null != operation as InsertOperation) || (null != operation as InsertOrUpdateOperation))
				{
					isInsertOperation = true;
					// The id is captured when the insert-type operation is reached, before it
					// executes, because the insert can assign a new InstanceId. The success result
					// carries this original id so the caller can map the provisional id to the
					// persisted one.
					originalInstanceId = instance.InstanceId;
				}

				// Execute operation and check for for an error
				ExecutionError executionError = ExecuteOperationOnInstance(operationsContext, instance, opIndex);
				// The first failing operation stops the sequence for this instance. Exactly one
				// failure result is raised and the remaining operations are not run. Nothing is
				// thrown.
				if (null != executionError)
				{
					// if required notify that an error occurred.
					batchController.RaiseExecutionResultAvailable(new ExecutionResult<IECInstance>(operationSequence, instance, executionError, "Bentley.DGNECPlugin"));
					return;
				}
			}

			// Success is reported only when the batch controller asks for success results. A
			// failure above returns before reaching this point.
			if (batchController.RaiseOnSuccessResult)
			{
				ExecutionResult<IECInstance> result = new ExecutionResult<IECInstance>(operationSequence, instance, "Bentley.DGNECPlugin");
				// need to set the OriginalInstanceId if we are doing an insert operation, this is how we keep track of the makeshift instance ids!
				if (isInsertOperation)
				{
					NamedValueAccessor<OriginalInstanceIdAccessor, string>.SetIn(result, originalInstanceId);
				}
				// notify user of success
				batchController.RaiseExecutionResultAvailable(result);
			}
		}

		/// <summary>
		/// Commits the supplied IECRelationshipInstance with the set of operations of the operations context.
		/// </summary>
		private void ExecuteOperationsOnRelationshipInstanceInternal
		(
		DgnECOperationsContext operationsContext,
		IECRelationshipInstance relationshipInstance
		)
		{
			IList<ECOperation> operationSequence;
			if (null == (operationSequence = operationsContext.Operations))
				return; // nothing to do.

			BatchExecutionController<IECInstance> batchController = operationsContext.BatchController;

			// Both relationship endpoints must already have persistent ids. Otherwise a single
			// error result with operation index 0 is raised, and the method returns without
			// throwing and without running any operation.
			if (Utils.IsPersistentId(relationshipInstance.Source.InstanceId) && Utils.IsPersistentId(relationshipInstance.Target.InstanceId))
			{
				for (int opIndex = 0; opIndex < operationSequence.Count; ++opIndex)
				{
					ECOperation operation = operationSequence[opIndex];

					ExecutionError executionError = null;
					try
					{
						if (operation as InsertOperation != null)
						{
							AddECRelationshipInstance(operationsContext, relationshipInstance);
						}
						else if ((operation as UpdateOperation) != null || (operation as InsertOrUpdateOperation) != null)
						{
							InsertOrUpdateRelationshipInstance(operationsContext, operation, relationshipInstance);
						}
						else if (operation as DeleteOperation != null)
						{
							RemoveRelationship(operationsContext, relationshipInstance);
						}
						else
						{
							// Operation types other than insert, update, insert-or-update and
							// delete are skipped when IgnoreIfNotSupported is set. Otherwise they
							// end the sequence with a NotSupported error.
							if (operation.IgnoreIfNotSupported)
								continue;

							executionError = ExecutionEnumsExtended.NotSupported(operationSequence, opIndex);
						}
					}
					catch (BatchExecutionTerminatedException)
					{
						throw;
					}
					catch (Exception e)
					{
						// Unlike the non-relationship path, an exception here is both reported as
						// an execution result and rethrown.
						HandlingPolicy.Apply(e);
						// notify of the error exception
						ExecutionError error = new ExecutionError(opIndex, e);
						batchController.RaiseExecutionResultAvailable(new ExecutionResult<IECInstance>(operationSequence, relationshipInstance, error, "Bentley.DGNECPlugin"));
						throw;
					}

					if (null != executionError)
					{
						// if required notify that an error occurred.
						batchController.RaiseExecutionResultAvailable(new ExecutionResult<IECInstance>(operationSequence, relationshipInstance, executionError, "Bentley.DGNECPlugin"));
						return;
					}
				}

				if (batchController.RaiseOnSuccessResult)
				{
					ExecutionResult<IECInstance> result = new ExecutionResult<IECInstance>(operationSequence, relationshipInstance, "Bentley.DGNECPlugin");
					// notify user of success
					batchController.RaiseExecutionResultAvailable(result);
				}
			}
			else
			{
				s_log.error("Attempting to commit a relationship when source and target are not both persisted");
				ExecutionError endpointError = new ExecutionError(0, new RelationshipEndpointNotExistException(
					"Attempting to commit an ECRelationshipInstance " + relationshipInstance +
					" when either source: " + relationshipInstance.Source +
					" or target: " + relationshipInstance.Target +
					" is not already persisted"));
				batchController.RaiseExecutionResultAvailable(new ExecutionResult<IECInstance>(operationSequence, relationshipInstance, endpointError, "Bentley.DGNECPlugin"));
			}
		}

		/// <summary>
		/// Inserts or updates a relationship. If relationship endpoints (source instance and or target instance) change, removes the old relationship and inserts the new.
		/// </summary>
		private void InsertOrUpdateRelationshipInstance
		(
		DgnECOperationsContext operationsContext,
		ECOperation operation,
		IECRelationshipInstance relationshipInstance
		)
		{
			if (operationsContext.InRecursiveOperation)
				throw ThrowingPolicy.Apply(new ProgrammerException("Never call InsertOrUpdateRelationshipInstance recursively"));

			if (s_log.isSeverityEnabled(SEVERITY.LOG_TRACE))
				s_log.trace("InsertOrUpdateRelationshipInstance: " + relationshipInstance + " (" + operation.GetType().Name + ")");

			try
			{
				// The flag blocks re-entry for the whole call and is cleared in the finally block
				// even when an add or remove throws.
				operationsContext.InRecursiveOperation = true;

				// If relationship Id is not valid, it means it doesn't exist, call AddECRelationshipInstance() so it gets added
				if (!Utils.IsRelationshipIdValid(relationshipInstance.InstanceId))
				{
					// Otherwise, if this is an update operation, log message to trace and do nothing, since there's nothing to update
					if (null != operation as UpdateOperation)
					{
						if (s_log.isSeverityEnabled(SEVERITY.LOG_TRACE))
							s_log.trace("InsertOrUpdateRelationshipInstance: Skipping update RelationshipInstance " + relationshipInstance + " because it does not exist.");
					}
					else
					{
						if (s_log.isSeverityEnabled(SEVERITY.LOG_TRACE))
							s_log.trace("InsertOrUpdateRelationshipInstance: adding new relationship " + relationshipInstance + " Source=" + relationshipInstance.Source + " Target=" + relationshipInstance.Target);

						AddECRelationshipInstance(operationsContext, relationshipInstance);
					}
					return;
				}

				IECRelationshipClass relationshipClass = (IECRelationshipClass)relationshipInstance.ClassDefinition;

				string originalSourceId = relationshipInstance.Source.InstanceId;
				string originalTargetId = relationshipInstance.Target.InstanceId;

				string oldSourceId = string.Empty;
				string oldTargetId = string.Empty;

				// The relationship id encodes the persisted source and target ids. If the
				// instance's current endpoints differ from them, the old relationship is removed,
				// a Deleted change is recorded and the new one is added. When both endpoints
				// match, nothing is written.
				if (!Utils.TryParseRelationshipInstanceId(relationshipInstance.InstanceId, out oldSourceId, out oldTargetId))
					throw ThrowingPolicy.Apply(new InstanceDoesNotExistException("While updating ECRelationship " + relationshipInstance + " could not parse RelationshipInstanceId. This means that RelationshipInstance is invalid or do not exist."));

				// Check whether the source and target are already correct (ie. not changed from what is persisted).
				if ((originalSourceId != oldSourceId) || (originalTargetId != oldTargetId))
				{
					// No need to Fetch the whole instance, just need the element key from the instance id, since that's what is used by RemoveRelationship.
					ElementKey oldSourceElementKey = Utils.GetElementKey(operationsContext.DgnConnection, oldSourceId);
					// Only the element keys of the old endpoints are needed, since
					// RemoveRelationship works on keys. A key that no longer resolves aborts the
					// update with InstanceDoesNotExistException.
					if (null == oldSourceElementKey)
						throw ThrowingPolicy.Apply(new InstanceDoesNotExistException("While updating ECRelationship " + relationshipInstance.InstanceId + " could not find existing ECInstance " + oldSourceId));

					ElementKey oldTargetElementKey = Utils.GetElementKey(operationsContext.DgnConnection, oldTargetId);
					if (null == oldTargetElementKey)
						throw ThrowingPolicy.Apply(new InstanceDoesNotExistException("While updating ECRelationship " + relationshipInstance.InstanceId + " could not find existing ECInstance " + oldTargetId));

					// Remove the old relationship.
					if (s_log.isSeverityEnabled(SEVERITY.LOG_TRACE))
						s_log.trace("InsertOrUpdateRelationshipInstance: removing old relationship of ECRelationshipClass " + relationshipClass.Name + " from SourceInstanceId: " + oldSourceId + " TargetInstanceId: " + oldTargetId + ".");

					RemoveRelationship(operationsContext.DgnConnection, oldSourceElementKey, relationshipClass, oldTargetElementKey, null, relationshipInstance);

					AddRelationshipChange(relationshipClass, oldSourceElementKey, oldTargetElementKey, ChangeSetElementState.Deleted);

					if (s_log.isSeverityEnabled(SEVERITY.LOG_TRACE))
						s_log.trace("InsertOrUpdateRelationshipInstance: adding new relationship " + relationshipInstance + " Source=" + relationshipInstance.Source + " Target=" + relationshipInstance.Target);

					AddECRelationshipInstance(operationsContext, relationshipInstance);
				}
			}
			finally
			{
				operationsContext.InRecursiveOperation = false;
			}
		}

		/// <summary>
		/// Processes the elements which came under the spatial criteria (if any such criteria was included in modelScanCriteria)
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private static bool ScanForInstancesAndEvaluateWhereCriteria
		(
		DgnModelRef*				modelRef,
		DgnECQueryEvaluator			evaluator,
		ModelScannerCriteria        modelScanCriteria,
		[MarshalAs(UnmanagedType.U1)]
		bool                        defaultModelScanCriteria,
		List<IECInstance>			results,
		IDictionary<IntPtr, IDictionary<IECClass, int>> instanceCountByCache,
		IDictionary<IECClass, int>	instanceCounts,
		ProgressBar progressBar
		)
		{
			bool isCompleteScan = true;

			DgnModelIndexer modelIndexer = null;
			IDictionary<IECClass, int> instanceCountsForCache = null;

			// Use indices when available
			DgnECRepositoryIndexer repoIndexer = evaluator.DgnConnection.RepositoryIndexer;

            scanCriteria* dgnScanCriteria;

            bool reIndexModel = true;

            // The model indexer is used only when the model can be indexed and an indexer is
            // obtained. reIndexModel is filled in by TryGetDgnModelIndexer and decides whether a
            // full indexing scan runs first. In that case the return value reflects that scan.
            // Otherwise it stays true.
            if ((repoIndexer.CanModelBeIndexed(modelRef) && repoIndexer.TryGetDgnModelIndexer(modelRef, out modelIndexer, out reIndexModel)))
			{
                if(reIndexModel)
                {
                    // Updates model indexer
                    isCompleteScan = ScanForInstancesAndIndexThem(evaluator, modelRef, modelIndexer, progressBar);
                }
                // Get results from model indexer

				if (evaluator.IsSpecialQuery)
				{
                    // defaultModelScanCriteria means the caller's criteria add no restriction. In
                    // that case counts come from the whole index. Otherwise the native scan
                    // criteria are passed so only matching elements are counted.
                    if (defaultModelScanCriteria)
                    {
                        modelIndexer.UpdateInstanceCounts(instanceCounts);
                    }
                    else
                    {
                        dgnScanCriteria = (scanCriteria*)modelScanCriteria.MdlScanCriteria.ToPointer();
                        modelIndexer.UpdateInstanceCounts(instanceCounts, dgnScanCriteria);
                    }
				}
				else
				{
                    ModelScannerCriteria modelScannerCriteria = null;
                    // A null criteria object tells the indexer to apply the where clause without
                    // any scan criteria restriction.
                    if (!defaultModelScanCriteria)
                        modelScannerCriteria = modelScanCriteria;
					modelIndexer.ApplyWhereCriteria(modelRef, evaluator, modelScannerCriteria, results);
				}
			}
			else if (evaluator.IsSpecialQuery)
			{
				// For special queries without an indexer, counts are cached per DgnCache pointer,
				// so models sharing a cache are scanned only once. Later models with the same
				// cache merge the stored counts without scanning. Nothing is added to results on
				// that reuse path.
				IntPtr cacheKey = (IntPtr)mdlModelRef_getCache(modelRef);

				instanceCountsForCache = null;
				if (instanceCountByCache.TryGetValue(cacheKey, out instanceCountsForCache))
				{
					MergeInstanceCountResults(instanceCounts, instanceCountsForCache);
				}
				else
				{
					instanceCountsForCache = new Dictionary<IECClass, int>();
					isCompleteScan = ScanForInstancesAndEvaluateWhereCriteriaInModel(evaluator, modelRef, modelScanCriteria, results, instanceCountsForCache, progressBar);

					instanceCountByCache.Add(cacheKey, instanceCountsForCache);
					MergeInstanceCountResults(instanceCounts, instanceCountsForCache);
				}
			}
			else
			{
				isCompleteScan = ScanForInstancesAndEvaluateWhereCriteriaInModel(evaluator, modelRef, modelScanCriteria, results, instanceCounts, progressBar);
			}

			return isCompleteScan;
		}

		/// <summary>
		/// Processes the elements (all) for indexing
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private static bool ScanForInstancesAndIndexThem
		(
		DgnECQueryEvaluator evaluator,
		DgnModelRef* modelRef,
		DgnModelIndexer dgnModelIndexer,
		ProgressBar progressbar
		)
		{
			bool completeScan;
			// Indexing always scans with the default caching criteria, not the query's criteria,
			// so the index covers every element. Results and counts are null because matches go to
			// the indexer only. The criteria object is disposed once the scan finishes.
			using(ModelScannerCriteria modelScanCriteria = ModelScannerCriteria.CreateForDefaultCachingCriteria())
			{
				completeScan = ScanForInstancesAndEvaluateWhereCriteriaInModel
				(
				evaluator,
				modelRef,
				modelScanCriteria,
				null,
				null,
				dgnModelIndexer,
				progressbar
				);
			}
			return completeScan;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private static bool ScanForInstancesAndEvaluateWhereCriteriaInModel
		(
		DgnECQueryEvaluator	        evaluator,
		DgnModelRef*				modelRef,
		ModelScannerCriteria        modelScanCriteria,
		List<IECInstance>	        results,
		IDictionary<IECClass, int>	instanceCounts,
		DgnModelIndexer				dgnModelIndexer,
		ProgressBar					progressbar
		)
		{
			if (null == mdlModelRef_getCache(modelRef))
				return false;

			if (s_log.isSeverityEnabled(SEVERITY.LOG_DEBUG))
				s_log.debug("Scanning model \"" + Utils.GetModelDisplayLabel(modelRef) + "\" for " + evaluator.Query);

            string progressString = Resources.GetLocalizedString(LocalizedStrings.WaitFormDiscoverTypesOfComponents);

			// Setup the model scanner criteria
			mdlScanCriteria_setModel((scanCriteria*)modelScanCriteria.MdlScanCriteria.ToPointer(), modelRef);

			// The native scan criteria are bound to this model before the scanner starts, so the
			// enumeration covers only this model.
			ModelScanner modelScanner = new ModelScanner();
			// Despite its name, completeScan becomes true as soon as any enumerated element fails
			// IsValidElementFound. The method then returns false. It also returns false early when
			// the model has no cache. It returns true only if every enumerated element was valid.
			bool completeScan = false; // true once an incomplete scan is found
			ElementRefEnumerator enumerator = modelScanner.StartScan(modelScanCriteria);
			enumerator.Reset();

			while (enumerator.MoveNext())
			{
				IntPtr elemRefProxy = enumerator.Current;
				IElementRef* elementRef = (IElementRef*)elemRefProxy.ToPointer();

				if (IsValidElementFound(modelRef, elementRef))
				{
					ProcessElementRef(evaluator, elementRef, modelRef, results, instanceCounts, dgnModelIndexer);

					ProcessMultiAspectElement(evaluator, elementRef, modelRef, results, instanceCounts, dgnModelIndexer);
				}
				else
				{
					completeScan = true;
				}

				// The progress bar advances by the element's component count plus one, so an
				// element without components still advances it by one.
				if (null != progressbar)
					progressbar.UpdateProgress(progressString, elementRef_getComponentCount(elementRef) + 1);
			}

			// we found an incomplete scan
			if (completeScan)
				return false;

			// if we came to this point complete scan was found
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private static bool ScanForInstancesAndEvaluateWhereCriteriaInModel
		(
		DgnECQueryEvaluator			evaluator,
		DgnModelRef*				modelRef,
		ModelScannerCriteria        modelScanCriteria,
		List<IECInstance>			results,
		IDictionary<IECClass, int>	instanceCounts,
		ProgressBar					progressbar
		)
		{
			return ScanForInstancesAndEvaluateWhereCriteriaInModel(evaluator, modelRef, modelScanCriteria, results, instanceCounts, null, progressbar);
		}

		/// <summary>
		/// Merges instance count results.
		/// </summary>
		private static void MergeInstanceCountResults
		(
		IDictionary<IECClass, int>	instanceCountsToMergeIn,
		IDictionary<IECClass, int>	instanceCountsToMergeFrom
		)
		{
			if (null == instanceCountsToMergeIn)
				throw ThrowingPolicy.Apply(new ArgumentNullException("instanceCountsToMergeIn"));

			if (null == instanceCountsToMergeFrom || 0 == instanceCountsToMergeFrom.Count)
				return;

			// Counts for a class present in both maps are added, and new classes are copied. For
			// example, {A:3} merged with {A:2, B:1} gives {A:5, B:1}. A null or empty source map
			// leaves the target unchanged, and a null target throws.
			foreach (KeyValuePair<IECClass, int> classToCountMap in instanceCountsToMergeFrom)
			{
				if (instanceCountsToMergeIn.ContainsKey(classToCountMap.Key))
				{
					IECClass key = classToCountMap.Key;
					instanceCountsToMergeIn[key] = instanceCountsToMergeIn[key] + classToCountMap.Value;
				}
				else
				{
					instanceCountsToMergeIn.Add(classToCountMap.Key, classToCountMap.Value);
				}
			}
		}

		/// <summary>
		/// Loads the IECInstances from the provided instanceIds, filter these with the where criteria of the query provided and add them into the results.
		/// NOTE: we dont use LoadInstance here since we have the ElementKey for each instanceId and it is more efficient to loads with element key.
		/// </summary>
		private static void LoadInstancesByIdAndEvaluateWhereCriteria
		(
		DgnECQueryEvaluator evaluator,
		string[] instanceIds,
		List<IECInstance> results
		)
		{
			// the instanceIds are still valid make sure the instances are still loaded.
			string instanceId;

			ElementKey elemKey = null;
			// Ids that are not persistent or do not resolve to an element key are skipped without
			// error, so the result can hold fewer instances than ids.
			for (int index = 0; index < instanceIds.Length; ++index)
			{
				instanceId = instanceIds[index];

				// make sure the instance id has a valid form
				if (Utils.IsPersistentId(instanceId) && Utils.TryGetElementKey(evaluator.DgnConnection, instanceId, out elemKey))
				{
					ProcessElementRefForECInstancesById(evaluator, elemKey, false, results);
				}
			}
		}

		#endregion Changeset Operations

		#region Query Execution


		private void LoadSelectedRelatedInstances
		(
		RepositoryConnection connection,
		IECInstance instance,
		SelectCriteria selectClause,
		LoadModifiers loadModifiers,
		Dictionary<string, IECInstance> instancesDictionary,
		object dgnECQueryEvaluator,
		IExtendedParameters extendedParameters
		)
		{
			if (null == instance)
				throw ThrowingPolicy.Apply(new ArgumentNullException("instance"));

			if (null == instance.InstanceId)
				throw ThrowingPolicy.Apply(new EnvironmentalException("instance->InstanceId should not be null."));

			// Related instances are loaded with their properties even when the main query was
			// paged with ids only.
			DgnECQueryEvaluator evaluator = dgnECQueryEvaluator as DgnECQueryEvaluator;
			if (null != evaluator)
				evaluator.LoadProperties = true;

			// Load ECRelationships for all model and elements if there is a "*" in the select relationship list.
			if (null == selectClause)
			{
				// ExecuteQuery passes a null select clause for SelectAllFromDatabase queries, so
				// null here selects traversal of every relationship in every direction.
				LoadSelectedRelatedInstancesForSelectAllFromDatabase(connection, instance, selectClause, loadModifiers, instancesDictionary, evaluator, extendedParameters);
			}
			else if (selectClause.SelectedRelatedInstances.Count > 0)
			{
				LoadSelectedRelatedInstancesRecursive(connection, instance, selectClause, loadModifiers, instancesDictionary, evaluator, extendedParameters, 0, null);
			}
		}

		private void LoadInstance
		(
		Object dgnECQueryEvaluator,
		string[] instanceIds,
		IList<IECInstance> results
		)
		{
			// the instanceIds are still valid make sure the instanceIds are still loaded.
			DgnECQueryEvaluator evaluator = dgnECQueryEvaluator as DgnECQueryEvaluator;

			string errMessage;

			if (0 != evaluator.Query.WhereClause.Count)
			{
				bool result = null == evaluator.Query.WhereClause[0] as ECInstanceIdExpression;
				errMessage = "We got ECInstanceIdExpression in DgnECRepository::LoadInstance!!! " +
				 "We should not get instanceId expressions in this case, since if we have ECInstanceIdExpression already set" +
				 "everything should be already loaded and we should not be here";
				Utils.Assert(result, errMessage);
				if (!result)
					s_log.error(errMessage);
			}

			ECInstanceIdExpression ecInstanceIdExpression = new ECInstanceIdExpression(instanceIds);
			// The ids are added to the evaluator's query as an ECInstanceIdExpression only for the
			// duration of this load, and removed at the end. Callers reach this after an earlier
			// pass that ran without an id constraint, which the assertion above checks on the
			// first where-clause entry.
			evaluator.Query.WhereClause.Add(ecInstanceIdExpression);

			// Paged queries ran with LoadProperties false and collected ids only, so properties
			// are switched on here for the instances actually being fetched.
			evaluator.LoadProperties = true;

			string instanceId;

			ElementKey elemKey = null;
			for (int index = 0; index < instanceIds.Length; ++index)
			{
				instanceId = instanceIds[index];

				// make sure the instance id has a valid form
				if (Utils.IsPersistentId(instanceId) && Utils.TryGetElementKey(evaluator.DgnConnection, instanceId, out elemKey))
				{
					ProcessElementRefForECInstancesById(evaluator, elemKey, false, results as List<IECInstance>);
				}
			}
			if (null != ecInstanceIdExpression)
				evaluator.Query.WhereClause.Remove(ecInstanceIdExpression);

		}

		private void LoadSelectedRelatedInstancesRecursive
		(
		RepositoryConnection connection,
		IECInstance instance,
		SelectCriteria selectCriteria,
		LoadModifiers loadModifiers,
		Dictionary<string, IECInstance> instancesDictionary,
		DgnECQueryEvaluator dgnECQueryEvaluator,
		IExtendedParameters extendedParameters,
		int recursionDepth,
		Dictionary<string, bool> recursionChecker
		)
		{
            IECRelationshipInstanceCollection relationshipInstances = instance.GetRelationshipInstances();
            string sourceInstanceId = instance.InstanceId;

            DgnRepositoryConnection dgnConnection = Utils.GetDgnRepositoryConnection(connection);

            ElementKey elemKey = null;

            // The element key comes from the ElementKeyAccessor attached to the instance when
            // present, otherwise from parsing the instance id. If neither yields a key, no related
            // instances are loaded for this instance.
            if (NamedValueAccessor<ElementKeyAccessor, ElementKey>.TryGetFrom((IExtendable)instance, out elemKey) || Utils.TryGetElementKey(dgnConnection, sourceInstanceId, out elemKey))
            {
                foreach (PersistenceStrategy strategy in dgnConnection.RegisteredStrategies)
                {
                    // Skip strategies which already returned instances with relationships
                    if (strategy.ReturnedInstancesWithRelationships)
                        continue;

                    RelatedInstanceKeysGatherer gatherer = dgnECQueryEvaluator.GetRelatedInstanceGatherer(strategy, selectCriteria);
                    // Strategies for which the select criteria specify no relationship filter
                    // contribute nothing and are skipped.
                    if (!gatherer.HasRelationshipFilter)
                        continue; // Nothing specified to do. no filters where specified.

                    strategy.GetRelatedInstanceRelationshipPointers(dgnConnection, elemKey, gatherer, extendedParameters);

                    int numberOfFilteredRelationships = gatherer.MatchCount;

                    RelatedElementKey relatedElementKey;
                    IList<RelatedInstanceSelectCriteria> idsOfRelationshipsThatMatched;
                    //foreach relationship count
                    for (int iMatch = 0; iMatch < numberOfFilteredRelationships; ++iMatch)
                    {
                        gatherer.GetMatch(iMatch, out relatedElementKey, out idsOfRelationshipsThatMatched);

                        // Create a compound query traversal filter out of the list of filters.
                        CompoundQueryTraversalFilter compoundQueryTraversalFilter = new CompoundQueryTraversalFilter();
                        foreach (RelatedInstanceSelectCriteria relatedInstanceCriteria in idsOfRelationshipsThatMatched)
                        {
                            // Get the query traversal filter for the relationship.
                            QueryTraversalFilter queryTraversalFilter = (QueryTraversalFilter)dgnECQueryEvaluator.GetFilter(relatedInstanceCriteria);
                            queryTraversalFilter.RelatedCriteria = relatedInstanceCriteria;
                            compoundQueryTraversalFilter.AddFilter(queryTraversalFilter);
                        }

                        //We want to find out what kind of relationship is this EC_REL + Direction instance is in
                        IECInstance relatedInstance = LoadECInstanceForElementKeyFiltered(dgnConnection, relatedElementKey.ElementKey, loadModifiers, compoundQueryTraversalFilter, extendedParameters);

                        if (null != relatedInstance)
                        {
                            // ****************Handle Recursion*************
                            if (CheckRecursion(instance, relatedInstance, recursionChecker, recursionDepth))
                                continue;
                            //*********************************************

                            RelatedInstanceSelectCriteria selectedRelatedInstanceCriteria = compoundQueryTraversalFilter.ActiveFilter.RelatedCriteria;
                            DirectedRelationship directedRelationship = selectedRelatedInstanceCriteria.RelatedClassSpecifier;

                            CreateRelationJunction
                            (
                            instance,
                            relationshipInstances,
                            relatedInstance,
                            relatedElementKey,
                            directedRelationship.RelationshipClass,
                            directedRelationship.RelatedDirection
                            );

                            if (0 == recursionDepth && selectedRelatedInstanceCriteria.SelectedRelatedInstances.Count > 0)
                            {
                                // The recursion checker is created only at depth 0, and only when
                                // the related criteria select further levels. It starts with the
                                // ids of both ends, so CheckRecursion can stop cycles back to
                                // either instance in deeper levels. The same dictionary object is
                                // passed down, and the two ids are removed again after the
                                // recursive call. It is reset to null when empty, so the next
                                // top-level match starts fresh.
                                recursionChecker = new Dictionary<string, bool>();
                                recursionChecker.Add(instance.InstanceId, true);
                                recursionChecker.Add(relatedInstance.InstanceId, true);
                            }
                            //recurse
                            if (selectedRelatedInstanceCriteria.SelectedRelatedInstances.Count > 0)
                            {
                                LoadSelectedRelatedInstancesRecursive
                                    (connection, relatedInstance, selectedRelatedInstanceCriteria, loadModifiers, instancesDictionary, dgnECQueryEvaluator, extendedParameters, recursionDepth + 1, recursionChecker);
                            }
                            if (0 == recursionDepth && selectedRelatedInstanceCriteria.SelectedRelatedInstances.Count > 0)
                            {
                                recursionChecker.Remove(instance.InstanceId);
                                recursionChecker.Remove(relatedInstance.InstanceId);
                                if (recursionChecker.Count == 0)
                                    recursionChecker = null;
                            }
                        }
                    }
                    // Matches are cleared once this strategy's related instances have been
                    // processed.
                    gatherer.ClearGatheredResults();
                }
            }
		}

		#endregion Query Execution

		#region Related Instance Loading

		/// <summary>
        /// Adds the relationships of an EC Instance to the nested connected lists.
		/// </summary>
		internal static void LoadSelectedRelatedInstancesForSelectAllFromDatabase
		(
		RepositoryConnection connection,
		IECInstance instance,
		SelectCriteria selectCriteria,
		LoadModifiers loadModifiers,
		Dictionary<string, IECInstance> instancesDictionary,
		DgnECQueryEvaluator dgnECQueryEvaluator,
        IExtendedParameters extendedParameters
		)
        {
            string sourceInstanceId = instance.InstanceId;
            IECRelationshipInstanceCollection relationshipInstances = instance.GetRelationshipInstances();

            DgnRepositoryConnection dgnConnection = Utils.GetDgnRepositoryConnection(connection);

            ElementKey elKey = Utils.GetElementKey(dgnConnection, sourceInstanceId);

            CallbackForSelectingRelatedInstancesForSelectAllFromDatabase callback
                = new CallbackForSelectingRelatedInstancesForSelectAllFromDatabase(instancesDictionary, dgnConnection, loadModifiers);

            foreach (PersistenceStrategy strategy in dgnConnection.RegisteredStrategies)
            {
                // Skip strategies which already returned instances with relationships
                if (strategy.ReturnedInstancesWithRelationships)
                    continue;

                if (!strategy.SupportsSchema(instance.ClassDefinition.Schema))
                    continue;

                ElementArgs args = new ElementArgs(dgnConnection, elKey.ElementModel, elKey.ElementRef, elKey.LocalKey, extendedParameters);

                // A null direction with polymorphic true traverses every relationship class in
                // both directions. Strategies that already returned relationships, or that do not
                // support the instance's schema, are skipped.
                strategy.TraverseECRelationships
                (
                args,
                /*traverse all directions*/null,
                /*isPolymorphic*/true,
                new TraverseRelatedInstancesDelegate(callback.Callback),
                relationshipInstances               	);
            }
        }
		#endregion Related Instance Loading

		/// <summary>
		/// This method determines for a given Element and ECInstance, if it commited into repository
		///     if ElementKeys's ElementInfo.LocalKey is UNDEFINED_LOCALKEY, this method return false
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool IsECInstanceCommitted(DgnRepositoryConnection connection, IECInstance instance)
		{
            ElementKey elemKey = null;

			if (null == instance)
				throw ThrowingPolicy.Apply(new ArgumentNullException("instance"));

			// An instance counts as committed only when its id is fully qualified, resolves to an
			// element key, and that key has a defined local key.
			if (!Utils.IsFullyQualifiedInstanceId(instance.InstanceId))
                return false;

            if ( Utils.TryGetElementKey(connection, instance.InstanceId, out elemKey) )
				return elemKey.LocalKeyDefined;

			return false;
		}

		internal IECInstance LoadECInstanceForElementKey
		(
		DgnRepositoryConnection connection,
		ElementKey elem,
		LoadModifiers loadModifiers,
		IList<string> propertiesNames,
		IExtendedParameters extendedParameters
		)
		{
			Utils.Assert(m_valid);
            return ECInstancePersistenceManager.LoadECInstance(connection, elem, loadModifiers, propertiesNames, extendedParameters);
		}

		// used for traversing relationships when we want to filter.
		internal IECInstance LoadECInstanceForElementKeyFiltered
		(
		DgnRepositoryConnection connection,
		ElementKey elem,
		LoadModifiers loadModifiers,
		IECDeserializationFilter filter,
		IExtendedParameters extendedParameters
		)
		{
			Utils.Assert(m_valid);

            return ECInstancePersistenceManager.LoadECInstanceFiltered(connection, elem, loadModifiers, filter, extendedParameters);
		}

		// used for traversing relationships when we want to filter.
		internal List<RelatedElementKey> GetRelatedElementKeys
		(
		DgnRepositoryConnection			repositoryConnection,
		ElementKey						elSource,
		DirectedRelationship			relation,
		[MarshalAs(UnmanagedType.U1)] 
        bool                            isRelationshipPolymorphic,
		IExtendedParameters				extendedParameters
		)
		{
			Utils.Assert(m_valid);

            return PersistenceStrategy.GetRelatedElementKeys(repositoryConnection, elSource, relation, isRelationshipPolymorphic, extendedParameters);
        }

		/// <summary>
		/// Suppresses or resumes the instance changed events of all triggers.
		/// </summary>
		/// <param name="suppress">Whether the events are suppressed.</param>
		internal void SuppressInstanceChangedEvents
		(
		[MarshalAs(UnmanagedType.U1)]
		bool suppress
		)
		{
            foreach (InstanceChangeEventTrigger trigger in m_instanceChangeEventTriggers)
				trigger.SuppressEventTrigger = suppress;
		}

		/// <summary>
		/// Trigger instance changed events
		/// </summary>
		/// <param name="changeClassification"></param>
		internal void TriggerInstanceChangedEvents(ChangeClassification changeClassification)
		{
            foreach (InstanceChangeEventTrigger trigger in m_instanceChangeEventTriggers)
				trigger.TriggerInstanceChangeEvent(changeClassification);
		}

		internal static IList<IECInstance> GetAllInstancesOnElement
		(
		DgnRepositoryConnection connection,
		IElementRef* elementRef,
		DgnModelRef* modelRef,
		LoadModifiers loadModifiersForInstances,
		LoadModifiers loadModifiersForRelatedInstances,
		int relationDepth,
		IExtendedParameters/*Nullable*/ extendedParameters
		)
		{
			IList<IECInstance> parentInstances = ECInstancePersistenceManager.LoadAllECInstances(connection, elementRef, modelRef, loadModifiersForInstances, extendedParameters);

			// Related instances are loaded only when relationDepth is positive.
			if (relationDepth > 0)
			{
				foreach (IECInstance hostInstance in parentInstances)
				{
					LoadAllRelatedInstancesRecursivellyForInstance(connection, hostInstance, elementRef, modelRef, loadModifiersForRelatedInstances, relationDepth, extendedParameters);
				}
			}
			return parentInstances;
		}

		internal static void LoadAllRelatedInstancesRecursivellyForInstance
		(
		DgnRepositoryConnection connection,
		IECInstance instance,
		IElementRef *elementRef,
		DgnModelRef *modelRef,
		LoadModifiers loadModifiersForRelatedInstances,
		int relationDepth,
		IExtendedParameters extendedParameters
		)
		{
			ElementKey tempElementKey = null;

			// Each level lowers relationDepth by one, so depth 2 loads the instance's related
			// instances and theirs. A call with depth 0 does nothing. Related instances whose id
			// does not resolve to an element key are not descended into.
			if (relationDepth > 0)
			{
				IECRelationshipInstanceCollection relationshipInstances = instance.GetRelationshipInstances();

				// Load all related instances for relationships pointing to or from elements.
				CallbackForSelectingRelatedInstancesForSelectAllFromDatabase callback
					= new CallbackForSelectingRelatedInstancesForSelectAllFromDatabase(new Dictionary<string, IECInstance>(), connection, loadModifiersForRelatedInstances);

				foreach (PersistenceStrategy strategy in connection.RegisteredStrategies)
				{
					// Skip strategies which already returned instances with relationships
					if (strategy.ReturnedInstancesWithRelationships)
						continue;

					if (!strategy.SupportsSchema(instance.ClassDefinition.Schema))
						continue;

                    ElementArgs args = new ElementArgs(connection, modelRef, elementRef, Utils.GetLocalKey(instance.InstanceId), extendedParameters);

					strategy.TraverseECRelationships
						(
						args,
						null,
						true,
						new TraverseRelatedInstancesDelegate(callback.Callback),
                        relationshipInstances
                   );
				}

				// traverse all the children of this element.
				foreach (IECInstance childInstance in relationshipInstances.GetRelatedInstances())
				{
                    if ( !Utils.TryGetElementKey(connection, childInstance.InstanceId, out tempElementKey) )
						continue;

					LoadAllRelatedInstancesRecursivellyForInstance(connection, childInstance, tempElementKey.ElementRef, tempElementKey.ElementModel, loadModifiersForRelatedInstances, relationDepth - 1, extendedParameters);
				}
			}
		}

		#region Changeset Operations

		/// <summary>
		/// Executes the operation at the given index of the operation sequence on the ECInstance.
		/// </summary>
		private ExecutionError ExecuteOperationOnInstance
		(
		DgnECOperationsContext operationsContext,
		IECInstance instance,
		int indexIntoSequence
		)
		{
			IList<ECOperation> operationSequence = operationsContext.Operations;
			ECOperation operation = operationSequence[indexIntoSequence];

			try
			{
				if ((operation as InsertOperation) != null)
				{
					InsertInstance(operationsContext, operation, instance);
				}
				else if ((operation as UpdateOperation) != null)
				{
					UpdateInstance(operationsContext, operation, instance);
				}
				else if ((operation as DeleteOperation) != null)
				{
					DeleteInstance(operationsContext, operation, instance);
				}
				else if ((operation as InsertOrUpdateOperation) != null)
				{
					InsertOrUpdateInstance(operationsContext, operation, instance);
				}
				else if ((operation as ReplaceOperation) != null)
				{
					// A ReplaceOperation is executed exactly like an UpdateOperation.
					UpdateInstance(operationsContext, operation, instance);
				}
				else
				{
					// Unknown operation types are silently skipped when IgnoreIfNotSupported is
					// set. Otherwise they produce a NotSupported error for this index. Batch
					// termination is rethrown untouched, and any other exception is passed to
					// HandlingPolicy and rethrown.
					if (operation.IgnoreIfNotSupported)
						return null;

					return ExecutionEnumsExtended.NotSupported(operationSequence, indexIntoSequence);
				}
			}
			catch (BatchExecutionTerminatedException)
			{
				throw;
			}
			catch (Exception e)
			{
				HandlingPolicy.Apply(e);
				throw;
			}

			return null;
		}


		/// <summary>
		/// An instance whose id is fully qualified is updated. Any other id, including one not yet
		/// persisted, leads to an insert.
		/// </summary>
		private void InsertOrUpdateInstance
		(
		DgnECOperationsContext operationsContext,
		ECOperation operation,
		IECInstance instance
		)
		{
			// check instance Id, if not already set we can assume we should do an insert.
			if (Utils.IsFullyQualifiedInstanceId(instance.InstanceId))
				UpdateInstance(operationsContext, operation, instance);
			else
				InsertInstance(operationsContext, operation, instance);
		}

		private void InsertOrUpdateRelationships
		(
		DgnECOperationsContext operationsContext,
		ECOperation operation,
		IECInstance instance,
        [MarshalAs(UnmanagedType.U1)]
        bool insert
		)
		{
			if (operationsContext.InRecursiveOperation)
				throw ThrowingPolicy.Apply(new ProgrammerException("Never call InsertOrUpdateRelationships recursively"));

			bool recursive = true;
			// Related instances are processed unless the insert, update or insert-or-update
			// operation explicitly turns off InsertOrUpdateRelatedInstances. Other operation types
			// keep recursive true.
			UpdateOperation updateOperation = operation as UpdateOperation;
			if (null != updateOperation)
				if (!updateOperation.InsertOrUpdateRelatedInstances)
					recursive = false;
			InsertOperation insertOperation = operation as InsertOperation;
			if (null != insertOperation)
				if (!insertOperation.InsertOrUpdateRelatedInstances)
					recursive = false;
			InsertOrUpdateOperation insertOrUpdateOperation = operation as InsertOrUpdateOperation;
			if (null != insertOrUpdateOperation)
				if (!insertOrUpdateOperation.InsertOrUpdateRelatedInstances)
					recursive = false;

			if (s_log.isSeverityEnabled(SEVERITY.LOG_TRACE))
				s_log.trace("InsertOrUpdateRelationships: " + instance + " (" + operation.GetType().Name + ")");
			// NOTE we need to process all relationships, down and up the tree, backwards or forwars.

			try
			{
				operationsContext.InRecursiveOperation = true;

				DgnRepositoryConnection connection = operationsContext.DgnConnection;
				foreach (IECRelationshipInstance relationShipInstance in instance.GetRelationshipInstances())
				{
					// need to find the other instance
					IECInstance relatedInstance = relationShipInstance.Target;
					// The related instance is whichever end is not this instance: the target by
					// default, or the source when the source id differs from this instance's id.
					if (relationShipInstance.Source.InstanceId != instance.InstanceId)
						relatedInstance = relationShipInstance.Source;

					// During an insert, a related instance that is already committed is not
					// inserted again. In every other case its own operations are run before the
					// relationship itself is written.
					if (recursive)
						if (IsECInstanceCommitted(connection, relatedInstance) && null != insertOperation)
						{
							if (Log.isSeverityEnabled(SEVERITY.LOG_TRACE))
								Log.trace("InsertOrUpdateRelationships: Skipping insert for related ECInstance " + relatedInstance + " because it was already inserted.");
						}
						else
						{
							if (Log.isSeverityEnabled(SEVERITY.LOG_TRACE))
								Log.trace("InsertOrUpdateRelationships: processing related ECInstance" + relatedInstance + ".");
							ExecuteOperationsOnInstance(operationsContext, relatedInstance);
						}
					// InRecursiveOperation must be false again before this call, because
					// InsertOrUpdateRelationshipInstance throws if it is still set. It stays true
					// only while ExecuteOperationsOnInstance processes the related instance. It is
					// set back to true at the start of the next iteration only via the try block's
					// initial assignment, so later related instances run with it cleared.
					operationsContext.InRecursiveOperation = false;
					InsertOrUpdateRelationshipInstance(operationsContext, operation, relationShipInstance);
				}
			}
			finally
			{
				operationsContext.InRecursiveOperation = false;
			}
		}

		// instance->LocalKey may turn to INVALID by the time we call this.
		// instance->LocalKey might be VALID if instance was inserted because it was a target or source of a relationship we started with.
		private static void AddECRelationshipInstance
		(
		DgnRepositoryConnection connection,
		ElementKey elKey,
		[MarshalAs(UnmanagedType.U1)] 
        bool isOrdered,
		object nextOrderId,
		object* orderId,
		IECRelationshipClass relation,
		ElementKey toElem,
		[MarshalAs(UnmanagedType.U1)] 
        bool toIsOrdered,
		object toNextOrderId,
		object *toOrderId,
		// [nullable]
		IExtendedParameters extendedParameters,
		IECRelationshipInstance relationship		
		)
		{
			// Only the relationship class matters here. The direction is always Forward, and the
			// inverse is built from it for the second write.
			DirectedRelationship relationshipToUse = new DirectedRelationship(relation, RelatedInstanceDirection.Forward/*NA*/);

            // Because we do not know what kinds of instances exist in the ElementKey (the moniker of an element or
            // and instance which are the endpoints of the relationship), we need to get the correct
            // strategy for the current endpoint's class.
			PersistenceStrategy strategy = StrategyManager.GetPersistenceStrategy(connection, relation.Schema);

			RelationArgs args;

			// We have to first find a DirectedRelationship pair for this relationship set.
			DgnModelRef* toModelRef = strategy.GetRelatedModelForRelation(connection, elKey.ElementRef, relationshipToUse, toElem.ElementModel, toElem.ElementRef, extendedParameters);

			args = new RelationArgs(connection, elKey.ElementModel, elKey.ElementRef, elKey.LocalKey, relationshipToUse, toModelRef, toElem.ElementRef, toElem.LocalKey, relationship, extendedParameters);
			// The relationship is written from both ends. The forward write from elKey uses the
			// target's ordering values, and the inverse write from toElem uses the source's. Each
			// side gets its related model from the strategy first.
			if (toIsOrdered)
				strategy.AddECRelation(args, toNextOrderId, toOrderId);
			else
				strategy.AddECRelation(args);

			DgnModelRef* modelRef = strategy.GetRelatedModelForRelation(connection, toElem.ElementRef, relationshipToUse.ConstructInverse(), elKey.ElementModel, elKey.ElementRef, extendedParameters);

			args = new RelationArgs(connection, toElem.ElementModel, toElem.ElementRef, toElem.LocalKey, relationshipToUse.ConstructInverse(), modelRef, elKey.ElementRef, elKey.LocalKey, relationship, extendedParameters);
			if (isOrdered)
				strategy.AddECRelation(args, nextOrderId, orderId);
			else
				strategy.AddECRelation(args);

		}


		/// <summary>
		/// Both directions are deleted only when both keys are non-null and neither element is
		/// deleted. Otherwise the call does nothing and raises no error.
		/// </summary>
		private static void RemoveRelationship
		(
		DgnRepositoryConnection connection,
		ElementKey elKey,
		IECRelationshipClass relation,
		ElementKey toElem,
		IExtendedParameters extendedParameters,
		IECRelationshipInstance relInstance
		)
		{
			// Because we do not know what kinds of instances exist in the ElementKey (the moniker of an element or
			// and instance which are the endpoints of the relationship), we need to get the correct
			// strategy for the current endpoint's class.

			if (null != elKey
				 && 0 == elementRef_isElementDeleted(elKey.ElementRef)
				 && null != toElem
				 && 0 == elementRef_isElementDeleted(toElem.ElementRef))
			{
				DirectedRelationship relationshipToUse = new DirectedRelationship(relation, RelatedInstanceDirection.Forward/*NA*/);

				PersistenceStrategy strategy = StrategyManager.GetPersistenceStrategy(connection, relation.Schema);

				RelationArgs args;

				DgnModelRef* modelRef = strategy.GetRelatedModelForRelation(connection, elKey.ElementRef, relationshipToUse, toElem.ElementModel, toElem.ElementRef, extendedParameters);
				args = new RelationArgs(connection, elKey.ElementModel, elKey.ElementRef, elKey.LocalKey, relationshipToUse, modelRef, toElem.ElementRef, toElem.LocalKey, relInstance, extendedParameters);
				strategy.DeleteECRelation(args);

				DgnModelRef* toModelRef = strategy.GetRelatedModelForRelation(connection, toElem.ElementRef, relationshipToUse.ConstructInverse(), elKey.ElementModel, elKey.ElementRef, extendedParameters);

				args = new RelationArgs(connection, toElem.ElementModel, toElem.ElementRef, toElem.LocalKey, relationshipToUse.ConstructInverse(), toModelRef, elKey.ElementRef, elKey.LocalKey, relInstance, extendedParameters);
				strategy.DeleteECRelation(args);
			}
		}

		private static DgnModelRef* GetRootModel(DgnRepositoryConnection connection)
		{
			return connection.RootModel;
		}

		private static void ReloadHandler()
		{
			// Throw event so that part of the code that depends on DGN environment will get notified.
			EventHookManager.TriggerEvent("Bentley.EC.Persistence", 4, null, false, EventHookManager.TriggerEventFlags.None);
		}

		/// <summary>
		/// Notify the strategies of the operation performed.
		/// </summary>
		private static void OnStartExecuteQuery(DgnRepositoryConnection dgnConnection, ECQuery query, int pageSize, LoadModifiers loadModifiers, IExtendedParameters extendedParameters)
		{
			foreach (PersistenceStrategy strategy in dgnConnection.RegisteredStrategies)
				strategy.OnStartExecuteQuery(dgnConnection, query, pageSize, loadModifiers, extendedParameters);
		}

		private static void PreProcessOperations(DgnECOperationsContext operationsContext, IList<IECInstance> instances)
		{
			if (0 == instances.Count)
				return;

			// if all instances are of the same schema (which they should be), pass along directly to the strategy, else cycle through each strategy...
			PersistenceStrategy strategy = GetSupportingPersistenceStrategy(operationsContext, instances, true);
			// A single strategy is notified when GetSupportingPersistenceStrategy finds one for
			// all instances. Otherwise every registered strategy receives the full list. An empty
			// list never reaches either branch.
			if (null != strategy)
			{
				// notify the configured strategy for the supplied schema id
				strategy.PreProcessOperations(operationsContext, instances);
			}
			else
			{
				// notify all strategies
				foreach (PersistenceStrategy supportingStrategy in operationsContext.DgnConnection.RegisteredStrategies)
				{
					supportingStrategy.PreProcessOperations(operationsContext, instances);
				}
			}
		}

		private static void PostProcessOperations(DgnECOperationsContext operationsContext, IList<IECInstance> instances)
		{
			if (0 == instances.Count)
				return;

			// if all instances are of the same schema (which they should be), pass along directly to the strategy, else cycle through each strategy...
			PersistenceStrategy strategy = GetSupportingPersistenceStrategy(operationsContext, instances, false);
			// This uses the same single-strategy-or-all rule as pre-processing, so each instance
			// list reaches the same strategies on both sides of the commit.
			if (null != strategy)
			{
				// notify the configured strategy for the supplied schema id
				strategy.PostProcessOperations(operationsContext, instances);
			}
			else
			{
				// notify all strategies
				foreach (PersistenceStrategy supportingStrategy in operationsContext.DgnConnection.RegisteredStrategies)
				{
					supportingStrategy.PostProcessOperations(operationsContext, instances);
				}
			}
		}

		private void OnStartCommitChangeSet(DgnECOperationsContext operationsContext, ChangeSet changeSet)
		{
			foreach (PersistenceStrategy strategy in operationsContext.DgnConnection.RegisteredStrategies)
			{
				strategy.OnStartCommitChangeSet(operationsContext, changeSet);
			}
			// Instance-changed events are suppressed only after every strategy has been told the
			// commit is starting.
			SuppressInstanceChangedEvents(true);
		}

		#endregion Changeset Operations

		#region IDisposable Members

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			if (disposing)
				ReleaseResources();
		}

		/// <summary>
		/// Detaches this repository from its cache and releases the event triggers.
		/// </summary>
		private void ReleaseResources()
		{
            // Clears this repository as the owner recorded on the non-model cache. After this,
            // m_instanceChangeEventTriggers is null.
            DgnCacheInfo.GetOrCreate(m_nonModelCache).OwningDgnECRepository = null;

            m_instanceChangeEventTriggers.Clear();
            m_instanceChangeEventTriggers = null;

            m_disposed = true;
		}

		/// <summary>
		/// Closes the open connections on model close
		/// </summary>
		public void InvalidateOnModelClose()
		{
            List<DgnRepositoryConnection> connectionList = new List<DgnRepositoryConnection>();
            // The keys are copied first so the loop does not enumerate m_connections while
            // connections are being closed. Work DGN connections are never closed here, and
            // neither are connections carrying the disable-automatic-close key.
            connectionList.AddRange(m_connections.Keys);

            foreach (DgnRepositoryConnection dgnConnection in connectionList)
            {
                if (!dgnConnection.IsWorkDGNConnection)
                {
                    // Close the connection only if DgnECPersistence.DgnRepositoryConnectionDisableAutomaticClose is not 
                    // set on it to disable automatic closure.
                    if (!dgnConnection.ECConnection.ExtendedData.ContainsKey(DgnECPersistence.DgnRepositoryConnectionDisableAutomaticClose))
                        RepositoryConnectionServiceFactory.GetService().Close(dgnConnection.ECConnection, null);
                }
            }
		}

		/// <summary>
		/// Closes the connections whose root model was deleted
		/// </summary>
        public void OnModelDeleted(DgnModelRef *modelRef)
        {
            List<DgnRepositoryConnection> connectionList = new List<DgnRepositoryConnection>();
            connectionList.AddRange(m_connections.Keys);
            foreach (DgnRepositoryConnection dgnConnection in connectionList)
            {
                // Only connections whose root model is the deleted model are closed. The native
                // comparison returns 1 for the same model.
                if (mdlModelRef_modelsAreSame(modelRef, dgnConnection.RootModel) == 1)
                {
                    // The model of this connection has been deleted.  Close the connection.
                    RepositoryConnectionServiceFactory.GetService().Close(dgnConnection.ECConnection, null);
                }
            }
        }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion IDisposable Members

		#endregion Non-Public Methods

		#region Private Classes

		private partial class RelationshipGrouper
		{
			public RelationshipGrouper()
			{
				// AddRelation() call can actually split to two calls later during AddECRelation() -- for source and target endpoints
				// so each AddRelationToDictionary() call can add more than one instance. 
				m_bulkRelationshipAddThreashold = 10;
			}

			private IDictionary<PersistenceStrategy, IDictionary<IECInstance, IDictionary<IECRelationshipClass, IList<IECRelationshipInstance>>>> m_forwardGroupedRelations;
			private IDictionary<PersistenceStrategy, IDictionary<IECInstance, IDictionary<IECRelationshipClass, IList<IECRelationshipInstance>>>> m_backwardGroupedRelations;
			private IList<IECRelationshipInstance> m_relationshipstoAdd;
			private UInt16 m_bulkRelationshipAddThreashold;
			private bool m_flushed = false;

			public void AddRelation(DgnRepositoryConnection connection, IECRelationshipInstance relationship, DgnECRepository ecRepository, IExtendedParameters extendedParameters)
			{
				IECRelationshipClass relationshipClass = relationship.ClassDefinition as IECRelationshipClass;
				if (null == relationshipClass)
				{
					throw ThrowingPolicy.Apply(new ArgumentException(Resources.GetLocalizedString(LocalizedStrings.InvalidRelation), "relationship"));
				}

				PersistenceStrategy strategy = StrategyManager.GetPersistenceStrategy(connection, relationshipClass.Schema);

				Utils.Assert(null != strategy);
				if (null == strategy)
				{
					throw ThrowingPolicy.Apply(new ProgrammerException(Resources.GetLocalizedString(LocalizedStrings.NoStrategyForSchema)));
				}

				// process ordered relationship first
				if (!HandleIfOrdered(connection, strategy, relationshipClass, relationship, ecRepository, extendedParameters))
				{
					if (null == m_relationshipstoAdd)
					{
						m_relationshipstoAdd = new List<IECRelationshipInstance>();
					}
					// The index is read before Add, so it equals the number of relationships
					// queued before this one.
					int indexForInsertion = m_relationshipstoAdd.Count;

					//Need to add this relationship to list of relationships to add in bulk
					m_relationshipstoAdd.Add(relationship);

					// Relationships are only queued until indexForInsertion reaches
					// m_bulkRelationshipAddThreashold. With the threshold of 10, the first ten are
					// just listed. On the eleventh (index 10) the whole list of eleven is flushed
					// into the grouped dictionaries, so the Count > threshold assertion in
					// FlushArrayIntoDictionaries holds. Once m_flushed is set, each later
					// relationship goes straight to bulk processing.
					if (indexForInsertion >= m_bulkRelationshipAddThreashold)
					{
						if (!m_flushed)
							FlushArrayIntoDictionaries(strategy);
						else
							AddRelationToBulkProcessing(strategy, relationshipClass, relationship);
					}
				}
			}

			private static void AddRelationToDictionary
			(
			IDictionary<PersistenceStrategy, IDictionary<IECInstance, IDictionary<IECRelationshipClass, IList<IECRelationshipInstance>>>> groupedRelations,
			PersistenceStrategy strategy,
			IECRelationshipClass relationshipClass,
			IECInstance sourceInstance,
			IECRelationshipInstance relationship
			)
			{
				Debug.Assert(null != groupedRelations, "Invalid parameter groupedRelations");

				IDictionary<IECInstance, IDictionary<IECRelationshipClass, IList<IECRelationshipInstance>>> valuesMapForZeroStrategy = null;
				// Relations are grouped as strategy, then endpoint instance, then relationship
				// class, then list. Missing levels are created, and so are levels stored as null.
				if (!groupedRelations.TryGetValue(strategy, out valuesMapForZeroStrategy) || null == valuesMapForZeroStrategy)
				{
					valuesMapForZeroStrategy = new Dictionary<IECInstance, IDictionary<IECRelationshipClass, IList<IECRelationshipInstance>>>();
					groupedRelations[strategy] = valuesMapForZeroStrategy;
				}

				IDictionary<IECRelationshipClass, IList<IECRelationshipInstance>> secondOrderDictionary = null;
				if (!valuesMapForZeroStrategy.TryGetValue(sourceInstance, out secondOrderDictionary) || null == secondOrderDictionary)
				{
					secondOrderDictionary = new Dictionary<IECRelationshipClass, IList<IECRelationshipInstance>>();
					valuesMapForZeroStrategy[sourceInstance] = secondOrderDictionary;
				}

				IList<IECRelationshipInstance> relationships = null;
				if (!secondOrderDictionary.TryGetValue(relationshipClass, out relationships) || relationships == null)
				{
					relationships = new List<IECRelationshipInstance>();
					secondOrderDictionary[relationshipClass] = relationships;
				}

				relationships.Add(relationship);
			}

			private void FlushArrayIntoDictionaries(PersistenceStrategy strategy)
			{
				Debug.Assert(m_relationshipstoAdd.Count > m_bulkRelationshipAddThreashold, "Relationship array should be flushed only if threashold was exceeded");

				foreach (var relationship in m_relationshipstoAdd)
				{
					IECRelationshipClass relClass = relationship.ClassDefinition as IECRelationshipClass;
					Debug.Assert((null != relClass), "Invalid relationship in m_relationshipstoAdd");

					AddRelationToBulkProcessing(strategy, relClass, relationship);
				}
				// After the flush, m_flushed stays set, so later relationships bypass the array
				// step.
				m_flushed = true;
			}

			private void AddRelationToBulkProcessing(PersistenceStrategy strategy, IECRelationshipClass relationshipClass, IECRelationshipInstance relationship)
			{
				Debug.Assert(null != relationshipClass);

				DirectedRelationship relationshipToUse = new DirectedRelationship(relationshipClass, RelatedInstanceDirection.Forward);

				IECInstance targetInstance = relationship.Source;
				IECInstance sourceInstance = relationship.Target;
				if (null != SrcAllRels_forward(relationshipToUse))
				{
					if (m_forwardGroupedRelations == null)
					{
						m_forwardGroupedRelations = new Dictionary<PersistenceStrategy, IDictionary<IECInstance, IDictionary<IECRelationshipClass, IList<IECRelationshipInstance>>>>();
					}
					AddRelationToDictionary(m_forwardGroupedRelations, strategy, relationshipClass, targetInstance, relationship);
				}

				relationshipToUse = relationshipToUse.ConstructInverse();
				if (null != SrcAllRels_forward(relationshipToUse))
				{
					if (m_backwardGroupedRelations == null)
					{
						m_backwardGroupedRelations = new Dictionary<PersistenceStrategy, IDictionary<IECInstance, IDictionary<IECRelationshipClass, IList<IECRelationshipInstance>>>>();
					}
					AddRelationToDictionary(m_backwardGroupedRelations, strategy, relationshipClass, sourceInstance, relationship);
				}
			}
		}

		#endregion Private Classes

		#endregion Methods
	}
}
