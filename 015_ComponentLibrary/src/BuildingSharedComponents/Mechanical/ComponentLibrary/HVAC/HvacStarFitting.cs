using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    #region STAR GRILLE END
    // ***************************
    //    Round Star Grille End
    // ***************************

    /// <summary>
    /// Cylinder equipment object allowing spigot connection
    /// </summary>
    public class HvacRoundStarGrilleEnd : HvacComponent
        {
        /// <summary>
        /// This is a single-port end grille. Setup finds this port by ID 1, so that ID must not
        /// change.
        /// </summary>
        public HvacRoundStarGrilleEnd()
            {
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            _ports.Add(mainPort);
            }

        #region Private variable/methods

        private double mainDiameter;
        private double length;
        private double frameDiameter;
        private double innerDiameter;
        private double slotThickness;
        private int numSlots;
        
        private RoundGasPort mainPort;

        /// <summary>
        /// Define all default values
        /// </summary>
        private void setFittingDefaults()
            {
            // Basic Properties
            mainDiameter = GetPropertyAsDouble("MAIN_DIAMETER", true);
            // All properties are read before any clamping, so each clamp sees the raw stored
            // values.
            length = GetPropertyAsDouble("LENGTH", true);
            frameDiameter = GetPropertyAsDouble("FRAME_DIAMETER", true);
            innerDiameter = GetPropertyAsDouble("INNER_DIAMETER", true);
            slotThickness = GetPropertyAsDouble("SLOT_THICKNESS", true);
            numSlots = GetPropertyAsInt("NUMBER_OF_SLOTS", true);

            // Face diameter is the frame diameter - used in schedule
            SetPropertyAsDouble("FACE_DIAMETER", mainDiameter, true);

            // If frame diameter larger than main diameter
            if (frameDiameter > mainDiameter)
                {
                // Set equal to each other
                frameDiameter = mainDiameter;
                // And set to BMO
                SetPropertyAsDouble("FRAME_DIAMETER", frameDiameter, true);
                }

            // Check dimensional constraints
            if (slotThickness < HvacUtil.GetGrilleMinValue(1.0))
                slotThickness = HvacUtil.GetGrilleMinValue(1.0);

            // Check dimensional constraints
            if (frameDiameter > mainDiameter)
                {
                frameDiameter = 0.9 * mainDiameter;
                SetPropertyAsDouble("FRAME_DIAMETER", frameDiameter, true);
                }
            // The frame is capped at the main diameter and written back first. This floor is
            // applied after the cap and only locally, so with a small main diameter the local
            // frame can exceed both mainDiameter and the stored FRAME_DIAMETER. The inner diameter
            // below is capped at half this frame and then floored. The floor comes last, so it
            // wins when the two conflict.
            if (frameDiameter < HvacUtil.GetGrilleMinValue(90.0))
                frameDiameter = HvacUtil.GetGrilleMinValue(90.0);

            // Inner diameter less than .5 width of the frame
            if (innerDiameter > 0.5 * frameDiameter)
                innerDiameter = 0.5 * frameDiameter;

            // Inner diameter less than min value
            if (innerDiameter < HvacUtil.GetGrilleMinValue(10.0))
                innerDiameter = HvacUtil.GetGrilleMinValue(10.0);

            return;
            }

        /// <summary>
        /// Create the 3d profile for the fitting
        /// </summary>
        /// <returns>List of elements that make up 3d profile</returns>
        private List<ElementHolder> create3DProfile()
            {
            List<ElementHolder> profile = new List<ElementHolder>();

            // Don't create anything if diameter is practically zero
            if (this.mainDiameter <= 0.0001)
                return profile;

            try
                {
                DPoint3d originPt;
                DVector3d zVector;

                // Create profile part
                originPt = DPoint3d.FromXYZ(length, 0, 0);
                zVector = DVector3d.FromXYZ(0, 0, 0);

                // The star face is drawn at x = length, the far end of the stem that starts at the
                // port.
                DrawRoundCoverStar profileGeom = new DrawRoundCoverStar(
                                                            this.mainDiameter,
                                                            this.frameDiameter,
                                                            this.innerDiameter,
                                                            this.numSlots,
                                                            this.slotThickness,
                                                            originPt,
                                                            zVector
                                                           );

                profile.AddRange(profileGeom.Create3DElements());

                // Create stem part
                originPt = DPoint3d.FromXYZ(0, 0, 0);

                // The stem runs from the port at the origin for length along the fitting axis.
                GrilleCylinderEnd stemGeom = new GrilleCylinderEnd( this.mainDiameter,
                                                                    this.frameDiameter,
                                                                    this.length,
                                                                    DVector3d.Zero,
                                                                    originPt,
                                                                    zVector,
                                                                    0
                                                                   );

                profile.AddRange(stemGeom.Create3DElements());


                }
            catch (Exception) {}


            // A profile partly built before an exception still gets Works symbology.
            if (profile != null)
                SetTypeAndSymbology(ref profile, (BMdGraphicsType.Works));

            return profile;
            }

        /// <summary>
        /// Create 3d element for the center line
        /// </summary>
        /// <returns></returns>
        private List<ElementHolder> createCenterLine()
            {
            List<ElementHolder> lines = new List<ElementHolder>();

            // Add model line representing center-line
            DPoint3d endPoint = base._ports[0].Location;
            // The center line runs from the port along +X by length, matching the stem.
            endPoint.X = endPoint.X + this.length;

            lines.Add(_app.CreateLineElement(_ports[0].Location, endPoint));

            if (lines != null)
                {
                SetTypeAndSymbology(ref lines, BMdGraphicsType.CenterLine);
                }

            return lines;
            }

        #endregion


        #region Public Methods

        /// <summary>
        /// Create 3D representation
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            // _elements is replaced on every call, so nothing from an earlier call is kept.
            this._elements = new List<ElementHolder>();

            try
                {
                Setup();

                // 3D Geometry
                List<ElementHolder> shape3d = create3DProfile();
                if (shape3d != null)
                    this._elements.AddRange(shape3d);

                // Insulation profile
                if (_insulationThickness > 0.001)
                    _elements.AddRange(CreateInsulation());

                // Create the end preps
                _elements.AddRange(CreateHvacEndPreps());

                // Center line
                _elements.AddRange(createCenterLine());
                }
            catch (Exception)
                {}
            return _elements;
            } // Method Create3DElements

        
        /// <summary>
        /// Settup the ports and place points for the component (and preps if tracked)
        /// </summary>
        public override void Setup()
            {
            // base.Setup must run before setFittingDefaults, and the defaults before the port
            // update, because the port diameter uses mainDiameter. Port ID 1 must exist as a
            // RoundGasPort. If it does not, the dereference below throws, and Create3DElements
            // returns an empty list.
            base.Setup();
            setFittingDefaults();

            // Grab ports by ID as they may get re-ordered
            this.mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as RoundGasPort;

            // Update main port
            mainPort.Location = DPoint3d.FromXYZ(0,0,0);
            mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
            mainPort.Diameter = this.mainDiameter;

            // Clearing first keeps repeated Setup calls from stacking duplicate placement points.
            this._placementPoints.Clear();

            // Add Placement Point (main)
            PlacementPoint pp = new PlacementPoint(mainPort);
            pp.IsPort = true;
            this._placementPoints.Add(pp);

            return;
            }
        
        /// <summary>
        /// Create insulation
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
            {
            // This always returns an empty list, so an insulation thickness adds no geometry to
            // this fitting.
            List<ElementHolder> insulationProfile = new List<ElementHolder>();

            // Currently, insulation may be done through prefs, but will look wrong

            return insulationProfile;
            } // Method CreateInsulation

        #endregion
        } // Class HvacRoundStarGrilleEnd

    #endregion


    #region STAR GRILLE SIDE
    // ***************************
    //    Round Star Grille Side
    // ***************************

    /// <summary>
    /// Cylinder equipment object allowing spigot connection
    /// </summary>
    public class HvacRoundStarGrilleSide : HvacComponent
        {
        /// <summary>
        /// This is a side-branch grille with two ports, both on a fixed plain end prep of zero
        /// length and size. Setup finds them by IDs 1 and 2.
        /// </summary>
        public HvacRoundStarGrilleSide()
            {
            // Main port
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";         // Cannot insulate the root end, cannot weld into main
            mainPort.EndPreparationLength = 0.0;
            mainPort.EndPreparationSize = 0.0;
            mainPort.isFixedEndprep = true; // Restriction to say that you cannot change the endprep using the following command

            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            runPort.EndPreparation = "HVAC_PLAIN_END";         // Cannot insulate the root end, cannot weld into main
            runPort.EndPreparationLength = 0.0;
            runPort.EndPreparationSize = 0.0;
            runPort.isFixedEndprep = true; // Restriction to say that you cannot change the endprep using the following command

            _ports.Add(mainPort);
            _ports.Add(runPort);
            }

        #region Private variable/methods

        private double mainDiameter;
        private double innerDiameter;
        private double length;
        private double frameDiameter;
        private double slotThickness;
        private int numSlots;
        
        private RoundGasPort mainPort;
        private RoundGasPort runPort;

        /// <summary>
        /// Define all default values
        /// </summary>
        private void setFittingDefaults()
            {
            // Basic Properties
            mainDiameter = GetPropertyAsDouble("MAIN_DIAMETER", true);
            length = GetPropertyAsDouble("LENGTH", true);
            frameDiameter = GetPropertyAsDouble("FRAME_DIAMETER", true);
            innerDiameter = GetPropertyAsDouble("INNER_DIAMETER", true);
            slotThickness = GetPropertyAsDouble("SLOT_THICKNESS", true);
            numSlots = GetPropertyAsInt("NUMBER_OF_SLOTS", true);

            // Face diameter is the frame diameter - used in schedule
            SetPropertyAsDouble("FACE_DIAMETER", mainDiameter, true);

            // If frame diameter larger than main diameter
            if (frameDiameter > mainDiameter)
                {
                // Set equal to each other
                frameDiameter = mainDiameter;
                // And set to BMO
                SetPropertyAsDouble("FRAME_DIAMETER", frameDiameter, true);
                }

            // Check dimensional constraints
            if (slotThickness < HvacUtil.GetGrilleMinValue(1.0))
                slotThickness = HvacUtil.GetGrilleMinValue(1.0);

            // Check dimensional constraints
            if (frameDiameter > mainDiameter)
                {
                frameDiameter = 0.9 * mainDiameter;
                SetPropertyAsDouble("FRAME_DIAMETER", frameDiameter, true);
                }
            if (frameDiameter < HvacUtil.GetGrilleMinValue(90.0))
                frameDiameter = HvacUtil.GetGrilleMinValue(90.0);

            // Inner diameter less than .5 width of the frame
            if (innerDiameter > 0.5 * frameDiameter)
                innerDiameter = 0.5 * frameDiameter;

            // Inner diameter less than min value
            if (innerDiameter < HvacUtil.GetGrilleMinValue(10.0))
                innerDiameter = HvacUtil.GetGrilleMinValue(10.0);

            return;
            }

        /// <summary>
        /// Create the 3d profile for the fitting
        /// </summary>
        /// <returns>List of elements that make up 3d profile</returns>
        private List<ElementHolder> create3DProfile()
            {
            List<ElementHolder> profile = new List<ElementHolder>();

            // Don't create anything if diameter is practically zero
            if (this.mainDiameter <= 0.0001)
                return profile;

            try
                {
                DPoint3d originPt;
                DVector3d zVector;

                // The cylinder body spans from the origin for length + mainDiameter/2. That is the
                // same distance as the run port and the star face, so the three line up.
                originPt = DPoint3d.Zero;
                zVector = DVector3d.FromXYZ(-1, 0, 0);
                DVector3d yVector = DVector3d.FromXYZ(1, 0, 0);

                // Create Hvac part
                GrilleCylinderSide hvacGeom = new GrilleCylinderSide(this.mainDiameter,
                                                                     this.frameDiameter,
                                                                     this.length + this.mainDiameter/2,
                                                                     DVector3d.Zero,
                                                                     originPt,
                                                                     zVector,
                                                                     0
                                                                    );

                profile.AddRange(hvacGeom.Create3DElements());
                                

                // Create profile part
                // Direction of the end
                zVector = DVector3d.FromXYZ(0, -1, 0);
                // Equipment face - This is where the face end is placed relative to the ports
                originPt = DPoint3d.FromXYZ(0, length + this.mainDiameter/2, 0);

                // The face sits at y = length + mainDiameter/2 and faces back toward the origin
                // along -Y. For example, length 100 with main 200 puts it at y = 200.
                DrawRoundCoverStar profileGeom = new DrawRoundCoverStar(
                                                            this.mainDiameter,
                                                            this.frameDiameter,
                                                            this.innerDiameter,
                                                            this.numSlots,
                                                            this.slotThickness,
                                                            originPt,
                                                            zVector);

                profile.AddRange(profileGeom.Create3DElements());
                
                }
            catch (Exception) {}


            if (profile != null)
                SetTypeAndSymbology(ref profile, (BMdGraphicsType.Works));

            return profile;
            }

        /// <summary>
        /// Create 3d element for the center line
        /// </summary>
        /// <returns></returns>
        private List<ElementHolder> createCenterLine()
            {
            List<ElementHolder> lines = new List<ElementHolder>();

            // Add model line representing center-line
            DPoint3d endPoint = base._ports[0].Location;
            // This matches the run port offset, so the center line ends exactly at the run port.
            endPoint.Y = endPoint.Y + length + this.mainDiameter/2;

            lines.Add(_app.CreateLineElement(_ports[0].Location, endPoint));

            if (lines != null)
                {
                SetTypeAndSymbology(ref lines, BMdGraphicsType.CenterLine);
                }

            return lines;
            }
            
        #endregion


        #region Public Methods

        /// <summary>
        /// Create 3D representation
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            this._elements = new List<ElementHolder>();

            try
                {
                Setup();

                // 3D Geometry
                List<ElementHolder> shape3d = create3DProfile();
                if (shape3d != null)
                    this._elements.AddRange(shape3d);

                // Insulation profile
                if (_insulationThickness > 0.001)
                    _elements.AddRange(CreateInsulation());

                // Create the end preps
                _elements.AddRange(CreateHvacEndPreps());

                // Center line
                _elements.AddRange(createCenterLine());
                }
            catch (Exception) {}
            return _elements;
            } // Method Create3DElements
        public override void Setup()
            {
            base.Setup();
            setFittingDefaults();

            // Grab ports by ID as they may get re-ordered
            this.mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as RoundGasPort;
            // Missing ports give null, and the null checks below leave that port untouched.
            this.runPort = BMEndPrepHelper.GetPortByID(_ports, 2) as RoundGasPort;

            // Update main port
            if (null != mainPort)
                {
                mainPort.Location = DPoint3d.FromXYZ(0,0,0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                mainPort.Diameter = this.mainDiameter;
                // The fixed end prep is reasserted on every Setup, whatever was set since
                // construction.
                mainPort.isFixedEndprep = true;
                }
            
            // Update run port
            if (null != runPort)
                {
                // The run port sits at the face, opposite the main port. For example, length 100
                // with main 200 gives y = 200.
                runPort.Location = DPoint3d.FromXYZ(0, length + this.mainDiameter/2, 0);
                runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                runPort.Diameter = this.mainDiameter;
                runPort.isFixedEndprep = true;
                }
            
            // Placement points follow _ports list order, not ID order. The foreach casts every
            // port to RoundGasPort, so a port of any other type throws there.
            _placementPoints.Clear();

            // Add Placement Point
            foreach( RoundGasPort port in this._ports)
                {
                PlacementPoint pp = new PlacementPoint(port);
                pp.IsPort = true;
                _placementPoints.Add(pp);
                }

            return;
            }
        
        public override List<ElementHolder> CreateInsulation()
            {
            List<ElementHolder> insulationProfile = new List<ElementHolder>();

            // Currently, insulation may be done through prefs, but will look wrong

            return insulationProfile;
            } // Method CreateInsulation
        #endregion
        } // Class HvacRoundStarGrilleSide
    #endregion
    } // Namespace HVAC Components
