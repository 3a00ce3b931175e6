/*
 * Holds the shared state behind the mechanical API: the EC session and connections, the object
 * cache, the placement tools, fitting and spec helpers, and the deferred-commit and
 * object-collection bookkeeping. Its public events do not store handlers in this class; each
 * accessor passes the delegate to the single _eventManager. The remaining methods serve callers
 * directly: point-based locate and scan wrappers that drop a known object or add connected
 * neighbours, placement-tool startup keyed by name, nozzle creation for scripted equipment, and
 * relationship filtering. Teardown runs through ReleaseManagedResources, which calls
 * ReleaseResources first and then disposes the object cache and fitting manager.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;

using Bentley.Geometry;
using Bentley.EC.Persistence;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Interop;
using Bentley.Interop.MicroStationDGN;
using Bentley.MicroStation;
using Bentley.MicroStation.InteropServices;
using Bentley.ECSystem.Session;
using Bentley.ECSystem.Repository;

using Bentley.Building.Mechanical.Components;
using Bentley.Plant.Utilities;
using EventManager = Bentley.Building.Mechanical.Api.EventManager;

#pragma warning disable 1591

namespace Bentley.Building.Mechanical.Api
{
        public partial class BMECApi : IDisposable
        {
                /// <summary>
                /// Cache of wrapped objects; disposed and set to null in ReleaseManagedResources,
                /// so it must not be used after release.
                /// </summary>
                private BMECObjectCache         _objects        = null;
                private ECSession               _ecSession      = null;
                RepositoryConnectionService     _repositoryConnectionService = null;
                RepositoryConnection            _connection                  = null;
                PersistenceService              _persistenceService          = null;
                ResourceManagement.IMatchLifetime _matchLifetime             = null;
                /// <summary>
                /// Placement tools keyed by name and looked up by GetTool; ReleaseResources walks
                /// its values and disposes every tool that implements IDisposable.
                /// </summary>
                Hashtable                       _placementTools = null;
                IPlacementTool                  _currentPlacementTool = null;
                AutoFittingManager              _fittingManager = null;
                Hashtable                       _specTable = null;
                ISpecProcessor                  _specProcessor = null;
                Bentley.Building.Mechanical.Components.IGraphProcessor _graphProcessor = null;
                Bentley.Building.Mechanical.Components.IVertexHandler  _vertexHandler = null;
                BMECSchemaLocater       _schemaFileLocater;
                ushort                          _currentDiscipline = 0;
                bool                            _inAgendaOperation = false;
                static BMECApi                  s_instance;
                string                          m_component;
                string                          m_UnitName;
                IECInstance                     m_pipeLine;
                IECInstance                     m_segment;
                IECInstance m_StandPrefLine;
                IECInstance m_StandPrefSeg;
                IECSchema                       m_EditorAttributeSchema;
                IECSchema                       m_SpecMapSchema;
                /// <summary>
                /// Deferred-commit flag. The DeferCommits setter keeps it in step with
                /// _deferedChangeSet and _validityCache: both exist while it is true and are
                /// dropped when it is set back to false.
                /// </summary>
                bool                            _deferCommits;
                ChangeSet                       _deferedChangeSet;
                List<String>                    _validityCache;
                /// <summary>
                /// Collected objects, filled by AddBMECObjectToCollection and emptied by
                /// FreeBMECObjectCollection or CleanBMECObjectCollection.
                /// </summary>
                List<DPoint3d>                  _deferredDatumPts;
                bool                            _allowPlacedMisalignedFittings;
                Bentley.Collections.IExtendedParameters extendedParameters;
                Bentley.ApplicationFramework.Interfaces.IToolStateInstanceContainer _toolStateInstanceContainer;
                FastenerPlacementUtility _fastenerPlacementUtil = null;
                TapConnectionUtil _tapConnUtil = null;

                ResourceManager _resourceManager = null;
                MRULookups      _lookups = null;
                LegacyGraphics  _legacyGraphics = null;
                /// <summary>
                /// Native buffers. ReleaseResources frees them with Module1.@delete and then sets
                /// them to null, so a second release call does not free them again.
                /// </summary>
                unsafe sbyte*   _mbStaticString = null;
                unsafe char*    _wcStaticString = null;
                RefModelValidatorFor2D3D _2D3DModelValidator = null;
                bool _inAutomationMode = false;

                bool _bUseLocalOPSchema = false;
                /// <summary>
                /// Running count changed only by IncBMECObjectCount and DecBMECObjectCount; nothing
                /// here checks it against the collection's size.
                /// </summary>
                int _iCountBMECObject = 0;

                List<BMECObject> _collBMECObject;
                /// <summary>
                /// When _bNeverCollectObjects is true, the CollectBMECObjects setter ignores every
                /// assignment and this flag keeps its current value.
                /// </summary>
                bool _bCollectBMECObjects = false;
                bool _bNeverCollectObjects = false;
                public ArrayList AssociatedItems = new ArrayList();
		public NetworkSystemInfo NetworkSysInfo = null;  
                public double VEC_TOL = 1E-6;
                public string _currentspecname;
                public RepositoryConnection _opmsconnection;

                /// <summary>
                /// Linear scan that stops at the first object whose ElementType equals elType; an
                /// empty list returns false.
                /// </summary>
                private bool listHasType(List<BMECObject> objList, BMdElementType elType)
                {
                        foreach (BMECObject obj in objList)
                        {
                                if (elType == obj.ElementType)
                                        return true;
                        }
                        return false;
                }

                /// <summary>
                /// The managed pass calls GC.WaitForPendingFinalizers after GC.Collect so
                /// finalizers queued by the collection have run before the method returns. The
                /// unmanaged pass only passes zero to the element-descriptor large-pool setting.
                /// </summary>
                public void PurgeMemory(bool managed, bool unmanaged)
                {
                        if (managed)
                        {
                                GC.Collect();
                                GC.WaitForPendingFinalizers();
                        }
                        if (unmanaged)
                                Mdl.mdlElmdscr_setLargePools(0);
                }

                /// <summary>
                /// ReleaseResources runs first because it disposes the tools stored in
                /// _placementTools. The table reference is dropped only after that, and then the
                /// object cache and fitting manager are disposed and nulled.
                /// </summary>
                private void ReleaseManagedResources()
                {
                        ReleaseResources();
                        _currentPlacementTool = null;
                        if (null != _objects)
                                _objects.Dispose();
                        _objects = null;
                        _placementTools = null;
                        _connection = null;
                        if (null != _fittingManager)
                                _fittingManager.Dispose();
                        _fittingManager = null;
                }

                /// <summary>
                /// Disposes each owned resource and resets the fields that are nulled here, so a
                /// repeated call skips them. Order: the deferred change set, the tool-state
                /// container (disposed only if it implements IDisposable), the placement tools,
                /// both native buffers, the lookups and the legacy graphics cache.
                /// </summary>
                private unsafe void ReleaseResources()
                {
                        if (null != _deferedChangeSet)
                                _deferedChangeSet.Dispose();

                        if (null != _toolStateInstanceContainer)
                        {
                                // The container is typed as an interface that need not be
                                // disposable, so the cast decides whether it is disposed; the
                                // field is cleared either way.
                                IDisposable container = _toolStateInstanceContainer as IDisposable;
                                if (container != null)
                                        container.Dispose();
                                _toolStateInstanceContainer = null;
                        }

                        foreach (DictionaryEntry entry in _placementTools)
                        {
                                IDisposable tool = entry.Value as IDisposable;
                                if (null != tool)
                                        tool.Dispose();
                        }

                        if (null != _mbStaticString)
                                Module1.@delete((void*)_mbStaticString);
                        _mbStaticString = null;

                        if (null != _wcStaticString)
                                Module1.@delete((void*)_wcStaticString);
                        _wcStaticString = null;

                        IDisposable lookups = _lookups as IDisposable;
                        if (null != lookups)
                                lookups.Dispose();
                        _lookups = null;

                        if (null != _legacyGraphics)
                                _legacyGraphics.Dispose();
                        _legacyGraphics = null;
                }

                // The event publishing object...

                // occurs only in Graphical case - is called immediately after model commit to signal that the
                // element is persisted in the model, but not yet rendered (actually not even full constructed)
                public EventManager _eventManager = new EventManager();
                /// <summary>
                /// This and each event below keep no delegate list of their own: add and remove go
                /// straight to the matching event on _eventManager, so subscribers stay attached as
                /// long as that manager object lives.
                /// </summary>
                public event InstancePersistedEventDelegate PreGraphicsInstancePersistedEvent
                {
                        add { _eventManager.PreGraphicsInstancePersistedEvent += value; }
                        remove { _eventManager.PreGraphicsInstancePersistedEvent -= value; }
                }
                // occurs only in Graphical case - is called after the instance is fully persisted, processed and rendered
                public event InstancePersistedEventDelegate PostGraphicsInstancePersistedEvent
                {
                        add { _eventManager.PostGraphicsInstancePersistedEvent += value; }
                        remove { _eventManager.PostGraphicsInstancePersistedEvent -= value; }
                }
                // occurs only in the non-graphical (simple session) commit case  - just immediately
                // before commit occurs
                public event InstancePersistedEventDelegate PreNonGraphicsInstancePersistedEvent
                {
                        add { _eventManager.PreNonGraphicsInstancePersistedEvent += value; }
                        remove { _eventManager.PreNonGraphicsInstancePersistedEvent -= value; }
                }
                // occurs only in the non-graphical (simple session) commit case  - just immediately
                // after commit occurs
                public event InstancePersistedEventDelegate PostNonGraphicsInstancePersistedEvent
                {
                        add { _eventManager.PostNonGraphicsInstancePersistedEvent += value; }
                        remove { _eventManager.PostNonGraphicsInstancePersistedEvent -= value; }
                }
                /// <summary>
                /// Like the other events, forwards subscription to
                /// _eventManager.SelectSetChangedEvent.
                /// </summary>
                public event SelectSetChangedEventDelegate SelectSetChangedEvent
                {
                        add { _eventManager.SelectSetChangedEvent += value; }
                        remove { _eventManager.SelectSetChangedEvent -= value; }
                }
                public event UpgradeElementEventDelegate UpgradeElementEvent
                {
                        add { _eventManager.UpgradeElementEvent += value; }
                        remove { _eventManager.UpgradeElementEvent -= value; }
                }
                public event DisciplineChangeEventDelegate DisciplineChangeEvent
                {
                        add { _eventManager.DisciplineChangeEvent += value; }
                        remove { _eventManager.DisciplineChangeEvent -= value; }
                }
               public event SnappingElementEventDelegate SnappingElementEvent
                {
                        add { _eventManager.SnappingElementEvent += value; }
                        remove { _eventManager.SnappingElementEvent -= value; }
                }
 // called when the user just ended a locate tool and assigned this element to the Target property of the tool
               public event LocatedObjectEventDelegate LocatedObjectEvent
                {
                        add { _eventManager.LocatedObjectEvent += value; }
                        remove { _eventManager.LocatedObjectEvent -= value; }
                }

                // called when the BMec time stamp for the model is changed
                public event ChangesetStartEventDelegate ChangesetStartEvent
                {
                        add { _eventManager.ChangesetStartEvent += value; }
                        remove { _eventManager.ChangesetStartEvent -= value; }
                }
                // called when the BMec time stamp for the model is changed
                public event ChangesetEndEventDelegate ChangesetEndEvent
                {
                        add { _eventManager.ChangesetEndEvent += value; }
                        remove { _eventManager.ChangesetEndEvent -= value; }
                }

                /// <summary>
                /// The event name differs from the manager's: subscribers are stored on
                /// _eventManager.BeginComponentCheckInEvent.
                /// </summary>
                public event BeginComponentCheckInEventHandler BeginComponentCheckIn
		{
                        add { _eventManager.BeginComponentCheckInEvent += value; }
                        remove { _eventManager.BeginComponentCheckInEvent -= value; }
                }

                public event EndComponentCheckInEventHandler EndComponentCheckIn
		{
                        add { _eventManager.EndComponentCheckInEvent += value; }
                        remove { _eventManager.EndComponentCheckInEvent -= value; }
                }

                /// <summary>
                /// Subscribers land on _eventManager.StandardPreferencesLaunchedEvent, which
                /// StandPrefLaunched raises.
                /// </summary>
                public event StandPrefLaunchedEventDelegate StandPrefLaunchedEvent
                {
                        add { _eventManager.StandardPreferencesLaunchedEvent += value; }
                        remove { _eventManager.StandardPreferencesLaunchedEvent -= value; }
                }
               /// <summary>
               /// Plain get/set with no validation; null is accepted and stored as is.
               /// </summary>
               public Bentley.Building.Mechanical.Components.IGraphProcessor GraphProcessor
                {
                        get { return _graphProcessor; }
                        set { _graphProcessor = value; }
                }
               public Bentley.Building.Mechanical.Components.IVertexHandler VertexHandler
                {
                        get { return _vertexHandler; }
                        set { _vertexHandler = value; }
                }
                public bool AllowPlacedMisalignedFittings
                {
                        get { return _allowPlacedMisalignedFittings; }
                        set { _allowPlacedMisalignedFittings = value; }
                }
                /// <summary>
                /// Read-only here; ReleaseResources disposes the container, if it is disposable,
                /// and clears it.
                /// </summary>
                public Bentley.ApplicationFramework.Interfaces.IToolStateInstanceContainer ToolStateInstanceContainer
                {
                        get { return _toolStateInstanceContainer; }
                }
               public ISpecProcessor SpecProcessor
                {
                        get { return _specProcessor; }
                        set { _specProcessor = value; }
                }

                public string                       CurrentSpecName
                { 
                        get { return _currentspecname; }
                        set { _currentspecname = value; }
                }

                public AutoFittingManager FittingManager
                {
                        get { return _fittingManager; }
                }
                /// <summary>
                /// Created on the first read and reused by every later read; nothing here resets
                /// it.
                /// </summary>
                public RefModelValidatorFor2D3D ModelValidatorFor2D3D
                {
                        get {
                                if (null == _2D3DModelValidator)
                                        _2D3DModelValidator = new RefModelValidatorFor2D3D();
                                return _2D3DModelValidator; }
                }

                public MRULookups   Lookups
                {
                        get { return _lookups; }
                }
                public LegacyGraphics GraphicsCache
                {
                        get { return _legacyGraphics; }
                }
                public FastenerPlacementUtility FastenerPlacementUtil
                {
                        get { return _fastenerPlacementUtil; }
                }
                public TapConnectionUtil TapConnUtil
                {
                        get { return _tapConnUtil; }
                }


                #region BMECInstanceManager Interface
                /// <summary>
                /// Returns the shared BMECInstanceManager.Instance rather than a field of this
                /// object.
                /// </summary>
                public BMECInstanceManager InstanceManager
                {
                        get { return BMECInstanceManager.Instance; }
                }

		/// <summary>
		/// The setter does not store the value itself; it goes through ChangeDiscipline, and the
		/// getter returns whatever _currentDiscipline holds afterwards.
		/// </summary>
		public ushort CurrentDiscipline
                {
                        get { return _currentDiscipline; }
                        set { ChangeDiscipline(value); }
                }

		public IPlacementTool CurrentPlacementTool
                {
                        get { return _currentPlacementTool; }
                        set { _currentPlacementTool = value; }
		}
		/// <summary>
		/// True only when extendedParameters is set and contains the key "_OPMS_OPERATION"; a null
		/// parameter set reads as false.
		/// </summary>
		public bool IsMcsOperationInProgress
                {
                        get
                        {
                                return (extendedParameters != null && extendedParameters.ContainsKey("_OPMS_OPERATION"));
                        }
                }
                public bool InAutomationMode
                {
                        get { return _inAutomationMode; }
                        set { _inAutomationMode = value; }
                }
                #endregion
		/// <summary>
		/// Only a real change of state acts. true to false disposes the pending change set and
		/// drops the validity cache. false to true starts a new ChangeSet(true) and an empty cache.
		/// Assigning the current value again only rewrites the flag.
		/// </summary>
		public bool DeferCommits
                {
                        get { return _deferCommits;  }
                        set
                        {
                                if (_deferCommits && !value)
                                {
                                        if (_deferedChangeSet != null)
                                                _deferedChangeSet.Dispose();

                                        _deferedChangeSet = null;

                                        _validityCache = null;
                                }
                                else
                                if (!_deferCommits && value)
                                {
                                        _deferedChangeSet = new ChangeSet(true);
                                        _validityCache = new List<string>();
                                }
                                _deferCommits = value;
                        }
                }
		public IECInstance StandardPreferencePipeline
                {
                        get { return m_StandPrefLine; }
                        set { m_StandPrefLine = value; }
                }

                public IECInstance StandardPreferenceSegment
                {
                        get { return m_StandPrefSeg; }
                        set { m_StandPrefSeg = value; }
                }

                /// <summary>
                /// Callback for a class walk. It matches only when the class name equals
                /// iargs.ClassName and the class lives in the instance manager's schema; a
                /// same-named class from another schema does not count. It returns false to let the
                /// walk go on.
                /// </summary>
                private bool InstanceDefinedAsClassCallback(IECClass baseClass, object arg)
                {
                        // The argument must be an InstanceDefinedAsClassCallbackArgument; the
                        // result is reported by setting its InstanceDefinedAsClass flag.
                        InstanceDefinedAsClassCallbackArgument iargs = arg as InstanceDefinedAsClassCallbackArgument;
                        if (baseClass.Name.Equals(iargs.ClassName))
                        {
                                IECSchema schema = BMECInstanceManager.Instance.Schema;
                                if (baseClass.Schema.Name == schema.Name)
                                {
                                        iargs.InstanceDefinedAsClass = true;
                                        return true; // Stop looking...
                                }
                        }
                        return false;
                }
                public bool AlwaysUseLocalOPSchema { get { return _bUseLocalOPSchema; } }
                /// <summary>
                /// Turning collection off while objects are held disposes them all through
                /// FreeBMECObjectCollection. Turning it on keeps what is already there.
                /// </summary>
                public bool CollectBMECObjects
                {
                        get
                        {
                                return _bCollectBMECObjects;
                        }
                        set
                        {
                                if (false == _bNeverCollectObjects)
                                {
                                        _bCollectBMECObjects = value;
                                        if ((_collBMECObject.Count > 0) && (false == _bCollectBMECObjects))
                                        {
                                                FreeBMECObjectCollection();
                                        }
                                }
                        }
                }
                public void IncBMECObjectCount()
                {
                        _iCountBMECObject++;
                }
                public void DecBMECObjectCount()
                {
                        _iCountBMECObject--;
                }
                public int GetBMECObjectCount()
                {
                        return _iCountBMECObject;
                }
                /// <summary>
                /// Adds without checking for duplicates or the CollectBMECObjects flag; callers
                /// decide when to add.
                /// </summary>
                public void AddBMECObjectToCollection(BMECObject obj)
                {
                        _collBMECObject.Add(obj);
                }
                /// <summary>
                /// Disposes every non-null entry and then empties the list, so the list never keeps
                /// references to objects it disposed.
                /// </summary>
                public void FreeBMECObjectCollection()
                {
                        foreach (BMECObject obj in _collBMECObject)
                        {
                                if (null != obj)
                                        obj.Dispose();
                        }
                        _collBMECObject.Clear();
                }

                /// <summary>
                /// Predicate for CleanBMECObjectCollection; it reads the object's Disposed flag.
                /// </summary>
                public Boolean IsDisposed(BMECObject obj)
                {
                        return obj.Disposed;
                }
                /// <summary>
                /// Removes only entries already disposed. Live entries are kept and not disposed,
                /// unlike FreeBMECObjectCollection.
                /// </summary>
                public void CleanBMECObjectCollection()
                {
                        _collBMECObject.RemoveAll(IsDisposed);
                }
                #region Pref and init APIs
                /// <summary>
                /// Checks for subscribers first, because invoking a delegate that has none would
                /// throw.
                /// </summary>
                public void StandPrefLaunched(object @object)
                {
                        if (null != _eventManager.StandardPreferencesLaunchedEvent)
                                _eventManager.StandardPreferencesLaunchedEvent(@object);
                }
#endregion
#region Object Locate and Scan APIs
                /// <summary>
                /// Locates with no hit point and returns the first result whose InstanceId differs
                /// from knownObject. With knownObject null, the first located object is returned;
                /// with no match, null.
                /// </summary>
                public unsafe BMECObject LocateObjectAtPoint(BMECObject knownObject, _dPoint3d* pPoint, int view)
                {
                        foreach (BMECObject obj in LocateObjects(null, pPoint, view))
                        {
                                if (null == knownObject || obj.Instance.InstanceId != knownObject.Instance.InstanceId)
                                        return obj;
                        }
                        return null;
                }
                /// <summary>
                /// Returns the first object LocateObjects yields for the hit point, or null when it
                /// yields none.
                /// </summary>
                public unsafe BMECObject LocateObjectAtPoint(_dPoint3d* pHitPoint, _dPoint3d* pPoint, int view)
                {
                        foreach (BMECObject obj in LocateObjects(pHitPoint, pPoint, view))
                        {
                                return obj;
                        }
                        return null;
                }

                /// <summary>
                /// The known element is passed down so the scan can use it, and the result is also
                /// filtered by InstanceId. Only the first entry with the known id is removed (the
                /// loop breaks). A null list from the inner scan is returned as null.
                /// </summary>
                public unsafe List<BMECObject> ScanObjectsAtPoint(BMECObject knownObject, _dPoint3d* pPoint)
                {
                        IElementRef* knownElementRef = null;
                        if (knownObject != null)
                                knownElementRef = knownObject.Element;

                        List<BMECObject> objects = ScanObjectsAtPoint(knownElementRef, Mdl.mdlModelRef_getActive(), pPoint, null);
                        if (null != objects)
                        {
                                for (int i = 0; i < objects.Count; ++i)
                                {
                                        BMECObject obj = objects[i];
                                        if (knownObject != null && obj.Instance.InstanceId == knownObject.Instance.InstanceId)
                                        {
                                                objects.RemoveAt(i);
                                                break;
                                        }
                                }
                        }
                        return objects;
                }

                /// <summary>
                /// Overload without a known element; it passes null as the element reference.
                /// </summary>
                public unsafe List<BMECObject> ScanObjectsAtPoint(Bentley.Ustn.DgnModelRef* modelRef, _dPoint3d* pPoint,
                                                                  List<BMdElementType> excludedTypes)
                {
                        return ScanObjectsAtPoint(null, modelRef, pPoint, excludedTypes);
                }
                /// <summary>
                /// Scans the active model with nothing excluded and returns the first object found,
                /// or null.
                /// </summary>
                public unsafe BMECObject ScanObjectAtPoint(_dPoint3d* pPoint)
                {
                        foreach (BMECObject obj in ScanObjectsAtPoint(Mdl.mdlModelRef_getActive(), pPoint, null))
                        {
                                return obj;
                        }
                        return null;
                }
                /// <summary>
                /// Same scan on the active model, but it skips objects with knownObject's
                /// InstanceId. With knownObject null, this behaves like the single-argument
                /// overload.
                /// </summary>
                public unsafe BMECObject ScanObjectAtPoint(BMECObject knownObject, _dPoint3d* pPoint)
                {
                        foreach (BMECObject obj in ScanObjectsAtPoint(Mdl.mdlModelRef_getActive(), pPoint, null))
                        {
                                if (knownObject == null || obj.Instance.InstanceId != knownObject.Instance.InstanceId)
                                        return obj;
                        }
                        return null;
                }
                /// <summary>
                /// Creates a new EC instance of className, wraps it, hands it to the named tool and
                /// starts the tool. If the instance cannot be created, no tool is started.
                /// </summary>
                public void StartPlacement(string placementToolNameKey, string className)
                {

                        BMECApi bmecApi = BMECApi.Instance;
                        IPlacementTool toolTypeRecord = GetTool(placementToolNameKey);
                        IECInstance instance = BMECInstanceManager.Instance.CreateECInstance(className);
                        if (null != instance)
                        {
                                BMECObject bmecObject = new BMECObject(instance);
			        toolTypeRecord.ECObject = bmecObject;
                                toolTypeRecord.CreateTool();
                        }
                }
                /// <summary>
                /// Clears ECObject before starting, so the tool does not reuse an object left from
                /// an earlier placement.
                /// </summary>
                public void StartPlacement(string placementToolNameKey)
                {
                        IPlacementTool toolTypeRecord = GetTool(placementToolNameKey);
			toolTypeRecord.ECObject = null;
			toolTypeRecord.CreateTool();
                }
                /// <summary>
                /// The tool key comes from the object's PlacementTool value. A null object, or a
                /// key with no tool, starts nothing.
                /// </summary>
                public void StartPlacement(BMECObject @object)
                {
                        IPlacementTool toolTypeRecord;
                        if (null != @object)
                                toolTypeRecord = GetTool(@object.PlacementTool);
                        else
                                toolTypeRecord = null;
                        if (null != toolTypeRecord)
                        {
                                toolTypeRecord.ECObject = @object;
                                toolTypeRecord.CreateTool();
                        }
                }

                /// <summary>
                /// Each nozzle from the equipment's script is refreshed from the spec, given a
                /// local coordinate system from the equipment's datums, created, and joined to the
                /// equipment by an EQUIPMENT_HAS_NOZZLE relationship. All relationships are
                /// committed together in one change set after the loop.
                /// </summary>
                public void WriteEquipmentScriptNozzles(IECInstance equipment)
                {
                        BMECObject bmecEquipInstance = new BMECObject(equipment);
                        // the nozzles the equipment's script creates: an IScriptNozzleHolder of the component library, which builds on this assembly and is reached by name
                        System.Reflection.MethodInfo createNozzles = bmecEquipInstance.Component?.GetType().GetInterface("IScriptNozzleHolder")?.GetMethod("CreateNozzles");
                        // Without a CreateNozzles method the list is empty, the loop does nothing
                        // and no commit happens.
                        List<IECInstance> nozzles = (null != createNozzles) ? (List<IECInstance>)createNozzles.Invoke(bmecEquipInstance.Component, null) : new List<IECInstance>();
                        ChangeSet relationSet = new ChangeSet();
                        PersistenceService persistence = BMPersistenceService;
                        foreach (IECInstance nozzle in nozzles)
                        {
                                // A nozzle whose spec update returns null is skipped entirely: it
                                // gets no relationship and is not created.
                                IECInstance inst = Module1.UpdateECInstanceFromSpec(nozzle);
                                if (inst != null)
                                {
                                        // Now compute the nozzle's local coord system
                                        List<OPMCommon.Equipment.DatumStructure> datumstructs = FindDatums(equipment);
                                        ComputeLocationVectors(inst, datumstructs);

                                        BMECObject bmecNozzleInstance = new BMECObject(inst);
                                        // The relationship is queued before the nozzle's Create
                                        // call, and Create's result does not decide whether it is
                                        // queued.
                                        IECRelationshipInstance rel = (IECRelationshipInstance)BMECInstanceManager.Instance.CreateECInstance("EQUIPMENT_HAS_NOZZLE");
                                        rel.Source = equipment;
                                        rel.Target = inst;
                                        relationSet.Add(rel, ChangeSetElementState.New);
                                        // Connection discovery runs only when Create returns 0.
                                        if (bmecNozzleInstance.Create() == 0)
                                        {
                                                bmecNozzleInstance.DiscoverConnections();
                                        }
                                }
                        }
                        // Commits only when at least one relationship was queued; the change set
                        // is disposed either way.
                        if (relationSet.Count > 0)
                                persistence.CommitChangeSet(Connection, relationSet);
                        relationSet.Dispose();
                }
                /// <summary>
                /// Convenience overload that passes null as the second argument.
                /// </summary>
                public unsafe ConnectionInfo GetValidConnectionInfoAtPoint(_dPoint3d* pPoint)
                {
                    return GetValidConnectionInfoAtPoint(pPoint, null);
                }
                /// <summary>
                /// Direct pass-through to Module1.scanAtPoint with the same pointers.
                /// </summary>
                public unsafe IElementRef* ScanAtPoint(IElementRef* elementRef, Bentley.Ustn.DgnModelRef* modelRef, _dPoint3d* pPoint, std.ay* elementTypesToSkip)
                {
                    return Module1.scanAtPoint(elementRef, modelRef, pPoint, elementTypesToSkip);
                }
                /// <summary>
                /// Scans the active model at the point, skipping building items, components,
                /// detectors and physical equipment. The result holds each object found and the
                /// object connected to it at that point. Example: at a joint where scanning finds
                /// pipe A and fitting B, A's neighbour B is already in the scan, so that second
                /// wrapper is disposed and the result is A, B.
                /// </summary>
                public unsafe List<BMECObject> ScanObjects(_dPoint3d* pPoint)
                {
                    BMECApi bmechApi = BMECApi.Instance;
                    List<BMdElementType> elementTypesToSkip = new List<BMdElementType>();
                    elementTypesToSkip.Add(BMdElementType.BMdBuildingItem);
                    elementTypesToSkip.Add(BMdElementType.BMdComponents);
                    elementTypesToSkip.Add(BMdElementType.BMdDetectors);
                    elementTypesToSkip.Add(BMdElementType.BMdPhysicalEquipment);

                    List<BMECObject> objects = bmechApi.ScanObjectsAtPoint(Mdl.mdlModelRef_getActive(), pPoint, elementTypesToSkip);
                    List<BMECObject> scanedObjects = new List<BMECObject>();
                    foreach (BMECObject obj in objects)
                    {
                        scanedObjects.Add(obj);
                        BMECObject connectedObject = GetConnectedObjectAtPoint(obj, pPoint);
                        if (null != connectedObject)
                        {
			    // A neighbour already in the scan list would appear twice, so the extra wrapper is
			    // disposed instead of added.
			    if (ObjectContained(connectedObject, objects))
                                { 
                                        connectedObject.Dispose();
                                }
				else
                                  scanedObjects.Add(connectedObject);
                        }
                    }

                    // Clearing the scan list does not dispose its objects; they are all still
                    // referenced by scanedObjects.
                    objects.Clear();
                    elementTypesToSkip.Clear();
                    return scanedObjects;
                }
                /// <summary>
                /// Filters an instance's relationships by strength and direction. Forward keeps
                /// those whose Source is the instance; backward keeps those whose Target is the
                /// instance. Returns null, not an empty collection, when nothing is kept.
                /// </summary>
                public IECRelationshipInstanceCollection GetRelationshipsByStrength(IECInstance instance, StrengthType relationStrength, bool forward)
                {
                        IECInstance localInstance = instance;
                        // An instance with no loaded relationships is replaced by the fuller
                        // instance from FindAllInformationOnInstance. The direction tests below
                        // compare against that replacement.
                        if (instance.GetRelationshipInstances().Count == 0)
                                localInstance = FindAllInformationOnInstance(instance); // get this level information..

                        IECRelationshipInstanceCollection rels = localInstance.GetRelationshipInstances();
                        IECRelationshipInstanceCollection specRels = null;
                        foreach (IECRelationshipInstance rel in rels)
                        {
                                // A negative relationStrength turns the strength filter off, so
                                // every strength is kept.
                                if (relationStrength >= 0 && ((IECRelationshipClass)rel.ClassDefinition).Strength != relationStrength)
                                        continue;
                                // The result collection is created on the first relationship that
                                // passes the strength filter, with the same owner as the source
                                // collection.
                                if (null == specRels)
                                        specRels = new ECRelationshipInstanceCollection(rels.Owner);
                                if (forward)
                                {
                                        // Reference comparison: the relationship must point at
                                        // this exact instance object, not at an equal copy.
                                        if (rel.Source == localInstance)
                                                specRels.Add(rel);
                                }
                                else
                                {
                                        if (rel.Target == localInstance)
                                                specRels.Add(rel);
                                }
                        }
                        return specRels;
                }
#endregion
        }
}
