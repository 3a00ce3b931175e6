using System;
using System.Collections.Generic;
using System.Globalization;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.Components
    {
    public partial class BMApplication
        {
        #region Public Functions
        public void EndSubUnitsCurrTrans()
            {
            if (0 < _currTransApplied)
                {
                _currTransApplied--;
                }
            }
        /// <summary>
        /// Rotates each element about the origin and then moves it to the location.
        /// </summary>
        public unsafe List<ElementHolder> TranslateElement(List<ElementHolder> elements, DMatrix3d rotation, DPoint3d location)
            {
            List<ElementHolder> element_vector = new List<ElementHolder>();
            foreach (ElementHolder element in elements)
                {
                foreach (IntPtr d in element.Chain)
                foreach (double[] point in Mdl.mdlElmdscr_getPoints((msElementDescr*)d))
                    {
                    DVector3d vector = DVector3d.FromXYZ(point[0], point[1], point[2]);
                    rotation.MultiplyInPlace(ref vector);
                    point[0] = vector.X + location.X;
                    point[1] = vector.Y + location.Y;
                    point[2] = vector.Z + location.Z;
                    }
                element_vector.Add(element);
                }
            return element_vector;
            }
        /// <summary>
        /// Turns each element from the primary (X) direction to the given direction and then moves it to the location.
        /// </summary>
        public List<ElementHolder> TranslateElement(List<ElementHolder> elements, DVector3d direction, DPoint3d location)
            {
            return TranslateElement(elements, RotationTo(direction), location);
            }
        public ElementHolder CreateLineElement(DPoint3d startPoint, DPoint3d endPoint)
            {
            return CreateElement("Line", startPoint, endPoint);
            }
        public ElementHolder CreateLineStringElement(DPoint3d[] points)
            {
            return CreateElement("LineString", points);
            }
        /// <summary>
        /// A closed shape through the points; fillMode is kept when it is not -1.
        /// </summary>
        public ElementHolder CreateShapeElement(DPoint3d[] points, int fillMode)
            {
            return CreateShapeElement("Shape", points, fillMode);
            }
        private ElementHolder CreateShapeElement(string type, DPoint3d[] points, int fillMode)
            {
            List<DPoint3d> closed = new List<DPoint3d>(points);
            if (0 < closed.Count && closed[0] != closed[closed.Count - 1])
                closed.Add(closed[0]);
            ElementHolder shape = CreateElement(type, closed.ToArray());
            if (-1 != fillMode)
                shape.Properties["fill"] = fillMode.ToString(CultureInfo.InvariantCulture);
            return shape;
            }
        public ElementHolder CreateShapeElement(DPoint3d[] points)
            {
            return CreateShapeElement(points, -1);
            }
        /// <summary>
        /// The arc from startPoint to endPoint about centerPoint: points start, center, end.
        /// </summary>
        public ElementHolder CreateArcElement(DPoint3d startPoint, DPoint3d centerPoint, DPoint3d endPoint)
            {
            return CreateElement("Arc", startPoint, centerPoint, endPoint);
            }
        /// <summary>
        /// The arc of the ellipse with those radii (primary along the matrix's X column, secondary along Y) from
        /// startAngle through sweepAngle (radians): points start, center, end.
        /// </summary>
        public ElementHolder CreateArcElement(DPoint3d center, double primaryRadius, double secondaryRadius, DMatrix3d rotation, double startAngle, double sweepAngle)
            {
            ElementHolder arc = CreateElement("Arc", EllipsePoint(center, primaryRadius, secondaryRadius, rotation, startAngle), center, EllipsePoint(center, primaryRadius, secondaryRadius, rotation, startAngle + sweepAngle));
            arc.Properties["radii"] = primaryRadius.ToString("0.###", CultureInfo.InvariantCulture) + "," + secondaryRadius.ToString("0.###", CultureInfo.InvariantCulture);
            return arc;
            }
        /// <summary>
        /// The arc through three points: points first, center, last.
        /// </summary>
        public ElementHolder CreateArcElementByPoints(DPoint3d firstPoint, DPoint3d midPoint, DPoint3d lastPoint)
            {
            DVector3d a = firstPoint - midPoint, b = lastPoint - midPoint;
            DVector3d normal = a.CrossProduct(b);
            double denominator = 2.0 * normal.DotProduct(normal);
            if (0.0 == denominator)
                return null;
            DVector3d toCenter = (b * a.DotProduct(a) - a * b.DotProduct(b)).CrossProduct(normal) * (1.0 / denominator);
            return CreateArcElement(firstPoint, midPoint + toCenter, lastPoint);
            }
        /// <summary>
        /// The full ellipse: points center, end of the primary axis, end of the secondary axis.
        /// </summary>
        public ElementHolder CreateEllipseElement(DPoint3d center, double primaryRadius, double secondaryRadius, DMatrix3d rotation, int fillMode)
            {
            return CreateEllipseElement("Ellipse", center, primaryRadius, secondaryRadius, rotation, fillMode);
            }
        private ElementHolder CreateEllipseElement(string type, DPoint3d center, double primaryRadius, double secondaryRadius, DMatrix3d rotation, int fillMode)
            {
            ElementHolder ellipse = CreateElement(type, center, EllipsePoint(center, primaryRadius, secondaryRadius, rotation, 0.0), EllipsePoint(center, primaryRadius, secondaryRadius, rotation, Math.PI / 2));
            if (-1 != fillMode)
                ellipse.Properties["fill"] = fillMode.ToString(CultureInfo.InvariantCulture);
            return ellipse;
            }
        public ElementHolder CreateEllipseElement(DPoint3d center, double primaryRadius, double secondaryRadius, DMatrix3d rotation)
            {
            return CreateEllipseElement(center, primaryRadius, secondaryRadius, rotation, -1);
            }
        /// <summary>
        /// The elliptical arc from angle 0 through sweepAngle (radians).
        /// </summary>
        public ElementHolder CreateEllipticalElement(DPoint3d center, double primaryRadius, double secondaryRadius, DMatrix3d rotation, int fillMode, double sweepAngle)
            {
            ElementHolder arc = CreateArcElement(center, primaryRadius, secondaryRadius, rotation, 0.0, sweepAngle);
            if (-1 != fillMode)
                arc.Properties["fill"] = fillMode.ToString(CultureInfo.InvariantCulture);
            return arc;
            }
        /// <summary>
        /// A connect point: points origin, origin + direction, origin + orientation.
        /// </summary>
        public ElementHolder CreatePointStringElement(DPoint3d origin, DVector3d direction, DVector3d orientation)
            {
            return CreateElement("PointString", origin, origin + direction, origin + orientation);
            }
        /// <summary>
        /// A surface swept about the center: points sweep center and cross-section point, with its sizes kept.
        /// </summary>
        public ElementHolder CreateRevolvedSurface(DPoint3d sweepCenter, DPoint3d crossSection, double length, double radius, double thickness, double sweepAngle)
            {
            ElementHolder surface = CreateElement("RevolvedSurface", sweepCenter, crossSection);
            surface.Properties["length"] = length.ToString("0.###", CultureInfo.InvariantCulture);
            surface.Properties["radius"] = radius.ToString("0.###", CultureInfo.InvariantCulture);
            surface.Properties["thickness"] = thickness.ToString("0.###", CultureInfo.InvariantCulture);
            surface.Properties["sweepAngle"] = sweepAngle.ToString("0.###", CultureInfo.InvariantCulture);
            return surface;
            }
        public ElementHolder CreateSphereElement(DPoint3d center, double radius)
            {
            ElementHolder sphere = CreateElement("Sphere", center);
            sphere.Properties["radius"] = radius.ToString("0.###", CultureInfo.InvariantCulture);
            return sphere;
            }
        /// <summary>
        /// One closed shape made of the open elements in order: their points in turn.
        /// </summary>
        public ElementHolder CreateComplexShapeElement(ElementHolder[] elements, int fillMode)
            {
            List<DPoint3d> points = new List<DPoint3d>();
            foreach (ElementHolder element in elements)
                foreach (double[] point in element.Points)
                    points.Add(DPoint3d.FromXYZ(point[0], point[1], point[2]));
            ElementHolder shape = CreateShapeElement("ComplexShape", points.ToArray(), fillMode);
            shape.Properties["members"] = elements.Length.ToString(CultureInfo.InvariantCulture);
            return shape;
            }
        public ElementHolder CreateComplexShapeElement(ElementHolder[] elements)
            {
            return CreateComplexShapeElement(elements, -1);
            }
        /// <summary>
        /// The shape with the holes cut from it: copies of the shape and of each hole, in one holder.
        /// </summary>
        public unsafe ElementHolder CreateShapeWithHoles(ElementHolder shape, ElementHolder[] holes)
            {
            msElementDescr* pEd = shape.GetElementDescr(true);
            foreach (ElementHolder hole in holes)
                {
                msElementDescr* pHole = hole.GetElementDescr(true);
                foreach (IntPtr d in Mdl.Chain(pHole))
                    Mdl.mdlElmdscr_getProperties((msElementDescr*)d)["hole"] = "true";
                Mdl.mdlElmdscr_initOrAddToChain(&pEd, pHole);
                }
            return new ElementHolder(pEd);
            }
        /// <summary>
        /// A flat oval of that width and depth about the center: points center, end of the width, end of the depth.
        /// </summary>
        public ElementHolder CreateFlatOvalElement(DPoint3d center, double width, double depth, DMatrix3d rotation, int fillMode)
            {
            return CreateEllipseElement("FlatOval", center, width / 2.0, depth / 2.0, rotation, fillMode);
            }
        /// <summary>
        /// A cell of copies of the elements, turned by rotationAngle (radians) about rotationAxis through origin.
        /// </summary>
        public unsafe ElementHolder CreateMSCellElement(List<ElementHolder> elements, DPoint3d origin, int cellType, DVector3d rotationAxis, double rotationAngle)
            {
            DMatrix3d rotation = DMatrix3d.Identity;
            if (rotationAxis.Magnitude > 0.0)
                rotation.InitRotation(ref rotationAxis, Angle.FromRadians(rotationAngle));
            msElementDescr* pCell = null;
            foreach (ElementHolder element in elements)
                {
                msElementDescr* pCopy = element.GetElementDescr(true);
                foreach (IntPtr d in Mdl.Chain(pCopy))
                    {
                    Mdl.mdlElmdscr_getProperties((msElementDescr*)d)["cellOrigin"] = origin.ToString();
                    foreach (double[] point in Mdl.mdlElmdscr_getPoints((msElementDescr*)d))
                        {
                        DVector3d offset = ToPoint(point) - origin;
                        rotation.MultiplyInPlace(ref offset);
                        point[0] = origin.X + offset.X;
                        point[1] = origin.Y + offset.Y;
                        point[2] = origin.Z + offset.Z;
                        }
                    }
                Mdl.mdlElmdscr_initOrAddToChain(&pCell, pCopy);
                }
            return (null == pCell) ? null : new ElementHolder(pCell);
            }
        /// <summary>
        /// The length of the element's path (its point sequence).
        /// </summary>
        public double getPathLength(ElementHolder pathElement)
            {
            List<double[]> path = pathElement.Points;
            double length = 0.0;
            for (int i = 0; i + 1 < path.Count; i++)
                length += ToPoint(path[i]).Distance(ToPoint(path[i + 1]));
            return length;
            }
        /// <summary>
        /// The start point and direction of the path and its end point and direction.
        /// </summary>
        public void GetBSplineEndOrientations(ref DPoint3d startPoint, ref DVector3d startDirection, ref DPoint3d endPoint, ref DVector3d endDirection, ElementHolder pathElement)
            {
            List<double[]> path = pathElement.Points;
            if (path.Count < 2)
                return;
            startPoint = ToPoint(path[0]);
            startDirection = (ToPoint(path[1]) - startPoint).Normalize();
            endPoint = ToPoint(path[path.Count - 1]);
            endDirection = (endPoint - ToPoint(path[path.Count - 2])).Normalize();
            }
        /// <summary>
        /// The frame at the start of the path: origin at its first point, primary axis along its first segment.
        /// </summary>
        public DTransform3d TransformFromPath(ElementHolder pathElement)
            {
            DPoint3d start = DPoint3d.Zero, end = DPoint3d.Zero;
            DVector3d startDirection = DVector3d.UnitX, endDirection = DVector3d.UnitX;
            GetBSplineEndOrientations(ref start, ref startDirection, ref end, ref endDirection, pathElement);
            DTransform3d transform = new DTransform3d();
            transform.Matrix = RotationTo(startDirection);
            transform.Translation = start - DPoint3d.Zero;
            return transform;
            }
        /// <summary>
        /// The ridge wire of a flexible duct: a helix of that diameter about the path, one turn per ridgeDistance.
        /// </summary>
        public ElementHolder createFlexHelix(ElementHolder pathElement, double diameter, double ridgeDistance)
            {
            const int pointsPerTurn = 8;
            List<DPoint3d> helix = new List<DPoint3d>();
            List<double[]> path = pathElement.Points;
            double angle = 0.0;
            for (int i = 0; i + 1 < path.Count; i++)
                {
                DPoint3d start = ToPoint(path[i]);
                DVector3d segment = ToPoint(path[i + 1]) - start;
                DMatrix3d frame = RotationTo(segment);
                double length = segment.Magnitude;
                int steps = Math.Max(1, (int)Math.Ceiling(length / ridgeDistance * pointsPerTurn));
                for (int step = (0 == i) ? 0 : 1; step <= steps; step++, angle += 2.0 * Math.PI / pointsPerTurn)
                    {
                    DVector3d local = DVector3d.FromXYZ(length * step / steps, diameter / 2.0 * Math.Cos(angle), diameter / 2.0 * Math.Sin(angle));
                    helix.Add(start + frame.Multiply(local));
                    }
                angle -= 2.0 * Math.PI / pointsPerTurn;
                }
            return CreateLineStringElement(helix.ToArray());
            }
        /// <summary>
        /// A non-graphic application element of that type.
        /// </summary>
        public ElementHolder CreateApplicationElement(int applicationType)
            {
            ElementHolder application = CreateElement("Application");
            application.Properties["applicationType"] = applicationType.ToString(CultureInfo.InvariantCulture);
            return application;
            }
        /// <summary>
        /// Drops the perpendicular from point to the element's path: footPoint and intersection get its foot, tangent
        /// the unit direction of the path there; 0 when the foot lies on the path.
        /// </summary>
        public int ProjectPerpendicular(ref DPoint3d footPoint, ref DPoint3d intersection, ref DPoint3d tangent, ElementHolder element, ref DPoint3d point, int method)
            {
            List<double[]> path = element.Points;
            for (int i = 0; i + 1 < path.Count; i++)
                {
                DPoint3d start = ToPoint(path[i]), end = ToPoint(path[i + 1]);
                DVector3d segment = end - start;
                double squared = segment.DotProduct(segment);
                if (0.0 == squared)
                    continue;
                double fraction = (point - start).DotProduct(segment) / squared;
                if (fraction < 0.0 || fraction > 1.0)
                    continue;
                footPoint = intersection = start + segment * fraction;
                DVector3d direction = segment.Normalize();
                tangent = DPoint3d.FromXYZ(direction.X, direction.Y, direction.Z);
                return 0;
                }
            return 32768;
            }
        /// <summary>
        /// "Metric" when the active model's master unit is a decimal part or multiple of the metre, else "Imperial".
        /// </summary>
        public unsafe string GetUnitSystem()
            {
            Bentley.Internal.MicroStation.ModelReference model = new Bentley.Internal.MicroStation.ModelReference(Mdl.ModelOf(Mdl.mdlModelRef_getActive()));
            double power = Math.Log10(model.UORsPerMeter / model.UORsPerMasterUnit);
            return (Math.Abs(power - Math.Round(power)) < 1.0e-9) ? "Metric" : "Imperial";
            }
        /// <summary>
        /// Whether HVAC components add their centerline: the configuration variable BMECH_HVAC_ADD_CENTERLINE set to 1 or true.
        /// </summary>
        public bool GetHvacAddCenterLineValue()
            {
            string value = Bentley.Internal.MicroStation.Interop.MdlConfigVar.GetExpandedConfigVar("BMECH_HVAC_ADD_CENTERLINE");
            return "1" == value || "true".Equals(value, StringComparison.OrdinalIgnoreCase);
            }
        /// <summary>
        /// A surface area in square UORs as square master units of the active model.
        /// </summary>
        public unsafe double ConvertSurfaceArea(double surfaceArea)
            {
            double perMaster = new Bentley.Internal.MicroStation.ModelReference(Mdl.ModelOf(Mdl.mdlModelRef_getActive())).UORsPerMasterUnit;
            return surfaceArea / (perMaster * perMaster);
            }
        /// <summary>
        /// The foot of the perpendicular from the point to the line through lineStart and lineEnd.
        /// </summary>
        public DPoint3d ProjectPointOnLine(DPoint3d point, DPoint3d lineStart, DPoint3d lineEnd)
            {
            DVector3d line = lineEnd - lineStart;
            double squared = line.DotProduct(line);
            if (0.0 == squared)
                return lineStart;
            return lineStart + line * ((point - lineStart).DotProduct(line) / squared);
            }
        /// <summary>
        /// Where the paths of the two elements (their point sequences) cross, within tolerance UORs; 0 when found.
        /// </summary>
        /// <summary>
        /// Up to maxCount points where the two element paths cross, within the tolerance; null when they do not.
        /// </summary>
        public List<DPoint3d> PathIntersect(int maxCount, ElementHolder element1, ElementHolder element2, int tolerance)
            {
            List<DPoint3d> points = new List<DPoint3d>();
            List<double[]> path2 = element2.Points;
            for (int j = 0; j + 1 < path2.Count && points.Count < maxCount; j++)
                {
                DPoint3d intersection = DPoint3d.Zero;
                if (0 == PathIntersect(ref intersection, element1, CreateElement("Line", ToPoint(path2[j]), ToPoint(path2[j + 1])), tolerance))
                    points.Add(intersection);
                }
            return points.Count > 0 ? points : null;
            }
        public int PathIntersect(ref DPoint3d intersection, ElementHolder element1, ElementHolder element2, int tolerance)
            {
            List<double[]> path1 = element1.Points, path2 = element2.Points;
            for (int i = 0; i + 1 < path1.Count; i++)
                for (int j = 0; j + 1 < path2.Count; j++)
                    {
                    DPoint3d p = ToPoint(path1[i]), q = ToPoint(path2[j]);
                    DVector3d u = ToPoint(path1[i + 1]) - p, v = ToPoint(path2[j + 1]) - q, w = p - q;
                    double a = u.DotProduct(u), b = u.DotProduct(v), c = v.DotProduct(v), d = u.DotProduct(w), e = v.DotProduct(w);
                    double denominator = a * c - b * b;
                    if (0.0 == denominator)
                        continue;
                    double s = (b * e - c * d) / denominator, t = (a * e - b * d) / denominator;
                    DPoint3d onFirst = p + u * s, onSecond = q + v * t;
                    if (s >= 0.0 && s <= 1.0 && t >= 0.0 && t <= 1.0 && onFirst.Distance(onSecond) <= Math.Max(tolerance, 1.0e-9))
                        {
                        intersection = onFirst;
                        return 0;
                        }
                    }
            return 32768;
            }
        #endregion

        #region Private Functions
        /// <summary>
        /// The rotation that turns the primary (X) direction to the given direction, about their common normal.
        /// </summary>
        private static DMatrix3d RotationTo(DVector3d direction)
            {
            DVector3d x = direction.Normalize();
            DVector3d axis = DVector3d.UnitX.CrossProduct(x);
            DMatrix3d rotation = DMatrix3d.Identity;
            if (axis.Magnitude > 1.0e-12)
                rotation.InitRotation(ref axis, Angle.FromRadians(Math.Atan2(axis.Magnitude, x.X)));
            else if (x.X < 0.0)
                {
                DVector3d z = DVector3d.UnitZ;
                rotation.InitRotation(ref z, Angle.FromRadians(Math.PI));
                }
            return rotation;
            }
        private static DPoint3d ToPoint(double[] point)
            {
            return DPoint3d.FromXYZ(point[0], point[1], point[2]);
            }
        private static DPoint3d EllipsePoint(DPoint3d center, double primaryRadius, double secondaryRadius, DMatrix3d rotation, double angle)
            {
            DVector3d local = DVector3d.FromXYZ(primaryRadius * Math.Cos(angle), secondaryRadius * Math.Sin(angle), 0.0);
            rotation.MultiplyInPlace(ref local);
            return center + local;
            }
        private static unsafe ElementHolder CreateElement(string type, params DPoint3d[] points)
            {
            List<double[]> xyz = new List<double[]>();
            foreach (DPoint3d point in points)
                {
                xyz.Add(new double[] { point.X, point.Y, point.Z });
                }
            return new ElementHolder(Mdl.mdlElmdscr_new(type, xyz));
            }
        #endregion
        }
    }
