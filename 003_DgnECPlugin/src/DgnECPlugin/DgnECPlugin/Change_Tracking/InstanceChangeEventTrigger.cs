/*
 * Collects change records for EC instances and relationships on one DgnRepositoryConnection and
 * raises InstanceChangedEvent notifications built from them. Native callbacks for element,
 * XAttribute and dependency changes, and EC-level callbacks for instances and relationships, each
 * turn their input into an InstanceChangeRecord or RelationshipChangeRecord after checking the
 * InstanceChangeEventOptions read in the constructor. Normal changes go into m_instanceChanges or
 * m_relationshipChanges, undo/redo changes into two id-keyed caches, and dependency changes into
 * two lists, so one class keeps all of these between calls until Clear empties them. Some
 * callbacks only cache their record, while OnMSElementChange, OnXAttributeChange and
 * OnDependencyChange also call TriggerInstanceChangeEvent. TriggerEvent hands copies of a record
 * set to a new InstanceChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Bentley.Collections;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECPlugin.Common;
using Bentley.ECSystem.Extensibility;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.Exceptions;

namespace Bentley.DGNECPlugin
    {
    //---------------------------------------------------------------------------------------
    //! This class has responsibility to trigger instance change events. This class caches 
    //! instance and relationship changes; then groups related instance and relationship 
    //! changes; then triggers instance change events. It reduces the number of 
    //! InstanceChanged events that are raised for the instance state transitions in a 
    //! transaction.
    //---------------------------------------------------------------------------------------
    internal partial class InstanceChangeEventTrigger
        {
        #region Private members

        // to hold the connection for this trigger.
        private DgnRepositoryConnection m_dgnConnection;

        // to hold the proper options for sending instance changed events.
        private InstanceChangeEventOptions m_instanceChangeEventOptions;

        // to decide whether to suppress event triggering.
        private Boolean m_suppressEventTrigger;

        // to hold the all instance changes.
        private IDictionary<string, InstanceChangeRecord> m_instanceChanges;

        // to hold the all relationship changes.
        private IList<RelationshipChangeRecord> m_relationshipChanges;

        // to hold the last relationship change.
        private String m_lastRelationshipChange;

        // to hold the all instance dependency changes.
        private IList<InstanceChangeRecord> m_instanceDependencyChanges;

        // to hold the all relationship dependency changes.
        private IList<RelationshipChangeRecord> m_relationshipDependencyChanges;

        // to hold the all instance changes of undo/redo cases.
        private IDictionary<string, InstanceChangeRecord> m_instanceUndoRedoChanges;

        // to hold the all relationship changes of undo/redo cases.
        private IDictionary<string, RelationshipChangeRecord> m_relationshipUndoRedoChanges;

        /// <summary>
        /// Emptied along with the other caches in Clear; the shown methods add nothing to it.
        /// </summary>
        private IList<UnresolvedRelationshipRecord> m_unresolvedRelationshipRecords;

        /// <summary>
        /// Key under which OnMSElementUndoRedo stores the native element ref, cast to IntPtr, in
        /// each record's extended data. This lets later readers of the record find the element.
        /// </summary>
        private const string ElementReferenceAsIntPtrKey = "ElementRefAsIntPtr";

        // change track actions reported for elements.
        private const int ElementDeletedAction = 1;
        /// <summary>
        /// OnMSElementChange compares these codes with the first int read from the change track
        /// info. Added and deleted keep their meaning, and removed is also treated as deleted.
        /// Modified and modified-in-fence give no instance change, only a MODIFIED resource change.
        /// </summary>
        private const int ElementAddedAction = 2;
        private const int ElementModifiedAction = 3;
        private const int ElementModifiedInFenceAction = 4;
        private const int ElementRemovedAction = 6;

        // change track actions reported for XAttributes.
        private const int XAttributeAddedAction = 11;
        /// <summary>
        /// OnXAttributeChange compares these codes with the first int of the change track info.
        /// Added and deleted map directly, while modified and replaced both become MODIFIED.
        /// </summary>
        private const int XAttributeDeletedAction = 12;
        private const int XAttributeModifiedAction = 13;
        private const int XAttributeReplacedAction = 14;

        #endregion // Private members

        #region Methods

        #region Private methods

        /// <summary>
        /// Builds a relationship record from the instance ids of its two ends, first resolving each
        /// id to an ElementKey. Returns null, and records nothing, when either end cannot be
        /// resolved. The onUndoRedo flag is only passed on to the lookup. U1 marshalling makes the
        /// bool travel as one byte for native callers.
        /// </summary>
        private RelationshipChangeRecord CreateRelationshipRecord
            (
            ChangeSetElementState changeAction,
            IECRelationshipClass relationshipClass,
            string sourceInstanceId,
            string targetInstanceId,
            [MarshalAs(UnmanagedType.U1)] bool onUndoRedo
            )
            {
            // Each argument is checked before any lookup, so a null class or an empty id fails at
            // once with the argument's name rather than deeper inside.
            if (null == relationshipClass)
                throw ThrowingPolicy.Apply(new ArgumentNullException("relationshipClass"));

            if (String.IsNullOrEmpty(sourceInstanceId))
                throw ThrowingPolicy.Apply(new ArgumentNullException("sourceInstanceId"));

            if (String.IsNullOrEmpty(targetInstanceId))
                throw ThrowingPolicy.Apply(new ArgumentNullException("targetInstanceId"));

            //Note: the given end instance ids must already be valid here. The calling code must have checked that.
            ElementKey sourceElKey = null, targetElKey = null;

            //Get the source element
            Utils.TryGetElementKey(m_dgnConnection, sourceInstanceId, out sourceElKey, onUndoRedo);
            // Both lookups always run, and their results are judged only by whether the out keys
            // were set.
            Utils.TryGetElementKey(m_dgnConnection, targetInstanceId, out targetElKey, onUndoRedo);

            // A missing end makes a relationship record meaningless, so the caller gets null and
            // must check for it.
            if (null == sourceElKey || null == targetElKey)
                return null;

            // The element-key overload does the rest of the work, so both entry points build the
            // same record.
            return CreateRelationshipRecord(changeAction,
                                            relationshipClass,
                                            sourceElKey,
                                            targetElKey);
            }

        /// <summary>
        /// Loads the EC instance on each end element and derives the relationship instance id from
        /// the two end ids. REGISTER_EC_GUIDS is passed on both loads. The id is always built in
        /// the Forward direction, so sourceElKey must be the relationship's source end.
        /// </summary>
        private RelationshipChangeRecord CreateRelationshipRecord
            (
            ChangeSetElementState changeAction,
            IECRelationshipClass relationshipClass,
            ElementKey sourceElKey,
            ElementKey targetElKey
            )
            {
            IECInstance sourceInstance = DgnECPersistence.GetInstanceFromElement
                (
                m_dgnConnection,
                sourceElKey,
                LoadModifiers.REGISTER_EC_GUIDS
                );
            IECInstance targetInstance = DgnECPersistence.GetInstanceFromElement
                (
                m_dgnConnection,
                targetElKey,
                LoadModifiers.REGISTER_EC_GUIDS
                );

            // The relationship id depends only on the two end ids, the class and the direction.
            // The same pair and class therefore always give the same id, whichever path created
            // the record.
            string relationshipInstanceId = Utils.GetInstanceIdForRelationshipInstance
                                            (
                                            sourceInstance.InstanceId,
                                            targetInstance.InstanceId,
                                            relationshipClass,
                                            RelatedInstanceDirection.Forward
                                            );

            // A full relationship instance is attached only when the options ask for instances and
            // the change is not a delete. Deleted records carry ids and classes only, the same
            // rule the instance records follow.
            if (m_instanceChangeEventOptions.IncludeInstanceInEvents && ChangeSetElementState.DELETED != changeAction)
                {
                // The created instance gets the derived id and both loaded ends. No properties of
                // an existing relationship are read here.
                IECRelationshipInstance relationshipInstance = relationshipClass.CreateInstance() as IECRelationshipInstance;
                relationshipInstance.InstanceId = relationshipInstanceId;
                relationshipInstance.Source = sourceInstance;
                relationshipInstance.Target = targetInstance;
                return new RelationshipChangeRecord(changeAction, relationshipInstance);
                }

            // Light record: the relationship class and id plus each end's id and class, taken from
            // the loaded instances.
            return new RelationshipChangeRecord(changeAction,
                                                relationshipClass,
                                                relationshipInstanceId,
                                                sourceInstance.InstanceId,
                                                sourceInstance.ClassDefinition,
                                                targetInstance.InstanceId,
                                                targetInstance.ClassDefinition);
            }

        /// <summary>
        /// Builds a DELETED relationship record from the two instance keys of a relationship seen
        /// from one end. thisInstanceKey is the end being looked from, and directedRelationship
        /// says which way the relation points from it.
        /// </summary>
        private static RelationshipChangeRecord CreateDeletedRelationshipRecord
            (
            DirectedRelationship directedRelationship,
            ECInstanceKey thisInstanceKey,
            ECInstanceKey relatedInstanceKey
            )
            {
            string sourceInstanceId = thisInstanceKey.InstanceId;
            string targetInstanceId = relatedInstanceKey.InstanceId;

            IECClass sourceInstanceClass = thisInstanceKey.ECClass;
            IECClass targetInstanceClass = relatedInstanceKey.ECClass;
            // For a Backward relation the related instance is the real source. The ends are
            // swapped so that source and target always follow the class's forward direction. For
            // example, with this = A, related = B and Backward, the record gets source B and
            // target A.
            if (RelatedInstanceDirection.Backward == directedRelationship.RelatedDirection)
                {
                sourceInstanceId = relatedInstanceKey.InstanceId;
                targetInstanceId = thisInstanceKey.InstanceId;

                sourceInstanceClass = relatedInstanceKey.ECClass;
                targetInstanceClass = thisInstanceKey.ECClass;
                }

            // After the swap the id is computed Forward, matching how CreateRelationshipRecord
            // builds ids. A delete record therefore gets the same id as the record that created
            // the relationship.
            string relationshipInstanceId = Utils.GetInstanceIdForRelationshipInstance
                                            (
                                            sourceInstanceId,
                                            targetInstanceId,
                                            directedRelationship.RelationshipClass,
                                            RelatedInstanceDirection.Forward
                                            );

            //We can only record the class and id of the deleted instance
            RelationshipChangeRecord deletedRelInstanceChangeRecord = new RelationshipChangeRecord
                                                                      (
                                                                      ChangeSetElementState.DELETED,
                                                                      directedRelationship.RelationshipClass,
                                                                      relationshipInstanceId,
                                                                      sourceInstanceId,
                                                                      sourceInstanceClass,
                                                                      targetInstanceId,
                                                                      targetInstanceClass
                                                                      );

            return deletedRelInstanceChangeRecord;
            }

        /// <summary>
        /// Fills two out pointers with the DgnCache and model that hold a relation whose source is
        /// sourceElement. By default these are the source element's cache and the connection's root
        /// model. When relationHomeModelID is defined, both are replaced by the referenced model
        /// with that id in the source element's file and by that model's cache.
        /// </summary>
        private unsafe void ResolveRelationCacheAndModel
        (
        IElementRef* sourceElement,
        int relationHomeModelID,
        DgnCache** relationHomeCache,
        DgnModelRef** homeModel
        )
            {
            // find home cache
            *relationHomeCache = DgnPrototypes.elementRef_getCache (sourceElement);

            *homeModel = this.m_dgnConnection.RootModel;

            // The default results are written first, so both outputs are set even when no home
            // model id is defined.
            if (true == Utils.IsHomeModelIDDefined (relationHomeModelID))
                {
                //relation in a referenced model
                DgnFile* dgnFile = DgnPrototypes.dgnCache_getDgnFile (DgnPrototypes.elementRef_getCache (sourceElement));
                // The reference model is looked up within the DGN file that owns the source
                // element's cache, not within the root file.
                DgnModelRef* rfModelP = Utils.GetDgnModelRefForModelID (m_dgnConnection, dgnFile, relationHomeModelID);

                *homeModel = rfModelP;
                *relationHomeCache = DgnPrototypes.mdlModelRef_getCache (rfModelP);
                }
            }

        /// <summary>
        /// Returns the first EC instance key linked to elementRef in model whose instance id has
        /// the given local key, or null. Null comes back when the linked key list is null or no key
        /// matches. Only the local key part of each id is compared, so the model and element parts
        /// of the id play no part.
        /// </summary>
        private unsafe ECInstanceKey GetInstanceKeyByLocalKey
            (
            IElementRef* elementRef,
            DgnModelRef* model,
            string localKey
            )
            {
            List<ECInstanceKey> instanceKeys = DgnECPersistence.GetLinkedInstanceKeys
                                               (
                                               m_dgnConnection,
                                               elementRef,
                                               model
                                               );

            if (null == instanceKeys)
                return null;

            ECInstanceKey matchingInstanceKey = null;
            // Linear scan in list order; the first match wins if several keys share a local key.
            foreach (ECInstanceKey linkedInstanceKey in instanceKeys)
                {
                string instanceLocalKey = Utils.GetLocalKey(linkedInstanceKey.InstanceId);
                if (instanceLocalKey == localKey)
                    {
                    matchingInstanceKey = linkedInstanceKey;
                    break;
                    }
                }

            return matchingInstanceKey;
            }

        private void CheckForMaxChangesCount
            (
            ChangeClassification changeClassification
            )
            {
            }

        /// <summary>
        /// Marks cached DELETED instance records whose element is really gone by setting their
        /// ResourceChangeType to DELETED. It does nothing unless resource change events are
        /// listened to. It works on m_instanceChanges in place, so it must run before the records
        /// are handed to an event.
        /// </summary>
        private unsafe void CheckForDeletedResources()
            {
            if (m_instanceChangeEventOptions.ListenToResourceChangeEvents)
                {
                DgnECRepository.Log.debug("InstanceChangeEventTrigger: Checking for deleted resources.");

                foreach (InstanceChangeRecord instanceChange in m_instanceChanges.Values)
                    {
                    // Only deleted instance records are checked; added and modified ones keep
                    // whatever resource type they were given.
                    if (ChangeSetElementState.DELETED != instanceChange.InstanceChangeType)
                        continue;

                    IElementRef* elementRef;
                    //If we cannot find the item, it was deleted
                    if (!Utils.TryGetElementRef(m_dgnConnection, instanceChange.InstanceIdBeforeChange, out elementRef))
                        {
                        instanceChange.ResourceChangeType = ChangeSetElementState.DELETED;
                        continue;
                        }

                    // An element ref can still be found after deletion; the native deleted flag,
                    // non-zero meaning deleted, catches that case.
                    if (0 != DgnPrototypes.elementRef_isElementDeleted (elementRef))
                        {
                        instanceChange.ResourceChangeType = ChangeSetElementState.DELETED;
                        }
                    }
                }
            }

        /// <summary>
        /// Turns a change type into its opposite for undo: ADDED becomes DELETED and DELETED
        /// becomes ADDED. Every other value, such as MODIFIED, comes back unchanged, because
        /// undoing a modification is still a modification.
        /// </summary>
        private static ChangeSetElementState ReverseChangeType (ChangeSetElementState changeType)
            {
            ChangeSetElementState reversedChangeType = changeType;

            switch (changeType)
                {
                case ChangeSetElementState.ADDED:
                    reversedChangeType = ChangeSetElementState.DELETED;
                    break;
                case ChangeSetElementState.DELETED:
                    reversedChangeType = ChangeSetElementState.ADDED;
                    break;
                }

            return reversedChangeType;
            }

        /// <summary>
        /// Raises one InstanceChangedEvent on the connection's EC connection carrying the given
        /// classification and record collections. The debug message with both counts is built only
        /// when debug logging is on, which avoids string work on every trigger.
        /// </summary>
        private void TriggerEvent
            (
            ChangeClassification changeClassification,
            ICollection<InstanceChangeRecord> instanceChanges,
            ICollection<RelationshipChangeRecord> relationshipChanges
            )
            {
            // The severity check guards only the message building; the event fires whether or not
            // logging is enabled.
            if (DgnECRepository.Log.isSeverityEnabled(Bentley.Logging.SEVERITY.SEVERITY_DEBUG))
                {
                int relationshipChangesCount = relationshipChanges.Count;
                int instanceChangesCount = instanceChanges.Count;
                string message = "InstanceChangeEventTrigger: Triggering " + changeClassification
                    + " event with " + instanceChangesCount.ToString(CultureInfo.InvariantCulture) + " InstanceChangeRecords and "
                    + relationshipChangesCount.ToString(CultureInfo.InvariantCulture) + " RelationshipChangeRecords.";
                DgnECRepository.Log.debug(message);
                }

            // Copy instanceChanges and relationshipChanges to two different. Because if any event listener
            // will try to update InstanceChangeEventTrigger's instanceChanges and relationshipChanges at the
            // time of event it will throw  an exception.      
            var copyInstanceChanges = new List<InstanceChangeRecord>(instanceChanges);
            // Listeners get these new lists, not the caches. A listener that causes more
            // callbacks, and so changes the caches while the event runs, then does not break the
            // enumeration of the event's collections.
            var copyRelationshipChanges = new List<RelationshipChangeRecord>(relationshipChanges);

            (new InstanceChangedEvent(new InstanceChangedEventArguments
                (
                m_dgnConnection.ECConnection,
                changeClassification,
                copyInstanceChanges,
                copyRelationshipChanges
                ), null)
            ).Trigger(false);
            }

        #endregion // Private methods

        #region Internal methods

        //---------------------------------------------------------------------------------------
        //! Initializes an instance of InstanceChangeEventTrigger class with the given input.
        //! @param[in]      connection A connection to this instance event trigger is for.
        //---------------------------------------------------------------------------------------
        public InstanceChangeEventTrigger (DgnRepositoryConnection connection)
            {
            // The trigger registers itself on the connection here, so the connection's
            // EventTrigger points at the newest trigger built for it.
            m_dgnConnection = connection;
            m_dgnConnection.EventTrigger = this;
            // Options are read once. Later changes to the connection's options do not reach this
            // trigger until a new one is built.
            m_instanceChangeEventOptions = InstanceChangeEventOptions.GetInstanceChangeEventOptions (m_dgnConnection.ECConnection);
            m_instanceChanges = new Dictionary<string, InstanceChangeRecord> ();
            m_relationshipChanges = new List<RelationshipChangeRecord> ();
            m_instanceDependencyChanges = new List<InstanceChangeRecord> ();
            m_relationshipDependencyChanges = new List<RelationshipChangeRecord> ();
            m_instanceUndoRedoChanges = new Dictionary<string, InstanceChangeRecord> ();
            m_relationshipUndoRedoChanges = new Dictionary<string, RelationshipChangeRecord> ();
            m_unresolvedRelationshipRecords = new List<UnresolvedRelationshipRecord>();

            if (DgnECRepository.Log.isSeverityEnabled(Bentley.Logging.SEVERITY.SEVERITY_DEBUG))
                {
                string message = "InstanceChangeEventTrigger: InstanceChangeEventTrigger was created for connection: " + connection.ToString();
                DgnECRepository.Log.debug(message);
                }
            }

        public DgnRepositoryConnection DgnConnection
            {
            get { return m_dgnConnection; }
            }

        /// <summary>
        /// Only stores the flag; the shown methods never read it. The U1 attributes marshal it as a
        /// one-byte bool across the native boundary.
        /// </summary>
        public Boolean SuppressEventTrigger
            {
            [return:MarshalAs (UnmanagedType.U1)]
            get { return m_suppressEventTrigger; }
            [param:MarshalAs (UnmanagedType.U1)]
            set { m_suppressEventTrigger = value; }
            }

        //---------------------------------------------------------------------------------------
        //! Clears all instance, relationship, dependency and undo/redo change records that held
        //! by this class.
        //---------------------------------------------------------------------------------------
        public void Clear()
            {
            // Every cache is emptied together, so no record from an earlier batch can be mixed
            // into the next event.
            m_instanceChanges.Clear();
            m_relationshipChanges.Clear();
            m_instanceDependencyChanges.Clear();
            m_relationshipDependencyChanges.Clear();
            m_instanceUndoRedoChanges.Clear();
            m_relationshipUndoRedoChanges.Clear();
            m_unresolvedRelationshipRecords.Clear();
            // Reset to empty rather than null, so code that reads the last relationship change
            // after a Clear gets a string.
            m_lastRelationshipChange = string.Empty;
            DgnECRepository.Log.debug("InstanceChangeEventTrigger: all cached records were cleared.");
            }

        //---------------------------------------------------------------------------------------
        //! called whenever MS element is changed.
        //! @param[in]      elRef   Pointer to the element ref being changed.
        //! @param[in]      model   Pointer to the element ref model.
        //! @param[in]      infoP   Pointer to the change track info.
        //---------------------------------------------------------------------------------------
        public unsafe void OnMSElementChange(IElementRef* elRef, DgnModelRef* model, changeTrackInfo* infoP)
            {
            // With instance change events switched off, element callbacks do no lookup at all.
            if (!m_instanceChangeEventOptions.ListenToInstanceChangeEvents)
                return;

            // Each linked EC instance of the element gets its own record below. An element with no
            // linked instances returns early.
            List<ECInstanceKey> instanceKeys = null;
            try
                {
                // EC instance keys for linked instances.
                instanceKeys = DgnECPersistence.GetLinkedInstanceKeys(m_dgnConnection, elRef, model);
                }
            catch (Exception e)
                {
                // The return means nothing is recorded for this callback if ThrowingPolicy.Apply
                // hands control back instead of throwing.
                ThrowingPolicy.Apply(e); return;
                }

            if (0 == instanceKeys.Count)
                return;

            // The change kind is read as the first int of the native change track info struct and
            // compared with the element action constants.
            int eventType = *(int*) infoP;
            ChangeSetElementState changeAction;
            ChangeSetElementState resourceChangeAction;
            switch (eventType)
                {
                case ElementDeletedAction:
                    {
                    changeAction = ChangeSetElementState.DELETED;
                    resourceChangeAction = ChangeSetElementState.DELETED;
                    break;
                    }
                case ElementAddedAction:
                    {
                    changeAction = ChangeSetElementState.ADDED;
                    resourceChangeAction = ChangeSetElementState.ADDED;
                    break;
                    }
                // A modify has no instance add or delete to report, so changeAction is INVALID and
                // only the resource change is MODIFIED.
                case ElementModifiedAction:
                case ElementModifiedInFenceAction:
                    {
                    changeAction = ChangeSetElementState.INVALID;
                    resourceChangeAction = ChangeSetElementState.MODIFIED;
                    break;
                    }
                case ElementRemovedAction:
                    {
                    changeAction = ChangeSetElementState.DELETED;
                    resourceChangeAction = ChangeSetElementState.DELETED;
                    break;
                    }
                default:
                    {
                    // An unknown code is logged and ignored, so no record is cached and no event
                    // is triggered for it.
                    DgnECRepository.Log.warning("Can not identify why InstanceChangeEventTrigger::OnMSElementChange method was called.");
                    return;
                    }
                }

            // A modify produces only a resource change, so without resource listening there is
            // nothing to report.
            if (!m_instanceChangeEventOptions.ListenToResourceChangeEvents && ChangeSetElementState.INVALID == changeAction)
                return;

            foreach (ECInstanceKey instanceKey in instanceKeys)
                {
                InstanceChangeRecord instanceChangeRecord = null;
                // Deleted instances cannot be loaded any more, so they always get the light record
                // with class and id only. Others are reloaded from the element when the options
                // ask for full instances.
                if (m_instanceChangeEventOptions.IncludeInstanceInEvents && ChangeSetElementState.DELETED != changeAction)
                    {
                    try
                        {
                        // The element key is rebuilt from the instance id, and the current state
                        // of the instance is loaded without modifiers.
                        ElementKey elementKey = Utils.GetElementKey(m_dgnConnection, instanceKey.InstanceId);
                        IECInstance instance = DgnECPersistence.GetInstanceFromElement(m_dgnConnection,
                                                                                       elementKey,
                                                                                       LoadModifiers.NONE);
                        instanceChangeRecord = new InstanceChangeRecord(changeAction, instance.InstanceId, instance);
                        }
                    catch (Exception e)
                        {
                        // A load failure stops the whole callback, so keys later in the list get
                        // no record and TriggerInstanceChangeEvent is not reached.
                        ThrowingPolicy.Apply(e); return;
                        }
                    }
                else
                    instanceChangeRecord = new InstanceChangeRecord(changeAction, instanceKey.ECClass, instanceKey.InstanceId);

                // The resource type is set only when resource events are listened to; otherwise
                // records keep their default resource type.
                if (m_instanceChangeEventOptions.ListenToResourceChangeEvents)
                    {
                    instanceChangeRecord.ResourceChangeType = resourceChangeAction;
                    }

                // The cache is keyed by the record's string form. A new record with the same key
                // replaces the older one, so repeated identical changes in a batch collapse to one
                // entry.
                if (m_instanceChanges.ContainsKey(instanceChangeRecord.ToString()))
                    {
                    m_instanceChanges.Remove(instanceChangeRecord.ToString());
                    }
                m_instanceChanges.Add(instanceChangeRecord.ToString(), instanceChangeRecord);

                if (DgnECRepository.Log.isSeverityEnabled(Bentley.Logging.SEVERITY.SEVERITY_DEBUG))
                    {
                    string message = "InstanceChangeEventTrigger.OnMSElementChange: InstanceChangeRecord was added in to the cache: "
                        + instanceChangeRecord.ToString();
                    DgnECRepository.Log.debug(message);
                    }

                CheckForMaxChangesCount(ChangeClassification.NORMAL);
                }

            // Unlike OnInstanceChange, each element change hands off to TriggerInstanceChangeEvent
            // once after all linked instances are cached.
            TriggerInstanceChangeEvent(ChangeClassification.NORMAL);
            }

        //---------------------------------------------------------------------------------------
        //! called whenever MS element undo/redo.
        //! @param[in]      elRef           Pointer to the element ref being changed.
        //! @param[in]      model           Pointer to the element ref model.
        //! @param[in]      changeAction    Action of model change.
        //! @param[in]      isUndo          If isUndo is set to true then changeAction is for a undo situation otherwise it a redo operation.
        //---------------------------------------------------------------------------------------
        public unsafe void OnMSElementUndoRedo(IElementRef* elRef, DgnModelRef* model, ChangeSetElementState changeAction, [MarshalAs(UnmanagedType.U1)] bool isUndo)
            {
            // Undo/redo only fills m_instanceUndoRedoChanges and never triggers an event itself.
            if (!m_instanceChangeEventOptions.ListenToUndoRedoEvents)
                return;

            List<ECInstanceKey> instanceKeys = null;
            Exception exception = null;
            try
                {
                // EC instance keys for linked instances.
                instanceKeys = DgnECPersistence.GetLinkedInstanceKeys(m_dgnConnection, elRef, model);
                }
            catch (Exception e)
                {
                // On a lookup failure the exception is kept in a local and passed to
                // ThrowingPolicy, and the callback returns without caching anything.
                exception = e; ThrowingPolicy.Apply(exception); return;
                }

            if (0 == instanceKeys.Count)
                return;

            // The native change action describes the forward change. For an undo it is reversed:
            // undoing an ADD is reported as DELETED, undoing a DELETE as ADDED, and MODIFIED stays
            // MODIFIED.
            if (isUndo)
                changeAction = ReverseChangeType(changeAction);

            string elementLocalKey = null;
            ElementKey elementKey = null;
            IECInstance instance = null;
            exception = null;

            foreach (ECInstanceKey instanceKey in instanceKeys)
                {
                // Keyed by instance id, one record per instance. A later MODIFIED for an already
                // cached instance is dropped and the earlier record kept. A later ADDED or DELETED
                // replaces it, so for example MODIFIED then DELETED leaves only DELETED.
                if (m_instanceUndoRedoChanges.ContainsKey(instanceKey.InstanceId))
                    {
                    if (ChangeSetElementState.DELETED != changeAction && ChangeSetElementState.ADDED != changeAction)
                        continue;

                    m_instanceUndoRedoChanges.Remove(instanceKey.InstanceId);
                    }


                InstanceChangeRecord instanceRecord = null;
                if (m_instanceChangeEventOptions.IncludeInstanceInEvents && ChangeSetElementState.DELETED != changeAction)
                    {
                    try
                        {
                        // The element key is built from the root cache, the given element ref and
                        // model, and the local key part of the instance id.
                        elementLocalKey = Utils.GetLocalKey(instanceKey.InstanceId);
                        elementKey = new ElementKey(m_dgnConnection.RootDgnCache, elRef, model, elementLocalKey);
                        instance = DgnECPersistence.GetInstanceFromElement(m_dgnConnection,
                                                                            elementKey,
                                                                            LoadModifiers.NONE);
                        instanceRecord = new InstanceChangeRecord(changeAction, instance.InstanceId, instance);
                        }
                    catch (Exception e)
                        {
                        // Unlike OnMSElementChange this breaks instead of returning. Records
                        // already cached for earlier keys stay, and only the remaining keys are
                        // skipped.
                        exception = e; ThrowingPolicy.Apply(exception); break;
                        }
                    }
                else
                    instanceRecord = new InstanceChangeRecord(changeAction, instanceKey.ECClass, instanceKey.InstanceId);

                // For undo/redo the resource type equals the (possibly reversed) change action
                // itself.
                if (m_instanceChangeEventOptions.ListenToResourceChangeEvents)
                    instanceRecord.ResourceChangeType = changeAction;

                // The native element pointer is kept as an IntPtr in the record's extended data
                // under ElementReferenceAsIntPtrKey.
                IntPtr IntPtrElementRef = (IntPtr) elRef;
                instanceRecord.ExtendedDataValueSetter[ElementReferenceAsIntPtrKey] = IntPtrElementRef;

                // Add is safe here because any existing entry for this id was either removed above
                // or caused a continue.
                m_instanceUndoRedoChanges.Add(instanceKey.InstanceId, instanceRecord);

                if (DgnECRepository.Log.isSeverityEnabled(Bentley.Logging.SEVERITY.SEVERITY_DEBUG))
                    {
                    string message = "InstanceChangeEventTrigger.OnMSElementUndoRedo: InstanceChangeRecord was added in to Undo/Redo cache: "
                        + instanceRecord.ToString();
                    DgnECRepository.Log.debug(message);
                    }

                // The classification follows isUndo only; it does not depend on the change action.
                ChangeClassification changeClassification = (isUndo) ? ChangeClassification.UNDO_CHANGE : ChangeClassification.REDO_CHANGE;
                CheckForMaxChangesCount(changeClassification);
                }
            }

        //---------------------------------------------------------------------------------------
        //! called whenever XAttribute is changed.
        //! @param[in]      xAttr   Pointer to the XAttribute being changed.
        //! @param[in]      infoP   Pointer to the change track info.
        //---------------------------------------------------------------------------------------
        public unsafe void OnXAttributeChange(XAttributeHandle* xAttr, changeTrackInfo* infoP)
            {
            // XAttribute changes are only handled when instance change events are listened to.
            if (!m_instanceChangeEventOptions.ListenToInstanceChangeEvents)
                return;

            try
                {
                // XAttributes that do not carry an EC instance id are not EC data and are ignored
                // before the instance is loaded.
                if (null == Utils.GetInstanceIdForECXAttribute(m_dgnConnection, xAttr))
                    {
                    return;
                    }
                // The instance is loaded from the XAttribute itself, so for a delete it is still
                // read here to get its class and id.
                IECInstance instance = DgnECPersistence.GetInstanceFromECXAttribute(m_dgnConnection, xAttr, LoadModifiers.NONE);

                if (null == instance)
                    return;

                // As with elements, the first int of the change track info gives the XAttribute
                // action code.
                int eventType = *(int*) infoP;
                ChangeSetElementState changeAction;
                switch (eventType)
                    {
                    case XAttributeAddedAction:
                        {
                        changeAction = ChangeSetElementState.ADDED;
                        break;
                        }
                    case XAttributeDeletedAction:
                        {
                        changeAction = ChangeSetElementState.DELETED;
                        break;
                        }
                    case XAttributeModifiedAction:
                    case XAttributeReplacedAction:
                        {
                        changeAction = ChangeSetElementState.MODIFIED;
                        break;
                        }
                    default:
                        {
                        DgnECRepository.Log.warning("Can not identify why InstanceChangeEventTrigger::OnXAttributeChange method was called.");
                        return;
                        }
                    }

                InstanceChangeRecord instanceChangeRecord = null;
                // A full instance goes into the record unless the change is a delete; deletes get
                // class and id only.
                if (m_instanceChangeEventOptions.IncludeInstanceInEvents && ChangeSetElementState.DELETED != changeAction)
                    instanceChangeRecord = new InstanceChangeRecord(changeAction, instance.InstanceId, instance);
                else
                    instanceChangeRecord = new InstanceChangeRecord(changeAction, instance.ClassDefinition, instance.InstanceId);

                // Same replace-by-string-key rule as for element changes, so the latest record for
                // an identical key wins.
                if (m_instanceChanges.ContainsKey(instanceChangeRecord.ToString()))
                    {
                    m_instanceChanges.Remove(instanceChangeRecord.ToString());
                    }
                m_instanceChanges.Add(instanceChangeRecord.ToString(), instanceChangeRecord);

                if (DgnECRepository.Log.isSeverityEnabled(Bentley.Logging.SEVERITY.SEVERITY_DEBUG))
                    {
                    string message = "InstanceChangeEventTrigger.OnXAttributeChange: InstanceChangeRecord was added in to the cache: "
                        + instanceChangeRecord.ToString();
                    DgnECRepository.Log.debug(message);
                    }
                }
            catch (Exception e)
                {
                // Any failure inside the try, in the id lookup, load or cache update, ends the
                // callback before the max check and the event trigger.
                ThrowingPolicy.Apply(e); return;
                }
            CheckForMaxChangesCount(ChangeClassification.NORMAL);
            // A successful XAttribute change is cached and then hands off to
            // TriggerInstanceChangeEvent straight away.
            TriggerInstanceChangeEvent(ChangeClassification.NORMAL);
            }

        //---------------------------------------------------------------------------------------
        //! called whenever XAttribute undo/redo.
        //! @param[in]      xAttr           Pointer to the XAttribute being changed.
        //! @param[in]      changeAction    Action of XAttribute change.
        //! @param[in]      isUndo          If isUndo is set to true then changeAction is for a undo situation otherwise it a redo operation.
        //---------------------------------------------------------------------------------------
        public unsafe void OnXAttributeUndoRedo(XAttributeHandle* xAttr, ChangeSetElementState changeAction, [MarshalAs(UnmanagedType.U1)] bool isUndo)
            {
            // Same pattern as OnMSElementUndoRedo but for one XAttribute instance: cached only, no
            // event triggered.
            if (!m_instanceChangeEventOptions.ListenToUndoRedoEvents)
                return;

            try
                {
                if (null == Utils.GetInstanceIdForECXAttribute(m_dgnConnection, xAttr))
                    {
                    return;
                    }

                // Reversal happens before the cache check, so the keep-or-replace rule sees the
                // effective action of the undo.
                if (isUndo)
                    changeAction = ReverseChangeType(changeAction);

                IECInstance instance = DgnECPersistence.GetInstanceFromECXAttribute(m_dgnConnection, xAttr, LoadModifiers.NONE);

                if (null == instance)
                    return;

                // Keeps the existing record unless the new action is ADDED or DELETED. Here a
                // dropped MODIFIED returns at once and skips the max check.
                if (m_instanceUndoRedoChanges.ContainsKey(instance.InstanceId))
                    {
                    if (ChangeSetElementState.DELETED != changeAction && ChangeSetElementState.ADDED != changeAction)
                        return;

                    m_instanceUndoRedoChanges.Remove(instance.InstanceId);
                    }

                InstanceChangeRecord instanceRecord = null;
                if (m_instanceChangeEventOptions.IncludeInstanceInEvents && ChangeSetElementState.DELETED != changeAction)
                    instanceRecord = new InstanceChangeRecord(changeAction, instance.InstanceId, instance);
                else
                    instanceRecord = new InstanceChangeRecord(changeAction, instance.ClassDefinition, instance.InstanceId);

                // Unlike the element path, no element ref is stored in the record's extended data.
                m_instanceUndoRedoChanges.Add(instance.InstanceId, instanceRecord);
                if (DgnECRepository.Log.isSeverityEnabled(Bentley.Logging.SEVERITY.SEVERITY_DEBUG))
                    {
                    string message = "InstanceChangeEventTrigger.OnXAttributeUndoRedo: InstanceChangeRecord was added in to Undo/Redo cache: "
                        + instanceRecord.ToString();
                    DgnECRepository.Log.debug(message);
                    }
                }
            catch (Exception e)
                {
                ThrowingPolicy.Apply(e); return;
                }
            // Reached only when the record was cached or one of the early returns was skipped by
            // an exception.
            ChangeClassification changeClassification = (isUndo) ? ChangeClassification.UNDO_CHANGE : ChangeClassification.REDO_CHANGE;
            CheckForMaxChangesCount(changeClassification);
            }

       
        //---------------------------------------------------------------------------------------
        //! Called when an ECInstance is inserted, updated or deleted.
        //! @param[in]      instance        An ECInstance.
        //! @param[in]      changeAction    An ECInstance may be inserted, updated or deleted.
        //---------------------------------------------------------------------------------------
        public void OnInstanceChange(IECInstance instance, ChangeSetElementState changeAction)
            {
            // A null instance is an argument error, checked before the options are, so it fails
            // even when events are off.
            if (null == instance)
                throw ThrowingPolicy.Apply(new ArgumentNullException("instance"));

            // Instances from schemas the connection does not support are silently ignored.
            if (!m_instanceChangeEventOptions.ListenToInstanceChangeEvents ||
                !m_dgnConnection.SupportsSchema(instance.ClassDefinition.Schema))
                return;

            InstanceChangeRecord instanceChangeRecord;

            // Deletes carry class and id only, other changes the instance itself when the options
            // ask for it.
            if (m_instanceChangeEventOptions.IncludeInstanceInEvents && ChangeSetElementState.DELETED != changeAction)
                instanceChangeRecord = new InstanceChangeRecord(changeAction, instance.InstanceId, instance);
            else
                instanceChangeRecord = new InstanceChangeRecord(changeAction, instance.ClassDefinition, instance.InstanceId);

            // Replaces any record with the same string key, so a later change for the same key
            // overwrites an earlier one in this batch.
            if (m_instanceChanges.ContainsKey(instanceChangeRecord.ToString()))
                {
                m_instanceChanges.Remove(instanceChangeRecord.ToString());
                }
            m_instanceChanges.Add(instanceChangeRecord.ToString(), instanceChangeRecord);

            if (DgnECRepository.Log.isSeverityEnabled(Bentley.Logging.SEVERITY.SEVERITY_DEBUG))
                {
                string message = "InstanceChangeEventTrigger.OnInstanceChange: InstanceChangeRecord was added in to the cache: "
                    + instanceChangeRecord.ToString();
                DgnECRepository.Log.debug(message);
                }
            // The change is only cached; no event is triggered from here.
            CheckForMaxChangesCount(ChangeClassification.NORMAL);
            }

        //---------------------------------------------------------------------------------------
        //! Called when an relationship instance between two MSElements instances is inserted, updated or deleted.
        //! @param[in]      relationshipClass   An ECRelationship class of the relationship that has changed.
        //! @param[in]      sourceElKey         Element key for source element.
        //! @param[in]      targetElKey         Element key for target element.
        //! @param[in]      changeAction        A relationship instance may be inserted, updated or deleted.
        //---------------------------------------------------------------------------------------
        public void OnRelationshipChange
            (
            IECRelationshipClass relationshipClass,
            ElementKey sourceElKey,
            ElementKey targetElKey,
            ChangeSetElementState changeAction
            )
            {
            // All three arguments are required, and each null is reported by name before the
            // options are checked.
            if (null == relationshipClass)
                throw ThrowingPolicy.Apply(new ArgumentNullException("relationshipClass"));

            if (null == sourceElKey)
                throw ThrowingPolicy.Apply(new ArgumentNullException("sourceElKey"));

            if (null == targetElKey)
                throw ThrowingPolicy.Apply(new ArgumentNullException("targetElKey"));

            // Skipped entirely when instance change events are off or the relationship schema is
            // not supported on this connection.
            if (!m_instanceChangeEventOptions.ListenToInstanceChangeEvents
                || !m_dgnConnection.SupportsSchema(relationshipClass.Schema))
                return;

            try
                {
                // The element-key overload loads both end instances, so a failing load ends up in
                // the catch below.
                RelationshipChangeRecord relationshipChangeRecord = CreateRelationshipRecord(changeAction, relationshipClass,
                                                                                             sourceElKey, targetElKey);

                // Remembers the string form of the newest relationship record; Clear resets it.
                m_lastRelationshipChange = relationshipChangeRecord.ToString();
                // Relationship records are appended, not keyed, so every call adds one entry even
                // for a repeated change.
                m_relationshipChanges.Add(relationshipChangeRecord);

                if (DgnECRepository.Log.isSeverityEnabled(Bentley.Logging.SEVERITY.SEVERITY_DEBUG))
                    {
                    string message = "InstanceChangeEventTrigger.OnRelationshipChange: RelationshipChangeRecord was added in to the cache: "
                        + relationshipChangeRecord.ToString();
                    DgnECRepository.Log.debug(message);
                    }
                }
            catch (Exception e)
                {
                // On failure nothing is cached and the max check below is skipped.
                ThrowingPolicy.Apply(e); return;
                }
            CheckForMaxChangesCount(ChangeClassification.NORMAL);
            }

        //---------------------------------------------------------------------------------------
        //! Called when an relationship instance between two MSElements instances is inserted, updated or deleted.
        //! @param[in]      relationshipInstance An ECRelationship instance between two MS element instances.
        //! @param[in]      changeAction         A relationship instance may be inserted, updated or deleted.
        //---------------------------------------------------------------------------------------
        public void OnRelationshipChange(IECRelationshipInstance relationshipInstance, ChangeSetElementState changeAction)
            {
            // Accepts a ready relationship instance, so no element lookup is needed.
            if (null == relationshipInstance)
                throw ThrowingPolicy.Apply(new ArgumentNullException("relationshipInstance"));

            if (!m_instanceChangeEventOptions.ListenToInstanceChangeEvents
                || !m_dgnConnection.SupportsSchema(relationshipInstance.ClassDefinition.Schema))
                return;

            RelationshipChangeRecord relationshipChangeRecord;
            // With full instances wanted and no delete, the given instance is stored as it is.
            // Otherwise its class, id and both ends' ids and classes are copied into a light
            // record.
            if (m_instanceChangeEventOptions.IncludeInstanceInEvents && ChangeSetElementState.DELETED != changeAction)
                {
                relationshipChangeRecord = new RelationshipChangeRecord(changeAction, relationshipInstance);
                }
            else
                {
                IECInstance sourceInstance = relationshipInstance.Source;
                IECInstance targetInstance = relationshipInstance.Target;

                // The class is cast with as. A ClassDefinition that is not a relationship class
                // gives a null class in the record.
                relationshipChangeRecord = new RelationshipChangeRecord(changeAction,
                                                                        relationshipInstance.ClassDefinition as IECRelationshipClass,
                                                                        relationshipInstance.InstanceId,
                                                                        sourceInstance.InstanceId,
                                                                        sourceInstance.ClassDefinition,
                                                                        targetInstance.InstanceId,
                                                                        targetInstance.ClassDefinition);
                }

            // Same bookkeeping as the element-key overload: track the last record's string and
            // append to the list.
            m_lastRelationshipChange = relationshipChangeRecord.ToString();
            m_relationshipChanges.Add(relationshipChangeRecord);

            if (DgnECRepository.Log.isSeverityEnabled(Bentley.Logging.SEVERITY.SEVERITY_DEBUG))
                {
                string message = "InstanceChangeEventTrigger.OnRelationshipChange: RelationshipChangeRecord was added in to the cache: "
                    + relationshipChangeRecord.ToString();
                DgnECRepository.Log.debug(message);
                }

            CheckForMaxChangesCount(ChangeClassification.NORMAL);
            }

        //---------------------------------------------------------------------------------------
        //! called whenever dependency change is occurred.
        //---------------------------------------------------------------------------------------
        public unsafe void OnDependencyChange
            (
            IDependencyHandler.ChangeStatus changeStatus,
            DgnModelRef *thisModelRef,
            IElementRef *thisElementRef,
            string thisLocalKey,
            IElementRef *rootElementRef,
            string rootLocalKey,
            DirectedRelationship relation
            )
            {
            // Forwards with a null name, so no named relationship value is added to the record.
            OnDependencyChange(changeStatus, thisModelRef, thisElementRef, thisLocalKey,
                               rootElementRef, rootLocalKey, relation, null);
            }

        //---------------------------------------------------------------------------------------
        //! called whenever dependency change is occurred.
        //---------------------------------------------------------------------------------------
        public unsafe void OnDependencyChange
            (
            IDependencyHandler.ChangeStatus changeStatus,
            DgnModelRef *thisModelRef,
            IElementRef *thisElementRef,
            string thisLocalKey,
            IElementRef *rootElementRef,
            string rootLocalKey,
            DirectedRelationship relation,
            string name
            )
            {
            // Dependency callbacks turn a relation change between an element ("this") and a root
            // element into records in the dependency lists, then trigger a DEPENDENCY_CHANGE
            // event.
            if (!m_instanceChangeEventOptions.ListenToDependencyEvents)
                return;

            ChangeSetElementState changeAction;
            // Connect and Disconnect are both reported as MODIFIED and Delete as DELETED. Any
            // other status is ignored with no record and no event.
            switch (changeStatus)
                {
                case IDependencyHandler.ChangeStatus.Connect:
                case IDependencyHandler.ChangeStatus.Disconnect:
                    changeAction = ChangeSetElementState.MODIFIED;
                    break;
                case IDependencyHandler.ChangeStatus.Delete:
                    changeAction = ChangeSetElementState.DELETED;
                    break;
                default:
                    return;
                }

            string rootInstanceId = string.Empty;
            // The root end is optional; without a root element ref its instance id and model ref
            // are never computed.
            try
                {
                DgnModelRef* rootModelRef = null;
                if (rootElementRef != null)
                    {
                    // The root may live in a referenced model, so its model ref is resolved before
                    // its instance id is built.
                    rootModelRef = Utils.GetTargetReferenceModel (m_dgnConnection, rootElementRef, null, null);
                    rootInstanceId = Utils.CreateInstanceId(m_dgnConnection, rootModelRef, rootElementRef, rootLocalKey);
                    }
                // The dependent element's instance id uses the model ref passed in by the caller.
                string thisInstanceId = Utils.CreateInstanceId(m_dgnConnection, thisModelRef, thisElementRef, thisLocalKey);

                InstanceChangeRecord instanceChangeRecord = null;
                RelationshipChangeRecord relInstanceChangeRecord = null;
                // For a connect or disconnect, only the root instance is reported. It is loaded as
                // it is now and always stored in full, whatever IncludeInstanceInEvents says. No
                // relationship record is made.
                if (ChangeSetElementState.DELETED != changeAction)
                    {
                    ElementKey rootElementKey = Utils.GetElementKey(m_dgnConnection, rootInstanceId);
                    IECInstance rootInstance = DgnECPersistence.GetInstanceFromElement
                                               (
                                               m_dgnConnection,
                                               rootElementKey,
                                               LoadModifiers.NONE
                                               );
                    // If the root instance cannot be loaded no record is made, and the event is
                    // still triggered below.
                    if (rootInstance != null)
                        {
                        instanceChangeRecord = new InstanceChangeRecord(changeAction, rootInstance.InstanceId, rootInstance);
                        }
                    }

                else
                    {
                    // For a delete the instances may be gone, so only their classes are found by
                    // matching the computed ids against each element's linked instance keys. A
                    // class with no matching key stays null in the records.
                    IECClass thisInstanceClass = null, relatedInstanceClass = null;
                    if (rootElementRef != null)
                        {
                        List<ECInstanceKey> allRelatedInstanceKeys = DgnECPersistence.GetLinkedInstanceKeys
                                                                     (
                                                                     m_dgnConnection,
                                                                     rootElementRef,
                                                                     rootModelRef
                                                                     );
                        foreach (ECInstanceKey currentRelatedInstanceKey in allRelatedInstanceKeys)
                            {
                            if (currentRelatedInstanceKey.InstanceId.Equals(rootInstanceId))
                                {
                                relatedInstanceClass = currentRelatedInstanceKey.ECClass;
                                break;
                                }
                            }
                        }

                    List<ECInstanceKey> linkedInstanceKeys = DgnECPersistence.GetLinkedInstanceKeys
                                                             (
                                                             m_dgnConnection,
                                                             thisElementRef,
                                                             thisModelRef
                                                             );
                    foreach (ECInstanceKey currentLinkedInstanceKey in linkedInstanceKeys)
                        {
                        if (currentLinkedInstanceKey.InstanceId.Equals(thisInstanceId))
                            {
                            thisInstanceClass = currentLinkedInstanceKey.ECClass;
                            break;
                            }
                        }

                    // The root instance record is made only when there is a root element. It
                    // carries the root's class and id, not the instance.
                    if (rootElementRef != null)
                        {
                        instanceChangeRecord = new InstanceChangeRecord(changeAction, relatedInstanceClass, rootInstanceId);
                        }

                    // The extra true argument is passed on to the id helper as given, and the
                    // relation's own direction is used instead of Forward.
                    string relInstanceId = Utils.GetInstanceIdForRelationshipInstance
                                           (
                                           thisInstanceId,
                                           rootInstanceId,
                                           relation.RelationshipClass, relation.RelatedDirection, true
                                           );
                    // Forward means this element is the source and the root the target; otherwise
                    // the ends are swapped so source and target follow the relationship class.
                    if (relation.RelatedDirection == RelatedInstanceDirection.Forward)
                        relInstanceChangeRecord = new RelationshipChangeRecord(changeAction,
                                                                                relation.RelationshipClass, relInstanceId, thisInstanceId,
                                                                                thisInstanceClass, rootInstanceId, relatedInstanceClass);
                    else
                        relInstanceChangeRecord = new RelationshipChangeRecord(changeAction,
                                                                                relation.RelationshipClass, relInstanceId, rootInstanceId,
                                                                                relatedInstanceClass, thisInstanceId, thisInstanceClass);

                    // A name passed to the eight-argument overload is stored in the relationship
                    // record's extended data under NamedRelationshipKey.
                    if (null != relInstanceChangeRecord && null != name)
                        {
                        relInstanceChangeRecord.ExtendedDataValueSetter.Add(DgnECPersistence.NamedRelationshipKey, name);
                        }
                    }

                // The native dependency status is converted once and stored on every record made
                // by this call. Listeners can then tell Connect from Disconnect, which both map to
                // MODIFIED.
                DependencyChangeStatus dependencyChangeStatus = Utils.ConvertTo(changeStatus);
                if (null != instanceChangeRecord)
                    {
                    NamedValueAccessor<DependencyChangeStatusAccessor, DependencyChangeStatus>.SetIn(instanceChangeRecord, dependencyChangeStatus);
                    // Dependency records go only into the dependency lists, never into the normal
                    // instance and relationship caches.
                    m_instanceDependencyChanges.Add(instanceChangeRecord);
                    }

                if (null != relInstanceChangeRecord)
                    {
                    NamedValueAccessor<DependencyChangeStatusAccessor, DependencyChangeStatus>.SetIn(relInstanceChangeRecord, dependencyChangeStatus);
                    m_relationshipDependencyChanges.Add(relInstanceChangeRecord);
                    }

                if (DgnECRepository.Log.isSeverityEnabled(Bentley.Logging.SEVERITY.SEVERITY_DEBUG) && null != instanceChangeRecord)
                    {
                    string message = "InstanceChangeEventTrigger.OnDependencyChange: InstanceChangeRecord was added in to the cache: "
                        + instanceChangeRecord.ToString();
                    DgnECRepository.Log.debug(message);
                    }
                }
            catch (Exception e)
                {
                // A failure anywhere above ends the callback without triggering the dependency
                // event.
                ThrowingPolicy.Apply(e); return;
                }

            // Reached even when no record was made, for example when the root instance could not
            // be loaded.
            TriggerInstanceChangeEvent(ChangeClassification.DEPENDENCY_CHANGE);
            }

        //---------------------------------------------------------------------------------------
        //! called whenever ec instance undo/redo.
        //! @param[in]      instanceChangeRecord    Instance Change Record
        //! @param[in]      isUndo                  If isUndo is set to true then changeAction is for a undo situation otherwise it a redo operation.
        //---------------------------------------------------------------------------------------
        public void OnECInstanceUndoRedo(InstanceChangeRecord instanceChangeRecord, [MarshalAs (UnmanagedType.U1)] bool isUndo)
            {
            if (m_instanceChangeEventOptions.ListenToUndoRedoEvents)
                {
                // Keyed by the record's id before the change, one record per instance. A cached
                // entry is replaced only by an ADDED or DELETED record. The record's change type
                // is used as given and is not reversed for undo.
                if (m_instanceUndoRedoChanges.ContainsKey(instanceChangeRecord.InstanceIdBeforeChange))
                    {
                    if (ChangeSetElementState.DELETED != instanceChangeRecord.InstanceChangeType && ChangeSetElementState.ADDED != instanceChangeRecord.InstanceChangeType)
                        return;

                    m_instanceUndoRedoChanges.Remove(instanceChangeRecord.InstanceIdBeforeChange);
                    }

                // Add cannot collide, because any existing key was removed above or the method
                // returned.
                m_instanceUndoRedoChanges.Add(instanceChangeRecord.InstanceIdBeforeChange, instanceChangeRecord);
                if (DgnECRepository.Log.isSeverityEnabled(Bentley.Logging.SEVERITY.SEVERITY_DEBUG))
                    {
                    string message = "InstanceChangeEventTrigger.OnECInstanceUndoRedo: InstanceChangeRecord was added in to Undo/Redo cache: "
                        + instanceChangeRecord.ToString();
                    DgnECRepository.Log.debug(message);
                    }
                // isUndo only selects the classification passed to the max check.
                ChangeClassification changeClassification = (isUndo) ? ChangeClassification.UNDO_CHANGE : ChangeClassification.REDO_CHANGE;
                CheckForMaxChangesCount(changeClassification);
                }
            }

        //---------------------------------------------------------------------------------------
        //! called whenever ec relationship undo/redo.
        //! @param[in]      relationshipChangeRecord    Relationship Change Record
        //! @param[in]      isUndo                      If isUndo is set to true then changeAction is for a undo situation otherwise it a redo operation.
        //---------------------------------------------------------------------------------------
        public void OnECRelationshipInstanceUndoRedo(RelationshipChangeRecord relationshipChangeRecord, [MarshalAs (UnmanagedType.U1)] bool isUndo)
            {
            if (m_instanceChangeEventOptions.ListenToUndoRedoEvents)
                {
                // The last relationship change is updated even for undo/redo records.
                m_lastRelationshipChange = relationshipChangeRecord.ToString();

                // Unlike instances, relationship undo/redo records always replace any record
                // cached under the same id, whatever their change type.
                if (m_relationshipUndoRedoChanges.ContainsKey(relationshipChangeRecord.InstanceIdBeforeChange))
                    m_relationshipUndoRedoChanges.Remove(relationshipChangeRecord.InstanceIdBeforeChange);

                m_relationshipUndoRedoChanges.Add(relationshipChangeRecord.InstanceIdBeforeChange, relationshipChangeRecord);

                if (DgnECRepository.Log.isSeverityEnabled(Bentley.Logging.SEVERITY.SEVERITY_DEBUG))
                    {
                    string message = "InstanceChangeEventTrigger.OnECRelationshipInstanceUndoRedo: RelationshipChangeRecord was added in to Undo/Redo cache: "
                        + relationshipChangeRecord.ToString();
                    DgnECRepository.Log.debug(message);
                    }
                ChangeClassification changeClassification = (isUndo) ? ChangeClassification.UNDO_CHANGE : ChangeClassification.REDO_CHANGE;
                CheckForMaxChangesCount(changeClassification);
                }
            }

        /// <summary>
        /// Caches a ready-made instance record under its string form, replacing any record with the
        /// same key. No event is triggered here.
        /// </summary>
        public void OnECInstanceChange(InstanceChangeRecord instanceChangeRecord)
            {
            if (m_instanceChangeEventOptions.ListenToInstanceChangeEvents)
                {
                if (m_instanceChanges.ContainsKey(instanceChangeRecord.ToString()))
                    {
                    m_instanceChanges.Remove(instanceChangeRecord.ToString());
                    }

                m_instanceChanges.Add(instanceChangeRecord.ToString(), instanceChangeRecord);

                if (DgnECRepository.Log.isSeverityEnabled(Bentley.Logging.SEVERITY.SEVERITY_DEBUG))
                    {
                    string message = "InstanceChangeEventTrigger.OnECInstanceChange: InstanceChangeRecord was added in to the cache: "
                        + instanceChangeRecord.ToString();
                    DgnECRepository.Log.debug(message);
                    }
                CheckForMaxChangesCount(ChangeClassification.NORMAL);
                }
            }

        /// <summary>
        /// Appends a ready-made relationship record and updates the last relationship change.
        /// Repeated records are all kept, and no event is triggered here.
        /// </summary>
        public void OnECRelationshipInstanceChange(RelationshipChangeRecord relationshipChangeRecord)
            {
            if (m_instanceChangeEventOptions.ListenToInstanceChangeEvents)
                {
                m_lastRelationshipChange = relationshipChangeRecord.ToString();

                m_relationshipChanges.Add(relationshipChangeRecord);

                if (DgnECRepository.Log.isSeverityEnabled(Bentley.Logging.SEVERITY.SEVERITY_DEBUG))
                    {
                    string message = "InstanceChangeEventTrigger.OnECRelationshipChange: RelationshipChangeRecord was added in to the cache: "
                        + relationshipChangeRecord.ToString();
                    DgnECRepository.Log.debug(message);
                    }
                CheckForMaxChangesCount(ChangeClassification.NORMAL);
                }
            }

        #endregion // Internal methods

        #endregion // Methods
        }
    }
