using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Bentley.Geometry;
using Bentley.EC.Persistence;
using Bentley.ECObjects.Instance;
using Bentley.ECSystem.Repository;
using Bentley.Building.Mechanical.Components;
using Bentley.Ustn;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Values of the BMEC status codes returned by the BMECApi methods.
    /// </summary>
    public enum BUILDINGMECHANICAL
    {
        SUCCESS = 0,
        ERROR = 32768,
    }

    /// <summary>
    /// Identifiers of the applications that own an EC session.
    /// </summary>
    public enum SessionIdentifier
    {
        OPM = 1,
    }

    /// <summary>
    /// Network system kinds, by the discipline of their components.
    /// </summary>
    public enum NetworkSystemType : ushort
    {
        HVAC = BMdDiscipline.bmdDiscipline_HVAC,
        Pipe = BMdDiscipline.bmdDiscipline_Piping,
        Tray = BMdDiscipline.bmdDiscipline_CableTray,
    }

    public partial class BMECApi
    {
        /// <summary>
        /// How a placement validation shows its warnings; WarningDialogOptions_BMecApi: as BMECApi decides.
        /// </summary>
        public enum WarningDialogOptions
        {
            WarningDialogOptions_Hide = 0,
            WarningDialogOptions_Show = 1,
            WarningDialogOptions_BMecApi = 2,
        }

        public BMECApi()
        {
            _objects = new BMECObjectCache();
            _placementTools = new Hashtable();
            _specTable = new Hashtable();
            _deferedChangeSet = new ChangeSet();
            _validityCache = new List<String>();
            _deferredDatumPts = new List<DPoint3d>();
            _collBMECObject = new List<BMECObject>();
            _repositoryConnectionService = RepositoryConnectionServiceFactory.GetService();
            _fittingManager = new AutoFittingManager();
            NetworkSysInfo = new NetworkSystemInfo(_currentDiscipline);
            _lookups = new MRULookups();
            _legacyGraphics = new LegacyGraphics();
            _fastenerPlacementUtil = new FastenerPlacementUtility();
            _tapConnUtil = new TapConnectionUtil();
            _toolStateInstanceContainer = new BMToolStateInstanceContainer();
            _toolStateInstanceContainer.Add("CURRENT_INSTANCE_CHANGED", new BMToolStateInstance("CURRENT_INSTANCE_CHANGED", "Current instance changed", "false"));
        }

        /// <summary>
        /// Sends a message with its details to the message center.
        /// </summary>
        public void SendToMessageCenter(MessageCenterAction action, string briefMessage, string detailedMessage)
        {
            Mdl.mdlOutput_messageCenter((int)action, briefMessage, detailedMessage, 0);
        }

        private void DisposeManagedResources()
        {
            ReleaseManagedResources();
        }

        private unsafe void DisposeUnmanagedResources()
        {
            if (null != _mbStaticString)
                Module1.@delete((void*)_mbStaticString);
            _mbStaticString = null;

            if (null != _wcStaticString)
                Module1.@delete((void*)_wcStaticString);
            _wcStaticString = null;
        }

        /// <summary>
        /// Copies the string into the api's multibyte string buffer.
        /// </summary>
        private unsafe sbyte* StringToMb(string value)
        {
            DisposeUnmanagedResources();
            _mbStaticString = (sbyte*)Marshal.StringToHGlobalAnsi(value).ToPointer();
            return _mbStaticString;
        }

        /// <summary>
        /// Copies the string into the api's wide character string buffer.
        /// </summary>
        private unsafe char* StringToWc(string value)
        {
            DisposeUnmanagedResources();
            _wcStaticString = (char*)Marshal.StringToHGlobalUni(value).ToPointer();
            return _wcStaticString;
        }

        /// <summary>
        /// Opens the connection to the active design file, for editing (the api commits its components' instances through it).
        /// </summary>
        private void CreateConnection()
        {
            _connection = _repositoryConnectionService.Open(Session, Bentley.DGNECPlugin.DgnECPersistence.PluginID,
                Bentley.Internal.MicroStation.Interop.MdlConfigVar.ExpandConfigVar("$(_DGNFILE)"),
                new Bentley.DGNECPlugin.DgnECConnectionOptions { AllowEditing = true }.ConnectionInfoObject, extendedParameters);
        }

        /// <summary>
        /// Sends a key-in to MicroStation.
        /// </summary>
        public void KeyInCommand(string keyin)
        {
            Mdl.mdlInput_sendKeyin(keyin, 1, 0, null);
        }

        /// <summary>
        /// Creates the BMECObject wrapping an instance.
        /// </summary>
        public BMECObject CreateBMECObjectForInstance(IECInstance instance)
        {
            if (null == instance)
                return null;

            return new BMECObject(instance);
        }

        /// <summary>
        /// Returns the element holding the instance, or null.
        /// </summary>
        public unsafe IElementRef* GetElementRef(IECInstance instance)
        {
            DgnModelRef* modelRef;
            IElementRef* elementRef;
            string localKey;

            if (GetElementRefInfo(out modelRef, out elementRef, out localKey, instance))
                return elementRef;

            return null;
        }

        /// <summary>
        /// Returns the model, element and local key an instance id of the DGN connection names (003 reads it).
        /// </summary>
        public unsafe bool GetElementRefInfo(out DgnModelRef* modelRef, out IElementRef* elementRef, out string localKey, string instanceId)
        {
            modelRef = null;
            elementRef = null;
            localKey = null;
            return !String.IsNullOrEmpty(instanceId) && Bentley.DGNECPlugin.Utils.TryGetElementInfo(
                Bentley.DGNECPlugin.Utils.GetDgnRepositoryConnection(Connection), instanceId, out modelRef, out elementRef, out localKey);
        }

        /// <summary>
        /// Value form: the model and element references wrap the native pointers.
        /// </summary>
        public unsafe bool GetElementRefInfo(out DgnModelRef modelRef, out IElementRef elementRef, out string localKey, IECInstance instance)
        {
            DgnModelRef* modelRefP;
            IElementRef* elementRefP;
            bool found = GetElementRefInfo(out modelRefP, out elementRefP, out localKey, instance);

            modelRef = DgnModelRef.Null;
            elementRef = IElementRef.Null;
            if (found)
            {
                modelRef.m_value = (IntPtr)modelRefP;
                elementRef = *elementRefP;
                elementRef.m_value = (IntPtr)elementRefP;
            }
            return found;
        }

        /// <summary>
        /// Value form of FindInstance.
        /// </summary>
        public unsafe IECInstance FindInstance(IElementRef elementRef, DgnModelRef modelRef)
        {
            return FindInstance((IElementRef*)elementRef.m_value, (DgnModelRef*)modelRef.m_value);
        }

        /// <summary>
        /// Returns the (first) instance of the api's schema persisted on the element, with its related instances, or null.
        /// </summary>
        public unsafe IECInstance FindInstance(IElementRef* elementRef, DgnModelRef* modelRef, RepositoryConnection connection)
        {
            if (null == elementRef || null == connection)
                return null;

            IList<IECInstance> instances = DGNECPluginUtils.GetAllInstancesOnElement(connection, (IntPtr)elementRef, (IntPtr)modelRef,
                LoadModifiers.None, LoadModifiers.None, 1, Bentley.Collections.ExtendedParameters.Create());
            if (null != instances)
                foreach (IECInstance instance in instances)
                    if (null != BMECInstanceManager.Instance.Schema && instance.ClassDefinition.Schema.Name == BMECInstanceManager.Instance.Schema.Name)
                        return instance;
            return null;
        }

        /// <summary>
        /// Returns the port instance of the component located at the point (within the tolerance), or null.
        /// </summary>
        public unsafe IECInstance FindPortInstanceAtPoint(IECInstance componentInstance, _dPoint3d* pPoint, double tolerance)
        {
            BMECObject component = CreateBMECObjectForInstance(componentInstance);
            if (null == component)
                return null;

            Port port = component.FindClosestPort(pPoint);
            if (null == port)
                return null;

            DPoint3d location = port.Location;
            double dx = location.X - pPoint->x, dy = location.Y - pPoint->y, dz = location.Z - pPoint->z;
            return (Math.Sqrt(dx * dx + dy * dy + dz * dz) <= tolerance) ? port.Instance : null;
        }

        /// <summary>
        /// Replaces the instance persisted on the element.
        /// </summary>
        public unsafe void ReplaceInstance(IElementRef* elementRef, IECInstance iecInstance)
        {
            if (null == elementRef || null == iecInstance)
                return;

            IECInstance existing = FindInstance(elementRef, Mdl.mdlModelRef_getActive());
            if (null != existing)
                iecInstance.InstanceId = existing.InstanceId;

            using (ChangeSet changeSet = new ChangeSet())
            {
                changeSet.Add(iecInstance, ChangeSetElementState.Modified);
                BMPersistenceService.CommitChangeSet(Connection, changeSet);
            }
        }

        /// <summary>
        /// Replaces a component of the model by a new one: the new component is created in the model, the old one deleted.
        /// </summary>
        public BMECObject ReplaceComponentEx(BMECObject newBMECComponent, BMECObject oldBMECComponent, int pivotPt, bool showWarning)
        {
            if (null == newBMECComponent || null == oldBMECComponent || null == oldBMECComponent.Instance)
                return null;

            if (0 != newBMECComponent.Create())
                return null;

            DeleteFromModel(oldBMECComponent);
            return newBMECComponent;
        }

        /// <summary>
        /// Returns the component connected to the port of the object, or null.
        /// </summary>
        public BMECObject GetConnectedComponent(BMECObject @object, Port port)
        {
            if (null == @object || null == port || null == port.Instance)
                return null;

            IECInstance connectedPort = FindConnectedPort(port.Instance);
            IECInstance component = (null == connectedPort) ? null : GetComponentInstance(connectedPort);
            return (null == component) ? null : CreateBMECObjectForInstance(component);
        }

        /// <summary>
        /// Connects each port of the object to the port of the component found at its location.
        /// </summary>
        public void ConnectPorts(BMECObject @object, bool showSpecDialog)
        {
            if (null != @object)
                @object.DiscoverConnections();
        }

        /// <summary>
        /// Creates the joint between the compatible ports of two components at the point, of the given specification.
        /// </summary>
        public unsafe void CreateJointForCompatiblePorts(IECInstance object1, IECInstance object2, DPoint3d point, string specification, bool bShowSpecDialog)
        {
            _dPoint3d location;
            location.x = point.X;
            location.y = point.Y;
            location.z = point.Z;

            BMECObject component1 = CreateBMECObjectForInstance(object1);
            BMECObject component2 = CreateBMECObjectForInstance(object2);
            if (null == component1 || null == component2)
                return;

            Port port1 = component1.FindClosestPort(&location);
            Port port2 = component2.FindClosestPort(&location);
            if (null != port1 && null != port2)
                ConnectPorts(port1, port2);
        }

        /// <summary>
        /// Returns the datums of the equipment: the DATUM instances related to it (origin, Z and Y axis points).
        /// </summary>
        public List<OPMCommon.Equipment.DatumStructure> FindDatums(IECInstance equipment)
        {
            List<OPMCommon.Equipment.DatumStructure> datums = new List<OPMCommon.Equipment.DatumStructure>();
            foreach (IECInstance datum in GetRelatedInstances(equipment, "EQUIPMENT_HAS_DATUM"))
            {
                OPMCommon.Equipment.DatumStructure structure = new OPMCommon.Equipment.DatumStructure();
                structure.DatumName = GetStringProperty(datum, "NAME");
                structure.Origin = GetPointProperty(datum, "ORIGIN");
                structure.ZAxisPt = GetPointProperty(datum, "Z_AXIS_POINT");
                structure.YAxisPt = GetPointProperty(datum, "Y_AXIS_POINT");
                datums.Add(structure);
            }
            return datums;
        }

        static DPoint3d GetPointProperty(IECInstance instance, string propName)
        {
            IECPropertyValue value = instance.GetPropertyValue(propName);
            return (null == value || value.IsNull || !(value.NativeValue is DPoint3d)) ? new DPoint3d(0, 0, 0) : (DPoint3d)value.NativeValue;
        }

        /// <summary>
        /// Sets the nozzle's location from the datum it is placed on (its TYPE_FOR_DATUM names the datum).
        /// </summary>
        public void ComputeLocationVectors(IECInstance nozzle, List<OPMCommon.Equipment.DatumStructure> datums)
        {
            string datumName = GetStringProperty(nozzle, "TYPE_FOR_DATUM");
            foreach (OPMCommon.Equipment.DatumStructure datum in datums)
            {
                if (datum.DatumName != datumName)
                    continue;

                IECPropertyValue location = nozzle.FindPropertyValue("LOCATION", true, false, false);
                if (null != location)
                    location.NativeValue = datum.Origin;
                return;
            }
        }

        /// <summary>
        /// Centers the first view on the point.
        /// </summary>
        public void ZoomAtPoint(DPoint3d point)
        {
            Bentley.MicroStation.Mdlview.mdlView_zoom(0, point, 1.0);
        }

        /// <summary>
        /// Shows a component: hilites (selects) it and, when asked, zooms to its location. Isolating needs views the
        /// host has; the component is selected alone then.
        /// </summary>
        public void ViewComponent(IECInstance component, bool hilite, bool zoom, bool isolate)
        {
            if (null == component)
                return;

            if (isolate)
                ClearSelectionSet();
            if (hilite || isolate)
                SelectComponent(component, true);
            if (zoom)
            {
                BMECObject obj = CreateBMECObjectForInstance(component);
                if (0 < obj.Ports.Count)
                    ZoomAtPoint(obj.Ports[0].Location);
            }
        }

        /// <summary>
        /// Puts the support points (the ports) of a support on the components they support: each connected port takes
        /// the location of the closest port of the component it is connected to.
        /// </summary>
        public unsafe void UpdateSupportPointsOnSupport(BMECObject support)
        {
            if (null == support || null == support.Ports)
                return;

            foreach (Port port in support.Ports)
            {
                BMECObject supported = GetConnectedComponent(support, port);
                if (null == supported)
                    continue;

                _dPoint3d location;
                location.x = port.Location.X;
                location.y = port.Location.Y;
                location.z = port.Location.Z;
                Port supportedPort = supported.FindClosestPort(&location);
                if (null != supportedPort)
                    port.Location = supportedPort.Location;
            }
        }

        /// <summary>
        /// Copies the property values of an instance to another one.
        /// </summary>
        public void CopyInstanceData(IECInstance sourceInstance, IECInstance targetInstance)
        {
            Module1.copyInstanceData(targetInstance, sourceInstance);
        }

        /// <summary>
        /// Returns the components joined by a joint.
        /// </summary>
        public List<BMECObject> GetJointObjects(IECInstance jointInstance)
        {
            List<BMECObject> objects = new List<BMECObject>();

            foreach (IECRelationshipInstance relationship in FindAllInformationOnInstance(jointInstance).GetRelationshipInstances())
            {
                IECInstance other = (relationship.Source.InstanceId == jointInstance.InstanceId) ? relationship.Target : relationship.Source;
                IECInstance component = GetComponentInstance(other);
                if (null != component)
                    objects.Add(CreateBMECObjectForInstance(component));
            }
            return objects;
        }

        /// <summary>
        /// Returns the objects whose elements lie at the point.
        /// </summary>
        public unsafe List<BMECObject> LocateObjects(_dPoint3d* pHitPoint, _dPoint3d* pPoint, int view)
        {
            return ScanObjectsAtPoint(null, Mdl.mdlModelRef_getActive(), (null != pHitPoint) ? pHitPoint : pPoint, null);
        }

        /// <summary>
        /// Returns the objects of the model whose elements lie at the point, except the known element and the element types to skip.
        /// </summary>
        public unsafe List<BMECObject> ScanObjectsAtPoint(IElementRef* knownElementRef, DgnModelRef* modelRef, _dPoint3d* pPoint, List<BMdElementType> elementTypesToSkip)
        {
            List<BMECObject> objects = new List<BMECObject>();
            double tolerance = 1.0 / Mdl.mdlModelRef_getUorPerSub(modelRef);

            foreach (IntPtr elementRef in Mdl.mdlScan_elementsAtPoint(modelRef, pPoint, tolerance))
            {
                if (null != knownElementRef && knownElementRef->ElementId == ((IElementRef*)elementRef)->ElementId)
                    continue;

                IECInstance instance = FindInstance((IElementRef*)elementRef, modelRef);
                if (null == instance)
                    continue;

                BMECObject obj = CreateBMECObjectForInstance(instance);
                if (null != elementTypesToSkip && elementTypesToSkip.Contains(obj.ElementType))
                    continue;
                objects.Add(obj);
            }
            return objects;
        }

        /// <summary>
        /// Returns the connection (object and port) found at the point, other than on the known object.
        /// </summary>
        public unsafe ConnectionInfo GetValidConnectionInfoAtPoint(_dPoint3d* pPoint, BMECObject knownObject)
        {
            foreach (BMECObject obj in ScanObjectsAtPoint((null != knownObject) ? knownObject.Element : null, Mdl.mdlModelRef_getActive(), pPoint, null))
            {
                Port port = obj.FindClosestPort(pPoint);
                if (null != port)
                    return new ConnectionInfo(obj, port);
            }
            return null;
        }
    }
}
