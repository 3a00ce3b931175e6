/*
 * Builds the 3D body, insulation and centre line of a round HVAC elbow made of straight mitred
 * segments, and places its two ports. Setup first calls setFittingDefaults, which reads the bend
 * angle, diameters, radius ratio and segment angle from the EC object, clamps them and writes
 * corrected values back into the m_ fields. It then puts the main port at the origin facing −X and
 * the run port on an arc of m_radius turned by m_angle. Create3DElements calls Setup, walks a
 * gathered-element cursor segment by segment while the diameter tapers from main to run size, and
 * rotates the result into the port frame. CreateInsulation repeats the same walk with widened
 * diameters, and CreateCenterLine draws chords of the same arc, so both read the fields as Setup
 * last left them.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// An elbow fitting with a main port (ID 1) and a run port (ID 2). Its body is split into
    /// m_numberOfSegments equal segments plus an optional shorter end segment.
    /// </summary>
    public class HvacRoundSegmentedElbow : HvacComponent
    {
        #region Variables
        bool m_initialized;
        /// <summary>
        /// Total bend in degrees, clamped to 10..90 by setFittingDefaults.
        /// </summary>
        double m_angle;
        double m_main_Diameter;
        /// <summary>
        /// Angle left over after the equal segments, as m_angle − m_segment_Angle ×
        /// m_numberOfSegments. Zero when that remainder was absorbed into the segments.
        /// </summary>
        double m_endSegment_Angle;
        int m_numberOfSegments;
        /// <summary>
        /// Centreline bend radius: the main diameter (plus two insulation thicknesses for
        /// double-wall types) times m_rad_To_Dia.
        /// </summary>
        double m_radius;
        /// <summary>
        /// Ratio of bend radius to diameter, clamped to 1..6.
        /// </summary>
        double m_rad_To_Dia;
        double m_run_Diameter;
        /// <summary>
        /// Angle swept by each equal segment. It is never below 3 after setFittingDefaults.
        /// </summary>
        double m_segment_Angle;
        #endregion

        #region Prrotected Members
        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;
        #endregion

        /// <summary>
        /// The ports are added in a fixed order. Setup later re-reads them by index, so main must
        /// stay at index 0 and run at index 1.
        /// </summary>
        public HvacRoundSegmentedElbow()
        {
            _discipline = (ushort)BMdDiscipline.HVAC;
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        public override void Setup()
        {
            if (m_initialized == false)
                m_initialized = true;

            base.Setup();
            // Ports are fetched again from _ports by index. If an entry is not a RoundGasPort,
            // `as` yields null and the null checks below skip that port.
            mainPort = _ports[0] as RoundGasPort;
            if (_ports.Count > 1)
                runPort = _ports[1] as RoundGasPort;

            // Must run before any geometry below, because every m_ field used here is filled or
            // clamped by it.
            setFittingDefaults();

            DVector3d direction = DVector3d.FromXYZ(-1, 0, 0);
            DPoint3d portLocation = DPoint3d.FromXYZ(0, 0, 0);
            if (mainPort != null)
            {
                mainPort.Location = portLocation;
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = direction;
                mainPort.Diameter = m_main_Diameter;
            }

            // Run-port position on the bend arc. For m_angle 90 and radius R it gives offSetX = R
            // and offSetZ = R. For 45 it gives 0.707R and 0.293R.
            double angle = m_angle * Math.PI / 180;
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            double offSetX = m_radius * sin;
            double offSetZ = m_radius - m_radius * cos;

            BMCursor tmpCursor = new BMCursor();
            // Turning a fresh cursor by −angle gives the run port's frame. Column 0 becomes the
            // port direction and column 2 its orientation.
            tmpCursor.Rotate(BMdCursorDirection.Out, -angle);
            DVector3d tmpPortDirection = tmpCursor.Orientation.GetColumn(0);
            DVector3d tmpPortOrientation = tmpCursor.Orientation.GetColumn(2);
            tmpPortOrientation.NormalizeInPlace();
            tmpPortDirection.NormalizeInPlace();
            portLocation.X += offSetX;
            portLocation.Z += offSetZ;
            if (runPort != null)
            {
                runPort.Location = portLocation;
                runPort.Orientation = tmpPortOrientation;
                runPort.Direction = tmpPortDirection;
                runPort.Diameter = m_run_Diameter;
            }

            // Placement points are cleared and rebuilt on every call, so calling Setup repeatedly
            // does not duplicate them.
            _placementPoints.Clear();
            if (mainPort != null)
            {
                PlacementPoint Pp = new PlacementPoint(mainPort);
                Pp.IsPort = true;
                _placementPoints.Add(Pp);
            }
            if (runPort != null)
            {
                PlacementPoint Pp = new PlacementPoint(runPort);
                Pp.IsPort = true;
                _placementPoints.Add(Pp);
            }
        }

        public override List<ElementHolder> Create3DElements()
        {
            this.surfaceArea = 0;
            List<ElementHolder> eh = new List<ElementHolder>();
            Setup();
            BMechEndData startEnd = new BMechEndData();
            startEnd.Width = m_main_Diameter;
            startEnd.Depth = m_main_Diameter;
            startEnd.Shape = BMdEndShape.Round;
            // Diameter change per degree of bend, so the taper is linear in angle. For main 10,
            // run 12 and bend 90 this is 0.0222 per degree, or 0.667 across a 30° segment.
            double diameterDiff = (m_run_Diameter - m_main_Diameter) / m_angle;
            // Segment length along its axis, from offSet = R/cos(θ/2) − R and height = (R −
            // offSet)·tan(θ/2)·2. For R = 20 and θ = 30: offSet = 0.706 and height =
            // 19.294·0.268·2 ≈ 10.34.
            double offSet = m_radius / Math.Cos(m_segment_Angle * Math.PI / 360) - m_radius;
            BMechEndData endEnd = new BMechEndData();
            endEnd.Width = startEnd.Width + diameterDiff * m_segment_Angle;
            endEnd.Depth = endEnd.Width;
            endEnd.Shape = BMdEndShape.Round;
            BMGatheredElement ge = _app.CreateGatheredElement();
            ge.isHVAC = true;
            ge.Cursor.Initialize();
            ge.Cursor.Location = DPoint3d.Zero;
            double angle = 0;
            double length = 0;
            double height = (m_radius - offSet) * Math.Tan(m_segment_Angle * Math.PI / 360) * 2;  //adjacent*tan(angle/2)*2
            double offSetX = 0;
            double offSetZ = 0;
            DPoint3d nextSegPoint = DPoint3d.FromXYZ(0, 0, 0);

            // The first segment's axis is turned by half a segment angle, so each segment's
            // heading bisects the arc it covers.
            angle = m_segment_Angle * 0.5;
            ge.Cursor.Rotate(BMdCursorDirection.Up, Angle.DegreesToRadians(-angle));

            // Each pass adds one segment at the cursor, then moves the cursor by height along the
            // current heading and turns it a further full segment angle. The next segment's start
            // diameter is the previous end diameter.
            for (int i = 1; i <= m_numberOfSegments; i++)
            {
                ge.AddSurface(startEnd, endEnd, nextSegPoint, BMdGraphicsType.OutsideSurface, BMdComponentType.MultiFittingPiece, height, length, -m_segment_Angle * 0.5, -m_segment_Angle * 0.5, true);
                ge.SaveBodySet(ge.Cursor.Location);  //save the component at the node

                // The start of the next segment accumulates along the heading. The cursor is
                // placed at (offSetX, −offSetZ, 0), so the body is built in the X–Y plane turning
                // toward −Y.
                offSetX += height * Math.Cos(angle * Math.PI / 180);
                offSetZ += height * Math.Sin(angle * Math.PI / 180);
                startEnd.Width = endEnd.Width;
                startEnd.Depth = startEnd.Width;
                endEnd.Width = startEnd.Width + diameterDiff * m_segment_Angle;
                endEnd.Depth = endEnd.Width;
                ge.Cursor.Initialize();
                angle += m_segment_Angle;
                ge.Cursor.Rotate(BMdCursorDirection.Up, Angle.DegreesToRadians(-angle));
                ge.Cursor.Location = DPoint3d.FromXYZ(offSetX, -offSetZ, 0);
            }
            //Last Elemant
            if (m_endSegment_Angle > 1)
            {
                // The end segment is drawn only when the remainder exceeds 1°. Its heading is
                // m_angle − half the end angle, so it finishes at the full bend. Its length uses
                // the same formula as above with the end angle, and its far diameter is set
                // exactly to the run diameter.
                angle = m_angle - m_endSegment_Angle * 0.5;
                ge.Cursor.Initialize();
                ge.Cursor.Rotate(BMdCursorDirection.Up, Angle.DegreesToRadians(-angle));
                ge.Cursor.Location = DPoint3d.FromXYZ(offSetX, -offSetZ, 0);
                startEnd.Width = endEnd.Width;
                startEnd.Depth = startEnd.Width;
                endEnd.Width = m_run_Diameter;
                endEnd.Depth = m_run_Diameter;
                offSet = m_radius / Math.Cos(m_endSegment_Angle * Math.PI / 360) - m_radius;
                height = (m_radius - offSet) * Math.Tan(m_endSegment_Angle * Math.PI / 360) * 2;  //adjacent*tan(angle/2)*2
                ge.AddSurface(startEnd, endEnd, nextSegPoint, BMdGraphicsType.OutsideSurface, BMdComponentType.MultiFittingPiece, height, length, -m_endSegment_Angle * 0.5, -m_endSegment_Angle * 0.5, true);
                ge.SaveBodySet(ge.Cursor.Location);  //save the component at the node
            }
            // The cursor is reset to the origin before Create, after the per-segment body sets
            // have been saved.
            ge.Cursor.Location = DPoint3d.Zero;
            eh.Add(ge.Create());
            CalculateOutsideSurfaceArea(ge.SurfaceArea);
            SetTypeAndSymbology(ref eh, BMdGraphicsType.OutsideSurface);
            // Insulation is built only for a non-zero thickness, and before the rotation below so
            // that it is rotated together with the body.
            if (_insulationThickness != 0)
            {
                List<ElementHolder> insulations = CreateInsulation();
                if (insulations != null)
                    eh.AddRange(insulations);
            }

            //Reposition Curves to match Ports
            DPoint3d elbowInOrigin = DPoint3d.Zero;
            // With these rows, a point (x, y, z) maps to (x, z, −y). The segment path built at
            // (offSetX, −offSetZ, 0) therefore lands at (offSetX, 0, offSetZ), the X–Z plane where
            // Setup placed the run port.
            DMatrix3d rotation = DMatrix3d.Zero;
            DVector3d xaxis = DVector3d.FromXYZ(1, 0, 0);
            DVector3d yaxis = DVector3d.FromXYZ(0, 0, 1);
            DVector3d zaxis = DVector3d.FromXYZ(0, -1, 0);
            rotation.InitRows(ref xaxis, ref yaxis, ref zaxis);
            _app.TranslateElement(eh, rotation, elbowInOrigin);

            // End preps and the centre line are added after the rotation, so they are not
            // transformed and are built directly in the port frame.
            eh.AddRange(CreateHvacEndPreps());
            List<ElementHolder> centerLine = CreateCenterLine();
            if (centerLine != null)
                eh.AddRange(centerLine);
            return eh;
        }

        /// <summary>
        /// Repeats the segment walk of Create3DElements with every diameter enlarged by twice
        /// _insulationThickness. The taper per degree is unchanged, so the layer keeps a constant
        /// thickness along the bend.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> eh = new List<ElementHolder>();
            BMGatheredElement ge = _app.CreateGatheredElement();
            ge.Cursor.Initialize();
            ge.Cursor.Location = DPoint3d.Zero;
            BMechEndData startEnd = new BMechEndData();
            startEnd.Width = m_main_Diameter + _insulationThickness * 2;
            startEnd.Depth = startEnd.Width;
            startEnd.Shape = BMdEndShape.Round;
            double diameterDiff = (m_run_Diameter - m_main_Diameter) / m_angle;
            double offSet = m_radius / Math.Cos(m_segment_Angle * Math.PI / 360) - m_radius;
            BMechEndData endEnd = new BMechEndData();
            endEnd.Width = startEnd.Width + diameterDiff * m_segment_Angle;
            endEnd.Depth = endEnd.Width;
            endEnd.Shape = BMdEndShape.Round;
            double angle = 0;
            double length = 0;
            double height = (m_radius - offSet) * Math.Tan(m_segment_Angle * Math.PI / 360) * 2;  //adjacent*tan(angle/2)*2
            double offSetX = 0;
            double offSetZ = 0;
            DPoint3d nextSegPoint = DPoint3d.FromXYZ(0, 0, 0);

            angle = m_segment_Angle * 0.5;
            ge.Cursor.Rotate(BMdCursorDirection.Up, Angle.DegreesToRadians(-angle));

            for (int i = 1; i <= m_numberOfSegments; i++)
            {
                ge.AddSurface(startEnd, endEnd, nextSegPoint, BMdGraphicsType.OutsideSurface, BMdComponentType.MultiFittingPiece, height, length, -m_segment_Angle * 0.5, -m_segment_Angle * 0.5, true);
                ge.SaveBodySet(ge.Cursor.Location);  //save the component at the node

                offSetX += height * Math.Cos(angle * Math.PI / 180);
                offSetZ += height * Math.Sin(angle * Math.PI / 180);
                startEnd.Width = endEnd.Width;
                startEnd.Depth = startEnd.Width;
                endEnd.Width = startEnd.Width + diameterDiff * m_segment_Angle;
                endEnd.Depth = endEnd.Width;
                ge.Cursor.Initialize();
                angle += m_segment_Angle;
                ge.Cursor.Rotate(BMdCursorDirection.Up, Angle.DegreesToRadians(-angle));
                ge.Cursor.Location = DPoint3d.FromXYZ(offSetX, -offSetZ, 0);
            }
            //Last Elemant
            if (m_endSegment_Angle > 1)
            {
                angle = m_angle - m_endSegment_Angle * 0.5;
                ge.Cursor.Initialize();
                ge.Cursor.Rotate(BMdCursorDirection.Up, Angle.DegreesToRadians(-angle));
                ge.Cursor.Location = DPoint3d.FromXYZ(offSetX, -offSetZ, 0);
                startEnd.Width = endEnd.Width;
                startEnd.Depth = startEnd.Width;
                // The final end segment closes at the run diameter plus two insulation
                // thicknesses, matching the widening applied at the start.
                endEnd.Width = m_run_Diameter + _insulationThickness * 2;
                endEnd.Depth = endEnd.Width;
                offSet = m_radius / Math.Cos(m_endSegment_Angle * Math.PI / 360) - m_radius;
                height = (m_radius - offSet) * Math.Tan(m_endSegment_Angle * Math.PI / 360) * 2;  //adjacent*tan(angle/2)*2
                ge.AddSurface(startEnd, endEnd, nextSegPoint, BMdGraphicsType.OutsideSurface, BMdComponentType.MultiFittingPiece, height, length, -m_endSegment_Angle * 0.5, -m_endSegment_Angle * 0.5, true);
                ge.SaveBodySet(ge.Cursor.Location);  //save the component at the node
            }
            ge.Cursor.Location = DPoint3d.Zero;
            eh.Add(ge.Create());
            if (eh != null)
                SetTypeAndSymbology(ref eh, BMdGraphicsType.Insulation);
            return eh;
        }

        /// <summary>
        /// A polyline of chords on a circle of radius m_radius in the X–Z plane, starting at the
        /// origin. At step k the angle is 90 − kθ, giving X = R·sin(kθ) and Z = R(1 − cos(kθ)). The
        /// first point is therefore (0, 0, 0).
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> eh = new List<ElementHolder>();
            double angle = 90;
            DPoint3d cursorPosition = DPoint3d.FromXYZ(0, 0, 0);
            DPoint3d newPosition = DPoint3d.FromXYZ(0, 0, 0);
            for (int i = 0; i < m_numberOfSegments; i++)
            {
                angle = angle - m_segment_Angle;
                newPosition.X = m_radius * Math.Cos(angle * Math.PI / 180);
                newPosition.Z = m_radius - m_radius * Math.Sin(angle * Math.PI / 180);
                eh.Add(_app.CreateLineElement(cursorPosition, newPosition));
                cursorPosition = newPosition;
            }
            // The closing chord ends at the full bend m_angle, the same point Setup uses for the
            // run port.
            angle = 90 - m_angle;
            newPosition.X = m_radius * Math.Cos(angle * Math.PI / 180);
            newPosition.Z = m_radius - m_radius * Math.Sin(angle * Math.PI / 180);
            eh.Add(_app.CreateLineElement(cursorPosition, newPosition));
            if (eh != null)
                SetTypeAndSymbology(ref eh, BMdGraphicsType.CenterLine);
            return eh;
        }

        /// <summary>
        /// Reads the fitting properties, clamps them and writes every corrected value back to
        /// _bmECObject, so the stored properties match what is drawn. Segment rules are applied in
        /// a fixed order: count, single-segment fallback, 3° minimum, then absorbing a small
        /// remainder.
        /// </summary>
        public void setFittingDefaults()
        {
            double minimumDiameter = 1;
            double maxAngle = 90;
            double minAngle = 10;
            double minSegmentAngle = 3;
            double extraSegmentAngle = 0.3;

            m_angle = _bmECObject.GetDoubleValue("ANGLE");
            m_main_Diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            m_run_Diameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            m_rad_To_Dia = _bmECObject.GetDoubleValue("RADIUS_TO_DIAMETER");
            m_segment_Angle = _bmECObject.GetDoubleValue("SEGMENT_ANGLE");

            if (m_main_Diameter < minimumDiameter)
            {
                m_main_Diameter = minimumDiameter;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
            }
            if (m_run_Diameter < minimumDiameter)
            {
                m_run_Diameter = minimumDiameter;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
            }
            if (m_angle < minAngle)
            {
                m_angle = minAngle;
                _bmECObject.SetDoubleValue("ANGLE", m_angle);
            }
            if (m_angle > maxAngle)
            {
                m_angle = maxAngle;
                _bmECObject.SetDoubleValue("ANGLE", m_angle);
            }
            // Truncating division. Bend 90 with segment 25 gives 3 segments and a remainder of 15.
            m_numberOfSegments = (int)(m_angle / m_segment_Angle);
            // A segment angle larger than the bend, or a negative one, gives a count below 1. The
            // whole bend then becomes a single segment.
            if (m_numberOfSegments < 1)
            {
                m_segment_Angle = m_angle / 1;
                m_endSegment_Angle = 0;
                m_numberOfSegments = (int)(m_angle / m_segment_Angle);
                _bmECObject.SetDoubleValue("SEGMENT_ANGLE", m_segment_Angle);
            }
            // Raising the segment angle to 3° recomputes the count. For a bend of 10 and segment
            // 2, this gives 3 segments and a remainder of 1.
            if (m_segment_Angle < minSegmentAngle)
            {
                m_segment_Angle = minSegmentAngle;
                m_numberOfSegments = (int)(m_angle / m_segment_Angle);
                _bmECObject.SetDoubleValue("SEGMENT_ANGLE", m_segment_Angle);
            }
            m_endSegment_Angle = m_angle - m_segment_Angle * m_numberOfSegments;
            // A remainder under 30% of a segment is spread over the equal segments. For bend 90
            // and segment 22: 4 segments leave 2, which is less than 6.6, so the segment becomes
            // 22.5 and there is no end segment.
            if (m_endSegment_Angle > 0 && m_endSegment_Angle < m_segment_Angle * extraSegmentAngle)
            {
                m_endSegment_Angle = 0;
                m_segment_Angle = m_angle / m_numberOfSegments;
                _bmECObject.SetDoubleValue("SEGMENT_ANGLE", m_segment_Angle);
            }

            if (m_rad_To_Dia < 1)
            {
                m_rad_To_Dia = 1;
                _bmECObject.SetDoubleValue("RADIUS_TO_DIAMETER", m_rad_To_Dia);
            }
            if (m_rad_To_Dia > 6)
            {
                m_rad_To_Dia = 6;
                _bmECObject.SetDoubleValue("RADIUS_TO_DIAMETER", m_rad_To_Dia);
            }
            // For double-wall component types, the radius is based on the main diameter plus both
            // insulation layers instead of the bare main diameter.
            String componentType = GetPropertyAsString("COMPONENT_TYPE", false);
            componentType = componentType.ToLower();
            if (componentType.Contains("doublewall"))
                m_radius = (m_main_Diameter + 2 * _insulationThickness) * m_rad_To_Dia;
            else
                m_radius = m_main_Diameter * m_rad_To_Dia;
            _bmECObject.SetDoubleValue("RADIUS", m_radius);
        }
    }
}
