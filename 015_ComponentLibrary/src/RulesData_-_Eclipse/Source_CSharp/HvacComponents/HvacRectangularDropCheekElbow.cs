/*
 * Models a rectangular duct elbow that bends through an angle clamped to 30–90 degrees as a chain
 * of mitred sections, tapering from the main size to the run size and shifting sideways by an
 * offset along the way. setFittingDefaults reads the element properties, clamps them, writes the
 * corrected values back and fills the fields. Setup calls it, then places the two ports and
 * placement points. Create3DElements calls Setup, sweeps the sections with a gathered element,
 * adds insulation from CreateInsulation when a thickness is set, rotates the result into port
 * space, then appends end preps and the optional center line. CreateInsulation and
 * CreateCenterLine only read the fields, so Setup must run before them.
 */
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    /// <summary>
    /// The geometry fields below hold the clamped values from setFittingDefaults and are
    /// overwritten on every Setup call.
    /// </summary>
    public class HvacRectangularDropCheekElbow : HvacComponent
        {
        bool   m_initialized;

        double m_angle;
        double m_endSegment_Angle;
        double m_main_Width;
        double m_main_Height;
        /// <summary>
        /// Equals (int)(m_angle / 10) - 1, so 2 for 30 degrees and 8 for 90; it is used both as a
        /// divisor and as the loop bound.
        /// </summary>
        int    m_numberOfMitres;
        /// <summary>
        /// Sideways shift between the port centers: the mean of the top and bottom offsets, limited
        /// to ±m_radius.
        /// </summary>
        double m_offset;
        double m_radius;
        double m_run_Width;
        double m_run_Height;
        double m_radius_to_Diameter;
        /// <summary>
        /// m_angle / m_numberOfMitres; m_endSegment_Angle is half of it, because the first and last
        /// sections are half length.
        /// </summary>
        double m_segment_Angle;

        /// <summary>
        /// Setup reassigns both ports from _ports, so the order in which the constructor adds them
        /// matters.
        /// </summary>
        protected RectangularGasPort mainPort;
        protected RectangularGasPort runPort;

        public HvacRectangularDropCheekElbow() : base ()
            {
            _discipline = 0;
            // Main is added first and run second, matching the _ports[0] and _ports[1] lookups in
            // Setup.
            mainPort = new RectangularGasPort (); mainPort.ID = 1; mainPort.Name = "MAIN_PORT"; 
            runPort = new RectangularGasPort (); runPort.ID = 2; runPort.Name = "RUN_PORT";
            _ports.Add (mainPort);
            _ports.Add (runPort);
            } // HvacRectangularDropCheekElbow ()

        public override void Setup ()
            {
            if (!m_initialized)
                {
                m_initialized = true;
                } // if (!m_initialized)

            base.Setup ();

            // The port lookups use "as", so a port of another type comes back null; every later
            // use checks for null first.
            mainPort = _ports [0] as RectangularGasPort;
            if (_ports.Count > 1)
                {
                runPort = _ports[1] as RectangularGasPort;
                } // if (_ports.Count > 1)

            // The port sizes and run geometry below depend on fields that are filled only here.
            setFittingDefaults ();

            //Main port
            DVector3d unitDirection = DVector3d.FromXYZ (-1.0, 0.0, 0.0);
            // The main port sits at the origin and faces -X, so the elbow body grows from there
            // towards +X.
            DPoint3d location = DPoint3d.FromXYZ (0.0, 0.0, 0.0);
            if (null != mainPort)
                {
                mainPort.Location = location;
                mainPort.Orientation = DVector3d.FromXYZ (0.0, 0.0, 1.0);
                mainPort.Direction = unitDirection;
                mainPort.Width = m_main_Width;
                mainPort.Height = m_main_Height;
                }

            double angle = m_angle * Math.PI / 180.0;
            double cosValue = Math.Cos (angle);
            double sinValue = Math.Sin (angle);

            // Run port center on an arc of radius m_radius, offset sideways in Y; for 90 degrees,
            // radius 10 and offset 2 the run port sits at (10, 2, 10).
            double locationX = m_radius * sinValue;
            double locationY = m_offset;
            double locationZ = m_radius - m_radius * cosValue;

            //Run port
            BMCursor runCursor = new BMCursor ();
            // Rotating a fresh cursor by the negated bend angle gives the run port's frame; column
            // 0 becomes its flow direction and column 2 its orientation.
            runCursor.Rotate (BMdCursorDirection.Up, -angle);
            
            unitDirection = runCursor.Orientation.GetColumn (0);
            DVector3d orientation = runCursor.Orientation.GetColumn (2);
            orientation.NormalizeInPlace ();
            unitDirection.NormalizeInPlace ();

            location.X += locationX;
            location.Y += locationY;
            location.Z += locationZ;

            if (null != runPort)
                {
                runPort.Location = location;
                runPort.Orientation = orientation;
                runPort.Direction = unitDirection;
                runPort.Width = m_run_Width;
                runPort.Height = m_run_Height;
                }

            if (null != mainPort)
                {
                // The list is rebuilt on each Setup so that repeated calls do not pile up
                // duplicate placement points.
                _placementPoints.Clear ();
                PlacementPoint pPoint = new PlacementPoint (mainPort);
                pPoint.IsPort = true;
                _placementPoints.Add (pPoint);
                }
            if (null != runPort)
                {
                PlacementPoint pPoint = new PlacementPoint (runPort);
                pPoint.IsPort = true;
                _placementPoints.Add (pPoint);
                }
            } // SetUp ()

        /// <summary>
        /// Check shape rotation direction to make sure travel of component is towards front of the elbow
        /// </summary>
        bool CheckShapeRotation(BMechEndData mainData, double mainAngle, BMechEndData runData, double runAngle)
            {
            // A section counts as correctly rotated when its depth exceeds its width stretched by
            // 1/|cos| of the cut angle; with angle 0, width 10 and depth 12 this gives 12 > 10, so
            // true.
            double mainWidthToDepth = mainData.Width / Math.Abs(Math.Cos(mainAngle * Math.PI / 180));
            bool correctedMainShapeOrientation = (mainData.Depth > mainWidthToDepth);
            double runWidthToDepth = runData.Width / Math.Abs(Math.Cos(mainAngle * Math.PI / 180));
            bool correctedRunShapeOrientation = (runData.Depth > runWidthToDepth);
            // The result is true only when both the main and the run checks pass.
            if (correctedMainShapeOrientation == true)
                {
                return correctedRunShapeOrientation;
                }
            else
                {
                return false;
                }
            }

        public override List<ElementHolder> Create3DElements ()
            {
            // Reset first, because CalculateOutsideSurfaceArea further down adds this run's area
            // to it.
            surfaceArea = 0.0;
            List<ElementHolder> shapes = new List<ElementHolder> ();

            Setup ();

            BMechEndData currentData = new BMechEndData ();
            // Width and Depth are filled from height and width on purpose; the rotation at the end
            // of the method turns this build plane into the port frame.
            currentData.Width = m_main_Height;
            currentData.Depth = m_main_Width;
            currentData.Shape = BMdEndShape.Rectangular;

            // Per-section size change. The first and last sections take half a step and the middle
            // ones a full step, so the sizes reach exactly the run size at the end.
            double widthDiffAtEachSection = (m_run_Height - m_main_Height) / m_numberOfMitres;
            double heightDiffAtEachSection = (m_run_Width - m_main_Width) / m_numberOfMitres;

            BMechEndData nextData = new BMechEndData ();
            // The first section is half length, so its far end grows by only half a step.
            nextData.Width = currentData.Width + widthDiffAtEachSection * 0.5;
            nextData.Depth = currentData.Depth + heightDiffAtEachSection * 0.5;
            nextData.Shape = BMdEndShape.Rectangular;


            BMGatheredElement gElement = _app.CreateGatheredElement ();
            gElement.isHVAC = true;
            gElement.Cursor.Initialize ();

            gElement.Cursor.Location = DPoint3d.Zero;
            double angle = 0.0;

            double nextHeight = 0.0;
            // Tangent length of a half-angle section: with radius 10 and an end angle of 7.5
            // degrees it is about 1.3165, and the middle sections are twice that.
            double nextUnitLength = m_radius * Math.Tan (m_endSegment_Angle * Math.PI / 180.0);
            double currentUnitLength = nextUnitLength;
            double currentHeight = 0.0;
            // Half of one section's share of the total offset. Start and end move this much and
            // each middle section twice as much; for n = 2 and an offset of 4 the moves are 1, 2
            // and 1, which add up to 4.
            double offset = (m_offset) / (m_numberOfMitres * 2);

            double toollength = 0.0;

            // The start section is checked with a zero cut angle because its near end is square to
            // the main port.
            bool correctedShapeRotation = CheckShapeRotation (currentData, 0.0, nextData, m_endSegment_Angle);

            DVector3d tempOffset = DVector3d.FromXYZ (0.0, 0.0, offset);
            //Add rectangular start segment 
            gElement.AddSurface (currentData, nextData, tempOffset, BMdGraphicsType.Inside, BMdComponentType.Custom, nextUnitLength, nextHeight, toollength, -m_endSegment_Angle, true, correctedShapeRotation);
            gElement.Cursor.Location = DPoint3d.Zero;
            // The first body set is saved at half the section width above the origin, while later
            // sets use the cursor location.
            gElement.SaveBodySet (gElement.Cursor.TranslatePointByDirection (gElement.Cursor.Location, BMdCursorDirection.Up, currentData.Width / 2), 0);
            // Middle sections each carry a full share of the offset, m_offset / m_numberOfMitres.
            tempOffset = DVector3d.FromXYZ (0.0, 0.0, offset * 2);  

            //Loop and add subsequent sections 
            for (int i = 1; i < m_numberOfMitres; i++)
                {
                // Each middle section is turned by i whole segment angles, so the last one (i = n
                // - 1) stops one segment short of m_angle.
                angle = m_segment_Angle * i;
                gElement.Cursor.Initialize ();
                gElement.Cursor.Rotate (BMdCursorDirection.Forward, Angle.DegreesToRadians (-angle));
                // Build-plane Y is the negated accumulated height; the final rotation maps it back
                // to +Z.
                gElement.Cursor.Location = DPoint3d.FromXYZ (currentUnitLength, -currentHeight, offset);
                currentData.Width = nextData.Width;
                currentData.Depth = nextData.Depth;
                nextData.Width = currentData.Width + widthDiffAtEachSection;
                nextData.Depth = currentData.Depth + heightDiffAtEachSection;

                correctedShapeRotation = CheckShapeRotation (currentData, m_endSegment_Angle, nextData, m_endSegment_Angle);
                gElement.AddSurface (currentData, nextData, tempOffset, BMdGraphicsType.Inside, BMdComponentType.Custom, nextUnitLength * 2.0, nextHeight, -m_endSegment_Angle, -m_endSegment_Angle, true, correctedShapeRotation);
                gElement.SaveBodySet (gElement.Cursor.Location, 0);

                // Walks the section center along the tangent polyline of the arc; these totals
                // place the next section's start.
                currentUnitLength += nextUnitLength * 2.0 * Math.Cos (angle * Math.PI / 180.0);
                currentHeight += nextUnitLength * 2.0 * Math.Sin (angle * Math.PI / 180.0);
                offset += (m_offset / m_numberOfMitres);

                }

            // The end section is cut square to the run port at the full bend angle, and its far
            // end is set to the run size instead of another step.
            angle = m_angle;
            //End section 
            gElement.Cursor.Initialize ();
            gElement.Cursor.Rotate (BMdCursorDirection.Forward, Angle.DegreesToRadians (-m_angle));
            gElement.Cursor.Location = DPoint3d.FromXYZ (currentUnitLength, -currentHeight, offset);
            currentData.Width = nextData.Width;
            currentData.Depth = nextData.Depth;
            nextData.Width = m_run_Height;
            nextData.Depth = m_run_Width;
            // The end section is half length, so it carries half a share of the offset.
            offset = (m_offset * 0.5) / m_numberOfMitres;
            tempOffset = DVector3d.FromXYZ (0.0, 0.0, offset);

            // Its far end passes a zero cut angle because it meets the run port squarely.
            correctedShapeRotation = CheckShapeRotation (currentData, m_endSegment_Angle, nextData, 0.0);
            gElement.AddSurface (currentData, nextData, tempOffset, BMdGraphicsType.Inside, BMdComponentType.Custom, nextUnitLength, nextHeight, -m_endSegment_Angle, 0.0, true, correctedShapeRotation);
            gElement.SaveBodySet (gElement.Cursor.Location, 0);
            gElement.Cursor.Location = DPoint3d.Zero;

            shapes.Add (gElement.Create ());
            // The body's surface area is passed on to build the outside surface area.
            CalculateOutsideSurfaceArea (gElement.SurfaceArea);
            SetTypeAndSymbology (ref shapes, BMdGraphicsType.Inside);
            // Insulation is built before the rotation below, so it is rotated together with the
            // duct body.
            if (_insulationThickness != 0)
                {
                List<ElementHolder> insulationElements = CreateInsulation ();
                if (null != insulationElements)
                    {
                    shapes.AddRange (insulationElements);
                    }
                }
            DPoint3d transformationPoint = DPoint3d.Zero;
            DMatrix3d transformationMatrix = new DMatrix3d ();
            DVector3d transformXAxis = DVector3d.FromXYZ (1.0, 0.0, 0.0);
            DVector3d transformYAxis = DVector3d.FromXYZ (0.0, 0.0, 1.0);
            DVector3d transformZAxis = DVector3d.FromXYZ (0, -1.0, 0);
            // Matrix rows (1,0,0), (0,0,1), (0,-1,0) map (x, y, z) to (x, z, -y), so the build
            // point (x, -h, o) becomes (x, o, h), matching the run port placed by Setup.
            transformationMatrix.InitRows (ref transformXAxis, ref transformYAxis, ref transformZAxis);
            _app.TranslateElement (shapes, transformationMatrix, transformationPoint);
            // End preps and the center line are added after the rotation because they are already
            // in port coordinates.
            shapes.AddRange (CreateHvacEndPreps ());

            if (_addcenterline)
                {
                shapes.AddRange (CreateCenterLine ());
                }

            return shapes;
            }

        /// <summary>
        /// Repeats the Create3DElements sweep with both end sizes grown by twice the insulation
        /// thickness, without calling Setup, so it relies on fields set by an earlier Setup.
        /// </summary>
        public override List<ElementHolder> CreateInsulation ()
            {

            List<ElementHolder> shapes = new List<ElementHolder> ();

            BMGatheredElement gElement = _app.CreateGatheredElement ();
            gElement.Cursor.Initialize ();

            gElement.Cursor.Location = DPoint3d.Zero;

            BMechEndData currentData = new BMechEndData ();
            currentData.Width = m_main_Height + _insulationThickness * 2;
            currentData.Depth = m_main_Width + _insulationThickness * 2;
            currentData.Shape = BMdEndShape.Rectangular;

            // The thickness is added at both ends, so the per-section steps come from the bare
            // sizes and stay the same as in the duct body.
            double widthDiffAtEachSection = (m_run_Height - m_main_Height) / m_numberOfMitres;
            double heightDiffAtEachSection = (m_run_Width - m_main_Width) / m_numberOfMitres;

            BMechEndData nextData = new BMechEndData ();
            nextData.Width = currentData.Width + widthDiffAtEachSection * 0.5;
            nextData.Depth = currentData.Depth + heightDiffAtEachSection * 0.5;
            nextData.Shape = BMdEndShape.Rectangular;

            double angle = 0.0;

            double nextHeight = 0.0;
            double nextUnitLength = m_radius * Math.Tan (m_endSegment_Angle * Math.PI / 180.0);
            double currentUnitLength = nextUnitLength;
            double currentHeight = 0.0;
            double offset = (m_offset) / (m_numberOfMitres * 2);
            double toollength = 0.0;

            bool correctedShapeRotation = CheckShapeRotation (currentData, 0.0, nextData, m_endSegment_Angle);

            DVector3d tempOffset = DVector3d.FromXYZ (0.0, 0.0, offset);

            //Add rectangular start segment 
            gElement.AddSurface (currentData, nextData, tempOffset, BMdGraphicsType.Inside, BMdComponentType.Custom, nextUnitLength, nextHeight, toollength, -m_endSegment_Angle, true, correctedShapeRotation);

            gElement.Cursor.Location = DPoint3d.Zero;
            gElement.SaveBodySet (gElement.Cursor.TranslatePointByDirection (gElement.Cursor.Location, BMdCursorDirection.Up, currentData.Width / 2), 0);

            tempOffset = DVector3d.FromXYZ (0.0, 0.0, offset * 2);


            //Add subsequent sections 
            for (int i = 1; i < m_numberOfMitres; i++)
                {
                angle = m_segment_Angle * i;
                gElement.Cursor.Initialize ();
                gElement.Cursor.Rotate (BMdCursorDirection.Forward, Angle.DegreesToRadians (-angle));
                gElement.Cursor.Location = DPoint3d.FromXYZ (currentUnitLength, -currentHeight, offset);
                currentData.Width = nextData.Width;
                currentData.Depth = nextData.Depth;
                nextData.Width = currentData.Width + widthDiffAtEachSection;
                nextData.Depth = currentData.Depth + heightDiffAtEachSection;
                correctedShapeRotation = CheckShapeRotation (currentData, m_endSegment_Angle, nextData, m_endSegment_Angle);

                gElement.AddSurface (currentData, nextData, tempOffset, BMdGraphicsType.Inside, BMdComponentType.Custom, nextUnitLength * 2.0, nextHeight, -m_endSegment_Angle, -m_endSegment_Angle, true, correctedShapeRotation);

                gElement.SaveBodySet (gElement.Cursor.Location, 0);

                currentUnitLength += nextUnitLength * 2.0 * Math.Cos (angle * Math.PI / 180.0);
                currentHeight += nextUnitLength * 2.0 * Math.Sin (angle * Math.PI / 180.0);

                offset += (m_offset / m_numberOfMitres);

                }

            angle = m_angle;
            //End section 
            gElement.Cursor.Initialize ();
            gElement.Cursor.Rotate (BMdCursorDirection.Forward, Angle.DegreesToRadians (-m_angle));
            gElement.Cursor.Location = DPoint3d.FromXYZ (currentUnitLength, -currentHeight, offset);
            currentData.Width = nextData.Width;
            currentData.Depth = nextData.Depth;
            // The far end is the insulated run size, so the insulation ends flush with the body's
            // run end.
            nextData.Width = m_run_Height + _insulationThickness * 2;
            nextData.Depth = m_run_Width + _insulationThickness * 2;
            offset = (m_offset * 0.5) / m_numberOfMitres;
            tempOffset = DVector3d.FromXYZ (0.0, 0.0, offset);

            correctedShapeRotation = CheckShapeRotation (currentData, m_endSegment_Angle, nextData, 0.0);
            gElement.AddSurface (currentData, nextData, tempOffset, BMdGraphicsType.Inside, BMdComponentType.Custom, nextUnitLength, nextHeight, -m_endSegment_Angle, 0.0, true, correctedShapeRotation);

            gElement.SaveBodySet (gElement.Cursor.Location, 0);
            gElement.Cursor.Location = DPoint3d.Zero;

            shapes.Add (gElement.Create ());

            if (null != shapes)
                {
                SetTypeAndSymbology (ref shapes, BMdGraphicsType.Insulate);
                }

            return shapes;

            }
        /// <summary>
        /// CreateCenterLine
        /// </summary>
        public List<ElementHolder> CreateCenterLine ()
            {
            // Draws the axis as one line per section directly in port coordinates (X along the
            // bend, Y for the offset, Z for the rise), with no later transform.
            List<ElementHolder> retList = new List<ElementHolder> ();
            double angle = 0.0;

            // Despite its name this holds the half-section tangent length, the same value as
            // nextUnitLength in the sweeps.
            double currentHeight = m_radius * Math.Tan (m_endSegment_Angle * Math.PI / 180.0);
            double offset = (m_offset) / (m_numberOfMitres * 2);

            DPoint3d lineStartPoint = DPoint3d.FromXYZ (0.0, 0.0, 0.0);
            DPoint3d lineEndPoint = DPoint3d.FromXYZ (currentHeight, offset, 0.0);


            retList.Add (_app.CreateLineElement (lineStartPoint, lineEndPoint));

            //Add subsequent sections 
            for (int i = 1; i < m_numberOfMitres; i++)
                {
                angle = m_segment_Angle * i;

                lineStartPoint = lineEndPoint;
                // Middle lines are twice the tangent length and follow each section's angle. For
                // 30 degrees, n = 2 and radius 10, X sums to 1.3165 + 2.5433 + 1.1401 = 5.0, which
                // equals 10·sin 30 and matches the run port.
                lineEndPoint.X += currentHeight * 2.0 * Math.Cos (angle * Math.PI / 180.0);

                // Each middle line moves m_offset / n sideways, twice the first line's share.
                lineEndPoint.Y += offset * 2.0;
                lineEndPoint.Z += currentHeight * 2.0 * Math.Sin (angle * Math.PI / 180.0);

                retList.Add (_app.CreateLineElement (lineStartPoint, lineEndPoint));
                }

            angle = m_angle;
            //End section 
            lineStartPoint = lineEndPoint;
            lineEndPoint.X += currentHeight * Math.Cos (angle * Math.PI / 180.0);


            // The last point's Y is set to the full offset instead of being accumulated, so the
            // axis ends on the run port's Y.
            lineEndPoint.Y = m_offset;
            lineEndPoint.Z += currentHeight * Math.Sin (angle * Math.PI / 180.0);

            retList.Add (_app.CreateLineElement (lineStartPoint, lineEndPoint));

            if (null != retList)
                {
                SetTypeAndSymbology (ref retList, BMdGraphicsType.AxisOfTravel);
                }

            return retList;
            }

        /// <summary>
        /// Sets defaults for the fitting.  Aligns the fitting to an end point, adjust the geometry
        /// to ensure the geometry is proper, sets the geometry attributes.  This function should be
        /// called after any user modifications.
        /// </summary>
        public void setFittingDefaults ()
            {
            // Sizes below 1.0 are raised to 1.0, and the corrected value is written back to the
            // property.
            double MINIMUM_WIDTH = 1.0;

            double MINIMUM_ANGLE = 30.0;
            double MAXIMUM_ANGLE = 90.0;

            double MINIMUM_RADIUS_TO_DIAMETER = 1.0;
            double MAXIMUM_RADIUS_TO_DIAMETER = 6.0;

            double top_offset = 0.0;
            double bottom_offset = 0.0;

            // These properties are read afresh on every call, so user edits take effect on the
            // next Setup.
            m_angle = _bmECObject.GetDoubleValue ("ANGLE");
            m_main_Width = _bmECObject.GetDoubleValue ("MAIN_WIDTH");
            m_main_Height = _bmECObject.GetDoubleValue ("MAIN_HEIGHT");
            m_run_Width = _bmECObject.GetDoubleValue ("RUN_WIDTH");
            m_run_Height = _bmECObject.GetDoubleValue ("RUN_HEIGHT");
            m_radius_to_Diameter = _bmECObject.GetDoubleValue ("RADIUS_TO_DIAMETER");
            top_offset = _bmECObject.GetDoubleValue ("TOP_OFFSET");

            if (m_angle < MINIMUM_ANGLE)
                {
                m_angle = MINIMUM_ANGLE;
                _bmECObject.SetDoubleValue ("ANGLE", m_angle);
                }
            if (m_angle > MAXIMUM_ANGLE)
                {
                m_angle = MAXIMUM_ANGLE;
                _bmECObject.SetDoubleValue ("ANGLE", m_angle);
                }

            // Integer truncation gives, for example, 45 degrees → 3 mitres and 39 degrees → 2
            // mitres.
            m_numberOfMitres = (int) (m_angle / 10.0) - 1;

            if (m_main_Width < MINIMUM_WIDTH)
                {
                m_main_Width = MINIMUM_WIDTH;
                _bmECObject.SetDoubleValue ("MAIN_WIDTH", m_main_Width);
                }
            if (m_main_Height < MINIMUM_WIDTH)
                {
                m_main_Height = MINIMUM_WIDTH;
                _bmECObject.SetDoubleValue ("MAIN_HEIGHT", m_main_Height);
                }

            if (m_run_Width < MINIMUM_WIDTH)
                {
                m_run_Width = MINIMUM_WIDTH;
                _bmECObject.SetDoubleValue ("RUN_WIDTH", m_run_Width);
                }
            if (m_run_Height < MINIMUM_WIDTH)
                {
                m_run_Height = MINIMUM_WIDTH;
                _bmECObject.SetDoubleValue ("RUN_HEIGHT", m_run_Height);
                }

            // Top offset is limited to ±main width; Math.Abs(x) / x keeps its sign, and x cannot
            // be zero here because |x| exceeds a width of at least 1.
            if (Math.Abs (top_offset) > m_main_Width)
                {
                top_offset = m_main_Width * Math.Abs (top_offset) / top_offset;
                _bmECObject.SetDoubleValue ("TOP_OFFSET", top_offset);
            
                }
            // Example: a main width of 20, a run width of 12 and a top offset of 0 give a bottom
            // offset of 8, so m_offset is 4.
            bottom_offset = m_main_Width + top_offset - m_run_Width;
            _bmECObject.SetDoubleValue ("BOTTOM_OFFSET", bottom_offset);
            m_offset = (top_offset + bottom_offset) *0.5;

            if (m_radius_to_Diameter < MINIMUM_RADIUS_TO_DIAMETER)
                {
                m_radius_to_Diameter = MINIMUM_RADIUS_TO_DIAMETER;
                _bmECObject.SetDoubleValue ("RADIUS_TO_DIAMETER", m_radius_to_Diameter);
                }
            if (m_radius_to_Diameter > MAXIMUM_RADIUS_TO_DIAMETER)
                {
                m_radius_to_Diameter = MAXIMUM_RADIUS_TO_DIAMETER;
                _bmECObject.SetDoubleValue ("RADIUS_TO_DIAMETER", m_radius_to_Diameter);

                }

            // The radius scales the larger of the two heights; heights 10 and 14 with a ratio of
            // 1.5 give 21.
            m_radius = ((m_main_Height > m_run_Height) ? m_main_Height : m_run_Height) * m_radius_to_Diameter;

            string element_type = GetPropertyAsString ("COMPONENT_TYPE", false);
            element_type = element_type.ToLower ();
            if (element_type.Contains ("doublewall"))
                {
                // Double-wall types widen the radius by twice the insulation thickness, scaled by
                // the same ratio.
                m_radius += 2.0 * _insulationThickness * m_radius_to_Diameter;
                }
            // The offset is limited to ±radius, keeping its sign; the division is defined because
            // |m_offset| exceeds a radius of at least 1.
            if (Math.Abs (m_offset) > m_radius)
                {
                m_offset = (m_offset / Math.Abs (m_offset)) * m_radius;
                }
            // With the angle clamped to 30–90, m_numberOfMitres is at least 2, so this division
            // has a nonzero divisor.
            m_segment_Angle = m_angle / m_numberOfMitres;
            m_endSegment_Angle = m_segment_Angle * 0.5;

            // The final radius, including any double-wall increase, is published as the RADIUS
            // property.
            _bmECObject.SetDoubleValue ("RADIUS", m_radius);

            } // setFittingDefaults
        } // HvacRectangularDropCheekElbow 
    } // Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
