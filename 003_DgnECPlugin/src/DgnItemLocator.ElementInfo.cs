using System;
using System.Runtime.InteropServices;
using Bentley.Ustn;
using Bentley.Ustn.Element;

namespace Bentley.DGNECPlugin
{
	// The members of DgnElementLocator that it calls.
	public partial class DgnElementLocator
	{
		unsafe delegate int NamedGroupMemberCallback (DisplayPath* path, NamedGroup* groupP, int index, void* args);

		/// <summary>
		/// When the element is a named group, adds the elements of its members (GetElementsFromNamedGroup) and returns
		/// true; false for any other element.
		/// </summary>
		private unsafe bool AddNamedGroupItemsIfElementIsNamedGroup (IntPtr elementHandle)
		{
			// A zero handle counts as not a named group, so the caller goes on to treat the
			// element as an ordinary one.
			if (IntPtr.Zero == elementHandle)
				return false;
			ElemHandle* handle = (ElemHandle*)elementHandle;
			NamedGroup* group = null;
			// When creation fails or yields no group, nothing has been allocated, so the method
			// returns before the try and there is nothing to free.
			if (0 != global::Module1.mdlNamedGroup_createFromElementRef (&group, handle->GetElementRef (), handle->GetDgnModelRefP ()) || null == group)
				return false;
			try
			{
				NamedGroupMemberCallback callback = GetElementsFromNamedGroup;
				global::Module1.mdlNamedGroup_traverseMembers (group, (void*)Marshal.GetFunctionPointerForDelegate (callback), null, 1);
				// The native side holds only a function pointer. Without KeepAlive the delegate
				// could be collected during the traversal, and the callback would then call into a
				// freed thunk.
				GC.KeepAlive (callback);
			}
			finally
			{
				// The group is freed even if the traversal throws.
				global::Module1.mdlNamedGroup_free (&group);
			}
			return true;
		}

		/// <summary>
		/// Whether the model is attached (at any depth) to the active model.
		/// </summary>
		private static unsafe bool IsModelReferencedByActiveModel (DgnModelRef* model)
		{
			// Starts at the parent, so an active model that is not attached to itself yields
			// false. The walk ends at the first null parent.
			for (DgnModelRef* parent = global::Module1.mdlModelRef_getParent (model); null != parent; parent = global::Module1.mdlModelRef_getParent (parent))
			{
				if (0 != global::Module1.mdlModelRef_isActiveModel (parent))
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// The identity of the element an element handle holds.
	/// </summary>
	internal static class DgnECElementInfo
	{
		/// <summary>
		/// The 64-bit element id of the element the handle (ElemHandle*) holds, as an IntPtr key.
		/// </summary>
		internal static unsafe IntPtr GetElementId64 (IntPtr elementHandle)
		{
			if (IntPtr.Zero == elementHandle)
				return IntPtr.Zero;
			IElementRef* elementRef = ((ElemHandle*)elementHandle)->GetElementRef ();
			// A null element ref gives IntPtr.Zero, the same as a zero handle, so zero always
			// means no element.
			return (null == elementRef) ? IntPtr.Zero : new IntPtr ((long)global::Module1.elementRef_getElemID (elementRef));
		}
	}
}
