// Stand-in for the host's native functions that the WinForms controls (009) reach in ustation.dll: whether the
// symbology pickers offer ByLevel/ByCell, and MicroStation's native dialogs as a .NET DialogBoxHost hosts them. A
// native dialog is a block of host memory the host knows by its address (mdlDialog_open); showing, sizing, hosting,
// unhosting and closing it, and each element drawn into it (mdlElmdscr_displayToWindow), are printed as messages.
// The stand-in sends a hosted dialog's hook no dialog messages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using HostStandIn;

public static unsafe partial class Mdl
{
    static readonly Dictionary<IntPtr, string> nativeDialogs = new Dictionary<IntPtr, string>();
    static mswindow* inputFocus;

    /// <summary>ByLevel: an element of any model may take its level's symbology.</summary>
    public static bool mdlLevelList_allowByLevel() => true;

    /// <summary>ByCell: only the elements of a model that can be placed as a cell may take the cell's symbology.</summary>
    public static bool mdlLevelList_allowByCell() => Bentley.Internal.MicroStation.ModelReference.Active.CanBePlacedAsCell;

    /// <summary>Opens the host's native dialog of that title, not yet shown.</summary>
    public static guidialog* mdlDialog_open(string title)
    {
        var dialog = Marshal.AllocHGlobal(16);
        nativeDialogs[dialog] = title;
        return (guidialog*)dialog;
    }

    /// <summary>Prints what happened to the dialog; ERROR (32768) when the host has no such dialog.</summary>
    static int DialogMessage(void* dialog, string what)
    {
        if (!nativeDialogs.TryGetValue((IntPtr)dialog, out var title)) return 32768;
        Session.Message("dialog '" + title + "' " + what);
        return 0;
    }

    public static int mdlWindow_isValidUstnWindow(mswindow* window) => nativeDialogs.ContainsKey((IntPtr)window) ? 1 : 0;
    public static int mdlWindow_show(mswindow* window, int toFront) => DialogMessage(window, "shown");
    public static void mdlWindow_extentSet(mswindow* window, int width, int height) => DialogMessage(window, $"sized to {width} x {height}");

    /// <summary>The MDL application that is running: the stand-in host runs none.</summary>
    public static mdlDesc* mdlSystem_getCurrMdlDesc() => null;

    /// <summary>Makes the dialog a child of the .NET window; the hook is the function that gets its dialog messages.</summary>
    public static int mdlDialog_reparentManaged(void* dialog, void* parentHandle, void* managedHookMD, IntPtr hook, int reshow, int x, int y) =>
        DialogMessage(dialog, $"hosted in .NET window 0x{(long)parentHandle:x} at {x},{y}");

    public static int mdlDialog_unparentManaged(guidialog* dialog) => DialogMessage(dialog, "taken out of its .NET window");

    /// <summary>Why the host is closing a window: 0, the stand-in closes none on its own.</summary>
    public static int mdlWindow_getCloseReasonCode() => 0;

    /// <summary>Queues the dialog's closing: the stand-in closes it at once.</summary>
    public static int mdlDialog_closeCommandQueue(guidialog* dialog)
    {
        int status = DialogMessage(dialog, "closed");
        if (nativeDialogs.Remove((IntPtr)dialog)) Marshal.FreeHGlobal((IntPtr)dialog);
        if (inputFocus == dialog) inputFocus = null;
        return status;
    }

    public static mswindow* mdlWindow_getInputFocus() => inputFocus;

    public static int mdlWindow_setInputFocus(mswindow* window, int setFocus, int unused)
    {
        inputFocus = window;
        return 0;
    }

    public static void mdlDialog_setHasFocus(guidialog* dialog, int hasFocus)
    {
        if (hasFocus == 0 && inputFocus == dialog) inputFocus = null;
    }

    /// <summary>The descriptor of the element a handle holds.</summary>
    public static msElementDescr* ElementDescrFromElementHandle(Bentley.Ustn.Element.ElemHandle* handle, ElemDescrPool** pool) =>
        handle == null ? null : handle->descr;

    /// <summary>Draws each element of the chain into the dialog's rectangle, the view volume from origin over delta
    /// seen through the rotation (top view when none).</summary>
    public static int mdlElmdscr_displayToWindow(mswindow* window, _bsiRect* rect, viewflags* flags, msElementDescr* pEd, rotMatrix* rotation,
        _dPoint3d* origin, _dPoint3d* delta, int unused1, int unused2)
    {
        if (mdlWindow_isValidUstnWindow(window) == 0 || pEd == null) return 32768;
        string Point(_dPoint3d* p) => string.Format(CultureInfo.InvariantCulture, "{0:0.###},{1:0.###},{2:0.###}", p->x, p->y, p->z);
        foreach (var d in Chain(pEd))
            DialogMessage(window, $"displays {ElementOf((msElementDescr*)d)} in ({rect->originX},{rect->originY})-({rect->cornerX},{rect->cornerY}), " +
                $"{(rotation == null ? "top" : "rotated")} view from {Point(origin)} over {Point(delta)}");
        return 0;
    }
}
