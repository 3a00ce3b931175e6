/*
 * Models a round HVAC elbow built from straight mitred segments, with a third port branching off
 * partway round the bend. Setup reads the size, angle and cleaning-side properties from
 * _bmECObject and clamps them through ValidateProperties, which writes any changed value back. It
 * then derives the bend radius and segment angles and places the main, run and branch ports.
 * Create3DElements calls Setup first, builds the duct body from those fields, adds insulation when
 * a thickness is set, rotates the body into the port frame, and appends end preps and the centre
 * line. CreateInsulation and CreateCenterLine read the fields and port locations Setup leaves
 * behind, so Setup has to run before them.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Ports sit in the X–Z plane: the main port is at the origin facing −X, the bend turns about a
    /// centre at (0, 0, m_radius) toward +Z, and the run port is at the end of that arc.
    /// </summary>
    public class SegmentedCleaningElbow : HvacComponent
    {
        #region Class Members

        // Additional Private Members
        private bool m_initialized = false;
        //  Component Specific Members
        private double m_main_Diameter;
        /// <summary>
        /// Validation forces this equal to m_main_Diameter, so the body's diameter does not change
        /// from main to run.
        /// </summary>
        private double m_run_Diameter;
        private double m_branch_Diameter;
        private double m_branch_Length;
        /// <summary>
        /// Centre-line bend radius, set in Setup as the main diameter times m_rad_To_Dia; for
        /// double-wall types the diameter includes both insulation layers.
        /// </summary>
        private double m_radius;
        private double m_rad_To_Dia;
        private double m_angle;
        /// <summary>
        /// Turn at each mitre joint, m_angle / m_numberOfMitres; m_endSegment_Angle is half of it,
        /// the cut on each side of a joint.
        /// </summary>
        private double m_segment_Angle;
        private double m_endSegment_Angle;
        /// <summary>
        /// Count of mitre joints, fixed at 3 in Setup, so the body has two half-length end segments
        /// and two full segments between them.
        /// </summary>
        private int m_numberOfMitres;
        /// <summary>
        /// Set to zero in Setup, so every offset term in the drawing methods adds nothing.
        /// </summary>
        private double m_offset;
        /// <summary>
        /// Upper-cased cleaning side with spaces replaced by underscores; only the exact value SIDE
        /// takes the side-branch geometry, and anything else places the branch radially outside the
        /// bend.
        /// </summary>
        private string m_connecting_Side;
        // Component Ports
        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;
        protected RoundGasPort branchPort;
        #endregion

        /// <summary>
        /// Ports are added in the order main, run, branch; Setup reads them back by index 0, 1 and
        /// 2, so this order must stay.
        /// </summary>
        public SegmentedCleaningElbow()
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
            
            _ports.Add(mainPort);
            _ports.Add(runPort);
            _ports.Add(branchPort);
        }

        #region Additional Public Methods
        /// <summary>
        /// Clamps each property into range and writes only the changed ones back to _bmECObject.
        /// Order matters: the main diameter is floored before the run diameter copies it, and the
        /// branch diameter is capped at the run diameter before its minimum floor is applied. Setup
        /// raises the angle again afterwards if the branch would not fit, and that later value is
        /// not held to the 90-degree cap.
        /// </summary>
        public void ValidateProperties()
        {
            double minDiameter = HvacUtil.ConvertValue(1); // 1 inch;
            double minAngle = 15;
            double maxAngle = 90;

            // Angle  - Verify between acceptable values
            if (m_angle < minAngle)
            {
                m_angle = minAngle;
                _bmECObject.SetDoubleValue("ANGLE", m_angle);
            }
            else if (m_angle > maxAngle)
            {
                m_angle = maxAngle;
                _bmECObject.SetDoubleValue("ANGLE", m_angle);
            }

            // Main_Diameter - Verify between acceptable values
            if (m_main_Diameter < minDiameter)
            {
                m_main_Diameter = minDiameter;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
            }

            // Run_Diameter Match Main Diameter
            if (m_run_Diameter != m_main_Diameter)
            {
                m_run_Diameter = m_main_Diameter;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
            }

            // Branch_Diameter - Set Maximum
            if (m_branch_Diameter > m_run_Diameter)
            {
                // Capping before the floor below leaves the branch between minDiameter and the run
                // diameter, which is itself at least minDiameter.
                m_branch_Diameter = m_run_Diameter;
                _bmECObject.SetDoubleValue("BRANCH_DIAMETER", m_branch_Diameter);
            }

            // Branch_Diameter - Verify between acceptable values
            if (m_branch_Diameter < minDiameter)
            {
                m_branch_Diameter = minDiameter;
                _bmECObject.SetDoubleValue("BRANCH_DIAMETER", m_branch_Diameter);
            }

            // Branch_Length - Verify between acceptable values
            if (m_branch_Length < m_main_Diameter * 0.5 + _insulationThickness + HvacUtil.ConvertValue(0.100))
            {
                // Keeps the branch reaching past the main duct's outer surface: for a main
                // diameter of 10 and insulation of 1, the length must be at least 5 + 1 +
                // HvacUtil.ConvertValue(0.100).
                m_branch_Length = m_main_Diameter * 0.5 + _insulationThickness + HvacUtil.ConvertValue(0.100);
                _bmECObject.SetDoubleValue("BRANCH_LENGTH", m_branch_Length);
            }

            // Radius_To_Diameter - Verify between acceptable values
            if (m_rad_To_Dia < 1.0)
            {
                // Ratio held to 1.0 through 6.0, so after validation m_radius is at least the main
                // diameter.
                m_rad_To_Dia = 1.0;
                _bmECObject.SetDoubleValue("RADIUS_TO_DIAMETER", m_rad_To_Dia);
            }

            if (m_rad_To_Dia > 6.0)
            {
                m_rad_To_Dia = 6.0;
                _bmECObject.SetDoubleValue("RADIUS_TO_DIAMETER", m_rad_To_Dia);
            }
        }
        #endregion

        #region Base Overrides

        /// <summary>
        /// Rebuilds all derived state from the current property values in a fixed order: base
        /// setup, port fetch, property read, validation, radius and minimum angle, segment angles,
        /// port placement, then placement points. Create3DElements calls it before drawing, so the
        /// drawing code sees fresh values.
        /// </summary>
        public override void Setup()
        {
            // Initialize Private Class Members
            if (!(m_initialized))
            {
                m_initialized = true;
            }

            // Fetch Generic Component Member Values
            base.Setup();

            // Fetch Component Ports
            mainPort = _ports[0] as RoundGasPort;
            // Run and branch ports are fetched only when present; a missing one leaves the field
            // as it was, and a failed cast yields null, which the port setup below skips.
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as RoundGasPort;
            }
            if (_ports.Count > 2)
            {
                branchPort =  _ports[2] as RoundGasPort;
            }

            // Fetch Component Specific Member Values
            m_main_Diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            m_run_Diameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            m_branch_Diameter = _bmECObject.GetDoubleValue("BRANCH_DIAMETER");
            m_branch_Length = _bmECObject.GetDoubleValue("BRANCH_LENGTH");
            m_angle = _bmECObject.GetDoubleValue("ANGLE");
            m_rad_To_Dia = _bmECObject.GetDoubleValue("RADIUS_TO_DIAMETER");
            m_connecting_Side = GetPropertyAsString("CLEANING_SIDE", false);
            // An empty cleaning side defaults to SIDE. A value such as "side cleaning" becomes
            // SIDE_CLEANING, which does not equal SIDE and so takes the outside geometry.
            if (m_connecting_Side == "")
            {
                m_connecting_Side = "SIDE";
            }
            m_connecting_Side = m_connecting_Side.ToUpper();
            if (m_connecting_Side.Contains(" "))
            {
                m_connecting_Side = m_connecting_Side.Replace(" ", "_");
            }
            // Both are fixed here rather than read from properties, and they feed every segment
            // and offset calculation below.
            m_numberOfMitres = 3;
            m_offset = 0.000;

            // Validate Parameters
            ValidateProperties();
            // A type containing doublewall in any case bases the radius on the diameter plus
            // insulation on both sides: diameter 10, insulation 1 and ratio 1.5 give (10 + 2) ×
            // 1.5 = 18 instead of 15.
            string comp_type = GetPropertyAsString("COMPONENT_TYPE", false);
            comp_type = comp_type.ToLower();
            if (comp_type.Contains("doublewall"))
            {
                m_radius = (m_main_Diameter + (2.0 * _insulationThickness)) * m_rad_To_Dia;
            }
            else
            {
                m_radius = m_main_Diameter * m_rad_To_Dia;
            }
            _bmECObject.SetDoubleValue("RADIUS", m_radius);
            // Half the branch width including insulation; each chord angle below is the bend angle
            // this width spans at the radius where the branch attaches.
            double outer_radius = m_branch_Diameter * 0.5 + _insulationThickness;
            double chord_angle;
            if (m_connecting_Side.Equals("SIDE"))
            {
                // Side branch on the centre-line radius: a branch diameter of 8, no insulation and
                // m_radius 15 give asin(4 / 15) ≈ 15.47°, doubled to about 30.93°.
                chord_angle = Math.Asin(outer_radius / m_radius) * 180 / Math.PI * 2.0;
            }
            else
            {
                // A branch on the outside of the bend attaches at the outer wall, so the radius
                // adds half the main diameter and the insulation, which lowers the chord angle.
                double temp_radius = m_radius + m_main_Diameter * 0.5 + _insulationThickness;
                chord_angle = Math.Asin(outer_radius / temp_radius) * 180 / Math.PI * 2.0;
            }
            // A bend too small to hold the branch is raised to the chord angle plus 0.005, rounded
            // to two decimals, so about 30.93 becomes 30.94 in the example above. When the ratio
            // passed to Math.Asin exceeds 1 the result is NaN, the comparison is false and the
            // angle is left unchanged.
            if (m_angle <= chord_angle)
            {
                m_angle = Math.Round(chord_angle + 0.005, 2);
                _bmECObject.SetDoubleValue("ANGLE", m_angle);
            }

            // Calculate Additional Parameters
            m_segment_Angle = m_angle / m_numberOfMitres;
            m_endSegment_Angle = m_segment_Angle * 0.5;

            // Setup Component Ports
            DVector3d ORIENTATION = DVector3d.FromXYZ(0, 0, 1);
            DVector3d COMP_DIRECTION;
            DPoint3d PORT_LOCATION;
            // Main Port
            if (mainPort != null)
            {
                // The main port is the fixed reference at the origin, pointing along −X away from
                // the bend.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = ORIENTATION;
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Diameter = m_main_Diameter;
            }

            // Run Port
            if (runPort != null)
            {
                // The cursor turned by −m_angle about Y supplies the run port's direction from
                // column 0 and its orientation from column 2.
                BMCursor m_cursor1 = new BMCursor();
                double runPort_angle = m_angle * Math.PI / 180;
                m_cursor1.Rotate(BMdCursorDirection.kY, -runPort_angle);
                COMP_DIRECTION = m_cursor1.Orientation.GetColumn(0);
                ORIENTATION = m_cursor1.Orientation.GetColumn(2);
                ORIENTATION.NormalizeInPlace();
                COMP_DIRECTION.NormalizeInPlace();
                // End of the arc centred at (0, 0, m_radius): for 90° and radius 15 the run port
                // sits at (15, 0, 15).
                PORT_LOCATION = DPoint3d.FromXYZ(m_radius * Math.Sin(runPort_angle), 0, m_radius - m_radius * Math.Cos(runPort_angle));
                runPort.Location = PORT_LOCATION;
                runPort.Orientation = ORIENTATION;
                runPort.Direction = COMP_DIRECTION;
                runPort.Diameter = m_run_Diameter;
            }

            // Branch Port
            if (branchPort != null)
            {
                COMP_DIRECTION = DVector3d.FromXYZ(0, -1, 0);
                if (m_connecting_Side.Equals("SIDE"))
                {
                    // Side branch: the port stands m_branch_Length out along −Y. Its X and Z come
                    // from the centre-line vertex of the middle joint, which lies on the bisector
                    // at m_radius / cos(m_endSegment_Angle) from the bend centre.
                    PORT_LOCATION = DPoint3d.FromXYZ(0, -m_branch_Length, m_radius);
                    double branchPort_angle = m_angle * Math.PI / 180 / 2;
                    // For radius 15 and 15° end cuts this is 15 / cos 15° ≈ 15.53, putting the
                    // vertex at about (10.98, 0, 4.02) for a 90° bend.
                    double temp_radius = m_radius / Math.Cos(m_endSegment_Angle * Math.PI / 180);
                    PORT_LOCATION.X = temp_radius * Math.Sin(branchPort_angle);
                    PORT_LOCATION.Z -= temp_radius * Math.Cos(branchPort_angle);
                    branchPort.Location = PORT_LOCATION;
                    ORIENTATION = DVector3d.FromXYZ(0, 0, 1);
                }
                else
                {
                    // Other sides: the cursor turned about Y by 90° minus half the angle gives the
                    // branch direction and orientation.
                    BMCursor m_cursor1 = new BMCursor();
                    double branchPort_angle = (Math.PI * 0.500) - m_angle * Math.PI / 180 / 2;
                    m_cursor1.Rotate(BMdCursorDirection.kY, branchPort_angle);
                    COMP_DIRECTION = m_cursor1.Orientation.GetColumn(0);
                    ORIENTATION = m_cursor1.Orientation.GetColumn(2);
                    ORIENTATION.NormalizeInPlace();
                    COMP_DIRECTION.NormalizeInPlace();
                    branchPort_angle = m_angle * Math.PI / 180 / 2;
                    // Starts on the true arc at half the angle, then moves m_branch_Length further
                    // outward along the same radius; with radius 15, 90° and length 8 the port
                    // lands at about (16.26, 0, −1.26).
                    PORT_LOCATION = DPoint3d.FromXYZ(0, 0, m_radius);
                    PORT_LOCATION.X = m_radius * Math.Sin(branchPort_angle);
                    PORT_LOCATION.Z -= m_radius * Math.Cos(branchPort_angle);
                    PORT_LOCATION.X += m_branch_Length * Math.Sin(branchPort_angle);
                    PORT_LOCATION.Z -= m_branch_Length * Math.Cos(branchPort_angle);
                    branchPort.Location = PORT_LOCATION;
                }
                branchPort.Direction = COMP_DIRECTION;
                branchPort.Orientation = ORIENTATION;
                branchPort.Diameter = m_branch_Diameter;
            }

            // Each port, in list order, also becomes a placement point flagged as a port.
            foreach (RoundGasPort componentPort in _ports)
            {
                PlacementPoint temp = new PlacementPoint(componentPort);
                temp.IsPort = true;
                _placementPoints.Add(temp);
            }
        }
        #endregion

        #region Support Methods
        /// <summary>
        /// Draws the centre line in the same X–Z frame as the ports, so Create3DElements adds it
        /// after the body has been rotated. The polyline is a half leg, m_numberOfMitres − 1 full
        /// legs each turned a further m_segment_Angle, and a final half leg at m_angle. One more
        /// line then runs from the branch attachment point to the branch port.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            DPoint3d triPt1;
            double angle;
            double temp_radius;
            double dist_to_inside_corner;
            double temp_offset;
            DPoint3d startPoint;
            DPoint3d endPoint;

            DPoint3d Port_Location = mainPort.Location;
            triPt1 = DPoint3d.FromXYZ(Port_Location.X, mainPort.Location.Y, mainPort.Location.Z + m_radius);
            angle = 0.0;
            // Half-leg length is m_radius × tan(m_endSegment_Angle), and full legs are twice this.
            // For radius 15 and a 90° bend it is about 4.02, and the vertices run (4.02, 0, 0),
            // (10.98, 0, 4.02), (15, 0, 10.98), ending at (15, 0, 15), the run port.
            temp_radius = m_radius * Math.Tan(m_endSegment_Angle * Math.PI / 180);
            temp_offset = this.m_offset / (m_numberOfMitres * 2);
            startPoint = DPoint3d.FromXYZ(0, 0, 0);
            endPoint = DPoint3d.FromXYZ(temp_radius, temp_offset, 0);
            elements.Add(_app.CreateLineElement(startPoint, endPoint));
            for (int i = 1; i < m_numberOfMitres; i++)
            {
                angle = m_segment_Angle * i;
                startPoint = endPoint;
                endPoint.X += temp_radius * 2.0 * Math.Cos(angle * Math.PI / 180);
                endPoint.Y += temp_offset*2;
                endPoint.Z += temp_radius * 2.0 * Math.Sin(angle * Math.PI / 180);
                elements.Add(_app.CreateLineElement(startPoint, endPoint));
            }

            angle = m_angle;
            startPoint = endPoint;
            endPoint.X += temp_radius * Math.Cos(angle * Math.PI / 180);
            // Y is set to the full offset here rather than stepped, so the last point ends exactly
            // at m_offset.
            endPoint.Y = m_offset;
            endPoint.Z += temp_radius * Math.Sin(angle * Math.PI / 180);
            elements.Add(_app.CreateLineElement(startPoint, endPoint));
            if (m_connecting_Side.Equals("SIDE"))
            {
                angle = (m_angle * Math.PI / 180 / 2);
                // Same middle-joint vertex Setup used for the side branch port, so this line runs
                // straight along −Y to that port.
                dist_to_inside_corner = m_radius / Math.Cos(m_endSegment_Angle * Math.PI / 180);
                triPt1.X = dist_to_inside_corner * Math.Sin(angle);
                triPt1.Y = 0.0;
                triPt1.Z = m_radius - dist_to_inside_corner * Math.Cos(angle);
                elements.Add(_app.CreateLineElement(triPt1, branchPort.Location));
            }
            else
            {
                // A point on the true arc at half the angle, not a polyline vertex, matching the
                // non-side branch port from Setup.
                double branchPort_angle = m_angle * Math.PI / 180 / 2;
                triPt1.X = m_radius * Math.Sin(branchPort_angle);
                triPt1.Y = 0.0;
                triPt1.Z = m_radius - m_radius * Math.Cos(branchPort_angle);
                elements.Add(_app.CreateLineElement(triPt1, branchPort.Location));
            }

            if (elements != null)
                SetTypeAndSymbology(ref elements, BMdGraphicsType.kCenterLine);

            return elements;
        }

        /// <summary>
        /// Builds the same mitred body and branch as Create3DElements, with every end widened by
        /// twice the insulation thickness, and records its outside surface area. Its points are in
        /// the body frame, where the bend turns toward −Y, so Create3DElements adds it before the
        /// rotation.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            BMechEndData end1 = new BMechEndData();
            end1.Width = this.m_main_Diameter + _insulationThickness * 2;
            end1.Depth = end1.Width;
            end1.Shape = BMdEndShape.kRoundDuct;

            // Per-joint diameter step; because validation makes the run diameter equal the main,
            // this is zero and every end keeps the same width.
            double increment = (m_run_Diameter - m_main_Diameter) / m_numberOfMitres;
            BMechEndData end2 = new BMechEndData();
            end2.Width = end1.Width + increment * 0.5;
            end2.Depth = end2.Width;
            end2.Shape = BMdEndShape.kRoundDuct;


            BMGatheredElement collection = _app.CreateGatheredElement();

            collection.Cursor.Initialize();
            collection.Cursor.Location = DPoint3d.Zero;
            double angle = 0;
            double length = 0.0;
            // Half-leg length as in CreateCenterLine; temp_Radius and yLocat then track the start
            // of each following segment in the X–(−Y) plane.
            double temp_Radius = this.m_radius * Math.Tan(this.m_endSegment_Angle * Math.PI / 180);
            double centerLineLength = temp_Radius;
            double yLocat = 0.0;
            double zLocat = m_offset / (this.m_numberOfMitres * 2);
            DVector3d upVector;
            upVector = DVector3d.FromXYZ(0, 0, zLocat);
            DPoint3d pt;

            // INITIAL SURFACE
            collection.AddSurface(end1, end2, upVector, BMdGraphicsType.kLine, BMdComponentType.RoundDuct, centerLineLength, length, 0.0, -this.m_endSegment_Angle, true);
            collection.Cursor.Location = DPoint3d.Zero;
            pt = DPoint3d.Zero;
            pt.Z = pt.Z + end1.Width * 0.5;
            collection.SaveBodySet(pt, 0);
            
            upVector = DVector3d.FromXYZ(0, 0, zLocat * 2);
            // The first surface passes 0.0 and −m_endSegment_Angle, the middle ones pass
            // −m_endSegment_Angle twice, and the last passes −m_endSegment_Angle and 0. This is
            // consistent with square ends at the ports and a half-turn cut on each side of every
            // joint.
            for (int iter = 1; iter < this.m_numberOfMitres; iter++)
            {
                angle = this.m_segment_Angle * iter;

                collection.Cursor.Initialize();
                // Each middle segment restarts from a fresh cursor turned −angle about Z and
                // placed at the current start point, so no rotation carries over between segments.
                collection.Cursor.Rotate(BMdCursorDirection.kZ, Angle.DegreesToRadians(-angle));
                collection.Cursor.Location = DPoint3d.FromXYZ(temp_Radius, -yLocat, zLocat);

                end1.Width = end2.Width;
                end1.Depth = end1.Width;
                end2.Width = end1.Width + increment;
                end2.Depth = end2.Width;

                collection.AddSurface(end1, end2, upVector, BMdGraphicsType.kLine, BMdComponentType.RoundDuct, centerLineLength*2, length, -this.m_endSegment_Angle, -this.m_endSegment_Angle, true);
                pt = collection.Cursor.Location;
                pt.Z = pt.Z + end2.Width * 0.5;
                collection.SaveBodySet(pt, 0);
                // Advance by a full leg along the segment's heading: for radius 15 and 90° the
                // segment starts go (4.02, 0), (10.98, −4.02), then (15, −10.98) for the last half
                // leg.
                temp_Radius += centerLineLength *2.0* Math.Cos(angle * Math.PI / 180);
                yLocat += centerLineLength *2.0* Math.Sin(angle * Math.PI / 180);
                zLocat += m_offset/m_numberOfMitres;
            }

            angle = m_angle;
            collection.Cursor.Initialize();
            collection.Cursor.Rotate(BMdCursorDirection.kZ, Angle.DegreesToRadians(-m_angle));
            collection.Cursor.Location = DPoint3d.FromXYZ(temp_Radius, -yLocat, zLocat);

            end1.Width = end2.Width;
            end1.Depth = end1.Width;
            // The last end is set from the run diameter rather than stepped, so the body finishes
            // at the run size.
            end2.Width = this.m_run_Diameter + _insulationThickness * 2;
            end2.Depth = end2.Width;
            zLocat = m_offset*0.5/m_numberOfMitres;
            upVector = DVector3d.FromXYZ(0, 0, zLocat);

            collection.AddSurface(end1, end2, upVector, BMdGraphicsType.kLine, BMdComponentType.RoundDuct, centerLineLength, length, -this.m_endSegment_Angle, 0, true);
            pt = collection.Cursor.Location;
            pt.Z = pt.Z + end2.Width * 0.5;
            collection.SaveBodySet(pt, 0);

            collection.Cursor.Location = DPoint3d.Zero;
            collection.Cursor.Initialize();

            // The branch stub is one straight piece of constant width, m_branch_Length long.
            end1 = new BMechEndData();
            end1.Width = m_branch_Diameter + _insulationThickness * 2;
            end1.Depth = end1.Width;
            end1.Shape = BMdEndShape.kRoundDuct;

            pt = DPoint3d.Zero;
            if (m_connecting_Side.Equals("SIDE"))
            {
                // Starts at the middle-joint vertex, with that vertex's Z carried in negated Y as
                // the body frame requires, before the cursor is turned 90° about Y.
                double branchPort_angle = m_angle * Math.PI / 180 / 2;
                double temp_radius = m_radius / Math.Cos(m_endSegment_Angle * Math.PI / 180);
                pt.X = temp_radius * Math.Sin(branchPort_angle);
                pt.Z = 0.0; 
                pt.Y = -(m_radius - temp_radius * Math.Cos(branchPort_angle));
                collection.Cursor.Location = pt;
                collection.Cursor.Rotate(BMdCursorDirection.kY, Angle.DegreesToRadians(90));
                collection.AddSurface(end1, end1, DPoint3d.Zero, BMdGraphicsType.kLine, BMdComponentType.RoundDuct, m_branch_Length);
                pt = collection.Cursor.Location;
                pt.Y = pt.Y + (end1.Width * 0.5);
                collection.SaveBodySet(pt, 0);
            }
            else
            {
                double branchPort_angle = m_angle * Math.PI / 180 / 2;
                pt.X = m_radius * Math.Sin(branchPort_angle);
                pt.Z = 0.0;
                pt.Y = -(m_radius - m_radius * Math.Cos(branchPort_angle));
                collection.Cursor.Location = pt;
                // In the outside case the stub starts on the arc at half the angle and is turned
                // about Z by 90° minus half the angle, the same radial heading as the non-side
                // branch port.
                collection.Cursor.Rotate(BMdCursorDirection.kZ, Angle.DegreesToRadians(90 - m_angle*0.5));
                collection.AddSurface(end1, end1, DPoint3d.Zero, BMdGraphicsType.kLine, BMdComponentType.RoundDuct, m_branch_Length);
                pt = collection.Cursor.Location;
                pt.Z = pt.Z + (end1.Width * 0.5);
                collection.SaveBodySet(pt, 0);
            }

            // The gathered element is created once, after every surface and body set has been
            // added.
            elements.Add(collection.Create());
            this.CalculateOutsideSurfaceArea(collection.SurfaceArea);
            // Set Element Graphic Types and Symbology
            if (elements != null)
                SetTypeAndSymbology(ref elements, BMdGraphicsType.kInsulation);
               
            return elements;
        }
        #endregion

        #region Overriden Methods
        /// <summary>
        /// Entry point for the 3D graphics. It resets the surface area, runs Setup, builds the bare
        /// body, optionally adds insulation, rotates both into the port frame, and then appends end
        /// preps and the centre line.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0.0;
            #region Initialize
            List<ElementHolder> elements = new List<ElementHolder>();
            Setup();
            #endregion

            BMechEndData end1 = new BMechEndData();
            end1.Width = this.m_main_Diameter;
            end1.Depth = end1.Width;
            end1.Shape = BMdEndShape.kRoundDuct;

            double increment = (m_run_Diameter - m_main_Diameter) / m_numberOfMitres;
            BMechEndData end2 = new BMechEndData();
            // The first segment is a half leg, so it takes half a width step; middle segments take
            // a full step, and the last end is set from the run diameter.
            end2.Width = end1.Width + increment * 0.5;
            end2.Depth = end2.Width;
            end2.Shape = BMdEndShape.kRoundDuct;


            BMGatheredElement collection = _app.CreateGatheredElement();
            collection.isHVAC = true;

            collection.Cursor.Initialize();
            collection.Cursor.Location = DPoint3d.Zero;
            double angle = 0;
            double length = 0.0;
            double temp_Radius = this.m_radius * Math.Tan(this.m_endSegment_Angle * Math.PI / 180);
            double centerLineLength = temp_Radius;
            double yLocat = 0.0;
            double zLocat = m_offset / (this.m_numberOfMitres * 2);
            DVector3d upVector;
            upVector = DVector3d.FromXYZ(0, 0, zLocat);
            DPoint3d pt;

            // INITIAL SURFACE
            collection.AddSurface(end1, end2, upVector, BMdGraphicsType.kLine, BMdComponentType.RoundDuct, centerLineLength, length, 0.0, -this.m_endSegment_Angle, true);
            collection.Cursor.Location = DPoint3d.Zero;
            pt = DPoint3d.Zero;
            pt.Z = pt.Z + end1.Width * 0.5;
            collection.SaveBodySet(pt, 0);

            upVector = DVector3d.FromXYZ(0, 0, zLocat*2);
            // Runs m_numberOfMitres − 1 times, giving two full segments with the fixed count of 3.
            for (int iter = 1; iter < this.m_numberOfMitres; iter++)
            {
                angle = this.m_segment_Angle * iter;

                collection.Cursor.Initialize();
                collection.Cursor.Rotate(BMdCursorDirection.kZ, Angle.DegreesToRadians(-angle));
                collection.Cursor.Location = DPoint3d.FromXYZ(temp_Radius, -yLocat, zLocat);

                end1.Width = end2.Width;
                end1.Depth = end1.Width;
                end2.Width = end1.Width + increment;
                end2.Depth = end2.Width;

                collection.AddSurface(end1, end2, upVector, BMdGraphicsType.kLine, BMdComponentType.RoundDuct, centerLineLength * 2,length, -this.m_endSegment_Angle, -this.m_endSegment_Angle, true);
                pt = collection.Cursor.Location;
                pt.Z = pt.Z + end2.Width * 0.5;
                collection.SaveBodySet(pt, 0);
                temp_Radius += centerLineLength * 2.0 * Math.Cos(angle * Math.PI / 180);
                yLocat += centerLineLength *2.0* Math.Sin(angle * Math.PI / 180);
                zLocat += m_offset / m_numberOfMitres;
            }

            angle = m_angle;
            collection.Cursor.Initialize();
            collection.Cursor.Rotate(BMdCursorDirection.kZ, Angle.DegreesToRadians(-m_angle));
            collection.Cursor.Location =  DPoint3d.FromXYZ(temp_Radius, -yLocat, zLocat);

            end1.Width = end2.Width;
            end1.Depth = end1.Width;
            end2.Width = this.m_run_Diameter;
            end2.Depth = end2.Width;
            zLocat = m_offset * 0.5 / m_numberOfMitres;
            upVector = DVector3d.FromXYZ(0, 0, zLocat);

            collection.AddSurface(end1, end2, upVector, BMdGraphicsType.kLine, BMdComponentType.RoundDuct, centerLineLength, length, -this.m_endSegment_Angle, 0, true);
            pt = collection.Cursor.Location;
            pt.Z = pt.Z + end2.Width * 0.5;
            collection.SaveBodySet(pt, 0);

            collection.Cursor.Location = DPoint3d.Zero;
            collection.Cursor.Initialize();

            end1 = new BMechEndData();
            end1.Width = m_branch_Diameter;
            end1.Depth = end1.Width;
            end1.Shape = BMdEndShape.kRoundDuct;
            
            pt = DPoint3d.Zero;
            if (m_connecting_Side.Equals("SIDE"))
            {
                double branchPort_angle = m_angle * Math.PI / 180 / 2;
                double temp_radius = m_radius / Math.Cos(m_endSegment_Angle * Math.PI / 180);
                pt.X = temp_radius * Math.Sin(branchPort_angle);
                pt.Z = 0.0; 
                pt.Y = -(m_radius - temp_radius * Math.Cos(branchPort_angle));
                collection.Cursor.Location = pt;
                collection.Cursor.Rotate(BMdCursorDirection.kY, Angle.DegreesToRadians(90));
                collection.AddSurface(end1, end1, DPoint3d.Zero, BMdGraphicsType.kLine, BMdComponentType.RoundDuct, m_branch_Length);
                pt = collection.Cursor.Location;
                pt.Y = pt.Y + (end1.Width * 0.5);
                collection.SaveBodySet(pt, 0);
            }
            else
            {
                double branchPort_angle = m_angle * Math.PI / 180 / 2;
                pt.X = m_radius * Math.Sin(branchPort_angle);
                pt.Z = 0.0;
                pt.Y = -(m_radius - m_radius * Math.Cos(branchPort_angle));
                collection.Cursor.Location = pt;
                collection.Cursor.Rotate(BMdCursorDirection.kZ, Angle.DegreesToRadians(90 - m_angle*0.5));
                collection.AddSurface(end1, end1, DPoint3d.Zero, BMdGraphicsType.kLine, BMdComponentType.RoundDuct, m_branch_Length);
                pt = collection.Cursor.Location;
                pt.Z = pt.Z + (end1.Width * 0.5);
                collection.SaveBodySet(pt, 0);
            }

            elements.Add(collection.Create());
            this.CalculateOutsideSurfaceArea(collection.SurfaceArea);
            // Set Element Graphic Types and Symbology
            SetTypeAndSymbology(ref elements, BMdGraphicsType.kLine);

            List<ElementHolder> insulation;
            // Insulation is built only for a non-zero thickness and is added before the move, so
            // it is rotated with the body.
            if (_insulationThickness != 0)
            {
                insulation = CreateInsulation();
                if (insulation != null)
                    elements.AddRange(insulation);
            }

            #region Move to correct position and orientation
            DPoint3d origin = DPoint3d.Zero;
            // Rows (1,0,0), (0,0,1) and (0,−1,0), applied as a matrix times a point, send (x, y,
            // z) to (x, z, −y), so body points at −Y land at +Z to match the ports. The body's
            // last leg, ending near (15, −15, 0) in the example, becomes (15, 0, 15), the run
            // port.
            DMatrix3d orientation = DMatrix3d.Zero;
            DVector3d v1 = DVector3d.FromXYZ(1, 0, 0);
            DVector3d v2 = DVector3d.FromXYZ(0, 0, 1);
            DVector3d v3 = DVector3d.FromXYZ(0, -1, 0);
            orientation.InitRows(ref v1, ref v2, ref v3);
            _app.TranslateElement(elements, orientation, origin);
            #endregion

            // now create any additional elements that don't need to be translated with the component
            elements.AddRange(CreateHvacEndPreps());
            // The centre line is built from Setup's port positions, which are already in the final
            // frame, so it is appended after the move.
            elements.AddRange(CreateCenterLine());

            return elements;
        }
        #endregion

    }
}
