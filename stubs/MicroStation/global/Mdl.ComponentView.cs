// Stand-in for the host's native functions that ECUISupport (004) reaches: MicroStation's component view library
// (frame2d componentView_*: a context is a HostStandIn.ComponentView), display paths, the MDL applications loaded, the
// model's dimension, the view windows (see ComponentView), and Windows HTML help (hhctrl.ocx), which prints the help
// file and key asked for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Bentley.ComponentView;
using HostStandIn;

public static unsafe partial class Mdl
{
    static readonly Dictionary<IntPtr, ComponentView> componentViews = new Dictionary<IntPtr, ComponentView>();
    static readonly Dictionary<string, IntPtr> mdlApplications = new Dictionary<string, IntPtr>(StringComparer.OrdinalIgnoreCase);

    /// <summary>Marks the MDL application of that task id loaded (AddIn.LoadLibraryAddIn).</summary>
    public static void LoadMdlApplication(string taskId)
    {
        // Unlike MicroStation, whose descriptor describes the loaded application, this stub gives
        // a one-byte block per task id, so only whether mdlSystem_findMdlDesc returns null carries
        // meaning.
        if (!mdlApplications.ContainsKey(taskId)) mdlApplications[taskId] = Marshal.AllocHGlobal(1);
    }

    /// <summary>The descriptor of the loaded MDL application of that task id, or null.</summary>
    public static mdlDesc* mdlSystem_findMdlDesc(sbyte* taskId) =>
        mdlApplications.TryGetValue(new string(taskId), out var desc) ? (mdlDesc*)desc : null;

    public static int mdlModelRef_is3D(Bentley.Ustn.DgnModelRef* modelRef) =>
        new Bentley.Internal.MicroStation.ModelReference(ModelOf(modelRef)).Is3D ? 1 : 0;

    public static int mdlWindow_getSelectedViewIndex() => ComponentView.OpenViews[0];
    public static int mdlView_isActive(int viewIndex) => ComponentView.OpenViews.Contains(viewIndex) ? 1 : 0;

    /// <summary>A display path to the element (its id and model).</summary>
    public static MdlDisplayPath* mdlDisplayPath_new(Bentley.IElementRef* elementRef, Bentley.Ustn.DgnModelRef* modelRef)
    {
        var path = (MdlDisplayPath*)Marshal.AllocHGlobal(sizeof(MdlDisplayPath));
        path->elementId = elementRef->ElementId;
        path->model = modelRef->model;
        return path;
    }

    static ComponentView View(ComponentViewContext* context) => componentViews[(IntPtr)context];

    public static ComponentViewContext* componentView_createContext()
    {
        var context = Marshal.AllocHGlobal(sizeof(ComponentViewContext));
        componentViews[context] = new ComponentView();
        return (ComponentViewContext*)context;
    }

    /// <summary>Features the element of the path (taking the path over).</summary>
    public static void componentView_setFeaturedPath(MdlDisplayPath* path, int levelFeatureIndex, int levelEmphasisIndex, ComponentViewContext* context)
    {
        var element = ((ModelRecord)GCHandle.FromIntPtr(path->model).Target).Find(path->elementId);
        if (element != null) View(context).Featured.Add(element);
        Marshal.FreeHGlobal((IntPtr)path);
    }

    public static void componentView_setView(int iView, bool selectView, ComponentViewContext* context)
    {
        if (selectView) View(context).Views.Add(iView);
        else View(context).Views.Remove(iView);
    }

    public static void componentView_suspendViewUpdates(bool suspendUpdates, IntPtr context) => componentViews[context].Suspend(suspendUpdates);
    public static void componentView_clearFeatured(ComponentViewContext* context) => View(context).ClearFeatured();
    public static void componentView_activateContext(ComponentViewContext* context) => View(context).Activate();
    public static void componentView_undoSelect(ComponentViewContext* context) => View(context).UndoSelect();
    public static void componentView_setZoomFactor(double zoomFactor, ComponentViewContext* context) => View(context).ZoomFactor = zoomFactor;
    public static void componentView_setSelectOff(ComponentViewContext* context) => View(context).Set("select", false);
    public static void componentView_setSelectOn(ComponentViewContext* context) => View(context).Set("select", true);
    public static bool componentView_isSelectOn(ComponentViewContext* context) => View(context).Is("select");
    public static void componentView_setModelTransparencyOff(ComponentViewContext* context) => View(context).Set("transparency", false);
    public static void componentView_setModelTransparencyOn(ComponentViewContext* context) => View(context).Set("transparency", true);
    public static bool componentView_isModelTransparencyOn(ComponentViewContext* context) => View(context).Is("transparency");
    public static void componentView_setZoomOff(ComponentViewContext* context) => View(context).Set("zoom", false);
    public static void componentView_setZoomOn(ComponentViewContext* context) => View(context).Set("zoom", true);
    public static bool componentView_isZoomOn(ComponentViewContext* context) => View(context).Is("zoom");
    public static void componentView_setIsolateOff(ComponentViewContext* context) => View(context).Set("isolate", false);
    public static void componentView_setIsolateOn(ComponentViewContext* context) => View(context).Set("isolate", true);
    public static bool componentView_isIsolateOn(ComponentViewContext* context) => View(context).Is("isolate");
    public static void componentView_setHiliteOff(ComponentViewContext* context) => View(context).Set("hilite", false);
    public static void componentView_setHiliteOn(ComponentViewContext* context) => View(context).Set("hilite", true);
    public static bool componentView_isHiliteOn(ComponentViewContext* context) => View(context).Is("hilite");

    /// <summary>Windows HTML help (HtmlHelpA) looking up a key: the stand-in prints the help file and the key; the help
    /// window's handle, 0 without a help file.</summary>
    public static int HtmlHelp(int hwndCaller, string file, uint command, string keywords)
    {
        // The real HtmlHelp acts on the command and opens a help window whose handle it returns;
        // this stub ignores hwndCaller and command, opens nothing and gives 1 for any file.
        Session.Message(string.IsNullOrEmpty(file) ? "help: no help file" : $"help: {file}, key {keywords}");
        return string.IsNullOrEmpty(file) ? 0 : 1;
    }
}
