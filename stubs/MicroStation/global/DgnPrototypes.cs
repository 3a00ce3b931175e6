// Stand-in for DgnPrototypes (MicroStation native API: the C++/CLI class DgnPrototypes whose members are native entry points (ustation.dll), so they run only inside MicroStation).
using System.Runtime.InteropServices;
public static unsafe class DgnPrototypes
{
    const string Dll = "ustation.dll";

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern Bentley.DgnCache* elementRef_getCache(Bentley.IElementRef* elementRef);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern Bentley.DgnFile* dgnCache_getDgnFile(Bentley.DgnCache* cache);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern Bentley.DgnCache* mdlModelRef_getCache(Bentley.Ustn.DgnModelRef* modelRef);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int elementRef_isElementDeleted(Bentley.IElementRef* elementRef);
}
