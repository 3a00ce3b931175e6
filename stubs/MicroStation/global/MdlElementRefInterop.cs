// Stand-in for MdlElementRefInterop (MicroStation native API: the C++/CLI class MdlElementRefInterop whose members are native entry points (ustation.dll), so they run only inside MicroStation).
using System.Runtime.InteropServices;
public static unsafe class MdlElementRefInterop
{
    const string Dll = "ustation.dll";

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int elementRef_getElemType(Bentley.IElementRef* elementRef);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint elementRef_getFilePos(Bentley.IElementRef* elementRef);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern ulong elementRef_getElemID(Bentley.IElementRef* elementRef);
}
