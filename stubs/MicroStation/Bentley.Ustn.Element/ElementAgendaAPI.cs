// Stand-in for Bentley.Ustn.Element.ElementAgendaAPI (MicroStation C++/CLI agenda API) over ElementAgenda's native array.
using System;
using System.Runtime.InteropServices;

namespace Bentley.Ustn.Element
{
    public static unsafe class ElementAgendaAPI
    {
        /// <summary>The entry (1-based) holding the element, from startIndex; 0 when it is not in the agenda.</summary>
        public static int Find(ElementAgenda* agenda, Bentley.IElementRef* elementRef, Bentley.Ustn.DgnModelRef* modelRef, int startIndex, int endIndex)
        {
            if (agenda == null || elementRef == null) return 0;
            int end = endIndex < 0 ? agenda->elemCount : Math.Min(endIndex, agenda->elemCount);
            for (int i = Math.Max(0, startIndex); i < end; i++)
            {
                var descr = agenda->p_first[i].descr;
                if (descr != null && descr->h.elementRef != null && descr->h.elementRef->ElementId == elementRef->ElementId) return i + 1;
            }
            return 0;
        }

        /// <summary>Appends a handle on the element; the new entry, or zero when the element is not in the design file.</summary>
        public static IntPtr Add(ElementAgenda* agenda, Bentley.IElementRef* elementRef, Bentley.Ustn.DgnModelRef* modelRef, bool hilite)
        {
            if (agenda == null || Bentley.IElementRef.Element(elementRef) == null) return IntPtr.Zero;
            var grown = (EditElemHandle*)Marshal.AllocHGlobal(sizeof(EditElemHandle) * (agenda->elemCount + 1));
            for (int i = 0; i < agenda->elemCount; i++) grown[i] = agenda->p_first[i];
            if (agenda->p_first != null) Marshal.FreeHGlobal((IntPtr)agenda->p_first);
            grown[agenda->elemCount] = new EditElemHandle(elementRef, modelRef);
            agenda->p_first = grown;
            return (IntPtr)(&grown[agenda->elemCount++]);
        }
    }
}
