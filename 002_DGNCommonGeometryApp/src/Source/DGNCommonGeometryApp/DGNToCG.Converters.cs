/*
 * Turns native elements into common-geometry objects through a factory, with one converter per
 * element kind. Complex chains, cells, surfaces and solids walk their components and convert each
 * through AnyElemHandleToCG, dropping any that give null. Text, meshes, B-spline surfaces and
 * cones give null outright. ApplyLinkageDirectives copies an element's color, weight and style
 * into the geometry's extended data under the keys CGToMSElementDescrTranslator reads back, so
 * symbology survives a round trip.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Geometry.Common;
using Bentley.Collections;
using Bentley.Ustn.Element;
using Bentley.Ustn;
using static NativeMethods;

namespace Bentley.DGNCommonGeometry
{
/// <summary>Whether closed elements become curves or primitives (surfaces).</summary>
enum CurvePref
    {
    /// <summary>
    /// In LinearToCG this decides only shapes (type 6): PreferCurves gives a line string and
    /// PreferPrimitives gives a polygon.
    /// </summary>
    PreferCurves,
    PreferPrimitives,
    }

/// <summary>What becomes of an element's DGN data (symbology) in its geometry.</summary>
enum LinkageProcessingModes
    {
    /// <summary>
    /// The only mode; ApplyLinkageDirectives writes symbology only when this mode is given.
    /// </summary>
    KeepDGN,
    }

partial class DGNToCG
    {
    /// <summary>
    /// Size of the point buffer, and the limit passed to the native extract calls.
    /// </summary>
    private const int MAX_VERTICES = 5000;

    /// <summary>
    /// These are the extended-data keys. The translator's Convert reads the same names, so renaming
    /// one side breaks the symbology round trip.
    /// </summary>
    public const string COLOR_KEY = "DGN.Color";
    public const string WEIGHT_KEY = "DGN.Weight";
    public const string STYLE_KEY = "DGN.Style";

    DGNToCG (Dictionary<string, object> options) : base (options)
        {
        }

    /*---------------------------------------------------------------------------------**//**
    * The points (vertices or poles) of an element.
    +---------------+---------------+---------------+---------------+---------------+------*/
    static private unsafe List<DPoint3d> ExtractPoints (ElemHandle *eh, int *order)
        {
        DPoint3d[] buffer = new DPoint3d[MAX_VERTICES];
        int numPoints = 0;
        fixed (DPoint3d *points = buffer)
            {
            // A non-null order selects B-spline extraction, which also writes the curve's order;
            // otherwise plain points are extracted.
            if (null != order)
                mdlBspline_extract (eh->GetElemDescrCP (), points, &numPoints, MAX_VERTICES, order);
            else
                mdlElmdscr_extractPoints (eh->GetElemDescrCP (), points, &numPoints, MAX_VERTICES);
            }
        // Only the first numPoints entries are copied out, so a count of zero gives an empty list.
        return new List<DPoint3d> (new ArraySegment<DPoint3d> (buffer, 0, numPoints));
        }

    /*---------------------------------------------------------------------------------**//**
    * The components of a complex element or cell, each as its own element handle.
    +---------------+---------------+---------------+---------------+---------------+------*/
    static private unsafe List<ElemHandle> Components (ElemHandle *eh)
        {
        List<ElemHandle> components = new List<ElemHandle> ();
        // Walks the descriptor's component list from firstElem along next; each handle keeps the
        // parent's model ref.
        for (msElementDescr *component = eh->GetElemDescrCP ()->firstElem; null != component; component = component->next)
            components.Add (new ElemHandle (component, eh->GetDgnModelRefP ()));
        return components;
        }

    // line (3), line string (4), shape (6)
    private unsafe IGeometry LinearToCG (ElemHandle *eh, AbstractFactory factory, CurvePref curvePref)
        {
        List<DPoint3d> points = ExtractPoints (eh, null);
        // The element type is read as the element's first 16-bit value.
        int type = *(ushort*)eh->GetElementCP ();
        if (points.Count < 2)
            return null;
        // Only a type-3 element with exactly two points becomes a segment, and a shape becomes a
        // polygon only under PreferPrimitives. Anything else with two or more points becomes a
        // line string.
        if (3 == type && 2 == points.Count)
            return factory.CreateLineSegment (points[0], points[1]);
        if (6 == type && CurvePref.PreferPrimitives == curvePref)
            return factory.CreatePolygon (points);
        return factory.CreateLineString (points);
        }

    // text has no common geometry
    private unsafe IGeometry TextNodeToCG (ElemHandle *eh, AbstractFactory factory)
        {
        return null;
        }

    private unsafe IGeometry TextToCG (ElemHandle *eh, AbstractFactory factory)
        {
        return null;
        }

    // complex chain (12) or shape (14): a curve group of its components
    private unsafe IGeometry CmplxStringOrShapeToCG (ElemHandle *eh, AbstractFactory factory, CurvePref curvePref)
        {
        List<ICurve> curves = new List<ICurve> ();
        foreach (ElemHandle component in Components (eh))
            {
            ElemHandle c = component;
            // Components are requested as curves, and any result that is not an ICurve is dropped.
            // If none are left, the result is null.
            ICurve curve = AnyElemHandleToCG_go (&c, factory, CurvePref.PreferCurves) as ICurve;
            if (null != curve)
                curves.Add (curve);
            }
        return 0 == curves.Count ? null : factory.CreateCurveGroup (curves);
        }

    // cell (2): a group of its components
    private unsafe IGeometry CellToCG (ElemHandle *eh, AbstractFactory factory, CurvePref curvePref)
        {
        List<IGeometry> members = new List<IGeometry> ();
        foreach (ElemHandle component in Components (eh))
            {
            ElemHandle c = component;
            // Unlike a complex chain, a cell passes on the caller's preference and keeps any
            // geometry kind. It still gives a group, an empty one, when every component fails.
            IGeometry member = AnyElemHandleToCG (&c, factory, curvePref);
            if (null != member)
                members.Add (member);
            }
        return factory.CreateGroup (members);
        }

    // meshes, B-spline surfaces and cones have no common geometry here
    private unsafe IGeometry MeshToCG (ElemHandle *eh, AbstractFactory factory)
        {
        return null;
        }

    private unsafe IGeometry BsplineSurfaceToCG (ElemHandle *eh, AbstractFactory factory)
        {
        return null;
        }

    private unsafe IGeometry ConeToCG (ElemHandle *eh, AbstractFactory factory)
        {
        return null;
        }

    // ellipse (15) or arc (16): a circular arc when both axes are equal
    private unsafe IGeometry ArcToCG (ElemHandle *eh, AbstractFactory factory, CurvePref curvePref)
        {
        DPoint3d center;
        double axis1, axis2, start, sweep;
        // A nonzero status from mdlArc_extract means no arc is returned.
        if (0 != mdlArc_extract (eh->GetElemDescrCP (), &center, &axis1, &axis2, &start, &sweep))
            return null;
        // The axes are compared exactly: 2.0 and 2.0 give a circular arc, while 2.0 and 2.0000001
        // give an elliptic one.
        if (axis1 == axis2)
            return factory.CreateCircularArc (center, axis1, start, sweep);
        return factory.CreateEllipticArc (center, axis1, axis2, start, sweep);
        }

    // B-spline curve (27): an interpolating curve through its points, or a B-spline curve of its poles
    private unsafe IGeometry BsplineCurveToCG (ElemHandle *eh, AbstractFactory factory)
        {
        int order = 0;
        List<DPoint3d> points = ExtractPoints (eh, &order);
        // Interpolating curves use the points alone; other curves also take the order that
        // ExtractPoints filled in.
        if (IsInterpolationCurve (eh))
            return factory.CreateInterpolatingCurve (points);
        return factory.CreateBsplineCurve (points, order);
        }

    // surface (18) or solid (19): its first component swept along its second
    private unsafe IGeometry SurfaceSolidToCG (ElemHandle *eh, AbstractFactory factory)
        {
        List<ElemHandle> components = Components (eh);
        // Needs at least two components: the first is the base, and the second is the rail, which
        // must convert to an ICurve.
        if (components.Count < 2)
            return null;
        ElemHandle baseElement = components[0], railElement = components[1];
        IGeometry baseGeometry = AnyElemHandleToCG_go (&baseElement, factory, CurvePref.PreferCurves);
        ICurve railCurve = AnyElemHandleToCG_go (&railElement, factory, CurvePref.PreferCurves) as ICurve;
        if (null == baseGeometry || null == railCurve)
            return null;
        // Type 19 gives a solid; any other type here gives a surface.
        if (19 == *(ushort*)eh->GetElementCP ())
            return factory.CreateSolidBySweptSurface (baseGeometry, railCurve);
        return factory.CreateSurfaceBySweptCurve (baseGeometry, railCurve);
        }

    /*---------------------------------------------------------------------------------**//**
    * KeepDGN: the element's symbology goes with its geometry as extended data.
    +---------------+---------------+---------------+---------------+---------------+------*/
    private unsafe IGeometry ApplyLinkageDirectives (IGeometry g, ElemHandle *eh, LinkageProcessingModes mode, AbstractFactory factory)
        {
        IExtendable extendable = g as IExtendable;
        // The geometry is returned unchanged unless it is IExtendable, the mode is KeepDGN and the
        // handle is valid.
        if (null == extendable || LinkageProcessingModes.KeepDGN != mode || !eh->IsValid ())
            return g;
        uint color, weight;
        int style;
        mdlElmdscr_getSymbology (eh->GetElemDescrCP (), &color, &weight, &style);
        // Color and weight are stored as int, and the translator casts them back to uint.
        extendable.ExtendedData[COLOR_KEY] = (int)color;
        extendable.ExtendedData[WEIGHT_KEY] = (int)weight;
        extendable.ExtendedData[STYLE_KEY] = style;
        return g;
        }
    }
}
