// Stand-in for Bentley.Geometry.Common.AbstractFactory (Common Geometry library): creates geometry objects.
using System.Collections.Generic;

namespace Bentley.Geometry.Common
{
    public abstract class AbstractFactory
    {
        public abstract ILineSegment CreateLineSegment(DPoint3d start, DPoint3d end);
        public abstract ILineString CreateLineString(IList<DPoint3d> points);
        public abstract IPolygon CreatePolygon(IList<DPoint3d> points);
        public abstract ICircularArc CreateCircularArc(DPoint3d center, double radius, double startAngle, double sweepAngle);
        public abstract IEllipticArc CreateEllipticArc(DPoint3d center, double primaryRadius, double secondaryRadius, double startAngle, double sweepAngle);
        public abstract IBsplineCurve CreateBsplineCurve(IList<DPoint3d> controlPoints, int order);
        public abstract IInterpolatingCurve CreateInterpolatingCurve(IList<DPoint3d> fitPoints);
        public abstract IPrimitiveCurveReference CreatePrimitiveCurveReference(IPrimitiveCurve curve);
        public abstract IGroup CreateGroup(IList<IGeometry> members);
        public abstract ICurveGroup CreateCurveGroup(IList<ICurve> curves);
        public abstract IPointGroup CreatePointGroup(IList<DPoint3d> points);
        public abstract IPointChain CreatePointChain(IList<DPoint3d> points);
        public abstract ISurfaceGroup CreateSurfaceGroup(IList<IGeometry> surfaces);
        public abstract ISolidGroup CreateSolidGroup(IList<IGeometry> solids);
        public abstract IAdjacentSurfacePatches CreateAdjacentSurfacePatches(IList<IGeometry> patches);
        public abstract ISurfaceBySweptCurve CreateSurfaceBySweptCurve(IGeometry baseGeometry, ICurve railCurve);
        public abstract ISolidBySweptSurface CreateSolidBySweptSurface(IGeometry baseGeometry, ICurve railCurve);
    }
}
