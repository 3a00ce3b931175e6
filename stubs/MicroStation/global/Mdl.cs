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

public static unsafe class Mdl
{
    static readonly Dictionary<ModelRecord, IntPtr> modelRefs = new Dictionary<ModelRecord, IntPtr>();
    static readonly HashSet<IntPtr> descriptors = new HashSet<IntPtr>();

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
}
