// Stand-in for the host's native functions that DGNCommonGeometryApp (002) reaches through its global NativeMethods
// class (`using static NativeMethods;`): they act on the host stand-in's design file in memory. An element descriptor
// carries its HostStandIn.ElementRecord (see Mdl); its element type word (msElementUnion.type) follows the record's
// Type name (table below); the components of a complex element or cell hang under firstElem and are held in the model
// as elements with the property parent=<id of the header>. Arc parameters are the record's properties radius (or
// primary/secondary), start and sweep (degrees), its first point the centre; a B-spline curve's points are its poles,
// property order (default 4) and interpolating=true.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Bentley.Geometry;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using HostStandIn;
using DgnCache = Bentley.DgnCache;

public static unsafe class NativeMethods
{
    /// <summary>Flag for a closed element.</summary>
    public const int MISC_CLOSED = 1;

    static readonly Dictionary<int, string> typeNames = new Dictionary<int, string>
    {
        { 2, "Cell" }, { 3, "Line" }, { 4, "LineString" }, { 6, "Shape" }, { 7, "TextNode" }, { 12, "ComplexChain" },
        { 14, "ComplexShape" }, { 15, "Ellipse" }, { 16, "Arc" }, { 17, "Text" }, { 18, "Surface" }, { 19, "Solid" },
        { 23, "Cone" }, { 24, "BsplineSurface" }, { 27, "BsplineCurve" }, { 105, "Mesh" },
    };

    static readonly Dictionary<DesignFile, IntPtr> files = new Dictionary<DesignFile, IntPtr>();
    static readonly Dictionary<ModelRecord, IntPtr> caches = new Dictionary<ModelRecord, IntPtr>();
    static readonly Dictionary<int, int> handleCounts = new Dictionary<int, int>();
    static int currTransDepth;

    /// <summary>The type number of a record's Type name (a Circle is an ellipse); 0 when unknown.</summary>
    public static int ElementType(string typeName) => typeName.Equals("Circle", StringComparison.OrdinalIgnoreCase) ? 15
        : typeNames.Where(t => t.Value.Equals(typeName, StringComparison.OrdinalIgnoreCase)).Select(t => t.Key).FirstOrDefault();

    // ---- current transform: the stand-in's models hold master units (one UOR per unit), so every transform is the identity
    public static void mdlCurrTrans_begin() => currTransDepth++;
    public static void mdlCurrTrans_end() { if (currTransDepth > 0) currTransDepth--; }
    public static void mdlCurrTrans_masterUnitsIdentity(int useMasterUnits) { }
    public static void mdlCurrTrans_masterUnitsIdentityForModel(int useMasterUnits, DgnModelRef* modelRef) { }

    // ---- models, files, rights: the stand-in's design files carry no access restrictions
    public static DgnModelRef* mdlModelRef_getActive() => Mdl.mdlModelRef_getActive();

    public static DgnFileObj* mdlModelRef_getDgnFile(DgnModelRef* modelRef)
    {
        var file = Mdl.ModelOf(modelRef)?.File;
        if (file == null) return null;
        if (!files.TryGetValue(file, out var pointer))
        {
            pointer = Marshal.AllocHGlobal(sizeof(DgnFileObj));
            ((DgnFileObj*)pointer)->file = GCHandle.ToIntPtr(GCHandle.Alloc(file));
            files[file] = pointer;
        }
        return (DgnFileObj*)pointer;
    }

    public static int mdlDgnFileObj_checkRights(DgnFileObj* file, uint rights, MessageDestination destination) => file == null ? -1 : 0;
    public static int mdlModelRef_checkAllRights(DgnModelRef* modelRef, uint rights, MessageDestination destination) => modelRef == null ? -1 : 0;

    public static DgnCache* mdlModelRef_getCache(DgnModelRef* modelRef)
    {
        var model = Mdl.ModelOf(modelRef);
        if (!caches.TryGetValue(model, out var pointer))
        {
            pointer = Marshal.AllocHGlobal(sizeof(DgnCache));
            ((DgnCache*)pointer)->model = GCHandle.ToIntPtr(GCHandle.Alloc(model));
            caches[model] = pointer;
        }
        return (DgnCache*)pointer;
    }

    // ---- reference-counted native handles: the value p of the handle
    public static void CopyNativeHandle(void* destination, void* source)
    {
        var p = *(int*)source;
        if (p != 0) handleCounts[p] = (handleCounts.TryGetValue(p, out var n) ? n : 1) + 1;
        *(int*)destination = p;
    }

    public static void ReleaseNativeHandle(void* handle)
    {
        var p = *(int*)handle;
        if (p != 0 && handleCounts.TryGetValue(p, out var n)) { if (n <= 1) handleCounts.Remove(p); else handleCounts[p] = n - 1; }
        *(int*)handle = 0;
    }

    // ---- element descriptors
    static msElementDescr* Describe(ElementRecord element)
    {
        var descr = Mdl.CreateElmdscr(element);
        descr->el.type = (ushort)ElementType(element.Type);
        descr->el.curveFlags = element.Properties.TryGetValue("interpolating", out var i) && i == "true" ? 0x20000 : 0;
        return descr;
    }

    /// <summary>The host's handle on an element of a model: its descriptor, with its components under firstElem.</summary>
    public static ElemHandle ElemHandleOf(ElementRecord element)
    {
        var descr = Describe(element);
        foreach (var component in element.Model.Elements.Where(e => e.Properties.TryGetValue("parent", out var p) && p == element.Id.ToString(CultureInfo.InvariantCulture)))
            mdlElmdscr_appendElement(descr, ElemHandleOf(component).descr);
        return new ElemHandle(descr, element.Model == Session.ActiveModel ? Mdl.mdlModelRef_getActive() : null);
    }

    public static int mdlElmdscr_extractPoints(msElementDescr* descr, DPoint3d* points, int* numPoints, int maxPoints)
    {
        var element = Mdl.ElementOf(descr);
        *numPoints = Math.Min(element.Points.Count, maxPoints);
        for (var i = 0; i < *numPoints; i++) points[i] = new DPoint3d(element.Points[i][0], element.Points[i][1], element.Points[i][2]);
        return element.Points.Count > maxPoints ? -1 : 0;
    }

    static double Number(ElementRecord element, string name, double otherwise) =>
        element.Properties.TryGetValue(name, out var text) ? double.Parse(text, CultureInfo.InvariantCulture) : otherwise;

    /// <summary>Centre, axes and angles (radians) of an arc or ellipse.</summary>
    public static int mdlArc_extract(msElementDescr* descr, DPoint3d* center, double* axis1, double* axis2, double* start, double* sweep)
    {
        var element = Mdl.ElementOf(descr);
        if (element.Points.Count == 0) return -1;
        *center = new DPoint3d(element.Points[0][0], element.Points[0][1], element.Points[0][2]);
        *axis1 = Number(element, "primary", Number(element, "radius", 0));
        *axis2 = Number(element, "secondary", Number(element, "radius", *axis1));
        *start = Number(element, "start", 0) * Math.PI / 180;
        *sweep = Number(element, "sweep", 360) * Math.PI / 180;
        return 0;
    }

    public static int mdlBspline_extract(msElementDescr* descr, DPoint3d* poles, int* numPoles, int maxPoles, int* order)
    {
        *order = (int)Number(Mdl.ElementOf(descr), "order", 4);
        return mdlElmdscr_extractPoints(descr, poles, numPoles, maxPoles);
    }

    public static void mdlElmdscr_getSymbology(msElementDescr* descr, uint* color, uint* weight, int* style)
    {
        var element = Mdl.ElementOf(descr);
        *color = (uint)element.Color;
        *weight = (uint)element.Weight;
        *style = element.Style;
    }

    public static void mdlElmdscr_setSymbology(msElementDescr* descr, uint color, uint weight, int style)
    {
        var element = Mdl.ElementOf(descr);
        element.Color = (int)color;
        element.Weight = (int)weight;
        element.Style = style;
    }

    /// <summary>A new element of that type through those points (none for a cell or complex header).</summary>
    public static msElementDescr* mdlElmdscr_createElement(int type, DPoint3d* points, int numPoints)
    {
        var element = new ElementRecord { Type = typeNames.TryGetValue(type, out var name) ? name : type.ToString(CultureInfo.InvariantCulture) };
        for (var i = 0; i < numPoints; i++) element.Points.Add(new[] { points[i].X, points[i].Y, points[i].Z });
        return Describe(element);
    }

    /// <summary>A new arc (16) or ellipse (15) element; angles in radians.</summary>
    public static msElementDescr* mdlArc_create(DPoint3d* center, double axis1, double axis2, double start, double sweep)
    {
        var descr = mdlElmdscr_createElement(axis1 == axis2 ? 16 : 15, center, 1);
        var properties = Mdl.ElementOf(descr).Properties;
        properties["primary"] = axis1.ToString("R", CultureInfo.InvariantCulture);
        properties["secondary"] = axis2.ToString("R", CultureInfo.InvariantCulture);
        properties["start"] = (start * 180 / Math.PI).ToString("R", CultureInfo.InvariantCulture);
        properties["sweep"] = (sweep * 180 / Math.PI).ToString("R", CultureInfo.InvariantCulture);
        return descr;
    }

    /// <summary>A new B-spline curve element through its poles (or, interpolating, its fit points).</summary>
    public static msElementDescr* mdlBspline_create(DPoint3d* poles, int numPoles, int order, bool interpolating)
    {
        var descr = mdlElmdscr_createElement(27, poles, numPoles);
        var element = Mdl.ElementOf(descr);
        element.Properties["order"] = order.ToString(CultureInfo.InvariantCulture);
        if (interpolating)
        {
            element.Properties["interpolating"] = "true";
            descr->el.curveFlags = 0x20000;
        }
        return descr;
    }

    public static void mdlElmdscr_initOrAddToChain(msElementDescr** ppChain, msElementDescr* descr) => Mdl.mdlElmdscr_initOrAddToChain(ppChain, descr);

    /// <summary>Frees the chain and the components of each of its elements.</summary>
    public static void mdlElmdscr_freeAll(msElementDescr** ppDescr)
    {
        for (var descr = *ppDescr; descr != null; descr = descr->next)
            if (descr->firstElem != null) mdlElmdscr_freeAll(&descr->firstElem);
        Mdl.mdlElmdscr_freeAll(ppDescr);
    }

    /// <summary>Hangs the component (a chain) under the header.</summary>
    public static void mdlElmdscr_appendElement(msElementDescr* header, msElementDescr* component)
    {
        if (component == null) return;
        Mdl.mdlElmdscr_initOrAddToChain(&header->firstElem, component);
    }

    static long Add(msElementDescr* descr, ModelRecord model, long parent)
    {
        var element = Mdl.ElementOf(descr);
        if (parent != 0) element.Properties["parent"] = parent.ToString(CultureInfo.InvariantCulture);
        model.Add(element);
        for (var component = descr->firstElem; component != null; component = component->next)
            Add(component, model, element.Id);
        return element.Id;
    }

    static long AddChain(msElementDescr* descr, ModelRecord model)
    {
        long first = 0;
        for (var d = descr; d != null; d = d->next)
        {
            var id = Add(d, model, 0);
            if (first == 0) first = id;
        }
        return first;
    }

    /// <summary>Writes the elements of the chain, with their components, to the active model; returns the id of the first.</summary>
    public static long mdlElmdscr_add(msElementDescr* descr) => AddChain(descr, Session.ActiveModel);

    /// <summary>Writes the elements of the chain, with their components, to the model of that cache; returns the id of the first.</summary>
    public static long mdlElmdscr_addByCache(msElementDescr* descr, DgnCache* cache) =>
        AddChain(descr, (ModelRecord)GCHandle.FromIntPtr(cache->model).Target);
}
