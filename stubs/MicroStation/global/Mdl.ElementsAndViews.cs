// Stand-in for the native functions of MicroStation (ustation.dll) that Building Mechanical's API (014) reaches: an
// element of a model by its id, a non-graphic component element holding EC data, the elements at a point (a scan by range), model units, the views' clip-volume
// promotion and centre lines (kept on the DynamicViewSettings block) and transient hilite markers (printed).
using System;
using System.Collections.Generic;
using System.Globalization;
using HostStandIn;

public static unsafe partial class Mdl
{
    /// <summary>The element of the cache's model with that id, or null.</summary>
    public static Bentley.IElementRef* dgnCache_findElemByID(Bentley.DgnCache* cache, ulong elemID) => dgnCache_getElemByID(cache, elemID, null, false);

    /// <summary>A new non-graphic element to hold ECInstances, a component of the parent element (as the port elements of
    /// a Building Mechanical component are); its ref, or null when the parent is none.</summary>
    public static Bentley.IElementRef* mdlECInstanceHost_createComponent(Bentley.IElementRef* parent)
    {
        var element = Bentley.IElementRef.Element(parent);
        if (element == null) return null;
        var component = element.Model.Add(new ElementRecord { Type = "ECInstanceHost" });
        component.Properties["parent"] = element.Id.ToString(CultureInfo.InvariantCulture);
        return (Bentley.IElementRef*)Bentley.IElementRef.For(component);
    }

    /// <summary>The elements of the model that have a point within the tolerance of the point (each an IElementRef*).</summary>
    public static List<IntPtr> mdlScan_elementsAtPoint(Bentley.Ustn.DgnModelRef* modelRef, _dPoint3d* point, double tolerance)
    {
        var found = new List<IntPtr>();
        foreach (var element in ModelOf(modelRef).Elements)
            foreach (var p in element.Points)
                if (Math.Abs(p[0] - point->x) <= tolerance && Math.Abs(p[1] - point->y) <= tolerance && Math.Abs(p[2] - point->z) <= tolerance)
                {
                    found.Add(Bentley.IElementRef.For(element));
                    break;
                }
        return found;
    }

    /// <summary>The design file stand-in's models are in millimetres, master and sub unit alike.</summary>
    public static double mdlModelRef_getSubPerMaster(Bentley.Ustn.DgnModelRef* modelRef) => 1.0;

    public static int mdlModelRef_isReadOnly(Bentley.Ustn.DgnModelRef* modelRef) => Bentley.DgnCache.isReadOnly(mdlModelRef_getCache(modelRef));

    /// <summary>The parent of a complex component (its "parent" property names it), or null.</summary>
    public static Bentley.IElementRef* elementRef_getParent(Bentley.IElementRef* elementRef)
    {
        var element = Bentley.IElementRef.Element(elementRef);
        if (element == null || !element.Properties.TryGetValue("parent", out var parent)) return null;
        var found = element.Model.Find(long.Parse(parent, CultureInfo.InvariantCulture));
        return found == null ? null : (Bentley.IElementRef*)Bentley.IElementRef.For(found);
    }

    /// <summary>Two points are equal in UORs when they round to the same integer coordinates.</summary>
    public static int mdlVec_pointEqualUOR(_dPoint3d* point1, _dPoint3d* point2) =>
        Math.Round(point1->x) == Math.Round(point2->x) && Math.Round(point1->y) == Math.Round(point2->y) && Math.Round(point1->z) == Math.Round(point2->z) ? 1 : 0;

    public static void dlmSystem_mdlFree(void* memory) => memutil_free(memory);

    /// <summary>Promotes the clip volume of the view's dynamic view settings (shows the clipped view); 0 when done.</summary>
    public static int mdlView_promote(Bentley.Ustn.DynamicViewSettings* dvs) => SetPromoted(dvs, 1);

    public static int mdlView_demote(Bentley.Ustn.DynamicViewSettings* dvs) => SetPromoted(dvs, 0);

    static int SetPromoted(Bentley.Ustn.DynamicViewSettings* dvs, int promoted)
    {
        if (dvs == null) return -1;
        dvs->promoted = promoted;
        Session.Message("view clip volume " + (promoted != 0 ? "promoted" : "demoted"));
        return 0;
    }

    public static int mdlView_getShowCenterlines(Bentley.Ustn.DynamicViewSettings* dvs, int* showCenterlines)
    {
        if (dvs == null) return -1;
        *showCenterlines = dvs->showCenterlines;
        return 0;
    }

    /// <summary>Shows transient markers at the points: the stand-in has no views, it tells where.</summary>
    public static void mdlTransient_hilitePoints(IEnumerable<Bentley.Geometry.DPoint3d> points)
    {
        foreach (var p in points) Session.Message(string.Format(CultureInfo.InvariantCulture, "hilite marker at {0},{1},{2}", p.X, p.Y, p.Z));
    }
}
