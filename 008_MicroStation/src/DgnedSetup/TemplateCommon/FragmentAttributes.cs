/*
 * Wraps a native export of XATTRIBUTESNET.dll that removes extended data, identified by a
 * major/minor handler id, from an element.
 */
using System;
using System.Runtime.InteropServices;
using Bentley.MicroStation;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class FragmentAttributes
    {
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.InteropServices.DllImport("XATTRIBUTESNET.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "LangModRemoveExtData")]
        private extern unsafe static int LangModRemoveExtData(ushort handlerIdMajor, ushort handlerIdMinor, Bentley.IElementRef* elemRef);

        public static unsafe int Remove(ushort handlerIdMajor, ushort handlerIdMinor, System.IntPtr elemRefPtr)
        {
            // The IntPtr must point at a live native element reference; the native status code is
            // returned unchanged.
            Bentley.IElementRef* pElemRef = (Bentley.IElementRef*)elemRefPtr.ToPointer();
            return LangModRemoveExtData(handlerIdMajor, handlerIdMinor, pElemRef);
        }
    }
}
