/*
 * Builds a round HVAC wye fitting with one main port and two bent outlets. setFittingDefaults
 * reads the fitting's EC properties, clamps them and writes any corrected value back. Setup then
 * places the three ports from those values, and Create3DElements sweeps the two radius bends and
 * any straight extensions into one gathered element. Run1 bends upward around a centre at
 * (0,0,radius), and the branch bends downward around (0,0,offset-radius); both leave the main
 * port, which sits at the origin facing -X. Create3DElements calls Setup first, then moves the run
 * ports to the ends of any straights before CreateInsulation and CreateCenterLine run, so those
 * two depend on that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;
using Bentley.MicroStation;
using Bentley.Building.Mechanical;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
	public class RoundWye1: HvacComponent
	{
        #region Private Fields
        private bool m_initialized = false;

        /// <summary>
        /// Outlet angles in degrees; setFittingDefaults clamps each to the range 5 to 90 before any
        /// geometry uses them.
        /// </summary>
        private Double m_angle1;
        private Double m_angle2;

        /// <summary>
        /// Signed Z offset of the branch centreline from the main centreline, kept within plus or
        /// minus half the difference of the main and branch diameters, so it is 0 when they are
        /// equal.
        /// </summary>
        private double m_centerLine_Offset;
        /// <summary>
        /// Straight lengths added past the run and branch bends; zero adds no straight, and
        /// setFittingDefaults may raise either to a computed minimum.
        /// </summary>
        private double m_CTR_M_R1;
        private double m_CTR_M_R2;
        private Double m_main_Diameter;
        /// <summary>
        /// Centreline bend radius shared by both outlets; setFittingDefaults keeps it above half
        /// the main diameter.
        /// </summary>
        private double m_radius;
        /// <summary>
        /// Run1 diameter is forced to equal the main diameter, while the branch diameter lies
        /// between 1 and the main diameter.
        /// </summary>
        private Double m_run1_Diameter;
        private Double m_run2_Diameter;
        #endregion

        #region Protected Fields

        /// <summary>
        /// Setup rebinds these to the entries of _ports, so they follow whatever list the base
        /// class holds after its own setup.
        /// </summary>
        protected RoundGasPort mainPort;
        protected RoundGasPort runPort1;
        protected RoundGasPort runPort2;
	    #endregion

        #region Public methods and events
        public RoundWye1()
        {
            // Ports are added in main, run, branch order; Setup and Create3DElements read them
            // back by index 0, 1 and 2, so this order must not change.
            _discipline = 0;

            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            runPort1 = new RoundGasPort();
            runPort1.ID = 2;
            runPort1.Name = "RUN_PORT";

            runPort2 = new RoundGasPort();
            runPort2.ID = 3;
            runPort2.Name = "BRANCH_PORT";

            _ports.Add(mainPort);
            _ports.Add(runPort1);
            _ports.Add(runPort2);
        }

        public override void Setup()
        {
            if(!m_initialized)
            {
                m_initialized = true;
            }

            // The ports are re-read from _ports after base.Setup, so the list the base leaves in
            // place is the one positioned below; the run ports are rebound only when exactly three
            // entries exist.
            base.Setup();

            mainPort = _ports[0] as RoundGasPort;

            if (_ports.Count == 3)
            {
                runPort1 = _ports[1] as RoundGasPort;
                runPort2 = _ports[2] as RoundGasPort;
            }

            // Defaults must be loaded before any port is positioned, since every location below
            // uses the clamped angles, radius and offset.
            setFittingDefaults();

            if (mainPort != null)
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Diameter = m_main_Diameter;
            }

            //calc run1 Location
            double deg = m_angle1 * Math.PI / 180;
            double cosDeg = Math.Cos(deg);
            double sinDeg = Math.Sin(deg);

            // Run1 lies on a circle of the bend radius centred at (0,0,radius): with radius 10 and
            // angle 45, X = 7.07 and Z = 10 - 7.07 = 2.93, and the outward direction is (0.707, 0,
            // 0.707).
            double X;
            double Z;

            X = m_radius * Math.Sin(deg);
            Z = m_radius - m_radius * Math.Cos(deg);

            if (runPort1 != null)
            {
                runPort1.Location = DPoint3d.FromXYZ(X, 0, Z);
                runPort1.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort1.Direction = DVector3d.FromXYZ(cosDeg, 0, sinDeg);
                runPort1.Diameter = m_run1_Diameter;
            }

            // The branch mirrors run1 downward about the centre (0,0,offset-radius), so its Z
            // falls by radius times (1 - cos) below the offset and its direction has a negative Z
            // part.
            deg = m_angle2 * Math.PI / 180;
            cosDeg = Math.Cos(deg);
            sinDeg = Math.Sin(deg);

            X = m_radius * Math.Sin(deg);
            Z = -m_radius + m_radius * Math.Cos(deg) + m_centerLine_Offset;

            if (runPort2 != null)
            {
                runPort2.Location = DPoint3d.FromXYZ(X, 0, Z);
                runPort2.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort2.Direction = DVector3d.FromXYZ(cosDeg, 0, -sinDeg);
                runPort2.Diameter = m_run2_Diameter;
            }

            //placement points
            _placementPoints.Clear();

            // Placement points are rebuilt from an empty list on each call, one per non-null port
            // and each flagged as a port, so repeated Setup calls do not pile up duplicates.
            if (mainPort != null)
            {
                PlacementPoint pointMain = new PlacementPoint(mainPort);
                pointMain.IsPort = true;
                _placementPoints.Add(pointMain);
            }
            if (runPort1 != null)
            {
                PlacementPoint pointRun1 = new PlacementPoint(runPort1);
                pointRun1.IsPort = true;
                _placementPoints.Add(pointRun1);
            }
            if (runPort2 != null)
            {
                PlacementPoint pointRun2 = new PlacementPoint(runPort2);
                pointRun2.IsPort = true;
                _placementPoints.Add(pointRun2);
            }
        }

        public override List<ElementHolder> Create3DElements()
        {
            // surfaceArea is reset because the geometry is rebuilt here and
            // CalculateOutsideSurfaceArea is then given the new gathered element's area.
            surfaceArea = 0;

            List<ElementHolder> elemlist = new List<ElementHolder>();

            // Setup reloads and clamps the properties and puts the run ports back at their bend
            // ends, undoing any straight-section shift left by an earlier call.
            Setup();

            BMechEndData mEnd = new BMechEndData();

            // The main cross-section is a square with side equal to the main diameter, passed as a
            // rectangular end.
            mEnd.Depth = m_main_Diameter;
            mEnd.Width = m_main_Diameter;
            mEnd.Shape = BMdEndShape.Rectangular;

            // locationRun1 is the point at radius minus half the main diameter, swept by angle1,
            // with Z measured up from the radius; it is used only as the save point of the first
            // body.
            double XHold = m_radius - (m_main_Diameter * 0.5);
            double X = XHold * Math.Sin(Angle.DegreesToRadians(m_angle1));
            double Z = m_radius + XHold * Math.Cos(Angle.DegreesToRadians(m_angle1));

            DPoint3d locationRun1 = DPoint3d.FromXYZ(X, 0, Z);

            Bentley.Building.Mechanical.Components.BMGatheredElement gather = _app.CreateGatheredElement();

            gather.isHVAC = true;

            gather.Cursor.Initialize();
            gather.Cursor.Location = DPoint3d.Zero;

            DPoint3d AxisOfRot = DPoint3d.FromXYZ(0, 1, 0);
            // The run bend takes the negated angle1 and the branch bend later takes the positive
            // angle2, matching their opposite turns in Setup.
            gather.AddRadiusBend(mEnd, m_radius, -m_angle1, AxisOfRot, BMdComponentType.OffsetTakeoff, BMdGraphicsType.NonSmartGeometry);

            gather.SaveBodySet(locationRun1, 0);

            //end conection points

            XHold = (m_radius - m_run2_Diameter * 0.5) * Math.Sin(Angle.DegreesToRadians(m_angle2));
            // dist and distOutside measure from the run bend centre (0,0,radius) to the inner and
            // outer edge points of the branch bend end, at radius minus and plus half the branch
            // diameter around the branch centre.
            Z = m_centerLine_Offset - m_radius + (m_radius - m_run2_Diameter * 0.5) * Math.Cos(Angle.DegreesToRadians(m_angle2));
            double xDist_sqr = XHold * XHold;
            double zDist_sqr = (m_radius - Z) * (m_radius - Z);
            double dist = Math.Sqrt(xDist_sqr + zDist_sqr);

            XHold = (m_radius + m_run2_Diameter * 0.5) * Math.Sin(Angle.DegreesToRadians(m_angle2));
            Z = m_centerLine_Offset - m_radius + (m_radius + m_run2_Diameter * 0.5) * Math.Cos(Angle.DegreesToRadians(m_angle2));
            xDist_sqr = XHold * XHold;
            zDist_sqr = (m_radius - Z) * (m_radius - Z);
            double distOutside = Math.Sqrt(xDist_sqr + zDist_sqr);

            Bentley.Building.Mechanical.Components.BMechEndData mEnd2 = new Bentley.Building.Mechanical.Components.BMechEndData();
            mEnd2.Depth = m_run2_Diameter;
            mEnd2.Width = m_run2_Diameter;
            mEnd2.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.Rectangular;

            gather.Cursor.Initialize();
            // The branch bend starts on the branch centreline at the main face, (0,0,offset).
            gather.Cursor.Location = DPoint3d.FromXYZ(0, 0, m_centerLine_Offset);

            // The branch bend is drawn only when one of those edge points lies beyond the run
            // bend's outer surface, radius plus half the main diameter. Example: radius 10, both
            // diameters 10, offset 0 and angle2 45 give an inner point (3.54, -6.46), so dist is
            // 16.84, which is more than 15, and the bend is added.
            if (dist > (m_radius + m_main_Diameter * 0.5) || distOutside > (m_radius + m_main_Diameter * 0.5))
            {
                // The saved location is the inner edge point when that point is outside the run
                // bend, otherwise the outer edge point.
                if (dist > (m_radius + m_main_Diameter * 0.5))
                {
                    XHold = m_radius - (m_run2_Diameter * 0.5);
                    X = XHold * Math.Sin(Angle.DegreesToRadians(m_angle2));
                    Z = m_centerLine_Offset - m_radius + XHold * Math.Cos(Angle.DegreesToRadians(m_angle2));
                }
                else
                {
                    XHold = m_radius + m_run2_Diameter * 0.5;
                    X = XHold * Math.Sin(Angle.DegreesToRadians(m_angle2));
                    Z = m_centerLine_Offset - m_radius + XHold * Math.Cos(Angle.DegreesToRadians(m_angle2));
                }

                DPoint3d locationRun2 = DPoint3d.FromXYZ(X, 0, Z);

                AxisOfRot = DPoint3d.FromXYZ(0, 1, 0);
                gather.AddRadiusBend(mEnd2, m_radius, m_angle2, AxisOfRot, BMdComponentType.OffsetTakeoff, BMdGraphicsType.NonSmartGeometry);

                gather.SaveBodySet(locationRun2, 0);
            }

            // A straight of length m_CTR_M_R1 is appended at the run bend end, aligned by rotating
            // the cursor by the bend angle. runPort1 is then moved to the straight's far end, so
            // the centreline drawn later ends there.
            if(m_CTR_M_R1 > 0)
            {
                //add stright section a R1
                gather.Cursor.Initialize();
                // _ports[1] still holds the bend-end location Setup gave it, since this is the
                // first time the port moves in this call.
                gather.Cursor.Location = this._ports[1].Location;

                gather.Cursor.Rotate(BMdCursorDirection.XAxis, Angle.DegreesToRadians(-m_angle1));

                gather.AddSurface(mEnd, mEnd, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.NonSmartGeometry, BMdComponentType.OffsetTakeoff, m_CTR_M_R1);

                runPort1.Location = gather.Cursor.Location;

                gather.SaveBodySet(gather.Cursor.Location, 0);
            }

            // Same as the run straight, using the branch end, the positive angle2 and the branch
            // cross-section.
            if (m_CTR_M_R2 > 0)
            {
                //add stright section a R2
                gather.Cursor.Initialize();
                gather.Cursor.Location = _ports[2].Location;

                gather.Cursor.Rotate(BMdCursorDirection.XAxis, Angle.DegreesToRadians(m_angle2));

                gather.AddSurface(mEnd2, mEnd2, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.NonSmartGeometry, BMdComponentType.OffsetTakeoff, m_CTR_M_R2);

                gather.SaveBodySet(gather.Cursor.Location, 0);

                runPort2.Location = gather.Cursor.Location;
            }

            // All bodies saved above become one element, whose surface area is passed to
            // CalculateOutsideSurfaceArea.
            elemlist.Add(gather.Create());

            CalculateOutsideSurfaceArea(gather.SurfaceArea);

            SetTypeAndSymbology(ref elemlist, BMdGraphicsType.NonSmartGeometry);

            //insulation
            if (_insulationThickness != 0.0)
            {
                // Insulation is built only for a nonzero thickness, after the ports were moved, so
                // it recomputes its straight starts from the bend geometry instead of from the
                // ports.
                List<ElementHolder> elemlist2 = CreateInsulation();

                if (elemlist2 != null)
                {
                    elemlist.AddRange(elemlist2);
                }
            }

            // End preps and centrelines come last, after the run ports have reached their final
            // positions.
            elemlist.AddRange(CreateHvacEndPreps()); //Adds end preps

            elemlist.AddRange(CreateCenterLine());

            return elemlist;
        }

        /// <summary>
        /// Repeats the body geometry of Create3DElements with each square end grown by twice the
        /// insulation thickness; main diameter 10 with thickness 1 gives a 12 by 12 end. The bend
        /// radius and the reach test stay the same. It does not call Setup, so the fields from the
        /// latest Setup must already be loaded.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elemlist = new List<ElementHolder>();

            BMechEndData mEnd = new BMechEndData();

            mEnd.Depth = m_main_Diameter + _insulationThickness * 2;
            mEnd.Width = m_main_Diameter + _insulationThickness * 2;
            mEnd.Shape = BMdEndShape.Rectangular;

            BMechEndData mEnd2 = new BMechEndData();

            mEnd2.Depth = m_run2_Diameter + _insulationThickness * 2;
            mEnd2.Width = m_run2_Diameter + _insulationThickness * 2;
            mEnd2.Shape = BMdEndShape.Rectangular;

            double XHold = m_radius - (m_main_Diameter * 0.5);
            double X = XHold * Math.Sin(Angle.DegreesToRadians(m_angle1));
            double Z = m_radius + XHold * Math.Cos(Angle.DegreesToRadians(m_angle1));

            DPoint3d locationRun1 = DPoint3d.FromXYZ(X, 0, Z);

            Bentley.Building.Mechanical.Components.BMGatheredElement gather = _app.CreateGatheredElement();

            gather.Cursor.Initialize();
            gather.Cursor.Location = DPoint3d.Zero;

            DPoint3d AxisOfRot = DPoint3d.FromXYZ(0, 1, 0);
            gather.AddRadiusBend(mEnd, m_radius, -m_angle1, AxisOfRot, BMdComponentType.OffsetTakeoff, BMdGraphicsType.NonSmartGeometry);

            gather.SaveBodySet(locationRun1, 0);

            //end conection points

            XHold = (m_radius - m_run2_Diameter * 0.5) * Math.Sin(Angle.DegreesToRadians(m_angle2));
            Z = m_centerLine_Offset - m_radius + (m_radius - m_run2_Diameter * 0.5) * Math.Cos(Angle.DegreesToRadians(m_angle2));
            double xDist_sqr = XHold * XHold;
            double zDist_sqr = (m_radius - Z) * (m_radius - Z);
            double dist = Math.Sqrt(xDist_sqr + zDist_sqr);

            XHold = (m_radius + m_run2_Diameter * 0.5) * Math.Sin(Angle.DegreesToRadians(m_angle2));
            Z = m_centerLine_Offset - m_radius + (m_radius + m_run2_Diameter * 0.5) * Math.Cos(Angle.DegreesToRadians(m_angle2));
            xDist_sqr = XHold * XHold;
            zDist_sqr = (m_radius - Z) * (m_radius - Z);
            double distOutside = Math.Sqrt(xDist_sqr + zDist_sqr);

            gather.Cursor.Initialize();
            gather.Cursor.Location = DPoint3d.FromXYZ(0, 0, m_centerLine_Offset);

            if (dist > (m_radius + m_main_Diameter * 0.5) || distOutside > (m_radius + m_main_Diameter * 0.5))
            {
                if (dist > (m_radius + m_main_Diameter * 0.5))
                {
                    XHold = m_radius - (m_run2_Diameter * 0.5);
                    X = XHold * Math.Sin(Angle.DegreesToRadians(m_angle2));
                    Z = m_centerLine_Offset - m_radius + XHold * Math.Cos(Angle.DegreesToRadians(m_angle2));
                }
                else
                {
                    XHold = m_radius + m_run2_Diameter * 0.5;
                    X = XHold * Math.Sin(Angle.DegreesToRadians(m_angle2));
                    Z = m_centerLine_Offset - m_radius + XHold * Math.Cos(Angle.DegreesToRadians(m_angle2));
                }

                DPoint3d locationRun2 = DPoint3d.FromXYZ(X, 0, Z);

                AxisOfRot = DPoint3d.FromXYZ(0, 1, 0);
                gather.AddRadiusBend(mEnd2, m_radius, m_angle2, AxisOfRot, BMdComponentType.OffsetTakeoff, BMdGraphicsType.NonSmartGeometry);

                gather.SaveBodySet(locationRun2, 0);
            }


            if (m_CTR_M_R1 > 0)
            {
                //add stright section a R1
                gather.Cursor.Initialize();
                // The straight starts at the run bend end computed from angle1, not at runPort1,
                // because Create3DElements has already moved that port to the straight's end; the
                // port is then set to that same far end again.
                gather.Cursor.Location = DPoint3d.FromXYZ(m_radius * Math.Sin(Angle.DegreesToRadians(m_angle1)), 0, m_radius - m_radius * Math.Cos(Angle.DegreesToRadians(m_angle1)));

                gather.Cursor.Rotate(BMdCursorDirection.XAxis, Angle.DegreesToRadians(-m_angle1));

                gather.AddSurface(mEnd, mEnd, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.NonSmartGeometry, BMdComponentType.OffsetTakeoff, m_CTR_M_R1);

                runPort1.Location = gather.Cursor.Location;

                gather.SaveBodySet(gather.Cursor.Location, 0);
            }

            if (m_CTR_M_R2 > 0)
            {
                //add stright section a R2
                gather.Cursor.Initialize();
                // The branch straight likewise starts at the branch bend end computed from angle2
                // and the offset.
                gather.Cursor.Location = DPoint3d.FromXYZ(m_radius * Math.Sin(Angle.DegreesToRadians(m_angle2)), 0, m_centerLine_Offset - m_radius + m_radius * Math.Cos(Angle.DegreesToRadians(m_angle2)));

                gather.Cursor.Rotate(BMdCursorDirection.XAxis, Angle.DegreesToRadians(m_angle2));

                gather.AddSurface(mEnd2, mEnd2, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.NonSmartGeometry, BMdComponentType.OffsetTakeoff, m_CTR_M_R2);

                gather.SaveBodySet(gather.Cursor.Location, 0);

                runPort2.Location = gather.Cursor.Location;
            }

            elemlist.Add(gather.Create());

            if (elemlist != null)
            {
                SetTypeAndSymbology(ref elemlist, BMdGraphicsType.Insulation);
            }

            return elemlist;
        }

        /// <summary>
        /// Function to create centerlines
        /// </summary>
        /// <returns>List of ElementHolders</returns>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> elemlist = new List<ElementHolder>();

            //Main -> R1
            DPoint3d start;
            DPoint3d end;
            DPoint3d hold;
            DPoint3d hold2;

            // hold is the run bend centre, the main port raised by the radius, and is passed as
            // the middle point of the arc.
            start = mainPort.Location;
            hold = DPoint3d.FromXYZ(start.X, mainPort.Location.Y, mainPort.Location.Z + m_radius);

            //if in multiple question mode run straight through to run port
            if (m_CTR_M_R1 > 0)
            {
                // With a straight present, the arc stops at the bend end, using the same formula
                // as Setup's run port. A line then continues to runPort1, which Create3DElements
                // has moved to the straight's end. Without a straight, the arc goes directly to
                // the port.
                double X = m_radius * Math.Sin(Angle.DegreesToRadians(m_angle1));
                double Z = m_radius - m_radius * Math.Cos(Angle.DegreesToRadians(m_angle1));
                hold2 = DPoint3d.FromXYZ(X, 0, Z);

                elemlist.Add(_app.CreateArcElement(mainPort.Location, hold, hold2));
                
                elemlist.Add(_app.CreateLineElement(hold2, runPort1.Location));
            }
            else
            {
                elemlist.Add(_app.CreateArcElement(mainPort.Location, hold, runPort1.Location));
            }

            //Main -> R2
            start = mainPort.Location;
            // The branch centreline starts at the offset height (0,0,offset) and uses the branch
            // bend centre (0,0,offset-radius), the same centre Setup placed the branch port
            // around.
            start = DPoint3d.FromXYZ(start.X, 0, mainPort.Location.Z + m_centerLine_Offset);
            hold = mainPort.Location;
            hold = DPoint3d.FromXYZ(hold.X, mainPort.Location.Y, mainPort.Location.Z - m_radius + m_centerLine_Offset);

            //if in multiple question mode run straight through to run port
            if (m_CTR_M_R2 > 0)
            {
                double X = m_radius * Math.Sin(Angle.DegreesToRadians(m_angle2));
                double Z = m_centerLine_Offset - m_radius + (m_radius * Math.Cos(Angle.DegreesToRadians(m_angle2)));
                hold2 = DPoint3d.FromXYZ(X, 0, Z);

                elemlist.Add(_app.CreateArcElement(start, hold, hold2));
                elemlist.Add(_app.CreateLineElement(hold2, runPort2.Location));
            }
            else
            {
                elemlist.Add(_app.CreateArcElement(start, hold, runPort2.Location));
            }

            if (elemlist != null)
            {
                SetTypeAndSymbology(ref elemlist, BMdGraphicsType.Centerline);
            }

            //return element
            return elemlist;
        }

        /// <summary>
        /// Function to Set Fitting Defaults
        /// </summary>
        public void setFittingDefaults()
        {
            // Each property is read as an absolute value except CENTERLINE_OFFSET, which keeps its
            // sign. Any value clamped below is also written back to the EC object so the stored
            // properties match the geometry.
            double diameterMin = 1;
            double angleMax = 90.0;
            double angleMin = 5;
            double minDistance = 0;

            //Update properties from ECProperties
            m_angle1 = Math.Abs(_bmECObject.GetDoubleValue("ANGLE1"));
            m_angle2 = Math.Abs(_bmECObject.GetDoubleValue("ANGLE2"));
            m_centerLine_Offset = _bmECObject.GetDoubleValue("CENTERLINE_OFFSET");
            m_main_Diameter = Math.Abs(_bmECObject.GetDoubleValue("MAIN_DIAMETER"));
            m_radius = Math.Abs(_bmECObject.GetDoubleValue("RADIUS"));
            m_run1_Diameter = Math.Abs(_bmECObject.GetDoubleValue("RUN1_DIAMETER"));
            m_run2_Diameter = Math.Abs(_bmECObject.GetDoubleValue("RUN2_DIAMETER"));
            m_CTR_M_R1 = Math.Abs(_bmECObject.GetDoubleValue("DESIGN_LENGTH_MAIN_TO_RUN1"));
            m_CTR_M_R2 = Math.Abs(_bmECObject.GetDoubleValue("DESIGN_LENGTH_MAIN_TO_RUN2"));

            //angle must be limited to avoid problems with insulation
            if (m_angle1 < angleMin)
            {
                m_angle1 = angleMin;
                _bmECObject.SetDoubleValue("ANGLE1", m_angle1);
            }

            if (m_angle1 > angleMax)
            {
                m_angle1 = angleMax;
                _bmECObject.SetDoubleValue("ANGLE1", m_angle1);
            }

            //angle must be limited to avoid problems with insulation
            if (m_angle2 < angleMin)
            {
                m_angle2 = angleMin;
                _bmECObject.SetDoubleValue("ANGLE2", m_angle2);
            }

            if (m_angle2 > angleMax)
            {
                m_angle2 = angleMax;
                _bmECObject.SetDoubleValue("ANGLE2", m_angle2);
            }

            //check diameters
            if (m_main_Diameter < diameterMin)
            {
                m_main_Diameter = diameterMin;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
            }

            // Any difference forces run1 to the main diameter, so RUN1_DIAMETER never differs from
            // MAIN_DIAMETER after this call.
            if (Math.Abs(m_main_Diameter - m_run1_Diameter) > 0)
            {
                m_run1_Diameter = m_main_Diameter;
                _bmECObject.SetDoubleValue("RUN1_DIAMETER", m_run1_Diameter);
            }

            if (m_run2_Diameter < diameterMin)
            {
                m_run2_Diameter = diameterMin;
                _bmECObject.SetDoubleValue("RUN2_DIAMETER", m_run2_Diameter);
            }

            // This is checked after the minimum; because the main diameter is at least 1, a main
            // of 1 gives a branch of exactly 1.
            if (m_run2_Diameter > m_main_Diameter)
            {
                m_run2_Diameter = m_main_Diameter;
                _bmECObject.SetDoubleValue("RUN2_DIAMETER", m_run2_Diameter);
            }

            //Check CL Offset
            if (m_centerLine_Offset > ((m_main_Diameter - m_run2_Diameter) * 0.5))
            {
                // The offset is limited to half the diameter difference either way, which keeps
                // the branch within the main's profile: main 12 and branch 8 allow offsets from -2
                // to 2.
                m_centerLine_Offset = ((m_main_Diameter - m_run2_Diameter) * 0.5);
                _bmECObject.SetDoubleValue("CENTERLINE_OFFSET", m_centerLine_Offset);
            }

            if (m_centerLine_Offset < ((m_run2_Diameter - m_main_Diameter) * 0.5))
            {
                m_centerLine_Offset = ((m_run2_Diameter - m_main_Diameter) * 0.5);
                _bmECObject.SetDoubleValue("CENTERLINE_OFFSET", m_centerLine_Offset);
            }

            //check radius
            if (m_radius <= (m_main_Diameter * 0.5))
            {
                // A radius at or below half the main diameter is lifted just past it, so main 12
                // with radius 5 becomes 6.1.
                m_radius = m_main_Diameter * 0.5 + 0.1;
                _bmECObject.SetDoubleValue("RADIUS", m_radius);
            }

            // r1Dist and r2Dist are the bend radius plus half of each outlet's diameter, the outer
            // reach of each bend.
            double r1Dist = m_radius + (m_main_Diameter * 0.5);
            double r2Dist = m_radius + (m_run2_Diameter * 0.5);

            //pt 1 = 0,0
            double pt1_x = 0;
            // pt1 is the run bend centre and pt3 the branch bend centre, the same centres Setup
            // uses; pt2 and pt4 are derived from each bend's outer reach.
            double pt1_z = m_radius;

            //pt 2 = R1
            double pt2_x = r1Dist * Math.Sin(Angle.DegreesToRadians(m_angle1));
            double pt2_z = (r1Dist * Math.Cos(Angle.DegreesToRadians(m_angle1))) - r1Dist - (m_main_Diameter * 0.5);

            //pt 3 = 0,m_centerLine_Offset
            double pt3_x = 0;
            double pt3_z = m_centerLine_Offset - m_radius;

            //pt 4 = R2
            double pt4_x = r2Dist * Math.Sin(Angle.DegreesToRadians(m_angle2));
            double pt4_z = m_centerLine_Offset + (m_run2_Diameter * 0.5) + r2Dist - (r2Dist * Math.Cos(Angle.DegreesToRadians(m_angle2)));

            //check the CTR across the main
            double rX = pt2_x - pt3_x;
            double rZ = pt2_z - pt3_z;

            // The minimum run straight is the offset plus the branch reach, less the gap from pt2
            // to the branch centre plus 0.1. Example: diameters 10, offset 0, radius 10 and both
            // angles 5 give pt2 = (1.31, -5.06) and pt3 = (0, -10). The gap is 5.11 + 0.1 = 5.21,
            // so the minimum is 15 - 5.21 = 9.79.
            double distanceMain = Math.Sqrt((rX * rX) + (rZ * rZ)) + 0.1;

            minDistance = m_centerLine_Offset + r2Dist - distanceMain;

            // A negative minimum changes nothing, since the lengths were read as absolute values;
            // at 90 degrees with the same sizes the minimum is 15 - 18.13 = -3.13.
            if (m_CTR_M_R1 < minDistance)
            {
                m_CTR_M_R1 = minDistance;
                _bmECObject.SetDoubleValue("DESIGN_LENGTH_MAIN_TO_RUN1", m_CTR_M_R1);
            }

            //r2 dim
            rX = pt4_x - pt1_x;
            rZ = pt4_z - pt1_z;

            distanceMain = Math.Sqrt(rX * rX + rZ * rZ) + 0.1;

            // The branch minimum mirrors this: the run reach r1Dist less the gap from pt4 to the
            // run bend centre pt1, with the same 0.1 added to the gap.
            minDistance = r1Dist - distanceMain;
            if (m_CTR_M_R2 < minDistance)
            {
                m_CTR_M_R2 = minDistance;
                _bmECObject.SetDoubleValue("DESIGN_LENGTH_MAIN_TO_RUN2", m_CTR_M_R2);
            }
        }
        #endregion

    }
}
