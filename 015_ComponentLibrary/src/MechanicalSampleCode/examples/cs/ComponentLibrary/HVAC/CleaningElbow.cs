/*
 * Builds a round HVAC elbow with a straight cleaning stub that starts at the middle of the bend.
 * Setup reads the element's diameter, length, angle, radius ratio and side properties. It clamps
 * them through ValidateProperties, which writes each corrected value back to the property set,
 * then derives the bend radius and places the three ports and their placement points.
 * Create3DElements calls Setup first and then draws the duct bend and stub, the end preparations,
 * the centerline and, when the insulation thickness is nonzero, the insulation body. Every drawing
 * method therefore depends on the fields and port locations that Setup has just filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Defines a Generic Elbow with Cleaning port
    /// </summary>
    public class CleaningElbow : HvacComponent
    {
        private bool m_initialized;
        /// <summary>
        /// Working copies of the element's properties, re-read from the property set on each Setup
        /// call and then clamped.
        /// </summary>
        private double m_main_Diameter;
        private double m_run_Diameter;
        private double m_branch_Diameter;
        private double m_branch_Length;
        /// <summary>
        /// Bend radius of the duct centerline, derived in Setup from the main diameter and the
        /// radius-to-diameter ratio.
        /// </summary>
        private double m_radius;
        private double m_rad_To_Dia;
        /// <summary>
        /// Bend angle in degrees throughout this class; radians are computed locally where needed.
        /// </summary>
        private double m_angle;
        /// <summary>
        /// Normalized cleaning side in upper case with spaces turned into underscores; SIDE selects
        /// the sideways stub and any other value selects the outward stub.
        /// </summary>
        private string m_connecting_Side;

        // Declare Ports
        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;
        protected RoundGasPort branchPort;

        // constructor
        public CleaningElbow()
            : base()
        {
            _discipline = 0;

            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            branchPort = new RoundGasPort();
            branchPort.ID = 3;
            branchPort.Name = "BRANCH_PORT";

            // The order of adding matters: Setup reads the ports back by index 0, 1 and 2.
            _ports.Add(mainPort);
            _ports.Add(runPort);
            _ports.Add(branchPort);
        }

        /// <summary>
        /// Validates the Property for Cleaning Elbow
        /// </summary>
        public void ValidateProperties()
        {
            // The minimum diameter passes through HvacUtil.ConvertValue, as does the extra
            // branch-length allowance below, so both follow whatever conversion that helper
            // applies.
            double dia_min = HvacUtil.ConvertValue(1);
            double ang_min = 15;
            double ang_max = 90;

            // Angle must be at least ang_min degrees
            if (this.m_angle < ang_min)
            {
                // The angle is clamped into 15 to 90 degrees, and the corrected value is also
                // written to ANGLE so the stored property matches the geometry.
                this.m_angle = ang_min;
                _bmECObject.SetDoubleValue("ANGLE", this.m_angle);
            }
            // Angle must not be greater than 90 deg
            else if (this.m_angle > ang_max)
            {
                this.m_angle = ang_max;
                _bmECObject.SetDoubleValue("ANGLE", this.m_angle);
            }

            if (m_main_Diameter < dia_min)
            {
                m_main_Diameter = dia_min;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
            }

            // The run end always takes the main diameter, so the bend keeps one section from end
            // to end.
            if (m_run_Diameter != m_main_Diameter)
            {
                m_run_Diameter = m_main_Diameter;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
            }

            // The branch diameter is capped at the run diameter first and then raised to the
            // minimum; since the run diameter already equals a main diameter of at least the
            // minimum, both bounds can hold together.
            if (m_branch_Diameter > m_run_Diameter)
            {
                m_branch_Diameter = m_run_Diameter;
                _bmECObject.SetDoubleValue("BRANCH_DIAMETER", m_branch_Diameter);
            }

            if (m_branch_Diameter < dia_min)
            {
                m_branch_Diameter = dia_min;
                _bmECObject.SetDoubleValue("BRANCH_DIAMETER", m_branch_Diameter);
            }

            // The branch must reach past the outer wall: half the main diameter plus insulation
            // plus ConvertValue(0.5). With main 10, insulation 1 and ConvertValue(0.5) returning
            // 0.5, a length of 4 is raised to 6.5.
            if (m_branch_Length < (m_main_Diameter * 0.5) + _insulationThickness + HvacUtil.ConvertValue(0.5))
            {
                m_branch_Length = m_main_Diameter * 0.5 + _insulationThickness + HvacUtil.ConvertValue(0.5);
                _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);
            }

            //validation
            if (m_rad_To_Dia < 1)
            {
                // The radius-to-diameter ratio is held between 1 and 6.
                m_rad_To_Dia = 1;
                _bmECObject.SetDoubleValue("RADIUS_TO_DIAMETER", m_rad_To_Dia);
            }
            if (m_rad_To_Dia > 6)
            {
                m_rad_To_Dia = 6;
                _bmECObject.SetDoubleValue("RADIUS_TO_DIAMETER", m_rad_To_Dia);
            }

        }

        public override void Setup()
        {
            if (!m_initialized)
            {
                m_initialized = true;
            }

            base.Setup();
            // Ports are re-read from _ports by position, with the run and branch lookups guarded
            // by the list count; a port that is not a RoundGasPort becomes null here and its
            // placement below is skipped.
            mainPort = _ports[0] as RoundGasPort;
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as RoundGasPort;
            }
            if (_ports.Count > 2)
            {
                branchPort = _ports[2] as RoundGasPort;
            }
            m_main_Diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            m_run_Diameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            m_branch_Diameter = _bmECObject.GetDoubleValue("BRANCH_DIAMETER");
            m_branch_Length = _bmECObject.GetDoubleValue("BRANCH_LENGTH");
            m_angle = _bmECObject.GetDoubleValue("ANGLE");
            m_rad_To_Dia = _bmECObject.GetDoubleValue("RADIUS_TO_DIAMETER");
            // An empty CLEANING_SIDE falls back to SIDE; a value such as "top side" becomes
            // TOP_SIDE and takes the outward layout.
            m_connecting_Side = GetPropertyAsString("CLEANING_SIDE", false);
            if (m_connecting_Side == "")
            {
                m_connecting_Side = "SIDE";
            }
            m_connecting_Side = m_connecting_Side.ToUpper();
            if (m_connecting_Side.Contains(" "))
            {
                m_connecting_Side = m_connecting_Side.Replace(" ", "_");
            }

            // Validation runs before the radius is derived, so the radius uses the clamped
            // diameter and ratio.
            ValidateProperties();

            string type = GetPropertyAsString("COMPONENT_TYPE", false);
            type = type.ToLower();

            // Doublewall types bend around the outside of the insulation: main 10, insulation 1
            // and ratio 1.5 give radius 18 instead of 15.
            if (type.Contains("doublewall"))
            {
                m_radius = (m_main_Diameter + 2 * _insulationThickness) * m_rad_To_Dia;
            }
            else
            {
                m_radius = m_main_Diameter * m_rad_To_Dia;
            }

            //Set radius as a property
            _bmECObject.SetDoubleValue("RADIUS", m_radius);


            double angleLimit;
            // The minimum angle is twice the arcsine of the stub's half width over the radius for
            // SIDE, or over the radius out to the outer wall otherwise. With radius 10, branch
            // diameter 4 and no insulation, asin(0.2) is about 11.54 degrees, so the limit is
            // about 23.07 and an angle of 15 becomes Math.Round(23.079, 2) = 23.08.
            double braOffset = m_branch_Diameter * 0.5 + _insulationThickness;

            if (m_connecting_Side.Equals("SIDE"))
            {
                angleLimit = (Math.Asin(braOffset / m_radius)) * 180 / Math.PI * 2;
            }
            else
            {
                angleLimit = (Math.Asin(braOffset / (m_radius + m_main_Diameter * 0.5 + _insulationThickness))) * 180 / Math.PI * 2;
            }

            if (m_angle <= angleLimit)
            {
                // Adding 0.005 before rounding to two decimals keeps the stored angle at or above
                // the limit rather than rounding it below.
                m_angle = Math.Round(angleLimit + 0.005, 2);
                _bmECObject.SetDoubleValue("ANGLE", m_angle);
            }

            DVector3d oriVector = DVector3d.FromXYZ(0, 0, 1);

            if (mainPort != null)
            {
                // The main port sits at the origin, facing along -X, with +Z as its orientation.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = oriVector;
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Diameter = m_main_Diameter;
            }

            if (runPort != null)
            {
                // The cursor turns by the negative bend angle about its second axis; its first
                // column becomes the run direction and its third column the run orientation. The
                // local named radius holds the angle in radians.
                BMCursor newcursor = new BMCursor();
                double radius = m_angle * Math.PI / 180;
                newcursor.Rotate(BMdCursorDirection.kAxis2, -radius);

                DVector3d x_axis = newcursor.Orientation.GetColumn(0);
                oriVector = newcursor.Orientation.GetColumn(2);

                oriVector.NormalizeInPlace();
                x_axis.NormalizeInPlace();

                // The run port lies on the arc around the centre (0, 0, radius): for radius 10 and
                // angle 90 it is at (10, 0, 10).
                runPort.Location = DPoint3d.FromXYZ(m_radius * Math.Sin(radius), 0, m_radius - m_radius * Math.Cos(radius));
                runPort.Orientation = oriVector;
                runPort.Direction = x_axis;
                runPort.Diameter = m_run_Diameter;
            }

            if (branchPort != null)
            {
                DVector3d x_axis = DVector3d.FromXYZ(0, -1, 0);
                if (m_connecting_Side.Equals("SIDE"))
                {
                    // In the SIDE layout the port is the arc midpoint (radius·sin(angle/2), 0,
                    // radius − radius·cos(angle/2)) shifted by the branch length along -Y, facing
                    // -Y with +Z orientation.
                    DPoint3d branch_Geometry = DPoint3d.FromXYZ(0, -m_branch_Length, m_radius);
                    double branch_Angle = m_angle * Math.PI / 180 / 2;

                    branch_Geometry.X = m_radius * Math.Sin(branch_Angle);
                    branch_Geometry.Z = branch_Geometry.Z - m_radius * Math.Cos(branch_Angle);

                    branchPort.Location = branch_Geometry;
                    oriVector = DVector3d.FromXYZ(0, 0, 1);
                }
                else
                {
                    BMCursor newcursor = new BMCursor();
                    // In the other layouts the cursor turns by 90 degrees minus half the angle
                    // about its second axis, so the stub faces away from the bend centre.
                    double radius = Math.PI / 2 - m_angle * Math.PI / 180 / 2;
                    newcursor.Rotate(BMdCursorDirection.kAxis2, radius);

                    x_axis = newcursor.Orientation.GetColumn(0);
                    oriVector = newcursor.Orientation.GetColumn(2);

                    oriVector.NormalizeInPlace();
                    x_axis.NormalizeInPlace();

                    radius = m_angle * Math.PI / 180 / 2;
                    DPoint3d branch_Geometry = DPoint3d.FromXYZ(0, 0, m_radius);
                    branch_Geometry.X = m_radius * Math.Sin(radius);
                    branch_Geometry.Z = branch_Geometry.Z - m_radius * Math.Cos(radius);
                    // The port is the arc midpoint pushed out by the branch length along
                    // (sin(angle/2), 0, −cos(angle/2)); radius 10, angle 90 and length 8 give
                    // about (12.73, 0, −2.73).
                    branch_Geometry.X = branch_Geometry.X + m_branch_Length * Math.Sin(radius);
                    branch_Geometry.Z = branch_Geometry.Z - m_branch_Length * Math.Cos(radius);

                    branchPort.Location = branch_Geometry;
                }
                branchPort.Orientation = oriVector;
                branchPort.Direction = x_axis;
                branchPort.Diameter = m_branch_Diameter;
            }

            // Each port in _ports gets a placement point flagged as a port.
            foreach (RoundGasPort port in _ports)
            {
                PlacementPoint plPt = new PlacementPoint(port);
                plPt.IsPort = true;
                _placementPoints.Add(plPt);
            }

        }

        /// <summary>
        /// Returns an arc through the main and run port locations, with the point one radius above
        /// the main port passed as the middle argument, and a line from the arc midpoint to the
        /// branch port. It reads port locations, so Setup must have run first.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> cl_elements = new List<ElementHolder>();
            DPoint3d midPoint;
            DPoint3d xyz = mainPort.Location;

            midPoint = DPoint3d.FromXYZ(xyz.X, mainPort.Location.Y, mainPort.Location.Z + m_radius);
            cl_elements.Add(_app.CreateArcElement(mainPort.Location, midPoint, runPort.Location));

            // Half the bend angle in radians locates the arc midpoint, the same point where the
            // stub starts.
            double ang = this.m_angle * Math.PI / 180 / 2;

            midPoint.X = m_radius * Math.Sin(ang);
            midPoint.Y = 0;
            midPoint.Z = m_radius - m_radius * Math.Cos(ang);

            cl_elements.Add(_app.CreateLineElement(midPoint, branchPort.Location));

            if (cl_elements != null)
            {
                SetTypeAndSymbology(ref cl_elements, BMdGraphicsType.kCenterLine);
            }
            return cl_elements;

        }
        /// <summary>
        /// Draws the insulation as one gathered element: a bend with an outside diameter of main
        /// plus twice the insulation, then a stub of branch diameter plus twice the insulation from
        /// the arc midpoint, using the same two layouts as Create3DElements.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> insulationelements = new List<ElementHolder>();
            //Draw the ducts
            BMechEndData insulMajor = new BMechEndData();
            insulMajor.Width = this.m_main_Diameter + 2 * this._insulationThickness;
            insulMajor.Depth = insulMajor.Width;
            insulMajor.Shape = BMdEndShape.kRound;
            BMGatheredElement insulationObject = _app.CreateGatheredElement();
            insulationObject.Cursor.Initialize();
            insulationObject.Cursor.Location = DPoint3d.Zero;
            insulationObject.AddRadiusBend(insulMajor, m_radius, m_angle, DPoint3d.FromXYZ(0, -1, 0), BMdComponentType.kDuct, BMdGraphicsType.kLinear);

            insulationObject.Cursor.Initialize();
            // The cursor is reset before the bend's body set is saved, with the save point moved
            // half the section width along the cursor's second axis.
            insulationObject.SaveBodySet(insulationObject.Cursor.TranslatePointByDirection(insulationObject.Cursor.Location, BMdCursorDirection.kAxis2, insulMajor.Width / 2), 0);

            DPoint3d midPoint = DPoint3d.Zero;

            double branch_Angle = this.m_angle * Math.PI / 180 / 2;
            midPoint.X = m_radius * Math.Sin(branch_Angle);
            midPoint.Y = 0;
            midPoint.Z = m_radius - m_radius * Math.Cos(branch_Angle);

            insulationObject.Cursor.Location = midPoint;

            // The stub section keeps the round shape and takes the branch width and depth.
            BMechEndData insulMinor = insulMajor;
            insulMinor.Width = this.m_branch_Diameter + 2 * this._insulationThickness;
            insulMinor.Depth = insulMinor.Width;

            if (m_connecting_Side.Equals("SIDE"))
            {
                // SIDE: the cursor turns -90 degrees about its first axis before the branch length
                // is extruded, and the body set is saved half the stub width above the cursor's
                // end position.
                insulationObject.Cursor.Rotate(BMdCursorDirection.kAxis1, Angle.DegreesToRadians(-90));
                insulationObject.AddSurface(insulMinor, insulMinor, DPoint3d.Zero, BMdGraphicsType.kLinear, BMdComponentType.kDuct, m_branch_Length);
                midPoint = insulationObject.Cursor.Location;
                midPoint.Z += insulMinor.Width * 0.5;
                insulationObject.SaveBodySet(midPoint, 0);
            }
            else
            {
                // Other layouts: the turn of 90 minus half the angle about the second axis is the
                // same rotation Setup uses for the outward branch port.
                insulationObject.Cursor.Rotate(BMdCursorDirection.kAxis2, Angle.DegreesToRadians(90 - this.m_angle * 0.5));
                insulationObject.AddSurface(insulMinor, insulMinor, DPoint3d.Zero, BMdGraphicsType.kLinear, BMdComponentType.kDuct, m_branch_Length);
                midPoint = insulationObject.Cursor.Location;
                midPoint.Y += insulMinor.Width * 0.5;
                insulationObject.SaveBodySet(midPoint, 0);
            }

            insulationelements.Add(insulationObject.Create());
            // The insulation's surface area goes to CalculateOutsideSurfaceArea, as the duct's
            // does in Create3DElements.
            CalculateOutsideSurfaceArea(insulationObject.SurfaceArea);
            if (insulationelements != null)
            {
                SetTypeAndSymbology(ref insulationelements, BMdGraphicsType.kInsulation);
            }
            return insulationelements;
        }
        public override List<ElementHolder> Create3DElements()
        {
            // Surface area is zeroed at the start of each build.
            this.surfaceArea = 0;
            List<ElementHolder> eh = new List<ElementHolder>();
            // Setup re-reads and clamps every property and places the ports; everything below,
            // including CreateCenterLine and CreateInsulation, uses the fields it sets.
            Setup();

            //Draw the ducts
            BMechEndData ductmajor = new BMechEndData();
            ductmajor.Width = this.m_main_Diameter;
            ductmajor.Depth = ductmajor.Width;
            ductmajor.Shape = BMdEndShape.kRound;
            BMGatheredElement ductObject = _app.CreateGatheredElement();
            ductObject.isHVAC = true;
            ductObject.Cursor.Initialize();
            ductObject.Cursor.Location = DPoint3d.Zero;
            ductObject.AddRadiusBend(ductmajor, m_radius, m_angle, DPoint3d.FromXYZ(0, -1, 0), BMdComponentType.kDuct, BMdGraphicsType.kLinear);

            ductObject.Cursor.Initialize();
            // The bend's body set is saved from a freshly reset cursor, offset half the duct width
            // along its second axis.
            ductObject.SaveBodySet(ductObject.Cursor.TranslatePointByDirection(ductObject.Cursor.Location, BMdCursorDirection.kAxis2, ductmajor.Width / 2), 0);

            DPoint3d midPoint = DPoint3d.Zero;

            double branch_Angle = this.m_angle * Math.PI / 180 / 2;
            midPoint.X = m_radius * Math.Sin(branch_Angle);
            midPoint.Y = 0;
            midPoint.Z = m_radius - m_radius * Math.Cos(branch_Angle);

            ductObject.Cursor.Location = midPoint;

            BMechEndData ductminor = ductmajor;
            ductminor.Width = this.m_branch_Diameter;
            ductminor.Depth = ductminor.Width;

            if (m_connecting_Side.Equals("SIDE"))
            {
                ductObject.Cursor.Rotate(BMdCursorDirection.kAxis1, Angle.DegreesToRadians(-90));
                ductObject.AddSurface(ductminor, ductminor, DPoint3d.Zero, BMdGraphicsType.kLinear, BMdComponentType.kDuct, m_branch_Length);
                midPoint = ductObject.Cursor.Location;
                midPoint.Z += ductminor.Width * 0.5;
                ductObject.SaveBodySet(midPoint, 0);
            }
            else
            {
                ductObject.Cursor.Rotate(BMdCursorDirection.kAxis2, Angle.DegreesToRadians(90 - this.m_angle * 0.5));
                ductObject.AddSurface(ductminor, ductminor, DPoint3d.Zero, BMdGraphicsType.kLinear, BMdComponentType.kDuct, m_branch_Length);
                midPoint = ductObject.Cursor.Location;
                midPoint.Y += ductminor.Width * 0.5;
                ductObject.SaveBodySet(midPoint, 0);
            }

            eh.Add(ductObject.Create());
            CalculateOutsideSurfaceArea(ductObject.SurfaceArea);

            SetTypeAndSymbology(ref eh, BMdGraphicsType.kLinear);

            // End preparations, the centerline and, for a nonzero insulation thickness, the
            // insulation elements are appended after the duct body.
            eh.AddRange(CreateHvacEndPreps());
            eh.AddRange(CreateCenterLine());
            if (this._insulationThickness != 0)
            {
                eh.AddRange(CreateInsulation());
            }
            return eh;
        }
    }
}
