/*
 * Wraps two native calls for managed callers. Each method takes an element reference as an IntPtr,
 * casts it to an IElementRef pointer and forwards it, returning the native result unchanged.
 */
#region Usings

using System;


#endregion

namespace Bentley.MicroStation.Templates.Support
{
	public unsafe partial class TemplateReferenceAttributes
		{
		public static ulong GetTemplateReference(System.IntPtr elemRefPtr)
			{
			return GetReferencedTemplateID( (Bentley.IElementRef*) elemRefPtr.ToPointer());
			}

		public static int Remove(System.IntPtr elemRefPtr)
			{
			return RemoveTemplateReferences( (Bentley.IElementRef*) elemRefPtr.ToPointer());
			}
		}
}
