/*
 * Wraps one EC instance that describes a building mechanical component, together with its regular
 * ports, tap ports, network system and segment, the parametric component object, a cached element
 * reference and an undo history of marks. Every constructor bumps BMECApi's object count and may
 * register the object in its collection before handing off to PerformInit, CreateByElementHandle
 * or Init. Port edits on an instance whose id is already persistent are queued as PortChangesEntry
 * items and later committed by CommitPortChanges, deletions before creations. InitChangeSet
 * instead seeds the long-lived change set, marking persistent instances modified or adding new
 * instances and component-to-port relationships as created. Typed get and set helpers work on the
 * instance's properties, and copy helpers move values into another BMECObject as directed by
 * schema custom attributes. DisposeObject runs its teardown once, clearing history before native
 * resources, and decrements the API's object count.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.ApplicationFramework.Interfaces;
using Bentley.Building.Mechanical.Components;
using Bentley.DGNECPlugin;
using Bentley.OPMS.Client.Common;
using Ustn = Bentley.Ustn;
using BuildingMechanicalComponents = Bentley.Building.Mechanical.Components;
using Bentley.Collections;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Class to encapsulate basic EC instance properties for Building Mechanical Components
    /// </summary>
    public partial class BMECObject : IBMECObject,
                                      IDisposable
    {
        #region Private members

        /// <summary>
        /// Native model the component lives in; set from the active model by the default
        /// constructor and by ClearPersistentData, and used to scale port diameters, to build
        /// element handles in Refresh and to fetch brep lists and centerlines.
        /// </summary>
        private unsafe Ustn.DgnModelRef*                                                                _modelRef;
        /// <summary>
        /// The central EC instance; most members dereference it without a null check (for example
        /// IsPersistentId(_instance.InstanceId)), so it has to be set before they run, and Clear
        /// and DisposeObject drop it.
        /// </summary>
        private Bentley.ECObjects.Instance.IECInstance                                                  _instance;
        /// <summary>
        /// Built by createComponentInstance; IsParametric and the AllowGraphicsUpdate getter only
        /// test whether it is null, and every port edit copies _ports into its Ports list when it
        /// exists.
        /// </summary>
        private Bentley.Building.Mechanical.Components.IBMechComponent                                  _component;
        /// <summary>
        /// Filled lazily from the segment by SetSystemFromSegment the first time NetworkSystem is
        /// read while it is still null.
        /// </summary>
        private Bentley.ECObjects.Instance.IECInstance                                                  _networkSystem;  // the network system that this component belongs to may be the same as _networkSegment.NetworkSystem
        private Bentley.ECObjects.Instance.IECInstance                                                  _networkSegment; // the segment this component belongs to, this will not be seperately persisted but will have a relationship with this component
        /// <summary>
        /// Long-lived change set created lazily by InitChangeSet or replaced by the EnableBaseline
        /// setter; CommitPortChanges removes from it any instance or relationship it has just
        /// committed through its own short-lived set.
        /// </summary>
        private Bentley.EC.Persistence.ChangeSet                                                        _changeSet;
        /// <summary>
        /// Only stored here; assigning EnableBaseline rebuilds and reseeds _changeSet as a side
        /// effect.
        /// </summary>
        private bool                                                                                    _enableBaseline;
        /// <summary>
        /// Filled by reference when createComponentInstance calls GetComponentClassFromInstance,
        /// and only exposed read-only through PlacementTool.
        /// </summary>
        private string                                                                                  _placementTool;
        /// <summary>
        /// Cached lazily by the Element getter and reset to null wherever the element identity can
        /// change: Clear, ClearPersistentData and DisposeObject.
        /// </summary>
        private unsafe IElementRef*                                                                     _elementRef;       // element reference to check graphics
        /// <summary>
        /// Kept apart from _ports: OrderPorts sorts them along with the regular ports but never
        /// renumbers them, and CreatePortList appends them after the regular ports, so nth-point
        /// indices past _ports.Count reach tap ports.
        /// </summary>
        private List<Bentley.Building.Mechanical.Components.Port>                                      _tapPorts;
        /// <summary>
        /// Regular ports in ID order; OrderPorts renumbers them 1..n, and IsEndFlanged and
        /// UpdateConnections index this list directly, starting at 0.
        /// </summary>
        private List<Bentley.Building.Mechanical.Components.Port>                                      _ports;
        /// <summary>
        /// Created on the first read of PropertyContainer and released only by ClearResources, so
        /// Clear alone leaves it alive.
        /// </summary>
        private Bentley.ApplicationFramework.Interfaces.IPropertyContainer                             _propertyContainer;
        /// <summary>
        /// Plain value set through Transform3d; GetTransform converts it to the native transform
        /// layout for callers.
        /// </summary>
        private Bentley.Geometry.DTransform3d                                                           _transform;
        /// <summary>
        /// Only stored and returned through RelatedInstance; no other member here reads it.
        /// </summary>
        private Bentley.ECObjects.Instance.IECInstance                                                  _relatedInstance;
        // used to save for undo/redo
        private System.Collections.Generic.Stack<MarkEntry>                                             _history = null;
        /// <summary>
        /// createComponentInstance sets ErrInInitialization before trying and switches to Success
        /// only when a component is produced, so a failed build leaves the error value in place.
        /// </summary>
        private BuildingMechanicalComponents.BMErrorStatus                                              _errorStatus;
        /// <summary>
        /// Only stored and returned through Justification.
        /// </summary>
        private BuildingMechanicalComponents.BMdJustification                                           _justification;
        /// <summary>
        /// Supplies the relationship and class names used for ports, segments and systems;
        /// InitChangeSet, the port methods, Discipline and SetSystemFromSegment dereference it
        /// without a null check.
        /// </summary>
        private Bentley.Building.Mechanical.Api.NetworkSystemInfo                                       _networkSystemInfo;
        
        /// <summary>
        /// InitChangeSet treats an element of type Port like _addRelationships being true when
        /// deciding whether to enrol related instances.
        /// </summary>
        private BuildingMechanicalComponents.BMdElementType                                             _elementType;
        /// <summary>
        /// Native element handle for non-parametric graphics; it is freed only when
        /// _freeNonParametricElement is set, either by ClearResources or when the setter replaces
        /// it.
        /// </summary>
        private unsafe Ustn.Element.EditElemHandle*                                                     _nonParametricElement;

        /// <summary>
        /// Recomputed by ClearPersistentData from the active model's read-only flag, where any
        /// non-zero native result means true.
        /// </summary>
        private bool                                                                                    _isReadOnly;
        // Remember to add relationships that aren't persistent
        private bool                                                                                    _addRelationships;
        /// <summary>
        /// Ownership flag for _nonParametricElement: when false, the handle is never freed here,
        /// only forgotten.
        /// </summary>
        private bool                                                                                    _freeNonParametricElement;
        /// <summary>
        /// When true, InitChangeSet skips the regular ports in both of its branches, although tap
        /// ports are still enrolled in the persistent branch.
        /// </summary>
        private bool                                                                                    _isAssociatedComponent;
        /// <summary>
        /// Makes DisposeObject run its teardown once; Refresh and the Element getter also do
        /// nothing while it is set.
        /// </summary>
        private bool                                                                                    _disposed;
        /// <summary>
        /// Collected by AddRelationship only while the instance id is not yet persistent, with
        /// duplicates rejected; Clear disposes the entries and DisposeObject just empties the list.
        /// </summary>
        private List<Bentley.ECObjects.Instance.IECRelationshipInstance>                               _relationships;
        /// <summary>
        /// Lazily created queue of pending port edits; null and empty both mean CommitPortChanges
        /// has nothing to do, and after a commit it is set back to null.
        /// </summary>
        private List<PortChangesEntry>                                                                  _portChanges;
        /// <summary>
        /// A non-zero value marks an entry in BMECApi's GraphicsCache that DisposeObject removes.
        /// </summary>
        private uint                                                                                    _legacyGraphicsId;

        /// <summary>
        /// Thin static wrappers that send the model-ref queries through Mdl, so that every native
        /// model call in this class goes through one place.
        /// </summary>
        private static class NativeMethods
        {
            // ustation.dll's functions, forwarded to the host stand-in
            public static unsafe Ustn.DgnModelRef* mdlModelRef_getActive() => Mdl.mdlModelRef_getActive();

            /// <summary>
            /// Units-of-resolution per sub-unit for a model; GetNthPointDiameter multiplies port
            /// diameters by it, and GetActiveUorPerSub asks it for the active model.
            /// </summary>
            public static unsafe double mdlModelRef_getUorPerSub(Ustn.DgnModelRef* modelRef) => Mdl.mdlModelRef_getUorPerSub(modelRef);

            /// <summary>
            /// Returns an int in which any non-zero value means read-only; ClearPersistentData
            /// turns it into a bool.
            /// </summary>
            public static unsafe int mdlModelRef_isReadOnly(Ustn.DgnModelRef* modelRef) => Mdl.mdlModelRef_isReadOnly(modelRef);
        }

        /// <summary>
        /// Clear out the OPMS data on this object as well as the owned ports
        /// </summary>
        private void ClearMcsData()
        {
            // OPMS data is cleared on every regular port first and then on the component's own
            // instance; tap ports are not visited here.
            foreach (Port port in _ports)
            {
                BMECApi.Instance.ClearOPMSData(port.Instance);
            }
            BMECApi.Instance.ClearOPMSData(_instance);
        }

        /// <summary>
        /// Releases the managed state so that the object can be rebuilt: ports, tap ports,
        /// instance, relationships, component, change set, system and segment. Its callers, Refresh
        /// and the AllowGraphicsUpdate setter, follow it straight away with CreateByElementHandle
        /// or Init, since _ports and _tapPorts are null afterward and most members would fail on
        /// them. _history, _propertyContainer, _networkSystemInfo and the native element are left
        /// for ClearResources.
        /// </summary>
        private unsafe void Clear()
        {
            // Dropping the cached element reference first means the Element getter resolves it
            // again against whatever instance the rebuild installs.
            _elementRef = null;

            // Each port is disposed only if it implements IDisposable; then the list is emptied
            // and the field nulled.
            foreach (Port port in _ports)
            {
                if (port as IDisposable != null)
                {
                    ((IDisposable)port).Dispose();
                }
            }
            _ports.Clear();
            if (_ports as IDisposable != null) 
                ((IDisposable)_ports).Dispose();
            _ports = null;

            // Tap ports get the same treatment as regular ports.
            foreach (Port port in _tapPorts)
            {
                if (port as IDisposable != null)
                {
                    ((IDisposable)port).Dispose();
                }
            }
            _tapPorts.Clear();
            if (_tapPorts as IDisposable != null)
                ((IDisposable)_tapPorts).Dispose();
            _tapPorts = null;

            // Disposing the instance here differs from DisposeObject, which only drops the
            // reference.
            if (null != _instance)
            {
                if (_instance as IDisposable != null)
                    ((IDisposable)_instance).Dispose();
                _instance = null;
            }
            // DO NOT dispose on _history - see Dispose()

            if (null != _relationships)
            {
                // Relationship instances gathered by AddRelationship are disposed one by one
                // before the list itself is dropped.
                foreach (Bentley.ECObjects.Instance.IECRelationshipInstance classInstance in _relationships)
                {
                    if (classInstance as IDisposable != null)
                        ((IDisposable)classInstance).Dispose();
                }
                _relationships.Clear();
                if (_relationships as IDisposable != null)
                    ((IDisposable)_relationships).Dispose();
                _relationships = null;
            }
            if (null != _placementTool)
            {
                _placementTool = null;
            }
            // The component is disposed but not rebuilt here; createComponentInstance or the init
            // path makes a new one.
            if (null != _component)
            {
                if (_component as IDisposable != null)
                    ((IDisposable)_component).Dispose();
                _component = null;
            }
            // The change set is also disposed in ClearResources; setting it to null here keeps
            // that second call from disposing it twice.
            if (null != _changeSet)
            {
                _changeSet.Dispose();
                _changeSet = null;
            }
            // System and segment are disposed separately, and each one is nulled afterward so that
            // NetworkSystem's lazy lookup starts over.
            if (null != _networkSystem)
            {
                if (_networkSystem as IDisposable != null)
                    ((IDisposable)_networkSystem).Dispose();
                _networkSystem = null;
            }
            if (null != _networkSegment)
            {
                if (_networkSegment as IDisposable != null)
                    ((IDisposable)_networkSegment).Dispose();
                _networkSegment = null;
            }
        }

        // for proper dynamics
        // only call _propertyContainer and items in NetworkSystemInfo if being disposed from the Dispose method
        // Clear() hasn't been verified on these items and some issues arised on test that do not occur because they are left and not disposed
        private unsafe void ClearResources()
        {
            // Releases what Clear leaves behind: the history stack, the native non-parametric
            // element when this object owns it, the change set, the property container and the
            // network-system info. DisposeObject calls ClearHistory first, because after this
            // _history is null and the marks inside it could no longer be disposed.
            if (_history != null)
            {
                if (_history as IDisposable != null)
                    ((IDisposable)_history).Dispose();
                _history = null;
            }
            // The native descriptor is freed only when this object owns it, yet the field is
            // nulled either way so that it is never used again after this call.
            if (_freeNonParametricElement)
            {
                // It is copied to a local because freeAll takes the pointer by reference.
                Ustn.Element.EditElemHandle* eeh = _nonParametricElement;
                if (eeh != null)
                    Bentley.Ustn.ElementAPI.ElementAPI.mdlElmdscr_freeAll(ref eeh, (uint)DEVE_CORRUPTION_BEHAVTOLERANCE_ENUM.DEVE_CORRUPTION_BEHAVTOLERANCE_Ignore);
            }
            _nonParametricElement = null;
            if (null != _changeSet)
            {
                _changeSet.Dispose();
                _changeSet = null;
            }
            if (null != _propertyContainer)
            {
                if (_propertyContainer as IDisposable != null)
                    ((IDisposable)_propertyContainer).Dispose();
                _propertyContainer = null;
            }
            if (null != _networkSystemInfo)
            {
                if (_networkSystemInfo as IDisposable != null)
                    ((IDisposable)_networkSystemInfo).Dispose();
                _networkSystemInfo = null;
            }
        }
        /// <summary>
        /// Creates a BMECPort from an instance
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        private Port CreatePort(Bentley.ECObjects.Instance.IECInstance instance)
        {
            // A null instance gives a null port; the Module1 factory picks the port type by class
            // name and may also return null, in which case no instance is attached.
            if (null == instance) { return null; }

            Port port = Module1.CreatePortFromClassName(instance.ClassDefinition.Name);
            if (null != port)
            {
                port.Instance = instance;
            }
            return port;
        }
        /// <summary>
        /// Ensure that the expressions are recalculated on the return of a value
        /// </summary>
        private void RecalculateExpressions()
        {
            // Every calculated property value is flagged NeedsCalculation so that its next read
            // recomputes it; plain property values are skipped.
            foreach (IECPropertyValue propValue in _instance) 
            {
                if (null != propValue)
                {
                    IECCalculatedPropertyValue calcValue = propValue as IECCalculatedPropertyValue;
                    if (null != calcValue)
                    {
                        calcValue.State = CalculatedPropertyState.NeedsCalculation;
                    }
                }
            }
        }

        /// <summary>
        /// Commits the queued port edits through BMPersistenceService in two passes over
        /// _portChanges: first every Deleted entry, then every Created entry, with each entry
        /// committed in its own one-item change set that is cleared afterward. Entries in any other
        /// state are ignored. Afterward the queue is disposed and set to null, so the next edit
        /// starts a fresh list.
        /// </summary>
        private void CommitPortChanges()
        {
            // With no queue or an empty queue nothing is committed and nothing is touched.
            if (null == _portChanges || 0 == _portChanges.Count)
                return;

            // The relationship collection is fetched once, and each relationship created below is
            // appended to it, so the in-memory instance lists the new ports.
            IECRelationshipInstanceCollection compToPort = _instance.GetRelationshipInstances();

            BMECApi api = BMECApi.Instance;

            using (ChangeSet changeSet = new ChangeSet())
            {
                foreach (PortChangesEntry eachEntry in _portChanges)
                {
                    if (ChangeSetElementState.Deleted == eachEntry.State)
                    {
                        // Port entries get PARENT_INSTANCE extended data pointing at the owning
                        // instance before they are deleted; relationship entries, which ClearPorts
                        // and RemovePort also queue, skip this step.
                        if (null == eachEntry.Instance as IECRelationshipInstance)
                        {
                            eachEntry.Instance.ExtendedDataValueSetter["PARENT_INSTANCE"] = _instance;
                        }

                        // Anything being committed here is taken out of the long-lived change set
                        // if that set already held it.
                        if (null != _changeSet && _changeSet.InChangeSet(eachEntry.Instance))
                        {
                            _changeSet.Remove(eachEntry.Instance);
                        }
                        changeSet.Add(eachEntry.Instance, eachEntry.State);
                        api.BMPersistenceService.CommitChangeSet(api.Connection, changeSet);
                        changeSet.Clear();
                    }
                }

                // Creations run only after every deletion has been committed, so a port swapped in
                // by ReplacePort is created after the port it replaces has been removed.
                foreach (PortChangesEntry eachEntry in _portChanges)
                {
                    if (ChangeSetElementState.Created == eachEntry.State)
                    {
                        eachEntry.Instance.ExtendedDataValueSetter["PARENT_INSTANCE"] = _instance;
                        changeSet.Add(eachEntry.Instance, eachEntry.State);
                        // Each new port gets a fresh component-to-port relationship whose class
                        // name comes from _networkSystemInfo, with this instance as source and the
                        // port as target.
                        IECRelationshipInstance compToPortRel = (IECRelationshipInstance)BMECInstanceManager.Instance.CreateECInstance(_networkSystemInfo.ComponentToPortRelation);
                        // Avoid an exception being thrown due to a null instance Id
                        eachEntry.Instance.InstanceId = "new port";
                        // The relationship id is built from the port id just assigned, giving for
                        // example "new relationship instance for new port".
                        compToPortRel.InstanceId = "new relationship instance for " + eachEntry.Instance.InstanceId;
                        compToPortRel.Source = _instance;
                        compToPortRel.Target = eachEntry.Instance;
                        // Adding the relationship to the instance's own collection keeps the
                        // in-memory graph in step with what was just committed.
                        compToPort.Add(compToPortRel);
                        changeSet.Add(compToPortRel, ChangeSetElementState.Created);
                        api.BMPersistenceService.CommitChangeSet(api.Connection, changeSet);
                        changeSet.Clear();
                        
                        // After the commit, the relationship is dropped from the long-lived change
                        // set if that set contains it.
                        if (null != _changeSet && _changeSet.InChangeSet(compToPortRel))
                        {
                            _changeSet.Remove(compToPortRel);
                        }
                    }
                }
            }

            // Queue entries are disposed when they implement IDisposable, then the list is emptied
            // and released.
            foreach (PortChangesEntry eachEntry in _portChanges)
            {
                if (eachEntry as IDisposable != null)
                    ((IDisposable)eachEntry).Dispose();
            }
            _portChanges.Clear();
            if (_portChanges as IDisposable != null)
                ((IDisposable)_portChanges).Dispose();
            _portChanges = null;
        }

        /// <summary>
        /// Initialize the change set.
        /// </summary>
        protected void InitChangeSet()
        {
            // Get() will automatically create an instance of BMECApi if one isn't currently present
            BMECApi api = BMECApi.Instance;
            
            // Create our change set if we need to
            if (null == _changeSet)
            {
                // An existing change set is reused; the EnableBaseline setter may already have
                // created one with ChangeSet(true), and this check keeps it.
                _changeSet               = new ChangeSet();
            }

            // Branches on whether the instance id is already persistent. Persistent: the instance
            // and persistent ports are added and marked modified, while non-persistent ports are
            // added as created with new relationships. Otherwise: the instance is added as
            // created, related targets may be enrolled, the id becomes "mechanical", and every
            // regular port is cloned and added as created with a new relationship. _instance,
            // _ports, _tapPorts and _networkSystemInfo must be set beforehand.
            if (true == DGNECPluginUtils.IsPersistentId(_instance.InstanceId))
            {
                _changeSet.Add(_instance);
                _changeSet.MarkModified(_instance);

                // Associated components leave their regular ports out of the change set in this
                // branch; tap ports below are still handled.
                if (false == _isAssociatedComponent)
                {
                    foreach (Port port in _ports)
                    {
                        IECRelationshipInstance compToPortRel;
                        // A port that is already persistent is only marked modified, while its
                        // existing relationship is left as it is.
                        if (true == DGNECPluginUtils.IsPersistentId(port.Instance.InstanceId))
                        {
                            _changeSet.Add(port.Instance);
                            _changeSet.MarkModified(port.Instance);
                        }
                        else
                        {
                            // A port added to a component that is already persistent gets a
                            // placeholder id, is added as created together with a new
                            // relationship, carries PARENT_INSTANCE, and the component is flagged
                            // UPDATING_DATA_ONLY.
                            compToPortRel = BMECInstanceManager.Instance.CreateECInstance(_networkSystemInfo.ComponentToPortRelation) as IECRelationshipInstance;
                            port.Instance.InstanceId = "new port";
                            _changeSet.Add(port.Instance, ChangeSetElementState.Created);
                            compToPortRel.Source = _instance;
                            compToPortRel.Target = port.Instance;
                            _changeSet.Add(compToPortRel, ChangeSetElementState.Created);
                            port.Instance.ExtendedDataValueSetter["PARENT_INSTANCE"] = _instance;
                            _instance.ExtendedDataValueSetter["UPDATING_DATA_ONLY"] = true;
                        } 
                    }
                }

                // Tap ports go through the same persistent or new split, but they are enrolled
                // whatever _isAssociatedComponent says, get the id "port", and get no
                // PARENT_INSTANCE or UPDATING_DATA_ONLY data.
                foreach (TapPort port in _tapPorts)
                {
                    IECRelationshipInstance compToPortRel;
                    if (true == DGNECPluginUtils.IsPersistentId(port.Instance.InstanceId))
                    {
                        _changeSet.Add(port.Instance);
                        _changeSet.MarkModified(port.Instance);
                    }
                    else
                    {
                        compToPortRel = BMECInstanceManager.Instance.CreateECInstance(_networkSystemInfo.ComponentToPortRelation) as IECRelationshipInstance;
                        port.Instance.InstanceId = "port";
                        _changeSet.Add(port.Instance, ChangeSetElementState.Created);
                        compToPortRel.Source = _instance;
                        compToPortRel.Target = port.Instance;
                        _changeSet.Add(compToPortRel, ChangeSetElementState.Created);
                    } 
                }
            }
            else
            {
                // iTmp is 1 when the element is a port or when _addRelationships is set, otherwise
                // 0; for example, an ordinary component with _addRelationships false gives 0, and
                // its related instances are not enrolled.
                int     iTmp;

                iTmp        = ((BuildingMechanicalComponents.BMdElementType.Port == _elementType) || (true == _addRelationships)) ? 1 : 0;

                // Add our instance to the changeset                       
                _changeSet.Add(_instance, ChangeSetElementState.Created, false);
                if (0 != iTmp)
                {
                    // Only relationships other than component-to-port and segment-to-component are
                    // enrolled: a target already in the set is left alone, otherwise it is added
                    // as Modified if persistent or as Created if not, and the relationship itself
                    // is added as Created once.
                    foreach (IECRelationshipInstance relInst in _instance.GetRelationshipInstances())
                    {
                        if (_networkSystemInfo.ComponentToPortRelation         != relInst.ClassDefinition.Name && 
                            _networkSystemInfo.NetworkSegmentToComponentRelation != relInst.ClassDefinition.Name) 
                        { 
                            // IECRelationshipInstance.Target will give us the instance next in the relationship
                            if (false == _changeSet.InChangeSet(relInst.Target) && true == DGNECPluginUtils.IsPersistentId(relInst.Target.InstanceId))
                            {
                                _changeSet.Add(relInst.Target, ChangeSetElementState.Modified);
                            }
                            else if (false == _changeSet.InChangeSet(relInst.Target) && false == DGNECPluginUtils.IsPersistentId(relInst.Target.InstanceId))
                            {
                                _changeSet.Add(relInst.Target, ChangeSetElementState.Created);
                            }
                            if (false == _changeSet.InChangeSet(relInst))
                            {
                                _changeSet.Add(relInst, ChangeSetElementState.Created);
                            }
                        }//if
                    }
                }//if
                // The id is overwritten only after the instance and its related items are in the
                // change set; the same "mechanical" string is what ClearPersistentData writes.
                _instance.InstanceId = "mechanical";

                // Create a new instance for the BMechCompInstance
                if (false == _isAssociatedComponent)
                {
                    // The instance's existing relationships are cleared before fresh
                    // component-to-port relationships are built for the ports.
                    _instance.GetRelationshipInstances().Clear();

                    // we need to create an ECInstance for each port now
                    foreach (Port port in _ports)
                    {
                        IECRelationshipInstance compToPortRel = BMECInstanceManager.Instance.CreateECInstance(_networkSystemInfo.ComponentToPortRelation) as IECRelationshipInstance;
            
                        // Each port's instance is replaced by a clone before it is added, so the
                        // change set and the port now refer to the copy, not to the instance the
                        // port came with.
                        port.Instance = (IECInstance)port.Instance.Clone();
                        port.Instance.InstanceId = "port";
                        _changeSet.Add(port.Instance, ChangeSetElementState.Created);
                        compToPortRel.Source = _instance;
                        compToPortRel.Target = port.Instance;
                        _changeSet.Add(compToPortRel, ChangeSetElementState.Created);
                    }
                }
            }
        }

        #endregion
        #region Protected/Public members
        /// <summary>
        /// Constructor using an Bentley.Ustn.Element.EditElemHandle
        /// </summary>
        /// <param name="elmHandle"></param>
        public unsafe BMECObject(Ustn.Element.EditElemHandle* elmHandle)
        {
            // Every constructor registers itself with BMECApi's counter first, which DisposeObject
            // later decrements, and joins the API's collection only while CollectBMECObjects is
            // on.
            BMECApi.Instance.IncBMECObjectCount();
            if (true == BMECApi.Instance.CollectBMECObjects)
            {
                BMECApi.Instance.AddBMECObjectToCollection(this);
            }
            // All building from a native element handle is left to CreateByElementHandle.
            CreateByElementHandle(elmHandle);
        }
        /// <summary>
        /// Constructor using an instance and the number of the nth port on the component.  The port number is
        /// set on the new instance to keep track of it.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="numberPropertyValue"></param>
        public BMECObject(Bentley.ECObjects.Instance.IECInstance instance, int numberPropertyValue)
        {
            BMECApi.Instance.IncBMECObjectCount();
            if (true == BMECApi.Instance.CollectBMECObjects)
            {
                BMECApi.Instance.AddBMECObjectToCollection(this);
            }

            // The port number is handed on to PerformInit, where the one-argument constructor
            // passes -1 instead.
            PerformInit(instance, numberPropertyValue);
        }
        /// <summary>
        /// Constructor with an instance
        /// </summary>
        /// <param name="instance"></param>
        public BMECObject(Bentley.ECObjects.Instance.IECInstance instance)
        {
            BMECApi.Instance.IncBMECObjectCount();
            if (true == BMECApi.Instance.CollectBMECObjects)
            {
                BMECApi.Instance.AddBMECObjectToCollection(this);
            }
            // -1 is passed as the port number when none is given.
            PerformInit(instance, -1);
        }
        /// <summary>
        /// BaseComponent default constructor - do not use directly
        /// </summary>
        public unsafe BMECObject()
        {
            // The default constructor binds to whatever model is active at construction time, and
            // starts with no cached element.
            _modelRef = NativeMethods.mdlModelRef_getActive();
            _elementRef = null;

            // Registration happens before Init so that the object is counted even when it is built
            // with no instance.
            BMECApi.Instance.IncBMECObjectCount();
            if (true == BMECApi.Instance.CollectBMECObjects)
            {
                BMECApi.Instance.AddBMECObjectToCollection(this);
            }
            // we are always initializing here, hanlde anything sent in as false earlier
            Init(null,
                 false,
                 -1);
        }

        /// <summary>
        /// Releases the resources held by this object, adhering to FxCop checks.
        /// </summary>
        private unsafe void DisposeObject()
        {
            // Teardown runs once, and _disposed is set only at the end. The order matters: the
            // graphics cache entry and the BMECH_OBJECT extended-data key are removed while
            // _instance is still reachable, and ClearHistory runs before ClearResources nulls
            // _history. Unlike Clear, the instance, component, system and segment are dropped here
            // without being disposed.
            if (false == _disposed)
            {
                if (0 != _legacyGraphicsId)
                {
                    // A zero id means no GraphicsCache entry was recorded for this object.
                    BMECApi.Instance.GraphicsCache.Remove(_legacyGraphicsId);
                }

                // The BMECH_OBJECT key is removed from the instance's extended data only if the
                // instance, its extended data and the key all exist.
                if (null != _instance && null != _instance.ExtendedData && _instance.ExtendedData.ContainsKey("BMECH_OBJECT"))
                {
                    _instance.ExtendedData.Remove("BMECH_OBJECT");
                }

                ClearHistory();
                ClearResources();
                _instance = null;
                _component = null;
                _relatedInstance = null;
                _networkSystem = null;
                _networkSegment = null;

                // Queued relationships and port changes are discarded without being committed or
                // disposed.
                if (null != _relationships)
                {
                    _relationships.Clear();
                    _relationships = null;
                }

                if (null != _portChanges)
                {
                    _portChanges.Clear();
                    _portChanges = null;
                }

                GC.SuppressFinalize(this);

                // The object count is decremented once per object, matching the increment done in
                // every constructor.
                BMECApi.Instance.DecBMECObjectCount();
     
                _disposed = true;
            }
            // The element reference is cleared on every call, even when the rest of the teardown
            // has already run.
            _elementRef = null;
        }

        #region Public methods
        /// <summary>
        /// Create the actual component
        /// </summary>
        /// <returns></returns>
        public Bentley.Building.Mechanical.Components.IBMechComponent createComponentInstance()
        {
            // The error status starts pessimistic and becomes Success only when a component is
            // produced; any previous component is disposed before the rebuild.
            _errorStatus = BMErrorStatus.ErrInInitialization;
            if (null != _component) 
            {
               if (_component as IDisposable != null)
                    ((IDisposable)_component).Dispose();
                _component = null;
            }

            // The component type comes from the instance, and _placementTool is filled by
            // reference during the same call.
            _component = GetComponentClassFromInstance(_instance, ref _placementTool);
            if (null != _component)
            {
                _errorStatus = BMErrorStatus.Success;
                // The component is linked back to this object; the Component setter does not
                // create this link.
                _component.BMECObject = (IBMECObject)this;
            }
            return _component;
        }
        /// <summary>
        /// Add a relationship to the instance.
        /// </summary>
        /// <param name="relationship"></param>
        public void AddRelationship(IECRelationshipInstance relationship)
        {
            // A relationship is kept only if this instance is its source or target, the instance
            // id is still not persistent, and it is not already in the list; anything else,
            // including null, is silently ignored.
            if (null != relationship)
            {
                if (relationship.Source == _instance || relationship.Target == _instance)
                {
                    if (false == DGNECPluginUtils.IsPersistentId(_instance.InstanceId) && (false == _relationships.Contains(relationship)))
                    {
                        _relationships.Add(relationship);
                    }
                }
            }
        }
        /// <summary>
        /// Order the ports based on their ID.  This will force rebuilding of the port list.
        /// </summary>
        public void OrderPorts()
        {
            // Runs only with two or more regular ports. Regular and tap ports are sorted together
            // with Module1.ComparePortsById, then the regular ports are renumbered from 1 in
            // sorted order and the tap ports are re-added with their IDs unchanged. For example,
            // regular IDs 5, 2, 9 sort to 2, 5, 9 and become 1, 2, 3. With zero or one regular
            // port, nothing changes, not even the tap ports' order.
            List<Bentley.Building.Mechanical.Components.Port> ctList;

            if (null != _ports && 1 < _ports.Count) 
            {
                // make a copy
                ctList = new List<Bentley.Building.Mechanical.Components.Port>();
                // The copy holds every port while both lists are emptied and refilled from the
                // sorted order.
                ctList.AddRange(_ports);

                // Put TapPorts into the lst as well.  These will be sorted with the other ports and
                // will not be removed from the list when given to the component before sorting
                if (null != _tapPorts && 0 != _tapPorts.Count)
                {  // now, put the tap ports in the list
                    ctList.AddRange(_tapPorts);
                }
                // clear both lists
                _ports.Clear();
                _tapPorts.Clear();

                // sort the list
                ctList.Sort(new Comparison<Bentley.Building.Mechanical.Components.Port>(Module1.ComparePortsById));
                int newIdx = 1;

                // reconstruct the lists with the newly sorted values
                foreach (Port port in ctList)
                {
                    // Regular ports come back first, numbered in order as they are added.
                    if (null == port as TapPort)
                    {
                        port.ID = newIdx++;
                        _ports.Add(port);
                    }
                }
                // lets add any tapports that might exist
                foreach (Port port in ctList)
                {
                    // Tap ports are appended in their sorted order but keep their own IDs.
                    if (null != port as TapPort)
                    {
                        _tapPorts.Add(port); 
                    }
                }

                // give the set back in the right order - 
                // well, actually, since this is via reference
                // everything is behind the scenes is updated already
                // but we still reset it for improved readability
                if (null != _component)
                {
                    // The component's port list is replaced with the renumbered regular ports; tap
                    // ports are not given to the component.
                    _component.Ports.Clear();
                    _component.Ports.AddRange(_ports);
                }

                // clean it out
                ctList.Clear();
                if (ctList as IDisposable != null)
                    ((IDisposable)ctList).Dispose();
            }
        }

        // Virtual functions
        public virtual void ReplacePort(Bentley.Building.Mechanical.Components.Port newPort, Bentley.Building.Mechanical.Components.Port oldPort)
        { // override to do any index checks etc... that lives outside of this level of abstraction
            // get the index of the old port and store it
            int idx = _ports.IndexOf(oldPort);

            // copy the information from the old port
            newPort.ID = oldPort.ID;

            // remove the old port typically from the instance and from this collection
            RemovePort(oldPort);

            // if the instance is a new one, we still don't need to add anything
            if (true == DGNECPluginUtils.IsPersistentId(_instance.InstanceId))
            {
                // The new port takes the old port's ID and list position; the position is read
                // before RemovePort shifts the list, so oldPort must be in _ports, because
                // List.Insert rejects the -1 that IndexOf gives for a missing port. A creation is
                // queued only for a component that is already persistent; a new component gets its
                // ports from InitChangeSet.
                PortChangesEntry entry = new PortChangesEntry(newPort, ChangeSetElementState.Created);
                if (null == _portChanges)
                {
                    _portChanges = new List<PortChangesEntry>();
                }

                _portChanges.Add(entry);
            }
            // Inserting at the saved index keeps the replacement exactly where the old port was,
            // with no call to OrderPorts.
            _ports.Insert(idx, newPort);

            // The component's list is refreshed from _ports, so it sees the swap.
            if (null != _component)
            {
                _component.Ports.Clear();
                _component.Ports.AddRange(_ports);
            }
        }
        /// <summary>
        /// Replaces the instance through Init while keeping two things from the old instance: an
        /// explicit UPDATE_GRAPHICS false becomes the no-graphics-update flag, and a freeform
        /// nozzle carries its PLACEMENT_TYPE and TYPE_FOR_DATUM over to the new instance. Instance
        /// is read before any null check, so a current instance must exist.
        /// </summary>
        public void ReInitialize(IECInstance instance)
        {
            IECPropertyValue pv = Instance.GetPropertyValue("UPDATE_GRAPHICS");
            bool noGraphicsUpdate = false;

            if ((null != pv) && (false == pv.IsNull))
            {
                // The cast expects UPDATE_GRAPHICS to hold a boolean; only an explicit false
                // suppresses the graphics update, while a missing or null value lets it happen.
                bool update = (bool)(pv.NativeValue);

                if (false == update)
                {
                    noGraphicsUpdate = true;
                }
            }

            // Freeform nozzles keep their placement type
            if ((null != _instance) && (BMECApi.Instance.InstanceDefinedAsClass(_instance, "NOZZLE", true)))
            {
                IECPropertyValue typeForDatum = _instance.GetPropertyValue("TYPE_FOR_DATUM");
                IECPropertyValue placmentType = _instance.GetPropertyValue("PLACEMENT_TYPE");

                if ((null != typeForDatum) && (typeForDatum.StringValue == "Freeform"))
                {
                    // The old placement type is written onto the incoming instance before Init
                    // installs it.
                    instance["PLACEMENT_TYPE"].StringValue = placmentType.StringValue;
                    instance["TYPE_FOR_DATUM"].StringValue = "Freeform";
                }
            }
            
            Init(instance,
                 noGraphicsUpdate, 
                 -1);
        }

        /// <summary>
        /// For a component that is already persistent, each regular port is queued as Deleted
        /// together with its component-to-port relationship, which is found by class name and
        /// target id and removed from the instance's collection. _ports is then emptied in all
        /// cases, and tap ports are untouched. Unlike RemovePort, the port ids are not checked for
        /// persistence here.
        /// </summary>
        public virtual void ClearPorts()
        {
            if (true == DGNECPluginUtils.IsPersistentId(_instance.InstanceId))
            {
                if (null == _portChanges)
                {
                    _portChanges = new List<PortChangesEntry>();
                }

                foreach (Port doomedPort in _ports)
                {
                    IECRelationshipInstanceCollection compPortRelInstances = _instance.GetRelationshipInstances();

                    // find our port's relationship to the component
                    foreach (IECRelationshipInstance compPortInstanceRel in compPortRelInstances)
                    {
                        // A relationship matches only when it is of the component-to-port class
                        // and its target has the doomed port's id.
                        if (_networkSystemInfo.ComponentToPortRelation == compPortInstanceRel.ClassDefinition.Name && 
                            compPortInstanceRel.Target.InstanceId == doomedPort.Instance.InstanceId)
                        {
                            // remove it and add a change set entry for it
                            compPortRelInstances.Remove(compPortInstanceRel);
                            PortChangesEntry entry = new PortChangesEntry(compPortInstanceRel, ChangeSetElementState.Deleted);
                            _portChanges.Add(entry);
                            // The loop exits right after the removal, so at most one relationship
                            // per port is queued and enumeration does not continue over the
                            // changed collection.
                            break;
                        }
                    }

                    // add in the entries for our port
                    PortChangesEntry entry2 = new PortChangesEntry(doomedPort, ChangeSetElementState.Deleted);
                    _portChanges.Add(entry2);
                }
            }
            // The list is emptied even when nothing was queued, which is the case for a component
            // that is not yet persistent.
            _ports.Clear();

            if (null != _component)
            {
                _component.Ports.Clear();
                _component.Ports.AddRange(_ports);
            }
        }

        /// <summary>
        /// Queues a creation only for a component that is already persistent, then appends the port
        /// and reorders. An ID of 0 means unassigned: with three ports already present, the new one
        /// gets 4, and OrderPorts then renumbers all regular ports by sorted ID whenever there are
        /// at least two.
        /// </summary>
        public virtual void AddPort(Bentley.Building.Mechanical.Components.Port port)
        {
            if (true == DGNECPluginUtils.IsPersistentId(_instance.InstanceId))
            {
                PortChangesEntry entry = new PortChangesEntry(port, ChangeSetElementState.Created);
                if (null == _portChanges)
                {
                    _portChanges = new List<PortChangesEntry>();
                }

                _portChanges.Add(entry);
            }

            if (0 == port.ID) {port.ID = _ports.Count + 1;}
            _ports.Add(port);
            // Reordering also refreshes the component's port list when two or more regular ports
            // exist; with a single port the component list is not updated here.
            this.OrderPorts();
        }

        /// <summary>
        /// Deletions are queued only when both the component and the port already have persistent
        /// ids; otherwise the port is just dropped from the list. The component-to-port
        /// relationship is found by class name and target id, removed from the instance, and queued
        /// ahead of the port itself.
        /// </summary>
        public virtual void RemovePort(Bentley.Building.Mechanical.Components.Port port)
        {
            if (true == DGNECPluginUtils.IsPersistentId(_instance.InstanceId) && 
                true == DGNECPluginUtils.IsPersistentId(port.Instance.InstanceId) )
            {
                IECRelationshipInstanceCollection compPortRelInstances = _instance.GetRelationshipInstances();

                if (null == _portChanges)
                {
                    _portChanges = new List<PortChangesEntry>();
                }

                // find our port's relationship to the component
                foreach (IECRelationshipInstance compPortInstanceRel in compPortRelInstances)
                {
                    if (_networkSystemInfo.ComponentToPortRelation == compPortInstanceRel.ClassDefinition.Name && 
                        compPortInstanceRel.Target.InstanceId == port.Instance.InstanceId)
                    {
                        // remove it and add a change set entry for it
                        compPortRelInstances.Remove(compPortInstanceRel);
                        PortChangesEntry entry = new PortChangesEntry(compPortInstanceRel, ChangeSetElementState.Deleted);
                        _portChanges.Add(entry);
                        // One matching relationship per port is handled, and the loop stops right
                        // after the collection changes.
                        break;
                    }
                }

                // add in the entries for our port
                PortChangesEntry entry2 = new PortChangesEntry(port, ChangeSetElementState.Deleted);
                _portChanges.Add(entry2);
            }

            // List.Remove quietly does nothing for a port that isn't in the list, but the
            // component's list is still rebuilt below.
            _ports.Remove(port);

            if (null != _component)
            {
                _component.Ports.Clear();
                _component.Ports.AddRange(_ports);
            }
        }
        /// <summary>
        /// Clear all information pertaining to undo from the component
        /// </summary>
        public void ClearHistory()
        {
            // Disposes every mark and empties the stack but keeps the stack itself; a null or
            // empty history does nothing.
            if (null != _history && 0 != _history.Count) 
            {
                foreach (IDisposable mark in _history)
                {
                    if (mark != null)
                        mark.Dispose();
                }
                _history.Clear();
            }
        }
        /// <summary>
        /// Clear a mark.  A mark is a place where this object can be undone to.
        /// </summary>
        public void ClearMark()
        {
            // Drops the most recent mark without rolling back to it, unlike Undo; a null or empty
            // history does nothing.
            if (null != _history && 0 != _history.Count)
            {
                MarkEntry lastEntry = _history.Pop();
                if (null != lastEntry)
                {
                    ((IDisposable)lastEntry).Dispose();
                }
            }
        }
        /// <summary>
        /// Create a mark for undoing, aka, a place the instance can be reverted to.
        /// </summary>
        public void CreateMark()
        {
            // Create a 'mark' on our stack
            _history.Push(new MarkEntry(this));
        }
        /// <summary>
        /// Undo back to a previously created mark in the component
        /// </summary>
        public void Undo()
        {
            // Undo pops the newest mark, restores it through RollBack and then disposes it;
            // calling it again steps back to the next older mark.
            if (0 != _history.Count)  // Don't pop past the initial mark
            {
                MarkEntry lastEntry = _history.Pop();
                if (null != lastEntry)
                {
                    lastEntry.RollBack();
                    ((IDisposable)lastEntry).Dispose();
                }
            }
        }
        /// <summary>
        /// Copy information about the source to this component
        /// </summary>
        /// <param name="sourceComponent"></param>
        public void InheritBackwardRelationships(BMECObject sourceComponent)
        {
            // For each relationship of the source component, checks whether this instance already
            // has a relationship of the same class whose target id equals this instance's id; if
            // none is found, it creates one with this Instance in the source's place, keeping the
            // direction, and commits it at once in its own change set. Commit errors go to the
            // message center as message and stack trace and are rethrown.
            bool          found;
            BMECApi       api = BMECApi.Instance;

            if (null != sourceComponent)
            {
                // GetRelationships is called with null and false as its extra arguments; null
                // entries from it are skipped.
                List<RelationArgs> sourceRelationships = api.GetRelationships(sourceComponent.Instance, null, false);

                if (null != sourceRelationships)
                {
                    foreach (RelationArgs relationship in sourceRelationships)
                    {
                        found = false;

                        if (null != relationship)
                        {
                            // Existing relationships are looked up in the backward direction under
                            // the same relationship name.
                            IECRelationshipInstanceCollection foundRelationships = api.FindRelationshipInstancesFor(_instance,
                                                                                                                    relationship.RelationshipName,
                                                                                                                    RelatedInstanceDirection.Backward);
                            if (null != foundRelationships)
                            {
                                ChangeSet relationshipChangeSet;

                                foreach (IECRelationshipInstance relations in foundRelationships)
                                {
                                    // A candidate counts only if its class name matches exactly
                                    // and its target is this instance; other entries are passed
                                    // over.
                                    if (relationship.RelationshipName != relations.ClassDefinition.Name)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        if (_instance.InstanceId == relations.Target.InstanceId)
                                        {
                                            found = true;
                                            break;
                                        }
                                    }
                                }

                                if (false == found)
                                {
                                    //Create new relationship here
                                    IECRelationshipInstance newRelations = (IECRelationshipInstance)BMECInstanceManager.Instance.CreateECInstance(relationship.RelationshipName);
                                    // Forward relationships get this instance as source and the
                                    // related instance as target; backward ones are reversed, so
                                    // the new link mirrors the source component's.
                                    if (RelatedInstanceDirection.Forward == relationship.Direction)
                                    {
                                        newRelations.Source = Instance;
                                        newRelations.Target = relationship.RelatedInstance;
                                    }
                                    else
                                    {
                                        newRelations.Source = relationship.RelatedInstance;
                                        newRelations.Target = Instance;
                                    }

                                    // Each missing relationship is committed on its own, so an
                                    // exception partway leaves the ones before it committed.
                                    relationshipChangeSet = new ChangeSet();
                                    relationshipChangeSet.Add(newRelations, ChangeSetElementState.Created);
                                    if (null != relationshipChangeSet)
                                    {
                                        try
                                        {
                                            api.BMPersistenceService.CommitChangeSet(api.Connection, relationshipChangeSet);
                                        }
                                        catch (Exception ex)
                                        {
                                            api.SendToMessageCenter(MessageCenterAction.Message_Error, ex.Message);
                                            api.SendToMessageCenter(MessageCenterAction.Message_Error, ex.StackTrace);
                                            throw;
                                        }
                                        finally
                                        {
                                            // The temporary change set is disposed whether the
                                            // commit succeeds or throws.
                                            if (relationshipChangeSet as IDisposable != null)
                                                ((IDisposable)relationshipChangeSet).Dispose();
                                        }
                                    }
                                }
                            }                           
                        }               
                    }
                }
            }
        }

        /// <summary>
        /// Copy information about the source to this component
        /// </summary>
        /// <param name="sourceComponent"></param>
        public void CopyUpdatedDefaults(BMECObject sourceComponent)
        {
            // For each property of this class that carries a DEFAULT_VALUE custom attribute with a
            // VALUE, and that is writable here, the source component's value for the same property
            // is copied in. Values move as strings and are parsed by type: String, Double, Integer
            // and Boolean, while other types are skipped. For example, source "12.5" fills a
            // double with 12.5, but Int32.Parse throws on it for an integer property. Any
            // exception is logged and rethrown, and properties copied before it stay copied.
            BMECApi api = BMECApi.Instance;
            try
            {
                if (null != sourceComponent)
                {
                    IECClass targetClass  = Instance.ClassDefinition;

                    if (null != targetClass)
                    {
                        foreach (IECProperty eachProperty in targetClass)
                        {
                            IECPropertyValue targetPropValue = Instance.GetPropertyValue(eachProperty.Name);
                            // The attribute is only checked for presence and a non-null VALUE; its
                            // value itself is never copied.
                            IECInstance caInstance = eachProperty.GetCustomAttributes("DEFAULT_VALUE");

                            if (null != caInstance && 
                                null != caInstance["VALUE"] &&
                                false == targetPropValue.IsReadOnly)
                            {
                                IECPropertyValue sourcePropValue = sourceComponent.Instance.GetPropertyValue(eachProperty.Name);

                                // A missing or null source value leaves the target property as it
                                // is.
                                if (null == sourcePropValue || sourcePropValue.IsNull)
                                {
                                    continue;
                                }

                                string valueString = sourcePropValue.StringValue;

                                if (Bentley.ECObjects.ECObjects.StringType == targetPropValue.Type)
                                {
                                    targetPropValue.StringValue = valueString;
                                }
                                else if (Bentley.ECObjects.ECObjects.DoubleType == targetPropValue.Type)
                                {
                                    // Double.Parse and the other Parse calls use the current
                                    // culture, so a value written under another decimal separator
                                    // can fail here.
                                    targetPropValue.DoubleValue = Double.Parse(valueString);
                                }
                                else if (Bentley.ECObjects.ECObjects.IntegerType == targetPropValue.Type)
                                {
                                    targetPropValue.IntValue = Int32.Parse(valueString);
                                }
                                else if (Bentley.ECObjects.ECObjects.BooleanType == targetPropValue.Type)
                                {
                                    targetPropValue.NativeValue = Boolean.Parse(valueString);
                                }
                            }
                        }
                    }
                }//if
            }
            catch (Exception ex)
            {
                api.SendToMessageCenter(MessageCenterAction.Message_Error, ex.Message);
                api.SendToMessageCenter(MessageCenterAction.Message_Error, ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Copy mapped properties from this to the target
        /// </summary>
        /// <param name="targetComponent"></param>
        public void CopyMappedProperties(BMECObject targetComponent)
        {
            // Copies this component's values into the target as directed by each property's
            // PROPERTY_MAPPINGS_FOR_REPLACE attribute. Each MAPPED_TO entry reads
            // "Class|Property": an empty class part applies to any target class, otherwise the
            // class part must equal the target class name. The first mapping that writes
            // successfully ends the search for that property. Per-mapping conversion errors are
            // logged and the next mapping is tried; errors outside that are logged and rethrown.
            BMECApi api = BMECApi.Instance;
            try
            {
                // Mapping entries are split on '|' only.
                char[] splitArray = {'|'};

                // Make sure that this object is initialized.
                if ((null != targetComponent) && 
                    (null != targetComponent.Instance) && 
                    (null != Instance))
                {
                    IECClass sourceClass            = Instance.ClassDefinition;

                    if (null != sourceClass)
                    {
                        foreach (IECProperty eachProperty in sourceClass)
                        {
                            IECPropertyValue sourcePropValue = Instance.GetPropertyValue(eachProperty.Name);

                            // Properties of this component that are null or missing are skipped
                            // entirely.
                            if ((null != sourcePropValue) && (false == sourcePropValue.IsNull))
                            {
                                // Get the PROPERTY_MAPPINGS_FOR_REPLACE Custom TargetPropertyValue Attributes
                                string valueString = sourcePropValue.StringValue;
                                IECInstance caInstance = eachProperty.GetCustomAttributes("PROPERTY_MAPPINGS_FOR_REPLACE");

                                if ((null != caInstance) &&
                                    (null != caInstance["MAPPED_TO"]))
                                {
                                    IECArrayValue arrayValue;
                                    
                                    // A MAPPED_TO value that is not an array, or an empty array,
                                    // skips the property.
                                    arrayValue = caInstance["MAPPED_TO"] as IECArrayValue;

                                    if ((null != arrayValue) && 
                                        (0 != arrayValue.Count))
                                    {
                                        string[]    arrTmp;

                                        for (int valueIndex = 0; valueIndex < arrayValue.Count; ++valueIndex)
                                        {
                                            if (arrayValue[valueIndex] != null && !arrayValue[valueIndex].IsNull)
                                            {
                                                // For example, "ClassA|LENGTH" splits into the class
                                                // part "ClassA" and the property part "LENGTH"; a
                                                // third part such as "|X" would be ignored.
                                                arrTmp = arrayValue[valueIndex].StringValue.Split(splitArray);

                                                // Entries without a '|' give a single part and are
                                                // skipped.
                                                if (null != arrTmp && 
                                                    arrTmp.Length >= 2)
                                                {
                                                    //If [valueIndex][0]=='' the copy data to all non us class names otherwise copy based on class name...
                                                    if (!string.IsNullOrEmpty(arrTmp[0]) && targetComponent.Instance.ClassDefinition.Name != arrTmp[0])
                                                    {
                                                        continue;
                                                    }

                                                    if (string.IsNullOrEmpty(arrTmp[1]))
                                                    {
                                                        continue;
                                                    }

                                                    // The target property is looked up by name through
                                                    // FindPropertyValue; missing or read-only target
                                                    // properties move on to the next mapping.
                                                    IECPropertyValue targetPropValue = targetComponent.Instance.FindPropertyValue(arrTmp[1], true, false, false);
                                                    if ((null != targetPropValue) && 
                                                        (false == targetPropValue.IsReadOnly))
                                                    {
                                                        try
                                                        {
                                                            if (Bentley.ECObjects.ECObjects.StringType == targetPropValue.Type)
                                                            {
                                                                targetPropValue.StringValue = valueString;
                                                            }
                                                            else if (Bentley.ECObjects.ECObjects.DoubleType == targetPropValue.Type)
                                                            {
                                                                targetPropValue.DoubleValue = Double.Parse(valueString);
                                                            }
                                                            else if (Bentley.ECObjects.ECObjects.IntegerType == targetPropValue.Type)
                                                            {
                                                                targetPropValue.IntValue = Int32.Parse(valueString);
                                                            }
                                                            else if (Bentley.ECObjects.ECObjects.BooleanType == targetPropValue.Type)
                                                            {
                                                                targetPropValue.NativeValue = Boolean.Parse(valueString);
                                                            }
                                                            else
                                                            {
                                                                // An unsupported target type moves on to the next
                                                                // mapping rather than counting as a successful copy.
                                                                continue;
                                                            }
                                                            // Reached only after a successful write, so later
                                                            // mappings for the same source property are not
                                                            // applied.
                                                            break;
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            api.SendToMessageCenter(MessageCenterAction.Message_Error, ex.Message);
                                                            api.SendToMessageCenter(MessageCenterAction.Message_Error, ex.StackTrace);
                                                        }
                                                    }//if
                                                }//if
                                            }//if
                                        }//for
                                    }//if
                                    else
                                    {
                                        continue;
                                    }
                                }//if
                            }//if
                            else
                            {
                                continue;
                            }
                        }
                    }
                }//if
            }
            catch (Exception ex)
            {
                api.SendToMessageCenter(MessageCenterAction.Message_Error, ex.Message);
                api.SendToMessageCenter(MessageCenterAction.Message_Error, ex.StackTrace);
                throw ex;
            }
        }//CopyMappedProperties

        /// <summary>
        /// Copy values from source to target if the values match then we can copy
        /// propertis if they are mapped
        /// </summary>
        /// <param name="targetComponent"></param>
        public void MatchAndCopyProperties(BMECObject targetComponent)
        {
            // For each property of this class with a PROPERTY_MATCH_DURING_REPLACE attribute
            // listing COPY_PROPERTIES, compares this component's string value with the target's
            // value for the same property; only when they are equal are the listed properties
            // copied from this component to the target as strings. For example, SIZE "100" on both
            // sides copies the list, while "100" against "150" copies nothing. Exceptions are
            // logged and rethrown.
            BMECApi api = BMECApi.Instance;
            try
            {
                // Make sure that this object is initialized.
                if (null != targetComponent && null != targetComponent.Instance && null != Instance )
                {
                    IECClass targetClass  = Instance.ClassDefinition;

                    if (null != targetClass)
                    {
                        foreach (IECProperty eachProperty in targetClass)
                        {
                            // Properties that are null on this side cannot take part in a match
                            // and are skipped.
                            IECPropertyValue sourcePropValue = Instance.GetPropertyValue(eachProperty.Name);

                            if (null == sourcePropValue || true == sourcePropValue.IsNull)
                            {
                                continue;
                            }

                            // Get the PROPERTY_MATCH_DURING_REPLACE Custom Attributes
                            IECInstance caInstance = eachProperty.GetCustomAttributes("PROPERTY_MATCH_DURING_REPLACE");
                            
                            if (null != caInstance && null != caInstance["COPY_PROPERTIES"])
                            {
                                IECArrayValue caValue = caInstance["COPY_PROPERTIES"] as IECArrayValue;

                                if (null != caValue && 0 != caValue.Count)
                                {
                                    string sourceValueString    = sourcePropValue.StringValue;
                                    // sourcePropValue is reused from here on to hold the target's
                                    // values as well as the source's.
                                    sourcePropValue             = targetComponent.Instance[eachProperty.Name];
                                    
                                    if (null == sourcePropValue || sourcePropValue.IsNull)
                                    {
                                        continue;
                                    }

                                    string targetValueString    = sourcePropValue.StringValue;

                                    // String.Compare with two arguments is case-sensitive and
                                    // culture-sensitive; any difference, including case, blocks
                                    // the copy.
                                    if (0 != String.Compare(sourceValueString, targetValueString))
                                    {
                                        continue;
                                    }
                                    
                                    for(int index = 0; index < caValue.Count; ++index)
                                    {
                                        if (null != caValue[index] && false == caValue[index].IsNull)
                                        {
                                            string matchProperty = caValue[index].StringValue;
                                            // Each listed property is read from this component,
                                            // and a missing or null value skips it.
                                            sourcePropValue      = Instance.FindPropertyValue(matchProperty, false, false, false);

                                            if (null != sourcePropValue && false == sourcePropValue.IsNull)
                                            {
                                                sourceValueString   = sourcePropValue.StringValue;
                                                // The target lookup uses true as its second argument
                                                // where the source lookup passes false, and a
                                                // missing target property is skipped.
                                                sourcePropValue     = targetComponent.Instance.FindPropertyValue(matchProperty, true, false, false);

                                                if (null != sourcePropValue)
                                                {
                                                    // The value is written as a string whatever the
                                                    // target property's type.
                                                    sourcePropValue.StringValue = sourceValueString;
                                                }
                                            }//if
                                        }//if
                                    }//for
                                }//if
                                else
                                {
                                    continue;
                                }
                            }//if
                            else
                            {
                                continue;
                            }
                        }
                    }
                }//if
            }
            catch (Exception ex)
            {
                api.SendToMessageCenter(MessageCenterAction.Message_Error, ex.Message);
                api.SendToMessageCenter(MessageCenterAction.Message_Error, ex.StackTrace);
                throw ex;
            }
        }

        /// <summary>
        /// Copy the listed property values from this component to the target
        /// without requiring a match
        /// </summary>
        /// <param name="targetComponent"></param>
        public void CopyPropertiesWithoutMatch(BMECObject targetComponent)
        {
            // Unlike MatchAndCopyProperties, this reads the PROPERTY_MATCH_DURING_REPLACE
            // attribute from the class rather than from each property, and copies every listed
            // property unconditionally, with no value comparison. Missing or null values on either
            // side are skipped, and exceptions are logged and rethrown.
            BMECApi api = BMECApi.Instance;
            try
            {
                // Make sure that this object is initialized.
                if (null != targetComponent && null != targetComponent.Instance && null != Instance)
                {
                    IECClass targetClass  = Instance.ClassDefinition;

                    if (null != targetClass)
                    {
                        // Get the PROPERTY_MATCH_DURING_REPLACE Custom Attributes
                        IECInstance caInstance = targetClass.GetCustomAttributes("PROPERTY_MATCH_DURING_REPLACE");
                        if (null != caInstance && null != caInstance["COPY_PROPERTIES"])
                        {
                            IECArrayValue caValue = caInstance["COPY_PROPERTIES"] as IECArrayValue;

                            if (null != caValue && 0 != caValue.Count)
                            {
                                for(int index = 0; index < caValue.Count; ++index)
                                {
                                    if (null != caValue[index] && false == caValue[index].IsNull)
                                    {
                                        string matchProperty = caValue[index].StringValue;
                                        // The source lookup passes false as its second argument,
                                        // while the target lookup below passes true.
                                        IECPropertyValue sourcePropValue = Instance.FindPropertyValue(matchProperty, false, false, false);

                                        if (null != sourcePropValue && false == sourcePropValue.IsNull)
                                        {
                                            string sourceValueString = sourcePropValue.StringValue;
                                            sourcePropValue = targetComponent.Instance.FindPropertyValue(matchProperty, true, false, false);

                                            if (null != sourcePropValue)
                                            {
                                                // The copy always goes through StringValue, so the
                                                // target property's type decides how the string is
                                                // taken in.
                                                sourcePropValue.StringValue = sourceValueString;
                                            }
                                        }//if
                                    }//if
                                }//for
                            }//if
                        }//if
                    }
                }//if
            }
            catch (Exception ex)
            {
                api.SendToMessageCenter(MessageCenterAction.Message_Error, ex.Message);
                api.SendToMessageCenter(MessageCenterAction.Message_Error, ex.StackTrace);
                throw ex;
            }
        }//CopyPropertiesWithoutMatch

        /// <summary>
        /// Sync attributes and component instance based on a transform.
        /// </summary>
        /// <param name="pTransform"></param>
        public unsafe void SyncTransform(transform* pTransform)
        {
            // Applies the native transform to this object, then commits the instance as Modified
            // in a short-lived change set with UPDATING_DATA_ONLY set, so the change is persisted
            // at once rather than waiting for _changeSet.
            BMECApi api = BMECApi.Instance;

            // Resync attributes with instance.
            SetTransform(pTransform);
            // UpdateTransform runs after SetTransform and before the commit, so the committed
            // instance reflects the new transform.
            UpdateTransform();

            _instance.ExtendedDataValueSetter["UPDATING_DATA_ONLY"] = true;
            using (ChangeSet changeSet = new ChangeSet())
            {
                changeSet.Add(_instance, ChangeSetElementState.Modified);
                api.BMPersistenceService.CommitChangeSet(api.Connection, changeSet);
            }
        }

        /// <summary>
        /// Get the component transform.
        /// </summary>
        /// <param name="pTransform"></param>
        public unsafe void GetTransform(transform* pTransform)
        {
            // Writes the stored _transform into the caller's native buffer; nothing is read back
            // from the element first.
            Bentley.Building.Mechanical.Components.ComponentHelper.Instance.ConvertToNativeTransform(new global::System.IntPtr(pTransform), this._transform);
        }
        /// <summary>
        /// Get class names of those who can be swapped
        /// </summary>
        public System.Collections.Generic.List<string> GetPeerClassNames()
        {
            // Lists the names of classes derived from this class's first base class within that
            // base class's schema, leaving out this class's own name. For example, a base Valve
            // with GateValve and GlobeValve derived from it, read from a GateValve, gives
            // ["GlobeValve"].
            List<string>   retList   = new List<string>();
            IECClass       baseClass = null;

            List<IECClass> classList = null;

            if (null != Instance.ClassDefinition.BaseClasses[0])
            {
                baseClass = Instance.ClassDefinition.BaseClasses[0];
            }

            if (null != baseClass)
            {
                // The analyzer is given only the base class's schema, so derived classes defined
                // in other schemas are not found.
                ECSchemaAnalyzer schemaAnalyzer = new ECSchemaAnalyzer(new IECSchema[] { baseClass.Schema });
                ECSchemaAnalyzer.ECClassDescriptor cd = schemaAnalyzer.GetClassDescriptor(baseClass);

                if (null != cd)
                {
                    classList = cd.GetDerivedClasses(false);
                }

                // The comparison with ClassName is exact and case-sensitive.
                for(int index = 0; index < classList.Count; ++index)
                {
                    if (false == classList[index].Name.Equals(ClassName))
                    {
                        retList.Add(classList[index].Name);
                    }
                }
            }

            return retList;
        }

        // Check if end is flanged.  End index is the index of the port, 0 based
        public bool IsEndFlanged(int nth)
        {
            // Only regular ports can be checked, indexed from 0; an out-of-range index or a
            // missing or null END_PREPARATION gives false. The result is true when the API calls
            // the end preparation either flanged or wafered.
            if (nth < 0 || nth >= _ports.Count)
            {
               return false;
            }
    
            IECInstance ecInstance = this._ports[nth].Instance;
    
            IECPropertyValue propValue = ecInstance.GetPropertyValue("END_PREPARATION");

            if (null == propValue || true == propValue.IsNull)
            {
                return false;
            }

            BMECApi api = BMECApi.Instance;
    
            if (false == api.IsEndFlanged(propValue.StringValue) && 
                false == api.IsEndWafered(propValue.StringValue))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Indices cover the regular ports followed by the tap ports, since CreatePortList reorders
        /// and joins both lists. On success it stores the named double in *pVal and returns 0;
        /// otherwise it returns 32768 and leaves *pVal untouched. For example, with three ports and
        /// one tap port, indices 0 to 3 succeed and 4 fails.
        /// </summary>
        public unsafe int GetNthPointProperty(string propName, double* pVal, int nTh)
        {
            List<Port> portList = CreatePortList();

            if (nTh >= 0 && nTh < portList.Count) 
            {
                *pVal = portList[nTh].Instance[propName].DoubleValue;
            
                portList.Clear();
                if (portList as IDisposable != null)
                    ((IDisposable)portList).Dispose();

                return 0;
            }

            portList.Clear();
            if (portList as IDisposable != null)
                ((IDisposable)portList).Dispose();

            return 32768;
        }

        /// <summary>
        /// Works like GetNthPointProperty but writes the double into the nth port's named property;
        /// both calls renumber regular ports through OrderPorts as a side effect.
        /// </summary>
        public int SetNthPointProperty(string propName, double val, int nTh)
        {
            List<Port> portList = CreatePortList();

            if (nTh >= 0 && nTh < portList.Count) 
            {
                portList[nTh].Instance[propName].DoubleValue = val;
            
                portList.Clear();
                if (portList as IDisposable != null)
                    ((IDisposable)portList).Dispose();

                return 0;
            }

            portList.Clear();
            if (portList as IDisposable != null)
                ((IDisposable)portList).Dispose();

            return 32768;
        }

        // Get the diameter for this indexed point.
        public unsafe int GetNthPointDiameter(double* pDiameter, int nTh)
        {
            // Only fluid ports have a diameter: any other port at that index returns 32768. The
            // stored diameter is scaled by _modelRef's units per sub-unit, so a diameter of 2 with
            // 1000 units per sub-unit gives 2000.
            List<Port> portList = CreatePortList();

            if (nTh >= 0 && nTh < portList.Count) 
            {
                FluidPort FlPort = portList[nTh] as Bentley.Building.Mechanical.Components.FluidPort;

                if (null == FlPort)
                {
                    portList.Clear();
                    if (portList as IDisposable != null)
                        ((IDisposable)portList).Dispose();

                    return 32768;
                }

                *pDiameter = NativeMethods.mdlModelRef_getUorPerSub(_modelRef) * FlPort.Diameter;

                portList.Clear();
                if (portList as IDisposable != null)
                    ((IDisposable)portList).Dispose();

                return 0;
            }

            portList.Clear();
            if (portList as IDisposable != null)
                ((IDisposable)portList).Dispose();

            return 32768;
        }

        /// <summary>
        /// Clear the persistent data and the component only at a given time.  This might be used if
        /// the component needs to be redefined for some reason while preserving as much of the
        /// external data as possible
        /// </summary>
        public unsafe void ClearPersistentData()
        {            
            // Overwrites the ids of the regular ports and the instance with "mechanical", the same
            // string InitChangeSet writes on new components, forgets the cached element, and
            // rebinds to the active model, recomputing the read-only flag. Tap port ids are left
            // unchanged.
            foreach (Port port in _ports)
            {
                port.Instance.InstanceId = "mechanical"; 
            }
            _instance.InstanceId = "mechanical";  
            _elementRef = null;

            Ustn.DgnModelRef* temp = NativeMethods.mdlModelRef_getActive();
            _modelRef      = temp;
            // Any non-zero native result counts as read-only.
            _isReadOnly    = (0 == NativeMethods.mdlModelRef_isReadOnly(temp)) ? false : true;
        }

        /// <summary>
        /// Refresh this component and it's element reference.  This will cause a new element
        /// node to be set as well.
        /// </summary>
        public unsafe void Refresh()
        {
            // Rebuilds the object from its current element: a native element handle is allocated
            // and initialized from Element and _modelRef, then Clear discards the state and
            // CreateByElementHandle rebuilds from the handle, which is freed afterward. Nothing
            // happens once the object is disposed or while the instance id is not persistent.
            if (false == _disposed && true == DGNECPluginUtils.IsPersistentId(_instance.InstanceId))
            {
                // The handle is built before Clear runs, because Element reads _instance, and
                // Clear sets it to null.
                EditElemHandle* aeeh = (EditElemHandle*)Utilities.msd.msd_Malloc(Marshal.SizeOf(typeof(EditElemHandle)));
                bool handled = false;

                EditElemHandle* eehElement;
                try
                {
                    if (null != aeeh)
                    {
                        eehElement = Utilities.msd.eeh_init(aeeh, Element, _modelRef);
                        handled = true;
                    }
                    else
                    {
                        // If allocation fails, the rebuild still goes ahead with a null handle.
                        eehElement = null;
                        handled = true;
                    }
                }
                finally
                {
                    // The buffer is released here only if an exception left handled false.
                    if (false == handled)
                    {
                        Utilities.msd.free((void*)aeeh);
                    }
                }

                Clear();
                CreateByElementHandle(eehElement);

                // The element descriptor is freed only when eeh_init produced one.
                if (null != eehElement)
                    Bentley.Ustn.ElementAPI.ElementAPI.mdlElmdscr_freeAll(ref eehElement, (uint)DEVE_CORRUPTION_BEHAVTOLERANCE_ENUM.DEVE_CORRUPTION_BEHAVTOLERANCE_Ignore);
            }
        }

        /// <summary>
        /// Resync transforms..
        /// </summary>
        public unsafe void Resync()
        {
            // Requires a component: Setup runs on it before the 3D element description is rebuilt.
            _component.Setup();
            Get3DElementDescr();
        }

        /// <summary>
        /// Create a port list.
        /// </summary>
        /// <returns></returns>
        public List<Port> CreatePortList()
        {
            // Calls OrderPorts first, so the result is in ID order, then returns a new list of the
            // regular ports followed by the tap ports. The caller owns the list, but its entries
            // are the same port objects this component holds.
            List<Port> portList = new List<Port>();

            this.OrderPorts();
            portList.AddRange(_ports);

            if (0 != _tapPorts.Count)
            {
                portList.AddRange(_tapPorts);
            }

            return portList;
        }

        /// <summary>
        /// Update all port connections.
        /// </summary>
        public void UpdateConnections()
        {
            // UpdateConnectionAtPort is called for each regular port index from 0 to Count - 1;
            // tap ports are not visited.
            BMECApi api = BMECApi.Instance;
            if (0 < _ports.Count) {
               for (int n=0; n < _ports.Count; n++)
               {
                  UpdateConnectionAtPort(n);
               }
            }
        }

        #endregion

        #endregion

        #region public properties

        /// <summary>
        /// When UPDATE_GRAPHICS is missing or null, the answer falls back to whether a component
        /// exists; otherwise the stored boolean decides.
        /// </summary>
        public bool AllowGraphicsUpdate 
        { 
            get 
            {
                IECPropertyValue pv = _instance.GetPropertyValue("UPDATE_GRAPHICS");

                if (null == pv) { return (null == this._component) ? false : true; } // if not set, we can't allow it

                if (pv.IsNull) { return (null == this._component) ? false : true;} // if not set, we can't allow it

                // The cast expects the property to hold a boolean.
                bool update = (bool)(pv.NativeValue);
                return (update) ? true : false;
            }

            set
            {
                IECPropertyValue pv;
                IECInstance      instance;

                // The instance is kept in a local because Clear below sets _instance to null
                // before Init needs it again.
                instance = _instance;
                // If UPDATE_GRAPHICS cannot be found, the setter does nothing at all.
                pv = instance.FindPropertyValue("UPDATE_GRAPHICS", true, false, false);
                if (null != pv)
                {
                    pv.NativeValue = value;
                    // Clear the component only and recreate using the same instance 
                    Clear();
                    // History and native resources are released as well, so any earlier undo marks
                    // are lost when the flag changes.
                    ClearHistory();
                    ClearResources();
                    // This graphics flag is a state that is used to regenerate the parent solid.
                    Init(instance,
                         (true == value) ? false : true,
                         -1);
                }
            }
        }

        public bool Disposed 
        { 
            get
            {
                return _disposed;
            }
        }

        public virtual Bentley.Geometry.DTransform3d Transform3d 
        { 
            get
            {
                return _transform;
            }

            set
            {
                _transform = value;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
        }

        public NetworkSystemInfo NetworkSysInfo
        {
            get
            {
                return _networkSystemInfo;
            }
        }

        /// <summary>
        /// Read straight from _networkSystemInfo, which must be set.
        /// </summary>
        public ushort Discipline
        {
            get
            {
                return _networkSystemInfo.Discipline;
            }
        }

        /// <summary>
        /// getEnableBaseline
        /// </summary>
        /// <returns></returns>
        public bool EnableBaseline
        {
            get
            {
                return _enableBaseline;
            }

            // True replaces the change set with a new ChangeSet(true); false disposes it. In both
            // cases InitChangeSet then runs, reseeding from the current state, and creates a plain
            // change set when the field is null, so _changeSet is never null afterward.
            set
            {
                _enableBaseline = value;

                if (true == value)
                {
                    _changeSet = new ChangeSet(true);

                    InitChangeSet();
                }
                else
                {
                    if (null != _changeSet)
                    {
                        _changeSet.Dispose();
                        _changeSet = null;
                    }

                    InitChangeSet();
                }
            }
        }

        /// <summary>
        /// Read by InitChangeSet to decide whether regular ports go into the change set.
        /// </summary>
        public bool IsAssociatedComponent
        {
            get 
            { 
                return _isAssociatedComponent; 
            }
            set 
            { 
                _isAssociatedComponent = value; 
            }
        }

        /// <summary>
        /// Get the justification
        /// </summary>
        public BMdJustification Justification
        {
            get { return _justification; }
            set { _justification = value; }
        }

        /// <summary>
        /// A null system is derived from the segment on first read; if no segment is set, null
        /// comes back.
        /// </summary>
        public IECInstance NetworkSystem
        {
            get 
            {
                if (null == _networkSystem)
                {
                    SetSystemFromSegment();
                }
                return _networkSystem; 
            }

            set
            {
                if (_networkSystem != value)
                {
                    // if they already was one, this is an update operation
                    bool bUpdating = (null == _networkSystem) ? false : true;
                    // Assigning the same reference does nothing. The LINENUMBER and
                    // HVAC_IDENTIFICATION_CODE updates below run only when an earlier system was
                    // replaced, not on the first assignment.
                    _networkSystem = value;

                    // perform the rest of the work that can be done somewhere but will modify the system
                    // attribute appropriately
                    IECInstance  inst = this._instance;

                    // Each of the two properties is written only when it exists on the instance
                    // and is writable.
                    if (null != inst &&
                        true == bUpdating)
                    {
                        IECPropertyValue lineNumber = inst.FindPropertyValue("LINENUMBER", true, false, false);
                        if (null != lineNumber && false == lineNumber.IsReadOnly)
                        {
                            var ns = this._networkSystem;
                            // The property takes the new system's NAME, or "" when the system is
                            // set to null; for example, switching to a system named CHW-1 sets
                            // LINENUMBER to "CHW-1".
                            lineNumber.StringValue = (null != ns) ? ns["NAME"].StringValue : "";
                        }

                        IECPropertyValue hvacCode = inst.FindPropertyValue("HVAC_IDENTIFICATION_CODE", true, false, false);
                        if (null != hvacCode && false == hvacCode.IsReadOnly)
                        {
                            var ns = this._networkSystem;
                            hvacCode.StringValue = (null != ns) ? ns["NAME"].StringValue : "";
                        }
                    }
                }
            }
        }
      
        public IECInstance NetworkSegment
        {
            get 
            {
                return _networkSegment; 
            }
            set
            {
                // Setting the segment does not clear _networkSystem, so a system found earlier
                // from an old segment stays in place.
                _networkSegment = value;  
            }
        }

        public bool IsValid
        {
            get
            {
                BMECApi api = BMECApi.Instance;
                // True only when an instance exists and BMECApi reports it as defined as the
                // DEVICE class.
                return (null != _instance && api.InstanceDefinedAsClass(_instance, "DEVICE", true)) ? true : false;
            }
        }

        public string PlacementTool
        {
            get
            {
                return _placementTool;
            }
        }

        /// <summary>
        /// Get the actual component of this instance.
        /// </summary>
        public Bentley.Building.Mechanical.Components.IBMechComponent Component
        {
            get
            {
                return _component;
            }

            // Unlike createComponentInstance, the setter neither disposes the previous component
            // nor links the new one back to this object.
            set
            {
                _component = value;
            }
        }

        /// <summary>
        /// Get a property container instance from the component.  This property container will be a GridContainer
        /// </summary>
        public virtual Bentley.ApplicationFramework.Interfaces.IPropertyContainer PropertyContainer
        {
            // Created on first read and reused until ClearResources releases it.
            get
            {
                if (null == _propertyContainer)
                {
                    _propertyContainer = new BMECPropertyContainer(this);
                }

                return _propertyContainer;
            }
        }
        /// <summary>
        /// Get the class name
        /// </summary>
        public virtual string ClassName
        {
            get 
            {
                IECInstance  instance = _instance;
                // An empty string, not null, is returned when there is no instance.
                return (null != instance) ? instance.ClassDefinition.Name : "";
            }
        }
        /// <summary>
        /// Get the schema of the class
        /// </summary>
        public virtual IECSchema Schema
        {
            get
            {
                IECInstance  instance = _instance;
                return (null != instance) ? instance.ClassDefinition.Schema : null;
            }
        }
        /// <summary>
        /// Get the instance
        /// </summary>
        public virtual Bentley.ECObjects.Instance.IECInstance Instance
        {
            get
            {
                return _instance;
            }

            // Reinitializes with no graphics update and no port number; unlike ReInitialize, it
            // neither consults UPDATE_GRAPHICS nor carries over freeform nozzle placement.
            set
            {
                Init(value, true, -1);    
            }
        }

        public virtual Bentley.ECObjects.Instance.IECInstance RelatedInstance
        {
            get
            {
                return _relatedInstance;
            }

            set
            {
                _relatedInstance = value;
            }
        }
        /// <summary>
        /// Get the element ref
        /// </summary>
        public unsafe IElementRef* Element
        {
            get
            {
                // The element is resolved through the API only when the object is live, the
                // instance id is persistent and nothing is cached yet; otherwise the cached value,
                // possibly null, is returned.
                if (false == _disposed && true == DGNECPluginUtils.IsPersistentId(_instance.InstanceId) && null == _elementRef)
                {
                    BMECApi api = BMECApi.Instance;
                    _elementRef = api.GetElementRef(_instance);
                }
                return _elementRef;
            }
        }       
        /// <summary>
        /// Get the tapPorts
        /// </summary>
        public System.Collections.Generic.List<Bentley.Building.Mechanical.Components.Port> TapPorts
        {
            // The live list is returned; changes made through it are neither queued in
            // _portChanges nor passed on to the component.
            get { return _tapPorts; }
        }

        /// <summary>
        /// Get the ports
        /// </summary>
        public virtual System.Collections.Generic.List<Bentley.Building.Mechanical.Components.Port> Ports
        {
            // The live list is returned; use AddPort, RemovePort, ReplacePort or ClearPorts so
            // that changes to a persistent component are queued.
            get { return _ports; }
        }

        /// <summary>
        /// Get the brep list
        /// </summary>
        public unsafe tfbreplist* BrepList
        {
            // Returns null unless the instance is persistent and its element resolves; the second
            // Element read gets the cached reference.
            get
            {
                if (true == DGNECPluginUtils.IsPersistentId(_instance.InstanceId) &&
                    null != Element)
                {
                    return Ustn.UstnApi.GetBrepList(Element, _modelRef);
                }

                return null;
            }
        }

        /// <summary>
        /// Get the Centerline
        /// </summary>
        public unsafe msElementDescr* Centerline
        {
            // Same conditions as BrepList: null unless the instance is persistent and its element
            // resolves.
            get
            {
                if (true == DGNECPluginUtils.IsPersistentId(_instance.InstanceId) &&
                    null != Element)
                {
                    return Ustn.UstnApi.GetCenterline(Element, _modelRef);
                }

                return null;
            }
        }
        /// <summary>
        /// Generate an agenda of connected objects
        /// </summary>
        /// <param name="agenda"></param>
        /// <returns></returns>
		public unsafe int GetConnectedComponents(Ustn.Element.ElementAgenda* agenda)
        {
            // For each port, regular or tap, with a non-empty ConnectedTo, resolves that element
            // and model through GetElementRefInfo, finds the components related backward to it
            // through the component-to-port relationship, and adds each one's element to the
            // agenda. Ports that cannot be resolved are skipped silently, and the method returns 0
            // in all cases.
            BMECApi         api           = BMECApi.Instance;
            List<Port>      portList      = CreatePortList();
            String          portRelation;
            IElementRef*    elemRef;
            Ustn.DgnModelRef* modelRef;
            string              errMessage = null;

            foreach (Port port in portList)
            {
                portRelation = port.ConnectedTo;
                if ("" != portRelation) 
                {
                    elemRef   = null;
                    modelRef  = null;
                    errMessage = "";

                    if (true == api.GetElementRefInfo(out modelRef, out elemRef, out errMessage, portRelation))
                    {
                        // The connected element's instance is the starting point for the backward
                        // relationship search.
                        IECInstance queryInstance = api.FindQueriedInstance(elemRef, modelRef);

                        RelatedInstanceArgs args = new RelatedInstanceArgs(queryInstance,
                                                                            _networkSystemInfo.Component, 
                                                                            _networkSystemInfo.ComponentToPortRelation,
                                                                            RelatedInstanceDirection.Backward);

                        IEnumerable<IECInstance> instanceList = api.FindRelatedInstances(args);
                        foreach (IECInstance instance in instanceList)
                        {
                            // Related components are added using the model of the connected
                            // element, not _modelRef.
                            Ustn.UstnApi.AddToAgenda(agenda, api.GetElementRef(instance), modelRef, false);    
                        }

                        // The query arguments are disposed only when they implement IDisposable.
                        IDisposable tmp = args as IDisposable; // avoiding FxCop violation
                        if (null != tmp)
                            tmp.Dispose();
                    }
                }
            }

            portList.Clear();
            if (portList as IDisposable != null) 
                ((IDisposable)portList).Dispose();
          
            return 0;
        }
        
        /// <summary>
        /// True whenever a component object exists, whatever the element type.
        /// </summary>
        public bool IsParametric
        {
            get
            {
                return (null == _component) ? false : true;
            }
        }

        public BuildingMechanicalComponents.BMdElementType ElementType 
        { 
            get
            {
                return _elementType;
            }
        }

        /// <summary>
        /// Setting a new handle frees the old one only when this object owned it, and then clears
        /// ownership, so the new handle is not freed here unless _freeNonParametricElement is set
        /// again elsewhere.
        /// </summary>
        public unsafe Ustn.Element.EditElemHandle* NonParametricElement
        {
            get
            {
                return _nonParametricElement;
            }
            set
            {
                Ustn.Element.EditElemHandle*    eeh = _nonParametricElement;
                if (null != eeh)
                {
                    if (true == _freeNonParametricElement)
                    {
                        Bentley.Ustn.ElementAPI.ElementAPI.mdlElmdscr_freeAll(ref eeh, (uint)DEVE_CORRUPTION_BEHAVTOLERANCE_ENUM.DEVE_CORRUPTION_BEHAVTOLERANCE_Ignore);
                        _freeNonParametricElement = false;
                    }
                }
                _nonParametricElement = value;
            }
        }

        public uint LegacyGraphicsId
        {
            get
            {
                return _legacyGraphicsId;
            }
        }

        /// <summary>
        /// Read by InitChangeSet, only for new instances, to decide whether related instances are
        /// enrolled as well.
        /// </summary>
        public bool AddRelationships
        {
            get
            {
                return _addRelationships;
            }
            set
            {
                _addRelationships = value;
            }
        }

        public virtual BuildingMechanicalComponents.BMErrorStatus ErrorStatus
        {
            get
            {
                return _errorStatus;
            }
            set
            {
                _errorStatus = value;
            }
        }

        /// <summary>
        /// Uses the currently active model, which can differ from _modelRef if the active model has
        /// changed since construction.
        /// </summary>
        public unsafe double GetActiveUorPerSub()
        {
            return NativeMethods.mdlModelRef_getUorPerSub(NativeMethods.mdlModelRef_getActive());
        }

        /// <summary>
        /// Runs only when a segment is set and no system is known yet. The first backward
        /// system-to-segment relationship whose class name matches makes its source the system. The
        /// relationship is then added to the segment's in-memory collection unless one with the
        /// same id is already there, and the search stops either way.
        /// </summary>
        public void SetSystemFromSegment()
        {
            if (null != _networkSegment && null == _networkSystem)
            {
                foreach (IECRelationshipInstance iRel in BMECApi.Instance.FindRelationshipInstancesFor(_networkSegment, _networkSystemInfo.NetworkSystemToNetworkSegmentRelation, RelatedInstanceDirection.Backward))
                {
                    if (iRel.ClassDefinition.Name.Equals(_networkSystemInfo.NetworkSystemToNetworkSegmentRelation))
                    {
                        bool found = false;

                        IECRelationshipClass ns = iRel.ClassDefinition as IECRelationshipClass;
                        // The system is assigned before the duplicate check, so it is set even
                        // when the relationship is already present.
                        _networkSystem = iRel.Source;

                        foreach (IECRelationshipInstance segmentRelation in _networkSegment.GetRelationshipInstances())
                        {
                            if (segmentRelation.InstanceId == iRel.InstanceId)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (true == found) { break; } // thie relationship has already been added

                        // The relationship is recorded on the segment in the backward direction,
                        // under the same instance id as the one found.
                        _networkSegment.GetRelationshipInstances().Add(ns, RelatedInstanceDirection.Backward, _networkSystem, iRel.InstanceId);
                        break;                        
                    }
                }
            }
        }

        /// <summary>
        /// The static form looks the property up with FindPropertyValue. A null integer property is
        /// set to 0 on the instance as a side effect before it is read, and a missing property
        /// gives 0.
        /// </summary>
        public static int GetIntValue(IECInstance instance, string propName)
        {
            IECPropertyValue pv = instance.FindPropertyValue(propName, true, false, false);
            if (null != pv)
            {
                if (true == pv.IsNull && Bentley.ECObjects.ECObjects.IntegerType == pv.Type)
                {
                    pv.IntValue = 0;
                }

                return pv.IntValue;
            }
            return (0);
        }

        /// <summary>
        /// The instance form uses GetPropertyValue instead of FindPropertyValue, but otherwise
        /// behaves like the static form, including writing 0 into a null integer property.
        /// </summary>
        public virtual int GetIntValue(string propName)
        {
            IECPropertyValue pv = this.Instance.GetPropertyValue(propName);
            if (null != pv)
            {
                if (true == pv.IsNull && Bentley.ECObjects.ECObjects.IntegerType == pv.Type)
                {
                    pv.IntValue = 0;
                }
                return pv.IntValue;
            }
            return (0);
        }

        /// <summary>
        /// A null string property is set to "" on the instance before it is read; a missing
        /// property gives null, so callers can tell missing from empty.
        /// </summary>
        public static string GetStringValue(IECInstance instance, string propName)
        {
            IECPropertyValue pv = instance.GetPropertyValue(propName);
            if (null != pv)
            {
                if (true == pv.IsNull && Bentley.ECObjects.ECObjects.StringType == pv.Type)
                {
                    pv.StringValue = "";
                }
                return pv.StringValue;
            }
            return (null);
        }

        /// <summary>
        /// Behaves like the static GetStringValue on this object's own instance.
        /// </summary>
        public virtual string GetStringValue(string propName)
        {
            IECPropertyValue pv = this.Instance.GetPropertyValue(propName);
            if (null != pv)
            {
                if (true == pv.IsNull && Bentley.ECObjects.ECObjects.StringType == pv.Type)
                {
                    pv.StringValue = "";
                }
                return pv.StringValue;
            }
            return (null);
        }

        /// <summary>
        /// A null double property is set to 0 on the instance before it is read; a missing property
        /// gives 0.
        /// </summary>
        public static double GetDoubleValue(IECInstance instance, string propName)
        {
            IECPropertyValue pv = instance.FindPropertyValue(propName, true, false, false);

            if (null != pv)
            {
                if (true == pv.IsNull && Bentley.ECObjects.ECObjects.DoubleType == pv.Type)
                {
                    pv.DoubleValue = 0;
                }

                return (pv.DoubleValue);
            }
            else
            {
                return (0);
            }
        }

        /// <summary>
        /// Behaves like the static form, but also returns 0 for a null value of a non-double type
        /// instead of reading DoubleValue from it.
        /// </summary>
        public virtual double GetDoubleValue(string propName)
        {
            IECPropertyValue pv = this.Instance.FindPropertyValue(propName, true, false, false);
            if (null != pv)
            {
                if (true == pv.IsNull && Bentley.ECObjects.ECObjects.DoubleType == pv.Type)
                {
                    pv.DoubleValue = 0;
                }
                return (pv.IsNull) ? 0 : pv.DoubleValue;
            }
            else
            {
                return (0);
            }
        }

        /// <summary>
        /// Called to set a "well known" double value, and generically.
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public virtual bool SetDoubleValue(string propName, double val)
        {
            // Writes only to a property whose type is double; an integer or string property
            // returns false and keeps its value, with no conversion attempted.
            IECPropertyValue pv = this.Instance.FindPropertyValue(propName, true, false, false);
            if (null != pv)
            {
                if (Bentley.ECObjects.ECObjects.DoubleType == pv.Type)
                {
                    pv.DoubleValue = val;
                    return (true);
                }
            }
            return (false);
        }

        /// <summary>
        /// Called to set a "well known" string value, and generically.
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public virtual bool SetStringValue(string propName, string val)
        {
            // Writes only to a property whose type is string; any other type returns false and
            // keeps its value.
            IECPropertyValue pv = this.Instance.FindPropertyValue(propName, true, false, false);
            if (null != pv)
            {
                if (Bentley.ECObjects.ECObjects.StringType == pv.Type)
                {
                    pv.StringValue = val;
                    return (true);
                }
            }
            return (false);
        }

        /// <summary>
        /// Called to set a "well known" int value, and generically.
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public virtual bool SetIntValue(string propName, int val)
        {
            // Writes only to a property whose type is integer; a double property, for example,
            // returns false and keeps its value.
            IECPropertyValue pv = this.Instance.FindPropertyValue(propName, true, false, false);
            if (null != pv)
            {
                if (Bentley.ECObjects.ECObjects.IntegerType == pv.Type)
                {
                    pv.IntValue = val;
                    return (true);
                }
            }
            return (false);
        }

        /// <summary>
        /// Unlike the other setters, this has no type check: any property that is found takes the
        /// boolean through NativeValue, and only a missing property returns false.
        /// </summary>
        public virtual bool SetBoolValue(string propName, bool val)
        {
            IECPropertyValue pv = this.Instance.FindPropertyValue(propName, true, false, false);
            if (null == pv)
            {
                return (false);
            }

            pv.NativeValue = val;
            return (true);
        }

        #endregion
        #region IDisposable Members

        /// <summary>
        /// Free any resources, close databases, etc... from memory.
        /// </summary>
        /// <param name="bDisposing"></param>
        protected virtual void Dispose(bool bDisposing)
        {
            // Only the disposing path does any work; a call with false releases nothing.
            if (bDisposing)
            {    
                DisposeObject();
            }
        }

        /// <summary>
        /// Dispose this item.
        /// </summary>
        public void Dispose()
        {
            // Call the Dispose method with a true argument to free managed
            // and unmanaged resources.          
            Dispose(true);
            // Prevents a garbage collector finalizer thread invocation on a disposed instance - implements a
            // best practice pattern from FxCop
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
