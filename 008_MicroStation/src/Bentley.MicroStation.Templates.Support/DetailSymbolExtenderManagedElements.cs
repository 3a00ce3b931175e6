using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class DetailSymbolExtender
    {
        /// <summary>Applies a detailing-symbol style to a managed element (the property manager's detail-symbol template
        /// property calls it); true when the element changed.</summary>
        public unsafe bool ApplyElementParams (ref Bentley.Internal.MicroStation.Elements.Element element, ECXDataTreeNode templateNode, ECInstanceList originalECInstanceList, bool mustReferenceMatchingTemplate)
            {
            // The handle sits in this frame, so the pointer passed below must not be kept after
            // the call returns.
            Bentley.Ustn.Element.EditElemHandle handle = new Bentley.Ustn.Element.EditElemHandle (element.ElemRef, element.DgnModelRefP);
            return ApplyElementParams (&handle, templateNode, originalECInstanceList, mustReferenceMatchingTemplate);
            }
    }
}
