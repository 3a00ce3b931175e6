/*
 * Builds a round HVAC wye fitting: a straight main segment that splits into two straight runs
 * angled to opposite sides of the main axis. Setup loads and clamps the dimensions through
 * setFittingDefaults, then positions the three ports and the placement points from those values.
 * Create3DElements calls Setup and draws the solid, the optional insulation, the end preps and the
 * centre lines, all from the same private dimension fields and port locations. Because those
 * fields are only filled by setFittingDefaults, Setup must run before CreateInsulation or
 * CreateCenterLine. Any clamped value is also written back to the EC object, so the stored
 * properties stay consistent with the geometry.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using MicroStationDGN = Bentley.Interop.MicroStationDGN;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    public class RoundWye : HvacComponent
        {
        private bool m_initialized;
        /// <summary>
        /// Branch angles in degrees measured from the main axis: m_angle1 for runPort1 and m_angle2
        /// for runPort2. setFittingDefaults clamps both to the range 5 to 90.
        /// </summary>
        private double m_angle1;
        private double m_angle2;
        /// <summary>
        /// Distance from the origin to the branch point (m_main_Length, 0, 0), where both runs
        /// start.
        /// </summary>
        private double m_main_Length;
        private double m_main_Diameter;
        /// <summary>
        /// Both run diameters are forced equal to m_main_Diameter by setFittingDefaults.
        /// </summary>
        private double m_run1_Diameter;
        private double m_run2_Diameter;
        /// <summary>
        /// Run lengths are measured along each angled run, starting at the branch point.
        /// </summary>
        private double m_run1_Length;
        private double m_run2_Length;

        /// <summary>
        /// Setup rebinds these fields to the entries of _ports by index, so they always refer to
        /// the collection's objects after base.Setup.
        /// </summary>
        protected RoundGasPort mainPort;
        protected RoundGasPort runPort1;
        protected RoundGasPort runPort2;

        /// <summary>
        /// Constructor
        /// </summary>        
        public RoundWye()
            {
            _discipline = 0;

            // Create new instances of Ports
            mainPort = new RoundGasPort();
            // The IDs 1 to 3 follow the order in which the ports are added to _ports.
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            runPort1 = new RoundGasPort();
            runPort1.ID = 2;
            runPort1.Name = "RUN_PORT";

            runPort2 = new RoundGasPort();
            runPort2.ID = 3;
            runPort2.Name = "BRANCH_PORT";


            // Add RoundGasPorts to the ports Collection
            _ports.Add(mainPort);
            // Order matters: Setup reads _ports[0] as the main port, [1] as runPort1 and [2] as
            // runPort2.
            _ports.Add(runPort1);
            _ports.Add(runPort2);
            }

        /// <summary>
        /// Sets up Port and Placement Point Positions
        /// </summary>
        public override void Setup()
            {
            if (!m_initialized)
                {
                m_initialized = true;
                }

            // Must call base setup here so that Port Descriptions are read from ECObjects
            base.Setup();

            // The as cast yields null if the entry is not a RoundGasPort, which the null checks
            // below tolerate.
            mainPort = _ports[0] as RoundGasPort;

            // With any other port count, the run fields keep the objects they already held.
            if (_ports.Count == 3)
                {
                runPort1 = _ports[1] as RoundGasPort;
                runPort2 = _ports[2] as RoundGasPort;
                }

            // Dimensions must be loaded and clamped before any port location or diameter is
            // computed from them.
            setFittingDefaults();
            // Set Ports
            if (mainPort != null)
                {
                // The main port sits at the origin and faces -X, away from the runs; +Z is its
                // orientation vector.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Diameter = m_main_Diameter;
                }

            // Worked example: angle1 45, main length 10 and run1 length 8 give deltaX = 10 +
            // 8·0.7071 ≈ 15.657 and deltaZ ≈ 5.657, so run1 ends on the +Z side.
            double Angle = m_angle1 * Math.PI / 180.0;
            double Cos = Math.Cos(Angle);
            double Sin = Math.Sin(Angle);
            double deltaX = m_main_Length + m_run1_Length * Cos;
            double deltaZ = m_run1_Length * Sin;

            BMCursor cursor = new BMCursor();
            // The cursor is rotated by the negative angle here, opposite to run2. Its orientation
            // columns 0 and 2 then become the port direction and the orientation vector.
            cursor.Rotate(BMdCursorDirection.Horizontal, -Angle);

            DVector3d z, x;
            x = cursor.Orientation.GetColumn(0);
            z = cursor.Orientation.GetColumn(2);
            // Normalizing gives the port unit vectors even if the cursor's matrix columns are not
            // unit length.
            z.NormalizeInPlace();
            x.NormalizeInPlace();

            if (runPort1 != null)
                {
                runPort1.Location = DPoint3d.FromXYZ(deltaX, 0.0, deltaZ);
                runPort1.Orientation = z;
                runPort1.Direction = x;
                runPort1.Diameter = m_run1_Diameter;
                }

            Angle = m_angle2 * Math.PI / 180.0;
            Cos = Math.Cos(Angle);
            Sin = Math.Sin(Angle);
            deltaX = m_main_Length + m_run2_Length * Cos;
            // The negated Z puts run2 on the opposite side of the main axis from run1. For
            // example, angle2 30 with run2 length 8 and main length 10 gives deltaX ≈ 16.928 and
            // deltaZ = -4.
            deltaZ = -m_run2_Length * Sin;

            cursor = new BMCursor();
            cursor.Rotate(BMdCursorDirection.Horizontal, Angle);

            x = cursor.Orientation.GetColumn(0);
            z = cursor.Orientation.GetColumn(2);
            z.NormalizeInPlace();
            x.NormalizeInPlace();

            if (runPort2 != null)
                {
                runPort2.Location = DPoint3d.FromXYZ(deltaX, 0.0, deltaZ);
                runPort2.Orientation = z;
                runPort2.Direction = x;
                runPort2.Diameter = m_run2_Diameter;
                }

            // Clearing first keeps repeated Setup calls from piling up duplicate placement points.
            _placementPoints.Clear();

            if (mainPort != null)
                {
                PlacementPoint ppt0 = new PlacementPoint(mainPort);                
                ppt0.IsPort = true;
                _placementPoints.Add(ppt0);
                }

            if (runPort1 != null)
                {
                PlacementPoint ppt1 = new PlacementPoint(runPort1);
                ppt1.IsPort = true;
                _placementPoints.Add(ppt1);
                }

            if (runPort2 != null)
                {
                PlacementPoint ppt2 = new PlacementPoint(runPort2);
                ppt2.IsPort = true;
                _placementPoints.Add(ppt2);
                }

            // The last placement point is the branch point where the centre lines meet. It has no
            // port attached.
            PlacementPoint ppt3 = new PlacementPoint(DPoint3d.FromXYZ(m_main_Length, 0, 0));            
            ppt3.IsPort = false;
            _placementPoints.Add(ppt3);
            }


        /// <summary>
        /// Create 3D solid elements to represent this component.
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
            {
            // The area is reset before this element's surface area is computed below.
            this.surfaceArea = 0d;
            List<ElementHolder> bodies = new List<ElementHolder>();
            // Setup refreshes the dimensions and ports, which CreateHvacEndPreps and
            // CreateCenterLine read afterwards.
            this.Setup();

            // place Main element
            BMGatheredElement el = _app.CreateGatheredElement();
            el.isHVAC = true;

            BMechEndData end0 = new BMechEndData();
            end0.Depth = m_main_Diameter;
            end0.Width = m_main_Diameter;
            end0.Shape = BMdEndShape.Round;
            el.Cursor.Initialize();
            el.Cursor.Location = DPoint3d.Zero;
            // The main segment runs from the origin for m_main_Length along the freshly
            // initialized cursor direction, ending at the branch point.
            el.AddSurface(end0, end0,
                DPoint3d.FromXYZ(0, 0, 0),
                BMdGraphicsType.Body, BMdComponentType.Straight, m_main_Length);
            el.Cursor.Location = DPoint3d.Zero;

            el.SaveBodySet(
                el.Cursor.TranslatePointByDirection(el.Cursor.Location, BMdCursorDirection.Horizontal, end0.Width / 2), 0);

            DPoint3d pt;
            BMechEndData endp = new BMechEndData();
            endp.Depth = m_run1_Diameter;
            endp.Width = m_run1_Diameter;
            endp.Shape = BMdEndShape.Round;
            el.Cursor.Initialize();
            pt = DPoint3d.FromXYZ(m_main_Length, 0, 0);
            el.Cursor.Location = pt;
            // The rotation of -m_angle1 matches the cursor rotation used for runPort1 in Setup, so
            // the run1 solid lines up with its port.
            el.Cursor.Rotate(BMdCursorDirection.Horizontal, Angle.DegreesToRadians(-m_angle1));
            el.AddSurface(endp, endp,
                DPoint3d.FromXYZ(0, 0, 0),
                BMdGraphicsType.Body, BMdComponentType.Straight, m_run1_Length);
            el.SaveBodySet(el.Cursor.Location);

            endp.Depth = m_run2_Diameter;
            endp.Width = m_run2_Diameter;
            el.Cursor.Initialize();
            pt = DPoint3d.FromXYZ(m_main_Length, 0, 0);
            el.Cursor.Location = pt;
            // The rotation of +m_angle2 matches runPort2's rotation in Setup.
            el.Cursor.Rotate(BMdCursorDirection.Horizontal, Angle.DegreesToRadians(m_angle2));
            el.AddSurface(endp, endp,
                DPoint3d.FromXYZ(0, 0, 0),
                BMdGraphicsType.Body, BMdComponentType.Straight, m_run2_Length);
            el.SaveBodySet(el.Cursor.Location);
            // All three segments are gathered into one element, so the body list holds a single
            // solid.
            bodies.Add(el.Create());

            this.CalculateOutsideSurfaceArea(el.SurfaceArea);

            SetTypeAndSymbology(ref bodies, BMdGraphicsType.Body);

            // Insulation is only built when the thickness is nonzero, and it is appended after the
            // body so it is returned together with it.
            if (_insulationThickness != 0)
                {
                List<ElementHolder> insElems = this.CreateInsulation();
                if (insElems != null)
                    {
                    bodies.AddRange(insElems);
                    }
                }

            // Creates the Port Prep Data
            bodies.AddRange(this.CreateHvacEndPreps());

            // Create Center Line graphics
            bodies.AddRange(this.CreateCenterLine());

            // Retrun 3D & InsulationSolid Elements
            return bodies;
            }

        public override List<ElementHolder> CreateInsulation()
            {
            List<ElementHolder> bodies = new List<ElementHolder>();

            // place Main element
            BMGatheredElement el = _app.CreateGatheredElement();

            BMechEndData end0 = new BMechEndData();
            // The insulation outer diameter is the pipe diameter plus twice the thickness; for
            // example, diameter 12 with thickness 1 gives 14. The layout otherwise mirrors
            // Create3DElements.
            end0.Depth = m_main_Diameter + _insulationThickness * 2.0;
            end0.Width = m_main_Diameter + _insulationThickness * 2.0;
            end0.Shape = BMdEndShape.Round;
            el.Cursor.Initialize();
            el.Cursor.Location = DPoint3d.Zero;
            el.AddSurface(end0, end0,
                DPoint3d.FromXYZ(0, 0, 0),
                BMdGraphicsType.Body, BMdComponentType.Straight, m_main_Length);
            el.Cursor.Location = DPoint3d.Zero;
            el.SaveBodySet(
                el.Cursor.TranslatePointByDirection(el.Cursor.Location, BMdCursorDirection.Horizontal, end0.Width / 2), 0);

            BMechEndData endp = new BMechEndData();
            endp.Depth = m_run1_Diameter + _insulationThickness * 2.0;
            endp.Width = m_run1_Diameter + _insulationThickness * 2.0;
            endp.Shape = BMdEndShape.Round;
            el.Cursor.Initialize();
            DPoint3d pt = DPoint3d.FromXYZ(m_main_Length, 0, 0);
            el.Cursor.Location = pt;
            // The same angles and branch point as the body are used, so the insulation wraps each
            // run exactly.
            el.Cursor.Rotate(BMdCursorDirection.Horizontal, Angle.DegreesToRadians(-m_angle1));
            el.AddSurface(endp, endp,
                DPoint3d.FromXYZ(0, 0, 0),
                BMdGraphicsType.Body, BMdComponentType.Straight, m_run1_Length);
            el.SaveBodySet(el.Cursor.Location);

            endp.Depth = m_run2_Diameter + _insulationThickness * 2.0;
            endp.Width = m_run2_Diameter + _insulationThickness * 2.0;
            el.Cursor.Initialize();
            pt = DPoint3d.FromXYZ(m_main_Length, 0, 0);
            el.Cursor.Location = pt;
            el.Cursor.Rotate(BMdCursorDirection.Horizontal, Angle.DegreesToRadians(m_angle2));
            el.AddSurface(endp, endp,
                DPoint3d.FromXYZ(0, 0, 0),
                BMdGraphicsType.Body, BMdComponentType.Straight, m_run2_Length);

            el.SaveBodySet(el.Cursor.Location);
            bodies.Add(el.Create());

            if (bodies != null)
                {
                SetTypeAndSymbology(ref bodies, BMdGraphicsType.Insulation);
                }
            // Return the 3D elements
            return bodies;
            }

        /// <summary>
        /// Draws three lines: origin to branch point, and branch point to each run port. It relies
        /// on Setup having placed the ports and on runPort1 and runPort2 being non-null.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
            {
            List<ElementHolder> elms = new List<ElementHolder>();

            DPoint3d branch = DPoint3d.FromXYZ(m_main_Length, 0, 0);
            elms.Add(_app.CreateLineElement(mainPort.Location, branch));
            elms.Add(_app.CreateLineElement(branch, runPort1.Location));
            elms.Add(_app.CreateLineElement(branch, runPort2.Location));

            if (elms != null)
                {
                SetTypeAndSymbology(ref elms, BMdGraphicsType.CenterLine);
                }

            return elms;
            }

        public void setFittingDefaults()
            {
            double dMinDia = 1.0;
            double dMaxAngle = 90.0;
            double dMinAngle = 5.0;

            // Every dimension is reread from the EC properties on each call, so edits to those
            // properties take effect on the next Setup.
            m_angle1 = _bmECObject.GetDoubleValue("ANGLE1");
            m_angle2 = _bmECObject.GetDoubleValue("ANGLE2");
            m_main_Diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            m_run1_Diameter = _bmECObject.GetDoubleValue("RUN1_DIAMETER");
            m_run2_Diameter = _bmECObject.GetDoubleValue("RUN2_DIAMETER");
            m_main_Length = _bmECObject.GetDoubleValue("MAIN_LENGTH");
            m_run1_Length = _bmECObject.GetDoubleValue("RUN1_LENGTH");
            m_run2_Length = _bmECObject.GetDoubleValue("RUN2_LENGTH");

            // An out-of-range angle is clamped and written back; for example, 2 becomes 5 and 120
            // becomes 90.
            if (m_angle1 < dMinAngle)
                {
                m_angle1 = dMinAngle;
                _bmECObject.SetDoubleValue("ANGLE1", m_angle1);
                }
            if (m_angle1 > dMaxAngle)
                {
                m_angle1 = dMaxAngle;
                _bmECObject.SetDoubleValue("ANGLE1", m_angle1);
                }

            if (m_angle2 < dMinAngle)
                {
                m_angle2 = dMinAngle;
                _bmECObject.SetDoubleValue("ANGLE2", m_angle2);
                }
            if (m_angle2 > dMaxAngle)
                {
                m_angle2 = dMaxAngle;
                _bmECObject.SetDoubleValue("ANGLE2", m_angle2);
                }

            // The main diameter is clamped to at least 1 before the run diameters copy it.
            if (m_main_Diameter < dMinDia)
                {
                m_main_Diameter = dMinDia;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
                }

            // Any difference at all forces the run diameter to equal the main; for example, main
            // 12 and run1 10 makes run1 12.
            if (Math.Abs(m_main_Diameter - m_run1_Diameter) > 0)
                {
                m_run1_Diameter = m_main_Diameter;
                _bmECObject.SetDoubleValue("RUN1_DIAMETER", m_run1_Diameter);
                }
            if (Math.Abs(m_main_Diameter - m_run2_Diameter) > 0)
                {
                m_run2_Diameter = m_main_Diameter;
                _bmECObject.SetDoubleValue("RUN2_DIAMETER", m_run2_Diameter);
                }

            // The minimum main length is half the run1 diameter times the sine of the larger
            // angle. For example, diameter 12 with angles 45 and 30 gives 6·0.7071 ≈ 4.243, so a
            // main length of 3 is raised to 4.243.
            double dCo;
            if (m_angle1 >= m_angle2)
                {
                dCo = m_run1_Diameter * 0.5 * Math.Sin(m_angle1 * Math.PI / 180.0);
                }
            else
                {
                dCo = m_run1_Diameter * 0.5 * Math.Sin(m_angle2 * Math.PI / 180.0);
                }

            if (m_main_Length < dCo)
                {
                m_main_Length = dCo;
                _bmECObject.SetDoubleValue("MAIN_LENGTH", m_main_Length);
                }

            // Each run must be at least half the main diameter times the sine of its own angle;
            // for example, diameter 12 at 45 degrees requires about 4.243.
            dCo = m_main_Diameter * 0.5 * Math.Sin(m_angle1 * Math.PI / 180.0);

            if (m_run1_Length < dCo)
                {
                m_run1_Length = dCo;
                _bmECObject.SetDoubleValue("RUN1_LENGTH", m_run1_Length);
                }
            // With diameter 12 and angle2 at 30 degrees, run2 must be at least 6·0.5 = 3.
            dCo = m_main_Diameter * 0.5 * Math.Sin(m_angle2 * Math.PI / 180.0);

            if (m_run2_Length < dCo)
                {
                m_run2_Length = dCo;
                _bmECObject.SetDoubleValue("RUN2_LENGTH", m_run2_Length);
                }
            }
        }
    }
