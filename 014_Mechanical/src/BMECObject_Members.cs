using System;
using System.Collections.Generic;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.EC.Persistence;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Ustn = Bentley.Ustn;

namespace Bentley.Building.Mechanical.Api
{
    public partial class BMECObject
    {
        /// <summary>
        /// Returns the model ref of the component.
        /// </summary>
        public unsafe Ustn.DgnModelRef* ModelRef
        {
            get
            {
                return _modelRef;
            }
        }

        /// <summary>
        /// Initializes the object on an instance in the active model.
        /// </summary>
        private unsafe void PerformInit(IECInstance instance, int numberPropertyValue)
        {
            // A new object belongs to the active model and has no element until Create adds one.
            _modelRef = Mdl.mdlModelRef_getActive();
            _elementRef = null;
            Init(instance, false, numberPropertyValue);
        }

        /// <summary>
        /// Sets the instance: its number, network system, ports (the port instances related to it) and, unless the
        /// graphics are not to be updated, its component.
        /// </summary>
        private void Init(IECInstance instance, bool noGraphicsUpdate, int numberPropertyValue)
        {
            // Every call resets the ports, relationships, port changes, history and transform, so
            // re-initializing drops whatever the object held before.
            _instance = instance;
            _ports = new List<Port>();
            _tapPorts = new List<Port>();
            _relationships = new List<IECRelationshipInstance>();
            _portChanges = new List<PortChangesEntry>();
            _history = new Stack<MarkEntry>();
            _transform = DTransform3d.Identity;
            _disposed = false;

            // A null instance leaves an empty object with no ports and no component.
            if (null == instance)
                return;

            // A negative number leaves NUMBER as it is; CreateByElementHandle and Copy pass -1.
            if (0 <= numberPropertyValue)
            {
                IECPropertyValue number = instance.FindPropertyValue("NUMBER", true, false, false);
                if (null != number)
                    number.IntValue = numberPropertyValue;
            }

            // Lets code holding only the instance reach this object through the BMECH_OBJECT
            // extended data.
            instance.ExtendedDataValueSetter["BMECH_OBJECT"] = this;
            _networkSystemInfo = new NetworkSystemInfo(instance);

            foreach (IECRelationshipInstance relationship in instance.GetRelationshipInstances())
            {
                // Only relationships leading from this instance to an existing target give ports.
                if (relationship.Source != instance || null == relationship.Target)
                    continue;

                Port port = CreatePort(relationship.Target);
                if (null == port)
                    continue;

                // Tap ports are kept apart; the nth-port methods count the plain ports first, then
                // the tap ports.
                if (null != port as TapPort)
                    _tapPorts.Add(port);
                else
                    _ports.Add(port);
            }

            if (false == noGraphicsUpdate)
                createComponentInstance();
        }

        /// <summary>
        /// Creates the component class named by the CREATION_ATTRIBUTE custom attribute of the instance's class (or
        /// of a base class): ASSEMBLY_NAME, NAMESPACE, CLASS_NAME; its PLACEMENT_TOOL is handed back.
        /// </summary>
        private IBMechComponent GetComponentClassFromInstance(IECInstance instance, ref string placementTool)
        {
            if (null == instance)
                return null;

            // The class's own attribute wins over its base classes' attributes, which are searched
            // depth-first in order.
            IECInstance creation = FindCreationAttribute(instance.ClassDefinition);
            if (null == creation)
                return null;

            string assemblyName = GetAttributeString(creation, "ASSEMBLY_NAME");
            string className = GetAttributeString(creation, "CLASS_NAME");
            string nameSpace = GetAttributeString(creation, "NAMESPACE");
            string tool = GetAttributeString(creation, "PLACEMENT_TOOL");
            // The placement tool is handed back even when no component can be created below.
            if (!String.IsNullOrEmpty(tool))
                placementTool = tool;

            if (String.IsNullOrEmpty(assemblyName) || String.IsNullOrEmpty(className))
                return null;

            // Assembly.Load throws when the assembly cannot be found.
            System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(assemblyName);
            // NAMESPACE "Ns" with CLASS_NAME "Valve" gives "Ns.Valve"; with no NAMESPACE, the
            // class name must already be the full name.
            string fullName = String.IsNullOrEmpty(nameSpace) ? className : nameSpace + "." + className;
            // Null when the type is not found or is not an IBMechComponent; the type needs a
            // public parameterless constructor.
            return assembly.CreateInstance(fullName) as IBMechComponent;
        }

        private static IECInstance FindCreationAttribute(IECClass ecClass)
        {
            IECInstance creation = ecClass.GetCustomAttributes("CREATION_ATTRIBUTE");
            if (null != creation)
                return creation;

            foreach (IECClass baseClass in ecClass.BaseClasses)
            {
                IECInstance attribute = FindCreationAttribute(baseClass);
                if (null != attribute)
                    return attribute;
            }
            return null;
        }

        private static string GetAttributeString(IECInstance attribute, string name)
        {
            IECPropertyValue value = attribute.GetPropertyValue(name);
            // A missing or null property reads as null, which the caller treats like empty.
            return (null == value || value.IsNull) ? null : value.StringValue;
        }

        /// <summary>
        /// Creates the object of the element in the handle (the instance stored on it).
        /// </summary>
        private unsafe void CreateByElementHandle(EditElemHandle* elmHandle)
        {
            _modelRef = Mdl.mdlModelRef_getActive();
            _elementRef = null;

            IECInstance instance = null;
            // A null handle, descriptor or element ref gives an empty object (see Init).
            if (null != elmHandle && null != elmHandle->descr && null != elmHandle->descr->h.elementRef)
            {
                _elementRef = elmHandle->descr->h.elementRef;
                instance = BMECApi.Instance.FindInstance(_elementRef, _modelRef);
            }
            Init(instance, false, -1);
        }

        /// <summary>
        /// Sets the transform of the component from a native transform.
        /// </summary>
        public unsafe void SetTransform(transform* pTransform)
        {
            if (null == pTransform)
                return;

            double* f = pTransform->form3d;
            // The transform is only stored here; UpdateTransform or Create applies it to the
            // ports. A null pointer keeps the current one.
            _transform = new DTransform3d(f[0], f[1], f[2], f[3], f[4], f[5], f[6], f[7], f[8], f[9], f[10], f[11]);
        }

        /// <summary>
        /// Moves the ports of the component by its transform.
        /// </summary>
        public void UpdateTransform()
        {
            foreach (Port port in _ports)
                port.Location = _transform.Multiply(port.Location);
            foreach (Port port in _tapPorts)
                port.Location = _transform.Multiply(port.Location);
            // Reset so that a second call does not move the ports again.
            _transform = DTransform3d.Identity;
        }

        /// <summary>
        /// Rebuilds the component (its graphics are read from its script).
        /// </summary>
        private void Get3DElementDescr()
        {
            if (null != _component)
                _component.Create3DElements();
        }

        /// <summary>
        /// Refreshes the connection of the nth port from the joint it takes part in.
        /// </summary>
        public void UpdateConnectionAtPort(int nThPort)
        {
            Port port = GetNthPort(nThPort);
            if (null == port || null == port.Instance)
                return;

            BMECApi.Instance.FindConnectedPort(port.Instance);
        }

        /// <summary>
        /// Returns the nth port (ports, then tap ports), or null.
        /// </summary>
        public Port GetNthPort(int nThPort)
        {
            List<Port> portList = CreatePortList();
            // The list is rebuilt on each call. With two ports and one tap port, index 2 is the
            // tap port, and 3 or -1 gives null.
            return (0 <= nThPort && nThPort < portList.Count) ? portList[nThPort] : null;
        }

        /// <summary>
        /// Returns the location of the nth port (ports, then tap ports).
        /// </summary>
        public DPoint3d GetNthPoint(int nTh)
        {
            Port port = GetNthPort(nTh);
            // An index out of range gives the origin, which cannot be told apart from a port lying
            // there.
            return null == port ? DPoint3d.Zero : port.Location;
        }

        /// <summary>
        /// Returns the port closest to the point.
        /// </summary>
        public unsafe Port FindClosestPort(_dPoint3d* pPoint)
        {
            Port closest = null;
            double closestDistance = Double.MaxValue;
            // A null point, or no ports at all, gives null.
            if (null == pPoint)
                return null;

            foreach (Port port in CreatePortList())
            {
                double distance = Distance(port.Location, pPoint);
                // The test is strictly less, so among ports at the same distance the first in list
                // order wins.
                if (distance < closestDistance)
                {
                    closest = port;
                    closestDistance = distance;
                }
            }
            return closest;
        }

        /// <summary>
        /// Returns all the ports at the smallest distance from the point.
        /// </summary>
        public unsafe List<Port> FindAllClosestPorts(_dPoint3d* pPoint)
        {
            List<Port> closest = new List<Port>();
            Port first = FindClosestPort(pPoint);
            if (null == first)
                return closest;

            double closestDistance = Distance(first.Location, pPoint);
            foreach (Port port in CreatePortList())
                if (Math.Abs(Distance(port.Location, pPoint) - closestDistance) <= BMECApi.Instance.VEC_TOL)
                    closest.Add(port);
            return closest;
        }

        /// <summary>
        /// Returns the port located at the point, or null.
        /// </summary>
        public unsafe Port GetPortAtPoint(_dPoint3d* pPoint)
        {
            // 10 UORs per sub-unit give a tolerance of 0.1; a zero ratio makes the tolerance
            // infinite, so any closest port is taken.
            double tolerance = 1.0 / Mdl.mdlModelRef_getUorPerSub(_modelRef);
            Port port = FindClosestPort(pPoint);
            return (null != port && Distance(port.Location, pPoint) <= tolerance) ? port : null;
        }

        private static unsafe double Distance(DPoint3d location, _dPoint3d* pPoint)
        {
            double dx = location.X - pPoint->x, dy = location.Y - pPoint->y, dz = location.Z - pPoint->z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// A script that writes its place only into the instance's TRANSFORMATION_MATRIX (Lugs; M00..M11 row by row, the
        /// translation in M03, M07, M11) is placed by it.
        /// </summary>
        private void TransformFromInstance()
        {
            IECStructValue matrix = _instance.FindPropertyValue("TRANSFORMATION_MATRIX", true, true, true) as IECStructValue;
            double[] m = new double[12];
            for (int i = 0; i < 12; i++)
            {
                // Names run from M00 to M11; for example, i = 3 reads "M03".
                IECPropertyValue value = null == matrix ? null : matrix[String.Format("M{0:00}", i)];
                // All or nothing: a single missing or null value leaves _transform as it was.
                if (null == value || value.IsNull)
                    return;
                m[i] = value.DoubleValue;
            }
            _transform = new DTransform3d(m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9], m[10], m[11]);
        }

        /// <summary>
        /// Creates the component in the active model: its component's graphics and ports, moved by the object's transform,
        /// are added to the model and the instance is persisted on the first element (a non-graphic one when it hands no
        /// graphics). Returns 0 when done.
        /// </summary>
        public unsafe int Create()
        {
            BMECApi api = BMECApi.Instance;
            // Nothing is created without an instance.
            if (null == _instance)
                return (int)BUILDINGMECHANICAL.ERROR;

            if (null == _component)
                createComponentInstance();

            long elementId = 0;
            if (null != _component)
            {
                _component.Setup();
                List<ElementHolder> holders = _component.Create3DElements() ?? new List<ElementHolder>();
                // Read after Setup and Create3DElements, once the script has had the chance to
                // write its place into the instance.
                TransformFromInstance();
                foreach (ElementHolder holder in holders)
                {
                    if (null == holder)
                        continue;
                    holder.Transform(_transform, false);
                    long id = Mdl.mdlElmdscr_add(holder.GetElementDescr(true));
                    // The first element added becomes the one the instance is persisted on.
                    if (0 == elementId)
                        elementId = id;
                }
                foreach (Port port in _ports)
                {
                    port.Location = _transform.Multiply(port.Location);
                    // Directions turn by the matrix part only, because a translation must not move
                    // a direction.
                    port.Direction = _transform.Matrix.Multiply(port.Direction);
                }
                foreach (Port port in _tapPorts)
                {
                    port.Location = _transform.Multiply(port.Location);
                    port.Direction = _transform.Matrix.Multiply(port.Direction);
                }
            }

            // Re-read so that the instance id and host elements name the model the graphics went
            // to.
            _modelRef = Mdl.mdlModelRef_getActive();
            if (0 == elementId)     // no graphics: a non-graphic element holds it
                elementId = (long)Mdl.elementRef_getElemID(Mdl.mdlECInstanceHost_create(_modelRef));
            _instance.InstanceId = Bentley.DGNECPlugin.DgnECPersistence.CreatePartialInstanceId(api.Connection, (IntPtr)_modelRef, (ulong)elementId);

            // its ports (and what else it holds), each on a component element of its first element, then the relationships
            List<IECRelationshipInstance> held = new List<IECRelationshipInstance>();
            // Targets already stored keep their ids; only new ones get a component element and are
            // committed.
            foreach (IECRelationshipInstance relationship in _instance.GetRelationshipInstances())
                if (relationship.Source == _instance && !DGNECPluginUtils.IsPersistentId(relationship.Target.InstanceId))
                    held.Add(relationship);
            using (ChangeSet changeSet = new ChangeSet())
            {
                changeSet.Add(_instance, ChangeSetElementState.Added);
                foreach (IECRelationshipInstance relationship in held)
                {
                    relationship.Target.InstanceId = Bentley.DGNECPlugin.DgnECPersistence.CreatePartialInstanceId(api.Connection, (IntPtr)_modelRef,
                        Mdl.elementRef_getElemID(Mdl.mdlECInstanceHost_createComponent(Mdl.dgnCache_findElemByID(Mdl.mdlModelRef_getCache(_modelRef), (ulong)elementId))));
                    changeSet.Add(relationship.Target, ChangeSetElementState.Added);
                }
                api.BMPersistenceService.CommitChangeSet(api.Connection, changeSet);
            }
            // Relationships are committed only after both of their ends exist with the ids given
            // above.
            using (ChangeSet changeSet = new ChangeSet())
            {
                foreach (IECRelationshipInstance relationship in held)
                    changeSet.Add(relationship, ChangeSetElementState.Added);
                foreach (IECRelationshipInstance relationship in _relationships)
                    changeSet.Add(relationship, ChangeSetElementState.Added);
                api.BMPersistenceService.CommitChangeSet(api.Connection, changeSet);
            }
            _elementRef = null;
            api.InstancePersisted(_instance, InstancePersistedReason.Created, false, InstancePersistedType.Graphical);
            return (int)BUILDINGMECHANICAL.SUCCESS;
        }

        /// <summary>
        /// Copies the values of another object's instance into this object's one, and takes its ports.
        /// </summary>
        public void Copy(BMECObject source)
        {
            if (null == source || null == source.Instance)
                return;

            IECInstance instance = (IECInstance)((ICloneable)source.Instance).Clone();
            // The copy must not carry the source's id; Create gives it its own.
            instance.InstanceId = "new instance";
            Init(instance, false, -1);
        }

        /// <summary>
        /// Connects the ports of the component with the ports of the components found at their locations.
        /// </summary>
        public unsafe void DiscoverConnections()
        {
            BMECApi api = BMECApi.Instance;
            foreach (Port port in CreatePortList())
            {
                DPoint3d location = port.Location;
                // Copied into a native point because the lookup takes a pointer.
                _dPoint3d point;
                point.x = location.X;
                point.y = location.Y;
                point.z = location.Z;

                ConnectionInfo connection = api.GetValidConnectionInfoAtPoint(&point, this);
                // A port with no component port found at its location stays unconnected.
                if (null != connection && null != connection.ComponentPort)
                    api.ConnectPorts(port, connection.ComponentPort);
            }
        }
    }
}
