/*
 * Builds the 3D geometry of a safety spring valve from the properties of its instance.
 * Create3DElements first calls Setup, which reads height, wall thickness, diameters and lengths
 * and then places the two ports and a non-port placement point. It then draws four pipe cylinders
 * and an optional flange at each port, wraps every collected cylinder in an insulation sleeve, and
 * adds end preps, two center lines and symbology. All output goes into the inherited elements
 * list, which Create3DElements resets; FormingCenterLine and CreateInsulationForCylindrical append
 * to that list, so they need it to exist first.
 */
namespace SafetySpringValve
{
    /// <summary>
    /// Geometry is built in a local frame. The main port sits at the origin facing -Y, and the
    /// inlet rises along +Y to the branch at y = mainLength. The run branch leaves along +X at that
    /// height, and the upper body continues along +Y up to comp_height.
    /// </summary>
    internal sealed class SAFETY_SPRING_VALVE :
        Bentley.Building.Mechanical.ComponentLibrary.Valve.FluidRegulator
    {
        /// <summary>
        /// Variable to store Component's Height
        /// </summary>
        double comp_height ;

        /// <summary>
        /// Variable to store Wall Thicknes
        /// </summary>
        public double wall_thickness;

        // Variable for BMApi for instance
        Bentley.Building.Mechanical.Api.BMECApi instance;

        //Constructor
        public SAFETY_SPRING_VALVE()
        {
        }

        /// <summary>
        /// Value of port1, port2, mainlength, runlength and insulation thickness
        /// are initiated here.
        /// </summary>
        /// <param name="port1">First Port object</param>
        /// <param name="port2">Second Port object</param>
        /// <param name="mainLength">Main Length</param>
        /// <param name="runLength">Run Length</param>
        /// <param name="insulationThickness">Insulation Thickns</param>
        public SAFETY_SPRING_VALVE(Bentley.Building.Mechanical.Components.FluidPort port1,
            Bentley.Building.Mechanical.Components.FluidPort port2,
                                  double mainLength, double runLength,
                                  double insulationThickness)
        {
            // Ports and lengths are stored in inherited fields. Setup later overwrites both
            // lengths and both nominal diameters from instance properties, so only the ports
            // themselves and insulationThickness keep their values from here.
            this.mainPort = port1;
            this.runPort = port2;
            this.mainLength = mainLength;
            this.runLength = runLength;
            this.insulationThickness = insulationThickness;
        }

        /// <summary>
        /// This Sets up the SAFETY_SPRING_VALVE component in Bentley's integration model.
        /// </summary>
        public override void Setup()
        {
            try
            {
                base.Setup();

                //------------- Getting Input Properties---------------------------
                this.comp_height = _bmECObject.Instance["COMP_HEIGHT"].DoubleValue;

                // A negative WALL_THICKNESS is ignored and leaves zero, so -2 gives 0 while 3
                // gives 3.
                this.wall_thickness = 0.0;
                if (_bmECObject.Instance["WALL_THICKNESS"].DoubleValue >= 0)
                    this.wall_thickness = _bmECObject.Instance["WALL_THICKNESS"].DoubleValue;

                // The wall is added on both sides, so a nominal diameter of 100 with a wall of 5
                // becomes 110. These grown values are the pipe diameters used for every cylinder
                // below.
                this.mainPort.NominalDiameter = _bmECObject.Instance["NOMINAL_DIAMETER"].DoubleValue + 2 * wall_thickness;
                this.runPort.NominalDiameter = _bmECObject.Instance["NOMINAL_DIAMETER_RUN_END"].DoubleValue + 2 * wall_thickness;

                // mainLength is the distance from the origin up to the branch center along Y.
                // runLength is the distance from that center out to the run end along X.
                this.mainLength = _bmECObject.Instance["DESIGN_LENGTH_CENTER_TO_OUTLET_END"].DoubleValue;
                this.runLength = _bmECObject.Instance["DESIGN_LENGTH_CENTER_TO_RUN_END"].DoubleValue;


                this.portInitializationSetup(mainLength, runLength, 0);
                // The placement point is pulled back by the main port's engagement length, so
                // mainLength 150 and engagement 20 put it at (130, 0, 0).
                double engagementLength = Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BMEndPrepHelper.GetEngagementLength(mainPort);

                Bentley.Building.Mechanical.Components.PlacementPoint pp = new Bentley.Building.Mechanical.Components.PlacementPoint(Bentley.Geometry.DPoint3d.FromXYZ(mainLength - engagementLength, 0.0, 0.0));
                pp.IsPort = false;
                this._placementPoints.Add(pp);


                // The run port goes at the end of the run branch, and the two directions point
                // each port out of the body: -Y for main, +X for run.
                this.runPort.Location = Bentley.Geometry.DPoint3d.FromXYZ(this.runLength, mainLength, 0.0);

                this.mainPort.Direction = Bentley.Geometry.DVector3d.FromXYZ(0, -1, 0);
                this.runPort.Direction = Bentley.Geometry.DVector3d.FromXYZ(1, 0, 0);

            }
            catch (System.Exception ex)
            {
                string e = ex.Message;
            }
        }


        /// <summary>
        /// Overriden Create3DElements Method
        /// </summary>
        /// <returns>List of ElementHolder instances</returns>
        public override System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> Create3DElements()
        {
            // The list is recreated on every call so repeated calls do not pile up geometry. It is
            // assigned before the try so a list is returned even when a later step throws.
            elements = new System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder>();

            try
            {
                // Setup runs here so the ports, lengths and height are current before any cylinder
                // is sized.
                this.Setup();

                // Collects every solid that later gets an insulation sleeve, including the flanges
                // added below.
                System.Collections.Generic.List<Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical> cylindricalList = new System.Collections.Generic.List<Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical>();

                // =================== 1. Inlet pipe of safety spring valve ===================
                Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical cylindrical = new Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical(mainPort.NominalDiameter, mainPort.NominalDiameter, mainLength, new Bentley.Geometry.DPoint3d(0.0, 0.0, 0.0), Bentley.Geometry.DPoint3d.FromXYZ(0.0, 0.0, 0.0), Bentley.Geometry.DVector3d.FromXYZ(0.0, 1, 0));

                elements.AddRange(cylindrical.CreateSimpleCylinderElements(true));
                cylindricalList.Add(cylindrical);


                // =================== 2. Run pipe of safety spring valve ===================

                Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical cylindrical1 = new Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical(runPort.NominalDiameter, runPort.NominalDiameter, (runLength + runPort.NominalDiameter / 2.0), new Bentley.Geometry.DPoint3d(0.0, 0.0, 0.0), Bentley.Geometry.DPoint3d.FromXYZ((-runPort.NominalDiameter) / 2.0, mainLength, 0.0), Bentley.Geometry.DVector3d.FromXYZ(1, 0, 0));

                // The run pipe starts half a run diameter behind the Y axis and is lengthened by
                // the same amount, so it ends at x = runLength. For example, d = 110 and runLength
                // = 200 give a start at -55, a length of 255 and an end at 200.
                elements.AddRange(cylindrical1.CreateSimpleCylinderElements(true));
                cylindricalList.Add(cylindrical1);


                // =================== 3. Outlet pipe of safety spring valve ===================

                Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical cylindrical2 = new Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical(runPort.NominalDiameter, runPort.NominalDiameter, 2 * (comp_height - mainLength) / 3, new Bentley.Geometry.DPoint3d(0.0, 0.0, 0.0), Bentley.Geometry.DPoint3d.FromXYZ(0.0, mainLength, 0.0), Bentley.Geometry.DVector3d.FromXYZ(0.0, 1, 0));

                // The height above the branch is split two thirds to this outlet pipe, which uses
                // the run diameter. For example, comp_height 600 and mainLength 150 leave 450, so
                // the outlet runs from y = 150 to y = 450.
                elements.AddRange(cylindrical2.CreateSimpleCylinderElements(true));
                cylindricalList.Add(cylindrical2);


                // =================== 4. Safey Spring pipe of safety spring valve ===================

                Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical cylindrical3 = new Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical(mainPort.NominalDiameter, mainPort.NominalDiameter,
                                    (comp_height - mainLength) / 3, new Bentley.Geometry.DPoint3d(0.0, 0.0, 0.0),
                                     Bentley.Geometry.DPoint3d.FromXYZ(0.0, ((2 * comp_height + mainLength) / 3), 0.0), Bentley.Geometry.DVector3d.FromXYZ(0.0, 1, 0));

                // The spring pipe takes the last third, starting at (2·comp_height + mainLength)/3
                // and using the main diameter. With the numbers above it starts at (1200 + 150)/3
                // = 450, is 150 long and ends at 600 = comp_height.
                elements.AddRange(cylindrical3.CreateSimpleCylinderElements(true));
                cylindricalList.Add(cylindrical3);

                // Only the exact string "FL" adds a flange; any other value, including a different
                // case, takes the else branch and zeroes the flange thickness and diameter.
                if (_bmECObject.Instance["END_COND_M"].StringValue == "FL")
                {
                    //Reading flange thickness of Main port.
                    this.mainPort.FlangeThickness = _bmECObject.Instance["FLNG_TH_M"].DoubleValue;
                    // The flange outer diameter is grown by two wall thicknesses, the same way as
                    // the nominal diameters.
                    this.mainPort.Diameter = _bmECObject.Instance["FLNG_OD_M"].DoubleValue + 2 * wall_thickness;

                    //Creating flange.
                    Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical cylinderOne = new Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical(
                                        this.mainPort.Diameter, this.mainPort.Diameter, this.mainPort.FlangeThickness,
                                        new Bentley.Geometry.DPoint3d(0, 0, 0), Bentley.Geometry.DPoint3d.FromXYZ(0, 0, 0),
                                        Bentley.Geometry.DVector3d.FromXYZ(0.0, 1, 0));

                    // The main flange is a disk starting at the origin and extending one flange
                    // thickness along +Y, overlapping the start of the inlet pipe.
                    elements.AddRange(cylinderOne.CreateSimpleCylinderElements(true));
                    cylindricalList.Add(cylinderOne);

                    mainPort.Location = Bentley.Geometry.DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                }
                else
                {
                    this.mainPort.FlangeThickness = 0.0;
                    this.mainPort.Diameter = 0.0;
                }
                if (_bmECObject.Instance["END_COND_R"].StringValue == "FL")
                {
                    //Reading flange thickness of Run port.
                    this.runPort.FlangeThickness = _bmECObject.Instance["FLNG_TH_R"].DoubleValue;
                    // The run flange outer diameter is grown the same way as the main flange.
                    this.runPort.Diameter = _bmECObject.Instance["FLNG_OD_R"].DoubleValue + 2* wall_thickness;

                    //Creating flange.
                    Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical cylinderTwo = new Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical(
                                        this.runPort.Diameter, this.runPort.Diameter, this.runPort.FlangeThickness,
                                        new Bentley.Geometry.DPoint3d(0, 0, 0), Bentley.Geometry.DPoint3d.FromXYZ(runLength - this.runPort.FlangeThickness, mainLength, 0),
                                        Bentley.Geometry.DVector3d.FromXYZ(1, 0, 0));

                    // The run flange starts one thickness before runLength, so its outer face lies
                    // exactly at the run port location.
                    elements.AddRange(cylinderTwo.CreateSimpleCylinderElements(true));
                    cylindricalList.Add(cylinderTwo);
                    runPort.Location = Bentley.Geometry.DPoint3d.FromXYZ(this.runLength, mainLength, 0.0);
                }
                else
                {
                    this.runPort.FlangeThickness = 0.0;
                    this.runPort.Diameter = 0.0;
                }


                // Each body in cylindricalList gets a sleeve with its own top diameter, length,
                // location and direction. Pipes and flanges are therefore insulated alike.
                foreach (Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical item in cylindricalList)
                {
                    //Creating insulation for each cylinder.
                    this.CreateInsulationForCylindrical(item.topDiameter, item.length, item.Location, item.Direction);
                }

                // This runs after all solids and sleeves are in elements, and only for the main
                // port; end preps and the center lines follow.
                this.AdjustGeometryForFemaleEndPreps(mainPort);

                this.CreateEndPreps();
                this.FormingCenterLine();

                // The whole elements list is passed last, so symbology reaches everything added
                // above, center lines included.
                Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, new Bentley.Building.Mechanical.Api.BMSymbolBasisType(), _bmECObject);


            }
            catch (System.Exception ex)
            {
                // Any failure ends geometry creation without rethrowing, and the caller receives
                // whatever elements were added before it.
                string e = ex.Message;
            }
            return elements;
        }

        /// <summary>
        /// Creating 3D Line element along runlength and mainlength of safety spring valve.
        /// </summary>
        public void FormingCenterLine()
        {
            Bentley.Building.Mechanical.Components.BMApplication bmApp = new Bentley.Building.Mechanical.Components.BMApplication();

            Bentley.Geometry.DPoint3d strpoint = new Bentley.Geometry.DPoint3d();
            Bentley.Geometry.DPoint3d endpoint = new Bentley.Geometry.DPoint3d();

            strpoint = Bentley.Geometry.DPoint3d.FromXYZ(0,0,0);
            // The first line runs up the Y axis from the main port at the origin to comp_height,
            // covering the inlet, outlet and spring pipes.
            endpoint = Bentley.Geometry.DPoint3d.FromXYZ(0, comp_height, 0);

            //Creating line along center Line
            Bentley.Building.Mechanical.Components.ElementHolder line = bmApp.CreateLineElement(strpoint, endpoint);

            line.LineStyle = 4;
            elements.Add(line);

            // The second line spans the same extent as the run pipe, from -d/2 to runLength at the
            // branch height.
            strpoint = Bentley.Geometry.DPoint3d.FromXYZ((-runPort.NominalDiameter) / 2.0, mainLength, 0.0);
            endpoint = Bentley.Geometry.DPoint3d.FromXYZ(runLength, mainLength, 0.0);

            //Creating line along center Line
            line = bmApp.CreateLineElement(strpoint, endpoint);

            line.LineStyle = 4;
            elements.Add(line);
        }

        /// <summary>
        /// Creating 3D insulation of safety spring valve.
        /// </summary>
        /// <param name="diameter"></param>
        /// <param name="length"></param>
        /// <param name="location"></param>
        /// <param name="direction"></param>
        public void CreateInsulationForCylindrical(double diameter, double length, Bentley.Geometry.DPoint3d location, Bentley.Geometry.DVector3d direction)
        {
            //Creating Cylinder for insulation.
            Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical cylindricalInsulation = new Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical(diameter + 2*insulationThickness, diameter + 2*insulationThickness, length, new Bentley.Geometry.DPoint3d(0.0, 0.0, 0.0), location, direction);

            // The sleeve diameter is the body diameter plus the thickness on both sides, so 110
            // with 25 of insulation gives 160. Its length, location and direction match the
            // insulated body.
            System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> insulationGeometry = cylindricalInsulation.CreateSimpleCylinderElements(false);

            if (insulationGeometry != null)
            {
                foreach (Bentley.Building.Mechanical.Components.ElementHolder el in insulationGeometry)
                {
                    //It is mandetory for un-sectioned insulation to set its graphics type as BMdGraphicsType.NotCut.
                    el.SetGraphicsType(Bentley.Building.Mechanical.Components.BMdGraphicsType.NotCut, false);
                }

                // When the cylinder returns null, no insulation is added for that body and the
                // method returns without error.
                this.elements.AddRange(insulationGeometry);
            }
        }
    }
}
