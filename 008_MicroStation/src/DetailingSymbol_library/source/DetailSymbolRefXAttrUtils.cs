using System;
using System.Runtime.InteropServices; // unmanaged code interop support attributes

using Bentley.Internal.MicroStation.XAttributes;    // XAttributeHandle
using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Detail symbol template reference utility methods.
    /// </summary>
    public partial class DetailSymbolRefXAttrUtils
    {
        /// <summary>
        ///  get the elem ref's detail symbols referenced template
        /// </summary>
        /// <param name="elemRefPtr">pointer to the element ref</param>
        /// <returns>template ID</returns>
        unsafe public static UInt64 GetTemplateReference(IntPtr elemRefPtr)
        {
			// The caller must pass a valid native element ref pointer. It is not checked for zero
			// before the cast.
			Bentley.IElementRef*	pElmRef	= (Bentley.IElementRef*) elemRefPtr.ToPointer();
  
			return DetailSymbolRefXAttrUtils.GetReferencedTemplateID (pElmRef);
        }

        // Remove element and remove any reference xattr
        unsafe public static int Remove(IntPtr elemRefPtr)
        {
       		Bentley.IElementRef*	pElmRef	= (Bentley.IElementRef*) elemRefPtr.ToPointer();
			// This goes to the Remove overload that takes the native pointer, not back into this
			// method.
			return Remove (pElmRef);
        }
    }
}
