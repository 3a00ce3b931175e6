/*
 * Builds the parametric 3D model of a round branch tap that sits on a round main duct as a saddle,
 * with one port on the duct and one on the branch run. Setup reads the dimension properties from
 * _bmECObject, corrects out-of-range values and writes most of those corrections back, then places
 * the main port at the origin and the run port at (run, centerToTopDistance, rise).
 * Create3DElements calls Setup, works out saddle points from tangents to the duct circle, and
 * lofts surfaces from the saddle edges to the round run opening. When SADDLE_SIZE is large enough
 * it also wraps extra strips around the duct. The diameter fields are shared, mutable state:
 * Create3DElements and CreateInsulation enlarge them in place, and Setup re-reads them from the
 * properties. The creatingInsulation flag lets CreateInsulation rerun the geometry at the enlarged
 * size without Setup undoing it and without adding end preps, the centerline or nested insulation.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    using Bentley.Building.Mechanical.Components;
    using Bentley.Geometry;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Port 0 is the main port on the duct and port 1 the run port; Setup relies on that order in
    /// _ports.
    /// </summary>
    public class HvacSaddleTap : HvacComponent
    {
        private bool _initialized;
        private double ductdiameter;
        private double rundiameter;
        private double centerToTopDistance;
        private double saddlelength;
        private double saddlesize;
        /// <summary>
        /// Holds RISE as read by Setup plus the ValidateProperties adjustment; that adjusted value
        /// is not written back to the property, but the run port and the geometry use it.
        /// </summary>
        private double rise;
        private double run;
        /// <summary>
        /// Half the duct diameter, set in ValidateProperties and used there as the lower bound for
        /// centerToTopDistance.
        /// </summary>
        private double mainPortOffset;
        /// <summary>
        /// True only while CreateInsulation runs Create3DElements; that call then skips Setup and
        /// the extra elements.
        /// </summary>
        private bool creatingInsulation;
        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;

        /// <summary>
        /// The main port is added before the run port, so Setup finds them at indices 0 and 1.
        /// </summary>
        public HvacSaddleTap()
        {
            this._discipline = (ushort)BMdDiscipline.HVAC;
            this.mainPort = new RoundGasPort();
            this.mainPort.ID = 1;
            this.mainPort.Name = "MAIN_PORT";
            this.mainPort.EndPreparation = "HVAC_PLAIN_END";
            this.mainPort.isFixedEndprep = true;
            this.mainPort.EndPreparationLength = 0.0;
            this.mainPort.EndPreparationSize = 0.0;
            this.runPort = new RoundGasPort();
            this.runPort.ID = 2;
            this.runPort.Name = "RUN_PORT";
            this._ports.Add(this.mainPort);
            this._ports.Add(this.runPort);
        }

        /// <summary>
        /// Corrects the fields Setup has just read and writes each corrected value back to its
        /// property, except rise. Only negative diameters or lengths flip sign; zero stays zero,
        /// since negating zero gives zero.
        /// </summary>
        public void ValidateProperties()
        {
            if (ductdiameter <= 0.0)
            {
                ductdiameter = -ductdiameter;
                _bmECObject.SetDoubleValue("DUCT_DIAMETER", ductdiameter);
            }
            if (rundiameter <= 0.0)
            {
                rundiameter = -rundiameter;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }
            // The run may not be wider than the duct: a duct of 8 with a run of 10 gives a run of
            // 8.
            if (ductdiameter < rundiameter)
            {
                rundiameter = ductdiameter;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }
            mainPortOffset = ductdiameter / 2;
            // Keeps the run port's offset beyond the duct radius: a duct of 10 with a distance of
            // 4 gives 5.5.
            if (centerToTopDistance <= mainPortOffset)
            {
                centerToTopDistance = mainPortOffset + 0.5;
                _bmECObject.SetDoubleValue("CENTER_TO_TOP_DISTANCE", centerToTopDistance);
            }
            if (saddlelength <= 0.0)
            {
                saddlelength = -saddlelength;
                _bmECObject.SetDoubleValue("LENGTH", saddlelength);
            }
            // This is half the duct circumference, so the wrap, measured along the duct surface,
            // reaches at most half way round. A duct of 10 gives about 15.71.
            double maxSaddleSize = Math.PI * (ductdiameter / 2);
            if (saddlesize < 0.0)
            {
                saddlesize = 0.0;
                _bmECObject.SetDoubleValue("SADDLE_SIZE", saddlesize);
            }
            else if (saddlesize > maxSaddleSize)
            {
                saddlesize = maxSaddleSize;
                _bmECObject.SetDoubleValue("SADDLE_SIZE", saddlesize);
            }
            // Raises rise by the gap between the two radii: a duct of 10 and a run of 6 add 2.
            // Setup re-reads RISE before each call, so the adjustment does not build up across
            // calls.
            if (ductdiameter > rundiameter)
            {
                rise = rise + ductdiameter / 2 - rundiameter / 2;
            }
        }

        /// <summary>
        /// Create3DElements calls this on every normal pass, so the properties are re-read and
        /// re-validated before each rebuild.
        /// </summary>
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }
            // Setup base class
            base.Setup();

            // Re-fetches the ports from _ports; a port that is not a RoundGasPort becomes null and
            // is then skipped below.
            mainPort = this._ports[0] as RoundGasPort;
            if (this._ports.Count > 1)
            {
                runPort = this._ports[1] as RoundGasPort;
            }

            ///////////////////////////////////////////////////////////
            //validate adjustable properties
            ductdiameter = _bmECObject.GetDoubleValue("DUCT_DIAMETER");
            rundiameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            centerToTopDistance = _bmECObject.GetDoubleValue("CENTER_TO_TOP_DISTANCE");
            saddlelength = _bmECObject.GetDoubleValue("LENGTH");
            saddlesize = _bmECObject.GetDoubleValue("SADDLE_SIZE");
            rise = _bmECObject.GetDoubleValue("RISE");
            run = _bmECObject.GetDoubleValue("RUN");

            // Unlike ValidateProperties, this check includes the insulation thickness, so the
            // insulated body also clears the run. A duct of 10 with insulation 1 and a distance of
            // 5 gives 6.5.
            if (centerToTopDistance < ductdiameter / 2 + _insulationThickness)
            {
                centerToTopDistance = ductdiameter / 2 + _insulationThickness + 0.5;
                _bmECObject.SetDoubleValue("CENTER_TO_TOP_DISTANCE", centerToTopDistance);
            }

            // Cleared before ValidateProperties recomputes it as half the duct diameter.
            mainPortOffset = 0;
            ValidateProperties();

            // MAIN_DIAMETER mirrors the validated duct diameter.
            _bmECObject.SetDoubleValue("MAIN_DIAMETER", ductdiameter);

            ///////////////////////////////////////////////////////////
            creatingInsulation = false;

            DVector3d zAxis = DVector3d.FromXYZ(0, 0, 1);

            if (mainPort != null)
            {
                // The main port sits at the origin facing -Y. The run port below faces +Y at (run,
                // centerToTopDistance, rise), using the rise already adjusted by
                // ValidateProperties.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = zAxis;
                mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                mainPort.Diameter = ductdiameter;
                mainPort.isFixedEndprep = true;
                PlacementPoint pp = new PlacementPoint(mainPort);
                pp.IsPort = true;
                _placementPoints.Add(pp);
            }
            
            if (runPort != null)
            {
                runPort.Location = DPoint3d.FromXYZ(run, centerToTopDistance, rise);
                runPort.Orientation = zAxis;
                runPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                runPort.Diameter = rundiameter;
                PlacementPoint pp = new PlacementPoint(runPort);
                pp.IsPort = true;
                _placementPoints.Add(pp);
            }
        }

        /// <summary>
        /// Draws a straight line between the two port locations and tags it with graphics type 2.
        /// Both ports must be set, since their locations are read directly.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> holderList = new List<ElementHolder>();

            holderList.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));
            if (holderList != null)
            {
                SetTypeAndSymbology(ref holderList, (BMdGraphicsType)2);
            }
            return holderList;
        }

        /// <summary>
        /// Enlarges both diameter fields by twice _insulationThickness, then rebuilds the body with
        /// creatingInsulation set. This makes Create3DElements skip Setup, which would re-read the
        /// unenlarged diameters, and also skip end preps, the centerline and a nested insulation
        /// call.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> holderList = new List<ElementHolder>();

            // For example, a duct of 10 with thickness 0.5 becomes 11.
            ductdiameter = ductdiameter + 2 * _insulationThickness;
            rundiameter = rundiameter + 2 * _insulationThickness;

            // Inform that we are creating insulation so visibility is verified correctly in Gather();
            creatingInsulation = true;
            holderList.AddRange(Create3DElements());
            // Cleared right away so later calls to Create3DElements do their normal Setup.
            creatingInsulation = false;

            if (holderList != null)
            {
                SetTypeAndSymbology(ref holderList, (BMdGraphicsType)3);
            }

            // Reset for next time...
            _insulationThickness = 0.0;
            return holderList;
        }

        /// <summary>
        /// Returns the points where lines from Point1 touch the circle with the given center and
        /// radius, working only in XY. A point outside gives two points, both at the center's z. A
        /// point exactly on the circle gives a one-element array with Point1's x and y and z zero.
        /// A point inside, or a non-positive radius, gives null.
        /// </summary>
        private DPoint3d[] getTangentFromPointToCircleXY(DPoint3d Point1, DPoint3d center, double Radius)
        {
            DPoint2d[] pointArray2 = new DPoint2d[3];
            DVector2d vector2;
            DVector3d vector3;
            DPoint3d[] resultPts = null;

            vector2 = DVector2d.FromXY(0.0, 0.0);
            vector3 = DVector3d.FromXYZ(0.0, 0.0, 0.0);

            if (Radius > 0.0)
            {
                pointArray2[0].x = center.x;
                pointArray2[0].y = center.y;
                pointArray2[1].x = Point1.x;
                pointArray2[1].y = Point1.y;

                double distance = pointArray2[0].Distance(ref pointArray2[1]);
                if (distance > Radius)
                {
                    resultPts = new DPoint3d[2];
                    // The angle at the center between the line to the point and the line to a
                    // tangent point has tangent sqrt(d² - r²) / r. For center (0,0), radius 1 and
                    // point (2,0) this is √3, so the angle is 60 degrees.
                    double angle = Math.Sqrt(Math.Pow(distance, 2.0) - Math.Pow(Radius, 2.0)) / Radius;
                    angle = Math.Atan(angle);
                    // Makes the point relative to the center so it can be rotated about the
                    // center.
                    vector2.Init(ref pointArray2[0]);
                    pointArray2[1].SubtractInPlace(ref vector2);

                    // Rotating the relative point by +angle and -angle gives the directions of the
                    // two tangent points, with resultPts[0] the counterclockwise one. In the
                    // example these are (1, 1.732) and (1, -1.732).
                    resultPts[0].x = pointArray2[1].x * Math.Cos(angle) - pointArray2[1].y * Math.Sin(angle);
                    resultPts[0].y = pointArray2[1].y * Math.Cos(angle) + pointArray2[1].x * Math.Sin(angle);
                    resultPts[1].x = pointArray2[1].x * Math.Cos(-angle) - pointArray2[1].y * Math.Sin(-angle);
                    resultPts[1].y = pointArray2[1].y * Math.Cos(-angle) + pointArray2[1].x * Math.Sin(-angle);

                    // Normalizing, scaling by the radius and adding the center back puts each
                    // direction on the circle; the example gives (0.5, 0.866) and (0.5, -0.866).
                    vector3.Init(ref resultPts[0]);
                    vector3.NormalizeInPlace();
                    resultPts[0].Init(ref vector3);
                    vector3.Init(ref resultPts[1]);
                    vector3.NormalizeInPlace();
                    resultPts[1].Init(ref vector3);

                    resultPts[0].ScaleInPlace(Radius);
                    resultPts[1].ScaleInPlace(Radius);
                    vector3.Init(ref center);

                    resultPts[0].AddInPlace(ref vector3);
                    resultPts[1].AddInPlace(ref vector3);
                    return resultPts;
                }
                // Exact equality only, so a point a rounding error off the circle falls through to
                // null.
                if (distance == Radius)
                {
                    resultPts = new DPoint3d[1];
                    resultPts[0].x = pointArray2[1].x;
                    resultPts[0].y = pointArray2[1].y;
                    return resultPts;
                }
            }
            return resultPts;
        }

        /// <summary>
        /// Builds the tap body as one gathered surface plus two flat shapes, working in a local
        /// frame that orient rotates into place. On a normal pass it runs Setup first; on the
        /// insulation pass the diameters arrive already enlarged.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0.0;
            List<ElementHolder> holderList = new List<ElementHolder>();

            //////////////////////////////////////////////////////////////////////////
            if (!creatingInsulation)
            {
                this.Setup();
            }
            //Create Gathered Surface
            BMGatheredElement surface = _app.CreateGatheredElement();
            surface.isHVAC = true;
            DPoint3d[] points1 = new DPoint3d[3];
            DPoint3d[] points2 = new DPoint3d[3];
            DPoint3d[] linePts = new DPoint3d[13];

            // Key points of the saddle profile; index 0 is the duct center.
            DPoint3d[] pLeftRightCenterPt = new DPoint3d[18];

            DPoint3d[] resultPts = null;
            double localX = saddlelength / 2 - rundiameter / 2 + run;
            // Widens the duct by 0.05 for the geometry only; on a normal pass Setup re-reads
            // DUCT_DIAMETER, so the widening does not build up.
            ductdiameter = ductdiameter + 5 * 0.01;
            BMCursor cursor = new BMCursor();
            cursor.Initialize();
            cursor.Location = mainPort.Location;
            cursor.Rotate(BMdCursorDirection.RIGHT_HAND, -(Math.PI / 2.0f));
            cursor.Rotate(BMdCursorDirection.UP, Math.PI - Math.Atan(rise / centerToTopDistance));
            DVector3d vector = cursor.Orientation.GetColumn(0);
            vector.NormalizeInPlace();
            DPoint3d start = cursor.Location;

            vector.ScaleInPlace(ductdiameter / 2);
            start.AddInPlace(ref vector);
            cursor.Initialize();
            cursor.Rotate(BMdCursorDirection.RIGHT_HAND, (Math.PI / 2.0f));
            double elbowRadius = 0.0f;
            // Equal to the widened duct diameter, so point 10 lands on the duct circle just as
            // point 7 does.
            elbowRadius = ductdiameter;

            //X-Section-Center point of main run
            pLeftRightCenterPt[0] = DPoint3d.Zero;
            //Centerline pt of main run
            pLeftRightCenterPt[1] = DPoint3d.FromXYZ(centerToTopDistance, rise, 0);
            //Centerline point of run
            pLeftRightCenterPt[3] = DPoint3d.FromXYZ(pLeftRightCenterPt[1].x, pLeftRightCenterPt[1].y + rundiameter / 2, 0);
            //Bottom point of run
            pLeftRightCenterPt[5] = DPoint3d.FromXYZ(pLeftRightCenterPt[1].x, pLeftRightCenterPt[1].y - rundiameter / 2, 0);

            //************************************
            resultPts = getTangentFromPointToCircleXY(pLeftRightCenterPt[3], pLeftRightCenterPt[0], ductdiameter / 2);
            // Point 6 is the counterclockwise tangent point from point 3 (y = rise + run/2), and
            // point 8 is the clockwise one from point 5 (y = rise - run/2). If no tangent exists,
            // the slot keeps its default value.
            if (resultPts != null)
            {
                pLeftRightCenterPt[6] = resultPts[0];
            }

            resultPts = getTangentFromPointToCircleXY(pLeftRightCenterPt[5], pLeftRightCenterPt[0], ductdiameter / 2);
            if (resultPts != null)
            {
                pLeftRightCenterPt[8] = resultPts[1];
            }
            // Points 9 and 11 start as copies of the tangent points and become the far end of the
            // saddle.
            pLeftRightCenterPt[9] = pLeftRightCenterPt[6];
            pLeftRightCenterPt[11] = pLeftRightCenterPt[8];
            DPoint3d[] P = new DPoint3d[7] { pLeftRightCenterPt[1], pLeftRightCenterPt[3], pLeftRightCenterPt[5], pLeftRightCenterPt[6], pLeftRightCenterPt[8], pLeftRightCenterPt[9], pLeftRightCenterPt[11] };
            int i;
            // The profile was drawn in XY; copying y into z moves it into the XZ plane, and the y
            // values are then replaced by positions along the duct.
            for (i = 0; i < 7; i++)
            {
                P[i].z = P[i].y;
            }

            pLeftRightCenterPt[1] = P[0];
            pLeftRightCenterPt[3] = P[1];
            pLeftRightCenterPt[5] = P[2];
            pLeftRightCenterPt[6] = P[3];
            pLeftRightCenterPt[8] = P[4];
            pLeftRightCenterPt[9] = P[5];
            pLeftRightCenterPt[11] = P[6];
            // Points 1, 3 and 5 move to y = -run and points 9 and 11 to y = -saddlelength/2;
            // points 6 and 8 are moved to +saddlelength/2 further down.
            pLeftRightCenterPt[1].y = pLeftRightCenterPt[0].y - run;
            pLeftRightCenterPt[3].y = pLeftRightCenterPt[1].y;
            DVector3d vec1 = DVector3d.FromXYZ(0, 0, 0);
            DVector3d vec2 = DVector3d.FromXYZ(0, 0, 0);
            pLeftRightCenterPt[5].y = pLeftRightCenterPt[1].y;
            pLeftRightCenterPt[9].y = -1.0 * (saddlelength / 2);
            pLeftRightCenterPt[11].y = pLeftRightCenterPt[9].y;

            //X-Section Main run
            //Right bottom pt
            pLeftRightCenterPt[2] = DPoint3d.FromXYZ(pLeftRightCenterPt[1].x, pLeftRightCenterPt[1].y + rundiameter / 2, pLeftRightCenterPt[1].z);
            //Left top pt
            pLeftRightCenterPt[4] = DPoint3d.FromXYZ(pLeftRightCenterPt[1].x, pLeftRightCenterPt[1].y - rundiameter / 2, pLeftRightCenterPt[1].z);

            //******************************
            vec1.Init(ref pLeftRightCenterPt[1]);
            // Point 10 takes the direction from the duct center to point 1 with y dropped, scaled
            // to the duct radius, so it lies on the duct circle facing the run. For example, with
            // point 1 at x 8 and z 6 and a widened duct of 10, the direction is (0.8, 0, 0.6) and
            // point 10 is (4, -saddlelength/2, 3).
            vec2.Init(ref pLeftRightCenterPt[0]);
            vec1.SubtractInPlace(ref vec2);
            pLeftRightCenterPt[10].Init(ref vec1);
            pLeftRightCenterPt[10].y = 0.0;

            //Left of center
            vec1.Init(ref pLeftRightCenterPt[10]);
            vec1.NormalizeInPlace();
            pLeftRightCenterPt[10].Init(ref vec1);
            pLeftRightCenterPt[10].ScaleInPlace(elbowRadius * 0.5);
            pLeftRightCenterPt[10].y = pLeftRightCenterPt[9].y;
            pLeftRightCenterPt[6].y = (saddlelength / 2);
            pLeftRightCenterPt[8].y = pLeftRightCenterPt[6].y;

            //******************
            vec1.Init(ref pLeftRightCenterPt[1]);
            // Point 7 repeats that construction at y = +saddlelength/2 and gives the middle point
            // of the arc through points 8, 7 and 6.
            vec2.Init(ref pLeftRightCenterPt[0]);
            vec1.SubtractInPlace(ref vec2);
            pLeftRightCenterPt[7].Init(ref vec1);
            pLeftRightCenterPt[7].y = 0.0;

            //Right end of vertical
            vec1.Init(ref pLeftRightCenterPt[7]);
            vec1.NormalizeInPlace();
            pLeftRightCenterPt[7].Init(ref vec1);
            pLeftRightCenterPt[7].ScaleInPlace(ductdiameter * 0.5);
            pLeftRightCenterPt[7].y = pLeftRightCenterPt[6].y;

            // Each shape is a triangle joining a run-edge point to its tangent points at both
            // saddle ends.
            points1[0] = pLeftRightCenterPt[3];
            points1[1] = pLeftRightCenterPt[6];
            points1[2] = pLeftRightCenterPt[9];

            points2[0] = pLeftRightCenterPt[5];
            points2[1] = pLeftRightCenterPt[8];
            points2[2] = pLeftRightCenterPt[11];
            //Create Spine-------------------
            linePts[0] = points1[1];
            linePts[1] = DPoint3d.FromXYZ(-1.0 * (saddlelength / 2), 0, 0);
            linePts[2] = DPoint3d.FromXYZ(-1.0 * (saddlelength / 2), start.y, start.z);
            linePts[3] = points2[1];
            linePts[4] = points1[2];
            linePts[5] = DPoint3d.FromXYZ(saddlelength / 2, 0, 0);
            linePts[6] = DPoint3d.FromXYZ(saddlelength / 2, start.y, start.z);
            linePts[7] = points2[2];

            linePts[8] = DPoint3d.FromXYZ(localX, centerToTopDistance, rundiameter / 2 + rise);
            linePts[9] = DPoint3d.FromXYZ(localX - rundiameter / 2, centerToTopDistance, rise);
            linePts[10] = DPoint3d.FromXYZ(localX, centerToTopDistance, -1.0 * (rundiameter / 2) + rise);
            linePts[11] = DPoint3d.FromXYZ(localX + rundiameter / 2, centerToTopDistance, rise);
            // linePts[12] is the run port location and centers the run opening arcs below.
            linePts[12] = DPoint3d.FromXYZ(run, centerToTopDistance, rise);

            DMatrix3d orient;
            orient = new DMatrix3d();

            // orient is a 90 degree rotation about axis index 2 and orient1 a -90 degree rotation
            // about axis index 3, in the library's axis numbering.
            double radian = Angle.DegreesToRadians(90);
            Angle ang = Angle.FromRadians(radian);
            orient.InitRotation(2, ang);
            DMatrix3d orient1;
            orient1 = new DMatrix3d();
            orient1.InitRotation(3, -ang);

            ElementHolder[] XSec = new ElementHolder[12];

            // These are the two saddle-end arcs on the duct surface, passing through middle points
            // 7 and 10.
            XSec[0] = _app.CreateArcElementByPoints(pLeftRightCenterPt[8], pLeftRightCenterPt[7], pLeftRightCenterPt[6]);
            XSec[1] = _app.CreateArcElementByPoints(pLeftRightCenterPt[11], pLeftRightCenterPt[10], pLeftRightCenterPt[9]);
            // Two half circles of the run opening, radius rundiameter/2 around the run port, both
            // starting at 90 degrees and sweeping 180 degrees in opposite directions.
            XSec[2] = _app.CreateArcElement(linePts[12], rundiameter / 2, rundiameter / 2, orient1, Angle.DegreesToRadians(90), Angle.DegreesToRadians(180));
            XSec[3] = _app.CreateArcElement(linePts[12], rundiameter / 2, rundiameter / 2, orient1, Angle.DegreesToRadians(90), -Angle.DegreesToRadians(180));
            // Only the saddle arcs are rotated by orient, with zero offset; the run arcs are not.
            _app.TranslateElement(XSec[0], orient, DPoint3d.FromXYZ(0, 0, 0));
            _app.TranslateElement(XSec[1], orient, DPoint3d.FromXYZ(0, 0, 0));
            // Each saddle-end arc is lofted to one half of the run opening, forming the two sides
            // of the tap.
            surface.AddLoftingSurface(XSec[0], XSec[2], (BMdGraphicsType)BMdElementType.Surface);
            surface.AddLoftingSurface(XSec[1], XSec[3], (BMdGraphicsType)BMdElementType.Surface);

            radian = Angle.DegreesToRadians(90);
            ang = Angle.FromRadians(radian);
            orient.InitRotation(2, ang);

            // The triangles get the same orient rotation and sit in the returned list ahead of the
            // surface.
            ElementHolder XsectionB = _app.CreateShapeElement(points1, 0);
            ElementHolder XsectionA = _app.CreateShapeElement(points2, 0);
            holderList.Add(XsectionB);
            holderList.Add(XsectionA);
            _app.TranslateElement(holderList, orient, DPoint3d.FromXYZ(0, 0, 0));

            // Extra wrap surface around the duct is added only when SADDLE_SIZE is above 0.001.
            if (saddlesize > .001)
            {
                DMatrix3d orient2 = new DMatrix3d();
                orient2.InitIdentity();
                // Turns the wrap length along the surface into an angle around the duct: a widened
                // duct of 20 with saddlesize 5 gives theta = 0.5 rad, about 28.6 degrees.
                double theta = 2 * saddlesize / ductdiameter;

                // Copies of the end arcs are shifted by saddlesize along x and lofted back to the
                // originals.
                XSec[4] = (ElementHolder)XSec[0].Clone();
                _app.TranslateElement(XSec[4], orient2, DPoint3d.FromXYZ(-1 * saddlesize, 0, 0));
                surface.AddLoftingSurface(XSec[0], XSec[4], (BMdGraphicsType)BMdElementType.Surface);
                XSec[5] = (ElementHolder)XSec[1].Clone();
                _app.TranslateElement(XSec[5], orient2, DPoint3d.FromXYZ(saddlesize, 0, 0));
                surface.AddLoftingSurface(XSec[1], XSec[5], (BMdGraphicsType)BMdElementType.Surface);

                // Point 12 is point 6 rotated by theta about the duct axis in XZ, and point 14 is
                // point 8 rotated by -theta, both at y = saddlelength/2 + saddlesize. Points 15
                // and 17 repeat them at y = -saddlelength/2 - saddlesize.
                pLeftRightCenterPt[12] = DPoint3d.FromXYZ(pLeftRightCenterPt[6].x * Math.Cos(theta) - pLeftRightCenterPt[6].z * Math.Sin(theta), pLeftRightCenterPt[6].y + saddlesize, pLeftRightCenterPt[6].z * Math.Cos(theta) + pLeftRightCenterPt[6].x * Math.Sin(theta));
                pLeftRightCenterPt[13] = DPoint3d.FromXYZ(pLeftRightCenterPt[7].x, pLeftRightCenterPt[12].y, pLeftRightCenterPt[7].z);
                pLeftRightCenterPt[14] = DPoint3d.FromXYZ(pLeftRightCenterPt[8].x * Math.Cos(theta * -1.0) - pLeftRightCenterPt[8].z * Math.Sin(theta * -1.0), pLeftRightCenterPt[12].y, pLeftRightCenterPt[8].z * Math.Cos(theta * -1.0) + pLeftRightCenterPt[8].x * Math.Sin(theta * -1.0));
                pLeftRightCenterPt[15] = DPoint3d.FromXYZ(pLeftRightCenterPt[12].x, pLeftRightCenterPt[9].y - saddlesize, pLeftRightCenterPt[12].z);
                pLeftRightCenterPt[16] = DPoint3d.FromXYZ(pLeftRightCenterPt[10].x, pLeftRightCenterPt[15].y, pLeftRightCenterPt[10].z);
                pLeftRightCenterPt[17] = DPoint3d.FromXYZ(pLeftRightCenterPt[14].x, pLeftRightCenterPt[15].y, pLeftRightCenterPt[14].z);

                DPoint3d[] pApp = new DPoint3d[3];
                // Each wrap arc is built from a tangent point, the duct-axis point at the same y
                // and the rotated point, then rotated by orient like the saddle arcs.
                pApp[0] = DPoint3d.FromXYZ(pLeftRightCenterPt[6].x, pLeftRightCenterPt[12].y, pLeftRightCenterPt[6].z);
                pApp[1] = DPoint3d.FromXYZ(pLeftRightCenterPt[0].x, pLeftRightCenterPt[12].y, pLeftRightCenterPt[0].z);
                pApp[2] = DPoint3d.FromXYZ(pLeftRightCenterPt[12].x, pLeftRightCenterPt[12].y, pLeftRightCenterPt[12].z);
                XSec[6] = _app.CreateArcElement(pApp[0], pApp[1], pApp[2]);

                radian = Angle.DegreesToRadians(90);
                ang = Angle.FromRadians(radian);
                orient.InitRotation(2, ang);
                _app.TranslateElement(XSec[6], orient, DPoint3d.FromXYZ(0, 0, 0));
                pApp[0] = DPoint3d.FromXYZ(pLeftRightCenterPt[8].x, pLeftRightCenterPt[14].y, pLeftRightCenterPt[8].z);
                pApp[2] = DPoint3d.FromXYZ(pLeftRightCenterPt[14].x, pLeftRightCenterPt[14].y, pLeftRightCenterPt[14].z);
                XSec[7] = _app.CreateArcElement(pApp[0], pApp[1], pApp[2]);
                _app.TranslateElement(XSec[7], orient, DPoint3d.FromXYZ(0, 0, 0));

                pApp[0] = DPoint3d.FromXYZ(pLeftRightCenterPt[9].x, pLeftRightCenterPt[15].y, pLeftRightCenterPt[9].z);
                pApp[1] = DPoint3d.FromXYZ(pLeftRightCenterPt[0].x, pLeftRightCenterPt[15].y, pLeftRightCenterPt[0].z);
                pApp[2] = DPoint3d.FromXYZ(pLeftRightCenterPt[15].x, pLeftRightCenterPt[15].y, pLeftRightCenterPt[15].z);
                XSec[8] = _app.CreateArcElement(pApp[0], pApp[1], pApp[2]);
                _app.TranslateElement(XSec[8], orient, DPoint3d.FromXYZ(0, 0, 0));

                pApp[0] = DPoint3d.FromXYZ(pLeftRightCenterPt[11].x, pLeftRightCenterPt[17].y, pLeftRightCenterPt[11].z);
                pApp[2] = DPoint3d.FromXYZ(pLeftRightCenterPt[17].x, pLeftRightCenterPt[17].y, pLeftRightCenterPt[17].z);
                XSec[9] = _app.CreateArcElement(pApp[0], pApp[1], pApp[2]);
                _app.TranslateElement(XSec[9], orient, DPoint3d.FromXYZ(0, 0, 0));

                // Lofting each near-end wrap arc to its far-end partner gives the strips that run
                // along the duct on either side.
                surface.AddLoftingSurface(XSec[6], XSec[8], (BMdGraphicsType)BMdElementType.Surface);
                surface.AddLoftingSurface(XSec[7], XSec[9], (BMdGraphicsType)BMdElementType.Surface);
            }
            // The gathered surface is created only after all lofts are added, and its area feeds
            // CalculateOutsideSurfaceArea.
            holderList.Add(surface.Create());
            CalculateOutsideSurfaceArea(surface.SurfaceArea);

            // This tags the two triangle shapes as well as the surface.
            SetTypeAndSymbology(ref holderList, (BMdGraphicsType)BMdElementType.Surface);

            // End preps and the centerline are built only on the normal pass.
            if (!creatingInsulation)
                holderList.AddRange(CreateHvacEndPreps());

            if (!creatingInsulation)
                holderList.AddRange(CreateCenterLine());

            // Insulation comes last because CreateInsulation enlarges the diameter fields in place
            // and clears the thickness afterwards.
            if (!creatingInsulation && _insulationThickness != 0.0)
                holderList.AddRange(CreateInsulation());

            return holderList;
        }
    }
}
