/*
 * Turns common-geometry objects into native element descriptors. CGToMSElementDescr stores the
 * optional transform, then Convert picks a converter from the geometry's interface. Group and
 * sweep converters call Convert again for each member, so the whole tree uses one transform, and
 * every point passes through Transformed before a native element is built. After the kind-specific
 * step, Convert copies the color, weight and style kept on the geometry onto the result. A null
 * result means nothing was built; the sweep path frees the half it already built before returning
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;
using Bentley.Geometry.Common;
using Bentley.Ustn.Element;
using Bentley.Ustn;
using static NativeMethods;

namespace Bentley.DGNCommonGeometry
{
partial class CGToMSElementDescrTranslator
    {
    /// <summary>
    /// Transform read by Transformed for every point of the current conversion; null means points
    /// are used as given. It keeps its value after a call returns, until the next
    /// CGToMSElementDescr call replaces it.
    /// </summary>
    private unsafe DTransform3d *mTransform;

    /// <summary>
    /// Keeps the model reference and passes null to the base.
    /// </summary>
    public unsafe CGToMSElementDescrTranslator (DgnModelRef *modelRef) : base (null)
        {
        mModelRef = modelRef;
        }

    /*---------------------------------------------------------------------------------**//**
    * Converts any geometry, its points through pTransform (if given); the symbology kept
    * with it (DGNToCG KeepDGN) goes on the element.
    +---------------+---------------+---------------+---------------+---------------+------*/
    public unsafe msElementDescr* CGToMSElementDescr (IGeometry g, DTransform3d *pTransform)
        {
        // Set before converting so that nested Convert calls from groups and sweeps all read the
        // same transform. The pointed-to transform must stay valid for the whole call.
        mTransform = pTransform;
        return Convert (g);
        }

    /// <summary>
    /// Geometry matching none of the tested interfaces leaves eD null, so null is returned and no
    /// symbology is set.
    /// </summary>
    private unsafe msElementDescr* Convert (IGeometry g)
        {
        msElementDescr *eD = null;
        if (g is IPrimitiveCurve)
            eD = CGPrimitiveCurveToMSElementDescr ((IPrimitiveCurve)g, false);
        else if (g is IPolygon)
            eD = CGPolygonToMSElementDescr ((IPolygon)g);
        else if (g is ICurveGroup)
            eD = CGCurveGroupToMSElementDescr ((ICurveGroup)g);
        else if (g is ISolidBySweptSurface)
            eD = CGSolidBySweptSurfaceToMSElementDescr ((ISolidBySweptSurface)g);
        else if (g is ISurfaceBySweptCurve)
            eD = CGSurfaceBySweptCurveToMSElementDescr ((ISurfaceBySweptCurve)g);
        else if (g is IGroup)
            eD = CGGroupToMSElementDescr ((IGroup)g);
        else if (g is IPointGroup)
            eD = CGPointGroupToMSElementDescr ((IPointGroup)g);
        else if (g is IPointChain)
            eD = CGPointChainToMSElementDescr ((IPointChain)g);
        else if (g is ISurfaceGroup)
            eD = CGSurfaceGroupToMSElementDescr ((ISurfaceGroup)g);
        else if (g is ISolidGroup)
            eD = CGSolidGroupToMSElementDescr ((ISolidGroup)g);
        else if (g is IAdjacentSurfacePatches)
            eD = CGAdjacentSurfacePatchesToMSElementDescr ((IAdjacentSurfacePatches)g);

        // a group's symbology goes on its header; a group without one (a chain) keeps each member's own
        bool isGroup = g is IGroup || g is IPointGroup || g is ICurveGroup || g is ISurfaceGroup || g is ISolidGroup || g is IAdjacentSurfacePatches;
        int color, weight, style;
        // Symbology is applied only when a descriptor was built, for a group only when its
        // firstElem is non-null, and only when all three values are found on g. If any one is
        // missing, none is set.
        if (null != eD && (!isGroup || null != eD->firstElem) && DerefInt (g, DGNToCG.COLOR_KEY, out color) && DerefInt (g, DGNToCG.WEIGHT_KEY, out weight) && DerefInt (g, DGNToCG.STYLE_KEY, out style))
            mdlElmdscr_setSymbology (eD, (uint)color, (uint)weight, style);
        return eD;
        }

    private unsafe DPoint3d Transformed (DPoint3d point)
        {
        // Example: with no transform, (1,2,3) comes back unchanged; otherwise it is mapped by
        // mTransform.
        return null == mTransform ? point : mTransform->Multiply (point);
        }

    /*---------------------------------------------------------------------------------**//**
    * A line (two points), line string, or (closed) shape through the vertices.
    +---------------+---------------+---------------+---------------+---------------+------*/
    private unsafe msElementDescr* CreateElementFromVertices (IGeometry g, IList<DPoint3d> vertices, bool bClosed, int flags, string name)
        {
        // Null or fewer than two vertices yields no element.
        if (null == vertices || vertices.Count < 2)
            return null;
        List<DPoint3d> points = vertices.Select (Transformed).ToList ();
        bool closed = bClosed || 0 != (flags & MISC_CLOSED);
        // Closing appends the first point only if the last differs. Example: three distinct closed
        // vertices become four points.
        if (closed && points[0] != points[points.Count - 1])
            points.Add (points[0]);
        // Example: two open points give type 3, three open points give type 4, and any closed
        // input gives type 6, even two points closed into three.
        int type = closed ? 6 : (2 == points.Count ? 3 : 4);
        // The array is pinned so the native call can read the points.
        fixed (DPoint3d *p = points.ToArray ())
            return mdlElmdscr_createElement (type, p, points.Count);
        }

    /*---------------------------------------------------------------------------------**//**
    * A surface (18) or solid (19): a header holding the base and the rail.
    +---------------+---------------+---------------+---------------+---------------+------*/
    private unsafe msElementDescr* SweepToMSElementDescr (IGeometry g, IGeometry baseGeometry, ICurve railCurve, bool bSolid, string name)
        {
        msElementDescr *baseD = Convert (baseGeometry);
        // The rail is converted only after the base succeeds; if the rail fails, the already-built
        // base is freed so nothing leaks.
        msElementDescr *railD = null == baseD ? null : Convert (railCurve);
        if (null == railD)
            {
            if (null != baseD)
                mdlElmdscr_freeAll (&baseD);
            return null;
            }
        // The header is created with no points, and the base is appended before the rail, so the
        // base is its first component.
        msElementDescr *header = mdlElmdscr_createElement (bSolid ? 19 : 18, null, 0);
        mdlElmdscr_appendElement (header, baseD);
        mdlElmdscr_appendElement (header, railD);
        return header;
        }

    /*---------------------------------------------------------------------------------**//**
    * Members as a cell (bCell) holding them, else as a chain of elements.
    +---------------+---------------+---------------+---------------+---------------+------*/
    private unsafe msElementDescr* GroupMembersToMSElementDescr (IList<IGeometry> members, bool bCell, string name)
        {
        // Members that convert to null are skipped. An empty list, or one where every member
        // fails, returns null without a cell header.
        msElementDescr *chain = null;
        foreach (IGeometry member in members)
            {
            msElementDescr *memberD = Convert (member);
            if (null != memberD)
                mdlElmdscr_initOrAddToChain (&chain, memberD);
            }
        if (!bCell || null == chain)
            return chain;
        msElementDescr *header = mdlElmdscr_createElement (2, null, 0);
        mdlElmdscr_appendElement (header, chain);
        return header;
        }

    // each point as a point element (a line of two equal points)
    private unsafe msElementDescr* PointGroupMembersToMSElementDescr (IList<DPoint3d> points, bool bCell, string name)
        {
        msElementDescr *chain = null;
        foreach (DPoint3d point in points)
            {
            // Each point becomes a type 3 element whose two ends are the same transformed point.
            DPoint3d *ends = stackalloc DPoint3d[2];
            ends[0] = ends[1] = Transformed (point);
            mdlElmdscr_initOrAddToChain (&chain, mdlElmdscr_createElement (3, ends, 2));
            }
        if (!bCell || null == chain)
            return chain;
        msElementDescr *header = mdlElmdscr_createElement (2, null, 0);
        mdlElmdscr_appendElement (header, chain);
        return header;
        }

    private unsafe msElementDescr* PointChainPointsToMSElementDescr (IList<DPoint3d> points, bool bCell, string name)
        {
        return PointGroupMembersToMSElementDescr (points, bCell, name);
        }

    // a complex chain (12) of the curves, or a cell (bCell) holding them
    private unsafe msElementDescr* CurveGroupMembersToMSElementDescr (IList<ICurve> curves, bool bCell, string name)
        {
        // With bCell the cell from GroupMembersToMSElementDescr is returned as is; only a plain
        // chain is wrapped in the type 12 header.
        msElementDescr *chain = GroupMembersToMSElementDescr (curves.Cast<IGeometry> ().ToList (), bCell, name);
        if (bCell || null == chain)
            return chain;
        msElementDescr *header = mdlElmdscr_createElement (12, null, 0);
        mdlElmdscr_appendElement (header, chain);
        return header;
        }

    private unsafe msElementDescr* SurfaceGroupMembersToMSElementDescr (IList<IGeometry> surfaces, bool bCell, string name)
        {
        return GroupMembersToMSElementDescr (surfaces, bCell, name);
        }

    private unsafe msElementDescr* SolidGroupMembersToMSElementDescr (IList<IGeometry> solids, bool bCell, string name)
        {
        return GroupMembersToMSElementDescr (solids, bCell, name);
        }

    private unsafe msElementDescr* SurfacesToMSElementDescr (IList<IGeometry> patches, bool bCell, string name)
        {
        return GroupMembersToMSElementDescr (patches, bCell, name);
        }

    public unsafe msElementDescr* CGCircularArcToMSElementDescr (Bentley.Geometry.Common.ICircularArc g, bool bClosed)
        {
        if (null == g)
            return null;
        DPoint3d center = Transformed (g.Center);
        // bClosed forces a full 2π sweep whatever the arc's own sweep is; the single radius is
        // used for both axes.
        return mdlArc_create (&center, g.Radius, g.Radius, g.StartAngle, bClosed ? 2 * Math.PI : g.SweepAngle);
        }

    public unsafe msElementDescr* CGEllipticArcToMSElementDescr (Bentley.Geometry.Common.IEllipticArc g, bool bClosed)
        {
        if (null == g)
            return null;
        DPoint3d center = Transformed (g.Center);
        // Same as the circular case, but with the primary and secondary radii as the two axes.
        return mdlArc_create (&center, g.PrimaryRadius, g.SecondaryRadius, g.StartAngle, bClosed ? 2 * Math.PI : g.SweepAngle);
        }

    public unsafe msElementDescr* CGBsplineCurveToMSElementDescr (Bentley.Geometry.Common.IBsplineCurve g, bool bClosed)
        {
        if (null == g)
            return null;
        List<DPoint3d> poles = g.ControlPoints ().Select (Transformed).ToList ();
        // Closing appends the first pole when it differs from the last. Example: poles A, B, C
        // become A, B, C, A.
        if (bClosed && poles.Count > 0 && poles[0] != poles[poles.Count - 1])
            poles.Add (poles[0]);
        fixed (DPoint3d *p = poles.ToArray ())
            return mdlBspline_create (p, poles.Count, g.Order, false);
        }

    public unsafe msElementDescr* CGInterpolatingCurveToMSElementDescr (Bentley.Geometry.Common.IInterpolatingCurve g, bool bClosed)
        {
        if (null == g)
            return null;
        List<DPoint3d> points = g.FitPoints ().Select (Transformed).ToList ();
        if (bClosed && points.Count > 0 && points[0] != points[points.Count - 1])
            points.Add (points[0]);
        // Fit points always go with order 4 and true as the last argument, where the B-spline path
        // passes the curve's own order and false.
        fixed (DPoint3d *p = points.ToArray ())
            return mdlBspline_create (p, points.Count, 4, true);
        }

    // a transition spiral has no element here
    public unsafe msElementDescr* CGTransitionSpiralToMSElementDescr (Bentley.Geometry.Common.ITransitionSpiral g, bool bClosed)
        {
        // Always null, so Convert sets no symbology and group conversions drop the spiral from
        // their chain.
        return null;
        }

    public unsafe msElementDescr* CGPrimitiveCurveReferenceToMSElementDescr (Bentley.Geometry.Common.IPrimitiveCurveReference g, bool bClosed)
        {
        // Converts the referenced curve with the same closed flag.
        return null == g ? null : CGPrimitiveCurveToMSElementDescr (g.ReferencedCurve, bClosed);
        }

    public unsafe msElementDescr* CGLineSegmentToMSElementDescr (Bentley.Geometry.Common.ILineSegment g)
        {
        // Two open points, so CreateElementFromVertices makes a type 3 element.
        return null == g ? null : CreateElementFromVertices (g, new DPoint3d[] { g.StartPoint, g.EndPoint }, false, 0, "CG.LineSegment");
        }
    }
}
