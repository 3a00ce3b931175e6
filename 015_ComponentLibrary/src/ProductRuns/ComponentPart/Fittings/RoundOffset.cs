/*
 * Models a round duct offset fitting with two ports. It reads diameters, length and rise offset
 * from the component's properties, forces them to buildable values and builds body, insulation and
 * centre-line geometry. Setup drives the data path: setFittingDefaults clamps values, writes
 * corrections back to the properties and derives the three axial segment lengths and the rise
 * angle held in fields. When imperialFlag is set, a spec step may cap the length and write part
 * codes. Create3DElements calls Setup first, and the insulation and centre-line builders read the
 * same fields, so they are only valid after Setup.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Two-port fitting whose run end sits m_length along X and m_offset along Z from the main end;
    /// a zero offset gives a straight, possibly tapering, piece.
    /// </summary>
    public class RoundOffset : HvacComponent
    {
        /// <summary>
        /// Set on the first Setup call.
        /// </summary>
        private bool m_initialized = false;

        /// <summary>
        /// Slope of the middle segment in degrees, from Atan2(offset, LR) in setFittingDefaults; it
        /// is rotated by this value and cut at half of it on each end.
        /// </summary>
        private double m_rise_Angle;
        private double m_main_Diameter;
        private double m_run_Diameter;
        /// <summary>
        /// Signed rise between the two port centrelines; its sign is kept when clamped, and any
        /// non-zero value switches every builder to the three-segment path.
        /// </summary>
        private double m_offset;

        /// <summary>
        /// Overall axial length; raised to geometric minimums and, on the spec path, capped at 60.
        /// </summary>
        private double m_length;

        /// <summary>
        /// Axial lengths of the first, middle and last segments; start and end are the straight
        /// distances plus half of L1 and L2 from calculateOffsetExtensions.
        /// </summary>
        private double m_axis_Length_Start;
        private double m_axis_Length_Mid;
        private double m_axis_Length_End;

        /// <summary>
        /// Straight allowances at each end, both from HvacUtil.ConvertValue(2); they are subtracted
        /// before the offset geometry is solved and added back after.
        /// </summary>
        private double m_start_Distance;
        private double m_end_Distance;

        /// <summary>
        /// True when COMPONENT_TYPE contains "doublewall"; insulation thickness is then counted in
        /// the offset clamp and the minimum-length sums.
        /// </summary>
        private bool m_doule_Wall;

        /// <summary>
        /// Port objects also held in _ports; Setup reads them back from _ports by index.
        /// </summary>
        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;

        /// <summary>
        /// Adds the main port first and the run port second; Setup relies on this order, reading
        /// index 0 as main and index 1 as run.
        /// </summary>
        public RoundOffset()
        {
            _discipline = (ushort)BMdDiscipline.Mechanical;

            // Create ports
            mainPort = new RoundGasPort();
            mainPort.ID = (int)FittingTransitionPorts.MAIN_PORT;
            mainPort.Name = "MAIN_PORT";
            runPort = new RoundGasPort();
            runPort.ID = (int)FittingTransitionPorts.RUN_PORT;
            runPort.Name = "RUN_PORT";
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        #region public methods
        /// <summary>
	    ///  Setup
	    /// </summary>
	    /// <remarks>Retrieve internal control variables and port data</remarks>
        public override void Setup()
        {
            if (!m_initialized)
            {
                m_initialized = true;
            }

            // Base setup runs before the ports are read back from _ports, since that list is the
            // source used below.
            base.Setup();

            // Retrieve first ports.
            mainPort = _ports[0] as RoundGasPort;
            // A single-port list leaves runPort as it was, so the run-port steps below still see
            // the previous object.
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as RoundGasPort;
            }

            // Set default values
            setFittingDefaults();
	
            // Runs after the defaults, since it may cap m_length and recompute them; the ports set
            // next then pick up the capped length.
            if (imperialFlag)
            {
                GetLindabValues();
            }

            // Now set port data which defines the fitting.
            if (mainPort != null)
            {
                // Main port at the origin facing −X and run port at (m_length, 0, m_offset) facing
                // +X, both with +Z orientation; the geometry builders use the same frame. Example:
                // length 24 and offset 3 put the run port at (24, 0, 3).
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Diameter = m_main_Diameter;
            }
            if (runPort != null)
            {
                runPort.Location = DPoint3d.FromXYZ(m_length, 0, m_offset);
                runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = DVector3d.FromXYZ(1, 0, 0);
                runPort.Diameter = m_run_Diameter;
            }

            // Create PP for duct tool interface
            if (mainPort != null)
            {
                // The placement list is cleared only when a main port exists; the run point is
                // then added after the main one, giving main-then-run order.
                _placementPoints.Clear();
                PlacementPoint ppMainPort = new PlacementPoint(mainPort);
                ppMainPort.IsPort = true ;
                _placementPoints.Add(ppMainPort);
            }
            if (runPort != null)
            {
                PlacementPoint ppRunPort = new PlacementPoint(runPort);
                ppRunPort.IsPort = true;
                _placementPoints.Add(ppRunPort);
            }
        }

        #endregion

        /// <summary>
        /// Aligns COMPONENT_TYPE with the current spec name: under a double-wall spec a type
        /// lacking "double" becomes DOUBLEWALL_ONE, under a single-wall spec a type lacking
        /// "single" becomes SINGLEWALL. Specs without the keyword tested first are left alone.
        /// </summary>
        private void checkContructionConfiguration()
        {
            BMECApi api = BMECApi.Instance;
            // Reads the spec name from the shared API instance, which GetLindabValues may have
            // just set from this component's SPECIFICATION property.
            string contructionConfig = api.CurrentSpecName;

            if (contructionConfig.ToLower().Contains("lindab"))
            {
                if (contructionConfig.ToLower().Contains("doublewall"))
                {
                    string componentType = GetPropertyAsString("COMPONENT_TYPE", false); 
                    // An empty type takes the default for this spec; that default passes the test
                    // below, so nothing is written for it.
                    if (componentType == "")
                    {
                        componentType = "DOUBLEWALL_ONE";
                    }
                    if (!componentType.ToLower().Contains("double"))
                    {
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "DOUBLEWALL_ONE");
                        return;
                    }
                }
                else if (contructionConfig.ToLower().Contains("singlewall"))
                {
                    string componentType = GetPropertyAsString("COMPONENT_TYPE", false);
                    if (componentType == "")
                    {
                        componentType = "SINGLEWALL";
                    }
                    if (!componentType.ToLower().Contains("single"))
                    {
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "SINGLEWALL");
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Gives both ports a male end with a length from Get_ConnectionLength on each port's
        /// current Diameter.
        /// </summary>
        private void SetEndprepValues()
        {
            mainPort.EndPreparation = "HVAC_MALE_END";
            mainPort.EndPreparationLength = Get_ConnectionLength(mainPort.Diameter);
            runPort.EndPreparation = "HVAC_MALE_END";
            runPort.EndPreparationLength = Get_ConnectionLength(runPort.Diameter);
        }

        /// <summary>
        /// Chooses the spec, aligns the wall type, and for single- or double-wall spec names adds
        /// end preparations, a 60 length cap and a part code built from length and offset.
        /// </summary>
        private void GetLindabValues()
        {
            BMECApi api = BMECApi.Instance;
            string contructionConfig = "";

            // A null SPECIFICATION ends the method with nothing changed; a non-empty one becomes
            // the API's current spec, shared with other callers of BMECApi.Instance; an empty one
            // falls back to that current spec.
            contructionConfig = GetPropertyAsString("SPECIFICATION", false);
            if (contructionConfig == null)
            {
                return;
            }
            if (contructionConfig != "")
            {
                api.CurrentSpecName = contructionConfig;
            }
            else
            {
                contructionConfig = api.CurrentSpecName;
            }

            checkContructionConfiguration();

            // Only the two spec families below get the end preparations, length cap and part code;
            // any other spec name stops here.
            if (contructionConfig.ToLower().Contains("lindab-singlewall") ||
                contructionConfig.ToLower().Contains("lindab-doublewall"))
            {
                _bmECObject.SetStringValue("SPECIFICATION", contructionConfig);
                SetEndprepValues();

                // A length above 60 is capped and defaults are recomputed, because the axis
                // lengths and rise angle depend on it; the recompute can still raise it to a
                // geometric minimum.
                if (m_length > 60)
                {
                    m_length = 60;
                    _bmECObject.SetDoubleValue("LENGTH", m_length);
                    setFittingDefaults();
                }

                // The code prefix depends on the wall type and on whether the spec name contains
                // "safe". Example: single wall, no "safe", length 24, offset 3 gives "OSET-24-3".
                // Values use the culture-dependent double.ToString().
                if (contructionConfig.ToLower().Contains("doublewall"))
                {
                    if (contructionConfig.ToLower().Contains("safe"))
                    {
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "OSETUI-" + m_length.ToString() + "-" + m_offset.ToString());
                        _bmECObject.SetStringValue("DESCRIPTION", "Doubel wall one piece offset");
                    }
                    else
                    {
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "OSETI-" + m_length.ToString() + "-" + m_offset.ToString());
                        _bmECObject.SetStringValue("DESCRIPTION", "Doubel wall one piece offset");
                    }
                }
                else
                {
                    if (contructionConfig.ToLower().Contains("safe"))
                    {
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "OSETU-" + m_length.ToString() + "-" + m_offset.ToString());
                        _bmECObject.SetStringValue("DESCRIPTION", "one piece offset");
                    }
                    else
                    {
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "OSET-" + m_length.ToString() + "-" + m_offset.ToString());
                        _bmECObject.SetStringValue("DESCRIPTION", "one piece offset");
                    }
                }
            }
        }
	
        /// <summary>
        /// Returns the body, insulation, end preparations and centre line. Setup runs first so the
        /// fields and ports reflect the current properties.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            // Reset so the area is recomputed from this build only.
            surfaceArea = 0.0;
            List<ElementHolder> elements = new List<ElementHolder>();

            Setup();

            // Set up our internal 3D geometry calcuation data area
            // This data is used to create the Bentley datagon element in 3D space.
            // Note that a free format datagoin element can be created to represent any reducer shape.

            BMechEndData eDiameter1Data = new BMechEndData();
            // Both end profiles are circles, with depth equal to width.
            eDiameter1Data.Width = m_main_Diameter;
            eDiameter1Data.Depth = eDiameter1Data.Width;
            eDiameter1Data.Shape = BMdEndShape.BMD_ENDSHAPE_Ellipticcircle;

            
            BMechEndData eDiameter2Data = new BMechEndData();
            eDiameter2Data.Width = m_run_Diameter;
            eDiameter2Data.Depth = eDiameter2Data.Width;
            eDiameter2Data.Shape = BMdEndShape.BMD_ENDSHAPE_Ellipticcircle;


            // The gathered element collects each segment as a saved body set and becomes one
            // element in Create().
            BMGatheredElement offsetDrawing = _app.CreateGatheredElement();
            offsetDrawing.isHVAC = true;

            offsetDrawing.Cursor.Initialize();
            offsetDrawing.Cursor.Location = DPoint3d.Zero;
            // Zero end offset keeps each segment's ends coaxial.
            DVector3d endOffset = DVector3d.FromXYZ(0, 0, 0);

            // Offset fittings are drawn as three segments in a working frame where the rise runs
            // along −Y; a rotation after the build turns that into +Z.
            if (Math.Abs(m_offset) > 0)
            {
                double eccentric = 0;
                // Width change per unit of axial length. After Setup a non-zero offset has forced
                // RUN_DIAMETER to equal MAIN_DIAMETER, so this is zero and every segment keeps the
                // main diameter.
                double transitionInc = (m_run_Diameter - m_main_Diameter) / (m_axis_Length_Start + m_axis_Length_Mid + m_axis_Length_End);

                eDiameter2Data.Width = eDiameter1Data.Width + transitionInc * m_axis_Length_Start;
                eDiameter2Data.Depth = eDiameter2Data.Width;

                // First straight segment of length m_axis_Length_Start, square at its start and
                // cut at −half the rise angle where it meets the middle segment.
                offsetDrawing.AddSurface(eDiameter1Data,
                                eDiameter2Data,
                                endOffset,
                                BMdGraphicsType.BMD_GRAPHICTYPE_Pipe,
                                BMdComponentType.BMD_COMPTYPE_eccentricsurface,
                                m_axis_Length_Start,
                                eccentric, 0, -m_rise_Angle * 0.5, true);

                // Each segment is saved as its own body set before the cursor moves.
                offsetDrawing.SaveBodySet(offsetDrawing.Cursor.Location, (int)BMdGraphicsType.BMD_GRAPHICTYPE_Undefined);
                offsetDrawing.Cursor.Location = DPoint3d.Zero;

                // Draw between midway points

                eDiameter1Data.Width = eDiameter2Data.Width + transitionInc * m_axis_Length_Mid;
                eDiameter1Data.Depth = eDiameter1Data.Width;

                offsetDrawing.Cursor.Initialize();
                // The middle segment starts at m_axis_Length_Start and is tilted by the rise
                // angle; its ends are cut at ∓half that angle to match the neighbouring cuts.
                offsetDrawing.Cursor.Rotate(BMdCursorDirection.BMD_CURSORDIR_Vertical, Angle.DegreesToRadians(-m_rise_Angle));
                offsetDrawing.Cursor.Location = DPoint3d.FromXYZ(m_axis_Length_Start, 0, 0);

                // Length of the middle segment: the hypotenuse of the rise and the axial gap
                // between the straight ends. Example: axial gap 8 and offset 3 give √73 ≈ 8.54.
                double axisLength = m_length - m_axis_Length_Start - m_axis_Length_End;
                double endLength = Math.Sqrt(m_offset * m_offset + axisLength * axisLength);

                offsetDrawing.AddSurface(eDiameter2Data,
                                eDiameter1Data,
                                endOffset,
                                BMdGraphicsType.BMD_GRAPHICTYPE_Pipe,
                                BMdComponentType.BMD_COMPTYPE_eccentricsurface,
                                endLength,
                                eccentric, -m_rise_Angle * 0.5, m_rise_Angle * 0.5, true);


                offsetDrawing.SaveBodySet(offsetDrawing.Cursor.Location, (int)BMdGraphicsType.BMD_GRAPHICTYPE_Undefined);

                // Draw at Run end

                eDiameter2Data.Width = eDiameter1Data.Width + transitionInc * m_axis_Length_End;
                eDiameter2Data.Depth = eDiameter2Data.Width;
                offsetDrawing.Cursor.Initialize();
                // The last segment starts at the far axial position, displaced by −m_offset in the
                // working frame, and is cut to match the middle segment only at its start.
                offsetDrawing.Cursor.Location = DPoint3d.FromXYZ(m_length - m_axis_Length_End, -m_offset, 0);

                offsetDrawing.AddSurface(eDiameter1Data,
                                eDiameter2Data,
                                endOffset,
                                BMdGraphicsType.BMD_GRAPHICTYPE_Pipe,
                                BMdComponentType.BMD_COMPTYPE_eccentricsurface,
                                m_axis_Length_End,
                                eccentric, m_rise_Angle * 0.5, 0.0, true);

                offsetDrawing.SaveBodySet(offsetDrawing.Cursor.Location, (int)BMdGraphicsType.BMD_GRAPHICTYPE_Undefined);

                offsetDrawing.Cursor.Location = DPoint3d.Zero;
                    
            }
            else
            {
                // With no offset one surface runs the whole length, tapering from main to run
                // diameter when they differ.
                offsetDrawing.AddSurface(eDiameter1Data,
                                eDiameter2Data,
                                endOffset,
                                BMdGraphicsType.BMD_GRAPHICTYPE_Pipe,
                                BMdComponentType.BMD_COMPTYPE_eccentricsurface,
                                m_length);


                offsetDrawing.SaveBodySet(offsetDrawing.Cursor.Location, (int)BMdGraphicsType.BMD_GRAPHICTYPE_Undefined);
                offsetDrawing.Cursor.Location = DPoint3d.Zero;
            }

            elements.Add(offsetDrawing.Create());
            // The body's surface area feeds the outside-area total.
            CalculateOutsideSurfaceArea(offsetDrawing.SurfaceArea);
            SetTypeAndSymbology(ref elements, BMdGraphicsType.BMD_GRAPHICTYPE_Pipe);

            // Draw insulation
            if (_insulationThickness != 0)
            {
                List<ElementHolder> tmpInsulation = CreateInsulation();
                if (tmpInsulation != null)
                {
                    elements.AddRange(tmpInsulation);
                }
            }

            // The matrix rows map the working frame into the port frame. Applied as rows times
            // point, (L−e, −offset, 0) becomes (L−e, 0, offset), matching the run port and centre
            // line.
            if (Math.Abs(m_offset) > 0)
            {
                DPoint3d originPoint = DPoint3d.Zero;
                DMatrix3d matrix = DMatrix3d.Zero;
                DVector3d x = DVector3d.FromXYZ(1, 0, 0);
                DVector3d y = DVector3d.FromXYZ(0, 0, 1);
                DVector3d z = DVector3d.FromXYZ(0, -1, 0);
                matrix.InitRows(ref x, ref y, ref z);
                _app.TranslateElement(elements, matrix, originPoint);
            }

            // Create end preps 
            elements.AddRange(CreateHvacEndPreps());

            // Create centerline graphics.
            elements.AddRange(CreateCenterLine());           

            return elements;
        }

        /// <summary>
        /// Builds the insulation shell along the same path as the body, with each diameter grown by
        /// twice _insulationThickness. It reads the fields Setup fills and returns them in the
        /// body's working frame, which Create3DElements then rotates.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            BMGatheredElement offsetDrawing = _app.CreateGatheredElement();

            offsetDrawing.Cursor.Initialize();
            offsetDrawing.Cursor.Location = DPoint3d.Zero;

            

            BMechEndData eDiameter1Data = new BMechEndData();
            // Example: diameter 10 with thickness 1 gives an outer width of 12.
            eDiameter1Data.Width = m_main_Diameter + _insulationThickness * 2;
            eDiameter1Data.Depth = eDiameter1Data.Width;
            eDiameter1Data.Shape = BMdEndShape.BMD_ENDSHAPE_Ellipticcircle;

            BMechEndData eDiameter2Data = new BMechEndData();
            eDiameter2Data.Width = m_run_Diameter + _insulationThickness * 2;
            eDiameter2Data.Depth = eDiameter2Data.Width;
            eDiameter2Data.Shape = BMdEndShape.BMD_ENDSHAPE_Ellipticcircle;
          
            DVector3d endOffset = DVector3d.FromXYZ(0, 0, 0);

            if (Math.Abs(m_offset) > 0)
            {
                double eccentric = 0;
                // Uses the bare diameters, so the width step matches the body's; it is zero when
                // called after Setup with a non-zero offset.
                double transitionInc = (m_run_Diameter - m_main_Diameter) / (m_axis_Length_Start + m_axis_Length_Mid + m_axis_Length_End);

                eDiameter2Data.Width = eDiameter1Data.Width + transitionInc * m_axis_Length_Start;
                eDiameter2Data.Depth = eDiameter2Data.Width;

                offsetDrawing.AddSurface(eDiameter1Data,
                                eDiameter2Data,
                                endOffset,
                                BMdGraphicsType.BMD_GRAPHICTYPE_Pipe,
                                BMdComponentType.BMD_COMPTYPE_eccentricsurface,
                                m_axis_Length_Start,
                                eccentric, 0, -m_rise_Angle * 0.5, true);

                offsetDrawing.SaveBodySet(offsetDrawing.Cursor.Location, (int)BMdGraphicsType.BMD_GRAPHICTYPE_Undefined);
                offsetDrawing.Cursor.Location = DPoint3d.Zero;

                // Draw between midway points

                eDiameter1Data.Width = eDiameter2Data.Width + transitionInc * m_axis_Length_Mid;
                eDiameter1Data.Depth = eDiameter1Data.Width;

                offsetDrawing.Cursor.Initialize();
                offsetDrawing.Cursor.Rotate(BMdCursorDirection.BMD_CURSORDIR_Vertical, Angle.DegreesToRadians(-m_rise_Angle));
                offsetDrawing.Cursor.Location = DPoint3d.FromXYZ(m_axis_Length_Start, 0, 0);

                // Same middle-segment length as the body, so the shell stays aligned with it.
                double axisLength = m_length - m_axis_Length_Start - m_axis_Length_End;
                double endLength = Math.Sqrt(m_offset * m_offset + axisLength * axisLength);

                offsetDrawing.AddSurface(eDiameter2Data,
                                eDiameter1Data,
                                endOffset,
                                BMdGraphicsType.BMD_GRAPHICTYPE_Pipe,
                                BMdComponentType.BMD_COMPTYPE_eccentricsurface,
                                endLength,
                                eccentric, -m_rise_Angle * 0.5, m_rise_Angle * 0.5, true);

                offsetDrawing.SaveBodySet(offsetDrawing.Cursor.Location, (int)BMdGraphicsType.BMD_GRAPHICTYPE_Undefined);

                // Draw at Run end

                eDiameter2Data.Width = eDiameter1Data.Width + transitionInc * m_axis_Length_End;
                eDiameter2Data.Depth = eDiameter2Data.Width;

                offsetDrawing.Cursor.Initialize();
                offsetDrawing.Cursor.Location = DPoint3d.FromXYZ(m_length - m_axis_Length_End, -m_offset, 0);

                offsetDrawing.AddSurface(eDiameter1Data,
                                eDiameter2Data,
                                endOffset,
                                BMdGraphicsType.BMD_GRAPHICTYPE_Pipe,
                                BMdComponentType.BMD_COMPTYPE_eccentricsurface,
                                m_axis_Length_End,
                                eccentric, m_rise_Angle * 0.5, 0.0, true);

                offsetDrawing.SaveBodySet(offsetDrawing.Cursor.Location, (int)BMdGraphicsType.BMD_GRAPHICTYPE_Undefined);
                offsetDrawing.Cursor.Location = DPoint3d.Zero;

            }
            else
            {
                offsetDrawing.AddSurface(eDiameter1Data,
                                eDiameter2Data,
                                endOffset,
                                BMdGraphicsType.BMD_GRAPHICTYPE_Pipe,
                                BMdComponentType.BMD_COMPTYPE_eccentricsurface,
                                m_length);


                offsetDrawing.SaveBodySet(offsetDrawing.Cursor.Location, (int)BMdGraphicsType.BMD_GRAPHICTYPE_Undefined);
                offsetDrawing.Cursor.Location = DPoint3d.Zero;
            }


            // The result holds one element, typed as insulation.
            elements.Add(offsetDrawing.Create());
            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, BMdGraphicsType.BMD_GRAPHICTYPE_Insulation);
            }
            return elements;
        }

        /// <summary>
        /// Builds the centre line directly in the port frame, along X with the rise in Z, so it
        /// needs no rotation. An offset gives three lines through (0,0,0), (start,0,0),
        /// (L−end,0,offset) and (L,0,offset); otherwise one line to (L,0,0).
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            DPoint3d startPoint = DPoint3d.FromXYZ(0, 0, 0);
            if (Math.Abs(m_offset) > 0)
            {
                DPoint3d offsetStart = DPoint3d.FromXYZ(m_axis_Length_Start, 0, 0);
                elements.Add(_app.CreateLineElement(startPoint, offsetStart));
                // startPoint is reused here as the start of the last straight run.
                startPoint = DPoint3d.FromXYZ(m_length - m_axis_Length_End, 0, m_offset);
                elements.Add(_app.CreateLineElement(offsetStart, startPoint));
                offsetStart = DPoint3d.FromXYZ(m_length, 0, m_offset);
                elements.Add(_app.CreateLineElement(startPoint, offsetStart));
            }
            else
            {
                DPoint3d endPoint = DPoint3d.FromXYZ(m_length, 0, 0);
                elements.Add(_app.CreateLineElement(startPoint, endPoint));
            }

            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, BMdGraphicsType.BMD_GRAPHICTYPE_CenterLine);
            }
            return elements;
        }

        #region helper methods

        /// <summary>
	    ///  calculateOffsetExtensions
	    /// </summary>
        private void calculateOffsetExtensions(ref double d_Length, double d_Offset,
                                                       double d_Dia1, double d_Dia2,
                                                       ref double d_L1, ref double d_L2)
        {
            // Solves the extra axial lengths d_L1 and d_L2 that make the two bends clear a duct of
            // diameter d_Dia2, and may raise d_Length to a feasible minimum. If the offset or
            // d_Dia2 is not positive, every ref argument is left unchanged, so callers passing
            // zeros get zeros.
            if (d_Offset > 0 && d_Dia2 > 0)
            {
                double DR = 0;
                double LL = 0;
                double cY = 0;

                double A = d_Length;
                double B = d_Offset;
                double D2 = d_Dia2;

                double R;
                double CX;
                double JR;
                double B5;
                double RR;


                // Minimum length: with an offset of at least one diameter the length must reach
                // that diameter; otherwise it must reach √(D2² − (D2 − B)²). Example: D2 = 6, B =
                // 3 gives √27 ≈ 5.20.
                if (B >= D2)
                {
                    if (A < D2)
                    {
                        A = D2;
                    }
                }
                else
                {
                    DR = D2 - B;
                    LL = Math.Sqrt(D2 * D2 - DR * DR);
                    if (A < LL)
                    {
                        A = LL;
                    }
                }

                // The possibly raised length goes back to the caller through the ref parameter.
                d_Length = A;
                DR = D2 - B;
                // JR is the diagonal from the length and the leftover D2 − B; R stays zero when JR
                // does not exceed D2, so the square root never gets a negative value.
                JR = Math.Sqrt(A * A + DR * DR);
                if (JR * JR - D2 * D2 > 0)
                {
                    R = Math.Sqrt(JR * JR - D2 * D2);
                }
                else
                {
                    R = 0;
                }

                // A leftover diameter gap under 0.001 is treated as zero to give a zero angle.
                if (Math.Abs(DR) < 0.001)
                {
                    CX = 0;
                }
                else
                {
                    CX = Math.Atan(DR / A);
                }

                B5 = Math.Atan(R / D2);

                // RR is the bend angle left after subtracting both partial angles from a right
                // angle. Example: A = 10, B = 3, D2 = 6 gives CX ≈ 0.292, B5 ≈ 0.958 and RR ≈
                // 0.321 rad.
                RR = Math.PI / 2 - (CX + B5);

                // With RR not positive, d_L1 and d_L2 keep the values passed in.
                if (RR > 0)
                {
                    // Continuing the example, d_L1 = 6·tan(0.1605) ≈ 0.97.
                    d_L1 = D2 * Math.Tan(RR / 2);
                    // Above this angle, or when the diameter difference reaches cY, d_L2 simply
                    // copies d_L1.
                    if (RR <= 1.5519467708733579)
                    {
                        cY = d_L1 * Math.Tan(RR);
                        DR = d_Dia1 - d_Dia2;
                        if (DR < cY)
                        {
                            // Example: equal diameters give DR = 0 and cY ≈ 0.97·tan(0.321) ≈
                            // 0.32, so d_L2 = 0.32 / 0.332 ≈ 0.97, the same as d_L1.
                            d_L2 = (cY - DR) / Math.Tan(RR);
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
	    /// Loads diameters, length and offset from the properties and clamps them. Each change is
	    /// written back, and the axis segment lengths and rise angle come from the corrected
	    /// values. Setup and the spec step call it; the three-segment builders depend on its
	    /// fields.
	    /// </summary>
	    public void setFittingDefaults()
        {
            // minDia is the floor for both diameters; it is reused below as a minimum length.
            double minDia = 1.0;
            // Length floor for offsets: 1 plus both straight allowances.
            double diaOfffset = 1.0;
            // Largest allowed rise angle in degrees for the middle segment.
            double maxAngle = 60;
            
            m_main_Diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            m_run_Diameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
	    m_length = _bmECObject.GetDoubleValue("LENGTH");
            m_offset = _bmECObject.GetDoubleValue("RISE_OFFSET");

            m_end_Distance = HvacUtil.ConvertValue(2);
            m_start_Distance = HvacUtil.ConvertValue(2);

            m_doule_Wall = false;
            string wallType = GetPropertyAsString("COMPONENT_TYPE", false);
            wallType = wallType.ToLower();

            if (wallType.Contains("doublewall"))
            {
                m_doule_Wall = true;
            }

            // Diameters below 1 are raised to 1 and written back.
            if (m_main_Diameter < minDia)
            {
                m_main_Diameter = minDia;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
            }
            if (m_run_Diameter < minDia)
            {
                m_run_Diameter = minDia;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
            }

            if (Math.Abs(m_offset) > 0)
            {
                 // An offset fitting keeps one diameter, so the run diameter is forced to the main
                 // one.
                 if (Math.Abs(m_main_Diameter - m_run_Diameter) > 0)
                 {
                     m_run_Diameter = m_main_Diameter;
                     _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
                 }

                diaOfffset += m_end_Distance + m_start_Distance;
                if (m_length < diaOfffset)
                {
                    m_length = diaOfffset;
                    _bmECObject.SetDoubleValue("LENGTH", m_length);
                }

                if (m_doule_Wall)
                {
                    // The rise is limited to half the main diameter plus insulation thickness,
                    // keeping its sign. Example: diameter 10, thickness 1 and offset −8 become −6.
                    if (Math.Abs(m_offset) > m_main_Diameter * 0.5 + _insulationThickness)
                    {
                        m_offset = (m_main_Diameter * 0.5 + _insulationThickness) * Math.Sign(m_offset);
                        _bmECObject.SetDoubleValue("RISE_OFFSET", m_offset);
                    }

                    // Minimum length for double wall, using the outer diameter: the full outer
                    // main diameter when the rise reaches the outer run diameter, otherwise the
                    // chord √(r² − (r − |offset|)²), plus both allowances.
                    if (Math.Abs(m_offset) >= m_run_Diameter + _insulationThickness * 2)
                    {
                        minDia = m_main_Diameter + _insulationThickness * 2 + m_end_Distance + m_start_Distance;
                    }
                    else
                    {
                        double r = m_run_Diameter + _insulationThickness * 2;
                        double offset = r - Math.Abs(m_offset);
                        minDia = Math.Sqrt(r * r - offset * offset) + m_end_Distance + m_start_Distance;
                    }   
                }
                else
                {
                    if (Math.Abs(m_offset) > m_main_Diameter * 0.5)
                    {
                        m_offset = m_main_Diameter * 0.5 * Math.Sign(m_offset);
                        _bmECObject.SetDoubleValue("RISE_OFFSET", m_offset);
                    }

                    // Single-wall version. Example: both diameters 10 and offset 3 give √(100 −
                    // 49) ≈ 7.14 plus both allowances.
                    if (Math.Abs(m_offset) >= m_run_Diameter)
                    {
                        minDia = m_main_Diameter + m_end_Distance + m_start_Distance;
                    }
                    else 
                    {
                        double offset = m_run_Diameter - Math.Abs(m_offset);
                        minDia = Math.Sqrt(m_run_Diameter * m_run_Diameter - offset * offset) + m_end_Distance + m_start_Distance;
                    }
                } 

                
                if (m_length < minDia)
                {
                    m_length = minDia;
                    // The property stores the length rounded to two decimals while the field keeps
                    // full precision.
                    _bmECObject.SetDoubleValue("LENGTH", Math.Round(m_length, 2));
                }
                
                double L1 = 0;
                double L2 = 0;
                // The offset solver works on the length between the straight allowances; double
                // wall passes outer diameters.
                double lengthXX = m_length - m_end_Distance - m_start_Distance;
                double Dia1 = m_main_Diameter;
                double Dia2 = m_run_Diameter;

                if (m_doule_Wall)
                {
                    Dia1 = m_main_Diameter + _insulationThickness * 2;
                    Dia2 = m_run_Diameter + _insulationThickness * 2;
                }

                // calculate length of offset
                calculateOffsetExtensions(ref lengthXX, Math.Abs(m_offset), Dia1, Dia2, ref L1, ref L2);

                // The solver may lengthen the middle span; any change is added back with the
                // allowances and written to the property.
                if (Math.Abs(lengthXX + m_end_Distance + m_start_Distance - m_length) > 0)
                {
                    m_length = lengthXX + m_end_Distance + m_start_Distance;
                    _bmECObject.SetDoubleValue("LENGTH", Math.Round(m_length, 2));
                }

                // Lengths along axis
                m_axis_Length_Start = m_start_Distance + L1 * 0.5;
                m_axis_Length_End = m_end_Distance + L2 * 0.5;
                
                // LR is the axial run left for the middle segment. Example: LR = 8 and offset 3
                // give a middle length of √73 ≈ 8.54 and a rise angle of about 20.6°.
                double LR = m_length - m_end_Distance - m_start_Distance - (L1 + L2) * 0.5;
                m_axis_Length_Mid = Math.Sqrt(LR * LR + m_offset * m_offset);
                // calculate rise angle of mid section
                m_rise_Angle = Math.Atan2(m_offset, LR) * 180.0 / Math.PI;

                // A rise steeper than 60° is eased by lengthening by mid·(cos 60° − cos angle) and
                // solving again. Example: 70° with mid 10 adds 10·(0.5 − 0.342) ≈ 1.58.
                if (Math.Abs(m_rise_Angle) > maxAngle)
                {
                    minDia = m_axis_Length_Mid * (Math.Cos(maxAngle * Math.PI / 180) - Math.Cos(m_rise_Angle * Math.PI / 180));
                    lengthXX = m_length - m_end_Distance - m_start_Distance + minDia;
                    // The rerun reuses the previous L1 and L2 as inputs; the solver overwrites
                    // them only when its bend angle is positive.
                    calculateOffsetExtensions(ref lengthXX, Math.Abs(m_offset), Dia1, Dia2, ref L1, ref L2);
                    
                    if (Math.Abs(lengthXX + m_end_Distance + m_start_Distance - m_length) > 0)
                    {
                        m_length = lengthXX + m_end_Distance + m_start_Distance;
                        _bmECObject.SetDoubleValue("LENGTH", Math.Round(m_length, 2));
                    }

                    // Segment lengths and rise angle are rebuilt from the lengthened value; no
                    // third pass is made, so the angle is not checked again.
                    m_axis_Length_Start = m_start_Distance + L1 * 0.5;
                    m_axis_Length_End = m_end_Distance + L2 * 0.5;

                    LR = m_length - m_end_Distance - m_start_Distance - (L1 + L2) * 0.5;
                    m_axis_Length_Mid = Math.Sqrt(LR * LR + m_offset * m_offset);
                    // calculate rise angle of mid section
                    m_rise_Angle = Math.Atan2(m_offset, LR) * 180.0 / Math.PI;
                }


                    
            }
            else if (m_length < minDia)
            {
                // With no offset only the 1.0 length floor applies.
                m_length = minDia;
                _bmECObject.SetDoubleValue("LENGTH", Math.Round(m_length, 2));
            }

        }

        #endregion
    }
}
