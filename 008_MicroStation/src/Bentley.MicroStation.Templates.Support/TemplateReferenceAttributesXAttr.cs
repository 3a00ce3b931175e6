/*
 * Keeps an element's template reference as one XAttribute, found by the fixed handler major ID,
 * minor ID 1 and XAttribute ID 0, whose data is the template's element ID as the eight bytes of
 * BitConverter.GetBytes. Set writes it, RemoveTemplateReferences deletes it, and the readers
 * return 0 when the element has none.
 */
#region Usings

using System;
using Bentley.Internal.MicroStation.XAttributes;    // XAttributeHandle

#endregion

namespace Bentley.MicroStation.Templates.Support
{
	// The native half of TemplateReferenceAttributes: the element's template reference is an XAttribute holding the template's element ID.
	public unsafe partial class TemplateReferenceAttributes
		{
		private const ushort HandlerMajorId = 22832;
		private const ushort HandlerMinorId = 1;
		private const uint   XAttrId        = 0;

		public static ulong GetReferencedTemplateID(Bentley.IElementRef* elemRef)
			{
			XAttributeHandle xAttr = new XAttributeHandle (elemRef, HandlerMajorId, HandlerMinorId, XAttrId);
			return xAttr.IsValid ? BitConverter.ToUInt64 (xAttr.Data, 0) : 0;
			}

		public static ulong GetReferencedTemplateIDFromHandle(Bentley.Ustn.Element.ElemHandle* elemHandle)
			{
			// A null handle, or a handle without an element ref, also gives 0, and no XAttribute
			// is looked up.
			return (null == elemHandle || null == elemHandle->elemRef) ? 0 : GetReferencedTemplateID (elemHandle->elemRef);
			}

		public static int RemoveTemplateReferences(Bentley.IElementRef* elemRef)
			{
			return new XAttributeHandle (elemRef, HandlerMajorId, HandlerMinorId, XAttrId).Delete();
			}

		public static int Set(System.IntPtr elemRefPtr, ulong templateID)
			{
			XAttributeHandle xAttr = new XAttributeHandle ((Bentley.IElementRef*) elemRefPtr.ToPointer(), HandlerMajorId, HandlerMinorId, XAttrId);
			return xAttr.Write (BitConverter.GetBytes (templateID));
			}
		}
}
