/*
 * Tracks mechanical components through element-agenda operations such as copy, move and delete,
 * and pulls related elements (joint ports, nozzles, datums) into the agenda. It also recreates
 * lines, segments and systems, together with their SYSTEM, SERVICE and UNIT links, in the active
 * repository. OnPreModifyAgenda is the entry point: a group-level call resets the group counter
 * and the caches, and each later call counts itself, opens a private read-only connection once,
 * fills _preModifyList while it is empty and drives a completion bar through shared Module1
 * globals. The Create* helpers share one find-by-value-else-clone-and-commit pattern:
 * QueryInstance searches over _connection, while commits go through BMECApi's own Connection.
 * Dispose frees both caches and closes the connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Bentley.Building.Mechanical.Components;
using Bentley.Collections;
using Bentley.DGNECPlugin;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECPlugin.Common;
using Bentley.ECSystem;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;
using Bentley.OPMS;
using Bentley.OPMS.Client;
using Bentley.Plant.Utilities;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.OPMS.Client.MSHelpers;
using USTN.Interop.UstnDotNetInterop;

namespace Bentley.Building.Mechanical.Api
{
    public partial class BMAgendaManager : IDisposable
    {
        #region Fields
        /// <summary>
        /// Becomes true on a group-level OnPreModifyAgenda call. While it is true, copy operations
        /// show progress text that includes the current group number. No code here sets it back to
        /// false.
        /// </summary>
        private Boolean _isGroupOperation = false;
        /// <summary>
        /// Snapshot of agenda components taken before modification, one entry per element that has
        /// an EC instance. OnPreModifyAgenda fills it, and FreeCache disposes and empties it at the
        /// start of each group.
        /// </summary>
        private List<BMAgendaEntry> _preModifyList;
        /// <summary>
        /// FindNozzleInstance reads this list at the same index as _preModifyList, so entry i here
        /// must be the counterpart of entry i there.
        /// </summary>
        private List<BMAgendaEntry> _postModifyList;
        /// <summary>
        /// FindJointMapEntry searches this list from the front, and FreeCache disposes and clears
        /// its entries.
        /// </summary>
        private List<BMJointMapEntry> _jointMapList;
        private ChangeSet _changeSet;
        /// <summary>
        /// Private repository connection that CreateConnection opens lazily and CloseConnection
        /// closes. QueryInstance searches through it, but every ChangeSet is committed through
        /// BMECApi's Connection instead.
        /// </summary>
        private RepositoryConnection _connection = null;
        /// <summary>
        /// Counts the non-group OnPreModifyAgenda calls since the last group call. A value of 1
        /// marks the first call, which restarts the timer and runs the early progress-bar checks;
        /// values of 2 and above 100 select later checks.
        /// </summary>
        private Int32 _groupCount = 0;
        /// <summary>
        /// HandleTargetLineCreation caches lines here by line-number string: existingHVACSystems
        /// for discipline 0, existingPipelines for 3 and existingTraylines for 6. A line number is
        /// stored once and reused for the rest of the manager's lifetime, so each line is resolved
        /// or recreated at most once.
        /// </summary>
        private Hashtable existingPipelines = new Hashtable();
        private Hashtable existingHVACSystems = new Hashtable();
        private Hashtable existingTraylines = new Hashtable();
        private Hashtable existingPipelineSegments = new Hashtable();
        private Hashtable existingHVACSystemSegments = new Hashtable();
        private Hashtable existingTraylineSegments = new Hashtable();
        #endregion

        #region BMJointMapEntry Lookup Methods
        /// <summary>
        /// Linear scan comparing InstanceId strings exactly. It returns the first match or null, so
        /// an entry is never found behind an earlier one with the same id, and the cost grows with
        /// the length of the list.
        /// </summary>
        private BMJointMapEntry FindJointMapEntry(String instanceId)
        {
            foreach (BMJointMapEntry entry in _jointMapList)
            {
                if (instanceId == entry.InstanceId)
                {
                    return entry;
                }
            }
            return null;
        }
        #endregion
        #region InstanceQuery Methods
        /// <summary>
        /// Re-reads the instance from its own class by InstanceId, selecting all properties plus
        /// every JOINT related through PORT_HAS_JOINT in the forward direction, so the returned
        /// copy carries its joint relationships. Null input returns null. A null or empty result
        /// falls back to the input instance unchanged.
        /// </summary>
        private IECInstance QueryPortRelations(IECInstance instance)
        {
            if (null == instance)
            {
                return null;
            }
            
            BMECApi ecApi = BMECApi.Instance;
            BMECInstanceManager im = BMECInstanceManager.Instance;
            ECQuery query = new ECQuery(new IECClass[] { instance.ClassDefinition });
            query.SelectClause.SelectAllProperties = true;
            query.WhereClause.Add(new ECInstanceIdExpression(new String[] { instance.InstanceId }));

            IECClass joint = im.Schema.GetClass("JOINT");
            QueryRelatedClassSpecifier jointOfPort = new QueryRelatedClassSpecifier(im.Schema, null, "PORT_HAS_JOINT",
                RelatedInstanceDirection.Forward, joint.Name);
            // Polymorphic matching lets instances of classes derived from JOINT count as related
            // joints as well.
            jointOfPort.IsRelatedPolyMorphic = true;
            RelatedInstanceSelectCriteria jointQuery = new RelatedInstanceSelectCriteria(jointOfPort, true);
            query.SelectClause.SelectedRelatedInstances.Add(jointQuery);

            // The provider filter limits the query to the Bentley.DGNECPlugin provider, so no
            // other registered provider is consulted.
            IExtendedParameters extendedParameters = ExtendedParameters.Create();
            List<string> list = new List<string>();
            list.Add("Bentley.DGNECPlugin");
            ProviderFilter.SetIn(extendedParameters, new ProviderFilter(true, list));

            QueryResults queryResults = ecApi.BMPersistenceService.ExecuteQuery(ecApi.Connection,
                query, -1, extendedParameters);

            IECInstance returnResult = instance;
            if (null != queryResults)
            {
                if (queryResults.Count > 0)
                {
                    // Only the first row is used, even when several rows match the id.
                    returnResult = queryResults.GetElement(0);
                }
                // The result set is disposed only after element 0 has been taken from it.
                queryResults.Dispose();
            }
            return returnResult;
        }
        #endregion

        #region Cache Methods
        /// <summary>
        /// Disposes and empties both caches; entries that do not implement IDisposable are simply
        /// dropped. The lists stay allocated, so the next group can refill them.
        /// FreeUnmanagedResources also calls this before it nulls the lists, so this method must
        /// run while the lists still exist.
        /// </summary>
        private void FreeCache()
        {
            foreach (BMAgendaEntry entry in _preModifyList)
            {
                IDisposable disposable = entry as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            _preModifyList.Clear();

            foreach (BMJointMapEntry entry in _jointMapList)
            {
                IDisposable disposable = entry as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            _jointMapList.Clear();
        }
        #endregion

        #region Import/Export Methods
        /// <summary>
        /// Thin wrapper that passes the instance to BMECApi.ClearOPMSData.
        /// </summary>
        private void ClearMcsData(IECInstance instance)
        {
            BMECApi ecApi = BMECApi.Instance;
            ecApi.ClearOPMSData(instance);
        }

        /// <summary>
        /// Writes the instance manager's number for the instance into NUMBER as a decimal string.
        /// For example, 42 becomes "42". The write is skipped when NUMBER is missing, when it is
        /// read-only, or when the number is 0, and in those cases the old value stays.
        /// </summary>
        private void SetTagData(IECInstance instance)
        {
            BMECApi ecApi = BMECApi.Instance;
            BMECInstanceManager im = BMECInstanceManager.Instance;
            Int32 number = im.GetNumber(instance);

            IECPropertyValue propValue = instance.GetPropertyValue("NUMBER");
            if (null != propValue && !propValue.IsReadOnly && 0 != number)
            {
                Int32 digitalDisplayValue = number;
                propValue.StringValue = digitalDisplayValue.ToString();
            }
        }

        /// <summary>
        /// Adds all the instances that are related to elements currently in the agenda and
        /// breaks the cached relationship between those instances and the elements referenced
        /// by them.
        /// </summary>
        /// <param name="agenda">Element Agenda to which the elements should be added</param>
        /// <returns>bool</returns>
        private unsafe Boolean AddRelatedObjectsToAgenda(ElementAgenda* agenda)
        {
            // Collects an entry for each agenda element whose mechanical type is not NOTBMECH,
            // holding its element ref, model ref and found instance. These entries drive the joint
            // pass below and are disposed before return.
            List<BMAgendaEntry> instanceList = new List<BMAgendaEntry>();

            BMECApi ecApi = BMECApi.Instance;
            // The agenda stores its elements as a contiguous array of EditElemHandle starting at
            // p_first. The end pointer is p_first plus elemCount handles, computed in bytes, so
            // the loop visits exactly elemCount handles and an empty agenda skips it.
            for (EditElemHandle* edit = (EditElemHandle*)agenda->p_first, endEdit = (EditElemHandle*)((Byte*)agenda->p_first +
                sizeof(EditElemHandle) * agenda->elemCount); edit < endEdit; ++edit)
            {
                if (HvacTypeEnum.NOTBMECH != Module1.mdlBMechElement_getType(ElementRefAPI.mdlElement_getElement(edit)))
                {
                    IElementRef* elemRef = ElementRefAPI.mdlElement_getRef(edit);
                    DgnModelRef* modelRef = ElementRefAPI.mdlElement_getFileAndModelRef(edit);
                    IECInstance instanceOnElem = ecApi.FindInstance(elemRef, modelRef);
                    instanceList.Add(new BMAgendaEntry(elemRef, modelRef, instanceOnElem));
                }
            }

            // Every joint whose element is outside the agenda is added here as Dropped, and they
            // are all committed together after the walk finishes.
            ChangeSet changeSet = new ChangeSet();

            Boolean bAddMore = false;

            // add any joints and port relationships
            foreach (BMAgendaEntry entry in instanceList)
            {
                // For each joint of an entry: a joint whose element ref is null is skipped along
                // with its ports. Otherwise the joint is marked Dropped when its element is not in
                // the agenda, and each related instance with an element that is not yet in the
                // agenda is appended. All lookups and adds use the entry's model ref.
                foreach (IECInstance joint in ecApi.GetAllJointInstances(entry.Instance))
                {
                    // we want all juncts unloaded from file now.
                    IElementRef* jointElem = ecApi.GetElementRef(joint);
                    if (0 != (Int32)jointElem)
                    {

                        // if not a member of current agenda, drop the joint
                        if (0 == ElementAgendaAPI.Find(agenda, jointElem, entry.ModelRef, 0, -1))
                            changeSet.Add(joint, ChangeSetElementState.Dropped);
                        // Every instance related to the joint that has an element is handled here
                        // as a port; nothing filters the results by class.
                        foreach (IECInstance port in ecApi.GetRelatedInstances(joint, null, true))
                        {
                            IElementRef* portElem = ecApi.GetElementRef(port);
                            if (0 != (Int32)portElem)
                            {
                                if (0 == ElementAgendaAPI.Find(agenda, portElem, entry.ModelRef, 0, -1))
                                {
                                    // An appended port is not scanned by this call, because the
                                    // walk covered only the original entries. The true result
                                    // tells the caller that new elements were added.
                                    ElementAgendaAPI.Add(agenda, portElem, entry.ModelRef, false);
                                    bAddMore = true;
                                }
                            }
                        }
                    }
                }
            }

            // The commit happens only when at least one joint was dropped, but the change set is
            // disposed in either case.
            if (0 < changeSet.Count)
            {
                ecApi.BMPersistenceService.CommitChangeSet(ecApi.Connection, changeSet);
            }
            changeSet.Dispose();

            // The entries exist only for the length of this call and are disposed here.
            foreach (BMAgendaEntry entry in instanceList)
            {
                IDisposable disposable = entry as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            instanceList.Clear();

            // True when at least one port was appended, false when the agenda is unchanged. A
            // caller can repeat the call until it returns false so that the new elements get the
            // same treatment.
            return bAddMore;
        }

        /// <summary>
        /// Returns the NetworkSegment whose NAME equals the instance's NAME. When none exists, it
        /// clones the instance under the placeholder id "new segment", ensures each parent network
        /// system exists through CreatePipeline, and links each parent to the clone as source. The
        /// lookup runs on _connection, so CreateConnection should already have opened it.
        /// </summary>
        private IECInstance CreateSegment(IECInstance instance)
        {
            IECInstance returnResult = QueryInstance(BMECApi.Instance.NetworkSysInfo.NetworkSegment, "NAME", instance["NAME"].StringValue);
            if (null == returnResult)
            {
                ChangeSet changeSet = new ChangeSet();

                // make new segment instance
                BMECApi ecApi = BMECApi.Instance;
                NetworkSystemInfo networkSysInfo = BMECApi.Instance.NetworkSysInfo;
                RelatedInstanceArgs args = new RelatedInstanceArgs(instance, networkSysInfo.NetworkSystem, networkSysInfo.NetworkSystemToNetworkSegmentRelation,
                    RelatedInstanceDirection.Backward);
                // The backward direction returns the parent systems, which are the sources of the
                // system-to-segment relationship.
                List<IECInstance> relatedInstances = ecApi.FindRelatedInstances(args);

                BMECInstanceManager im = BMECInstanceManager.Instance;
                returnResult = instance.Clone() as IECInstance;
                // Each clone gets the same fixed placeholder id. The New state of its ChangeSet
                // entry is what makes the commit create it.
                returnResult.InstanceId = "new segment";
                changeSet.Add(returnResult, ChangeSetElementState.New);

                // Parent System relationship
                foreach (IECInstance related in relatedInstances)
                {
                    // Each parent gets its own relationship instance, with the possibly newly
                    // created system as source and the new segment as target.
                    IECRelationshipInstance relationshipInst = ((IECRelationshipClass)im.Schema.GetClass(networkSysInfo.NetworkSystemToNetworkSegmentRelation)).CreateInstance()
                        as IECRelationshipInstance;

                    // CreatePipeline commits a missing system on its own ChangeSet before this
                    // method commits, so the source already exists when the link is stored.
                    IECInstance pipeline = CreatePipeline(related);
                    relationshipInst.Source = pipeline;

                    relationshipInst.Target = returnResult;
                    changeSet.Add(relationshipInst, ChangeSetElementState.New);
                }
                // One commit stores the segment clone and all its parent links together.
                ecApi.BMPersistenceService.CommitChangeSet(ecApi.Connection, changeSet);
                changeSet.Dispose();
            }
            return returnResult;
        }

        /// <summary>
        /// Generic find-or-create keyed by class name and NAME. An existing instance with that NAME
        /// is returned as is. Otherwise a clone is committed on its own ChangeSet, so a later call
        /// for the same NAME returns the stored instance, as long as QueryInstance can see it.
        /// </summary>
        private IECInstance CreateInstance(IECInstance instance)
        {
            IECInstance returnResult = QueryInstance(instance.ClassDefinition.Name, "NAME", instance["NAME"].StringValue);
            if (null == returnResult)
            {
                ChangeSet changeSet = new ChangeSet();

                returnResult = instance.Clone() as IECInstance;
                returnResult.InstanceId = "new instance";
                changeSet.Add(returnResult, ChangeSetElementState.New);
                BMECApi ecApi = BMECApi.Instance;
                ecApi.BMPersistenceService.CommitChangeSet(ecApi.Connection, changeSet);
                changeSet.Dispose();
            }
            return returnResult;
        }
        /// <summary>
        /// Find-or-create for a network system, keyed by NAME. When none exists, it clones the
        /// instance as "new pipeline" and recreates its SYSTEM, SERVICE and UNIT parent links. Each
        /// parent first goes through CreateInstance, which commits it on its own ChangeSet, so
        /// sources exist before the single final commit of the clone and its links.
        /// </summary>
        private IECInstance CreatePipeline(IECInstance instance)
        {
            BMECApi ecApi = BMECApi.Instance;
            IECInstance returnResult = QueryInstance(ecApi.NetworkSysInfo.NetworkSystem, "NAME", instance["NAME"].StringValue);
            if (null == returnResult)
            {
                ChangeSet changeSet = new ChangeSet();
                // Backward direction fetches the owning items, which are the relationship sources
                // pointing at this named item.
                RelatedInstanceArgs args = new RelatedInstanceArgs(instance, "SYSTEM", "SYSTEM_HAS_NAMED_ITEM", RelatedInstanceDirection.Backward);
                RelatedInstanceArgs argsForService = new RelatedInstanceArgs(instance, "SERVICE", "SERVICE_IS_RELATED_TO_NAMED_ITEM", RelatedInstanceDirection.Backward);
                RelatedInstanceArgs argsForUnit = new RelatedInstanceArgs(instance, "UNIT", "UNIT_HAS_NAMED_ITEM", RelatedInstanceDirection.Backward);
                List<IECInstance> systemRelatedInstances = ecApi.FindRelatedInstances(args);
                List<IECInstance> serviceRelatedInstances = ecApi.FindRelatedInstances(argsForService);
                List<IECInstance> unitRelatedInstances = ecApi.FindRelatedInstances(argsForUnit);

                // make new Pipeline instance
                BMECInstanceManager im = ecApi.InstanceManager;
                returnResult = instance.Clone() as IECInstance;
                returnResult.InstanceId = "new pipeline";
                changeSet.Add(returnResult, ChangeSetElementState.New);

                // Parent System relationship
                foreach (IECInstance related in systemRelatedInstances)
                {
                    // Only items whose class name is exactly SYSTEM are linked; an item of any
                    // other class, including a derived one, is skipped. The SERVICE and UNIT loops
                    // below apply the same exact-name check.
                    if ("SYSTEM" == related.ClassDefinition.Name)
                    {
                        IECRelationshipInstance relationshipInst = ((IECRelationshipClass)im.Schema.GetClass("SYSTEM_HAS_NAMED_ITEM")).CreateInstance()
                            as IECRelationshipInstance;
                        IECInstance queriedSystemRelated = CreateInstance(related);
                        relationshipInst.Source = queriedSystemRelated;

                        relationshipInst.Target = returnResult;
                        changeSet.Add(relationshipInst, ChangeSetElementState.New);
                    }
                }

                // Service of Pipeline
                foreach (IECInstance related in serviceRelatedInstances)
                {
                    if ("SERVICE" == related.ClassDefinition.Name)
                    {
                        IECRelationshipInstance relationshipInst = ((IECRelationshipClass)im.Schema.GetClass("SERVICE_IS_RELATED_TO_NAMED_ITEM"))
                            .CreateInstance() as IECRelationshipInstance;
                        IECInstance queriedServiceRelated = CreateInstance(related);
                        relationshipInst.Source = queriedServiceRelated;

                        relationshipInst.Target = returnResult;
                        changeSet.Add(relationshipInst, ChangeSetElementState.New);
                    }
                }

                // Unit of Pipeline
                foreach (IECInstance related in unitRelatedInstances)
                {
                    if ("UNIT" == related.ClassDefinition.Name)
                    {
                        IECRelationshipInstance relationshipInst = ((IECRelationshipClass)im.Schema.GetClass("UNIT_HAS_NAMED_ITEM"))
                            .CreateInstance() as IECRelationshipInstance;
                        IECInstance queriedUnitRelated = CreateInstance(related);
                        relationshipInst.Source = queriedUnitRelated;

                        relationshipInst.Target = returnResult;
                        changeSet.Add(relationshipInst, ChangeSetElementState.New);
                    }
                }
                // The clone and every relationship built above are committed together. The parents
                // were committed earlier by CreateInstance.
                ecApi.BMPersistenceService.CommitChangeSet(ecApi.Connection, changeSet);
                changeSet.Dispose();
            }
            return returnResult;
        }

		/// <summary>
		/// Returns the first instance that FindInstances finds on _connection, or null when there
		/// is none. When several instances share the value, whichever the query lists first wins.
		/// </summary>
		private IECInstance QueryInstance(String className, String propertyName, String propertyValue)
		{
			ECInstanceList findLine = BMECApi.Instance.FindInstances(_connection, className, propertyName, propertyValue);
			return (0 == findLine.Count) ? null : findLine[0];
		}

        /// <summary>
        /// Create a connection to the repository
        /// </summary>
		private void CreateConnection()
		{
			// Opens the connection once, and later calls reuse it. The options make it read-only
			// (AllowEditing false) and turn off change notifications. They also include attached
			// reference models and set component-type discovery to IdentifierCode.
			if (null == _connection)
			{
				BMECApi ecApi = BMECApi.Instance;
				String connectionStr = ECRepositoryConnectionHelper.BuildLocation("", "");
				RepositoryConnectionService repositoryConnectionService = ecApi.BMRepositoryConnectionService;
				ECSession session = ecApi.Session;
				DgnECConnectionOptions options = new DgnECConnectionOptions();
				options.DiscoverComponentTypes = DiscoverComponentTypesOptions.IdentifierCode;
				options.PropertyEnablerSearchSupport = PropertyEnablerSearchSupportOptions.Supported;
				// With attached reference models in scope, QueryInstance can also match instances
				// that come from references, not only the active model.
				options.ReferenceModelScope = ReferenceModelScopeOptions.AttachedReferenceModels;
				options.ChangeNotifications = false;
				options.AllowEditing = false;

				_connection = repositoryConnectionService.Open(session, "Bentley.DGNECPlugin", connectionStr, options.ConnectionInfoObject, null);
				// Tags the new connection with the extended-data key BMAgendaManagerConnection set
				// to 1.
				_connection.ExtendedDataValueSetter.Add("BMAgendaManagerConnection", 1);
			}
		}

        /// <summary>
        /// Close the connection to the repository
        /// </summary>
        private void CloseConnection()
        {
            // Does nothing when no connection is open. Setting the field back to null lets a later
            // CreateConnection open a fresh connection.
            if (null != _connection)
            {
                BMECApi ecApi = BMECApi.Instance;
                ecApi.BMRepositoryConnectionService.Close(_connection, null);
                _connection = null;
            }
        }

        /// <summary>
        /// Finds the nozzles associated with the given piece of equipment and adds them to the agenda.
        /// </summary>
        /// <param name="equipment">
        /// Equipment whose nozzles need to be added
        /// </param>
        private unsafe Boolean AddNozzles(ElementAgenda* agenda, EditElemHandle* equipment)
        {
            // Appends to the agenda, under the equipment's model ref, each nozzle related through
            // EQUIPMENT_HAS_NOZZLE that has an element and is not already in the agenda. Returns
            // true when at least one Add returned a non-null result. Returns false when the
            // equipment has no queried instance or nothing was added.
            BMECApi ecApi = BMECApi.Instance;
            DgnModelRef* modelRef = ElementRefAPI.mdlElement_getFileAndModelRef(equipment);
            IECInstance equipInstance = ecApi.FindQueriedInstance(ElementRefAPI.mdlElement_getRef(equipment), modelRef);
            if (null == equipInstance)
            {
                return false;
            }

            RelatedInstanceArgs args = new RelatedInstanceArgs(equipInstance, "NOZZLE", "EQUIPMENT_HAS_NOZZLE", RelatedInstanceDirection.Forward);
            List<IECInstance> nozzleList = ecApi.FindRelatedInstances(args);

            Boolean bStatus = false;
            foreach (IECInstance nozzle in nozzleList)
            {
                IElementRef* nozzleE = ecApi.GetElementRef(nozzle);
                if (0 != (Int32)nozzleE)
                {
					// if member of current agenda, don't need to add
					if (0 == ElementAgendaAPI.Find(agenda, nozzleE, modelRef, 0, -1))
					{
                        if (0 != (Int32)ElementAgendaAPI.Add(agenda, nozzleE, modelRef, false))
                        {
                            bStatus = true;
                        }
                    }
                    // Each nozzle that has an element is disposed after its check, whether or not
                    // it was added; a nozzle without an element is left alone.
                    IDisposable disposableNozzle = (object)nozzle as IDisposable;
                    if (disposableNozzle != null)
                    {
                        disposableNozzle.Dispose();
                    }
                }
            }
            // The list, the argument object and the equipment instance are then disposed in turn,
            // each only if it implements IDisposable.
            nozzleList.Clear();
            IDisposable disposable = (object)nozzleList as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            disposable = (object)args as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            disposable = (object)equipInstance as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            return bStatus;
        }

        /// <summary>
        /// Finds the datums associated with the given piece of equipment and adds them to the agenda.
        /// </summary>
        /// <param name="equipment">
        /// Equipment whose datums need to be added
        /// </param>
        private unsafe Boolean AddDatums(ElementAgenda* agenda, EditElemHandle* equipment)
        {
            // Same steps as AddNozzles, but for EQUIPMENT_DATUM instances related through
            // EQUIPMENT_HAS_DATUM. Returns true only when at least one datum element was newly
            // added to the agenda.
            BMECApi ecApi = BMECApi.Instance;
            DgnModelRef* modelRef = ElementRefAPI.mdlElement_getFileAndModelRef(equipment);
            IECInstance equipInstance = ecApi.FindQueriedInstance(ElementRefAPI.mdlElement_getRef(equipment), modelRef);
            if (null == equipInstance)
            {
                return false;
            }

            RelatedInstanceArgs args = new RelatedInstanceArgs(equipInstance, "EQUIPMENT_DATUM", "EQUIPMENT_HAS_DATUM", RelatedInstanceDirection.Forward);
            List<IECInstance> datumList = ecApi.FindRelatedInstances(args);

            Boolean bStatus = false;
            foreach (IECInstance datum in datumList)
            {
                IElementRef* datumE = ecApi.GetElementRef(datum);
                if (0 != (Int32)datumE)
                {
					// if member of current agenda, don't need to add
					if (0 == ElementAgendaAPI.Find(agenda, datumE, modelRef, 0, -1))
					{
                        if (0 != (Int32)ElementAgendaAPI.Add(agenda, datumE, modelRef, false))
                        {
                            bStatus = true;
                        }
                    }
                    // Each datum that has an element is disposed whether or not it was added;
                    // afterwards the list, the arguments and the equipment instance are disposed
                    // if they can be.
                    IDisposable disposableDatum = (object)datum as IDisposable;
                    if (disposableDatum != null)
                    {
                        disposableDatum.Dispose();
                    }
                }
            }
            datumList.Clear();
            IDisposable disposable = (object)datumList as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            disposable = (object)args as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            disposable = (object)equipInstance as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            return bStatus;
        }

        /// <summary>
        /// Maps a pre-modify instance to its post-modify counterpart by position. The index of the
        /// first _preModifyList entry with the same InstanceId picks the _postModifyList entry; for
        /// example, a match at index 2 returns _postModifyList[2].Instance. Returns null when no id
        /// matches.
        /// </summary>
        private IECInstance FindNozzleInstance(IECInstance preAgendaInstance)
        {
            BMECApi ecApi = BMECApi.Instance;
            Int32 i = 0;
            foreach (BMAgendaEntry entry in _preModifyList)
            {
                if (entry.Instance.InstanceId == preAgendaInstance.InstanceId)
                {
                    return _postModifyList[i].Instance;
                }
                ++i;
            }
            return null;
        }

        /// <summary>
        /// Decides whether a support has an embedding-related instance whose element appears
        /// elsewhere in the agenda. A related element that is not a support counts at once. A
        /// related support counts only when, checked recursively, it reaches such an element
        /// itself. Returns false for a null handle or a null related list.
        /// </summary>
        private unsafe Boolean IsSupportParentInAgenda(EditElemHandle* SupportElemHandeP, ElementAgenda* agenda)
        {
            if (0 == (Int32)SupportElemHandeP)
                return false;

            DgnModelRef* modelRefP = ElementRefAPI.mdlElement_getFileAndModelRef(SupportElemHandeP);
            IElementRef* elemRefP = ElementRefAPI.mdlElement_getRef(SupportElemHandeP);
            BMECApi ecApi = BMECApi.Instance;
            IECInstance instance = ecApi.FindInstance(elemRefP, modelRefP);
            Boolean isSupportParentInAgenda = false;

            EditElemHandle* eehp = (EditElemHandle*)agenda->p_first;
            // Agenda bounds are computed as in OnPreModifyAgenda, as elemCount contiguous handles
            // starting at p_first.
            EditElemHandle* endEehp = (EditElemHandle*)((Byte*)agenda->p_first + sizeof(EditElemHandle) * agenda->elemCount);

            // Embedding-strength relationships are the only ones followed when looking for the
            // support's parent.
            ECInstanceList ecInstListP = ecApi.GetRelatedInstancesByStrength(instance, null, Bentley.ECObjects.Schema.StrengthType.Embedding, false);

            if (null == ecInstListP)
                return false;

            foreach (IECInstance tempInstance in ecInstListP)
            {
                IElementRef*  relatedElemRefP = ecApi.GetElementRef(tempInstance);
                if (0 == (Int32)relatedElemRefP)
                    continue;

                // Scans the agenda for a handle other than the support itself that has the same
                // element ref. When there is no match the loop stops at endEehp.
                EditElemHandle* eehCheckp = eehp;
                for (; eehCheckp < endEehp; ++eehCheckp)
                {
                    if (eehCheckp != SupportElemHandeP && relatedElemRefP == ElementRefAPI.mdlElement_getRef(eehCheckp))
                        break;
                }

                // A pointer that stopped before endEehp means the related element is in the
                // agenda.
                if (eehCheckp < endEehp)
                {
                    if (HvacTypeEnum.HVAC_SUPPORT == Module1.mdlBMechElement_getType(ElementRefAPI.mdlElement_getElement(eehCheckp)))
                    {
                        // Every related instance is checked even after a match is found, so the
                        // result is true if any of them qualifies.
                        if (IsSupportParentInAgenda(eehCheckp, agenda))
                            isSupportParentInAgenda = true;
                    }
                    else
                        isSupportParentInAgenda = true;
                }
            }

            return isSupportParentInAgenda;
        }

        /// <summary>
        /// For disciplines 0, 3 and 6, walks from the component to its segment through the
        /// component relationship, then to the line through the line relationship, using fully
        /// loaded instances. Returns false when either link is missing. A null instance or any
        /// other discipline returns true with an empty name.
        /// </summary>
        private Boolean IsLineInformationAvailable(IECInstance instance, UInt16 discipline, ref String strLineName)
        {
            // The name is cleared first, so each early return leaves it empty or set to a NAME
            // that was found before the return.
            strLineName = string.Empty;
            if (null == instance)
            {
                return true;
            }

            BMECApi ecApi = BMECApi.Instance;
            String lineRelationshipName = null;
            String componentRelationshipName = null;
            switch (discipline)
            {
                case 0: // HVAC
                    lineRelationshipName = "HVACSYSTEM_HAS_SEGMENT";
                    componentRelationshipName = "SEGMENT_HAS_HVAC_COMPONENT";
                    break;
                case 3: // piping
                    lineRelationshipName = "PIPELINE_HAS_SEGMENT";
                    componentRelationshipName = "SEGMENT_HAS_PIPING_COMPONENT";
                    break;
                case 6: // raceway
                    lineRelationshipName = "TRAYLINE_HAS_SEGMENT";
                    componentRelationshipName = "SEGMENT_HAS_TRAY_COMPONENT";
                    break;
            }
            if (!String.IsNullOrEmpty(lineRelationshipName) && !String.IsNullOrEmpty(componentRelationshipName))
            {
                // Relationships are read from the fully loaded copy returned here, which then
                // replaces the parameter.
                instance = ecApi.FindAllInformationOnInstance(instance);

                IECInstance segment = null;
                IECInstance line = null;

                // first, get segment
                foreach (IECRelationshipInstance relation in instance.GetRelationshipInstances())
                {
                    // The first relationship of the matching class wins, and its Source is taken
                    // as the segment.
                    if (componentRelationshipName == relation.ClassDefinition.Name)
                    {
                        segment = relation.Source;
                        break;
                    }
                }

                if (null == segment)
                {
                    return false;
                }

                // The name is set as soon as a segment is found, so a false return caused by a
                // missing line still reports the segment's NAME.
                strLineName = BMECApi.GetStringProperty(segment, "NAME");
                segment = ecApi.FindAllInformationOnInstance(segment);

                // now get the line that contains it
                foreach (IECRelationshipInstance relation in segment.GetRelationshipInstances())
                {
                    if (lineRelationshipName == relation.ClassDefinition.Name)
                    {
                        line = relation.Source;
                        break;
                    }
                }
                if (null == line)
                {
                    return false;
                }

                strLineName = BMECApi.GetStringProperty(segment, "NAME");
                return true;
            }
            return true;
        }

        /// <summary>
        /// Same find-or-create as CreatePipeline, keyed by NAME in the NetworkSystem class. A
        /// missing system is cloned as "new HVACSystem", its SYSTEM, SERVICE and UNIT parents are
        /// ensured through CreateInstance, and everything else is committed in one ChangeSet.
        /// </summary>
        private IECInstance CreateHVACSystem(IECInstance instance)
        {
            // Create new HVAC Instance
            BMECApi ecApi = BMECApi.Instance;
            IECInstance hvacSystem = QueryInstance(ecApi.NetworkSysInfo.NetworkSystem, "NAME", instance["NAME"].StringValue);
            if (null == hvacSystem)
            {
                ChangeSet changeSet = new ChangeSet();
                RelatedInstanceArgs args = new RelatedInstanceArgs(instance, "SYSTEM", "SYSTEM_HAS_NAMED_ITEM", RelatedInstanceDirection.Backward);
                RelatedInstanceArgs argsForService = new RelatedInstanceArgs(instance, "SERVICE", "SERVICE_IS_RELATED_TO_NAMED_ITEM", RelatedInstanceDirection.Backward);
                RelatedInstanceArgs argsForUnit = new RelatedInstanceArgs(instance, "UNIT", "UNIT_HAS_NAMED_ITEM", RelatedInstanceDirection.Backward);
                List<IECInstance> systemRelatedInstances = ecApi.FindRelatedInstances(args);
                List<IECInstance> serviceRelatedInstances = ecApi.FindRelatedInstances(argsForService);
                List<IECInstance> unitRelatedInstances = ecApi.FindRelatedInstances(argsForUnit);

                // make new HVACSystem instance
                BMECInstanceManager im = ecApi.InstanceManager;
                hvacSystem = instance.Clone() as IECInstance;
                hvacSystem.InstanceId = "new HVACSystem";
                changeSet.Add(hvacSystem, ChangeSetElementState.New);

                // Parent System relationship
                foreach (IECInstance related in systemRelatedInstances)
                {
                    if ("SYSTEM" == related.ClassDefinition.Name)
                    {
                        IECRelationshipInstance systemRelationshipInst = ((IECRelationshipClass)im.Schema.GetClass("SYSTEM_HAS_NAMED_ITEM")).CreateInstance()
                            as IECRelationshipInstance;
                        IECInstance queriedSystemRelated = CreateInstance(related);
                        systemRelationshipInst.Source = queriedSystemRelated;

                        systemRelationshipInst.Target = hvacSystem;
                        changeSet.Add(systemRelationshipInst, ChangeSetElementState.New);
                    }
                }

                // Service of HVACSystem
                foreach (IECInstance related in serviceRelatedInstances)
                {
                    if ("SERVICE" == related.ClassDefinition.Name)
                    {
                        IECRelationshipInstance serviceRelationshipInst = ((IECRelationshipClass)im.Schema.GetClass("SERVICE_IS_RELATED_TO_NAMED_ITEM"))
                            .CreateInstance() as IECRelationshipInstance;
                        IECInstance queriedServiceRelated = CreateInstance(related);
                        serviceRelationshipInst.Source = queriedServiceRelated;

                        serviceRelationshipInst.Target = hvacSystem;
                        changeSet.Add(serviceRelationshipInst, ChangeSetElementState.New);
                    }
                }

                // Unit of HVACSystem
                foreach (IECInstance related in unitRelatedInstances)
                {
                    if ("UNIT" == related.ClassDefinition.Name)
                    {
                        IECRelationshipInstance unitRelationshipInst = ((IECRelationshipClass)im.Schema.GetClass("UNIT_HAS_NAMED_ITEM"))
                            .CreateInstance() as IECRelationshipInstance;
                        IECInstance queriedUnitRelated = CreateInstance(related);
                        unitRelationshipInst.Source = queriedUnitRelated;

                        unitRelationshipInst.Target = hvacSystem;
                        changeSet.Add(unitRelationshipInst, ChangeSetElementState.New);
                    }
                }
                ecApi.BMPersistenceService.CommitChangeSet(ecApi.Connection, changeSet);
                changeSet.Dispose();
            }
            return hvacSystem;
        }

        /// <summary>
        /// Same find-or-create as CreatePipeline and CreateHVACSystem, but the clone receives the
        /// placeholder id "new Trayline".
        /// </summary>
        private IECInstance CreateTrayline(IECInstance instance)
        {
            // Create new Trayline Instance
            BMECApi ecApi = BMECApi.Instance;
            IECInstance trayline = QueryInstance(ecApi.NetworkSysInfo.NetworkSystem, "NAME", instance["NAME"].StringValue);
            if (null == trayline)
            {
                ChangeSet changeSet = new ChangeSet();
                RelatedInstanceArgs args = new RelatedInstanceArgs(instance, "SYSTEM", "SYSTEM_HAS_NAMED_ITEM", RelatedInstanceDirection.Backward);
                RelatedInstanceArgs argsForService = new RelatedInstanceArgs(instance, "SERVICE", "SERVICE_IS_RELATED_TO_NAMED_ITEM", RelatedInstanceDirection.Backward);
                RelatedInstanceArgs argsForUnit = new RelatedInstanceArgs(instance, "UNIT", "UNIT_HAS_NAMED_ITEM", RelatedInstanceDirection.Backward);
                List<IECInstance> systemRelatedInstances = ecApi.FindRelatedInstances(args);
                List<IECInstance> serviceRelatedInstances = ecApi.FindRelatedInstances(argsForService);
                List<IECInstance> unitRelatedInstances = ecApi.FindRelatedInstances(argsForUnit);

                // make new Trayline instance
                BMECInstanceManager im = ecApi.InstanceManager;
                trayline = instance.Clone() as IECInstance;
                trayline.InstanceId = "new Trayline";
                changeSet.Add(trayline, ChangeSetElementState.New);

                // Parent System relationship
                foreach (IECInstance related in systemRelatedInstances)
                {
                    if ("SYSTEM" == related.ClassDefinition.Name)
                    {
                        IECRelationshipInstance systemRelationshipInst = ((IECRelationshipClass)im.Schema.GetClass("SYSTEM_HAS_NAMED_ITEM")).CreateInstance()
                            as IECRelationshipInstance;
                        IECInstance queriedSystemRelated = CreateInstance(related);
                        systemRelationshipInst.Source = queriedSystemRelated;

                        systemRelationshipInst.Target = trayline;
                        changeSet.Add(systemRelationshipInst, ChangeSetElementState.New);
                    }
                }

                // Service of Trayline
                foreach (IECInstance related in serviceRelatedInstances)
                {
                    if ("SERVICE" == related.ClassDefinition.Name)
                    {
                        IECRelationshipInstance serviceRelationshipInst = ((IECRelationshipClass)im.Schema.GetClass("SERVICE_IS_RELATED_TO_NAMED_ITEM"))
                            .CreateInstance() as IECRelationshipInstance;
                        IECInstance queriedServiceRelated = CreateInstance(related);
                        serviceRelationshipInst.Source = queriedServiceRelated;

                        serviceRelationshipInst.Target = trayline;
                        changeSet.Add(serviceRelationshipInst, ChangeSetElementState.New);
                    }
                }

                // Unit of Trayline
                foreach (IECInstance related in unitRelatedInstances)
                {
                    if ("UNIT" == related.ClassDefinition.Name)
                    {
                        IECRelationshipInstance unitRelationshipInst = ((IECRelationshipClass)im.Schema.GetClass("UNIT_HAS_NAMED_ITEM"))
                            .CreateInstance() as IECRelationshipInstance;
                        IECInstance queriedUnitRelated = CreateInstance(related);
                        unitRelationshipInst.Source = queriedUnitRelated;

                        unitRelationshipInst.Target = trayline;
                        changeSet.Add(unitRelationshipInst, ChangeSetElementState.New);
                    }
                }
                ecApi.BMPersistenceService.CommitChangeSet(ecApi.Connection, changeSet);
                changeSet.Dispose();
            }
            return trayline;
        }
        #endregion

        #region Line/Segment Creation Methods
        /// <summary>
        /// Makes sure the component's line number maps to a line usable in the active file, caching
        /// one line per number in the discipline's table. On a miss it walks from component to
        /// segment to line. A line from a referenced model is recreated by
        /// CreateLineFromReferencedFile, a line that is referenced out is recreated by
        /// CreateReferencedOutLine, and any other line is stored as found.
        /// </summary>
        private void HandleTargetLineCreation(UInt16 discipline, IECInstance ecInstance)
        {
            BMECApi ecApi = BMECApi.Instance;
            Hashtable table = null;
            String lineNumberPropertyName = null;
            String lineRelationshipName = null;
            String componentRelationshipName = null;
            switch (discipline)
            {
                case 0: // HVAC
                    table = existingHVACSystems;
                    lineNumberPropertyName = "HVAC_IDENTIFICATION_CODE";
                    lineRelationshipName = "HVACSYSTEM_HAS_SEGMENT";
                    componentRelationshipName = "SEGMENT_HAS_HVAC_COMPONENT";
                    break;
                case 3: // piping
                    table = existingPipelines;
                    lineNumberPropertyName = "LINENUMBER";
                    lineRelationshipName = "PIPELINE_HAS_SEGMENT";
                    componentRelationshipName = "SEGMENT_HAS_PIPING_COMPONENT";
                    break;
                case 6: // raceway
                    table = existingTraylines;
                    lineNumberPropertyName = "TRAY_NUMBER";
                    lineRelationshipName = "TRAYLINE_HAS_SEGMENT";
                    componentRelationshipName = "SEGMENT_HAS_TRAY_COMPONENT";
                    break;
            }

            // Disciplines other than 0, 3 and 6 leave the table null and return without doing
            // anything.
            if (null != table)
            {
                DgnUtilities dgnUtilities = DgnUtilities.GetInstance();

                ecInstance = ecApi.FindAllInformationOnInstance(ecInstance);
                IECPropertyValue lineNumberPropertyValue = ecInstance.GetPropertyValue(lineNumberPropertyName);
                // A missing or null line-number property means there is no key to cache under, so
                // nothing happens. For example, a piping component with LINENUMBER "L-100" is
                // resolved once, and the next "L-100" component finds the table entry and stops
                // here.
                if (null != lineNumberPropertyValue && !lineNumberPropertyValue.IsNull)
                {
                    IECInstance lineInstance = table[lineNumberPropertyValue.StringValue] as IECInstance;

                    if (null == lineInstance)
                    {
                        // retrieve the segment instance
                        IECInstance segmentInstance = null;
                        foreach (IECRelationshipInstance relation in ecInstance.GetRelationshipInstances())
                        {
                            if (componentRelationshipName == relation.ClassDefinition.Name)
                            {
                                segmentInstance = relation.Source;
                                break;
                            }
                        }

                        if (null != segmentInstance)
                        {
                            segmentInstance = ecApi.FindAllInformationOnInstance(segmentInstance);

                            // retrieve the line from the segment instance
                            foreach (IECRelationshipInstance relation in segmentInstance.GetRelationshipInstances())
                            {
                                if (lineRelationshipName == relation.ClassDefinition.Name)
                                {
                                    lineInstance = relation.Source;
                                    break;
                                }
                            }

                            if (null != lineInstance)
                            {
                                lineInstance = ecApi.FindAllInformationOnInstance(lineInstance);
                                // Any failure while recreating the line is written to debug output
                                // and thrown again, so the caller sees it and nothing is cached
                                // for this line number.
                                try
                                {
                                    if (ecApi.IsInstanceFromReferencedModel(lineInstance))
                                    {
                                        lineInstance = CreateLineFromReferencedFile(lineInstance);
                                    }
                                    else if (dgnUtilities.IsECInstanceReferencedOut(lineInstance))
                                    {
                                        lineInstance = CreateReferencedOutLine(lineInstance, discipline);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    System.Diagnostics.Debug.WriteLine(exc.Message);
                                    System.Diagnostics.Debug.WriteLine(exc.StackTrace);
                                    throw exc;
                                }
                                // Checks the key again before adding, because Hashtable.Add throws
                                // when the key already exists.
                                if (null == table[lineNumberPropertyValue.StringValue])
                                {
                                    table.Add(lineNumberPropertyValue.StringValue, lineInstance);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new line instead of reusing the referenced one. It picks an unused NUMBER with
        /// a TEMP suffix, makes the instance writable, clears its OPMS data, replaces NUMBER, then
        /// dispatches by discipline. The passed instance is changed in place. Returns null for a
        /// discipline other than 0, 3 or 6.
        /// </summary>
        private IECInstance CreateReferencedOutLine(IECInstance instLine, UInt16 discipline)
        {
            BMECApi ecApi = BMECApi.Instance;
            IECInstance retValue = null;

            // we are creating a referenced out transaction here. Means we are creating a new line
            // and not migrating the line from the referenced dlin so...
            // create a unique temporary Number for the line.
            String numberVal = FindUniqueNumberForLine(instLine);

            // mark this query property instance in closet that was expanded to include OPMS data as writable
            // And clear out the line's OPMS data
            instLine.IsReadOnly = false;
            ecApi.ClearOPMSData(instLine);

            // Then remove the Number property from the target's instance and
            // set the unique temporary name we got above.
            if (null != instLine.GetPropertyValue("NUMBER"))
                instLine.RemoveValue(instLine.GetPropertyValue("NUMBER"));
            // NUMBER is written through FindPropertyValue with true as the second argument.
            // FindUniqueNumberForLine uses the same form as its fallback when the plain lookup
            // returns null or an unset value.
            instLine.FindPropertyValue("NUMBER", true, false, false).StringValue = numberVal;
            switch (discipline)
            {
                case 0: // HVAC
                    retValue = CreateHVACSystem(instLine);
                    break;
                case 3: // piping
                    retValue = CreatePipeline(instLine);
                    break;
                case 6: // raceway
                    retValue = CreateTrayline(instLine);
                    break;
            }
            return retValue;
        }

        // This routine is called when the file which line in open is a reference out file of its parent index
        private IECInstance CreateLineFromReferencedFile(IECInstance instLine)
        {
            // Copies the line into the active repository through CreateInstance and reloads it. It
            // then rebuilds each relationship whose class is one of the schema's associated-item
            // relationships: the related named item is cleared of OPMS data, found or created, and
            // linked to the new line on the same side as before. The links are committed only if
            // any were made.
            IECInstance retValue = null;
            BMECApi ecApi = BMECApi.Instance;

            ArrayList associatedItems = SchemaUtilities.GetAssociatedItems(instLine.ClassDefinition);
            ArrayList namedValues = new ArrayList();
            ArrayList itemNames = new ArrayList();
            char[] cSplitByDelimiter = new char[] { '|' };

            // Each associated item string must contain '|', with the item name before it and the
            // relationship name after it, so index k in namedValues and index k in itemNames
            // describe the same pair. A string without '|' has no element 1.
            for (int index = 0; index < associatedItems.Count; index++)
            {
				String[] splitArrayList = associatedItems[index].ToString().Split(cSplitByDelimiter);  // will have two items
                namedValues.Add(splitArrayList[0]);		 // this will have the item names
                itemNames.Add(splitArrayList[1]);	 // this will have the relationship names
            }

            // mark this query property instance in closet that was expanded to include OPMS data as writable
            // and clear out the line's OPMS data
            instLine.IsReadOnly = false;
            // The instance is made writable and its OPMS data is cleared before CreateInstance
            // clones it, so the copy does not carry that data.
            ecApi.ClearOPMSData(instLine);

			retValue = CreateInstance(instLine);
			retValue = ecApi.FindAllInformationOnInstance(retValue);

            ChangeSet changeSet = new ChangeSet();
            IECInstance namItem;
            foreach (IECRelationshipInstance relationshipInstance in instLine.GetRelationshipInstances())
            {
                // IndexOf returns the first matching position, and relationships whose class is
                // not listed are skipped.
                int itemNameIndex = itemNames.IndexOf(relationshipInstance.ClassDefinition.Name);
                if (itemNameIndex >= 0)
                {
                    String relatedInstanceItemName = namedValues[itemNameIndex].ToString();

                    IECRelationshipInstance relInstance = relationshipInstance.ClassDefinition.CreateInstance() as IECRelationshipInstance;
                    // When the source's class matches the item name, the named item was the source
                    // and becomes the source again. Otherwise it was the target, and the new line
                    // takes the source side.
                    if (relationshipInstance.Source.ClassDefinition.Name == relatedInstanceItemName)
                    {
                        namItem = relationshipInstance.Source;
                        namItem.IsReadOnly = false;
                        ecApi.ClearOPMSData(namItem);
                        namItem = CreateInstance(namItem);

                        relInstance.Source = namItem;
                        relInstance.Target = retValue;
                    }
                    else
                    {
                        namItem = relationshipInstance.Target;
                        namItem.IsReadOnly = false;
                        ecApi.ClearOPMSData(namItem);
                        namItem = CreateInstance(namItem);

                        relInstance.Target = namItem;
                        relInstance.Source = retValue;
                    }
                    changeSet.Add(relInstance, ChangeSetElementState.New);
                }
            }

            // Nothing is committed when no listed relationship was found, but the change set is
            // still disposed.
            if (changeSet.Count > 0)
            {
                ecApi.BMPersistenceService.CommitChangeSet(ecApi.Connection, changeSet);
            }
            changeSet.Dispose();

            return retValue;
        }
        #endregion

        #region Support Methods
        /// <summary>
        /// Builds NUMBER plus "_TEMP", or plain "TEMP" when NUMBER is null or empty, then appends
        /// 1, 2 and so on until no instance of the class has that NUMBER. For example, with
        /// "L10_TEMP" and "L10_TEMP1" both taken, the result is "L10_TEMP2".
        /// </summary>
        private String FindUniqueNumberForLine(IECInstance ecInstance)
        {
            IECPropertyValue numberValue = ecInstance.FindPropertyValue("NUMBER", false, false, false);
            if (null == numberValue || numberValue.IsNull)
            {
                // When the plain lookup returns null or an unset value, it falls back to
                // FindPropertyValue with true as the second argument.
                numberValue = ecInstance.FindPropertyValue("NUMBER", true, false, false);
            }

            const String cTemporary = "TEMP";
            String temporary = cTemporary;
            if (!String.IsNullOrEmpty(numberValue.StringValue))
            {
                temporary = '_' + cTemporary;
            }
            string unique = numberValue.StringValue + temporary;
            int i = 1;
            // The counter starts at 1 and is post-incremented, so the first suffixed value tried
            // ends in 1.
            if (null != QueryInstance(ecInstance.ClassDefinition.Name, "NUMBER", unique))
            {
                do
                {
                    unique = numberValue.StringValue + temporary + i++.ToString();
                }
                while (null != QueryInstance(ecInstance.ClassDefinition.Name, "NUMBER", unique));
            }
            return unique;
        }

        /// <summary>
        /// Finds the joint that owns the fastener or seal through JOINT_HAS_FASTENER or
        /// JOINT_HAS_SEAL, taking the first match as source. It then checks that every joint
        /// component with element info is in the agenda. Returns false at the first component that
        /// is missing, and true when there is no owning joint or all components are present.
        /// </summary>
        private unsafe Boolean IsValidFastener(IECInstance fastener, ElementAgenda* agenda)
        {
            bool bIsValid = true;
            BMECApi ecApi = BMECApi.Instance;
            fastener = ecApi.FindAllInformationOnInstance(fastener);

            IECInstance targetJoint = null;
            foreach (IECRelationshipInstance relInstance in fastener.GetRelationshipInstances())
            {
                if (("JOINT_HAS_FASTENER" == relInstance.ClassDefinition.Name) || ("JOINT_HAS_SEAL" == relInstance.ClassDefinition.Name))
                {
                    targetJoint = relInstance.Source;
                    break;
                }
            }

            if (null == targetJoint)
            {
                return bIsValid;
            }

            foreach (IECInstance jointComponent in ecApi.FindJointComponents(targetJoint))
            {
                DgnModelRef* modelRef;
                IElementRef* elemRef;
                String disabledStr;
                // Components for which GetElementRefInfo returns false are ignored and cannot make
                // the fastener invalid.
                if (true == ecApi.GetElementRefInfo(out modelRef, out elemRef, out disabledStr, jointComponent))
                {
                    if ((0 == (Int32)ElementAgendaAPI.Find(agenda, elemRef, modelRef, 0, -1)))
                    {
                        bIsValid = false;
                        break;
                    }
                }
            }

            return bIsValid;
        }
        #endregion

        #region Lifetime Methods
        /// <summary>
        /// Only the pre-modify and joint-map lists are allocated here. The repository connection
        /// opens lazily on the first non-group OnPreModifyAgenda call.
        /// </summary>
        public BMAgendaManager()
        {
            _preModifyList = new List<BMAgendaEntry>();
            _jointMapList = new List<BMJointMapEntry>();
        }

        /// <summary>
        /// Runs in a fixed order: FreeCache first disposes the entries while the lists still exist,
        /// then the lists are nulled, then the connection is closed. Because the lists are null
        /// afterwards, the manager must not be used again after Dispose.
        /// </summary>
        private void FreeUnmanagedResources()
        {
            FreeCache();
            IDisposable disposable;
            disposable = _preModifyList as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            _preModifyList = null;

            disposable = _jointMapList as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            _jointMapList = null;
            CloseConnection();
        }

        /// <summary>
        /// Work is done only when the argument is true, which is the managed disposal path used by
        /// Dispose.
        /// </summary>
        protected virtual void Dispose(Boolean d)
        {
            if (d)
            {
                FreeUnmanagedResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime that finalization is no longer needed for this object once
            // disposal has run.
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// A group call only resets state: it sets the flag, zeroes the counter and frees the
        /// cache. Every other call increments _groupCount, ensures the connection, picks the
        /// progress text, may open the completion bar, fills _preModifyList while it is empty, and
        /// then updates the bar. It returns early when no bar could be opened.
        /// </summary>
        public unsafe void OnPreModifyAgenda(ElementAgenda* agenda, AgendaOperation opType, AgendaModify modify, Boolean isGroupOperation)
        {
            if (isGroupOperation)
            {
                _isGroupOperation = true;
                _groupCount = 0;
                FreeCache();
            }
            else
            {
                ++_groupCount;
                BMECApi ecApi = BMECApi.Instance;

                // Agenda bounds, as elemCount contiguous EditElemHandle entries starting at
                // p_first.
                EditElemHandle* eehp = (EditElemHandle*)agenda->p_first;
                EditElemHandle* endEehp = (EditElemHandle*)((Byte*)agenda->p_first + sizeof(EditElemHandle) * agenda->elemCount);

                CreateConnection();

                String progressBarString;

                long elementCount = agenda->elemCount;
                // The first call after a reset records the start clock and sets the bar threshold
                // to 15000 clock units.
                if (1 == _groupCount)
                {
                    Module1.gl_startTime = Mdl.clock();
                    Module1.gl_clocksPerBarUpdate = 15000;
                }

                if (AgendaModify.Copy == modify)
                {
                    if (_isGroupOperation)
                    {
                        // The localized format string receives _groupCount, so each group's copy
                        // shows its own number.
                        progressBarString = String.Format(ecApi.GetLocalizedString("Copying_Components_By_Group"), _groupCount);
                    }
                    else
                    {
                        progressBarString = ecApi.GetLocalizedString("Copying_Components");
                    }
                }
                else
                {
                    progressBarString = ecApi.GetLocalizedString("Moving_Components");
                }

                // The bar opens at once on the first call when the agenda has more than 30
                // elements, or on any call after the elapsed clock exceeds the threshold. For
                // example, 31 elements open it immediately, while 30 wait for the later checks.
                // Once the bar is open, the threshold drops to 500 and the timer restarts.
                if (   (1 == _groupCount && elementCount > 30)
                    || ((Mdl.clock() - Module1.gl_startTime) > Module1.gl_clocksPerBarUpdate))
                {
                    // The text is copied to unmanaged ANSI memory for the native call and freed as
                    // soon as the open call returns.
                    IntPtr intPtrForString = Marshal.StringToHGlobalAnsi(progressBarString);
                    Module1.gl_bar = Mdl.mdlDialog_completionBarOpen((SByte*)intPtrForString.ToPointer());
                    Marshal.FreeHGlobal(intPtrForString);

                    Module1.gl_clocksPerBarUpdate = 500;
                    Module1.gl_startTime = Mdl.clock();
                }

                // Filled only while empty, so after a call that caches entries, later calls in the
                // same group leave the snapshot alone.
                if (0 == _preModifyList.Count)
                {
                    // Object collection is switched on for the scan and cleaned after each cached
                    // entry, then switched off once the scan ends.
                    ecApi.CollectBMECObjects = true;
                    for (; eehp < endEehp; ++eehp)
                    {
                        IElementRef* elemRef = ElementRefAPI.mdlElement_getRef(eehp);
                        DgnModelRef* modelRef = ElementRefAPI.mdlElement_getFileAndModelRef(eehp);
                        IECInstance instance;
                        // Handles with a null element ref are skipped, and so is any element
                        // without an instance.
                        if (0 != (Int32)elemRef)
                        {
                            instance = ecApi.FindInstance(elemRef, modelRef);
                            // Delete operations cache nothing. For other operations, the symbology
                            // of reference components is updated before the instance is fully
                            // loaded and stored.
                            if (null != instance && (AgendaOperation.Delete != opType))
                            {
                                UpdateSymbologyForRefComponents(modify, eehp, instance);
                                instance = ecApi.FindAllInformationOnInstance(instance);
                                _preModifyList.Add(new BMAgendaEntry(elemRef, modelRef, instance));
                                ecApi.CleanBMECObjectCollection();
                            }
                        }
                    }
                    ecApi.CollectBMECObjects = false;
                }
                // When no bar is open, the first call opens one after elapsed/1000 exceeds 1, and
                // only when this is not a group operation. Integer division matters here: an
                // elapsed value of 1999 gives 1 and does not open the bar, while 2000 gives 2 and
                // does. The second call needs a quotient above 2, and calls beyond 100 use the
                // threshold.
                if (0 == (Int32)Module1.gl_bar)
                {
                    if (_groupCount == 1 && !_isGroupOperation &&
                        ((Mdl.clock() - Module1.gl_startTime) / 1000) > 1)
                    {
                        IntPtr intPtrForString = Marshal.StringToHGlobalAnsi(progressBarString);
                        Module1.gl_bar = Mdl.mdlDialog_completionBarOpen((SByte*)intPtrForString.ToPointer());
                        Marshal.FreeHGlobal(intPtrForString);
                    }
                    else if (_groupCount == 2 && ((Mdl.clock() - Module1.gl_startTime) / 1000) > 2)
                    {
                        IntPtr intPtrForString = Marshal.StringToHGlobalAnsi(progressBarString);
                        Module1.gl_bar = Mdl.mdlDialog_completionBarOpen((SByte*)intPtrForString.ToPointer());
                        Marshal.FreeHGlobal(intPtrForString);
                    }
                    else if (_groupCount > 100 && (Mdl.clock() - Module1.gl_startTime) > Module1.gl_clocksPerBarUpdate)
                    {
                        IntPtr intPtrForString = Marshal.StringToHGlobalAnsi(progressBarString);
                        Module1.gl_bar = Mdl.mdlDialog_completionBarOpen((SByte*)intPtrForString.ToPointer());
                        Marshal.FreeHGlobal(intPtrForString);

                        Module1.gl_clocksPerBarUpdate = 500;
                        Module1.gl_startTime = Mdl.clock();
                    }

                    // If still no bar handle exists, the call returns without updating anything.
                    if (0 == (Int32)Module1.gl_bar)
                    {
                        return;
                    }
                }
                // Reached only when a bar handle exists; it advances the shared bar held in
                // Module1.gl_bar.
                Mdl.mdlDialog_completionBarUpdate(Module1.gl_bar, 0, 20);
            }

            return;
        }
    }
}
