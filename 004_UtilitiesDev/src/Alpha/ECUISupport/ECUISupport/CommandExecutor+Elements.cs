using System;

using Bentley.Ustn.Element;

namespace Bentley.ECUISupport
{
    public partial class CommandExecutor
    {
        /// <summary>
        /// Features the elements in the component view and applies the display commands to them.
        /// </summary>
        /// <param name="list">The elements, as ElemHandle pointers.</param>
        /// <param name="highlight">Highlight the elements.</param>
        /// <param name="zoom">Zoom to the elements.</param>
        /// <param name="isolate">Isolate the elements.</param>
        /// <param name="selectInView">Set the select state of the component view (not for grids and selection-nodes).</param>
        /// <param name="select">Select the elements.</param>
        /// <param name="transparent">Make the other elements transparent.</param>
        private static unsafe void ExecuteCommandOnElements(DisposableElemHandleCollection list, bool highlight, bool zoom, bool isolate, bool selectInView, bool select, bool transparent)
        {
            MicrostationCommands.ClearFeaturedElements();
            if (null != list)
            {
                foreach (IntPtr ptr in list)
                {
                    if (IntPtr.Zero == ptr) continue;
                    ElemHandle* elemHandle = (ElemHandle*)ptr.ToPointer();
                    MicrostationCommands.AddElementToFeatured(elemHandle->GetElementRef(), elemHandle->GetDgnModelRefP());
                }
            }
            MicrostationCommands.SetZoomFactor(s_inflationFactor);
            MicrostationCommands.SetViews(s_applyOnlyToSelectedView);
            MicrostationCommands.SetComponentViewState(highlight, zoom, isolate, transparent);
            if (selectInView)
                MicrostationCommands.SetComponentSelectState(select);
            MicrostationCommands.ActivateCommandsOnElements();
            s_wasAnyCommandActiveBefore = highlight || zoom || isolate || select || transparent;
        }
    }
}
