// Stand-in for Bentley.Geometry.Common.Factory (Common Geometry library): the default factory, creating plain
// in-memory geometry objects that carry extended data.
using Bentley.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Bentley.Geometry.Common
{
    public class Factory : AbstractFactory
    {
        public static AbstractFactory DefaultFactory { get; } = new Factory();

        abstract class Geometry : IExtendable
        {
            public IDictionary<string, object> ExtendedData { get; } = new Dictionary<string, object>();
        }

        class LineSegment : Geometry, ILineSegment
        {
            public DPoint3d StartPoint { get; set; }
            public DPoint3d EndPoint { get; set; }
        }

        class LineString : Geometry, ILineString
        {
            public List<DPoint3d> points;
            public IList<DPoint3d> Points() => points;
        }

        class Polygon : Geometry, IPolygon
        {
            public List<DPoint3d> points;
            public IList<DPoint3d> Points() => points;
        }

        class CircularArc : Geometry, ICircularArc
        {
            public DPoint3d Center { get; set; }
            public double Radius { get; set; }
            public double StartAngle { get; set; }
            public double SweepAngle { get; set; }
        }

        class EllipticArc : Geometry, IEllipticArc
        {
            public DPoint3d Center { get; set; }
            public double PrimaryRadius { get; set; }
            public double SecondaryRadius { get; set; }
            public double StartAngle { get; set; }
            public double SweepAngle { get; set; }
        }

        class BsplineCurve : Geometry, IBsplineCurve
        {
            public List<DPoint3d> poles;
            public IList<DPoint3d> ControlPoints() => poles;
            public int Order { get; set; }
        }

        class InterpolatingCurve : Geometry, IInterpolatingCurve
        {
            public List<DPoint3d> points;
            public IList<DPoint3d> FitPoints() => points;
        }

        class PrimitiveCurveReference : Geometry, IPrimitiveCurveReference
        {
            public IPrimitiveCurve ReferencedCurve { get; set; }
        }

        class Group : Geometry, IGroup
        {
            public List<IGeometry> members;
            public IList<IGeometry> Members() => members;
        }

        class SurfaceGroup : Geometry, ISurfaceGroup
        {
            public List<IGeometry> members;
            public IList<IGeometry> Surfaces() => members;
        }

        class SolidGroup : Geometry, ISolidGroup
        {
            public List<IGeometry> members;
            public IList<IGeometry> Solids() => members;
        }

        class Patches : Geometry, IAdjacentSurfacePatches
        {
            public List<IGeometry> members;
            public IList<IGeometry> Patchs() => members;
        }

        class CurveGroup : Geometry, ICurveGroup
        {
            public List<ICurve> curves;
            public IList<ICurve> Curves() => curves;
        }

        class PointGroup : Geometry, IPointGroup
        {
            public List<DPoint3d> points;
            public IList<DPoint3d> Members() => points;
        }

        class PointChain : Geometry, IPointChain
        {
            public List<DPoint3d> points;
            public IList<DPoint3d> Points() => points;
        }

        class SurfaceSweep : Geometry, ISurfaceBySweptCurve
        {
            public IGeometry baseGeometry;
            public ICurve rail;
            public IGeometry GetBaseGeometry() => baseGeometry;
            public ICurve GetRailCurve() => rail;
        }

        class SolidSweep : Geometry, ISolidBySweptSurface
        {
            public IGeometry baseGeometry;
            public ICurve rail;
            public IGeometry GetBaseGeometry() => baseGeometry;
            public ICurve GetRailCurve() => rail;
        }

        public override ILineSegment CreateLineSegment(DPoint3d start, DPoint3d end) => new LineSegment { StartPoint = start, EndPoint = end };
        public override ILineString CreateLineString(IList<DPoint3d> points) => new LineString { points = points.ToList() };
        public override IPolygon CreatePolygon(IList<DPoint3d> points) => new Polygon { points = points.ToList() };
        public override ICircularArc CreateCircularArc(DPoint3d center, double radius, double startAngle, double sweepAngle) =>
            new CircularArc { Center = center, Radius = radius, StartAngle = startAngle, SweepAngle = sweepAngle };
        public override IEllipticArc CreateEllipticArc(DPoint3d center, double primaryRadius, double secondaryRadius, double startAngle, double sweepAngle) =>
            new EllipticArc { Center = center, PrimaryRadius = primaryRadius, SecondaryRadius = secondaryRadius, StartAngle = startAngle, SweepAngle = sweepAngle };
        public override IBsplineCurve CreateBsplineCurve(IList<DPoint3d> controlPoints, int order) => new BsplineCurve { poles = controlPoints.ToList(), Order = order };
        public override IInterpolatingCurve CreateInterpolatingCurve(IList<DPoint3d> fitPoints) => new InterpolatingCurve { points = fitPoints.ToList() };
        public override IPrimitiveCurveReference CreatePrimitiveCurveReference(IPrimitiveCurve curve) => new PrimitiveCurveReference { ReferencedCurve = curve };
        public override IGroup CreateGroup(IList<IGeometry> members) => new Group { members = members.ToList() };
        public override ICurveGroup CreateCurveGroup(IList<ICurve> curves) => new CurveGroup { curves = curves.ToList() };
        public override IPointGroup CreatePointGroup(IList<DPoint3d> points) => new PointGroup { points = points.ToList() };
        public override IPointChain CreatePointChain(IList<DPoint3d> points) => new PointChain { points = points.ToList() };
        public override ISurfaceGroup CreateSurfaceGroup(IList<IGeometry> surfaces) => new SurfaceGroup { members = surfaces.ToList() };
        public override ISolidGroup CreateSolidGroup(IList<IGeometry> solids) => new SolidGroup { members = solids.ToList() };
        public override IAdjacentSurfacePatches CreateAdjacentSurfacePatches(IList<IGeometry> patches) => new Patches { members = patches.ToList() };
        public override ISurfaceBySweptCurve CreateSurfaceBySweptCurve(IGeometry baseGeometry, ICurve railCurve) => new SurfaceSweep { baseGeometry = baseGeometry, rail = railCurve };
        public override ISolidBySweptSurface CreateSolidBySweptSurface(IGeometry baseGeometry, ICurve railCurve) => new SolidSweep { baseGeometry = baseGeometry, rail = railCurve };
    }
}
