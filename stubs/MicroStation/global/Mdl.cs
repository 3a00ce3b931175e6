// Stand-in for MicroStation's native mdl* C functions (ustation.dll) that decompiled C++/CLI code calls directly,
// without a class: they act on the host stand-in's design file in memory (HostStandIn.Session). An element
// descriptor lives in native memory and carries a GCHandle of the HostStandIn.ElementRecord it describes (its
// geometry and symbology); a model ref carries one of the HostStandIn.ModelRecord. Callers reach them with
// `using static Mdl;`.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using HostStandIn;

public static unsafe partial class Mdl
{
    static readonly Dictionary<ModelRecord, IntPtr> modelRefs = new Dictionary<ModelRecord, IntPtr>();
    static readonly HashSet<IntPtr> descriptors = new HashSet<IntPtr>();

    /// <summary>The element cache of the model behind the model ref.</summary>
    public static Bentley.DgnCache* mdlModelRef_getCache(Bentley.Ustn.DgnModelRef* modelRef)
    {
        var model = ModelOf(modelRef);
        return null == model ? null : Bentley.DgnCache.For(model);
    }

    public static Bentley.Ustn.DgnModelRef* mdlModelRef_getActive()
    {
        var model = Session.ActiveModel;
        if (!modelRefs.TryGetValue(model, out var modelRef))
        {
            modelRef = Marshal.AllocHGlobal(sizeof(Bentley.Ustn.DgnModelRef));
            ((Bentley.Ustn.DgnModelRef*)modelRef)->model = GCHandle.ToIntPtr(GCHandle.Alloc(model));
            modelRefs[model] = modelRef;
        }
        return (Bentley.Ustn.DgnModelRef*)modelRef;
    }

    /// <summary>The model ref the host hands out for a model of its design file.</summary>
    public static Bentley.Ustn.DgnModelRef* ModelRefOf(ModelRecord model)
    {
        if (!modelRefs.TryGetValue(model, out var modelRef))
        {
            modelRef = Marshal.AllocHGlobal(sizeof(Bentley.Ustn.DgnModelRef));
            ((Bentley.Ustn.DgnModelRef*)modelRef)->model = GCHandle.ToIntPtr(GCHandle.Alloc(model));
            modelRefs[model] = modelRef;
        }
        return (Bentley.Ustn.DgnModelRef*)modelRef;
    }

    public static ModelRecord ModelOf(Bentley.Ustn.DgnModelRef* modelRef) =>
        modelRef == null ? null : (ModelRecord)GCHandle.FromIntPtr(modelRef->model).Target;

    /// <summary>The stand-in's design files are in millimetres (see Bentley.Internal.MicroStation.ModelReference), the
    /// sub-unit: one UOR per sub-unit.</summary>
    public static double mdlModelRef_getUorPerSub(Bentley.Ustn.DgnModelRef* modelRef) => 1.0;

    /// <summary>A new element descriptor (native memory) describing that element.</summary>
    public static msElementDescr* CreateElmdscr(ElementRecord element)
    {
        var pEd = (msElementDescr*)Marshal.AllocHGlobal(sizeof(msElementDescr));
        *pEd = new msElementDescr();
        pEd->record = GCHandle.ToIntPtr(GCHandle.Alloc(element));
        descriptors.Add((IntPtr)pEd);
        return pEd;
    }

    /// <summary>The element a descriptor describes.</summary>
    public static ElementRecord ElementOf(msElementDescr* pEd) =>
        pEd == null || pEd->record == IntPtr.Zero ? null : (ElementRecord)GCHandle.FromIntPtr(pEd->record).Target;

    /// <summary>Each descriptor of the chain that starts at pEd (following next).</summary>
    public static IEnumerable<IntPtr> Chain(msElementDescr* pEd)
    {
        var list = new List<IntPtr>();
        for (var d = pEd; d != null; d = d->next) list.Add((IntPtr)d);
        return list;
    }

    public static void mdlElmdscr_initOrAddToChain(msElementDescr** ppChain, msElementDescr* pEd)
    {
        if (*ppChain == null) { *ppChain = pEd; return; }
        var last = *ppChain;
        while (last->next != null) last = last->next;
        last->next = pEd;
        pEd->previous = last;
    }

    /// <summary>Copies the chain that starts at pEd, elements included.</summary>
    public static int mdlElmdscr_duplicate(msElementDescr** ppNew, msElementDescr* pEd)
    {
        *ppNew = null;
        foreach (var p in Chain(pEd))
        {
            var d = (msElementDescr*)p;
            var element = ElementOf(d);
            var copy = CreateElmdscr(new ElementRecord
            {
                Type = element.Type, Level = element.Level, Color = element.Color, Weight = element.Weight, Style = element.Style,
                Points = element.Points.Select(p => (double[])p.Clone()).ToList(),
                Properties = new Dictionary<string, string>(element.Properties, StringComparer.OrdinalIgnoreCase),
            });
            copy->userData = d->userData;
            copy->el = d->el;
            mdlElmdscr_initOrAddToChain(ppNew, copy);
        }
        return 0;
    }

    public static void mdlElmdscr_freeAll(msElementDescr** ppEd)
    {
        foreach (var d in Chain(*ppEd))
        {
            GCHandle.FromIntPtr(((msElementDescr*)d)->record).Free();
            descriptors.Remove(d);
            Marshal.FreeHGlobal(d);
        }
        *ppEd = null;
    }

    /// <summary>Writes the elements of the chain to the active model; returns the id of the first.</summary>
    public static long mdlElmdscr_add(msElementDescr* pEd)
    {
        long first = 0;
        foreach (var p in Chain(pEd))
        {
            var d = (msElementDescr*)p;
            var element = ElementOf(d);
            if ((d->el.props & 0x80) != 0) element.Properties["invisible"] = "true";
            Session.ActiveModel.Add(element);
            if (first == 0) first = element.Id;
        }
        return first;
    }

    /// <summary>Removes the string linkage of that key from the element (elm: the element's address, 32 bits).</summary>
    public static int mdlLinkage_deleteStringLinkage(uint elm, int linkageKey, int index)
    {
        var d = descriptors.FirstOrDefault(p => (uint)((long)p + 40) == elm);
        if (d == IntPtr.Zero) return 32768;
        return ElementOf((msElementDescr*)d).Properties.Remove("linkage" + linkageKey) ? 0 : 32768;
    }

    public static int mdlLinkage_appendStringLinkageUsingDescr(msElementDescr** ppEd, int linkageKey, char* value)
    {
        ElementOf(*ppEd).Properties["linkage" + linkageKey] = new string(value);
        return 0;
    }

    public static void mdlRMatrix_getColumnVector(_dPoint3d* pVec, rotMatrix* pMatrix, int column)
    {
        pVec->x = pMatrix->form3d[column];
        pVec->y = pMatrix->form3d[3 + column];
        pVec->z = pMatrix->form3d[6 + column];
    }

    /// <summary>Building Mechanical's smart-surface detail level: the stand-in has no setting for it, so the first.</summary>
    public static SmartSurfaceDetailEnum mdlBMECP_getSmartSurfaceDetailLevel() => default(SmartSurfaceDetailEnum);

    /// <summary>The work mode: 1 (DWG) when the design file's config variable _USTN_WORKMODE is "DWG", else 0 (DGN).</summary>
    public static int mdlSystem_getWorkmode() =>
        string.Equals(Bentley.Internal.MicroStation.Interop.MdlConfigVar.GetExpandedConfigVar("_USTN_WORKMODE"), "DWG", StringComparison.OrdinalIgnoreCase) ? 1 : 0;

    /// <summary>MicroStation's main window: the console stand-in has none, so null.</summary>
    public static HWND__* mdlNativeWindow_getMainHandle(int returnIfNoMain) => null;

    /// <summary>Defines a config variable of the active design file (0 = done).</summary>
    public static int mdlSystem_defineCfgVar(sbyte* name, sbyte* value, int level)
    {
        Session.ActiveFile.ConfigVariables[new string(name)] = new string(value);
        return 0;
    }

    /// <summary>Writes a config variable to the user's config file: the stand-in keeps its variables in the design file, so it only defines it.</summary>
    public static int mdlSystem_rewriteCfgVarFile(int option, sbyte* name, sbyte* value) => mdlSystem_defineCfgVar(name, value, 0);

    /// <summary>Shows a message in the message center: the stand-in prints the brief and the detailed message, and the
    /// alert box it opens.</summary>
    public static void mdlOutput_messageCenter(int priority, string briefMessage, string detailedMessage, int openAlertBox)
    {
        Session.Message(string.IsNullOrEmpty(detailedMessage) ? briefMessage : briefMessage + " - " + detailedMessage);
        if (openAlertBox != 0) Session.Out.WriteLine("alert: " + briefMessage);
    }

    /// <summary>Queues a key-in: the stand-in host runs it at once.</summary>
    public static int mdlInput_sendKeyin(string keyin, int literal, int position, string taskId)
    {
        Session.RunKeyin(keyin);
        return 0;
    }

    /// <summary>Whether the model ref is a reference attachment: the stand-in's models are all the file's own.</summary>
    public static int mdlModelRef_isReference(Bentley.Ustn.DgnModelRef* modelRef) => 0;

    /// <summary>Adds the element to the host stand-in's selection set (or removes it, for SelectionSetAction.Remove).</summary>
    public static int mdlSelect_addElementByRef(Bentley.IElementRef* elementRef, Bentley.Ustn.DgnModelRef* modelRef, int unused, int action, int notify)
    {
        var element = ModelOf(modelRef)?.Find(elementRef->ElementId);
        if (element == null) return -1;
        if (action == 7) Session.SelectionSet.Remove(element);
        else if (!Session.SelectionSet.Contains(element)) Session.SelectionSet.Add(element);
        return 0;
    }

    public static int mdlSelect_freeAll()
    {
        Session.SelectionSet.Clear();
        return 0;
    }

    /// <summary>Sets the size of the element descriptor pools: the stand-in has none to size.</summary>
    public static void mdlElmdscr_setLargePools(int largePools) { }

    /// <summary>C runtime pow and abs, as decompiled mixed-mode code calls them.</summary>
    public static double pow(double x, double y) => Math.Pow(x, y);
    public static double abs(double x) => Math.Abs(x);

    /// <summary>The native constant pi / 180.</summary>
    public static readonly double* fc_piover180P = AllocConstant(Math.PI / 180.0);

    static double* AllocConstant(double value)
    {
        var p = (double*)Marshal.AllocHGlobal(sizeof(double));
        *p = value;
        return p;
    }

    /// <summary>Normalizes the vector in place; returns its former length.</summary>
    public static double mdlVec_normalize2(_dPoint3d* vector)
    {
        var length = Math.Sqrt(vector->x * vector->x + vector->y * vector->y + vector->z * vector->z);
        if (length > 0) { vector->x /= length; vector->y /= length; vector->z /= length; }
        return length;
    }

    /// <summary>The outermost complex parent of an element: the stand-in's elements have no parents, so the element itself.</summary>
    public static Bentley.IElementRef* mdlTFElementRef_GetOutermostParent(Bentley.IElementRef* elementRef) => elementRef;

    /// <summary>Inlined ElemHandle::XAttributeIter::GetId.</summary>
    public static uint ux(Bentley.Ustn.Element.ElemHandle.XAttributeIter* iter) => iter == null ? 0 : iter->id;

    /// <summary>Inlined ElemHandle release of its element reference.</summary>
    public static void vx(Bentley.Ustn.Element.ElemHandle* handle) => handle->m_elemRef.m_p = null;

    /// <summary>Inlined ElemHandle release of what remains (its model).</summary>
    public static void nx(Bentley.Ustn.Element.ElemHandle* handle) => handle->modelRef = null;

    /// <summary>C runtime clock: milliseconds of the process.</summary>
    public static int clock() => Environment.TickCount;

    /// <summary>Opens a completion bar: the stand-in prints its message; the bar's handle.</summary>
    public static IntPtr mdlDialog_completionBarOpen(sbyte* message)
    {
        Session.Message(new string(message));
        return (IntPtr)1;
    }

    /// <summary>Advances a completion bar: the stand-in prints the percentage.</summary>
    public static void mdlDialog_completionBarUpdate(IntPtr bar, int messageId, int percent) => Session.Message("completion " + percent + "%");

    /// <summary>The id of the element an element reference names.</summary>
    public static ulong elementRef_getElemID(Bentley.IElementRef* elementRef) => elementRef == null ? 0 : (ulong)elementRef->ElementId;
}
