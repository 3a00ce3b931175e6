using System;
using Bentley.ECObjects.Instance;
using Bentley.Ustn.Element;

namespace Bentley.MicroStation.Templates.Support
{
    // What the native detailing-symbol style API (global Module1: mdlDetailSymbolTemplate_*, Get/SetActiveDetailSymbolStyle)
    // asks of the extender: the active style per file, a style found in a file, a style applied to a symbol definition or
    // attached to an element, and whether a style's instance holds a property.
    public partial class DetailSymbolExtender
    {
        /// <summary>Makes the style active for the symbol type when the file is the active one (or none is named).</summary>
        public static unsafe void SetActiveTemplate (ECXDataTreeNode templateDataNode, DetailSymbolStyleTypes detailSymbolType, Bentley.DgnFile* file)
            {
            // A null file means none was named and always goes through; a file other than the
            // active one is ignored without error.
            if (null != file && !TemplateExtensionManager.Instance.IsActiveDgnFile (file))
                return;
            SetActiveTemplate (templateDataNode, detailSymbolType);
            }

        /// <summary>The style of the path in the file's styles, or null.</summary>
        public static unsafe ECXDataTreeNode GetActiveTemplateFromFile (string stylePath, Bentley.DgnFile* dgnFile)
            {
            if (string.IsNullOrEmpty (stylePath) || null == DataTree)
                return null;
            // A file the data tree has no entry for gives null.
            DgnFileEntry entry = DataTree.GetFileEntryByDgnFileP ((IntPtr)dgnFile);
            if (null == entry)
                return null;
            return DataTree.FindNodeByPath (stylePath, entry);
            }

        /// <summary>Applies the style's values to the detailing symbol's element.</summary>
        public unsafe bool ApplySymbologyToSymbolDef (Bentley.Ustn.IDetailingSymbol* symbolDef, Bentley.Ustn.DgnModelRef* modelRef, ECXDataTreeNode styleNode)
            {
            // The symbol definition, its element ref and the style must all be present; otherwise
            // nothing is written.
            if (null == symbolDef || null == symbolDef->elementRef || null == styleNode)
                return false;
            EditElemHandle ehandle = new EditElemHandle (symbolDef->elementRef, modelRef);
            // Without an element descriptor there is nothing to flag or write to.
            if (null == ehandle.descr)
                return false;
            ehandle.descr->el.hdrFlags |= 0x1000;   // a detailing symbol is a graphics element
            return ApplySymbologyToElement (&ehandle, styleNode);
            }

        /// <summary>Refers the handle's element to the style (the element must be in its file).</summary>
        public unsafe bool ScheduleTemplateReferenceAttachment (EditElemHandle* graphicElemHandle, ECXDataTreeNode styleNode)
            {
            if (null == graphicElemHandle || null == styleNode || null == graphicElemHandle->ElementRef)
                return false;
            // Set reports success as 0; any other status becomes false.
            return 0 == DetailSymbolRefXAttrUtils.Set ((IntPtr)graphicElemHandle->ElementRef, styleNode.ElementID);
            }

        /// <summary>Whether the style's instance of the class holds the part's property.</summary>
        public static unsafe bool ValidateProperty (ElementTemplate* style, string instanceName, string partName, string propName)
            {
            ECXDataTreeNode styleNode = global::Module1.GetElementTemplateNode (style);
            if (null == styleNode)
                return false;
            IECInstance instance = styleNode.GetECInstanceByClassName (instanceName);
            // The property is looked up by the access string "part.prop", e.g. part "Text" and
            // property "Height" give "Text.Height".
            return null != instance && null != instance.GetPropertyValue (partName + "." + propName);
            }
    }
}
