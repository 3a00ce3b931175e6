// Stand-in for MicroStation's dialog functions (ustation.dll mdlDialog_*, reached through the C++/CLI class
// DialogInterop): each member is the native entry point itself, so it runs only inside MicroStation.
using System.Runtime.InteropServices;

public static unsafe class DialogInterop
{
    const string Dll = "ustation.dll";

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlDialog_isAutoOpen(guidialog* dialog);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlDialog_setAutoOpen(guidialog* dialog, int autoOpen);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlDialog_setNETDocked(guidialog* dialog, int docked);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlDialog_isFirstLoadByAlias(int aliasHash, sbyte* alias);
}
