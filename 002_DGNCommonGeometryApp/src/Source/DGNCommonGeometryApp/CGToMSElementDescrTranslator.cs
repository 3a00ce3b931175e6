/*
 * Converts common-geometry objects into MicroStation element descriptors, with one public method
 * per geometry kind. Most methods return null for a null input; otherwise they pass the shape's
 * points, its base geometry and rail curve, or its member collection to a shared helper, along
 * with a label naming the source kind. CGPrimitiveCurveToMSElementDescr handles a curve of unknown
 * concrete type by trying each typed converter in turn.
 */
using Bentley.Ustn.Element;
using Bentley.Geometry.Common;
#region DTM Namespaces
using Bentley.Ustn;
#endregion
using static NativeMethods;

namespace Bentley.DGNCommonGeometry
{
partial class CGToMSElementDescrTranslator:TranslatorBase
    {
    private unsafe DgnModelRef * mModelRef;

    /// <summary>
    /// A null g yields null, so callers can pass the result of an 'as' cast directly; bClosed is
    /// forwarded, but the flag argument is 0.
    /// </summary>
    public unsafe msElementDescr* CGLineStringToMSElementDescr (Bentley.Geometry.Common.ILineString g, bool bClosed)
        {
        return null == g ? null : CreateElementFromVertices(g, g.Points(), bClosed, 0,  "CG.LineString");
        }

    /// <summary>
    /// A polygon is always sent as closed and carries MISC_CLOSED, unlike a line string, where
    /// closure comes from the caller.
    /// </summary>
    public unsafe msElementDescr* CGPolygonToMSElementDescr (Bentley.Geometry.Common.IPolygon g)
        {
        return null == g ? null : CreateElementFromVertices (g, g.Points(), true, MISC_CLOSED, "CG.Polygon");
        }

    /// <summary>
    /// The solid and surface sweep methods differ only in the boolean passed to
    /// SweepToMSElementDescr: true here, false for the swept-curve surface.
    /// </summary>
    public unsafe msElementDescr* CGSolidBySweptSurfaceToMSElementDescr (Bentley.Geometry.Common.ISolidBySweptSurface g)
        {
        if (null == g)
            return null;

        IGeometry baseGeometry = g.GetBaseGeometry ();
        ICurve railCurve = g.GetRailCurve ();
        return SweepToMSElementDescr (g, baseGeometry, railCurve, true, "CG.SolidBySweptSurface");
        }

    public unsafe msElementDescr* CGSurfaceBySweptCurveToMSElementDescr (Bentley.Geometry.Common.ISurfaceBySweptCurve g)
        {

        if (null == g)
            return null;

        IGeometry baseGeometry = g.GetBaseGeometry ();
        ICurve railCurve = g.GetRailCurve ();
        return SweepToMSElementDescr (g, baseGeometry, railCurve, false, "CG.SurfaceBySweptCurve");
        }


    public unsafe msElementDescr* CGGroupToMSElementDescr (Bentley.Geometry.Common.IGroup g)
        {
        return null == g ? null : GroupMembersToMSElementDescr (g.Members(), false, "CG.Group");
        }

    public unsafe msElementDescr* CGPointGroupToMSElementDescr (Bentley.Geometry.Common.IPointGroup g)
        {
        return null == g ? null : PointGroupMembersToMSElementDescr (g.Members(), true, "CG.PointGroup");
        }

    public unsafe msElementDescr* CGPointChainToMSElementDescr (Bentley.Geometry.Common.IPointChain g)
        {
        return null == g ? null : PointChainPointsToMSElementDescr (g.Points(), true, "CG.PointChain");
        }

    public unsafe msElementDescr* CGCurveGroupToMSElementDescr (Bentley.Geometry.Common.ICurveGroup g)
        {
        return null == g ? null : CurveGroupMembersToMSElementDescr (g.Curves(), false, "CG.CurveGroup");
        }

    public unsafe msElementDescr* CGSurfaceGroupToMSElementDescr (Bentley.Geometry.Common.ISurfaceGroup g)
        {
        return null == g ? null : SurfaceGroupMembersToMSElementDescr (g.Surfaces(), false, "CG.SurfaceGroup");
        }

    public unsafe msElementDescr* CGSolidGroupToMSElementDescr (Bentley.Geometry.Common.ISolidGroup g)
        {
        return null == g ? null : SolidGroupMembersToMSElementDescr (g.Solids(), false, "CG.SolidGroup");
        }


    public unsafe msElementDescr* CGAdjacentSurfacePatchesToMSElementDescr (Bentley.Geometry.Common.IAdjacentSurfacePatches g)
        {
        return null == g ? null : SurfacesToMSElementDescr (g.Patchs (), false, "CG.AdjacentSurfacePatches");
        }

    /// <summary>
    /// Each 'as' cast gives null when g is not of that kind, so this chain depends on every
    /// converter returning null for a null argument; the first non-null descriptor wins, so the
    /// order of attempts decides which converter handles a type that implements several interfaces.
    /// </summary>
    public unsafe msElementDescr* CGPrimitiveCurveToMSElementDescr (Bentley.Geometry.Common.IPrimitiveCurve g, bool bClosed)
        {
        msElementDescr *eD = CGLineStringToMSElementDescr (g as Bentley.Geometry.Common.ILineString, bClosed);
        if (null != eD)
            return eD;

        eD = CGCircularArcToMSElementDescr(g as Bentley.Geometry.Common.ICircularArc, bClosed);
        if (null != eD)
            return eD;

        eD = CGEllipticArcToMSElementDescr (g as Bentley.Geometry.Common.IEllipticArc, bClosed);
        if (null != eD)
            return eD;

        eD = CGBsplineCurveToMSElementDescr (g as Bentley.Geometry.Common.IBsplineCurve, bClosed);
        if (null != eD)
            return eD;

        eD = CGInterpolatingCurveToMSElementDescr(g as Bentley.Geometry.Common.IInterpolatingCurve, bClosed);
        if (null != eD)
            return eD;

        eD = CGTransitionSpiralToMSElementDescr(g as Bentley.Geometry.Common.ITransitionSpiral, bClosed);
        if (null != eD)
            return eD;

        eD = CGPrimitiveCurveReferenceToMSElementDescr(g as Bentley.Geometry.Common.IPrimitiveCurveReference, bClosed);
        if (null != eD)
            return eD;
        
        // A plain line segment is tried only for open curves; with bClosed set it is skipped.
        if (!bClosed)
            {
            eD = CGLineSegmentToMSElementDescr(g as Bentley.Geometry.Common.ILineSegment);
            if (null != eD)
                return eD;
            }

        // Here eD is null: no converter matched g, or g itself was null.
        return eD;

        }
    }
}
