using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class TemplateExtensionManager
    {
        /// <summary>Lets every extender apply the template to a managed element and its components (the property
        /// manager's element-template property calls it); true when the element changed.</summary>
        public static unsafe bool ApplyElementParams (ref Bentley.Internal.MicroStation.Elements.Element element, ECXDataTreeNode templateToApply, ECInstanceList originalECInstanceList, bool mustReferenceMatchingTemplate)
            {
            Bentley.Ustn.Element.EditElemHandle handle = new Bentley.Ustn.Element.EditElemHandle (element.ElemRef, element.DgnModelRefP);
            return ApplyElementParams (&handle, templateToApply, originalECInstanceList, mustReferenceMatchingTemplate, true);
            }
    }
}
