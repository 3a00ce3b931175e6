internal class Module1
{
    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlWindow_show(global::mswindow* p0, int p1);

    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe global::mswindow* mdlWindow_getInputFocus();

    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe global::mdlDesc* mdlSystem_getCurrMdlDesc();

    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlDialog_setHasFocus(global::guidialog* p0, int p1);

    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlWindow_setInputFocus(global::mswindow* p0, int p1, int p2);

    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlWindow_isValidUstnWindow(global::mswindow* p0);

    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlWindow_extentSet(global::mswindow* p0, int p1, int p2);

    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlDialog_closeCommandQueue(global::guidialog* p0);

    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern int mdlWindow_getCloseReasonCode();

    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlDialog_unparentManaged(global::guidialog* p0);

    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElmdscr_displayToWindow(global::mswindow* p0, global::_bsiRect* p1, global::viewflags* p2, global::msElementDescr* p3, global::rotMatrix* p4, global::_dPoint3d* p5, global::_dPoint3d* p6, int p7, int p8);

    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe global::mdlDesc* mdlSystem_getUstnMdlDesc();

    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlElmdscr_freeAll(global::msElementDescr** p0);

    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe global::msElementDescr* ElementDescrFromElementHandle(Bentley.Ustn.Element.ElemHandle* p0, global::ElemDescrPool** p1);

    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe global::guidialog* mdlDialog_createRFileAndSizeOpt(uint p0, global::mdlDesc* p1, uint p2, int p3, int p4, global::dialogboxrsc* p5, global::_bsiRect* p6, int p7, global::guidialog* p8, int p9, global::guiwattributes* p10, int p11, void* p12);
}
