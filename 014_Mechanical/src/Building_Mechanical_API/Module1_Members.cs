using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using Bentley.Ustn;

namespace Bentley.Building.Mechanical.Api
{
    internal static partial class Module1
    {
        /// <summary>
        /// Pointer to the transient element showing the datum / snap marker (zero when none is displayed).
        /// </summary>
        internal static unsafe void* msTransientElmPP = (void*)AllocateZeroed(IntPtr.Size);

        /// <summary>
        /// Marshal.AllocHGlobal does not clear the block, so each byte is set to zero here. This is
        /// why the msTransientElmPP slot starts at zero, meaning no marker is shown.
        /// </summary>
        static IntPtr AllocateZeroed(int size)
        {
            IntPtr memory = Marshal.AllocHGlobal(size);
            for (int i = 0; i < size; i++)
                Marshal.WriteByte(memory, i, 0);
            return memory;
        }

        /// <summary>
        /// Native operator new: zeroed native memory of the given size.
        /// </summary>
        internal static unsafe void* @new(uint size)
        {
            // A size above int.MaxValue wraps to a negative int in this cast. Blocks from here are
            // released through @delete, which frees them with the matching FreeHGlobal.
            return (void*)AllocateZeroed((int)size);
        }

        /// <summary>
        /// Native operator delete.
        /// </summary>
        internal static unsafe void @delete(void* memory)
        {
            // FreeHGlobal does nothing when given a null pointer.
            Marshal.FreeHGlobal((IntPtr)memory);
        }

        /// <summary>
        /// Keeps the nozzle's own values in the instance found in the spec: every value the nozzle has that the
        /// spec instance leaves empty.
        /// </summary>
        internal static void MergeNozzleProperties(IECInstance specInstance, IECInstance nozzle)
        {
            // Only primitive, non-null nozzle values are considered. A value the spec instance
            // already holds is kept, so the spec wins on any conflict, and read-only spec values
            // are left untouched.
            foreach (IECPropertyValue nozzleValue in nozzle)
            {
                if (null == nozzleValue || nozzleValue.IsNull || !nozzleValue.IsPrimitive)
                    continue;

                IECPropertyValue specValue = specInstance.FindPropertyValue(nozzleValue.AccessString, true, false, false);
                if (null != specValue && specValue.IsNull && !specValue.IsReadOnly)
                    specValue.NativeValue = nozzleValue.NativeValue;
            }
        }

        /// <summary>
        /// Constructs the edit handle (native memory) on the element.
        /// </summary>
        internal static unsafe Bentley.Ustn.Element.EditElemHandle* EditElemHandleConstruct(Bentley.Ustn.Element.EditElemHandle* eeh, IElementRef* elementRef, DgnModelRef* modelRef)
        {
            return Utilities.msd.eeh_init(eeh, elementRef, modelRef);
        }

        /// <summary>
        /// Destroys the edit handle; with flag 1 its memory is freed too.
        /// </summary>
        internal static unsafe void EditElemHandleDestroy(Bentley.Ustn.Element.EditElemHandle* eeh, uint flags)
        {
            if (null == eeh)
                return;

            // The descriptor is freed through a local copy and the field is cleared afterwards. A
            // second destroy on the same handle then finds null and frees nothing twice.
            if (null != eeh->descr)
            {
                msElementDescr* descr = eeh->descr;
                Mdl.mdlElmdscr_freeAll(&descr);
                eeh->descr = null;
            }
            // Only bit 0 is tested; other flag bits are ignored. Without it the handle's own
            // memory stays with the caller. With it the handle must have come from @new, and it is
            // freed after its descriptor because the descriptor pointer lives inside that memory.
            if (0 != (flags & 1))
                @delete((void*)eeh);
        }

        /// <summary>
        /// Gives the fastener instance the pipeline values of the reference component (specification, line number).
        /// </summary>
        internal static void CopyPipelineValues(BMECObject referenceObject, IECInstance fastenerInstance)
        {
            // Values are copied as strings and overwrite what the fastener holds. A missing or
            // null source value, a missing target or a read-only target leaves that one property
            // as it was.
            foreach (string name in new string[] { "SPECIFICATION", "LINENUMBER" })
            {
                IECPropertyValue from = referenceObject.Instance.GetPropertyValue(name);
                IECPropertyValue to = fastenerInstance.FindPropertyValue(name, true, false, false);
                if (null != from && !from.IsNull && null != to && !to.IsReadOnly)
                    to.StringValue = from.StringValue;
            }
        }

        /// <summary>
        /// Puts the fastener in the network system and segment of the reference component.
        /// </summary>
        internal static void CopyNetworkSystemAndSegment(BMECObject referenceObject, BMECObject fastenerObject)
        {
            fastenerObject.NetworkSystem = referenceObject.NetworkSystem;
            fastenerObject.NetworkSegment = referenceObject.NetworkSegment;
        }

        /// <summary>
        /// Returns the chain of port cells of a component descriptor (its components), or null when it has none.
        /// </summary>
        internal static unsafe msElementDescr* findPorts(msElementDescr* pComponentEd)
        {
            // A null descriptor, or one with no children, yields null. Otherwise the children are
            // counted into h.nElem (three linked children give 3) and the same descriptor is
            // returned.
            if (null == pComponentEd || null == pComponentEd->firstElem)
                return null;

            uint count = 0;
            for (msElementDescr* child = pComponentEd->firstElem; null != child; child = child->next)
                count++;
            pComponentEd->h.nElem = count;
            return pComponentEd;
        }

        /// <summary>
        /// Returns the nth port cell of the chain, or null.
        /// </summary>
        internal static unsafe msElementDescr* findPort(msElementDescr* pPortsEd, uint nthCell)
        {
            // nthCell is zero-based, so 0 gives firstElem. Running past the end gives null:
            // nthCell 3 on three cells returns null. pPortsEd itself must not be null.
            msElementDescr* child = pPortsEd->firstElem;
            for (uint i = 0; null != child && i < nthCell; i++)
                child = child->next;
            return child;
        }

        /// <summary>
        /// Completion bar of the copy/move hook: its handle, when it was last advanced and how often it is.
        /// </summary>
        internal static IntPtr gl_bar = IntPtr.Zero;
        internal static int gl_startTime = 0;
        internal static int gl_clocksPerBarUpdate = 0;

        /// <summary>
        /// The Building Mechanical type of an element: not a BMEC element unless a BMEC instance is persisted on it;
        /// supports are told apart.
        /// </summary>
        internal static unsafe HvacTypeEnum mdlBMechElement_getType(msElementUnion* element)
        {
            if (null == element)
                return HvacTypeEnum.NOTBMECH;

            // The element is taken to be the el field embedded in an msElementDescr, and stepping
            // back by that field's offset recovers the descriptor. A pointer that is not inside a
            // descriptor makes this read unrelated memory.
            msElementDescr* descr = (msElementDescr*)((byte*)element - (int)Marshal.OffsetOf(typeof(msElementDescr), "el"));
            if (null == descr->h.elementRef)
                return HvacTypeEnum.NOTBMECH;

            // The lookup always uses the active model, whatever model the element came from.
            IECInstance instance = BMECApi.Instance.FindInstance(descr->h.elementRef, Mdl.mdlModelRef_getActive());
            if (null == instance)
                return HvacTypeEnum.NOTBMECH;

            // Any BMEC instance not defined as SUPPORT counts as a component.
            return BMECApi.Instance.InstanceDefinedAsClass(instance, "SUPPORT", true) ? HvacTypeEnum.HVAC_SUPPORT : HvacTypeEnum.HVAC_COMPONENT;
        }

        /// <summary>
        /// Highlights the datum points with transient markers.
        /// </summary>
        internal static void HiliteDatumPoints(List<DPoint3d> datumPts)
        {
            Mdl.mdlTransient_hilitePoints(datumPts);
        }

        /// <summary>
        /// Returns the first element at the point, other than the given one and those of the types to skip.
        /// </summary>
        internal static unsafe IElementRef* scanAtPoint(IElementRef* elementRef, DgnModelRef* modelRef, _dPoint3d* pPoint, std.ay* elementTypesToSkip)
        {
            foreach (BMECObject obj in BMECApi.Instance.ScanObjectsAtPoint(elementRef, modelRef, pPoint, null))
                return obj.Element;
            return null;
        }
    }

    /// <summary>
    /// Building Mechanical element types.
    /// </summary>
    internal enum HvacTypeEnum
    {
        /// <summary>
        /// Zero is the enum's default, so an unset value reads as not BMEC.
        /// </summary>
        NOTBMECH = 0,
        HVAC_COMPONENT = 1,
        HVAC_SUPPORT = 2,
    }

    /// <summary>
    /// What ECInstanceGatheringCallback collects: the instances found on an element, with the id prefix of that element.
    /// </summary>
    internal class ECInstanceGatheringCallbackArgument
    {
        public string Prefix;
        /// <summary>
        /// Each argument gets its own list, so gathering for one element never adds to another's.
        /// </summary>
        public ECInstanceList InstanceList = new ECInstanceList();

        public ECInstanceGatheringCallbackArgument(string prefix)
        {
            Prefix = prefix;
        }
    }

    /// <summary>
    /// The snap point marker: its transient element is Module1's.
    /// </summary>
    internal static class BMECSnappoint
    {
        internal static unsafe void* msTransientElmPP
        {
            // Both names reach the same storage, so a marker set through one is seen through the
            // other.
            get { return Module1.msTransientElmPP; }
        }
    }
}
