// Stand-in for the native helpers Utilities::msd (Building Mechanical mixed-mode runtime): native memory and element
// handles made from element references of the host stand-in's design file.
using System;
using System.Runtime.InteropServices;

namespace Utilities
{
    public static unsafe class msd
    {
        public static void* msd_Malloc(int size) => (void*)Marshal.AllocHGlobal(size);

        public static void free(void* memory) => Marshal.FreeHGlobal((IntPtr)memory);

        /// <summary>Initializes the handle on the element the reference names (its descriptor read from the model).</summary>
        public static Bentley.Ustn.Element.EditElemHandle* eeh_init(Bentley.Ustn.Element.EditElemHandle* handle, Bentley.IElementRef* elementRef, Bentley.Ustn.DgnModelRef* modelRef)
        {
            var element = Bentley.IElementRef.Element(elementRef);
            handle->descr = element == null ? null : Mdl.CreateElmdscr(element);
            if (handle->descr != null) handle->descr->h.elementRef = elementRef;
            return handle;
        }
    }
}
