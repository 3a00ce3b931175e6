using static Module1;

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Bentley.Collections;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Operations;
using Bentley.EC.Persistence.Query;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;
using Bentley.ECSystem.Operations;
using Bentley.ECSystem.Repository;
using Bentley.Exceptions;
using Bentley.Logging;
using Bentley.DGNECPlugin.MdlHelpers;
using Bentley.Ustn;
using Bentley.Ustn.Element;

namespace Bentley.DGNECPlugin
{
	// The other half of DgnECRepository: element processing of queries, the instance operations of a
	// change set, relationship bookkeeping, and the change-track callbacks that EventManager hands on.
	internal unsafe partial class DgnECRepository
	{
		#region Query Execution

		/// <summary>
		/// Scans the models of the query (the model filter of the evaluator, else the connection's root model and, as the
		/// connection's scope says, its references) for the instances that meet the where criteria.
		/// </summary>
		private static void ScanForInstancesAndEvaluateWhereCriteria (DgnECQueryEvaluator evaluator, List<IECInstance> results)
		{
			DgnRepositoryConnection connection = evaluator.DgnConnection;
			IDictionary<IntPtr, IDictionary<IECClass, int>> instanceCountByCache = new Dictionary<IntPtr, IDictionary<IECClass, int>> ();
			// The counts exist only for special queries; when they are null, EvaluateAndAdd puts
			// matches into the results instead.
			IDictionary<IECClass, int> instanceCounts = evaluator.IsSpecialQuery ? new Dictionary<IECClass, int> () : null;

			bool defaultModelScanCriteria = null == evaluator.ModelScanCriteria;
			// Criteria created here are owned by this method and disposed of in the finally block;
			// criteria that come from the evaluator are never disposed of here.
			ModelScannerCriteria modelScanCriteria = defaultModelScanCriteria ? ModelScannerCriteria.CreateForDefaultCachingCriteria () : evaluator.ModelScanCriteria;
			try
			{
				List<IntPtr> models = new List<IntPtr> ();
				// A model filter replaces the connection's scope models entirely, so references
				// are not scanned.
				if (evaluator.IsModelFilterDefined)
					models.Add ((IntPtr)evaluator.QueryModelFilter);
				else
					foreach (IntPtr model in connection.GetScopeModels ())
						models.Add (model);

				foreach (IntPtr model in models)
					ScanForInstancesAndEvaluateWhereCriteria ((DgnModelRef*)model, evaluator, modelScanCriteria, defaultModelScanCriteria, results, instanceCountByCache, instanceCounts, null);
			}
			finally
			{
				if (defaultModelScanCriteria)
					modelScanCriteria.Dispose ();
			}

			// The counts are turned into results only after every model has been scanned, so each
			// class yields one instance carrying its total over all the models.
			if (null != instanceCounts)
				AddInstanceCountResults (evaluator, instanceCounts, results);
		}

		/// <summary>
		/// A special query (instance counts) answers with one instance per class: the class and its count.
		/// </summary>
		private static void AddInstanceCountResults (DgnECQueryEvaluator evaluator, IDictionary<IECClass, int> instanceCounts, List<IECInstance> results)
		{
			foreach (KeyValuePair<IECClass, int> classCount in instanceCounts)
			{
				IECInstance countInstance = classCount.Key.CreateInstance ();
				// The id is the schema's full name, a colon and the class name. Example: class
				// Pipe in a schema whose full name is F gives "F:Pipe".
				countInstance.InstanceId = classCount.Key.Schema.FullName + ":" + classCount.Key.Name;
				countInstance.ExtendedData[DgnECPersistence.InstanceCountKey] = classCount.Value;
				results.Add (countInstance);
			}
		}

		/// <summary>
		/// An element the scan may process: not deleted, and in the scanned model's cache.
		/// </summary>
		private static bool IsValidElementFound (DgnModelRef* modelRef, IElementRef* elementRef)
		{
			if (null == elementRef || 0 != elementRef_isElementDeleted (elementRef))
				return false;
			// An element whose cache differs from the cache of the scanned model is rejected.
			return elementRef_getCache (elementRef) == mdlModelRef_getCache (modelRef);
		}

		/// <summary>
		/// Loads the instances stored on the element; indexes them (when indexing), counts them (special queries) or
		/// adds those meeting the where criteria to the results.
		/// </summary>
		private static void ProcessElementRef (DgnECQueryEvaluator evaluator, IElementRef* elementRef, DgnModelRef* modelRef, List<IECInstance> results, IDictionary<IECClass, int> instanceCounts, DgnModelIndexer dgnModelIndexer)
		{
			IList<IECInstance> instances = ECInstancePersistenceManager.LoadAllECInstances (evaluator.DgnConnection, elementRef, modelRef, evaluator.InstanceLoadModifiers, evaluator.ExtendedParameters);
			foreach (IECInstance instance in instances)
			{
				if (null != dgnModelIndexer)
				{
					// When indexing, instances are only indexed; they are neither evaluated nor
					// added to the results or the counts.
					dgnModelIndexer.IndexItem (instance.ClassDefinition, elementRef, Utils.GetLocalKey (instance.InstanceId));
					continue;
				}
				EvaluateAndAdd (evaluator, instance, results, instanceCounts);
			}
		}

		/// <summary>
		/// The components of a complex element hold instances of their own: each is processed as an element.
		/// </summary>
		private static void ProcessMultiAspectElement (DgnECQueryEvaluator evaluator, IElementRef* elementRef, DgnModelRef* modelRef, List<IECInstance> results, IDictionary<IECClass, int> instanceCounts, DgnModelIndexer dgnModelIndexer)
		{
			int componentCount = elementRef_getComponentCount (elementRef);
			for (int index = 0; index < componentCount; ++index)
			{
				// Null and deleted components are skipped. Each component is processed in the
				// model of the complex element.
				IElementRef* component = elementRef_getComponent (elementRef, index);
				if (null != component && 0 == elementRef_isElementDeleted (component))
					ProcessElementRef (evaluator, component, modelRef, results, instanceCounts, dgnModelIndexer);
			}
		}

		/// <summary>
		/// Loads the instance an ElementKey names (all the element's instances when the key has no local key) and adds
		/// those meeting the where criteria (when asked to check them) to the results.
		/// </summary>
		private static void ProcessElementRefForECInstancesById (DgnECQueryEvaluator evaluator, ElementKey elemKey, [MarshalAs (UnmanagedType.U1)] bool ignoreWhereCriteria, List<IECInstance> results)
		{
			// A null key, an element that is missing, or a deleted element gives no results.
			if (null == elemKey || null == elemKey.ElementRef || 0 != elementRef_isElementDeleted (elemKey.ElementRef))
				return;

			IList<IECInstance> instances;
			// With a local key only that one instance is loaded, and an instance that fails to
			// load gives none.
			if (elemKey.LocalKeyDefined)
			{
				instances = new List<IECInstance> ();
				IECInstance instance = ECInstancePersistenceManager.LoadECInstance (evaluator.DgnConnection, elemKey, evaluator.InstanceLoadModifiers, null, evaluator.ExtendedParameters);
				if (null != instance)
					instances.Add (instance);
			}
			else
				instances = ECInstancePersistenceManager.LoadAllECInstances (evaluator.DgnConnection, elemKey.ElementRef, elemKey.ElementModel, evaluator.InstanceLoadModifiers, evaluator.ExtendedParameters);

			foreach (IECInstance instance in instances)
			{
				// Ignoring the where criteria also skips the search class check that
				// EvaluateAndAdd makes, so instances of every class are added.
				if (ignoreWhereCriteria)
					results.Add (instance);
				else
					EvaluateAndAdd (evaluator, instance, results, null);
			}
		}

		/// <summary>
		/// Adds the instance to the results (or its class's count) when its class is searched and it meets the where criteria.
		/// </summary>
		private static void EvaluateAndAdd (DgnECQueryEvaluator evaluator, IECInstance instance, List<IECInstance> results, IDictionary<IECClass, int> instanceCounts)
		{
			// The class is checked before the where criteria are evaluated.
			if (!IsSearchedClass (evaluator.Query, instance.ClassDefinition))
				return;
			if (!evaluator.EvaluateWhereCriteria (null, instance, evaluator.Query.WhereClause))
				return;

			if (null != instanceCounts)
			{
				int count;
				// TryGetValue leaves the count at 0 for a class that is not counted yet, so the
				// class's first instance stores 1.
				instanceCounts.TryGetValue (instance.ClassDefinition, out count);
				instanceCounts[instance.ClassDefinition] = count + 1;
			}
			else if (null != results)
				results.Add (instance);
		}

		/// <summary>
		/// Whether the query searches the class: it is a search class, or derives from a polymorphic one; a query with
		/// no search class searches every class.
		/// </summary>
		private static bool IsSearchedClass (ECQuery query, IECClass ecClass)
		{
			// A null or empty list of search classes searches every class.
			if (null == query.SearchClasses || 0 == query.SearchClasses.Length)
				return true;
			foreach (IECClass searchClass in query.SearchClasses)
			{
				// A class with the same name whose schema has the same full name counts as the
				// search class even when it is a different object.
				if (searchClass == ecClass || (searchClass.Name == ecClass.Name && searchClass.Schema.FullName == ecClass.Schema.FullName))
					return true;
				// A derived class matches only when the search class is listed as polymorphic.
				if (query.PolymorphicSearchClasses.Contains (searchClass) && ecClass.Is (searchClass))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Adds the instance under its id; a second instance with the same id is logged and dropped.
		/// </summary>
		internal static void AddInstanceToCollection (IECInstance instance, Dictionary<string, IECInstance> instanceCollection, ILogger log)
		{
			// The first instance with a given id is kept; the warning is written only when
			// warnings are enabled.
			if (instanceCollection.ContainsKey (instance.InstanceId))
			{
				if (log.isSeverityEnabled (SEVERITY.LOG_WARNING))
					log.warning ("Query returned the ECInstance " + instance.InstanceId + " more than once; it is kept once.");
				return;
			}
			instanceCollection.Add (instance.InstanceId, instance);
		}

		/// <summary>
		/// Queries a revision of the file: the query runs on a connection to the work file that holds the revision.
		/// </summary>
		private static Dictionary<string, IECInstance> SelectAgainstRevisionUsingWorkDgn (DgnRepositoryConnection connection, ECQuery query, string workDgnFile)
		{
			Dictionary<string, IECInstance> revisionInstances = new Dictionary<string, IECInstance> ();
			// The missing work file is reported before any connection is opened.
			if (string.IsNullOrEmpty (workDgnFile))
				throw ThrowingPolicy.Apply (new ArgumentException ("The revision query names no work file.", "workDgnFile"));

			ECQuery revisionQuery = new ECQuery (query.SearchClasses);
			revisionQuery.WhereClause.AddRange (query.WhereClause);
			// Every extended data entry but REVISIONQUERY is copied, so the query run on the work
			// file carries no REVISIONQUERY entry.
			foreach (KeyValuePair<string, object> data in query.ExtendedData)
				if ("REVISIONQUERY" != data.Key)
					revisionQuery.ExtendedData[data.Key] = data.Value;
			// The work file connection is opened without property enabler search and without
			// references, and the finally block closes it even when the query throws.
			RepositoryConnection revisionConnection = Utils.OpenConnection (connection.ECConnection.Session, workDgnFile, true, PropertyEnablerSearchSupportOptions.PESS_None, ReferenceModelScopeOptions.None, null);
			try
			{
				foreach (IECInstance instance in PersistenceServiceFactory.GetService ().ExecuteQuery (revisionConnection, revisionQuery, -1).ElementsInAllPages)
					AddInstanceToCollection (instance, revisionInstances, s_log);
			}
			finally
			{
				RepositoryConnectionServiceFactory.GetService ().Close (revisionConnection, null);
			}
			return revisionInstances;
		}

		/// <summary>
		/// Whether the related instance was met before on this path of the recursion (it is then skipped).
		/// </summary>
		private static bool CheckRecursion (IECInstance instance, IECInstance relatedInstance, Dictionary<string, bool> recursionChecker, int recursionDepth)
		{
			// At depth 0, or without a checker, nothing is treated as recursion and no id is
			// recorded.
			if (0 == recursionDepth || null == recursionChecker)
				return false;
			if (recursionChecker.ContainsKey (relatedInstance.InstanceId))
				return true;
			// The first meeting records the id, so a later check of the same related instance
			// returns true.
			recursionChecker.Add (relatedInstance.InstanceId, true);
			return false;
		}

		/// <summary>
		/// Joins the related instance to the instance with a relationship instance of the class, in the direction given (in
		/// place of a junction of the same id it holds from an earlier load).
		/// </summary>
		private static void CreateRelationJunction (IECInstance instance, IECRelationshipInstanceCollection relationshipInstances, IECInstance relatedInstance, RelatedElementKey relatedElementKey, IECRelationshipClass relationshipClass, RelatedInstanceDirection direction)
		{
			IECRelationshipInstance relationship = (IECRelationshipInstance)relationshipClass.CreateInstance ();
			if (RelatedInstanceDirection.Forward == direction)
			{
				relationship.Source = instance;
				relationship.Target = relatedInstance;
			}
			else
			{
				relationship.Source = relatedInstance;
				relationship.Target = instance;
			}
			// The id is always built in the forward direction from Source and Target, so one pair
			// and one class give the same id whichever direction was passed.
			relationship.InstanceId = Utils.GetInstanceIdForRelationshipInstance (relationship.Source.InstanceId, relationship.Target.InstanceId, (IECRelationshipClass)relationship.ClassDefinition, RelatedInstanceDirection.Forward);
			// A copy is enumerated because matching junctions are removed from the collection
			// during the loop.
			foreach (IECRelationshipInstance joined in new List<IECRelationshipInstance> (relationshipInstances))
				if (joined != relationship && joined.InstanceId == relationship.InstanceId)
					relationshipInstances.Remove (joined);   // the instance was joined so before (an earlier load)

			// The order id and the relationship name are copied only when the key carries them.
			if (null != relatedElementKey.OrderId)
				relationship.ExtendedData[DgnECPersistence.OrderIdKey] = relatedElementKey.OrderId;
			if (null != relatedElementKey.NamedRelation)
				relationship.ExtendedData[DgnECPersistence.NamedRelationshipKey] = relatedElementKey.NamedRelation;

			relationshipInstances.Add (relationship);
		}

		#endregion Query Execution

		#region Changeset Operations

		/// <summary>
		/// The strategy that handles all the instances (the schema of the first one decides); null when there are none.
		/// </summary>
		private static PersistenceStrategy GetSupportingPersistenceStrategy (DgnECOperationsContext operationsContext, IList<IECInstance> instances, [MarshalAs (UnmanagedType.U1)] bool forPreProcessing)
		{
			foreach (IECInstance instance in instances)
			{
				// Nulls and relationship instances are skipped, so a list that holds only these
				// gives null.
				if (null == instance || instance is IECRelationshipInstance)
					continue;
				return StrategyManager.GetPersistenceStrategy (operationsContext.DgnConnection, instance.ClassDefinition.Schema);
			}
			return null;
		}

		/// <summary>
		/// Writes a new instance onto its element (the one prepared for it, else the one of its id): the instance gets
		/// its ECInstanceId and ElementKey; its relationships are written after it.
		/// </summary>
		private void InsertInstance (DgnECOperationsContext operationsContext, ECOperation operation, IECInstance instance)
		{
			DgnRepositoryConnection connection = operationsContext.DgnConnection;
			PersistenceStrategy strategy = StrategyManager.GetPersistenceStrategy (connection, instance.ClassDefinition.Schema);

			DgnModelRef* modelRef;
			IElementRef* elementRef;
			if (!GetTargetElement (connection, instance, out modelRef, out elementRef))
				throw ThrowingPolicy.Apply (new DgnECPersistenceProviderException ("No element to store ECInstance " + instance + " on."));

			InstanceArgs instanceArgs = new InstanceArgs (connection, modelRef, elementRef, null, instance, operationsContext.ExtendedParameters);
			// The strategy hands back the local key, and the instance id is built from it. The id,
			// the ElementKey and the ElementRefInfo must be set before the relationships are
			// written, because their ends are found through the instance id.
			string localKey = strategy.AppendECInstance (instanceArgs);
			instance.InstanceId = Utils.CreateInstanceId (connection, modelRef, elementRef, localKey);
			ElementKey elementKey = new ElementKey (connection.RootDgnCache, elementRef, modelRef, localKey);
			NamedValueAccessor<ElementKeyAccessor, ElementKey>.SetIn (instance, elementKey);
			ElementRefInfoAccessor.SetIn (instance, new ElementRefInfo (modelRef, elementRef, ElementRefInfo.ElementState.Existing));

			AddInstanceChange (connection, elementKey, instance, ChangeSetElementState.New);

			// Relationships are skipped in recursive operations; true marks this as an insert.
			if (operationsContext.ProcessRelatedInstances && !operationsContext.InRecursiveOperation)
				InsertOrUpdateRelationships (operationsContext, operation, instance, true);
		}

		/// <summary>
		/// Writes the instance's values over the one stored on its element.
		/// </summary>
		private void UpdateInstance (DgnECOperationsContext operationsContext, ECOperation operation, IECInstance instance)
		{
			DgnRepositoryConnection connection = operationsContext.DgnConnection;
			ElementKey elementKey;
			// The id must resolve to an element key with a local key, or the instance counts as
			// missing.
			if (!Utils.TryGetElementKey (connection, instance.InstanceId, out elementKey) || !elementKey.LocalKeyDefined)
				throw ThrowingPolicy.Apply (new InstanceDoesNotExistException ("ECInstance " + instance + " cannot be updated: it does not exist."));

			PersistenceStrategy strategy = StrategyManager.GetPersistenceStrategy (connection, instance.ClassDefinition.Schema);
			InstanceArgs instanceArgs = new InstanceArgs (connection, elementKey.ElementModel, elementKey.ElementRef, elementKey.LocalKey, instance, operationsContext.ExtendedParameters);
			// A ReplaceOperation goes through ReplaceECInstance; every other operation goes
			// through UpdateECInstance.
			if (operation is ReplaceOperation)
				strategy.ReplaceECInstance (instanceArgs);
			else
				strategy.UpdateECInstance (instanceArgs);

			AddInstanceChange (connection, elementKey, instance, ChangeSetElementState.Modified);

			if (operationsContext.ProcessRelatedInstances && !operationsContext.InRecursiveOperation)
				InsertOrUpdateRelationships (operationsContext, operation, instance, false);
		}

		/// <summary>
		/// Removes the instance from its element.
		/// </summary>
		private void DeleteInstance (DgnECOperationsContext operationsContext, ECOperation operation, IECInstance instance)
		{
			DgnRepositoryConnection connection = operationsContext.DgnConnection;
			ElementKey elementKey;
			if (!Utils.TryGetElementKey (connection, instance.InstanceId, out elementKey) || !elementKey.LocalKeyDefined)
				throw ThrowingPolicy.Apply (new InstanceDoesNotExistException ("ECInstance " + instance + " cannot be deleted: it does not exist."));

			PersistenceStrategy strategy = StrategyManager.GetPersistenceStrategy (connection, instance.ClassDefinition.Schema);
			// A delete writes no relationships, unlike an insert or an update.
			strategy.RemoveECInstance (new InstanceArgs (connection, elementKey.ElementModel, elementKey.ElementRef, elementKey.LocalKey, instance, operationsContext.ExtendedParameters));

			AddInstanceChange (connection, elementKey, instance, ChangeSetElementState.Deleted);
		}

		/// <summary>
		/// The element a new instance goes on: the one its ElementRefInfo names, else the element of its id.
		/// </summary>
		private static bool GetTargetElement (DgnRepositoryConnection connection, IECInstance instance, out DgnModelRef* modelRef, out IElementRef* elementRef)
		{
			ElementRefInfo info;
			// An ElementRefInfo with a non-null element wins over the id; when its model is null,
			// the root model is used.
			if (ElementRefInfoAccessor.TryGetFrom (instance, out info) && null != info.ElementRef)
			{
				modelRef = (null != info.ElementModel) ? info.ElementModel : connection.RootModel;
				elementRef = info.ElementRef;
				return true;
			}

			string localKey;
			if (Utils.TryGetElementInfo (connection, instance.InstanceId, out modelRef, out elementRef, out localKey))
				return null != elementRef;

			modelRef = null;
			elementRef = null;
			return false;
		}

		/// <summary>
		/// Records the change of an instance for the change events of the connections on this repository.
		/// </summary>
		private void AddInstanceChange (DgnRepositoryConnection connection, ElementKey elementKey, IECInstance instance, ChangeSetElementState changeAction)
		{
			// Ignoring changes silences both the connections' events and the triggers.
			if (m_ignoreChanges || null == m_connections)
				return;

			foreach (KeyValuePair<DgnRepositoryConnection, ChangeEventsSet> entry in m_connections)
			{
				// Any state other than New or Deleted is reported as a modification.
				if (ChangeSetElementState.New == changeAction)
					entry.Value.OnInstanceAdded (elementKey, instance);
				else if (ChangeSetElementState.Deleted == changeAction)
					entry.Value.OnInstanceDeleted (elementKey, instance);
				else
					entry.Value.OnInstanceModified (elementKey, instance);
			}

			if (null != m_instanceChangeEventTriggers)
				foreach (InstanceChangeEventTrigger trigger in m_instanceChangeEventTriggers)
					trigger.OnInstanceChange (instance, changeAction);
		}

		/// <summary>
		/// Records the change of a relationship between two elements for the change events.
		/// </summary>
		private void AddRelationshipChange (IECRelationshipClass relationshipClass, ElementKey sourceElementKey, ElementKey targetElementKey, ChangeSetElementState changeAction)
		{
			if (m_ignoreRelChanges || null == m_connections)
				return;

			foreach (ChangeEventsSet changeEvents in m_connections.Values)
				changeEvents.OnRelationshipChange (relationshipClass, sourceElementKey, targetElementKey, changeAction);
		}

		/// <summary>
		/// Writes a relationship instance (between two persisted instances) onto the elements of its ends.
		/// </summary>
		private void AddECRelationshipInstance (DgnECOperationsContext operationsContext, IECRelationshipInstance relationship)
		{
			DgnRepositoryConnection connection = operationsContext.DgnConnection;
			IECRelationshipClass relationshipClass = relationship.ClassDefinition as IECRelationshipClass;
			if (null == relationshipClass)
				throw ThrowingPolicy.Apply (new DgnECPersistenceProviderException ("Not an IECRelationshipClass"));

			ElementKey sourceKey = Utils.GetElementKey (connection, relationship.Source.InstanceId);
			ElementKey targetKey = Utils.GetElementKey (connection, relationship.Target.InstanceId);
			if (null == sourceKey || null == targetKey)
				throw ThrowingPolicy.Apply (new RelationshipEndpointNotExistException ("The ends of ECRelationship " + relationship + " are not persisted."));

			PersistenceStrategy strategy = StrategyManager.GetPersistenceStrategy (connection, relationshipClass.Schema);
			bool sourceIsOrdered = strategy.IsECRelationshipSourceOrdered (relationshipClass);
			bool targetIsOrdered = strategy.IsECRelationshipTargetOrdered (relationshipClass);

			// the order ids the strategy hands back are written into these (ECXRelationshipOrderId values, not object references)
			ECXRelationshipOrderId sourceOrderId = default (ECXRelationshipOrderId);
			ECXRelationshipOrderId targetOrderId = default (ECXRelationshipOrderId);
			object sourceNextOrderId = default (ECXRelationshipOrderId);
			object targetNextOrderId;
			if (!relationship.ExtendedData.TryGetValue (DgnECPersistence.OrderIdKey, out targetNextOrderId) || !(targetNextOrderId is ECXRelationshipOrderId))
				targetNextOrderId = default (ECXRelationshipOrderId);

			AddECRelationshipInstance (connection, sourceKey, sourceIsOrdered, sourceNextOrderId, (object*)&sourceOrderId, relationshipClass, targetKey, targetIsOrdered, targetNextOrderId, (object*)&targetOrderId, operationsContext.ExtendedParameters, relationship);
			// Only the target's order id is written back, and only when the target end is ordered.
			if (targetIsOrdered)
				relationship.ExtendedData[DgnECPersistence.OrderIdKey] = targetOrderId;

			// The id is set after the write, from the ends in the forward direction.
			relationship.InstanceId = Utils.GetInstanceIdForRelationshipInstance (relationship.Source.InstanceId, relationship.Target.InstanceId, (IECRelationshipClass)relationship.ClassDefinition, RelatedInstanceDirection.Forward);
			AddRelationshipChange (relationshipClass, sourceKey, targetKey, ChangeSetElementState.New);
		}

		/// <summary>
		/// Removes a relationship instance from the elements of its ends.
		/// </summary>
		private void RemoveRelationship (DgnECOperationsContext operationsContext, IECRelationshipInstance relationship)
		{
			if (null == relationship)
				return;
			DgnRepositoryConnection connection = operationsContext.DgnConnection;
			IECRelationshipClass relationshipClass = relationship.ClassDefinition as IECRelationshipClass;

			// The ends come from Source and Target; when either one is missing, both are parsed
			// from the relationship id, and a parse that fails throws.
			string sourceId = relationship.Source == null ? null : relationship.Source.InstanceId;
			string targetId = relationship.Target == null ? null : relationship.Target.InstanceId;
			if ((null == sourceId || null == targetId) && !Utils.TryParseRelationshipInstanceId (relationship.InstanceId, out sourceId, out targetId))
				throw ThrowingPolicy.Apply (new InstanceDoesNotExistException ("ECRelationship " + relationship + " has no ends to remove it from."));

			ElementKey sourceKey = Utils.GetElementKey (connection, sourceId);
			ElementKey targetKey = Utils.GetElementKey (connection, targetId);
			RemoveRelationship (connection, sourceKey, relationshipClass, targetKey, operationsContext.ExtendedParameters, relationship);
			AddRelationshipChange (relationshipClass, sourceKey, targetKey, ChangeSetElementState.Deleted);
		}

		/// <summary>
		/// Ends a commit: the strategies are told, the instance changed events are resumed and triggered.
		/// </summary>
		private void OnEndCommitChangeSet (DgnECOperationsContext operationsContext, ChangeSet changeSet)
		{
			// The strategies are told first. Events are then resumed before they are triggered, so
			// the triggered events are not held back by the suppression.
			foreach (PersistenceStrategy strategy in operationsContext.DgnConnection.RegisteredStrategies)
				strategy.OnEndCommitChangeSet (operationsContext, changeSet);
			SuppressInstanceChangedEvents (false);
			TriggerInstanceChangedEvents (ChangeClassification.NORMAL);
		}

		#endregion Changeset Operations

		#region Change tracking

		/// <summary>
		/// An element was added, changed or deleted: the connections record the change of its instances.
		/// </summary>
		internal void ChangeTrackChanged (msElementDescr* newDescr, msElementDescr* oldDescr, changeTrackInfo* undoInfoP, int* cantBeUndoneFlag)
		{
			// The undo and redo handlers below do not check m_ignoreChanges, so they still report
			// while changes are being ignored.
			if (m_ignoreChanges || m_disposed || m_noConnectionInterestedByChangesEvents)
				return;

			// The new descriptor is preferred; when only the old one is given, the old one is
			// used.
			msElementDescr* descr = (null != newDescr) ? newDescr : oldDescr;
			IElementRef* elementRef = descr->h.elementRef;
			DgnModelRef* modelRef = descr->h.redlineModelRefP;
			if (null == elementRef)
				return;

			foreach (ChangeEventsSet changeEvents in m_connections.Values)
				changeEvents.OnMSElementChange (elementRef, modelRef, undoInfoP);
			foreach (InstanceChangeEventTrigger trigger in m_instanceChangeEventTriggers)
				trigger.OnMSElementChange (elementRef, modelRef, undoInfoP);
		}

		/// <summary>
		/// An XAttribute (an instance stored on an element) was added, changed or deleted.
		/// </summary>
		internal void ChangeTrackXAttributeChanged (XAttributeHandle* xAttr, changeTrackInfo* infoP, int* cantBeUndoneFlag)
		{
			if (m_ignoreChanges || m_disposed || m_noConnectionInterestedByChangesEvents)
				return;

			foreach (ChangeEventsSet changeEvents in m_connections.Values)
				changeEvents.OnXAttributeChange (xAttr, infoP);
			foreach (InstanceChangeEventTrigger trigger in m_instanceChangeEventTriggers)
				trigger.OnXAttributeChange (xAttr, infoP);
		}

		/// <summary>
		/// A change to an element was undone or redone.
		/// </summary>
		internal void ChangeTrackUndoRedo (msElementDescr* afterUndoRedo, msElementDescr* beforeUndoRedo, CHANGE_TRACK_Action action, int isUndo, changeTrackInfo* info, CHANGE_TRACK_Source source)
		{
			if (m_disposed || m_noConnectionInterestedByChangesEvents)
				return;

			msElementDescr* descr = (null != afterUndoRedo) ? afterUndoRedo : beforeUndoRedo;
			IElementRef* elementRef = descr->h.elementRef;
			DgnModelRef* modelRef = descr->h.redlineModelRefP;
			if (null == elementRef)
				return;

			// Element undo and redo are reported only to the triggers, never to the connections.
			ChangeSetElementState changeAction = ToChangeAction (action);
			foreach (InstanceChangeEventTrigger trigger in m_instanceChangeEventTriggers)
				trigger.OnMSElementUndoRedo (elementRef, modelRef, changeAction, 0 != isUndo);
		}

		/// <summary>
		/// A change to an XAttribute was undone or redone.
		/// </summary>
		internal void ChangeTrackXAttributeUndoRedo (XAttributeHandle* xAttr, CHANGE_TRACK_Action action, int isUndo, changeTrackInfo* info, CHANGE_TRACK_Source source)
		{
			if (m_disposed || m_noConnectionInterestedByChangesEvents)
				return;

			ChangeSetElementState changeAction = ToChangeAction (action);
			foreach (InstanceChangeEventTrigger trigger in m_instanceChangeEventTriggers)
				trigger.OnXAttributeUndoRedo (xAttr, changeAction, 0 != isUndo);
		}

		/// <summary>
		/// A stored relationship was added or removed.
		/// </summary>
		internal void HandleRelationshipChange (ChangeSetElementState changeAction, IElementRef* sourceElement, string sourceLocalKey, int relationHomeModelID, PersistentElementPath* path, IElementRef* targetElement, string targetLocalKey, DirectedRelationship relation)
		{
			if (m_ignoreRelChanges || m_disposed || m_noConnectionInterestedByChangesEvents)
				return;

			foreach (ChangeEventsSet changeEvents in m_connections.Values)
				changeEvents.OnRelationshipChange (changeAction, sourceElement, sourceLocalKey, relationHomeModelID, path, targetLocalKey, relation);
		}

		/// <summary>
		/// A change to a stored relationship was undone or redone: it is reported as its (reversed) change.
		/// </summary>
		internal void HandleRelationshipUndoRedo (ChangeSetElementState changeAction, [MarshalAs (UnmanagedType.U1)] bool isUndo, IElementRef* sourceElement, string sourceLocalKey, PersistentElementPath* targetElement, int homeModelID, string targetLocalKey, DirectedRelationship relation, ECXRelationshipExtendedDataUndoRedo relationshipExtendedDataUndoRedo)
		{
			if (m_disposed || m_noConnectionInterestedByChangesEvents)
				return;

			// An undone add is reported as a delete and an undone delete as an add; modifications,
			// and every redo, keep their action.
			ChangeSetElementState reported = changeAction;
			if (isUndo && ChangeSetElementState.New == changeAction)
				reported = ChangeSetElementState.Deleted;
			else if (isUndo && ChangeSetElementState.Deleted == changeAction)
				reported = ChangeSetElementState.New;

			foreach (ChangeEventsSet changeEvents in m_connections.Values)
				changeEvents.OnRelationshipChange (reported, sourceElement, sourceLocalKey, homeModelID, targetElement, targetLocalKey, relation);
		}

		/// <summary>
		/// A transaction ended: the changes recorded so far are reported.
		/// </summary>
		internal void ChangeTrackMark ()
		{
			if (m_disposed)
				return;
			TriggerInstanceChangedEvents (ChangeClassification.NORMAL);
		}

		/// <summary>
		/// An undo or redo ended: the changes it made are reported.
		/// </summary>
		internal void ChangeTrackUndoRedoFinished ([MarshalAs (UnmanagedType.U1)] bool isUndo)
		{
			if (m_disposed)
				return;
			// The classification tells listeners whether the changes came from an undo or a redo.
			TriggerInstanceChangedEvents (isUndo ? ChangeClassification.UNDO_CHANGE : ChangeClassification.REDO_CHANGE);
		}

		/// <summary>
		/// The file was compressed: element refs changed, so the indexes of the cache and the recorded changes are dropped.
		/// </summary>
		internal void ResetAfterCompress (Bentley.DgnCache* cache)
		{
			// The cache's index is reset before the recorded changes are cleared.
			DgnECRepositoryIndexer.ResetIndexForDgnCache (cache);
			foreach (ChangeEventsSet changeEvents in m_connections.Values)
				changeEvents.Clear ();
			foreach (InstanceChangeEventTrigger trigger in m_instanceChangeEventTriggers)
				trigger.Clear ();
		}

		static ChangeSetElementState ToChangeAction (CHANGE_TRACK_Action action)
		{
			switch (action)
			{
				case CHANGE_TRACK_Action.Add:
					return ChangeSetElementState.New;
				case CHANGE_TRACK_Action.Delete:
					return ChangeSetElementState.Deleted;
				default:
					// Every action other than Add and Delete counts as a modification.
					return ChangeSetElementState.Modified;
			}
		}

		#endregion Change tracking

		private partial class RelationshipGrouper
		{
			/// <summary>
			/// An ordered relationship is written at once (its order ids depend on the ones written before it).
			/// </summary>
			private static bool HandleIfOrdered (DgnRepositoryConnection connection, PersistenceStrategy strategy, IECRelationshipClass relationshipClass, IECRelationshipInstance relationship, DgnECRepository ecRepository, IExtendedParameters extendedParameters)
			{
				// A relationship with neither end ordered returns false and is left to be grouped.
				if (!strategy.IsECRelationshipSourceOrdered (relationshipClass) && !strategy.IsECRelationshipTargetOrdered (relationshipClass))
					return false;
				// The context built here keeps only the connection and the extended parameters;
				// its modifiers are defaults.
				ecRepository.AddECRelationshipInstance (new DgnECOperationsContext (connection, default (LoadModifiers), default (WriteModifiers), null, null, null, extendedParameters), relationship);
				return true;
			}

			/// <summary>
			/// The relationship when it may be stored in that direction (on its source), else null.
			/// </summary>
			private static DirectedRelationship SrcAllRels_forward (DirectedRelationship relationship)
			{
				// Only ECX relationships are kept; any other gives null.
				return DgnECPersistence.IsECXRelationship (relationship) ? relationship : null;
			}

			/// <summary>
			/// Writes the relationships gathered: those below the bulk threshold one by one, the grouped ones per source
			/// and class in one call of their strategy.
			/// </summary>
			public void WriteRelationshipInstances (DgnECOperationsContext operationsContext, DgnECRepository ecRepository)
			{
				if (null == m_relationshipstoAdd)
					return;

				// Until the groups are flushed, every gathered relationship is written one by one
				// and the groups are not used.
				if (!m_flushed)
				{
					foreach (IECRelationshipInstance relationship in m_relationshipstoAdd)
						ecRepository.AddECRelationshipInstance (operationsContext, relationship);
					return;
				}

				// Forward groups are written before backward ones.
				WriteGrouped (operationsContext, ecRepository, m_forwardGroupedRelations, RelatedInstanceDirection.Forward);
				WriteGrouped (operationsContext, ecRepository, m_backwardGroupedRelations, RelatedInstanceDirection.Backward);
			}

			static void WriteGrouped (DgnECOperationsContext operationsContext, DgnECRepository ecRepository,
				IDictionary<PersistenceStrategy, IDictionary<IECInstance, IDictionary<IECRelationshipClass, IList<IECRelationshipInstance>>>> groupedRelations, RelatedInstanceDirection direction)
			{
				if (null == groupedRelations)
					return;

				DgnRepositoryConnection connection = operationsContext.DgnConnection;
				foreach (KeyValuePair<PersistenceStrategy, IDictionary<IECInstance, IDictionary<IECRelationshipClass, IList<IECRelationshipInstance>>>> byStrategy in groupedRelations)
				{
					foreach (KeyValuePair<IECInstance, IDictionary<IECRelationshipClass, IList<IECRelationshipInstance>>> bySource in byStrategy.Value)
					{
						// One ElementArgs is built per source and reused for all of that source's
						// classes.
						ElementKey sourceKey = Utils.GetElementKey (connection, bySource.Key.InstanceId);
						ElementArgs source = new ElementArgs (connection, sourceKey.ElementModel, sourceKey.ElementRef, sourceKey.LocalKey, operationsContext.ExtendedParameters);
						foreach (KeyValuePair<IECRelationshipClass, IList<IECRelationshipInstance>> byClass in bySource.Value)
						{
							List<ElementArgs> targets = new List<ElementArgs> ();
							List<string> names = new List<string> ();
							bool isNamed = false;
							foreach (IECRelationshipInstance relationship in byClass.Value)
							{
								// In the forward direction the other end is the target, unless the
								// grouped instance is itself the target; then the source is taken.
								IECInstance related = (RelatedInstanceDirection.Forward == direction) ? relationship.Target : relationship.Source;
								if (RelatedInstanceDirection.Forward == direction && related == bySource.Key)
									related = relationship.Source;
								ElementKey relatedKey = Utils.GetElementKey (connection, related.InstanceId);
								targets.Add (new ElementArgs (connection, relatedKey.ElementModel, relatedKey.ElementRef, relatedKey.LocalKey, operationsContext.ExtendedParameters));
								string name;
								// One name is added per target, null when none is set, so names
								// lines up with targets by index; isNamed is true when any
								// relationship has a name.
								if (relationship.ExtendedData.TryGetValueAs<string> (DgnECPersistence.NamedRelationshipKey, out name))
									isNamed = true;
								names.Add (name);
								// Ids are set before the strategy call, from the ends in the
								// forward direction.
								relationship.InstanceId = Utils.GetInstanceIdForRelationshipInstance (relationship.Source.InstanceId, relationship.Target.InstanceId, (IECRelationshipClass)relationship.ClassDefinition, RelatedInstanceDirection.Forward);
							}
							// The strategy is called once per source and relationship class.
							byStrategy.Key.AddECRelations (source, new DirectedRelationship (byClass.Key, direction), targets, names, isNamed);
						}
					}
				}
			}
		}
	}
}
