/*
 * Builds an oval-duct HVAC elbow: its two oval gas ports, its placement points, its body and
 * insulation solids, and an optional centerline. Setup reads and clamps the sizing properties
 * through setFittingDefaults, writes any corrected values back to the property object, and then
 * positions the ports. Create3DElements calls Setup first, so the geometry and CreateInsulation
 * both rely on fields that Setup has just refreshed. A NUMBER_OF_SEGMENTS of zero produces a
 * smooth radius bend. Any other count produces a chain of mitred straight pieces whose joints lie
 * on the bend radius. Body and insulation are drawn in a local plane and then rotated so that they
 * match the ports, which lie in the XZ plane.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    /// <summary>
    /// Elbow with a single oval main port at the origin and a run port swept through ANGLE degrees
    /// about a center offset by the bend radius along +Z.
    /// </summary>
    public class OvalElbow : HvacComponent
        {
        /// <summary>
        /// The ports are added in this order because Setup reads _ports[0] as the main port and
        /// _ports[1] as the run port.
        /// </summary>
        public OvalElbow ()
            {
            _discipline = (ushort)BMdDiscipline.BMDDISCIPLINE_HVAC;
            mainPort = new OvalGasPort ();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort = new OvalGasPort ();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            _ports.Add (mainPort);
            _ports.Add (runPort);
            }

        /// <summary>
        /// Set during Setup but not read anywhere in the code shown.
        /// </summary>
        private bool m_initialized;
        /// <summary>
        /// Total bend angle in degrees, clamped by setFittingDefaults to the range 30 to 90.
        /// </summary>
        private double m_angle;
        /// <summary>
        /// Half of m_segment_Angle in degrees. The two end pieces turn through this angle, and it
        /// is the mitre cut applied at each joint.
        /// </summary>
        private double m_endSegment_Angle;
        /// <summary>
        /// The main height drives the radius and the mitre lengths. setFittingDefaults keeps it at
        /// least 1 and at least 0.001 away from the width.
        /// </summary>
        private double m_main_Height;
        private double m_main_Width;
        /// <summary>
        /// Zero selects the smooth bend. Other values are capped at 19, and a value of 1 is raised
        /// to 2.
        /// </summary>
        private int m_numberOfSegments;
        /// <summary>
        /// Centerline bend radius. It is always recomputed from the height and m_rad_To_Dia, so the
        /// stored RADIUS property is effectively an output.
        /// </summary>
        private double m_radius;
        /// <summary>
        /// Ratio of bend radius to duct height, clamped to the range 1 to 6.
        /// </summary>
        private double m_rad_To_Dia;
        private double m_run_Height;
        private double m_run_Width;
        /// <summary>
        /// Angle between successive mitre joints: ANGLE divided by (segments − 1), or the full
        /// ANGLE for a smooth bend.
        /// </summary>
        private double m_segment_Angle;

        /// <summary>
        /// These references are refreshed from _ports on every Setup call, so they follow whatever
        /// port objects the base class holds.
        /// </summary>
        protected OvalGasPort mainPort;
        protected OvalGasPort runPort;

        /// <summary>
        /// Recomputes the sizes and then places both ports and rebuilds the placement points. It is
        /// safe to call repeatedly, because the placement point list is cleared before it is
        /// refilled.
        /// </summary>
        public override void Setup ()
            {
            if (m_initialized == false)
                m_initialized = true;

            base.Setup ();

            // The "as" cast yields null when the stored port is not an OvalGasPort, so each later
            // use is guarded by a null check.
            mainPort = _ports[0] as OvalGasPort;
            if (_ports.Count > 1)
                runPort  = _ports[1] as OvalGasPort;

            // The size fields must be current before any port is positioned below.
            setFittingDefaults ();

            // The main port points along −X, so flow enters along +X and the bend curves toward
            // +Z.
            DVector3d direction = DVector3d.FromXYZ (-1.000, 0.000, 0.000);
            DPoint3d location = DPoint3d.FromXYZ (0.000, 0.000, 0.000);

            if (mainPort != null)
                {
                mainPort.Location = location;  //Main is at origin...
                mainPort.Orientation = DVector3d.FromXYZ (0.000, 0.000, 1.000);
                mainPort.Direction = direction;
                mainPort.Height = m_main_Height;
                mainPort.Width = m_main_Width;
                }

            // The run port lies on a circle of radius m_radius centered at (0, 0, m_radius). For
            // example, R = 15 and a 90° bend give the run port location (15, 0, 15).
            double angleInRadians = m_angle * Math.PI / 180;
            double cosOfAngle = Math.Cos (angleInRadians);
            double sinOfAngle = Math.Sin (angleInRadians);

            double runX = m_radius * sinOfAngle;
            double runZ = m_radius - m_radius * cosOfAngle;

            //Create a cursor and rotate
            BMCursor cur = new BMCursor ();
            // Yawing the cursor by the negative bend angle turns its frame so that column 0 gives
            // the run port's outward direction and column 2 gives its orientation.
            cur.Rotate (BMdCursorDirection.BMD_DIRECTION_YAW, -angleInRadians);

            direction = cur.Orientation.GetColumn (0);
            DVector3d orientation = cur.Orientation.GetColumn (2);
            orientation.NormalizeInPlace ();
            direction.NormalizeInPlace ();

            location.X += runX;
            location.Z += runZ;

            if (runPort != null)
                {
                runPort.Location = location;
                runPort.Orientation = orientation;
                runPort.Direction = direction;
                runPort.Height = m_run_Height;
                runPort.Width = m_run_Width;
                }
            //Construct PlacementPoints
            _placementPoints.Clear ();

            if (mainPort != null)
                {
                PlacementPoint mainPP = new PlacementPoint (mainPort);
                mainPP.IsPort = true;
                _placementPoints.Add (mainPP);
                }

            if (runPort != null)
                {
                PlacementPoint runPP = new PlacementPoint (runPort);
                runPP.IsPort = true;
                _placementPoints.Add (runPP);
                }
            }


        /// <summary>
        /// Produces the body solid, optional insulation, end preps and optional centerline. Setup
        /// runs first, so the fields and port locations are fresh.
        /// </summary>
        public override List<ElementHolder> Create3DElements ()
            {
            // Reset here so that the area reflects only this build. CalculateOutsideSurfaceArea is
            // fed from the gathered element afterwards.
            surfaceArea = 0.0000;

            List<ElementHolder> elements = new List <ElementHolder>();

            Setup ();
            BMechEndData inGeometry = new BMechEndData();
            // Height goes into the end data's Width and width goes into its Depth. The same
            // pairing is used in CreateInsulation.
            inGeometry.Width = m_main_Height;
            inGeometry.Depth = m_main_Width;
            inGeometry.Shape = BMdEndShape.BMDENDSHAPE_OVAL2;

            BMGatheredElement gatheredElement = _app.CreateGatheredElement();
            gatheredElement.isHVAC = true;

            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Location = DPoint3d.Zero;

            // Smooth case: a single radius bend of m_angle degrees is built, and its body set is
            // saved at the origin.
            if (m_numberOfSegments == 0)
                {
                DPoint3d direction = DPoint3d.FromXYZ (0.000, 0.000, -1.000);
                gatheredElement.AddRadiusBend (inGeometry, m_radius, m_angle, direction, BMdComponentType.BMD_CONTYPE_MAIN, BMdGraphicsType.BMD_GRAPHICS_MAIN);
                gatheredElement.SaveBodySet (gatheredElement.Cursor.Location, 0);
                gatheredElement.Cursor.Location = DPoint3d.Zero;
                elements.Add (gatheredElement.Create());
                CalculateOutsideSurfaceArea (gatheredElement.SurfaceArea);
                SetTypeAndSymbology (ref elements, BMdGraphicsType.BMD_GRAPHICS_MAIN);
                }
            else
                {
                double angle = 0.000;
                double length1 = 0.000;

                // xLength is the centerline distance from a joint to the middle of a piece.
                // yLength uses the radius reduced by half the height, and length2 uses half the
                // height. As a result, xLength equals yLength plus length2. For a 90° bend with 4
                // segments, the end angle is 15°, so R = 15 and h = 10 give xLength ≈ 4.02,
                // yLength ≈ 2.68 and length2 ≈ 1.34.
                double xLength = m_radius * Math.Tan (m_endSegment_Angle * Math.PI/180);                 //centerLineLength
                double yLength = (m_radius - m_main_Height * 0.5) * Math.Tan (m_endSegment_Angle * Math.PI/180);   //originLength
                double length2 = (m_main_Height * 0.5) * Math.Tan (m_endSegment_Angle * Math.PI/180);     //tangentLength

                double xIncrement = 0.000;
                double yIncrement = 0.000;
                // The first joint sits at xLength along +X. Y coordinates accumulate as positive
                // values and are negated when the cursor is placed.
                double xCoord = xLength;
                double yCoord = 0.000;

                DVector3d vector = DVector3d.FromXYZ (0.0, 0.0, 0.0);
                // First end piece: straight at the origin, with its start end square (0) and its
                // far end mitred by the end angle.
                gatheredElement.AddSurface (inGeometry, inGeometry, (DPoint3d) vector, BMdGraphicsType.BMD_GRAPHICS_MAIN, BMdComponentType.BMD_CONTYPE_MAIN, yLength, length1, 0, -m_endSegment_Angle);

                gatheredElement.Cursor.Location = DPoint3d.Zero;
                // The first body set is saved at the origin shifted by half the end-data width in
                // the cursor's yaw direction, rather than at the origin itself.
                gatheredElement.SaveBodySet(gatheredElement.Cursor.TranslatePointByDirection(gatheredElement.Cursor.Location, BMdCursorDirection.BMD_DIRECTION_YAW, inGeometry.Width / 2), 0);

                #region Segments
                // Runs for segments − 2 middle pieces. Together with the two end pieces, the total
                // equals m_numberOfSegments. A count of 2 skips the loop entirely.
                for (int segment = 1; segment < m_numberOfSegments - 1; segment++)
                    {
                    // Each middle piece points at a multiple of the segment angle. With 4 segments
                    // over 90°, the middle pieces sit at 30° and 60°.
                    angle = m_segment_Angle * segment;

                    // The cursor is placed length2 beyond the current joint, along the direction
                    // of this piece.
                    xIncrement = length2 * Math.Cos (angle * Math.PI / 180);
                    yIncrement = length2 * Math.Sin (angle * Math.PI / 180);


                    xCoord = xCoord + xIncrement;
                    yCoord = yCoord + yIncrement;

                    // The cursor is reset before pitching so that rotations do not accumulate from
                    // earlier pieces.
                    gatheredElement.Cursor.Initialize();
                    gatheredElement.Cursor.Rotate (BMdCursorDirection.BMD_DIRECTION_PITCH, Angle.DegreesToRadians(-angle));
                    gatheredElement.Cursor.Location = DPoint3d.FromXYZ (xCoord, -yCoord, 0.0);
                    // Middle pieces are twice the end-piece length and are mitred by the end angle
                    // on both ends.
                    gatheredElement.AddSurface (inGeometry, inGeometry, (DPoint3d) vector, BMdGraphicsType.BMD_GRAPHICS_MAIN, BMdComponentType.BMD_CONTYPE_MAIN, yLength * 2, length1, -m_endSegment_Angle, -m_endSegment_Angle);
                    gatheredElement.SaveBodySet (gatheredElement.Cursor.Location, 0);

                    // Removing the increment and advancing 2·xLength along the piece direction
                    // moves the coordinates to the next joint on the centerline.
                    xCoord = xCoord + (xLength * 2) * Math.Cos (angle * Math.PI / 180) - xIncrement;
                    yCoord = yCoord + (xLength * 2) * Math.Sin (angle * Math.PI / 180) - yIncrement;

                    }
                #endregion
                #region End Segments Concluding

                // The last piece is aligned with the full bend angle, so it ends parallel to the
                // run port direction.
                angle = m_angle;

                xIncrement = length2 * Math.Cos (angle * Math.PI / 180);
                yIncrement = length2 * Math.Sin (angle * Math.PI / 180);

                xCoord = xCoord + xIncrement;
                yCoord = yCoord + yIncrement;

                gatheredElement.Cursor.Initialize();
                gatheredElement.Cursor.Rotate (BMdCursorDirection.BMD_DIRECTION_PITCH, Angle.DegreesToRadians(-m_angle));
                gatheredElement.Cursor.Location = DPoint3d.FromXYZ (xCoord, -yCoord, 0.0);
                // Final end piece: mitred where it meets the chain and square at the run port end.
                gatheredElement.AddSurface (inGeometry, inGeometry, (DPoint3d) vector, BMdGraphicsType.BMD_GRAPHICS_MAIN, BMdComponentType.BMD_CONTYPE_MAIN, yLength, length1, -m_endSegment_Angle, 0);
                gatheredElement.SaveBodySet (gatheredElement.Cursor.Location, 0);

                #endregion

                gatheredElement.Cursor.Location = DPoint3d.Zero;
                elements.Add (gatheredElement.Create());
                CalculateOutsideSurfaceArea(gatheredElement.SurfaceArea);
                SetTypeAndSymbology (ref elements, BMdGraphicsType.BMD_GRAPHICS_MAIN);
                }

            // Insulation is generated only for a nonzero thickness. A null result adds nothing.
            if (_insulationThickness != 0)
                {
                List<ElementHolder> elements2 = CreateInsulation();
                if (elements2 != null)
                    elements.AddRange (elements2);
                }

            // The rows map a point (x, y, z) to (x, z, −y). Geometry laid out at −yCoord in the XY
            // plane therefore lands at +Z in the XZ plane, where the ports are.
            DPoint3d trans = DPoint3d.Zero;
            DMatrix3d rotMatrix = DMatrix3d.Zero;
            DVector3d column0row0 = DVector3d.FromXYZ(1.0, 0.0, 0.0);
            DVector3d column1row0 = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            DVector3d column2row0 = DVector3d.FromXYZ(0.0, -1.0, 0.0);
            rotMatrix.InitRows(ref column0row0, ref column1row0, ref column2row0);
            // The rotation is applied only to the body and insulation gathered so far. End preps
            // and the centerline are appended afterwards and are not rotated.
            _app.TranslateElement (elements, rotMatrix, trans);

            elements.AddRange (CreateHvacEndPreps());

            if (_addcenterline)
                {
                elements.AddRange (CreateCenterLine());
                }
            return elements;
            }

        /// <summary>
        /// Builds the same geometry as the body with the oval enlarged by twice the thickness. It
        /// depends on fields set by a prior Setup call and does not touch surfaceArea.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
            {

            List<ElementHolder> elements = new List <ElementHolder>();

            BMGatheredElement gatheredElement = _app.CreateGatheredElement();

            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Location = DPoint3d.Zero;
            BMechEndData inGeometry = new BMechEndData();
            // Each dimension grows by the thickness on both sides. A 10 × 20 duct with 1 of
            // insulation becomes 12 × 22.
            inGeometry.Width = m_main_Height + _insulationThickness * 2;
            inGeometry.Depth = m_main_Width + _insulationThickness * 2;
            inGeometry.Shape = BMdEndShape.BMDENDSHAPE_OVAL2;

            // The smooth bend uses the same radius as the body and adds no body set before the
            // element is created.
            if (m_numberOfSegments == 0)
                {
                DPoint3d direction = DPoint3d.FromXYZ (0.000, 0.000, -1.000);
                gatheredElement.AddRadiusBend (inGeometry, m_radius, m_angle, direction, BMdComponentType.BMD_CONTYPE_MAIN, BMdGraphicsType.BMD_GRAPHICS_MAIN);
                gatheredElement.Cursor.Location = DPoint3d.Zero;
                elements.Add (gatheredElement.Create());
                if (elements != null)
                    SetTypeAndSymbology (ref elements, BMdGraphicsType.BMD_GRAPHICS_INSULATION);
                }
            else
                {
                double angle = 0.000;
                double length1 = 0.000;

                double xLength = m_radius * Math.Tan (m_endSegment_Angle * Math.PI / 180); //centerLineLength
                // xLength still uses the radius, so the joints coincide with the body's joints.
                // yLength and length2 use the enlarged width, which changes only how the length is
                // divided between them.
                double yLength = Math.Tan (m_endSegment_Angle * Math.PI / 180) * (m_radius - inGeometry.Width * 0.5); //originLength
                double length2 = Math.Tan (m_endSegment_Angle * Math.PI / 180) * inGeometry.Width * 0.5; //tangentLength

                double xIncrement = 0.000;
                double yIncrement = 0.000;
                double xCoord = xLength;
                double yCoord = 0.000;

                DVector3d vector = DVector3d.FromXYZ (0.0, 0.0, 0.0);
                // The pieces are added with main graphics type. They are restyled as insulation
                // once the element has been created.
                gatheredElement.AddSurface (inGeometry, inGeometry, (DPoint3d) vector, BMdGraphicsType.BMD_GRAPHICS_MAIN, BMdComponentType.BMD_CONTYPE_MAIN, yLength, length1, 0, -m_endSegment_Angle);

                gatheredElement.Cursor.Location = DPoint3d.Zero;
                gatheredElement.SaveBodySet(gatheredElement.Cursor.TranslatePointByDirection(gatheredElement.Cursor.Location, BMdCursorDirection.BMD_DIRECTION_YAW, inGeometry.Width / 2), 0);

                #region Segments
                for (int segment = 1; segment < m_numberOfSegments - 1; segment++)
                    {
                    angle = m_segment_Angle * segment;

                    xIncrement = length2 * Math.Cos (angle * Math.PI / 180);
                    yIncrement = length2 * Math.Sin (angle * Math.PI / 180);


                    xCoord = xCoord + xIncrement;
                    yCoord = yCoord + yIncrement;

                    gatheredElement.Cursor.Initialize();
                    gatheredElement.Cursor.Rotate (BMdCursorDirection.BMD_DIRECTION_PITCH, Angle.DegreesToRadians(-angle));
                    gatheredElement.Cursor.Location = DPoint3d.FromXYZ (xCoord, -yCoord, 0.0);
                    gatheredElement.AddSurface (inGeometry, inGeometry, (DPoint3d) vector, BMdGraphicsType.BMD_GRAPHICS_MAIN, BMdComponentType.BMD_CONTYPE_MAIN, yLength * 2, length1, -m_endSegment_Angle, -m_endSegment_Angle);
                    gatheredElement.SaveBodySet (gatheredElement.Cursor.Location, 0);

                    xCoord = xCoord + (xLength * 2) * Math.Cos (angle * Math.PI / 180) - xIncrement;
                    yCoord = yCoord + (xLength * 2) * Math.Sin (angle * Math.PI / 180) - yIncrement;

                    }
                #endregion
                #region End Segments Concluding

                angle = m_angle;

                xIncrement = length2 * Math.Cos (angle * Math.PI / 180);
                yIncrement = length2 * Math.Sin (angle * Math.PI / 180);

                xCoord = xCoord + xIncrement;
                yCoord = yCoord + yIncrement;

                gatheredElement.Cursor.Initialize();
                gatheredElement.Cursor.Rotate (BMdCursorDirection.BMD_DIRECTION_PITCH, Angle.DegreesToRadians(-m_angle));
                gatheredElement.Cursor.Location = DPoint3d.FromXYZ (xCoord, -yCoord, 0.0);
                gatheredElement.AddSurface (inGeometry, inGeometry, (DPoint3d) vector, BMdGraphicsType.BMD_GRAPHICS_MAIN, BMdComponentType.BMD_CONTYPE_MAIN, yLength, length1, -m_endSegment_Angle, 0);
                gatheredElement.SaveBodySet (gatheredElement.Cursor.Location, 0);

                #endregion

                gatheredElement.Cursor.Location = DPoint3d.Zero;
                elements.Add (gatheredElement.Create());
                if (elements != null)
                    SetTypeAndSymbology (ref elements, BMdGraphicsType.BMD_GRAPHICS_INSULATION);
                }
            return elements;
            }

        /// <summary>
        /// Produces lines already in the XZ plane, matching the port layout, because these elements
        /// are added after the rotation in Create3DElements.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
            {
            List<ElementHolder> elements = new List <ElementHolder>();

            if (m_numberOfSegments == 0)
                {
                // point1 is (0, 0, R), which lies at distance R from both the main port and the
                // run port, so the arc follows the bend radius.
                DPoint3d point1 = DPoint3d.FromXYZ (mainPort.Location.X, mainPort.Location.Y, mainPort.Location.Z + m_radius);
                DPoint3d point2 = DPoint3d.FromXYZ (runPort.Location.X, 0.000, runPort.Location.Z);
                elements.Add (_app.CreateArcElement (mainPort.Location, point1, point2));
                }
            else
                {
                double angle = 0.000;
                // A straight first half piece runs from the origin to the first joint at (xLength,
                // 0, 0).
                double xLength = m_radius * Math.Tan (m_endSegment_Angle * Math.PI / 180);                 //centerLineLength
                DPoint3d point1 = DPoint3d.FromXYZ (0.000, 0.000, 0.000);
                DPoint3d point2 = DPoint3d.FromXYZ (xLength, 0.000, 0.000);

                elements.Add (_app.CreateLineElement (point1, point2));

                // Each middle step advances 2·xLength at that piece's angle. This matches the
                // joints used by the solid body.
                for (int segment = 1; segment < m_numberOfSegments - 1; segment++)
                    {
                    angle = m_segment_Angle * segment;

                    point1 = point2;
                    point2.X += xLength * 2 * Math.Cos (angle * Math.PI / 180);
                    point2.Z += xLength * 2 * Math.Sin (angle * Math.PI / 180);

                    elements.Add (_app.CreateLineElement (point1, point2));
                    }

                // The closing half piece ends on the run port. For 2 segments over 90°, xLength =
                // R, so the line ends at (R, 0, R).
                angle = m_angle;

                point1 = point2;
                point2.X += xLength * Math.Cos (angle * Math.PI / 180);
                point2.Z += xLength * Math.Sin (angle * Math.PI / 180);

                elements.Add (_app.CreateLineElement (point1, point2));
                }
            if (elements != null)
                SetTypeAndSymbology (ref elements, BMdGraphicsType.BMD_GRAPHICS_CENTERLINE);

            return elements;
            }

        /// <summary>
        /// Reads the sizing properties and clamps them to valid ranges. Every corrected value
        /// except a segment count raised from 1 is written back through SetDoubleValue or
        /// SetIntValue.
        /// </summary>
        public void setFittingDefaults()
            {
            double defaultSize1 = 1;
            double defaultSize2 = 1;
            double limitForAngle = 90;
            double limitForAngle2 = 30;

            // Math.Abs makes negative inputs count by their magnitude before any limit is checked.
            m_angle = Math.Abs (_bmECObject.GetDoubleValue ("ANGLE"));
            m_endSegment_Angle = Math.Abs (_bmECObject.GetDoubleValue ("ENDSEGMENT_ANGLE"));
            m_main_Height = Math.Abs (_bmECObject.GetDoubleValue ("MAIN_HEIGHT"));
            m_main_Width = Math.Abs (_bmECObject.GetDoubleValue ("MAIN_WIDTH"));
            m_numberOfSegments = Math.Abs (_bmECObject.GetIntValue ("NUMBER_OF_SEGMENTS"));
            m_radius = Math.Abs (_bmECObject.GetDoubleValue ("RADIUS"));
            m_rad_To_Dia = Math.Abs (_bmECObject.GetDoubleValue ("RADIUS_TO_DIAMETER"));
            m_run_Height = Math.Abs (_bmECObject.GetDoubleValue ("RUN_HEIGHT"));
            m_run_Width = Math.Abs (_bmECObject.GetDoubleValue ("RUN_WIDTH"));
            m_segment_Angle = Math.Abs (_bmECObject.GetDoubleValue ("SEGMENT_ANGLE"));

            // Heights and widths below 1 are raised to 1.
            if (m_main_Height < defaultSize1)
                {
                m_main_Height = defaultSize1;
                _bmECObject.SetDoubleValue ("MAIN_HEIGHT", m_main_Height);
                }
            if (m_main_Width < defaultSize2)
                {
                m_main_Width = defaultSize2;
                _bmECObject.SetDoubleValue ("MAIN_WIDTH", m_main_Width);
                }
            if (m_run_Height < defaultSize1)
                {
                m_run_Height = defaultSize1;
                _bmECObject.SetDoubleValue ("RUN_HEIGHT", m_run_Height);
                }
            if (m_run_Width < defaultSize2)
                {
                m_run_Width = defaultSize2;
                _bmECObject.SetDoubleValue ("RUN_WIDTH", m_run_Width);
                }
            // The run size is forced to the main size, so the elbow never changes section.
            if (m_main_Height != m_run_Height)
                {
                m_run_Height = m_main_Height;
                _bmECObject.SetDoubleValue ("RUN_HEIGHT", m_run_Height);
                }
            if (m_main_Width != m_run_Width)
                {
                m_run_Width = m_main_Width;
                _bmECObject.SetDoubleValue ("RUN_WIDTH", m_run_Width);
                }
            // When height and width are within 0.001 of each other, the height is lowered to width
            // − 0.001. For example, 12 × 12 becomes 11.999 × 12, which keeps the section oval.
            if (Math.Abs (m_main_Height - m_main_Width) < 0.001)
                {
                m_main_Height = m_main_Width - 0.001;
                _bmECObject.SetDoubleValue ("MAIN_HEIGHT", m_main_Height);
                }
            if (Math.Abs (m_run_Height - m_run_Width) < 0.001)
                {
                m_run_Height = m_run_Width - 0.001;
                _bmECObject.SetDoubleValue ("RUN_HEIGHT", m_run_Height);
                }

            // The ratio is clamped to the range 1 to 6 before the radius is derived from it.
            if (m_rad_To_Dia < 1.0)
                {
                m_rad_To_Dia = 1.0;
                _bmECObject.SetDoubleValue ("RADIUS_TO_DIAMETER", m_rad_To_Dia);
                }
            if (m_rad_To_Dia > 6.0)
                {
                m_rad_To_Dia = 6.0;
                _bmECObject.SetDoubleValue ("RADIUS_TO_DIAMETER", m_rad_To_Dia);
                }

            // For a double-wall component the radius includes the insulation on both sides. For
            // example, a height of 10, insulation of 1 and a ratio of 1.5 give (10 + 2) × 1.5 =
            // 18, or 15 without the double wall.
            String type = GetPropertyAsString ("COMPONENT_TYPE", false);
            type = type.ToLower ();
            if (type.Contains ("doublewall"))
                m_radius = (m_main_Height + 2 * _insulationThickness) * m_rad_To_Dia;
            else
                m_radius = (m_main_Height) * m_rad_To_Dia;
            _bmECObject.SetDoubleValue ("RADIUS", m_radius);

            // The bend angle is limited to the range 30° to 90°.
            if (m_angle < limitForAngle2)
                {
                m_angle = limitForAngle2;
                _bmECObject.SetDoubleValue ("ANGLE", m_angle);
                }
            if (m_angle > limitForAngle)
                {
                m_angle = limitForAngle;
                _bmECObject.SetDoubleValue ("ANGLE", m_angle);
                }

            // For the smooth bend, the segment angle is the whole bend angle and the end angle is
            // half of it.
            if (m_numberOfSegments == 0)
                {
                m_segment_Angle = m_angle;
                m_endSegment_Angle = m_angle * 0.5;
                }
            else if (m_numberOfSegments > 0)
                {
                // More than 19 segments is capped at 19, and the capped value is stored.
                if (m_numberOfSegments > 19)
                    {
                    m_numberOfSegments = 19;
                    _bmECObject.SetIntValue ("NUMBER_OF_SEGMENTS", m_numberOfSegments);
                    }

                // A single segment is treated as 2, because the formula below divides by (segments
                // − 1). This value is not written back.
                if (m_numberOfSegments == 1)
                    m_numberOfSegments = 2;

                // For example, 90° over 4 segments gives a segment angle of 30° and an end angle
                // of 15°.
                m_segment_Angle = m_angle / (m_numberOfSegments-1);
                m_endSegment_Angle = m_segment_Angle * 0.5;
                }

            // Both derived angles are always written back, whichever branch ran.
            _bmECObject.SetDoubleValue ("SEGMENT_ANGLE", m_segment_Angle);
            _bmECObject.SetDoubleValue ("ENDSEGMENT_ANGLE", m_endSegment_Angle);

            }
        }
    }
