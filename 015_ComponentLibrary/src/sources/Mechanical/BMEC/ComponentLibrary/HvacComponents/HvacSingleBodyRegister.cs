/*
 * Builds the geometry, ports and catalog strings for an HVAC register mounted on a round duct
 * body. Setup reads the sizes from the component's properties, clamps the frame and grille so they
 * fit the body, derives body length and depth, fills the Lindab catalog values, then places the
 * three ports. Create3DElements calls Setup and then create3DProfile for the solid, followed by
 * optional insulation, end preps and a center line. CreateInsulation widens mainDiameter in place
 * before reusing create3DProfile, so it relies on Setup having just re-read MAIN_DIAMETER.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents //namespace
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
    using Bentley.Geometry;
    using Bentley.Building.Mechanical.Api;
    using Bentley.Building.Mechanical.Components;

    /// <summary>
    /// Class to create Register with single body geometry
    /// </summary>
    public class HvacSingleBodyRegister : HvacComponent
    {
        #region Variables
        /// <summary>
        /// Round body diameter, read in setFittingDefaults; CreateInsulation enlarges it by twice
        /// the insulation thickness until the next Setup re-reads it.
        /// </summary>
        double mainDiameter;
        double length;
        double width;
        /// <summary>
        /// Outer frame rectangle of the register; after setFittingDefaults it is at least as large
        /// as the grille rectangle (length by width).
        /// </summary>
        double frameLength;
        double frameWidth;

        double thickness;
        /// <summary>
        /// Body length along X: a converted 10 units plus the grille length. Main and run ports sit
        /// at its two ends.
        /// </summary>
        double bodyLength;
        /// <summary>
        /// thickness plus insulation thickness; the register face stands mainDiameter/2 + depth
        /// from the body axis along -Y.
        /// </summary>
        double depth;
        #endregion

        #region Register Ports
        /// <summary>
        /// Main and run ports are round and sit on the body ends; the branch port is rectangular
        /// and sits on the register face.
        /// </summary>
        RoundGasPort mainPort;
        RoundGasPort runPort;
        RectangularGasPort branchPort;
        #endregion

        #region HvacSingleBodyRegister constructor
        /// <summary>
        /// Creates the three ports with IDs 1 to 3. Setup finds them again by these IDs, so the IDs
        /// and port types must stay as they are.
        /// </summary>
        public HvacSingleBodyRegister()
        {
            // A Register has 3 ports:
            // 1 Main Port with ID 1
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            // 2 Run Port with ID 2
            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            // 3 Branch Port with ID 3
            branchPort = new RectangularGasPort();
            branchPort.ID = 3;
            branchPort.Name = "BRANCH_PORT";


            // add the ports to collection
            _ports.Add(this.mainPort);
            // Adding order matters: createCenterLine reads _ports[0] and _ports[1], so the center
            // line runs from the main port, added just above, to the run port.
            _ports.Add(this.runPort);
            _ports.Add(this.branchPort);
        }
        #endregion

        #region GetLindabValues
        /// <summary>
        /// Writes Lindab catalog values only when the specification name contains
        /// "lindab-equipments" in any letter case. Smooth body spellings choose the T codes; any
        /// other BODYTYPE, null included, chooses the SR codes. A nonzero wall thickness chooses
        /// the double wall codes.
        /// </summary>
        private void GetLindabValues()
        {
            BMECApi bMECApi = BMECApi.Instance;
            string specificationName = "";
            specificationName = this.GetPropertyAsString("SPECIFICATION", false);
            // With a null specification nothing is written and the current spec name is left
            // alone.
            if (specificationName == null)
                return;
            // A nonempty specification becomes the API's current spec; an empty one is replaced by
            // the current spec for the test below.
            if (specificationName != "")
                bMECApi.CurrentSpecName = specificationName;
            else
                specificationName = bMECApi.CurrentSpecName;
            if (specificationName.ToLower().Contains("lindab-equipments"))
            {
                _bmECObject.SetStringValue("SPECIFICATION", "Lindab-Equipments");
                double thk = this.GetWallThickness();
                _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
                string key = this.GetPropertyAsString("BODYTYPE", false);
                if (thk != 0)
                {
                    if (key == "SMOOTH_FITTING_BODY" || key == "SMOOTH FITTING BODY" || key == "Smooth Fitting Body")
                    {
                        _bmECObject.SetStringValue("DESCRIPTION", "Register (RGS-3) mounted on Double Wall (Smooth) Fitting Body");
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE","TRGSUI-" + mainDiameter + "-" + frameLength + "-" + frameWidth + thk);
                    }
                    else
                    {
                        _bmECObject.SetStringValue("DESCRIPTION", "Doubel wall Register (RGS-3) mounted on Spiral Fitting Body");
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE","SRTRGSUI-" + mainDiameter + "-" + frameLength + "-" + frameWidth + thk);
                    }
                }
                else
                {
                    if (key == "SMOOTH_FITTING_BODY" || key == "SMOOTH FITTING BODY" || key == "Smooth Fitting Body")
                    {
                        _bmECObject.SetStringValue("DESCRIPTION", "Register (RGS-3) mounted on (Smooth) Fitting Body");
                        // Example: mainDiameter 200, frameLength 300, frameWidth 100, single wall,
                        // smooth body gives "TRGSU-200-300-100". The doubles are written with
                        // their default string form.
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE","TRGSU-" + mainDiameter + "-" + frameLength + "-" + frameWidth);
                    }
                    else
                    {
                        _bmECObject.SetStringValue("DESCRIPTION", "Register (RGS-3) mounted on Spiral Fitting Body");
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE","SRTRGSU-" + mainDiameter + "-" + frameLength + "-" + frameWidth);
                    }
                    
                }
            }
        }
        #endregion

        #region setFittingDefaults

        /// <summary>
        /// Reads the sizes, clamps them in a fixed order and writes every changed size back, so the
        /// stored properties match the geometry. Example: diameter 200, frame width 250, width 230
        /// gives frame width 180 (0.9 × 200), then width 162 (0.9 × 180).
        /// </summary>
        private void setFittingDefaults()
        {
            #region Get Properties from ECClass
            // looks for the specified properties
            // these lines are only added as and when we need.
            // and are properly converted according to the units
            length = this.GetPropertyAsDouble("LENGTH", true);
            width = this.GetPropertyAsDouble("WIDTH", true);
            frameLength = this.GetPropertyAsDouble("FRAME_LENGTH", true);
            frameWidth = this.GetPropertyAsDouble("FRAME_WIDTH", true);
            mainDiameter = this.GetPropertyAsDouble("MAIN_DIAMETER", true);
            thickness = this.GetPropertyAsDouble("THICKNESS", true);
            #endregion
            // Minimum frame width. It is applied after the diameter cap, so when 0.9 × diameter is
            // below it, the minimum wins.
            double minboltingFlange = HvacUtil.ConvertValue(1.0);
            double diameter = mainDiameter;
            if (frameWidth >= diameter)
            {
                frameWidth = diameter * 0.9;//just to assume.
                SetPropertyAsDouble("FRAME_WIDTH", frameWidth, true);
            }
            if (frameWidth < minboltingFlange)//just to assume.
            {
                frameWidth = minboltingFlange;
                SetPropertyAsDouble("FRAME_WIDTH", frameWidth, true);
            }
            if (frameWidth < width)
            {
                width = frameWidth * 0.9;//just to assume.
                SetPropertyAsDouble("WIDTH", width, true);
            }
            // The frame length has no diameter limit; only the grille length is capped, at 0.9 ×
            // frameLength.
            if (frameLength < length)
            {
                length = frameLength * 0.9;//just to assume.
                SetPropertyAsDouble("LENGTH", length, true);
            }
            bodyLength = HvacUtil.ConvertValue(10.0) + length;
            // Uses _insulationThickness as it stands when Setup runs.
            depth = thickness + _insulationThickness;//just to assume.
            // Called last so the catalog codes use the clamped sizes.
            GetLindabValues();
        }

        #endregion

        #region create3DProfile(bool insulation)
        /// <summary>
        /// 
        /// </summary>
        /// <param name="insulation"></param>
        /// <returns></returns>
        private List<ElementHolder> create3DProfile(bool insulation)
        {
            // Collects one gathered profile element, plus the spiral rings and cover bars as
            // separate elements. With insulation false it builds the frame and grille; with true
            // it builds only the insulation box. Any exception is swallowed, so the list may hold
            // only the elements added before the failure and no profile.
            List<ElementHolder> allelements = new List<ElementHolder>();
            try
            {
                BMechEndData topEnd = new BMechEndData();
                topEnd.Width = mainDiameter;
                topEnd.Depth = mainDiameter;
                topEnd.Shape = BMdEndShape.RoundPipeShape;
                topEnd.Discipline = _discipline;
                BMechEndData botEnd = new BMechEndData();
                botEnd.Width = mainDiameter;
                botEnd.Depth = mainDiameter;
                botEnd.Shape = BMdEndShape.RoundPipeShape;
                botEnd.Discipline = _discipline;
                BMGatheredElement profile = _app.CreateGatheredElement();

                profile.Cursor.Initialize();
                profile.Cursor.Location = DPoint3d.Zero;
                // Round cylinder of bodyLength starting at the origin, which is where Setup puts
                // the main port.
                profile.AddSurface(topEnd, botEnd, DPoint3d.Zero, BMdGraphicsType.Primary, BMdComponentType.AddSurface, bodyLength);
                // The body set is saved at a point moved half the diameter from the cursor toward
                // eTOP.
                profile.SaveBodySet(profile.Cursor.TranslatePointByDirection(profile.Cursor.Location, BMdCursorDirection.eTOP, botEnd.Width / 2.0), 0);

                if (!insulation)
                {
                    string bodytype = this.GetPropertyAsString("BODYTYPE", false);
                    // The spiral rings are drawn only for the primary geometry, never for
                    // insulation.
                    if ((bodytype == "SPIRAL_FITTING_BODY") | (bodytype == "SPIRAL FITTING BODY") | (bodytype == "Spiral Fitting Body"))
                    {
                        #region SPIRAL_FITTING_BODY
                        profile.Cursor.Initialize();
                        DMatrix3d matx;
                        matx = default(DMatrix3d);
                        double angZ = Bentley.Geometry.Angle.DegreesToRadians(90.0);
                        Bentley.Geometry.Angle ang3d = Bentley.Geometry.Angle.FromRadians(angZ);
                        // matx rotates each ring 90 degrees about the axis with index 1.
                        matx.InitRotation(1, ang3d);
                        // create cylindrical cuts
                        double pitch = HvacUtil.ConvertValue(4.0);
                        double loc = pitch;
                        // Rings go every pitch from pitch up to below bodyLength. Example:
                        // bodyLength 30 and pitch 4 give rings at 4, 8, …, 28, seven in all.
                        while (loc < bodyLength)
                        {
                            profile.Cursor.Location = DPoint3d.Zero;
                            allelements.Add(_app.CreateEllipseElement(DPoint3d.FromXYZ(loc, 0, 0), mainDiameter / 2, mainDiameter / 2, matx, 0));
                            loc += pitch;
                        }

                        #endregion
                    }
                }

                if (!insulation)
                {
                    //top part
                    topEnd.Width = frameLength;
                    topEnd.Depth = frameWidth;
                    topEnd.Shape = BMdEndShape.RectangularShape;
                    topEnd.Discipline = _discipline;
                    botEnd.Width = frameLength;
                    botEnd.Depth = frameWidth;
                    botEnd.Shape = BMdEndShape.RectangularShape;
                    botEnd.Discipline = _discipline;
                    profile.Cursor.Initialize();
                    profile.Cursor.Location = DPoint3d.FromXYZ(bodyLength / 2.0, 0.0, 0.0);
                    profile.Cursor.Rotate(BMdCursorDirection.eFRONT, Bentley.Geometry.Angle.DegreesToRadians(-90.0));
                    profile.AddSurface(topEnd, botEnd, DPoint3d.Zero, BMdGraphicsType.Primary, BMdComponentType.AddSurface, mainDiameter / 2.0 + depth);
                    profile.SaveBodySet(profile.Cursor.Location, 0);

                    //bottom part
                    topEnd.Width = frameLength;
                    topEnd.Depth = frameWidth;
                    topEnd.Shape = BMdEndShape.RectangularShape;
                    topEnd.Discipline = _discipline;
                    botEnd.Width = length;
                    botEnd.Depth = width;
                    botEnd.Shape = BMdEndShape.RectangularShape;
                    botEnd.Discipline = _discipline;
                    profile.Cursor.Initialize();
                    profile.Cursor.Location = DPoint3d.FromXYZ(bodyLength / 2.0, -(mainDiameter / 2.0 + depth), 0.0);
                    profile.Cursor.Rotate(BMdCursorDirection.eFRONT, Bentley.Geometry.Angle.DegreesToRadians(-90.0));
                    profile.AddDifference(topEnd, botEnd, DPoint3d.Zero, BMdComponentType.SubtractSurface, BMdGraphicsType.Primary);
                    //hole wizard- top end cut
                    DPoint3d bolt3b = DPoint3d.FromXYZ(bodyLength / 2.0, -(mainDiameter / 2.0 + depth), 0.0);
                    DVector3d mainaxis = DVector3d.FromXYZ(0.0, -1.0, 0.0);
                    DVector3d secaxis = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                    double gap = HvacUtil.ConvertValue(0.5);
                    // Bar count is width / (1.5 × gap), truncated. Example: width 6 and gap 0.5
                    // give 6 / 0.75 = 8 bars; a width under 0.75 gives none.
                    int num = (int)((width) / (gap * 1.5));

                    DrawRectCoverBars rc = new DrawRectCoverBars(
                        frameLength, frameWidth,
                        length, width,
                        num, gap,
                        "VERTICAL", bolt3b, mainaxis);
                    allelements.AddRange(rc.Create3DElements());
                }
                else
                {
                    // The insulation box uses the grille size (length by width), not the frame
                    // size, at the same height as the frame.
                    topEnd.Width = length;
                    topEnd.Depth = width;
                    topEnd.Shape = BMdEndShape.RectangularShape;
                    topEnd.Discipline = _discipline;
                    botEnd.Width = length;
                    botEnd.Depth = width;
                    botEnd.Shape = BMdEndShape.RectangularShape;
                    botEnd.Discipline = _discipline;

                    profile.Cursor.Initialize();
                    profile.Cursor.Location = DPoint3d.FromXYZ(bodyLength / 2.0, 0.0, 0.0);
                    profile.Cursor.Rotate(BMdCursorDirection.eFRONT, Bentley.Geometry.Angle.DegreesToRadians(-90.0));
                    profile.AddSurface(topEnd, botEnd, DPoint3d.Zero, BMdGraphicsType.Primary,
                        BMdComponentType.InsulationSurface, mainDiameter / 2.0 + depth );

                    // mainDiameter here has already been widened by CreateInsulation. The keep
                    // point is half that diameter down in Y and across in Z from the body
                    // midpoint.
                    DPoint3d cuttingToolPoint = DPoint3d.FromXYZ(bodyLength / 2.0, -(mainDiameter / 2.0), (mainDiameter / 2.0));
                    profile.SetCuttingToolSubsetKeepPoint(cuttingToolPoint, 0);
                    profile.SaveCuttingToolSet(profile.Cursor.Location, 0);
                }

                allelements.Add(profile.Create());
            }
            catch (Exception)
            {
            }
            return allelements;
        }
        #endregion

        #region Create Centre Line
        /// <summary>
        /// Creates the Center line for components like Straight, Bend, Elbow, etc.,
        /// </summary>
        /// <returns></returns>
        private List<ElementHolder> createCenterLine()
        {
            // After Setup, port 0 is at the origin and port 1 at bodyLength on the X axis, so this
            // is the body axis.
            List<ElementHolder> newElements = new List<ElementHolder>();
            newElements.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));

            if (newElements != null)
            {
                this.SetTypeAndSymbology(ref newElements, BMdGraphicsType.Centerline);
            }

            return newElements;
        }
        #endregion
        #region Methods Overrides

        /// <summary>
        /// Create Geometry
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            // Rebuilt from empty on each call. Any exception is swallowed, and the elements
            // gathered so far are returned.
            _elements = new List<ElementHolder>();

            try
            {
                #region Setup
                // Must come first: it refreshes the sizes, the catalog values and the port
                // positions that the geometry below reads.
                this.Setup();
                #endregion

                #region Create geometry

                // The primary profile is built before insulation because CreateInsulation changes
                // mainDiameter.
                List<ElementHolder> profile3D = create3DProfile(false);
                if (profile3D != null)
                {
                    this.SetTypeAndSymbology(ref profile3D, BMdGraphicsType.Primary);
                    _elements.AddRange(profile3D);
                }
                // Insulation thinner than 0.001 is treated as none.
                if (_insulationThickness > 0.001)
                {
                    _elements.AddRange(this.CreateInsulation());
                }
                // Create caps on unconnected ports
                _elements.AddRange(this.CreateHvacEndPreps());
                _elements.AddRange(createCenterLine());

                #endregion

            }
            catch (Exception)
            {
            }
            return _elements;
        }

        /// <summary>
        /// Create Insulation Geometry
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> newElements = new List<ElementHolder>();
            // Example: diameter 200 with insulation 25 becomes 250. The value stays widened until
            // Setup re-reads MAIN_DIAMETER.
            mainDiameter = mainDiameter + (2 * _insulationThickness);
            newElements.AddRange(create3DProfile(true));
            if (newElements != null)
            {
                this.SetTypeAndSymbology(ref newElements, BMdGraphicsType.Insulation);
            }
            return newElements;
        }

        /// <summary>
        /// Setup geometry
        /// </summary>
        public override void Setup()
        {
            // Runs the base setup before reading the sizes and placing the ports.
            base.Setup();

            setFittingDefaults();

            // 1. Get the reference to all the ports connected to this HVAC Component. Using port ids.


            this.mainPort = BMEndPrepHelper.GetPortByID(this._ports, 1) as RoundGasPort;
            this.runPort = BMEndPrepHelper.GetPortByID(this._ports, 2) as RoundGasPort;
            this.branchPort = BMEndPrepHelper.GetPortByID(this._ports, 3) as RectangularGasPort;

            // 2. Port Adjustments
            if (this.mainPort != null)
            {
                // Main port at the origin facing -X; the run port faces +X at bodyLength, so both
                // point out of the body.
                this.mainPort.Location = DPoint3d.FromXYZ(0.0, 0, 0.0);
                this.mainPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                this.mainPort.Direction = DVector3d.FromXYZ(-1.0, 0, 0.0);

                // Copy the properties of input port to processed port
                this.mainPort.Diameter = mainDiameter;
            }

            if (this.runPort != null)
            {
                this.runPort.Location = DPoint3d.FromXYZ(bodyLength, 0.0, 0.0);
                this.runPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                this.runPort.Direction = DVector3d.FromXYZ(1.0, 0, 0.0);

                // Copy the properties of input port to processed port
                this.runPort.Diameter = mainDiameter;
            }
            if (this.branchPort != null)
            {
                // Branch port on the register face, facing -Y. Its Width is the grille length and
                // its Height is the grille width.
                this.branchPort.Location = DPoint3d.FromXYZ(bodyLength / 2, -(mainDiameter / 2.0 + depth), 0.0);
                this.branchPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                this.branchPort.Direction = DVector3d.FromXYZ(0.0, -1.0, 0.0);

                // Copy the properties of input port to processed port
                this.branchPort.Height = width;
                this.branchPort.Width = length;
            }
            // 3. Placement Points
            // only ports are added 
            foreach (Port p in _ports)
            {
                // Each port in _ports becomes a placement point.
                PlacementPoint pp = new PlacementPoint(p);
                pp.IsPort = true;
                _placementPoints.Add(pp);
            }
        }
        #endregion
    }
}
