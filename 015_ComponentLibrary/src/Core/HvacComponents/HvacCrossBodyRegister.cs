/*
 * Builds the 3D model of a round duct fitting that carries two rectangular register frames, one on
 * each side, splayed apart by a set angle, together with its ports, insulation, end preps and
 * center line. Create3DElements calls Setup first. Setup reads and clamps the properties, fills
 * the Lindab catalog strings and places the ports, and it computes bodyLength, depth and
 * deltaAngle, which create3DProfile reads afterwards. CreateInsulation enlarges mainDiameter in
 * place and runs create3DProfile again in insulation mode. Exceptions thrown while building are
 * caught and discarded, so callers receive whatever elements were collected before the failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Fitting body runs along X from the main port at the origin to the run port at bodyLength,
    /// with a register frame tilted toward -Y and a mirrored frame toward +Y.
    /// </summary>
    public class HvacCrossBodyRegister : HvacComponent
    {
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public HvacCrossBodyRegister()
        {            
            // Setup looks the ports up by these IDs (1, 2, 3), so the IDs and the port types must
            // stay matched to those lookups.
            mainPort = new RoundGasPort(){ID = 1, Name = "MAIN_PORT"};
            runPort = new RoundGasPort(){ID = 2, Name = "RUN_PORT"};
            branchPort = new RectangularGasPort(){ ID = 3, Name = "BRANCH_PORT" };

            // Order matters: createCenterLine takes _ports[0] and _ports[1] as the two ends of the
            // body, which are the main and run ports as added here.
            _ports.Add(mainPort);
            _ports.Add(runPort);
            _ports.Add(branchPort);
        }
        #endregion        
        #region Private fields
        //Properties
        private double mainDiameter;
        private double length;
        private double width;
        private double frameLength;
        private double frameWidth;
        private double angleBetween;
        private double thickness;

        //Computed variables
        private double bodyLength;
        /// <summary>
        /// Set to thickness by setFittingDefaults and later overwritten with thickness plus
        /// insulation thickness in create3DProfile; the branch port in Setup uses the first value.
        /// </summary>
        private double depth;
        /// <summary>
        /// Tilt applied to each frame about X, equal to 90 minus half of angleBetween; angleBetween
        /// 60 gives 60, and angleBetween 180 gives 0.
        /// </summary>
        private double deltaAngle;

        private RoundGasPort mainPort;
        private RoundGasPort runPort;
        private RectangularGasPort branchPort; 
        #endregion
        #region Private methods
        /// <summary>
        /// Sets fitting defaults if the user input for a particular property is invalid.
        /// </summary>
        private void setFittingDefaults()
        {
            // Every property is read again on each Setup, which also discards a mainDiameter that
            // an earlier CreateInsulation call enlarged.
            length = GetPropertyAsDouble("LENGTH", true);
            width = GetPropertyAsDouble("WIDTH", true);
            frameLength = GetPropertyAsDouble("FRAME_LENGTH", true);
            frameWidth = GetPropertyAsDouble("FRAME_WIDTH", true);
            angleBetween = GetPropertyAsDouble("ANGLE_BETWEEN", true);
            mainDiameter = GetPropertyAsDouble("MAIN_DIAMETER", true);
            thickness = GetPropertyAsDouble("THICKNESS", true);

            // One unit passed through HvacUtil.ConvertValue; it is the smallest frame width
            // allowed.
            double SMALL_DIAMETER = HvacUtil.ConvertValue(1);
            double mainDia = mainDiameter;            

            // The clamps run in a fixed order: frame width against the diameter, then the minimum,
            // then the opening against the frame. With mainDiameter 10 and FRAME_WIDTH 12,
            // frameWidth becomes 9, and a WIDTH of 10 then becomes 8.1. Each clamped value is
            // written back to its property.
            if (frameWidth >= mainDia)
            {
                frameWidth = mainDia * 0.9;
                SetPropertyAsDouble("FRAME_WIDTH", frameWidth, true);
            }
            if (frameWidth < SMALL_DIAMETER)
            {
                frameWidth = SMALL_DIAMETER;
                SetPropertyAsDouble("FRAME_WIDTH", frameWidth, true);
            }
            if (frameWidth < width)
            {
                width = frameWidth * 0.9;
                SetPropertyAsDouble("WIDTH", width, true);
            }
            // The opening length is kept inside the frame in the same way; frameLength 20 with
            // LENGTH 25 gives 18.
            if (frameLength < length)
            {
                length = frameLength * 0.9;
                SetPropertyAsDouble("LENGTH", length, true);
            }

            double MAX_ANGLE = 180.0;
            // Ratio of half the opening width to the duct radius, so Asin gives the half angle the
            // opening spans on the duct.
            double MIN_ANGLE_FACTOR = width / 2.0 / (mainDiameter / 2.0);
            // Example: width 5 and mainDiameter 10 give 0.5; Asin is 0.5236 rad, rounded to 0.52,
            // which is 29.79 degrees, rounded to 30, then doubled to a minimum of 60 degrees.
            double	MIN_ANGLE = Math.Round(Math.Round(Math.Asin(MIN_ANGLE_FACTOR), 2) * 180 / Math.PI) * 2;//Rounded in (Radians. 2 decimal) and convert to degrees and then roundTo. This is to make sure that the rounded min angle is valid wrt the equation of Asin(x)

            // angleBetween ends up within [MIN_ANGLE, 180], and any change is written back to
            // ANGLE_BETWEEN.
            if (angleBetween > MAX_ANGLE)
            {
                angleBetween = MAX_ANGLE;
                SetPropertyAsDouble("ANGLE_BETWEEN", angleBetween, true);
            }
            if (angleBetween < MIN_ANGLE)
            {
                angleBetween = MIN_ANGLE;
                SetPropertyAsDouble("ANGLE_BETWEEN", angleBetween, true);
            }

            // The body extends ConvertValue(10) past the register length, so the frames at
            // bodyLength / 2 sit clear of both ends.
            bodyLength = HvacUtil.ConvertValue(10) + length;
            depth = thickness;
            deltaAngle = 90 - angleBetween / 2;
        }
        /// <summary>
        /// Sets the Lindab catalog values when the Lindab specification is active.
        /// </summary>
        private void GetLindabValues()
        {
            BMECApi api = BMECApi.Instance;
            string spec = "";
            // A null specification leaves every catalog field unchanged. An empty one falls back
            // to the API's current spec. A non-empty one becomes the API's current spec, which
            // changes shared application state.
            spec = GetPropertyAsString("SPECIFICATION", false);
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

            // Match is case-insensitive on the contained text, and the stored specification name
            // is then normalized to one spelling.
            if (spec.ToLower().Contains("lindab-equipments"))
            {
                _bmECObject.SetStringValue("SPECIFICATION", "Lindab-Equipments");

                // A non-zero wall thickness selects the double-wall codes ending in "UI". The
                // thickness is appended right after the angle with no separator: 200, 180, 80, 60
                // and 25 give "XRGSUI-200-180-80-6025".
                double wall_thickness = GetWallThickness();
                _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
                String ductBodyType = GetPropertyAsString("BODYTYPE", false);
                if (wall_thickness != 0)
                {
                    // All three spellings of the smooth body type choose the smooth codes. Any
                    // other value, null included, takes the spiral branch.
                    if (ductBodyType == "SMOOTH_FITTING_BODY" || ductBodyType == "SMOOTH FITTING BODY" || ductBodyType=="Smooth Fitting Body")
                    {
                        _bmECObject.SetStringValue("DESCRIPTION", "Register (RGS-3) mounted on Double Wall Smooth Fitting Body");

                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "XRGSUI-" + mainDiameter + "-" + length + "-" + width + "-" + angleBetween + wall_thickness);
                    }
                    else
                    {
                        _bmECObject.SetStringValue("DESCRIPTION", "Register (RGS-3) mounted on Double Wall Spiral Fitting Body");
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "SRXRGSUI-" + mainDiameter + "-" + length + "-" + width + "-" + angleBetween + wall_thickness);
                    }
                }
                else
                {
                    // Single-wall branch: these codes carry no wall thickness.
                    if (ductBodyType == "SMOOTH_FITTING_BODY" || ductBodyType == "SMOOTH FITTING BODY" || ductBodyType=="Smooth Fitting Body")
                    {
                        _bmECObject.SetStringValue("DESCRIPTION", "Register (RGS-3) mounted on Smooth Fitting Body");
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "XRGSU-" + mainDiameter + "-" + length + "-" + width + "-" + angleBetween);
                    }
                    else
                    {
                        _bmECObject.SetStringValue("DESCRIPTION", "Register (RGS-3) mounted on Single Wall Spiral Fitting Body");
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "SRXRGSU-" + mainDiameter + "-" + length + "-" + width + "-" + angleBetween);
                    }
                }
            }
        }
        /// <summary>
        /// Creates 3D elements of the fitting.
        /// </summary>
        /// <returns></returns>
        private List<ElementHolder> create3DProfile(bool insulation)
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            try
            {
                // end1 and end2 are reused for every solid below, so each step must set all four
                // fields again before use.
                BMechEndData end1 = new BMechEndData();
                end1.Width = mainDiameter;
                end1.Depth = mainDiameter;
                end1.Shape = BMdEndShape.EndShapeCircular;
                end1.Discipline = _discipline;

                BMechEndData end2 = new BMechEndData();
                end2.Width = mainDiameter;
                end2.Depth = mainDiameter;
                end2.Shape = BMdEndShape.EndShapeCircular;
                end2.Discipline = _discipline;

                BMGatheredElement gatheredElement = _app.CreateGatheredElement();
                gatheredElement.Cursor.Initialize();
                gatheredElement.Cursor.Location = DPoint3d.Zero;
                
                // Round body from the origin along X, length bodyLength. In insulation mode
                // mainDiameter has already been enlarged by CreateInsulation.
                gatheredElement.AddSurface(end1, end2, DPoint3d.Zero, BMdGraphicsType.GraphicsTypeCSO, BMdComponentType.ComponentTypeComponent, bodyLength);

                gatheredElement.SaveBodySet(gatheredElement.Cursor.TranslatePointByDirection(gatheredElement.Cursor.Location, BMdCursorDirection.CursorDirectionY, end2.Width / 2), 0);
                if (!insulation)
                {
                    String ductBodyType = GetPropertyAsString("BODYTYPE", false);
                    // Spiral bodies get ring circles of the body radius, one every pitchLength
                    // strictly below bodyLength. With pitch p and bodyLength 7p, rings sit at p
                    // through 6p, six in all. They are added before the gathered solid.
                    if (ductBodyType == "SPIRAL_FITTING_BODY" || ductBodyType == "SPIRAL FITTING BODY" || ductBodyType== "Spiral Fitting Body")
                    {
                        gatheredElement.Cursor.Initialize();
                        DMatrix3d flangeRotMatrix = default(DMatrix3d);
                        double radians = Angle.DegreesToRadians(90);
                        Angle angle = Angle.FromRadians(radians);
                        flangeRotMatrix.InitRotation(1, angle);
                        double pitchLength = HvacUtil.ConvertValue(4);
                        for (double i = pitchLength; i < bodyLength; i = (i + pitchLength))
                        {
                            gatheredElement.Cursor.Location = DPoint3d.Zero;
                            elements.Add(_app.CreateEllipseElement(DPoint3d.FromXYZ(i, 0, 0), mainDiameter / 2, mainDiameter / 2, flangeRotMatrix,
                                    0));                     
                        }
                    }
                }

                // Creates 3d extrusion with 'frame width' x 'frame length' that goes back to spiral fitting body diameter

                depth = thickness + _insulationThickness;
                // depth now includes the insulation thickness, so each frame reaches out to the
                // duct radius plus thickness plus insulation.
                if (!insulation)
                {
                    // First frame: a frameLength by frameWidth prism starting at the middle of the
                    // body. The cursor is turned -90 about Z and then tilted -deltaAngle about X,
                    // which points the prism toward -Y.
                    end1.Width = frameLength;
                    end1.Depth = frameWidth;
                    end1.Shape = BMdEndShape.EndShapeRectangular;
                    end1.Discipline = _discipline;
                    end2.Width = frameLength;
                    end2.Depth = frameWidth;
                    end2.Shape = BMdEndShape.EndShapeRectangular;
                    end2.Discipline = _discipline;

                    gatheredElement.Cursor.Initialize();
                    gatheredElement.Cursor.Location = DPoint3d.FromXYZ(bodyLength / 2, 0, 0);
                    gatheredElement.Cursor.Rotate(BMdCursorDirection.CursorDirectionZ, Angle.DegreesToRadians(-90));
                    gatheredElement.Cursor.Rotate(BMdCursorDirection.CursorDirectionX, Angle.DegreesToRadians(-deltaAngle));
                    gatheredElement.AddSurface(end1, end2, DPoint3d.Zero, BMdGraphicsType.GraphicsTypeCSO, BMdComponentType.ComponentTypeComponent, mainDiameter / 2 + depth);
                    // Save main body
                    gatheredElement.SaveBodySet(gatheredElement.Cursor.Location, 0);

                    // Builds back end of main body
                    Angle dl = Angle.FromDegrees(deltaAngle);
                    // The outer end of the frame is a difference between the frame rectangle and
                    // the length by width opening. It sits at y = -(r + depth)cos(delta), z = -(r
                    // + depth)sin(delta); r + depth = 6 with delta 60 gives y = -3, z = -5.196.
                    end1.Width = frameLength;
                    end1.Depth = frameWidth;
                    end1.Shape = BMdEndShape.EndShapeRectangular;
                    end1.Discipline = _discipline;
                    end2.Width = length;
                    end2.Depth = width;
                    end2.Shape = BMdEndShape.EndShapeRectangular;
                    end2.Discipline = _discipline;

                    gatheredElement.Cursor.Initialize();
                    gatheredElement.Cursor.Location = DPoint3d.FromXYZ(bodyLength / 2, -(((mainDiameter / 2) + depth) * dl.Cos), -(((mainDiameter / 2) + depth) * dl.Sin));
                    gatheredElement.Cursor.Rotate(BMdCursorDirection.CursorDirectionZ, Angle.DegreesToRadians(-90));//This is same for all
                    gatheredElement.Cursor.Rotate(BMdCursorDirection.CursorDirectionX, Angle.DegreesToRadians(-deltaAngle));
                    gatheredElement.AddDifference(end1, end2, DPoint3d.Zero, BMdComponentType.ComponentTypeCSO, BMdGraphicsType.GraphicsTypeCSO);

                    // Builds second frame
                    end1.Width = frameLength;
                    // Second frame mirrors the first: +90 about Z and +deltaAngle about X point it
                    // toward +Y.
                    end1.Depth = frameWidth;
                    end1.Shape = BMdEndShape.EndShapeRectangular;
                    end1.Discipline = _discipline;
                    end2.Width = frameLength;
                    end2.Depth = frameWidth;
                    end2.Shape = BMdEndShape.EndShapeRectangular;
                    end2.Discipline = _discipline;

                    gatheredElement.Cursor.Initialize();
                    gatheredElement.Cursor.Location = DPoint3d.FromXYZ(bodyLength / 2, 0, 0);
                    gatheredElement.Cursor.Rotate(BMdCursorDirection.CursorDirectionZ, Angle.DegreesToRadians(90));
                    gatheredElement.Cursor.Rotate(BMdCursorDirection.CursorDirectionX, Angle.DegreesToRadians(deltaAngle));
                    gatheredElement.AddSurface(end1, end2, DPoint3d.Zero, BMdGraphicsType.GraphicsTypeCSO, BMdComponentType.ComponentTypeComponent, mainDiameter / 2 + depth);
                    // Save main body
                    gatheredElement.SaveBodySet(gatheredElement.Cursor.Location, 0);

                    // Builds back end of main body
                    end1.Width = frameLength;
                    end1.Depth = frameWidth;
                    end1.Shape = BMdEndShape.EndShapeRectangular;
                    end1.Discipline = _discipline;
                    end2.Width = length;
                    end2.Depth = width;
                    end2.Shape = BMdEndShape.EndShapeRectangular;
                    end2.Discipline = _discipline;

                    gatheredElement.Cursor.Initialize();
                    // Outer end of the mirrored frame; y has the opposite sign and z is the same
                    // as on the first side.
                    gatheredElement.Cursor.Location = DPoint3d.FromXYZ(bodyLength / 2, (mainDiameter / 2 + depth) * dl.Cos, -((mainDiameter / 2 + depth) * dl.Sin));
                    gatheredElement.Cursor.Rotate(BMdCursorDirection.CursorDirectionZ, Angle.DegreesToRadians(90));
                    gatheredElement.Cursor.Rotate(BMdCursorDirection.CursorDirectionX, Angle.DegreesToRadians(deltaAngle));
                    gatheredElement.AddDifference(end1, end2, DPoint3d.Zero, BMdComponentType.ComponentTypeCSO, BMdGraphicsType.GraphicsTypeCSO);

                    DPoint3d vectorPoint = DPoint3d.Zero;
                    DVector3d normalVector = DVector3d.FromXYZ(0, -1, 0);
                    double coverBarThickness = HvacUtil.ConvertValue(0.5);
                    // Bar count is the opening width divided by 1.5 bar thicknesses, truncated; a
                    // width of 8 bar thicknesses gives 5.33, so 5 bars.
                    int noOfVerticalBars = (int)(width / (coverBarThickness * 1.5));

                    // Bars are built at the origin facing -Y. They are then rotated by dl about
                    // axis 0 and moved to the outer end of the -Y frame, the same point used for
                    // the difference above and for the branch port.
                    DrawRectCoverBars rbc = new DrawRectCoverBars(frameLength, frameWidth, length, width, noOfVerticalBars,
                    coverBarThickness, "VERTICAL", vectorPoint, normalVector);

                    List<ElementHolder> drawRectCoveredBarsElements = new List<ElementHolder>();
                    drawRectCoveredBarsElements = rbc.Create3DElements();

                    DMatrix3d tMatrix = DMatrix3d.Identity;
                    tMatrix.InitRotation(0, dl);

                    vectorPoint = DPoint3d.FromXYZ(bodyLength / 2, -(((mainDiameter / 2) + depth) * dl.Cos), -(((mainDiameter / 2) + depth) * dl.Sin));
                    _app.TranslateElement(drawRectCoveredBarsElements, tMatrix, vectorPoint);

                    elements.AddRange(drawRectCoveredBarsElements);

                    vectorPoint = DPoint3d.Zero;
                    normalVector = DVector3d.FromXYZ(0, 1, 0);
                    rbc = new DrawRectCoverBars(frameLength, frameWidth, length, width, noOfVerticalBars,
                    coverBarThickness, "VERTICAL", vectorPoint, normalVector);

                    // elements already holds its own references from AddRange, so clearing this
                    // list does not remove the first side's bars.
                    drawRectCoveredBarsElements.Clear();
                    drawRectCoveredBarsElements = rbc.Create3DElements();

                    tMatrix = DMatrix3d.Identity;
                    // Negated angle and positive y place the second set of bars in the mirrored
                    // frame.
                    tMatrix.InitRotation(0, dl.Negation());

                    vectorPoint = DPoint3d.FromXYZ(bodyLength / 2, (mainDiameter / 2 + depth) * dl.Cos, -(((mainDiameter / 2) + depth) * dl.Sin));
                    _app.TranslateElement(drawRectCoveredBarsElements, tMatrix, vectorPoint);

                    elements.AddRange(drawRectCoveredBarsElements);
                }
                else
                {
                    // Insulation mode builds no frames or bars. Two length by width insulation
                    // prisms with the same tilts as the frames are each saved as a cutting tool
                    // set, with a keep point placed on that prism's side.
                    end1.Width = length;
                    end1.Depth = width;
                    end1.Shape = BMdEndShape.EndShapeRectangular;
                    end1.Discipline = _discipline;
                    end2.Width = length;
                    end2.Depth = width;
                    end2.Shape = BMdEndShape.EndShapeRectangular;
                    end2.Discipline = _discipline;

                    gatheredElement.Cursor.Initialize();
                    gatheredElement.Cursor.Location = DPoint3d.FromXYZ(bodyLength / 2, 0, 0);
                    gatheredElement.Cursor.Rotate(BMdCursorDirection.CursorDirectionZ, Angle.DegreesToRadians(-90));
                    gatheredElement.Cursor.Rotate(BMdCursorDirection.CursorDirectionX, Angle.DegreesToRadians(-deltaAngle));
                    gatheredElement.AddSurface(end1, end2, DPoint3d.Zero, BMdGraphicsType.GraphicsTypeCSO, BMdComponentType.ComponentTypeInsulation, mainDiameter / 2 + depth);
                    
                    DPoint3d point = DPoint3d.FromXYZ(bodyLength / 2, -(mainDiameter / 2), mainDiameter / 2);
                    gatheredElement.SetCuttingToolSubsetKeepPoint(point, 0);
                    gatheredElement.SaveCuttingToolSet(gatheredElement.Cursor.Location, 0);

                    gatheredElement.Cursor.Initialize();
                    gatheredElement.Cursor.Location = DPoint3d.FromXYZ(bodyLength / 2, 0, 0);
                    gatheredElement.Cursor.Rotate(BMdCursorDirection.CursorDirectionZ, Angle.DegreesToRadians(90));
                    gatheredElement.Cursor.Rotate(BMdCursorDirection.CursorDirectionX, Angle.DegreesToRadians(deltaAngle));
                    gatheredElement.AddSurface(end1, end2, DPoint3d.Zero, BMdGraphicsType.GraphicsTypeCSO, BMdComponentType.ComponentTypeInsulation, mainDiameter / 2 + depth);

                    point = DPoint3d.FromXYZ(bodyLength / 2, mainDiameter / 2, mainDiameter / 2);
                    gatheredElement.SetCuttingToolSubsetKeepPoint(point, 0);
                    gatheredElement.SaveCuttingToolSet(gatheredElement.Cursor.Location, 0);
                }               
    
                // The gathered solid is created last. If anything above throws, the list is
                // returned without it, holding only the rings or bars already added.
                elements.Add(gatheredElement.Create());
            }
            catch (Exception)
            {
            }

            return elements;
        }
        /// <summary>
        /// Creates the center line.
        /// </summary>
        /// <returns></returns>
        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> centerLine = new List<ElementHolder>();
            // After Setup this is the straight line from (0,0,0) to (bodyLength,0,0).
            centerLine.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));
            if (centerLine != null)
                SetTypeAndSymbology(ref centerLine, BMdGraphicsType.GraphicsTypeCenterLine);
            return centerLine;
        } 
        #endregion
        #region Overriden Methods
        /// <summary>
        /// Creates all the 3d elemetns of a component including body, insulation, twist elements and endpreps including Centerline
        /// </summary>
        /// <returns>collection of element of 3d elements of a component.</returns>

        public override List<ElementHolder> Create3DElements()
        {
            _elements = new List<ElementHolder>();
            try
            {
                // Must come first: Setup computes bodyLength, depth and deltaAngle and the clamped
                // sizes that create3DProfile reads.
                Setup();
                List<ElementHolder> body = create3DProfile(false);
                if (body != null)
                {
                    SetTypeAndSymbology(ref body, BMdGraphicsType.GraphicsTypeCSO);
                    _elements.AddRange(body);
                }
                // Insulation is built only when it is thicker than 0.001. From this point on,
                // mainDiameter holds the enlarged value.
                if (_insulationThickness > 0.001)
                {
                    _elements.AddRange(CreateInsulation());
                }
                // End preps and the center line are added after the body and insulation, so they
                // follow those elements in the list.
                _elements.AddRange(CreateHvacEndPreps());
                _elements.AddRange(createCenterLine());
            }
            catch (Exception)
            {
            }
            // If any step throws, the elements built so far are returned.
            return _elements;
        }
        /// <summary>
        /// Creates the 3d insulation elements.
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> insulation = new List<ElementHolder>();
            // mainDiameter is enlarged in place and not restored; diameter 200 with insulation 25
            // gives 250. Calling this again without Setup would enlarge it again.
            mainDiameter = mainDiameter + (2 * _insulationThickness);

            insulation.AddRange(create3DProfile(true));

            if (insulation != null)
                SetTypeAndSymbology(ref insulation, BMdGraphicsType.GraphicsTypeInsulation);

            return insulation;
        }
        /// <summary>
        /// Sets up the properties and the ports of the component.
        /// </summary>
        public override void Setup()
        {
            // Defaults are clamped before the Lindab codes are built, so the codes use the clamped
            // sizes and angle. Both run before the ports are placed, because the ports use
            // bodyLength, depth and deltaAngle.
            base.Setup();
            setFittingDefaults(); 
            GetLindabValues();

            // Lookups use as-casts, so a missing port, or one of another type, comes back null and
            // is skipped below.
            mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as RoundGasPort;
            runPort = BMEndPrepHelper.GetPortByID(_ports, 2) as RoundGasPort;
            branchPort = BMEndPrepHelper.GetPortByID(_ports, 3) as RectangularGasPort;

            if (mainPort != null)
            {
                // Main and run ports face away from each other along X at the two ends of the
                // body; both are oriented +Z and sized to the body diameter.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Diameter = mainDiameter;
            }

            if (runPort != null)
            {
                runPort.Location = DPoint3d.FromXYZ(bodyLength, 0, 0);
                runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = DVector3d.FromXYZ(1, 0, 0);
                runPort.Diameter = mainDiameter;
            }

            if (branchPort != null)
            {
                Angle dl = Angle.FromDegrees(deltaAngle);

                // Branch port sits at the outer end of the -Y frame and points -Y. Here depth is
                // still only thickness, because setFittingDefaults has just reset it.
                branchPort.Location = DPoint3d.FromXYZ(bodyLength / 2, -(((mainDiameter / 2) + depth) * dl.Cos), -(((mainDiameter / 2) + depth) * dl.Sin));
                branchPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                branchPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                branchPort.Height = width;
                branchPort.Width = length;
            }

            // Each port in _ports, whatever its type, gets a placement point marked as a port.
            foreach (Port port in _ports)
            {
                PlacementPoint point = new PlacementPoint(port);
                point.IsPort = true;

                _placementPoints.Add(point);
            }
        } 
        #endregion
    }
}
