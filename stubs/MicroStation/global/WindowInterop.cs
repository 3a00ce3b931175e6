// Stand-in for MicroStation's window functions (ustation.dll mdlWindow_*, reached through the C++/CLI class
// WindowInterop): each member is the native entry point itself, so it runs only inside MicroStation.
using System.Runtime.InteropServices;

public static unsafe class WindowInterop
{
    const string Dll = "ustation.dll";

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlWindow_setNETDockable(mswindow* window, int dockable);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlWindow_getAllowTransparency(mswindow* window);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlWindow_setAllowTransparency(mswindow* window, int allow);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlWindow_nativeWindowHandleSet(mswindow* window, int index, void* hwnd);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlWindow_extentSet(mswindow* window, int width, int height);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlWindow_close(mswindow* window, int option, int unused);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlWindow_organizeApplicationArea();
}
