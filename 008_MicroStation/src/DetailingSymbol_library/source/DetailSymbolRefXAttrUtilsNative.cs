/*
 * Keeps a detail symbol's reference to its style as one XAttribute, under the same handler major
 * ID as template references but minor ID 2, holding the style's element ID as the eight bytes of
 * BitConverter.GetBytes. Set writes it, Remove deletes it and GetReferencedTemplateID reads it.
 */
using System;
using Bentley.Internal.MicroStation.XAttributes;    // XAttributeHandle

namespace Bentley.MicroStation.Templates.Support
{
    // The native half of DetailSymbolRefXAttrUtils: the detail symbol's style reference is an XAttribute holding the style template's element ID.
    public partial class DetailSymbolRefXAttrUtils
    {
        private const ushort HandlerMajorId = 22832;
        private const ushort HandlerMinorId = 2;
        private const uint   XAttrId        = 0;

        unsafe public static UInt64 GetReferencedTemplateID(Bentley.IElementRef* pElmRef)
        {
            XAttributeHandle xAttr = new XAttributeHandle (pElmRef, HandlerMajorId, HandlerMinorId, XAttrId);
            // An element without the XAttribute reads as 0, so 0 means no style reference.
            return xAttr.IsValid ? BitConverter.ToUInt64 (xAttr.Data, 0) : 0;
        }

        unsafe public static int Remove(Bentley.IElementRef* pElmRef)
        {
            return new XAttributeHandle (pElmRef, HandlerMajorId, HandlerMinorId, XAttrId).Delete();
        }

        unsafe public static int Set(IntPtr elemRefPtr, UInt64 templateID)
        {
            XAttributeHandle xAttr = new XAttributeHandle ((Bentley.IElementRef*) elemRefPtr.ToPointer(), HandlerMajorId, HandlerMinorId, XAttrId);
            return xAttr.Write (BitConverter.GetBytes (templateID));
        }
    }
}
