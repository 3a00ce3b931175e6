// The ustation.dll functions that DialogBoxHost and ElementPreview call forward to the host (global Mdl).
internal class Module1
{
    /// <summary>
    /// LoadDialog calls this with 0 to show the native window before SetAsChild reparents it, so
    /// the dialog is visible once it is hosted.
    /// </summary>
    public static unsafe int mdlWindow_show(global::mswindow* p0, int p1) { return Mdl.mdlWindow_show(p0, p1); }

    /// <summary>
    /// OnMouseDown compares the hosted dialog with this result and sets input focus only when the
    /// dialog does not already hold it.
    /// </summary>
    public static unsafe global::mswindow* mdlWindow_getInputFocus() { return Mdl.mdlWindow_getInputFocus(); }

    /// <summary>
    /// Reparent passes this descriptor as the managed hook argument of mdlDialog_reparentManaged.
    /// </summary>
    public static unsafe global::mdlDesc* mdlSystem_getCurrMdlDesc() { return Mdl.mdlSystem_getCurrMdlDesc(); }

    /// <summary>
    /// OnLostFocus passes 0 here whenever a dialog is still attached.
    /// </summary>
    public static unsafe void mdlDialog_setHasFocus(global::guidialog* p0, int p1) { Mdl.mdlDialog_setHasFocus(p0, p1); }

    public static unsafe int mdlWindow_setInputFocus(global::mswindow* p0, int p1, int p2) { return Mdl.mdlWindow_setInputFocus(p0, p1, p2); }

    /// <summary>
    /// NewSize resizes nothing unless this returns nonzero for the hosted window.
    /// </summary>
    public static unsafe int mdlWindow_isValidUstnWindow(global::mswindow* p0) { return Mdl.mdlWindow_isValidUstnWindow(p0); }

    /// <summary>
    /// NewSize passes the host size, or the host width with ChildSize.Height when the dialog is
    /// taller than the host.
    /// </summary>
    public static unsafe void mdlWindow_extentSet(global::mswindow* p0, int p1, int p2) { Mdl.mdlWindow_extentSet(p0, p1, p2); }

    /// <summary>
    /// OnHandleDestroyed calls this only when the close reason code is neither 1 nor 3.
    /// </summary>
    public static unsafe int mdlDialog_closeCommandQueue(global::guidialog* p0) { return Mdl.mdlDialog_closeCommandQueue(p0); }

    public static int mdlWindow_getCloseReasonCode() { return Mdl.mdlWindow_getCloseReasonCode(); }

    /// <summary>
    /// Unparent ignores this return value and clears m_bParented whether or not the call succeeds.
    /// </summary>
    public static unsafe int mdlDialog_unparentManaged(global::guidialog* p0) { return Mdl.mdlDialog_unparentManaged(p0); }

    public static unsafe int mdlElmdscr_displayToWindow(global::mswindow* p0, global::_bsiRect* p1, global::viewflags* p2, global::msElementDescr* p3, global::rotMatrix* p4, global::_dPoint3d* p5, global::_dPoint3d* p6, int p7, int p8) { return Mdl.mdlElmdscr_displayToWindow(p0, p1, p2, p3, p4, p5, p6, p7, p8); }

    /// <summary>
    /// Unlike its neighbours, this is bound straight to ustation.dll with the Cdecl convention
    /// rather than forwarded through Mdl.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe global::mdlDesc* mdlSystem_getUstnMdlDesc();

    public static unsafe void mdlElmdscr_freeAll(global::msElementDescr** p0) { Mdl.mdlElmdscr_freeAll(p0); }

    public static unsafe global::msElementDescr* ElementDescrFromElementHandle(Bentley.Ustn.Element.ElemHandle* p0, global::ElemDescrPool** p1) { return Mdl.ElementDescrFromElementHandle(p0, p1); }

    [System.Runtime.InteropServices.DllImport("ustation.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe global::guidialog* mdlDialog_createRFileAndSizeOpt(uint p0, global::mdlDesc* p1, uint p2, int p3, int p4, global::dialogboxrsc* p5, global::_bsiRect* p6, int p7, global::guidialog* p8, int p9, global::guiwattributes* p10, int p11, void* p12);
}
