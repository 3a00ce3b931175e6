/*
 * Models a one-piece oval HVAC offset fitting. It reads sizes, length and rise offset from its EC
 * object, clamps and derives them into fields, and builds the body, optional insulation, end
 * preparations and an optional centerline from those fields. Setup drives the sizing: it binds the
 * two ports, runs setFittingDefaults (and GetLindabValues when imperialFlag is set), then places
 * the main port at the origin and the run port at (length, 0, offset). Create3DElements calls
 * Setup first, so every rebuild starts from freshly clamped values, and corrected values are
 * written back to the EC object as they change. A nonzero offset is drawn as a straight start
 * piece, a sloped middle piece and a straight end piece, whose lengths and rise angle come from
 * setFittingDefaults and calculateOffsetExtensions.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    using System;
    using System.Collections.Generic;

    using Bentley.Building.Mechanical.Api;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Geometry;

    /// <summary>
    /// Sample Custom HVAC Element that demos a custom BMECElement
    /// </summary>
    public class OvalOffset : HvacComponent
    {
        /// <summary>
        /// Set to true on the first Setup call; no other code in this class reads it.
        /// </summary>
        private bool m_initialized = false;  // flag to set up stuff that needs to be in Setup()

        // element-specific properties, see .ecschema.xml
        private double m_rise_Angle;
        /// <summary>
        /// Main-end sizes read from MAIN_WIDTH and MAIN_HEIGHT after clamping; when there is an
        /// offset, setFittingDefaults copies them onto the run sizes.
        /// </summary>
        private double m_main_Width;
        private double m_main_Height;
        private double m_run_Width;
        private double m_run_Height;

        /// <summary>
        /// Signed rise between the port axes, read from RISE_OFFSET; zero selects the straight
        /// single-piece geometry in every build method here.
        /// </summary>
        private double m_offset;

        /// <summary>
        /// Overall length along X from the main port to the run port.
        /// </summary>
        private double m_length;

        /// <summary>
        /// Straight length at the main end: the start distance plus half the main-side extension.
        /// </summary>
        private double m_axis_Length_Start;//element end up to intersect with axis
        /// <summary>
        /// Slant length of the middle piece: the hypotenuse of its horizontal run and the offset.
        /// </summary>
        private double m_axis_Length_Mid;
        /// <summary>
        /// Straight length at the run end: the end distance plus half the run-side extension from
        /// calculateOffsetExtensions.
        /// </summary>
        private double m_axis_Length_End;

        /// <summary>
        /// Plain straight allowance at each end. Every setFittingDefaults call resets it to
        /// HvacUtil.ConvertValue(2) and adds it into the minimum length.
        /// </summary>
        private double m_start_Distance;
        private double m_end_Distance;

        /// <summary>
        /// True when COMPONENT_TYPE contains doublewall in any letter case; then insulation
        /// thickness counts toward the offset limits and extension sizes.
        /// </summary>
        private bool m_doule_Wall;

        // BMPorts
        protected OvalGasPort mainPort;
        /// <summary>
        /// Setup reassigns both ports from _ports using an as-cast, then checks each for null
        /// before placing it.
        /// </summary>
        protected OvalGasPort runPort;

        /// <summary>
        /// Creates the ports in the order main then run, so Setup finds them again at _ports[0] and
        /// _ports[1].
        /// </summary>
        public OvalOffset()
        {
            _discipline = (ushort)BMdDiscipline.Mechanical_HVAC_Metric;

            mainPort = new OvalGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            runPort = new OvalGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        /// <summary>
        /// "connect the dots" from the ECClass to whatever members of this class you need so that you have an in-memory representation to use for subsequent operations.
        /// </summary>
        public override void Setup()
        {
            if (!m_initialized)
            {
                m_initialized = true; // only do this once
            }

            // The base setup runs first; the ports are then read back from _ports.
            base.Setup();

            // connect to the ecclass properties
           mainPort = _ports[0] as OvalGasPort;              

            // The run port is optional in the list; with a single port, only the main port is
            // configured.
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as OvalGasPort;
            }

            // Reads and clamps all sizes before the ports use them; GetLindabValues repeats this
            // step after it adjusts the spec and component type.
            setFittingDefaults();

            // Spec based Sizes
            if (imperialFlag)
            {
                // Applies the spec-driven construction type, end preparations, length cap and
                // device code.
                GetLindabValues();
            }

            // setup ports and place holders
            if (mainPort != null)
            {
                // The main port sits at the origin facing -X; the run port faces +X at the far
                // end, raised in Z by the signed offset, which is where the rotated body ends.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Height = m_main_Height;
                mainPort.Width = m_main_Width;
            }

            if (runPort != null)
            {
                // Example: length 30 and offset -4 put the run port at (30, 0, -4).
                runPort.Location = DPoint3d.FromXYZ(m_length, 0.0, m_offset);
                runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = DVector3d.FromXYZ(1, 0, 0);
                runPort.Height = m_run_Height;
                runPort.Width = m_run_Width;
            }

            if (mainPort != null)
            {
                // The list is rebuilt on each Setup that has a main port, so repeated calls do not
                // pile up points; main comes first, then run.
                _placementPoints.Clear();
                PlacementPoint pp1 = new PlacementPoint(mainPort);
                pp1.IsPort = true;
                _placementPoints.Add(pp1);
            }

            if (runPort != null)
            {
                PlacementPoint pp2 = new PlacementPoint(runPort);
                pp2.IsPort = true;
                _placementPoints.Add(pp2);
            }
        }

        /// <summary>
        /// Method to change the construction specification to single walled or double walled gas piping
        /// </summary>
        private void checkContructionConfiguration()
        {
            // Runs only for spec names containing the outer substring, compared in lower case; a
            // COMPONENT_TYPE that already names the matching wall kind is left alone.
            // DOUBLEWALL_ONE lower-cases to text containing doublewall, so the next
            // setFittingDefaults call turns m_doule_Wall on.
            BMECApi api = BMECApi.Instance;
            string spec = api.CurrentSpecName;
            if (spec.ToLower().Contains("lindab"))
            {
                if (spec.ToLower().Contains("doublewall"))
                {
                    string valueString = this.GetPropertyAsString("COMPONENT_TYPE", false);
                    if (!valueString.ToLower().Contains("double"))
                    {
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "DOUBLEWALL_ONE");
                    }
                }
                else if (spec.ToLower().Contains("singlewall"))
                {
                    string valueString = this.GetPropertyAsString("COMPONENT_TYPE", false);
                    if (!valueString.ToLower().Contains("single"))
                    {
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "SINGLEWALL");
                    }
                }
            }
        }

        /// <summary>
        /// Gives both ports a male HVAC end of length 2.0. It dereferences both ports, so callers
        /// need both set; only the two full spec names in GetLindabValues reach it.
        /// </summary>
        private void SetEndprepValues()
        {
            mainPort.EndPreparation = @"HVAC_MALE_END";
            mainPort.EndPreparationLength = 2.0;
            runPort.EndPreparation = @"HVAC_MALE_END";
            runPort.EndPreparationLength = 2.0;
        }
        /// <summary>
        /// Evaluate a spec based value for duct opening tyoe and set the initial size, endprepValue, description , and device type code string
        /// </summary>
        private void GetLindabValues()
        {
            BMECApi api = BMECApi.Instance;

            string spec = "";
            // A null SPECIFICATION returns with nothing changed. An empty one falls back to the
            // API's current spec, and a non-empty one becomes the current spec so
            // checkContructionConfiguration sees it.
            spec = this.GetPropertyAsString("SPECIFICATION", false);
            if (spec == null)
            {
                return;
            }
            if (spec != "")
            {
                api.CurrentSpecName = spec;
            }
            else
            {
                spec = api.CurrentSpecName;
            }
            // The component type must be settled first, because setFittingDefaults derives the
            // wall kind, and so the offset limits, from it.
            this.checkContructionConfiguration();
            this.setFittingDefaults();
            // Only the two full spec names tested here get end preps, the length cap and a device
            // code; other names stop after the defaults.
            if (spec.ToLower().Contains("lindab-singlewall") || spec.ToLower().Contains("lindab-doublewall"))
            {
                this.SetEndprepValues();

                _bmECObject.SetStringValue("SPECIFICATION", spec);

                 // Caps the length at 60 in HvacUtil's converted units, then reruns the defaults
                 // so the axis lengths and rise angle follow the shorter length.
                 double _maxLength = HvacUtil.ConvertValue(60);
                if (m_length > _maxLength)
                {
                    m_length = _maxLength;
                    _bmECObject.SetDoubleValue("LENGTH", m_length);
                    this.setFittingDefaults();

                }
              
                // Width greater than height picks the E codes, otherwise H; double wall adds I.
                // Example: a single-wall piece 600 wide, 300 high, length 30 and offset 10 gets
                // FOOE-30-10.
                if (this.m_main_Width > this.m_main_Height)
                {
                    if (spec.ToLower().Contains("doublewall"))
                    {
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOOEI-" + this.m_length.ToString() + "-" + this.m_offset.ToString());
                        _bmECObject.SetStringValue("DESCRIPTION", "Doubel wall one piece offset");
                    }
                    else
                    {
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOOE-" + this.m_length.ToString()+ "-" + this.m_offset.ToString());
                        _bmECObject.SetStringValue("DESCRIPTION", "one piece offset");
                    }
                }
                else
                {
                    if (spec.ToLower().Contains("doublewall"))
                    {
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOOHI-" + this.m_length.ToString() + "-" + this.m_offset.ToString());
                        _bmECObject.SetStringValue("DESCRIPTION", "Doubel wall one piece offset");
                    }
                    else
                   { 
                       _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOOH-" + this.m_length.ToString() + "-" + this.m_offset.ToString());
                        _bmECObject.SetStringValue("DESCRIPTION", "one piece offset");
                    }
                }
            }
        }


        /// <summary>
        /// build geometry for MF
        /// Not required for each base class only flanges
        /// </summary>
        /// <returns> returns a list  of BMECElements</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // The outside area is recomputed from this build's body alone; insulation is not
            // counted.
            this.surfaceArea = 0;                  //Reset when fitting is re created
            List<ElementHolder> elements = new List<ElementHolder>();
            // Setup recomputes every size, axis length and the rise angle before any geometry is
            // made.
            this.Setup();

            // For both ends, the profile's Width is the duct height and its Depth is the duct
            // width.
            BMechEndData m_end = new BMechEndData();     
            m_end.Width = m_main_Height;
            m_end.Depth = m_main_Width;
            m_end.Shape = BMdEndShape.Rectangle;

            BMechEndData m_transition_end = new BMechEndData();    
            m_transition_end.Width = m_run_Height;
            m_transition_end.Depth = m_run_Width;
            m_transition_end.Shape = BMdEndShape.Rectangle;
            BMGatheredElement gatheredElement;
            gatheredElement = _app.CreateGatheredElement();
            gatheredElement.isHVAC = true;
            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Location = DPoint3d.Zero;

            // Each segment gets a zero direction vector; placement comes from the cursor position
            // and rotation set before each AddSurface.
            DVector3d dir = DVector3d.FromXYZ(0, 0, 0);

            // Offset case: three segments in a local frame where the rise runs along -Y; the
            // rotation further down turns it into +Z.
            if (Math.Abs(m_offset) > 0)
            {
                double startRotation = 0;
                // Size change per unit of axis length across the three axis lengths, so the
                // profile tapers linearly from main to run. Here setFittingDefaults has made the
                // run sizes equal the main sizes, so both rates are zero.
                double s_WDif = (m_transition_end.Width - m_end.Width) / (m_axis_Length_Start + m_axis_Length_Mid + m_axis_Length_End);
                double s_DDif = (m_transition_end.Depth - m_end.Depth) / (m_axis_Length_Start + m_axis_Length_Mid + m_axis_Length_End);
                m_transition_end.Width = m_end.Width + s_WDif * m_axis_Length_Start;
                m_transition_end.Depth = m_end.Depth + s_DDif * m_axis_Length_Start;
                // Start piece: straight along X for m_axis_Length_Start, with zero at the main end
                // and half the negative rise angle at the joint it shares with the middle piece.
                gatheredElement.AddSurface(m_end, m_transition_end, dir, BMdGraphicsType.Surface, BMdComponentType.Regular, m_axis_Length_Start, startRotation, 0, -m_rise_Angle * 0.5, true);
                gatheredElement.SaveBodySet(gatheredElement.Cursor.Location);

                gatheredElement.Cursor.Location = DPoint3d.Zero;
                m_end.Width = m_transition_end.Width + s_WDif * m_axis_Length_Mid;
                m_end.Depth = m_transition_end.Depth + s_DDif * m_axis_Length_Mid;
                gatheredElement.Cursor.Initialize();
                // The middle piece is tilted by the rise angle about local Y and starts where the
                // start piece ends.
                gatheredElement.Cursor.Rotate(BMdCursorDirection.LocalY, Angle.DegreesToRadians(0 - m_rise_Angle));
                gatheredElement.Cursor.Location = DPoint3d.FromXYZ(m_axis_Length_Start, 0, 0);

                // Middle length is the hypotenuse of the offset and the span left between the
                // straight pieces. Example: length 30, straight pieces 5 and 5 and offset 8 give
                // sqrt(64 + 400) ≈ 21.54.
                double m_height_length = m_length - m_axis_Length_Start - m_axis_Length_End;
                double m_diag_length = Math.Sqrt(m_offset * m_offset + m_height_length * m_height_length);

                // The profiles swap roles, so the previous piece's far profile becomes this
                // piece's near profile; both joint angles are half the rise angle.
                gatheredElement.AddSurface(m_transition_end, m_end, dir, BMdGraphicsType.Surface, BMdComponentType.Regular, m_diag_length, startRotation, -m_rise_Angle * 0.5, m_rise_Angle * 0.5, true);
                gatheredElement.SaveBodySet(gatheredElement.Cursor.Location);

                m_transition_end.Width = m_end.Width + s_WDif * m_axis_Length_End;
                m_transition_end.Depth = m_end.Depth + s_DDif * m_axis_Length_End;
                gatheredElement.Cursor.Initialize();
                // The end piece starts at the far end of the span, shifted by -offset in local Y,
                // and carries the opposite half angle at its joint.
                gatheredElement.Cursor.Location = DPoint3d.FromXYZ(m_length - m_axis_Length_End, -m_offset, 0);
                gatheredElement.AddSurface(m_end, m_transition_end, dir, BMdGraphicsType.Surface, BMdComponentType.Regular, m_axis_Length_End, startRotation, m_rise_Angle * 0.5, 0, true);
                gatheredElement.SaveBodySet(gatheredElement.Cursor.Location);
                gatheredElement.Cursor.Location = DPoint3d.Zero;
            }
            else
            {
                // Straight case: one piece of the full length from the main sizes to the run
                // sizes, which may differ here because setFittingDefaults matches them only when
                // there is an offset.
                gatheredElement.AddSurface(m_end, m_transition_end, dir, BMdGraphicsType.Surface, BMdComponentType.Regular, m_length);
                gatheredElement.SaveBodySet(gatheredElement.Cursor.Location);
                gatheredElement.Cursor.Location = DPoint3d.Zero;
            }
            elements.Add(gatheredElement.Create());
            CalculateOutsideSurfaceArea(gatheredElement.SurfaceArea);

            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, BMdGraphicsType.Surface);
            }

            // Insulation is built only for a nonzero thickness. It joins the list before the
            // rotation, so it is turned with the body.
            if (this._insulationThickness != 0.0)
            {
                List<ElementHolder> insElements = CreateInsulation();
                if (insElements != null)
                {
                    elements.AddRange(insElements);
                }
            }

            // Rows (1,0,0), (0,0,1) and (0,-1,0) map (x, y, z) to (x, z, -y). Example: the end
            // piece origin (length - end, -offset, 0) goes to (length - end, 0, offset), level
            // with the run port.
            if (Math.Abs(m_offset) > 0)
            {
                DPoint3d origin = DPoint3d.Zero;
                DMatrix3d rMatrix = DMatrix3d.Zero;
                DVector3d u1 = DVector3d.FromXYZ(1, 0, 0);
                DVector3d u2 = DVector3d.FromXYZ(0, 0, 1);
                DVector3d u3 = DVector3d.FromXYZ(0, -1, 0);
                rMatrix.InitRows(ref u1, ref u2, ref u3);
                _app.TranslateElement(elements, rMatrix, origin);
            }

            // End preps and the centerline are added after the rotation, so they are built
            // directly in the final frame with the offset in Z.
            elements.AddRange(CreateHvacEndPreps());

            if (_addcenterline)
            {
                elements.AddRange(CreateCenterLine());
            }

             return elements;
        }

        /// <summary>
        /// Mirrors the body geometry of Create3DElements, with every profile dimension grown by
        /// twice the insulation thickness, and uses the axis lengths and rise angle from the last
        /// Setup. Example: a duct 300 high with thickness 25 uses a profile Width of 350.
        /// </summary>
        override public List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> insElements = new List<ElementHolder>();

            BMGatheredElement gatheredElement;
            gatheredElement = _app.CreateGatheredElement();
            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Location = DPoint3d.Zero;

            BMechEndData m_end = new BMechEndData();
            m_end.Width = m_main_Height + this._insulationThickness * 2;
            m_end.Depth = m_main_Width + this._insulationThickness * 2;
            m_end.Shape = BMdEndShape.Rectangle;

            BMechEndData m_transition_end = new BMechEndData();
            m_transition_end.Width = m_run_Height + this._insulationThickness * 2;
            m_transition_end.Depth = m_run_Width + this._insulationThickness * 2;
            m_transition_end.Shape = BMdEndShape.Rectangle;

            DVector3d dir = DVector3d.FromXYZ(0, 0, 0);
            if (Math.Abs(m_offset) > 0)
            {
                double startRotation = 0;
                // Same taper rates as the body, because the uniform growth cancels out in the
                // difference.
                double s_WDif = (m_transition_end.Width - m_end.Width) / (m_axis_Length_Start + m_axis_Length_Mid + m_axis_Length_End);
                double s_DDif = (m_transition_end.Depth - m_end.Depth) / (m_axis_Length_Start + m_axis_Length_Mid + m_axis_Length_End);
                m_transition_end.Width = m_end.Width + s_WDif * m_axis_Length_Start;
                m_transition_end.Depth = m_end.Depth + s_DDif * m_axis_Length_Start;
                gatheredElement.AddSurface(m_end, m_transition_end, dir, BMdGraphicsType.Surface, BMdComponentType.Regular, m_axis_Length_Start, startRotation, 0, -m_rise_Angle * 0.5, true);
                gatheredElement.SaveBodySet(gatheredElement.Cursor.Location);

                gatheredElement.Cursor.Location = DPoint3d.Zero;
                m_end.Width = m_transition_end.Width + s_WDif * m_axis_Length_Mid;
                m_end.Depth = m_transition_end.Depth + s_DDif * m_axis_Length_Mid;
                gatheredElement.Cursor.Initialize();
                gatheredElement.Cursor.Rotate(BMdCursorDirection.LocalY, Angle.DegreesToRadians(0 - m_rise_Angle));
                gatheredElement.Cursor.Location = DPoint3d.FromXYZ(m_axis_Length_Start, 0, 0);

                double m_height_length = m_length - m_axis_Length_Start - m_axis_Length_End;
                double m_diag_length = Math.Sqrt(m_offset * m_offset + m_height_length * m_height_length);

                gatheredElement.AddSurface(m_transition_end, m_end, dir, BMdGraphicsType.Surface, BMdComponentType.Regular, m_diag_length, startRotation, -m_rise_Angle * 0.5, m_rise_Angle * 0.5, true);
                gatheredElement.SaveBodySet(gatheredElement.Cursor.Location);

                m_transition_end.Width = m_end.Width + s_WDif * m_axis_Length_End;
                m_transition_end.Depth = m_end.Depth + s_DDif * m_axis_Length_End;
                gatheredElement.Cursor.Initialize();
                // Same local frame as the body; Create3DElements rotates these elements together
                // with the body when the offset is nonzero.
                gatheredElement.Cursor.Location = DPoint3d.FromXYZ(m_length - m_axis_Length_End, -m_offset, 0);
                gatheredElement.AddSurface(m_end, m_transition_end, dir, BMdGraphicsType.Surface, BMdComponentType.Regular, m_axis_Length_End, startRotation, m_rise_Angle * 0.5, 0, true);
                gatheredElement.SaveBodySet(gatheredElement.Cursor.Location);
                gatheredElement.Cursor.Location = DPoint3d.Zero;
            }
            else
            {
                gatheredElement.AddSurface(m_end, m_transition_end, dir, BMdGraphicsType.Surface, BMdComponentType.Regular, m_length);
                gatheredElement.SaveBodySet(gatheredElement.Cursor.Location);
                gatheredElement.Cursor.Location = DPoint3d.Zero;
            }
            insElements.Add(gatheredElement.Create());

            if (insElements != null)
            {
                // Marked as insulation graphics rather than surface.
                SetTypeAndSymbology(ref insElements, BMdGraphicsType.Insulation);
            }

            return insElements;
        }


        /// <summary>
        /// Draws the axis in the final frame, with Z as the rise direction, so it needs no
        /// rotation.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            DPoint3d start = DPoint3d.FromXYZ(0, 0, 0);

            if (Math.Abs(m_offset) > 0)
            {

                // Three lines: along X for the start straight, a diagonal up to the start of the
                // end straight at height offset, then along X to the run port.
                DPoint3d end = DPoint3d.FromXYZ(m_axis_Length_Start, 0, 0);
                elements.Add(_app.CreateLineElement(start, end));

                start = DPoint3d.FromXYZ(m_length - m_axis_Length_End, 0, m_offset);
                elements.Add(_app.CreateLineElement(end, start));

                end = DPoint3d.FromXYZ(m_length, 0, m_offset);
                elements.Add(_app.CreateLineElement(start, end));
            }
            else
            {
                // Straight case: one line of the full length.
                DPoint3d end = DPoint3d.FromXYZ(m_length, 0, 0);
                elements.Add(_app.CreateLineElement(start, end));
            }
            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, BMdGraphicsType.Centerline);
            }

            return elements;
        }
        /// <summary>
        /// for transition offsets
        /// </summary>
        /// <param name="d_Length"></param>
        /// <param name="d_Offset"></param>
        /// <param name="d_Dia1"> end diameter</param>
        /// <param name="d_Dia2"> transition diameter</param>
        /// <param name="d_L1"></param>
        /// <param name="d_L2"></param>
        private void calculateOffsetExtensions(ref double d_Length, double d_Offset, double d_Dia1, double d_Dia2, ref double d_L1, ref double d_L2)
        {
            // Does nothing unless both the offset and the transition size are positive, and then
            // the ref outputs keep the values the caller set; setFittingDefaults passes zeros and
            // an absolute offset.
            if (d_Offset > 0 && d_Dia2 > 0)
            {
                double a, b, c;
                double d_Length_min = d_Length, d1, d2, d3, d4, d5;
                double d_Dia_min = d_Dia2;
                // Minimum span is the size D itself when the offset reaches it, otherwise the
                // chord sqrt(D² - (D - offset)²). Example: D 10 and offset 4 give sqrt(100 - 36) =
                // 8.
                if (d_Offset >= d_Dia_min)
                {
                    if (d_Length_min < d_Dia_min)
                    {
                        d_Length_min = d_Dia_min;
                    }
                }
                else
                {
                    a = d_Dia_min - d_Offset;
                    b = Math.Sqrt(d_Dia_min * d_Dia_min - a * a);
                    if (d_Length_min < b)
                    {
                        d_Length_min = b;
                    }
                }
                // d_Length can only grow here, never shrink; the caller compares it with the old
                // span to detect a change.
                d_Length = d_Length_min;
                a = d_Dia_min - d_Offset;
                // d2 is the diagonal over the span and D - offset, and d1 is the leg left after
                // removing D. d3 and d4 are the angles of those triangles, and d5 is what remains
                // of a right angle.
                d2 = Math.Sqrt(d_Length_min * d_Length_min + a * a);
                if (d2 * d2 - d_Dia_min * d_Dia_min > 0)
                {
                    d1 = Math.Sqrt(d2 * d2 - d_Dia_min * d_Dia_min);
                }
                else
                {
                    d1 = 0;
                }
                if (Math.Abs(a) < 0.001)
                {
                    d3 = 0;
                }
                else
                {
                    d3 = Math.Atan(a / d_Length_min);
                }
                d4 = Math.Atan(d1 / d_Dia_min);
                d5 = Math.PI / 2 - (d3 + d4);
                // A d5 that is not positive leaves the extensions as passed in. Example: D 10,
                // offset 10, span 5: the span rises to 10, a = 0, d2 = 10, d1 = 0, d3 = d4 = 0 and
                // d5 = π/2, so L1 = 10·tan(π/4) = 10, and since d5 is above the limit, L2 = L1 =
                // 10.
                if (d5 > 0)
                {
                    d_L1 = d_Dia_min * Math.Tan(d5 * 0.5);
                    if (d5 <= 1.5519467708733579)
                    {
                        // c = L1·tan(d5). If the size drop Dia1 - Dia2 is below c, L2 = (c -
                        // drop)/tan(d5), so with equal sizes L2 equals L1.
                        c = d_L1 * Math.Tan(d5);
                        a = d_Dia1 - d_Dia2;
                        if (a < c)
                        {
                            d_L2 = (c - a) / Math.Tan(d5);
                        }
                        else
                        {
                            d_L2 = d_L1;
                        }
                    }
                    else
                    {
                        d_L2 = d_L1;
                    }
                }
            }
        }

        /// <summary>
        /// Set default values to Element default sizes
        /// </summary>
        public void setFittingDefaults()
        {
            // The minimum size and base minimum length are 1 in HvacUtil's converted units, and 60
            // degrees is the steepest middle-piece slope allowed.
            double _minDimension = HvacUtil.ConvertValue(1);
            double _minLength = HvacUtil.ConvertValue(1);
            double _ductMaxOffsetAngle = 60;
           // Every call rereads all sizes from the EC object, so earlier clamping persists only
           // through the values written back below.
           m_main_Width     = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            m_main_Height    = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            m_run_Width    = _bmECObject.GetDoubleValue("RUN_WIDTH");
            m_run_Height    = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            m_length = _bmECObject.GetDoubleValue("LENGTH");
            m_offset = _bmECObject.GetDoubleValue("RISE_OFFSET");
            m_end_Distance = HvacUtil.ConvertValue(2);
            m_start_Distance = HvacUtil.ConvertValue(2);
            m_doule_Wall = false;

            string valueString = this.GetPropertyAsString("COMPONENT_TYPE", false);
            valueString = valueString.ToLower();
            if (valueString.Contains("doublewall"))
            {
                m_doule_Wall = true;
            }

            // Each size below the minimum is raised to it and written back to its property.
            if (m_main_Width < _minDimension)
            {
               m_main_Width = _minDimension;
               _bmECObject.SetDoubleValue("MAIN_WIDTH", m_main_Width);
            }
            if ( m_main_Height < _minDimension)
            {
                m_main_Height = _minDimension;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
            }
            if ( m_run_Width < _minDimension)
            {
               m_run_Width = _minDimension;
               _bmECObject.SetDoubleValue("RUN_WIDTH", m_run_Width);
            }
            if ( m_run_Height < _minDimension)
            {
                m_run_Height = _minDimension;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            // Width and height closer than 0.01 become width = height + 0.01, so the
            // width-versus-height tests below and in GetLindabValues never meet a tie.
            if ( Math.Abs(m_main_Width-m_main_Height) < 0.01)
            {
                m_main_Width = m_main_Height + 0.01;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", m_main_Width);
            }

            // Offset case: a one-piece offset keeps one cross-section, so the run sizes are forced
            // to the main sizes.
            if ( Math.Abs(m_offset) > 0)        //Add one piece offsets)
            {
                if ( Math.Abs(m_main_Width-m_run_Width) > 0)
                {
                    m_run_Width = m_main_Width;
                    _bmECObject.SetDoubleValue("RUN_WIDTH", m_run_Width);
                }
                if ( Math.Abs(m_main_Height-m_run_Height) > 0)
                {
                    m_run_Height = m_main_Height;
                    _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
                }

                // The base minimum becomes 1 plus both end distances.
                _minLength += m_end_Distance + m_start_Distance;
                if ( m_length < _minLength)
                {
                    m_length = _minLength;
                    _bmECObject.SetDoubleValue ("LENGTH", m_length);
                }

                if ( m_main_Width > m_main_Height)
                {
                    if ( m_run_Width < m_run_Height)
                    {
                        m_run_Width = m_main_Width;
                        _bmECObject.SetDoubleValue("RUN_WIDTH", m_main_Width);
                        m_run_Height = m_main_Height;
                        _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
                    }
                }
                if ( m_main_Width < m_main_Height)
                {
                    if (m_run_Width > m_run_Height)
                    {
                        m_run_Width = m_main_Width;
                        _bmECObject.SetDoubleValue("RUN_WIDTH", m_main_Width);
                        m_run_Height = m_main_Height;
                        _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
                    }
                }
                if (m_doule_Wall)
                {
                    // Offset magnitude is capped at half the main height plus insulation, keeping
                    // its sign. Example: height 10, insulation 1 and offset -8 give -6.
                    if(Math.Abs(m_offset) > ( m_main_Height * 0.5 + this._insulationThickness))
                    {
                        this.m_offset = (m_main_Height * 0.5 + this._insulationThickness) * Math.Sign(this.m_offset);
                        _bmECObject.SetDoubleValue("RISE_OFFSET", m_offset);
                    }
                    // Minimum length is the full insulated height plus both distances when the
                    // offset reaches the insulated run height, otherwise the chord sqrt(s² - (s -
                    // |offset|)²) plus both distances.
                    if (Math.Abs(m_offset) >= (m_run_Height + this._insulationThickness*2))// single offset
                    {
                            _minLength = m_main_Height + this._insulationThickness*2+ m_end_Distance + m_start_Distance;
                    }
                    else
                    {
                        double s = m_run_Height+ this._insulationThickness*2;
                        double s1 = s - Math.Abs(m_offset);
                        _minLength = Math.Sqrt(s * s - s1 * s1) + m_end_Distance + m_start_Distance; 
                    }
                }
                else
                {
                    // Single wall caps the offset at half the main height, keeping its sign.
                    // Example: height 10 and offset 7 give 5.
                    if(Math.Abs(m_offset) > m_main_Height * 0.5)
                    {
                        this.m_offset = m_main_Height * 0.5 * Math.Sign(this.m_offset);
                        _bmECObject.SetDoubleValue("RISE_OFFSET", m_offset);
                    }

                    if (Math.Abs(m_offset) >= (m_run_Height))// single offset
                    {
                            _minLength = m_main_Height + m_end_Distance + m_start_Distance;
                    }
                    else
                     {
                    // Example: run height 10 and offset 5 give s1 = 5 and a chord of sqrt(100 -
                    // 25) ≈ 8.66, plus both end distances.
                    double s1 = m_run_Height - Math.Abs(m_offset);
                    _minLength = Math.Sqrt(m_run_Height * m_run_Height - s1 * s1) + m_end_Distance + m_start_Distance; 
                     }
                }

                  if ( m_length < _minLength)
                {
                    m_length = _minLength;
                    // The property is written rounded to two decimals, while the field keeps the
                    // unrounded value.
                    _bmECObject.SetDoubleValue ("LENGTH", Math.Round(m_length,2));
                }
                double m_end_Axis_Length = 0;
                double m_transition_Axis_Length = 0;

                // Span between the two end distances. For double wall, insulated sizes are passed
                // so the insulation counts in the extensions.
                double d_Length = m_length - m_end_Distance - m_start_Distance;
                double m_width1 = m_main_Height;
                double m_width2 = m_run_Height;

                if (m_doule_Wall)
                {
                    m_width1 = m_main_Height + this._insulationThickness * 2;
                    m_width2 = m_run_Height + this._insulationThickness * 2;
                }
                calculateOffsetExtensions(ref (d_Length), Math.Abs(m_offset), m_width1, m_width2, ref (m_end_Axis_Length), ref (m_transition_Axis_Length));

                // Any growth of the span in calculateOffsetExtensions becomes a longer overall
                // length.
                if (Math.Abs(d_Length + m_end_Distance + m_start_Distance - m_length) > 0)

                {
                    m_length = d_Length + m_end_Distance + m_start_Distance;
                    _bmECObject.SetDoubleValue("LENGTH", Math.Round(m_length, 2));
                }
                // Each straight piece is its end distance plus half its extension; the middle run
                // is what the span has left, and its slant and angle follow. Example: length 30,
                // distances 2 and 2 and extensions 6 and 6 give straights of 5, a run of 20, and
                // with offset 5 a slant of sqrt(425) ≈ 20.62 and an angle of atan2(5, 20) ≈
                // 14.04°.
                m_axis_Length_Start = m_start_Distance + m_end_Axis_Length * 0.5;
                m_axis_Length_End = m_end_Distance + m_transition_Axis_Length * 0.5;
                double m_main_Length = m_length - m_end_Distance - m_start_Distance - (m_end_Axis_Length + m_transition_Axis_Length) * 0.5;
                m_axis_Length_Mid = Math.Sqrt(m_main_Length * m_main_Length + m_offset * m_offset);

                m_rise_Angle = Math.Atan2(m_offset, m_main_Length) * 180 / Math.PI;
                // Too steep: the length grows by the slant times (cos 60° - cos rise), which is
                // positive because the rise exceeds 60°. The extensions, axis lengths and angle
                // are then recomputed once, not in a loop.
                if(Math.Abs(m_rise_Angle) > _ductMaxOffsetAngle)
                {
                    double m_offset_extension = (m_axis_Length_Mid) * (Math.Cos(_ductMaxOffsetAngle*Math.PI/180) - Math.Cos(m_rise_Angle*Math.PI/180));
                    d_Length = m_length - m_end_Distance - m_start_Distance + m_offset_extension;
                    calculateOffsetExtensions(ref(d_Length), Math.Abs(m_offset), m_width1, m_width2, ref(m_end_Axis_Length),ref(m_transition_Axis_Length)); 
                    
                    if (Math.Abs(d_Length + m_end_Distance + m_start_Distance - m_length) > 0)

                    {
                        m_length = d_Length + m_end_Distance + m_start_Distance;
                        _bmECObject.SetDoubleValue("LENGTH", Math.Round(m_length,2));
                    }
                    m_axis_Length_Start = m_start_Distance + m_end_Axis_Length * 0.5;
                    m_axis_Length_End = m_end_Distance + m_transition_Axis_Length * 0.5;
                    m_main_Length = m_length - m_end_Distance - m_start_Distance - (m_end_Axis_Length + m_transition_Axis_Length) * 0.5;
                    m_axis_Length_Mid = Math.Sqrt(m_main_Length * m_main_Length + m_offset * m_offset);

                    m_rise_Angle = Math.Atan2(m_offset, m_main_Length) * 180 / Math.PI;
                }
            }
            else
            {
                // The straight case enforces only the base minimum length of 1 converted unit.
                if ( m_length < _minLength)
                {
                    m_length = _minLength;
                    _bmECObject.SetDoubleValue ("LENGTH", Math.Round(m_length,2));
                }
            }
        }
    }
}
