/*
 * Models a round mitered HVAC elbow. It reads and clamps its angle, diameters, segment count,
 * radius ratio and offset, places a main and a run port, and builds the solid body, optional
 * insulation and centerline as a chain of mitred segments. Setup must run before any geometry is
 * built, because it refreshes both ports and every field from the property object.
 * Create3DElements calls it first, and CreateInsulation and CreateCenterLine rely on the fields it
 * leaves. The body and insulation are drawn with the bend in the XY plane and the offset along Z,
 * then rotated into the port frame; the centerline is drawn directly in that frame.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Elbow with two round ports whose body turns through m_angle in m_numberOfMitres equal steps,
    /// tapering from the main diameter to the run diameter and rising by m_offset along the way.
    /// </summary>
    public class HvacRoundMiteredElbow : HvacComponent
    {
        private bool m_initialized = false;
        private double m_angle;
        /// <summary>
        /// Half of m_segment_Angle; the first and last pieces are half-length, so they turn through
        /// only this much.
        /// </summary>
        private double m_endSegment_Angle;
        private double m_main_Diameter;
        /// <summary>
        /// Mitre joints, which is the clamped segment count minus one, so 1 to 18.
        /// </summary>
        private int m_numberOfMitres;
        /// <summary>
        /// Centerline bend radius: the larger diameter times the radius-to-diameter ratio, set in
        /// setFittingDefaults.
        /// </summary>
        private double m_radius;
        private double m_rad_To_Dia;
        private double m_run_Diameter;
        private double m_segment_Angle;
        /// <summary>
        /// Lateral rise of the run end, clamped to at most m_radius in magnitude.
        /// </summary>
        private double m_offset;

        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;

        public HvacRoundMiteredElbow()
            : base()
        {
            _discipline = 0;
            this.mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            this.runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            // Order matters: Setup treats _ports[0] as the main port and _ports[1] as the run
            // port.
            this._ports.Add(mainPort);
            this._ports.Add(runPort);
        }

        public override void Setup()
        {
            if (!m_initialized)
            {
                m_initialized = true;
            }
            base.Setup();
            // Ports are re-read after base.Setup; the as-cast yields null for a port that is not a
            // RoundGasPort, which is why later steps check for null.
            mainPort = this._ports[0] as RoundGasPort;
            if (this._ports.Count > 1)
                runPort = this._ports[1] as RoundGasPort;
            // Must come before port placement, since the run location uses m_angle, m_radius and
            // m_offset.
            setFittingDefaults();

            // The main port sits at the origin facing -X with +Z as its orientation.
            DVector3d directionVector = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
            DPoint3d originPoint = DPoint3d.FromXYZ(0, 0, 0);
            if (null != mainPort)
            {
                mainPort.Location = originPoint;
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1.0);
                mainPort.Direction = directionVector;
                mainPort.Diameter = m_main_Diameter;
            }
            double theta = m_angle * Math.PI / 180;
            double cosTheta = Math.Cos(theta);
            double sinTheta = Math.Sin(theta);
            // Run port lies at (R sinθ, offset, R − R cosθ); for 90° and R = 18 that is (18,
            // offset, 18).
            double runOrigin = m_radius * sinTheta;
            double offsetOrigin = m_offset;
            double mainOrigin = m_radius - m_radius * cosTheta;
            BMCursor cursor = new BMCursor();
            // Rotating a fresh cursor by −θ about Y turns its X column into the run port's
            // outgoing direction and its Z column into the run orientation.
            cursor.Rotate(BMdCursorDirection.Y, -theta);
            directionVector = cursor.Orientation.GetColumn(0);
            DVector3d orientationVector = cursor.Orientation.GetColumn(2);
            orientationVector.NormalizeInPlace();
            directionVector.NormalizeInPlace();
            originPoint.X += runOrigin;
            originPoint.Y += offsetOrigin;
            originPoint.Z += mainOrigin;
            if (null != runPort)
            {
                runPort.Location = originPoint;
                runPort.Orientation = orientationVector;
                runPort.Direction = directionVector;
                runPort.Diameter = m_run_Diameter;
            }
            if (null != mainPort)
            {
                // Placement points are rebuilt on each call, main first, then run.
                _placementPoints.Clear();
                PlacementPoint placementPt1 = new PlacementPoint(mainPort);
                placementPt1.IsPort = true;
                _placementPoints.Add(placementPt1);
            }
            if (null != runPort)
            {
                PlacementPoint placementPt2 = new PlacementPoint(runPort);
                placementPt2.IsPort = true;
                _placementPoints.Add(placementPt2);
            }
        }

        public override List<ElementHolder> Create3DElements()
        {
            // Reset so repeated calls do not accumulate area.
            surfaceArea = 0;
            List<ElementHolder> graphicsElements = new List<ElementHolder>();
            // Refreshes ports and fields so the geometry matches the current property values.
            this.Setup();

            BMechEndData bodyDataFront = new BMechEndData();
            bodyDataFront.Width = m_main_Diameter;
            bodyDataFront.Depth = bodyDataFront.Width;
            bodyDataFront.Shape = BMdEndShape.CIRCULAR;
            // Diameter change per full segment. Example: main 12, run 10, two mitres gives −1, so
            // widths go 12 → 11.5 → 10.5 → 10.
            double deltaToOrigin = (m_run_Diameter - m_main_Diameter) / m_numberOfMitres;
            BMechEndData bodyDataBack = new BMechEndData();
            bodyDataBack.Width = bodyDataFront.Width + (deltaToOrigin * 0.5);
            bodyDataBack.Depth = bodyDataBack.Width;
            bodyDataBack.Shape = BMdEndShape.CIRCULAR;
            BMGatheredElement gatheredElement = _app.CreateGatheredElement();
            gatheredElement.isHVAC = true;
            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Location = DPoint3d.Zero;

            double angleStep = 0;
            double surfaceOffset = 0;
            // Half-length of a mitre segment, R·tan(half segment angle); with R 18 and 15° it is
            // about 4.82.
            double dX = m_radius * Math.Tan(m_endSegment_Angle * Math.PI / 180);
            double X = dX;
            double Y = 0;
            // The offset is spread as half a step on each end piece and a full offset/n on each
            // middle piece, which sums to m_offset.
            double offsetStep = m_offset / (m_numberOfMitres * 2);
            double Z = offsetStep;
            DVector3d orientationVector = DVector3d.FromXYZ(0, 0, offsetStep);

            // First half-length piece from the origin along +X, with no turn at its start.
            gatheredElement.AddSurface(bodyDataFront, bodyDataBack, orientationVector, BMdGraphicsType.SOLID, BMdComponentType.DUCT, dX, surfaceOffset, 0, -m_endSegment_Angle, true);
            gatheredElement.Cursor.Location = DPoint3d.Zero;
            // The body set is saved at a point shifted half the front width along the cursor's Y.
            gatheredElement.SaveBodySet(gatheredElement.Cursor.TranslatePointByDirection(gatheredElement.Cursor.Location, BMdCursorDirection.Y, bodyDataFront.Width * 0.5), 0);

            orientationVector = DVector3d.FromXYZ(0, 0, offsetStep * 2);

            // Middle segments. Each is rotated by −k·segment angle about Z and placed at the
            // running end point; Y is negated to match that rotation sign.
            for (int indx = 1; indx < m_numberOfMitres; indx++)
            {
                angleStep = m_segment_Angle * indx;
                gatheredElement.Cursor.Initialize();
                gatheredElement.Cursor.Rotate(BMdCursorDirection.Z, Angle.DegreesToRadians(-angleStep));
                gatheredElement.Cursor.Location = DPoint3d.FromXYZ(X, -Y, Z);

                // Each piece starts at the width where the previous one ended.
                bodyDataFront.Width = bodyDataBack.Width;
                bodyDataFront.Depth = bodyDataFront.Width;
                bodyDataBack.Width = bodyDataFront.Width + deltaToOrigin;
                bodyDataBack.Depth = bodyDataBack.Width;

                gatheredElement.AddSurface(bodyDataFront, bodyDataBack, orientationVector, BMdGraphicsType.SOLID, BMdComponentType.DUCT, dX * 2, surfaceOffset, -m_endSegment_Angle, -m_endSegment_Angle, true);
                gatheredElement.SaveBodySet(gatheredElement.Cursor.Location, 0);

                // Advance the end point by one full segment length along this segment's heading.
                X += dX * 2 * Math.Cos(angleStep * Math.PI / 180);
                Y += dX * 2 * Math.Sin(angleStep * Math.PI / 180);
                Z += m_offset / m_numberOfMitres;
            }

            // Closing half piece, turned by the full angle; its back width is forced to the run
            // diameter so rounding in the taper cannot leave a gap.
            angleStep = m_angle;
            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Rotate(BMdCursorDirection.Z, Angle.DegreesToRadians(-m_angle));
            gatheredElement.Cursor.Location = DPoint3d.FromXYZ(X, -Y, Z);
            bodyDataFront.Width = bodyDataBack.Width;
            bodyDataFront.Depth = bodyDataFront.Width;
            bodyDataBack.Width = m_run_Diameter;
            bodyDataBack.Depth = bodyDataBack.Width;
            // Same half step as the first piece, completing the total offset.
            offsetStep = m_offset * 0.5 / m_numberOfMitres;
            orientationVector = DVector3d.FromXYZ(0, 0, offsetStep);
            gatheredElement.AddSurface(bodyDataFront, bodyDataBack, orientationVector, BMdGraphicsType.SOLID, BMdComponentType.DUCT, dX, surfaceOffset, -m_endSegment_Angle, 0, true);
            gatheredElement.SaveBodySet(gatheredElement.Cursor.Location, 0);

            gatheredElement.Cursor.Location = DPoint3d.Zero;

            graphicsElements.Add(gatheredElement.Create());
            // Area is taken from the body only, before insulation is added.
            CalculateOutsideSurfaceArea(gatheredElement.SurfaceArea);
            SetTypeAndSymbology(ref graphicsElements, BMdGraphicsType.SOLID);
            // Insulation is built in the same local frame and is added before the rotation so it
            // moves with the body.
            if (_insulationThickness != 0)
            {
                List<ElementHolder> insulationElements = CreateInsulation();
                if (insulationElements != null)
                    graphicsElements.AddRange(insulationElements);
            }
            DPoint3d translationPoint = DPoint3d.Zero;
            DMatrix3d orientationMatrix = DMatrix3d.Zero;
            // These rows map (x, y, z) to (x, z, −y), so a build point (X, −Y, Z) lands at (X, Z,
            // Y). That puts the bend rise on Z and the offset on Y, as in Setup.
            DVector3d newX = DVector3d.FromXYZ(1.0, 0.0, 0.0);
            DVector3d newY = DVector3d.FromXYZ(0, 0, 1.0);
            DVector3d newZ = DVector3d.FromXYZ(0, -1.0, 0.0);
            orientationMatrix.InitRows(ref newX, ref newY, ref newZ);
            
            _app.TranslateElement(graphicsElements, orientationMatrix, translationPoint);
            // End preps and the centerline are added after the rotation and are left
            // untransformed.
            graphicsElements.AddRange(CreateHvacEndPreps());
            graphicsElements.AddRange(CreateCenterLine());
            return graphicsElements;
        }

        /// <summary>
        /// Repeats the body's segment chain with every width enlarged by twice the insulation
        /// thickness, so the taper and mitres line up with the duct.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> insulationElements = new List<ElementHolder>();
            BMGatheredElement insulationHolder = _app.CreateGatheredElement();
            insulationHolder.Cursor.Initialize();
            insulationHolder.Cursor.Location = DPoint3d.Zero;
            BMechEndData bodyDataFront = new BMechEndData();
            bodyDataFront.Width = m_main_Diameter + (_insulationThickness * 2);
            bodyDataFront.Depth = bodyDataFront.Width;
            bodyDataFront.Shape = BMdEndShape.CIRCULAR;

            double deltaToOrigin = (m_run_Diameter - m_main_Diameter) / m_numberOfMitres;
            BMechEndData bodyDataBack = new BMechEndData();
            // Same half-step taper as the body, measured from the bare main diameter plus the
            // insulation.
            bodyDataBack.Width = m_main_Diameter + (deltaToOrigin * 0.5) + (_insulationThickness * 2);
            bodyDataBack.Depth = bodyDataBack.Width;
            bodyDataBack.Shape = BMdEndShape.CIRCULAR;

            double angleStep = 0;
            double surfaceOffset = 0;
            double dX = m_radius * Math.Tan(m_endSegment_Angle * Math.PI / 180);
            double X = dX;
            double Y = 0;
            double offsetStep = m_offset / (m_numberOfMitres * 2);
            double Z = offsetStep;
            DVector3d orientationVector = DVector3d.FromXYZ(0, 0, offsetStep);

            insulationHolder.AddSurface(bodyDataFront, bodyDataBack, orientationVector, BMdGraphicsType.SOLID, BMdComponentType.DUCT, dX, surfaceOffset, 0, -m_endSegment_Angle, true);
            insulationHolder.Cursor.Location = DPoint3d.Zero;
            insulationHolder.SaveBodySet(insulationHolder.Cursor.TranslatePointByDirection(insulationHolder.Cursor.Location, BMdCursorDirection.Y, bodyDataFront.Width * 0.5), 0);

            orientationVector = DVector3d.FromXYZ(0, 0, offsetStep * 2);

            for (int indx = 1; indx < m_numberOfMitres; indx++)
            {
                angleStep = m_segment_Angle * indx;
                insulationHolder.Cursor.Initialize();
                insulationHolder.Cursor.Rotate(BMdCursorDirection.Z, Angle.DegreesToRadians(-angleStep));
                insulationHolder.Cursor.Location = DPoint3d.FromXYZ(X, -Y, Z);

                bodyDataFront.Width = bodyDataBack.Width;
                bodyDataFront.Depth = bodyDataFront.Width;
                bodyDataBack.Width = bodyDataFront.Width + deltaToOrigin;
                bodyDataBack.Depth = bodyDataBack.Width;

                insulationHolder.AddSurface(bodyDataFront, bodyDataBack, orientationVector, BMdGraphicsType.SOLID, BMdComponentType.DUCT, dX * 2, surfaceOffset, -m_endSegment_Angle, -m_endSegment_Angle, true);
                insulationHolder.SaveBodySet(insulationHolder.Cursor.Location, 0);

                X += dX * 2 * Math.Cos(angleStep * Math.PI / 180);
                Y += dX * 2 * Math.Sin(angleStep * Math.PI / 180);
                Z += m_offset / m_numberOfMitres;

            }
            angleStep = m_angle;
            insulationHolder.Cursor.Initialize();
            insulationHolder.Cursor.Rotate(BMdCursorDirection.Z, Angle.DegreesToRadians(-m_angle));
            insulationHolder.Cursor.Location = DPoint3d.FromXYZ(X, -Y, Z);
            bodyDataFront.Width = bodyDataBack.Width;
            bodyDataFront.Depth = bodyDataFront.Width;
            // Ends at the run diameter plus insulation on both sides.
            bodyDataBack.Width = m_run_Diameter + (_insulationThickness * 2);
            bodyDataBack.Depth = bodyDataBack.Width;
            offsetStep = m_offset * 0.5 / m_numberOfMitres;
            orientationVector = DVector3d.FromXYZ(0, 0, offsetStep);
            insulationHolder.AddSurface(bodyDataFront, bodyDataBack, orientationVector, BMdGraphicsType.SOLID, BMdComponentType.DUCT, dX, surfaceOffset, -m_endSegment_Angle, 0, true);
            insulationHolder.SaveBodySet(insulationHolder.Cursor.Location, 0);

            insulationHolder.Cursor.Location = DPoint3d.Zero;
            insulationElements.Add(insulationHolder.Create());
            if (null != insulationElements)
                SetTypeAndSymbology(ref insulationElements, BMdGraphicsType.INSULATION);
            return insulationElements;
        }

        /// <summary>
        /// Centerline as straight lines through the segment ends, drawn directly in the port frame
        /// with the rise on Z and the offset on Y.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> graphicsElements = new List<ElementHolder>();
            double angleStep = 0;
            double dX = m_radius * Math.Tan(m_endSegment_Angle * Math.PI / 180);
            // Half an offset step for the end pieces, full steps for the middle ones, matching the
            // body.
            double dY = m_offset / (m_numberOfMitres * 2);
            DPoint3d firstPoint = DPoint3d.FromXYZ(0, 0, 0);
            DPoint3d secondPoint = DPoint3d.FromXYZ(dX, dY, 0);
            graphicsElements.Add(_app.CreateLineElement(firstPoint, secondPoint));
            for (int indx = 1; indx < m_numberOfMitres; indx++)
            {
                angleStep = m_segment_Angle * indx;
                firstPoint = secondPoint;
                // Each middle line covers a full segment length along heading k·segment angle.
                secondPoint.X += dX * 2 * Math.Cos(angleStep * Math.PI / 180);
                secondPoint.Y += dY * 2;
                secondPoint.Z += dX * 2 * Math.Sin(angleStep * Math.PI / 180);
                graphicsElements.Add(_app.CreateLineElement(firstPoint, secondPoint));
            }
            angleStep = m_angle;
            firstPoint = secondPoint;
            secondPoint.X += dX * Math.Cos(angleStep * Math.PI / 180);
            // Y is set rather than accumulated, so the line ends exactly at the port offset.
            // Example: 90°, two segments, dX = R gives points (0,0,0), (R, offset/2, 0), (R,
            // offset, R), which is the run port location.
            secondPoint.Y = m_offset;
            secondPoint.Z += dX * Math.Sin(angleStep * Math.PI / 180);
            graphicsElements.Add(_app.CreateLineElement(firstPoint, secondPoint));
            if (null != graphicsElements)
                SetTypeAndSymbology(ref graphicsElements, BMdGraphicsType.CENTERLINE);
            return graphicsElements;
        }

        /// <summary>
        /// Reads the properties, clamps them, writes clamped values back except the offset, and
        /// derives radius and segment angles; Setup relies on it before any geometry.
        /// </summary>
        public void setFittingDefaults()
        {
            double defaultMinValue = 1;
            double maxAngle = 90;
            double minAngle = 15;
            m_angle = _bmECObject.GetDoubleValue("ANGLE");
            m_main_Diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            m_run_Diameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            int angularSections = _bmECObject.GetIntValue("NUMBER_OF_SEGMENTS");
            m_rad_To_Dia = _bmECObject.GetDoubleValue("RADIUS_TO_DIAMETER");
            m_offset = GetPropertyAsDouble("OFFSET", false);
            // Diameters below 1 are raised to 1 and stored, which keeps the radius above zero.
            if (m_main_Diameter < defaultMinValue)
            {
                m_main_Diameter = defaultMinValue;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
            }
            if (m_run_Diameter < defaultMinValue)
            {
                m_run_Diameter = defaultMinValue;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
            }
            // Radius ratio is capped at 6 and written back.
            if (m_rad_To_Dia > 6)
            {
                m_rad_To_Dia = 6;
                _bmECObject.SetDoubleValue("RADIUS_TO_DIAMETER", m_rad_To_Dia);
            }
            string componentType = GetPropertyAsString("COMPONENT_TYPE", false);
            componentType = componentType.ToLower();
            // Radius follows the larger diameter. Example: main 12, run 10, ratio 1.5 gives 18.
            if (m_main_Diameter >= m_run_Diameter)
            {
                // Matched case-insensitively because of ToLower; double-wall types add twice the
                // insulation thickness to the diameter before scaling.
                if (componentType.Contains("doublewall"))
                    m_radius = ((m_main_Diameter + 2 * _insulationThickness) * m_rad_To_Dia);
                else
                    m_radius = m_main_Diameter * m_rad_To_Dia;
            }
            else
            {
                if (componentType.Contains("doublewall"))
                    m_radius = ((m_run_Diameter + 2 * _insulationThickness) * m_rad_To_Dia);
                else
                    m_radius = m_run_Diameter * m_rad_To_Dia;
            }
            _bmECObject.SetDoubleValue("RADIUS", m_radius);

            // Angle is clamped to 15–90 degrees and written back.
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
            // Segment count is clamped to 2–19 and written back, so there is always at least one
            // mitre.
            if (angularSections > 19)
            {
                angularSections = 19;
                _bmECObject.SetIntValue("NUMBER_OF_SEGMENTS", angularSections);
            }
            if (angularSections < 2)
            {
                angularSections = 2;
                _bmECObject.SetIntValue("NUMBER_OF_SEGMENTS", angularSections);
            }
            // Offset magnitude is limited to the radius, keeping its sign; this value is not
            // written back.
            if (Math.Abs(m_offset) > m_radius)
            {
                m_offset = (m_offset / Math.Abs(m_offset)) * m_radius;
            }
            // Example: 4 segments and 90° give 3 mitres, a 30° segment angle and a 15° end angle.
            m_numberOfMitres = angularSections - 1;
            m_segment_Angle = m_angle / m_numberOfMitres;
            _bmECObject.SetDoubleValue("SEGMENT_ANGLE", m_segment_Angle);
            m_endSegment_Angle = m_segment_Angle * 0.5;
            _bmECObject.SetDoubleValue("ENDSEGMENT_ANGLE", m_endSegment_Angle);
        }
    }
}
