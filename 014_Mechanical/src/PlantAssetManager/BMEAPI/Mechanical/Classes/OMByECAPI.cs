/*
 * Finds which open ports pair up inside an assembly of EC component instances, wraps native
 * element handles for a component's ports, and supplies property-grid type converters that offer
 * fixed or drawing-derived value lists. ComponentAssemblyInfo creates a PortInfo for each port of
 * each non-seal, non-fastener component. It marks a port open by following its joint
 * relationships, then pairs open ports through FindInlinePort and exposes the pairs.
 * PortElementHandleAccessor allocates one EditElemHandle per port cell under a component
 * descriptor and keeps them until disposed. Most converters fill the static
 * BaseTypeConverter.values list in GetStandardValues, and ConvertFromString searches that list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Text;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Geometry;
using Bentley.ECObjects;

using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using OPMCommon;
using Bentley.Plant.Utilities;

namespace Bentley.Building.Mechanical.Api
{
    #region Helper_Classes
    public partial class ComponentAssemblyInfo : IDisposable
    {
        /// <summary>
        /// Instances to scan. It is also the lookup set that decides whether a joint's other end
        /// counts as inside the assembly. It is disposed with this object when it implements
        /// IDisposable.
        /// </summary>
        private ECInstanceList _allComponents = null;
        private bool _isValidAssembly = false;
        /// <summary>
        /// Holds one entry per matched pair; the mate is reached through inlinePort rather than
        /// stored separately.
        /// </summary>
        private List<PortInfo> _inlinePorts = new List<PortInfo>();

        /// <summary>
        /// Scanning runs only for two or more components. With null, zero or one instance, the
        /// assembly stays invalid and InlineOpenPorts stays empty.
        /// </summary>
        public ComponentAssemblyInfo(ECInstanceList instList)
        {
            _allComponents = instList;
            if ((null !=  instList) && (instList.Count > 1))
            {
                this.ScanComponentsInAssembly();
            }            
        }
        
        #region IDisposable Members

        /// <summary>
        /// Disposes the owning BMECObject on both sides of every recorded pair. Each entry in
        /// _inlinePorts has a non-null inlinePort, because ScanComponentsInAssembly adds an entry
        /// only after a mate is found.
        /// </summary>
        private void ReleaseResources()
        {
            IDisposable disposeMe;

            disposeMe = _allComponents as IDisposable;
            if (disposeMe != null)
            {
                disposeMe.Dispose();
            }

            foreach (PortInfo pi in _inlinePorts)
            {
                BMECObject bmeComponent = pi.owner;
                if (bmeComponent != null)
                {
                    bmeComponent.Dispose();
                }
                bmeComponent = pi.inlinePort.owner;
                if (bmeComponent != null)
                {
                    bmeComponent.Dispose();
                }
            }

            disposeMe = _inlinePorts as IDisposable;
            if (disposeMe != null)
            {
                disposeMe.Dispose();
            }

        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseResources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion

        public bool IsValidInlineComponentAssembly
        {
            get
            {
                return _isValidAssembly;
            }
        }

        public List<PortInfo> InlineOpenPorts
        {
            get
            {
                return _inlinePorts;
            }
        }

        /// <summary>
        /// Compares the owners' instance ids. It returns false when the port has no mate, so an
        /// unpaired port never counts as belonging to the same component.
        /// </summary>
        public static bool AreInlinePortsOfSameComponent(PortInfo pi)
        {
            PortInfo portMate = pi.inlinePort;
            if (portMate == null)
                return false;

            BMECObject bmePI = pi.owner;
            BMECObject bmeMate = portMate.owner;

            return (bmePI.Instance.InstanceId == bmeMate.Instance.InstanceId);
        }

        /// <summary>
        /// Works in two passes. The first pass builds PortInfo records and flags open ports; the
        /// second pairs them. Pairing must wait until every port is known, because a mate can
        /// belong to a later component.
        /// </summary>
        private void ScanComponentsInAssembly()
        {
            BMECApi instanceBME = BMECApi.Instance;

            List<PortInfo> allPorts = new List<PortInfo>();

            foreach (IECInstance inst in _allComponents)
            {
                // Seal and fastener instances are skipped, so their ports never become PortInfo
                // records or pairing candidates.
                if (instanceBME.InstanceDefinedAsClass(inst, "SEAL", true) ||
                    instanceBME.InstanceDefinedAsClass(inst, "FASTENER", true))
                {
                    continue;
                }

                BMECObject bmeComponent = new BMECObject(instanceBME.FindAllInformationOnInstance(inst));

                if (null != bmeComponent)
                {
                    List<Port> ourPorts = bmeComponent.CreatePortList();

                    if ((null != ourPorts) && (ourPorts.Count > 0))
                    {
                        foreach (Port p in ourPorts)
                        {
                            PortInfo pi = new PortInfo();
                            pi.portID = p.ID;
                            pi.owner = bmeComponent;
                            pi.inlinePort = null;
                            
                            // A port is open unless it reaches another member of _allComponents
                            // through a joint. As a side effect, HasConnectedComponent may delete
                            // the port's joint.
                            pi.isOpenPort = !this.HasConnectedComponent(pi);

                            allPorts.Add(pi);
                        }

                        IDisposable disposeMe;

                        disposeMe = ourPorts as IDisposable;
                        if (disposeMe != null)
                        {
                            disposeMe.Dispose();
                        }

                    }
                    else
                    {
                        // A component without ports contributes nothing, so its wrapper is
                        // disposed straight away.
                        bmeComponent.Dispose();
                    }
                }
            }

            foreach (PortInfo pi in allPorts)
            {
                // The inlinePort test skips a port that was already taken as a mate. For example,
                // if A is paired with B, B.inlinePort is set to A, so B is not searched again and
                // only A enters _inlinePorts.
                if ((pi.isOpenPort == true) && (pi.inlinePort == null))
                {
                    PortInfo mate = this.FindInlinePort(pi, allPorts);
                    pi.inlinePort = mate;

                    if (null != mate)
                    {
                        mate.inlinePort = pi;
                        _inlinePorts.Add(pi);
                    }
                }
            }

            IDisposable disposeList;

            disposeList = allPorts as IDisposable;
            if (disposeList != null)
            {
                disposeList.Dispose();
            }

            // The assembly counts as a valid inline assembly as soon as at least one pair exists.
            if (_inlinePorts.Count > 0)
            {
                _isValidAssembly = true;
            }
        }

        /// <summary>
        /// Walks three relationships in turn: from the port to its joint (PORT_HAS_JOINT target),
        /// from the joint to the other port (the PORT_HAS_JOINT source that is not this port), and
        /// from that port to its device (DEVICE_HAS_PORT source). Each instance is refreshed with
        /// FindAllInformationOnInstance before its relationships are read. A break anywhere in the
        /// chain returns false.
        /// </summary>
        private bool HasConnectedComponent(PortInfo port)
        {
            BMECApi instanceBME = BMECApi.Instance;
            // Port ids are treated as 1-based positions in Ports, so portID 1 reads Ports[0] and
            // portID 3 reads Ports[2].
            Port aPort = port.owner.Ports[port.portID - 1];

            IECInstance portInst = aPort.Instance;
            portInst = instanceBME.FindAllInformationOnInstance(portInst);
            IECRelationshipInstanceCollection relInstColl = portInst.GetRelationshipInstances();
            IECInstance jointInst = null;
            foreach (IECRelationshipInstance relInst in relInstColl)
            {
                if (instanceBME.InstanceDefinedAsClass(relInst, "PORT_HAS_JOINT", true))
                {
                    jointInst = relInst.Target;
                    break;
                }
            }

            if (null == jointInst)
            {
                return false;
            }

            relInstColl = null;

            jointInst = instanceBME.FindAllInformationOnInstance(jointInst);
            IECInstance connectedPortInst = null;
            relInstColl = jointInst.GetRelationshipInstances();
            foreach (IECRelationshipInstance relInst in relInstColl)
            {
                if (instanceBME.InstanceDefinedAsClass(relInst, "PORT_HAS_JOINT", true))
                {
                    // The joint is also linked to this port, so that link is skipped to find the
                    // port on the other side.
                    if (relInst.Source.InstanceId == portInst.InstanceId)
                    {
                        continue;
                    }
                    else
                    {
                        connectedPortInst = relInst.Source;
                        break;
                    }
                }
            }

            if (null == connectedPortInst)
            {
                return false;
            }

            connectedPortInst = instanceBME.FindAllInformationOnInstance(connectedPortInst);
            IECInstance connectedComponentInst = null;
            relInstColl = null;
            relInstColl = connectedPortInst.GetRelationshipInstances();
            foreach (IECRelationshipInstance relInst in relInstColl)
            {
                if (instanceBME.InstanceDefinedAsClass(relInst, "DEVICE_HAS_PORT", true))
                {
                    connectedComponentInst = relInst.Source;
                    break;
                }
            }

            if (null == connectedComponentInst)
            {
                return false;
            }


            // The match uses class name, schema and instance id. When the connected device is not
            // part of the scanned assembly, the joint on this port is deleted and the port is
            // reported as open.
            if (null == _allComponents.FindInstance(
                                      connectedComponentInst.ClassDefinition.Name,
                                      connectedComponentInst.ClassDefinition.Schema,
                                      connectedComponentInst.InstanceId))
            {
                instanceBME.DeleteJoint(aPort);
                return false;
            }

            return true;
        }
    }

    internal partial class ElementHandleHolder : IDisposable
    {
        /// <summary>
        /// Native pointer to an EditElemHandle allocated by PortElementHandleAccessor. It is
        /// released through FreeNativeResources when disposed.
        /// </summary>
        private unsafe EditElemHandle* _elementHandle;

        public unsafe ElementHandleHolder(EditElemHandle* elementHandle )
        {
            _elementHandle = elementHandle;
        }

        #region IDisposable Members

        /// <summary>
        /// Both branches delegate to FreeNativeResources; only the flag tells it whether disposal
        /// came from Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.FreeNativeResources(true);
            }
            else
            {
                this.FreeNativeResources(false);
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion

        public unsafe EditElemHandle* ElementHandle
        {
            get { return _elementHandle; }
        }
    }

    public class PortElementHandleAccessor : IDisposable
    {
        private List<ElementHandleHolder> _portElementHandles = null;
        /// <summary>
        /// Descriptor of the port cells returned by findPorts. It is set to null on dispose without
        /// being freed here.
        /// </summary>
        private unsafe msElementDescr* _pPortsEd = null;
        
        /// <summary>
        /// When findPorts returns null, the accessor is left empty and Count is 0. Otherwise the
        /// loop runs once for each element counted in the ports descriptor's header.
        /// </summary>
        public unsafe PortElementHandleAccessor( msElementDescr* pComponentEd )
        {
            _portElementHandles = new List<ElementHandleHolder>();
            msElementDescr* pPortsEd = Module1.findPorts(pComponentEd);
            _pPortsEd = pPortsEd;

            if (null == pPortsEd)
                return;

            uint nthCell = (uint)0;

            while (nthCell < _pPortsEd->h.nElem)
            {
                msElementDescr* portEd = Module1.findPort(_pPortsEd, nthCell);

                if (null != portEd)
                {
                    // Allocates 24 bytes of native memory and constructs the EditElemHandle in
                    // place from the port element's ref and model.
                    EditElemHandle* portHandle = (EditElemHandle*)Module1.@new(24u);
                    EditElemHandle* initializedHandle;
                    bool constructed = false;

                    try
                    {
                        if (portHandle != null)
                        {
                            initializedHandle = Module1.EditElemHandleConstruct(portHandle, portEd->el.ph.This, portEd->el.ph.Model);
                        }
                        else
                        {
                            initializedHandle = null;
                        }
                        constructed = true;
                    }
                    finally
                    {
                        // If the constructor throws, the raw allocation is deleted before the
                        // exception propagates. When allocation itself returned null, a holder
                        // with a null pointer is still added.
                        if (!constructed)
                        {
                            Module1.delete(portHandle);
                        }
                    }

                    // A holder is added only for cells that findPort resolves. Holder positions
                    // therefore match cell indexes only when no cell lookup returned null.
                    _portElementHandles.Add(new ElementHandleHolder(initializedHandle));
                }

                ++nthCell;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing )
            {
                this.FreeNativeResources();
            }
        }
        #endregion

        /// <summary>
        /// After this runs, _portElementHandles is null. Count and GetNthPort must not be called
        /// after Dispose.
        /// </summary>
        private unsafe void FreeNativeResources()
        {
            _pPortsEd = null;

            ///
            /// This will free up all of our element handles in the holder
            /// class as we are using unsafe native pointers.
            ///
            foreach (ElementHandleHolder holder in _portElementHandles)
            {
                if (holder != null)
                    holder.Dispose();
            }
            _portElementHandles.Clear();

            IDisposable disposeMe = _portElementHandles  as IDisposable;

            if (disposeMe != null)
                disposeMe.Dispose();

            _portElementHandles = null;
        }

        /// <summary>
        /// Returns null for an index at or beyond Count. A negative index goes straight to the List
        /// indexer, which throws ArgumentOutOfRangeException.
        /// </summary>
        unsafe public EditElemHandle* GetNthPort(int nthPort)
        {
            if ((0 != _portElementHandles.Count) && (nthPort < _portElementHandles.Count))
                return _portElementHandles[nthPort].ElementHandle;
            return null;
        }

        unsafe public msElementDescr* PortCellEd
        {
            get { return _pPortsEd; }
        }

        public int Count
        {
            get { return _portElementHandles.Count ; }
        }
    }
    #endregion
    /// <summary>
    /// Base for converters that restrict a property to a list of standard values. GetStandardValues
    /// in a subclass loads the static values list that ConvertFromString matches against.
    /// </summary>
    public class BaseTypeConverter : ECCustomFormatTypeConverter
    {
        /// <summary>
        /// One list shared by every subclass that does not declare its own values field. Each
        /// GetStandardValues call clears it and reloads it.
        /// </summary>
        protected static ArrayList values = new ArrayList();

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Text is matched against each listed object's ToString with case-sensitive string
        /// equality, and the listed object is returned. Text that matches nothing is returned as
        /// the plain string, so "X" with no match yields "X". Null text throws a validation
        /// exception with a localized message.
        /// </summary>
        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor,
            int coordinateIndex, CultureInfo culture, string value)
        {
            if (null != value)
            {
                foreach (object obj in values)
                {
                    if (obj.ToString() == value)
                    {
                        return obj;
                    }
                }
                return value;
            }

            throw new ECObjects.ECObjectsException.Validation(
                Localized.GetString("InvalidPropertyValue"));
        }

        /// <summary>
        /// Null stays null here. ServiceTypeConverter and PipelineWithBlankEntryTypeConverter
        /// return an empty string instead.
        /// </summary>
        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor,
            int coordinateIndex, CultureInfo culture, object value)
        {
            if (value != null)
            {
                return value.ToString();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Convenience overload that passes a null context. The result is true either way, so the
        /// grid only offers listed values.
        /// </summary>
        public bool GetStandardValuesExclusive()
        {
            return this.GetStandardValuesExclusive(null);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
        
    }

    /// <summary>
    /// Offers OPMConstantLists.HEADTYPES. The conversion overrides only forward to the base
    /// behavior.
    /// </summary>
    public class HeadTypeConverter : BaseTypeConverter
    {
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            BaseTypeConverter.values.Clear();

            BaseTypeConverter.values = OPMConstantLists.HEADTYPES;

            return new TypeConverter.StandardValuesCollection(values);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return base.GetStandardValuesSupported(context);
        }

        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, 
            int coordinateIndex, CultureInfo culture, string value)
        {
            return base.ConvertFromString(propVal, propertyDescriptor, coordinateIndex, culture, value);
        }

        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, 
            int coordinateIndex, CultureInfo culture, object value)
        {
            return base.ConvertToString(propVal, propertyDescriptor, coordinateIndex, culture, value);
        }



    }

    public class DesignStateTypeConverter : BaseTypeConverter
    {
        /// <summary>
        /// Rebuilds the shared base list from literal strings on every call.
        /// </summary>
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            BaseTypeConverter.values.Clear();

            BaseTypeConverter.values.Add("InDesign");
            BaseTypeConverter.values.Add("Stress");
            BaseTypeConverter.values.Add("InDesign");
            BaseTypeConverter.values.Add("check");
            BaseTypeConverter.values.Add("ISO");
            BaseTypeConverter.values.Add("IFC");

            return new TypeConverter.StandardValuesCollection(values);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return base.GetStandardValuesSupported(context);
        }

        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor,
            int coordinateIndex, CultureInfo culture, string value)
        {
            return base.ConvertFromString(propVal, propertyDescriptor, coordinateIndex, culture, value);
        }

        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor,
            int coordinateIndex, CultureInfo culture, object value)
        {
            return base.ConvertToString(propVal, propertyDescriptor, coordinateIndex, culture, value);
        }

    }
    public class Head2TypeConverter : BaseTypeConverter
    {
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            BaseTypeConverter.values.Clear();

            BaseTypeConverter.values = OPMConstantLists.HEAD2TYPES;

            return new TypeConverter.StandardValuesCollection(values);
        }
    }

    public class RoofTypeConverter : BaseTypeConverter
    {
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            BaseTypeConverter.values.Clear();

            BaseTypeConverter.values = OPMConstantLists.ROOFTYPES;

            return new TypeConverter.StandardValuesCollection(values);
        }
    }

    public class FoundationTypeConverter : BaseTypeConverter
    {
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            BaseTypeConverter.values.Clear();

            BaseTypeConverter.values = OPMConstantLists.FOUNDATIONTYPES;

            return new TypeConverter.StandardValuesCollection(values);
        }
    }
    /// <summary>
    /// Offers OPMConstantLists.LEGTYPES as its standard values.
    /// </summary>
    public class LegTypeConverter : BaseTypeConverter
    {
        /// <summary>
        /// Hides BaseTypeConverter.values. GetStandardValues here fills only this field, while the
        /// inherited ConvertFromString still searches the base list.
        /// </summary>
        private static ArrayList values = new ArrayList();

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            LegTypeConverter.values.Clear();

            LegTypeConverter.values = OPMConstantLists.LEGTYPES;

            return new TypeConverter.StandardValuesCollection(values);
        }
    }

    /// <summary>
    /// Lists the display labels of SERVICE instances found in the active drawing, plus a blank
    /// choice.
    /// </summary>
    public class ServiceTypeConverter : BaseTypeConverter 
    {
        private static ArrayList values = new ArrayList();

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ServiceTypeConverter.values.Clear();
            // The empty string sorts ahead of non-empty text labels, so the blank choice stays
            // first after sorting.
            values.Add(""); //First place holder as blank entry
            values.AddRange(DgnUtilities.GetInstance().GetECInstanceDisplayLabelsFromDgn("SERVICE"));
            if(values.Count>0)
                values.Sort();
            return new TypeConverter.StandardValuesCollection(values);
        }
        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor,
            int coordinateIndex, CultureInfo culture, object value)
        {
            // Null becomes an empty string, which matches the blank entry offered in the list.
            return value != null ? value.ToString() : string.Empty;
        }

    }
    /// <summary>
    /// Same pattern as ServiceTypeConverter, but the labels come from PIPING_NETWORK_SYSTEM
    /// instances.
    /// </summary>
    public class PipelineWithBlankEntryTypeConverter : BaseTypeConverter
    {
        private static ArrayList values = new ArrayList();

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            PipelineWithBlankEntryTypeConverter.values.Clear();
            values.Add(""); //First place holder as blank entry
            values.AddRange(DgnUtilities.GetInstance().GetECInstanceDisplayLabelsFromDgn("PIPING_NETWORK_SYSTEM"));
            if(values.Count>0)
                values.Sort();

            return new TypeConverter.StandardValuesCollection(values);
        }
        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor,
            int coordinateIndex, CultureInfo culture, object value)
        {
            return value != null ? value.ToString() : string.Empty;
        }
    }


    public class DimTypeConverter : UnitsFrameworkTypeConverter
	{
	}

    internal class MatchPropertyData
    {
        public string propName;
        public bool bIncludeInQuery;
    }
}
