using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;


namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    /// <summary>
    /// Round in-line damper. The main port sits at the origin and the run port at x = length. All
    /// sizes come from the ECObject in Setup, and every Create method calls Setup first.
    /// </summary>
    public class RoundDamper : HvacComponent
        {
        #region Fields

        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;

        // Damper attributes grabbed from ECObject
        private double bladediameter;
        private double bladethickness;
        private double bladeangle;
        private double damperdiameter;
        private double length;
        private double mainConnectionLength;            // Length of the connection part to the main pipe
        private double runConnectionLength;             // Length of the connection part to the run pipe
        private double maindiameter;    // The diameter will change depending on the user's resizing of the pipes
        private double runDiameter;     // The diameter will change depending on the user's resizing of the pipes

        private bool _initialized = false;
        
        #endregion

        public RoundDamper()
            {
            // Damper always in Mechanical
            this._discipline = (ushort)(BMdDiscipline.Mechanical);

            // Main is added to _ports first and run second. Setup and CreateCenterLine pick the
            // ports by list position, not by ID.
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            _ports.Add(mainPort);
            _ports.Add(runPort);
            }

        #region Public Overriden Methods

        /// <summary>
        /// Creates the component instance given the array of endpoints.
        /// </summary>
        public override void Setup()
            {
            if (!this._initialized)
                {
                this._initialized = true;
                }

            base.Setup();

            // The cast with "as" gives null for a port that is not a RoundGasPort, and the null
            // checks below then skip that port. With a single port, runPort keeps the instance it
            // already held.
            mainPort = this._ports[0] as RoundGasPort;
            if(this._ports.Count > 1)
                runPort = this._ports[1] as RoundGasPort;
            
            // Grab properties for use in create geometry
            maindiameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            // The run diameter always follows the main diameter, so both ports get the same size.
            runDiameter = maindiameter;
            bladeangle = _bmECObject.GetDoubleValue("BLADE_ANGLE");
            bladethickness = _bmECObject.GetDoubleValue("BLADE_THICKNESS");
            damperdiameter = _bmECObject.GetDoubleValue("DIAMETER");
            // The blade diameter is not read from the object. It is always the body diameter less
            // HvacUtil.ConvertValue(0.5).
            bladediameter = damperdiameter - HvacUtil.ConvertValue(0.5);
            length = _bmECObject.GetDoubleValue("LENGTH");
            mainConnectionLength = _bmECObject.GetDoubleValue("MAIN_CONNECTION_LENGTH");
            runConnectionLength = _bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH");

            // Constrain damper size according to pipe's
            if (maindiameter > damperdiameter)
                {
                // The clamp is written back so the stored MAIN_DIAMETER matches the geometry. For
                // example, main 12 with damper 10 leaves both at 10.
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", damperdiameter);
                maindiameter = damperdiameter;
                }

            // Both ports share the +Z orientation. Their directions point outward, along -X for
            // main and +X for run.
            DVector3d orientation = DVector3d.FromXYZ(0, 0, 1);

            // Main part
            if (mainPort != null)
                {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = orientation;
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Diameter = maindiameter;

                // Add Placement Point
                PlacementPoint p = new PlacementPoint(mainPort);
                p.IsPort = true;
                this._placementPoints.Add(p);
                }

            // Run part
            if (runPort != null)
                {
                runPort.Location = DPoint3d.FromXYZ(length, 0, 0);
                runPort.Orientation = orientation;
                runPort.Direction = DVector3d.FromXYZ(1, 0, 0);
                runPort.Diameter = runDiameter;

                // Add Placement Point
                PlacementPoint p = new PlacementPoint(runPort);
                p.IsPort = true;
                this._placementPoints.Add(p);
                }

            return;
            } // Method Setup

        /// <summary>
        /// Method creates the center line for the component.
        /// </summary>
        /// <returns>Collection of Elements</returns>
        public List<ElementHolder> CreateCenterLine()
            {
            List<ElementHolder> lines = new List<ElementHolder>();

            // This needs at least two ports. With fewer, _ports[1] throws.
            lines.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));

            if (lines != null)
                SetTypeAndSymbology(ref lines, (BMdGraphicsType.CenterLine));

            return lines;
            } // Method CreateCenterLine

        public override List<ElementHolder> CreateInsulation()
            {
            List<ElementHolder> insulationProfile = new List<ElementHolder>();

            BMGatheredElement oShape = null;

            // The insulation body grows by the thickness on each side. For example, damper 10 with
            // thickness 1 gives 12.
            oShape = CreateDamperBody(this.damperdiameter + (2 * base._insulationThickness));
            if (oShape != null)
                {
                insulationProfile.Add(oShape.Create());
                SetTypeAndSymbology(ref insulationProfile, (BMdGraphicsType.Insulation));
                }

            return insulationProfile;
            }

        #endregion // Public Overriden Methods

        #region Geometry Functions

        /// <summary>
        /// Create Damper itself(3D)
        /// </summary>
        /// <returns></returns>
        public BMGatheredElement CreateDamperBody(double bodydiameter)
            {
            BMGatheredElement oDamperGatheredElement = _app.CreateGatheredElement();

            // base body
            BMechEndData oEndData = new BMechEndData();
            oEndData.Width = bodydiameter;
            oEndData.Depth = bodydiameter;
            oEndData.Shape = BMdEndShape.Round;

            BMechEndData MainEndData = new BMechEndData();
            MainEndData.Width = this.maindiameter;
            MainEndData.Depth = this.maindiameter;
            MainEndData.Shape = BMdEndShape.Round;
           
            // The cursor is reset so the difference and the surface both start at the origin. When
            // bodydiameter equals maindiameter, both difference steps are skipped.
            oDamperGatheredElement.Cursor.Initialize();
            
            // Cut off the parts that are protruding from the main pipe
            if(bodydiameter != maindiameter)
                oDamperGatheredElement.AddDifference(oEndData, MainEndData, DPoint3d.Zero, BMdComponentType.None, BMdGraphicsType.Works);

            oDamperGatheredElement.AddSurface(oEndData, oEndData, DPoint3d.Zero, BMdGraphicsType.Works, BMdComponentType.None, this.length);

            if(bodydiameter != maindiameter)
                oDamperGatheredElement.AddDifference(oEndData, MainEndData, DPoint3d.Zero, BMdComponentType.None, BMdGraphicsType.Works); 

            return oDamperGatheredElement;
            }
    
        /// <summary>
        /// Draws the blades on the damper
        /// </summary>
        public List<ElementHolder> DrawDamperBlade(double Bladediameter, double BladeThickness,double BladeAngle, BMdGraphicsType graphics, double AxelLength, double AxelDia, bool clockWise, double Boxdiameter)
            {
            List<ElementHolder> elements = new List<ElementHolder>();
            BMGatheredElement oShape = _app.CreateGatheredElement();
            
            // Valve is too long so the assumption is w.r.t valve body diameter which is correct usually.
            if (Bladediameter > Boxdiameter || Bladediameter <= 0)
                Bladediameter = 0.95 * Boxdiameter;
            
            // From here Bladediameter is in (0, Boxdiameter]. For example, box 10 with blade 12 or
            // 0 becomes 9.5.
            BMechEndData oEndData = new BMechEndData();
            oEndData.Width = Bladediameter;
            oEndData.Depth = Bladediameter;
            oEndData.Shape = BMdEndShape.Round;

            // A blade of 0.01 or less draws nothing, and the empty list is returned.
            if (Bladediameter > 0.01)
            {
                if (AxelDia < 0.01)
                    AxelDia = 0.01;

                // The axle must be longer than the blade. If it is not, it becomes 1.2 × blade, so
                // blade 9 gives 10.8.
                if (AxelLength <= Bladediameter)
                    AxelLength = 1.2 * Bladediameter;

                // Draw the blades

                // AxelEnd represents the 2 ends of the axel(wheels where blade is attached to).
                BMechEndData oAxelEnd = new BMechEndData();
                oAxelEnd.Width = AxelDia;
                oAxelEnd.Depth = AxelDia;
                oAxelEnd.Shape = BMdEndShape.Round;

                double angleinRad = Angle.DegreesToRadians(90);
                
                // matrix to rotate the blade to proper angle
                DMatrix3d mat = new DMatrix3d();
                // BladeAngle arrives in degrees. Only the blade is rotated by this matrix, about
                // axis index 2.
                BladeAngle = Angle.DegreesToRadians(BladeAngle);
                Angle rotationAngle = Angle.FromRadians(BladeAngle);
                mat.InitRotation(2, rotationAngle);

                // PASS 1 : Draw the blade, centred on the axel
                oShape.Cursor.Initialize();
                // Draw the blade along the z axis
                oShape.Cursor.Rotate(BMdCursorDirection.RightHand_Y_YToZ, -angleinRad);
                // Translate to the correct place
                oShape.Cursor.Translate(DPoint3d.FromXYZ( -BladeThickness / 2, 0, 0));
                // Add Solid
                oShape.AddSolid(oEndData, oEndData, DPoint3d.Zero, BMdGraphicsType.Works,
                            BMdComponentType.None, BladeThickness);

                // The blade must be the only element in the list when TranslateElement runs.
                // Adding the axle first would rotate it too.
                elements.Add(oShape.Create());

                // Rotate and transform the blade
                this._app.TranslateElement(elements, mat, DPoint3d.FromXYZ(this.length/2,0,0));


                // PASS 2 : Draw the axel (as a circle) that goes vertically through the body

                oShape.Cursor.Initialize();
                oShape.Cursor.Translate(DPoint3d.FromXYZ(this.length/2, 0, 0));
                oShape.Cursor.Rotate(BMdCursorDirection.RightHand_X_XToZ, angleinRad);
                // The axle is centred only when Boxdiameter equals this.damperdiameter, which
                // Create3DElements passes. The offset uses the field, while the solid length uses
                // the parameter.
                oShape.Cursor.Translate(DPoint3d.FromXYZ(-(this.damperdiameter + 0.1*Bladediameter)/2, 0, 0));
                oShape.AddSolid(oAxelEnd, oAxelEnd, DPoint3d.Zero, BMdGraphicsType.Works,
                            BMdComponentType.None, Boxdiameter + 0.1 * Bladediameter);

                elements.Add(oShape.Create());
                
                // Blade is drawn according to clockwise or counterclockwise
                // The angle parameter for blades in 3dapp is the opposite orientation (E.g., +45 is actually clockwise)
                // reverse it back.
                if (!clockWise)
                    BladeAngle = -BladeAngle;

                               
                }

            return elements;
            }

        #endregion // Geometry Functions
        #region IHvac3dCreator Members

        /// <summary>
        /// Create 3D representation
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> elements = new List<ElementHolder>();

            // An exception stops the build. The caller gets whatever list was assembled up to that
            // point, which may be empty.
            try
                {
                Setup();

                // The body is built first but added after the blade and axle. The list order is
                // blade, axle, body, then insulation, end preps and center line.
                BMGatheredElement oDamperBody = CreateDamperBody(this.damperdiameter);
                
                // The axle is damper + 10% of the blade long and 10% of the blade thick. For
                // example, blade 9 gives an axle 0.9 thick.
                elements = DrawDamperBlade(bladediameter, bladethickness, bladeangle, BMdGraphicsType.Works, this.damperdiameter + 0.1*this.bladediameter, 0.1*this.bladediameter, true, this.damperdiameter);

                elements.Add(oDamperBody.Create());
                // Only the blade, axle and body are typed as Works. The items added later set
                // their own types.
                SetTypeAndSymbology(ref elements, (BMdGraphicsType.Works));
                
                if (_insulationThickness > 0d)
                    {
                    List<ElementHolder> oInsulationProfile = CreateInsulation();
                    elements.AddRange(oInsulationProfile);
                    }

                elements.AddRange(CreateHvacEndPreps());

                // Center line
                elements.AddRange(CreateCenterLine());
                }
            catch (Exception)
                {
                }

            return elements;
            }

        #endregion
        }
    }
