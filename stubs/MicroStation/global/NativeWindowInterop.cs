// Stand-in for the native-window glue of MicroStation (nativewindow.dll, reached through the C++/CLI class
// NativeWindowInterop): each member is the native entry point itself, so it runs only inside MicroStation
// (elsewhere the call throws DllNotFoundException).
using System.Runtime.InteropServices;

/// <summary>
/// Declares each window operation as a Cdecl P/Invoke extern on the one library named below, taking
/// raw pointers and ints as they are, so nothing is marshalled or checked between caller and native
/// code.
/// </summary>
public static unsafe class NativeWindowInterop
{
    const string Dll = "nativewindow.dll";

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern mswindow* mdlNativeWindow_createMSWindow(void* hwnd, int attachmentType, int useMicroStationPositioning, int modal, sbyte* toolFrameName);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlNativeWindow_destroyMSWindow(mswindow* window, int unused);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlNativeWindow_attachContent(mswindow* window, void* hwnd);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlNativeWindow_detachContent(mswindow* window);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlNativeWindow_addToWindowList(mswindow* window);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlNativeWindow_removeFromWindowList(mswindow* window);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlNativeWindow_savePosition(mswindow* window);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlNativeWindow_minimize(mswindow* window);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlNativeWindow_maximize(mswindow* window);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlNativeWindow_restore(mswindow* window);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlNativeWindow_setHelpInfo(mswindow* window, uint helpInfo);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlNativeWindow_onSetFocus(mswindow* window, int unused);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int mdlNativeWindow_onMouseActivate(mswindow* window, uint hitTest, uint message);
}
