// Stand-in for the host's native element reference (Bentley::IElementRef), which plug-ins only see through
// pointers: here it names an element of the in-memory design file by its id.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using HostStandIn;

namespace Bentley
{
    [StructLayout(LayoutKind.Sequential)]
    public struct IElementRef
    {
        public long ElementId;

        /// <summary>Managed value form of an element ref (C++/CLI wrappers): the native pointer it wraps.</summary>
        public IntPtr m_value;
        public static IElementRef Null => default(IElementRef);

        /// <summary>Stand-in host: an unmanaged element reference for an element, as the host hands one to a plug-in.</summary>
        public static IntPtr For(ElementRecord element)
        {
            // Each call allocates a new ref here. MicroStation gives one ref per element, so its
            // pointers to the same element compare equal.
            var pointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IElementRef)));
            Marshal.StructureToPtr(new IElementRef { ElementId = element.Id }, pointer, false);
            return pointer;
        }

        /// <summary>1 when the element is a component of a complex element (it names its parent), else 0.</summary>
        public int IsComplexComponent()
        {
            var id = ElementId;
            var element = Session.ActiveFile.Models.Select(m => m.Find(id)).FirstOrDefault(e => e != null);
            return element != null && element.Properties.ContainsKey("parent") ? 1 : 0;
        }

        /// <summary>Stand-in host: the element of the active design file that a reference names, or null.</summary>
        public static unsafe ElementRecord Element(IElementRef* elemRef) =>
            elemRef == null ? null : Session.ActiveFile.Models.Select(m => m.Find(elemRef->ElementId)).FirstOrDefault(e => e != null);
    }
}
