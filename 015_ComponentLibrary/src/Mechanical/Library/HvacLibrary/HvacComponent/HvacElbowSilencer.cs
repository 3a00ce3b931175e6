/*
 * Builds a round HVAC silencer elbow as a chain of mitred round segments between a main port and a
 * run port. Setup loads and clamps the fitting properties through setFittingDefaults, then places
 * both ports and their placement points. Create3DElements runs Setup first and then chains the
 * solid body, an optional insulation sleeve, a frame change that rotates the body and insulation,
 * end preps and a centre line. The body, insulation and centre line all follow the same mitre
 * arithmetic driven by the shared m_ fields, so those fields must be set by setFittingDefaults
 * before any geometry is built.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class HvacElbowSilencer : HvacComponent
    {
        private bool m_initialized = false;

        /// <summary>
        /// Bend angle in degrees; setFittingDefaults always sets it to 90.
        /// </summary>
        private double m_angle;
        /// <summary>
        /// Cut angle at each mitre joint, half of m_segment_Angle, so 15 degrees with the defaults.
        /// </summary>
        private double m_endSegment_Angle;
        /// <summary>
        /// Duct diameter at the main port; it also sets the run diameter because setFittingDefaults
        /// forces the two to be equal.
        /// </summary>
        private double m_main_Diameter;
        /// <summary>
        /// Number of mitre joints, one fewer than the segment count, so 3 with the fixed 4
        /// segments.
        /// </summary>
        private int m_numberOfMitres;
        /// <summary>
        /// Centre-line bend radius, m_rad_To_Dia times m_diameter, which is simply m_diameter with
        /// the default ratio of 1.
        /// </summary>
        private double m_radius;
        /// <summary>
        /// Outer diameter, always kept larger than m_main_Diameter; it drives the bend radius, the
        /// insulation thickness and the connection holes.
        /// </summary>
        private double m_diameter;
        private double m_rad_To_Dia;
        /// <summary>
        /// Forced equal to m_main_Diameter, so the per-segment _change in the profile builders is
        /// zero and every segment keeps one diameter.
        /// </summary>
        private double m_run_Diameter;
        private double m_segment_Angle;
        /// <summary>
        /// Sideways offset of the run end; it is defaulted to 0, so every y_seg_offset and the run
        /// port's Y offset are zero.
        /// </summary>
        private double m_offset;

        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;

        /// <summary>
        /// Ports are added main first and run second; Setup reads them back by index 0 and 1.
        /// </summary>
        public HvacElbowSilencer()
        {
            _discipline = (ushort)BMdDiscipline.kDuct;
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
            if (!m_initialized)
            {
                m_initialized = true;
            }

            // Ports are re-read from _ports after base.Setup, and the run port only when a second
            // entry exists, so both null checks below can fail.
            base.Setup();
            mainPort = _ports[0] as RoundGasPort;
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as RoundGasPort;
            }

            // get_Params
            setFittingDefaults();

            // Create Main
            DVector3d _DirMain = new DVector3d(-1, 0, 0);
            // The main port sits at the local origin facing -X; the diameters and offsets used
            // from here on come from setFittingDefaults, which has to run before this point.
            DPoint3d m_location = new DPoint3d(0, 0, 0);

            if (mainPort != null)
            {
                mainPort.Location = m_location;
                mainPort.Orientation = new DVector3d(0, 0, 1);
                mainPort.Direction = _DirMain;
                mainPort.Diameter = m_main_Diameter;
            }

            // With the default 90 degrees, cos is 0 and sin is 1, so hip and vertical offsets both
            // equal the radius: a diameter of 18 puts the run port at (18, 0, 18).
            double ang_rad = m_angle * System.Math.PI / 180;
            double _cosang = System.Math.Cos(ang_rad);
            double _sinang = System.Math.Sin(ang_rad);
            double m_dHipOffset = m_radius * _sinang;
            double m_dWidthOffset = m_offset;
            double m_dVertOffset = m_radius - (m_radius * _cosang);

            BMCursor _cursor = new BMCursor();
            // The run port's direction and orientation are the first and third columns of a cursor
            // turned by -ang_rad about its kRight axis; both are normalized before use.
            _cursor.Rotate(BMdCursorDirection.kRight, -ang_rad);

            DVector3d _DirRun;
            DVector3d _DirRunOrientation;
            DMatrix3d _Matrix = _cursor.Orientation;
            _DirRun = _Matrix.GetColumn(0);
            _DirRunOrientation = _cursor.Orientation.GetColumn(2);
            _DirRunOrientation.NormalizeInPlace();
            _DirRun.NormalizeInPlace();

            m_location.X += m_dHipOffset;
            m_location.Y += m_dWidthOffset;
            m_location.Z += m_dVertOffset;

            if (runPort != null)
            {
                runPort.Location = m_location;
                runPort.Orientation = _DirRunOrientation;
                runPort.Direction = _DirRun;
                runPort.Diameter = m_run_Diameter;
            }

            if (mainPort != null)
            {
                // Placement points are rebuilt on each Setup, main port first and run port second.
                _placementPoints.Clear();
                var _placeMain = new PlacementPoint(mainPort);
                _placeMain.IsPort = true;
                _placementPoints.Add(_placeMain);
            }

            if (runPort != null)
            {
                var _placeRun = new PlacementPoint(runPort);
                _placeRun.IsPort = true;
                _placementPoints.Add(_placeRun);
            }
        }

        public override List<ElementHolder> Create3DElements()
        {
            // Setup must run first so the m_ fields are current; translate3DProfile then moves
            // only the body and insulation, while end preps and the centre line are added
            // afterwards already in the output frame.
            surfaceArea = 0;
            _elements = new List<ElementHolder>();
            // An exception at any step ends the chain and the elements gathered up to that point
            // are returned.
            try
            {
                Setup();
                _elements.AddRange(create3DProfile());

                if (_insulationThickness != 0)
                {
                    _elements.AddRange(CreateInsulation());
                }

                translate3DProfile(_elements);
                _elements.AddRange(CreateHvacEndPreps());
                
                _elements.AddRange(createCenterLine());
            }
            catch (Exception)
            {
            }

            return _elements;
        }

        /// <summary>
        /// Follows the same mitre path as create3DProfile, but starts at m_diameter and ends at the
        /// run diameter plus twice the thickness; since run equals main, that end equals
        /// m_diameter, so for main 10 and diameter 18 the sleeve stays 18 throughout.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            try
            {
                BMGatheredElement _fitting = _app.CreateGatheredElement();
                _fitting.Cursor.Initialize();
                _fitting.Cursor.Location = DPoint3d.Zero;

                BMechEndData end1 = new BMechEndData();
                end1.Width = m_diameter;
                end1.Depth = end1.Width;
                end1.Shape = BMdEndShape.kRound;

                double _change = (m_run_Diameter - m_main_Diameter) / m_numberOfMitres;

                BMechEndData end2 = new BMechEndData();
                end2.Width = m_diameter + _change * 0.50;
                end2.Depth = end2.Width;
                end2.Shape = BMdEndShape.kRound;

                double _ang_rad = 0;
                double _z_offset = 0;
                double _segLen = m_radius * System.Math.Tan(m_endSegment_Angle * System.Math.PI / 180);
                double _x_offset = _segLen;
                double _y_offset = 0; ;
                double _y_seg_offset = m_offset / (m_numberOfMitres * 2);
                DVector3d _vector = DVector3d.FromXYZ(0, 0, _y_seg_offset);

                _fitting.AddSurface(end1, end2, _vector, BMdGraphicsType.k3dData, BMdComponentType.kPipeFitting, _segLen, _z_offset, 0, -m_endSegment_Angle, true);

                _fitting.Cursor.Location = DPoint3d.Zero;
                _fitting.SaveBodySet(_fitting.Cursor.TranslatePointByDirection(_fitting.Cursor.Location, BMdCursorDirection.kRight, end1.Width / 2), 0);
                _vector = DVector3d.FromXYZ(0, 0, _y_seg_offset * 2);

                // Each pass adds one full segment turned by m_segment_Angle times i, matching the
                // body's segments so the sleeve lines up with them.
                for (int i = 1; i < m_numberOfMitres; i++)
                {
                    _ang_rad = m_segment_Angle * i;
                    _fitting.Cursor.Initialize();
                    _fitting.Cursor.Rotate(BMdCursorDirection.kTurn, Angle.DegreesToRadians(-_ang_rad));
                    _fitting.Cursor.Location = DPoint3d.FromXYZ(_x_offset, -_y_offset, _y_seg_offset);
                    end1.Width = end2.Width;
                    end1.Depth = end1.Width;
                    end2.Width = end1.Width + _change;
                    end2.Depth = end2.Width;
                    _fitting.AddSurface(end1, end2, _vector , BMdGraphicsType.k3dData, BMdComponentType.kPipeFitting, _segLen * 2, _z_offset, -m_endSegment_Angle, -m_endSegment_Angle, true);
                    _fitting.SaveBodySet(_fitting.Cursor.Location, 0);
                    _x_offset += (_segLen * 2) * System.Math.Cos(_ang_rad * System.Math.PI / 180);
                    _y_offset += (_segLen * 2) * System.Math.Sin(_ang_rad * System.Math.PI / 180);
                    _y_seg_offset += m_offset / m_numberOfMitres;
                }

                _ang_rad = m_angle;
                _fitting.Cursor.Initialize();
                _fitting.Cursor.Rotate(BMdCursorDirection.kTurn, Angle.DegreesToRadians(-m_angle));
                _fitting.Cursor.Location = DPoint3d.FromXYZ(_x_offset, -_y_offset, _y_seg_offset);
                end1.Width = end2.Width;
                end1.Depth = end1.Width;
                // The final width is built up from the run diameter rather than taken from
                // m_diameter, although with the default settings both give the same value.
                end2.Width = m_run_Diameter + (_insulationThickness * 2);
                end2.Depth = end2.Width;
                _y_seg_offset = m_offset * 0.50 / m_numberOfMitres;
                _vector = DVector3d.FromXYZ(0, 0, _y_seg_offset);

                _fitting.AddSurface(end1, end2, _vector, BMdGraphicsType.k3dData, BMdComponentType.kPipeFitting, _segLen, _z_offset, -m_endSegment_Angle, 0, true);
                _fitting.SaveBodySet(_fitting.Cursor.Location, 0);
                _fitting.Cursor.Location = DPoint3d.Zero;
                elements.Add(_fitting.Create());
                CalculateOutsideSurfaceArea(_fitting.SurfaceArea);

                // set type and symbology
                SetTypeAndSymbology(ref elements, BMdGraphicsType.k3dData);
            }
            catch (Exception)
            {
            }

            return elements;
        }

        /// <summary>
        /// Builds the bend as a half segment, m_numberOfMitres minus one full segments and a
        /// closing half segment, all in the local XY plane turning toward -Y. With the defaults the
        /// segment headings are 0, 30, 60 and 90 degrees, and each joint is cut at 15 degrees.
        /// </summary>
        private List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            try
            {
                BMechEndData end1 = new BMechEndData();
                end1.Width = m_main_Diameter;
                end1.Depth = end1.Width;
                end1.Shape = BMdEndShape.kRound;

                double _change = (m_run_Diameter - m_main_Diameter) / m_numberOfMitres;

                BMechEndData end2 = new BMechEndData();
                end2.Width = m_main_Diameter + _change * 0.50;
                end2.Depth = end2.Width;
                end2.Shape = BMdEndShape.kRound;

                // Create model
                BMGatheredElement _fitting = _app.CreateGatheredElement();
                _fitting.isHVAC = true;

                // Main extension
                _fitting.Cursor.Initialize();
                _fitting.Cursor.Location = DPoint3d.Zero;
                double _ang_rad = 0;
                double _z_offset = 0;
                // Each full segment is twice this length; with tan 15 near 0.268, the X steps sum
                // to about 3.732 times _segLen, which equals the radius, so the last segment ends
                // at (R, -R) locally.
                double _segLen = m_radius * System.Math.Tan(m_endSegment_Angle * System.Math.PI / 180);
                double _x_offset = _segLen;
                double _y_offset = 0;
                double _y_seg_offset = m_offset / (m_numberOfMitres * 2);
                DVector3d _vector = DVector3d.FromXYZ(0, 0, _y_seg_offset);

                // The first segment is square at the main port (angle 0) and mitred at its far
                // end.
                _fitting.AddSurface(end1, end2, _vector, BMdGraphicsType.k3dData, BMdComponentType.kPipeFitting, _segLen, _z_offset, 0, -m_endSegment_Angle, true);

                _fitting.Cursor.Location = DPoint3d.Zero;
                _fitting.SaveBodySet(_fitting.Cursor.TranslatePointByDirection(_fitting.Cursor.Location, BMdCursorDirection.kRight, end1.Width / 2), 0);
                _vector = DVector3d.FromXYZ(0, 0, _y_seg_offset * 2);

    
                for (int i = 1; i < m_numberOfMitres; i++)
                {
                    // Holds degrees; it is converted to radians for the cursor rotation and for
                    // the offset trigonometry.
                    _ang_rad = m_segment_Angle * i;
                    _fitting.Cursor.Initialize();
                    _fitting.Cursor.Rotate(BMdCursorDirection.kTurn, Angle.DegreesToRadians(-_ang_rad));
                    // The Y coordinate is negated so the bend turns toward local -Y; Z carries the
                    // accumulated offset toward the run end.
                    _fitting.Cursor.Location = DPoint3d.FromXYZ(_x_offset, -_y_offset, _y_seg_offset);
                    end1.Width = end2.Width;
                    end1.Depth = end1.Width;
                    end2.Width = end1.Width + _change;
                    end2.Depth = end2.Width;
                    _fitting.AddSurface(end1, end2, _vector , BMdGraphicsType.k3dData, BMdComponentType.kPipeFitting, _segLen * 2, _z_offset, -m_endSegment_Angle, -m_endSegment_Angle, true);
                    _fitting.SaveBodySet(_fitting.Cursor.Location, 0);
                    // The offsets advance along the segment just placed, so the next segment
                    // starts at its far end.
                    _x_offset += (_segLen * 2) * System.Math.Cos(_ang_rad * System.Math.PI / 180);
                    _y_offset += (_segLen * 2) * System.Math.Sin(_ang_rad * System.Math.PI / 180);
                    _y_seg_offset += m_offset / m_numberOfMitres;
                }

                // The closing half segment is turned to the full bend angle and squared off at the
                // run end (end angle 0).
                _ang_rad = m_angle;
                _fitting.Cursor.Initialize();
                _fitting.Cursor.Rotate(BMdCursorDirection.kTurn, Angle.DegreesToRadians(-m_angle));
                _fitting.Cursor.Location = DPoint3d.FromXYZ(_x_offset, -_y_offset, _y_seg_offset);
                end1.Width = end2.Width;
                end1.Depth = end1.Width;
                end2.Width = m_run_Diameter;
                end2.Depth = end2.Width;
                _y_seg_offset = m_offset * 0.50 / m_numberOfMitres;
                _vector = DVector3d.FromXYZ(0, 0, _y_seg_offset);

                _fitting.AddSurface(end1, end2, _vector, BMdGraphicsType.k3dData, BMdComponentType.kPipeFitting, _segLen, _z_offset, -m_endSegment_Angle, 0, true);
                _fitting.SaveBodySet(_fitting.Cursor.Location, 0);

                // Construct holes for connections
                end1.Width = m_diameter;
                end1.Depth = m_diameter;
                end1.Shape = BMdEndShape.kRound;
                end1.Discipline = _discipline;

                end2.Width = m_main_Diameter;
                end2.Depth = m_main_Diameter;
                end2.Shape = BMdEndShape.kRound;
                end2.Discipline = _discipline;

                // The same diameter pair is applied twice: once with the cursor still at the last
                // segment and once after the cursor is reset to the origin.
                _fitting.AddDifference(end1, end2, _vector, BMdComponentType.kPipeFitting, BMdGraphicsType.k3dData);
                _fitting.Cursor.Initialize();
                _fitting.Cursor.Location = DPoint3d.Zero;

                _fitting.AddDifference(end1, end2, DPoint3d.Zero, BMdComponentType.kPipeFitting, BMdGraphicsType.k3dData);

                elements.Add(_fitting.Create());

                CalculateOutsideSurfaceArea(_fitting.SurfaceArea);

                // set type and symbology
                SetTypeAndSymbology(ref elements, BMdGraphicsType.k3dData);
            }
            catch (Exception)
            {
            }

            return elements;
        }

        /// <summary>
        /// The rows (1,0,0), (0,0,1) and (0,-1,0) swap Y and Z with a sign, taking (x, y, z) to (x,
        /// z, -y). This carries the local end point (R, -R, 0) to (R, 0, R), where Setup put the
        /// run port.
        /// </summary>
        private void translate3DProfile(List<ElementHolder> elementList)
        {
            // Transform to output position
            DPoint3d origin = DPoint3d.Zero;
            DMatrix3d mtrx = DMatrix3d.Zero;
            DVector3d xAxis = DVector3d.FromXYZ(1, 0, 0);
            DVector3d zAxis = DVector3d.FromXYZ(0, 0, 1);
            DVector3d yAxis = DVector3d.FromXYZ(0, -1, 0);
            mtrx.InitRows(ref xAxis, ref zAxis, ref yAxis);

            _app.TranslateElement(elementList, mtrx, origin);
        }

        /// <summary>
        /// Traces the same centre line directly in the output frame: X follows the cosine steps, Z
        /// the sine steps and Y the offset. With the defaults it runs from the origin to (R, 0, R),
        /// so it needs no translation.
        /// </summary>
        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            double _ang_rad = 0;
            double _segLen = m_radius * System.Math.Tan(m_endSegment_Angle * System.Math.PI / 180);
            double _y_seg_offset = m_offset / (m_numberOfMitres * 2);
            DPoint3d _start = DPoint3d.FromXYZ(0, 0, 0);
            DPoint3d _end = DPoint3d.FromXYZ(_segLen, _y_seg_offset, 0);
            elements.Add(_app.CreateLineElement(_start, _end));
            for (int i = 1; i < m_numberOfMitres; i++)
            {
                _ang_rad = m_segment_Angle * i;
                _start = _end;
                _end.X += (_segLen * 2) * System.Math.Cos(_ang_rad * System.Math.PI / 180);
                // Y grows by m_offset divided by the mitre count for each full segment, after the
                // half step taken by the first segment.
                _end.Y += (_y_seg_offset * 2);
                _end.Z += (_segLen * 2) * System.Math.Sin(_ang_rad * System.Math.PI / 180);
                elements.Add(_app.CreateLineElement(_start, _end));
            }
            _ang_rad = m_angle;
            _start = _end;
            _end.X += (_segLen) * System.Math.Cos(_ang_rad * System.Math.PI / 180);

            // Trim last section back by a half to reach port location
            _end.Y = m_offset;
            _end.Z += (_segLen) * System.Math.Sin(_ang_rad * System.Math.PI / 180);
            elements.Add(_app.CreateLineElement(_start, _end));

            if (elements != null)
                SetTypeAndSymbology(ref elements, BMdGraphicsType.kCenterLine);

            return elements;
        }

        /// <summary>
        /// Fixes the bend geometry (90 degrees, 4 segments, radius ratio 1, offset 0) and reads the
        /// three diameters. Any diameter it corrects is written back to the property store, so
        /// later reads see the corrected value.
        /// </summary>
        private void setFittingDefaults()
        {   
            double _MIN_DIAMETER = 1;
            int _segments = 4;
            m_angle = 90;
            m_rad_To_Dia = 1;
            m_offset = 0;

            m_main_Diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            m_run_Diameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            m_diameter = GetPropertyAsDouble("DIAMETER", true);

            // Diameters below 1 are raised to 1.
            if (m_main_Diameter < _MIN_DIAMETER)
            {
                m_main_Diameter = _MIN_DIAMETER;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
            }
            if (m_run_Diameter < _MIN_DIAMETER)
            {
                m_run_Diameter = _MIN_DIAMETER;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
            }

            // The outer diameter must exceed the main diameter; otherwise it is reset to the main
            // diameter plus HvacUtil.ConvertValue(4).
            if (m_diameter <= m_main_Diameter)
            {
                m_diameter = m_main_Diameter + HvacUtil.ConvertValue(4);
                SetPropertyAsDouble("DIAMETER", m_diameter, true);
            }

            //Maintain round fitting
            if (m_run_Diameter != m_main_Diameter)
            {
                // Run diameter is overwritten with the main diameter, so a different stored run
                // value is replaced.
                m_run_Diameter = m_main_Diameter;
                SetPropertyAsDouble("RUN_DIAMETER", m_run_Diameter, true);
            }

            // 4 segments give 3 mitres, 90 / 3 = 30 degrees per segment, and 15 degrees per joint
            // cut.
            m_numberOfMitres = _segments - 1;
            m_segment_Angle = m_angle / m_numberOfMitres;
            m_endSegment_Angle = m_segment_Angle * 0.50;
            m_radius = m_rad_To_Dia * m_diameter;

            // Half the diameter excess, for example (18 - 10) / 2 = 4; Create3DElements adds
            // insulation only when this is nonzero.
            _insulationThickness = (m_diameter - m_main_Diameter) / 2;
        }
    }
}
