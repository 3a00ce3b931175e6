/*
 * Builds the 3D geometry and connection ports for a rectangular grille with round slots, placed
 * either on a duct end (one port) or on a duct side (two ports). In each class, Setup calls
 * setFittingDefaults, which reads the sizing properties and derives the frame size, inside size,
 * slot diameter and strip layout. Setup then positions the ports and rebuilds one placement point
 * per port. Create3DElements calls Setup before drawing, so the profile and center-line methods
 * always see refreshed fields. It then gathers the frame, the slotted cover, an optional round
 * collar, the end preps and an optional center line.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    using System;
    using System.Collections.Generic;

    using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Geometry;

    /// <summary>
    /// End view of Rectangular Grille with Round slots
    /// </summary>
    public class HvacRectangularRoundSlotGrilleEnd : HvacComponent
    {
        /// <summary>
        /// Nominal grille size from MAIN_WIDTH and MAIN_HEIGHT; used for the rectangular port, the
        /// cover, and as the base for the derived frame size.
        /// </summary>
        private double mainWidth;
        private double mainHeight;
        private double length = 0;
        /// <summary>
        /// Holds the raw FRAME_WIDTH border only until setFittingDefaults copies it into the
        /// offsets; after that it holds the frame's overall width.
        /// </summary>
        private double frameWidth = 0;
        /// <summary>
        /// Smaller of the clamped inside width and height; sizes the round slot pattern and the
        /// default strip thickness.
        /// </summary>
        private double frameDiameter = 0;
        private double stripThickness;
        private int numStrips;
        private double insideWidth;
        private double insideHeight;
        private double frameHeight;
        /// <summary>
        /// Copies of the raw border, kept so frameWidth can be overwritten while the border is
        /// still needed for both axes.
        /// </summary>
        private double frameSideOffset;
        private double frameTopOffset;
        /// <summary>
        /// Collar diameter and length, both forced to zero for a RECTANGULAR profile.
        /// </summary>
        private double connectionDiameter = 0;
        private double connectionLength = 0;
        private string connectionProfile;
        private string connectionType;
        /// <summary>
        /// After Setup only one of these two is non-null, chosen by CONNECTION_PROFILE.
        /// </summary>
        private RectangularGasPort mainPort_rect;
        private RoundGasPort mainPort_round;

        /// <summary>
        /// constructor for HvacRectangularRoundSlotGrilleEnd
        /// </summary>
        public HvacRectangularRoundSlotGrilleEnd()
        {
            // Registers a rectangular port with ID 1 up front, so _ports[0] exists when Setup
            // reuses or replaces it.
            this.mainPort_round = null;
            this.mainPort_rect = new RectangularGasPort();
            this.mainPort_rect.ID = 1;
            this.mainPort_rect.Name = "MAIN_PORT";
            this._ports.Add(this.mainPort_rect);
        }

        private void setFittingDefaults()
        {
            // Every input is re-read from the properties on each call. frameHeight is set only for
            // the FLANGE_IN, FLUSH and FLANGE_OUT branches; any other type leaves its earlier
            // value, which is zero on first use.
            this.mainWidth = (this.GetPropertyAsDouble("MAIN_WIDTH", true));
            this.mainHeight = (this.GetPropertyAsDouble("MAIN_HEIGHT", true));
            this.length = (this.GetPropertyAsDouble("LENGTH", true));
            this.frameWidth = (this.GetPropertyAsDouble("FRAME_WIDTH", true));
            this.stripThickness = (this.GetPropertyAsDouble("STRIP_THICKNESS", true));
            this.numStrips = (this.GetPropertyAsInt("NUMBER_OF_STRIPS", true));
            this.connectionDiameter = (this.GetPropertyAsDouble("CONNECTION_DIAMETER", true));
            // The collar is cut down to the smaller side only when it exceeds both sides. Example:
            // width 600, height 400, diameter 700 gives width minus height = 200, which is not
            // negative, so the diameter becomes 400. Width 300, height 500, diameter 600 gives
            // 300.
            if (this.connectionDiameter > this.mainHeight && this.connectionDiameter > this.mainWidth)
            {
                if ((this.mainWidth - this.mainHeight) >= 0)
                    this.connectionDiameter = this.mainHeight;
                else                    
                    this.connectionDiameter = this.mainWidth;
            }
            
            this.connectionLength = (this.GetPropertyAsDouble("CONNECTION_LENGTH", true));
            this.connectionProfile = (this.GetPropertyAsString("CONNECTION_PROFILE", true));
            this.connectionType = (this.GetPropertyAsString("CONNECTION_TYPE", true));
            // With a rectangular connection there is no collar, so the cover is later placed
            // directly at x = length.
            if (this.connectionProfile.Equals("RECTANGULAR"))
            {
                this.connectionLength = 0;
                this.connectionDiameter = 0;
            }

            // The box size written back is the main size, not the adjusted frame size.
            this.SetPropertyAsDouble("BOX_WIDTH", this.mainWidth, true);
            this.SetPropertyAsDouble("BOX_DEPTH", this.mainHeight, true);

            //calculate offsets
            this.frameSideOffset = this.frameWidth;
            this.frameTopOffset = this.frameWidth;

            //check Flush or not. If Flush, no port should generate
            if (this.connectionType == "FLUSH")
            {
                // LENGTH is written to the underlying object as well as to the field, so the
                // near-zero length persists on the element.
                this._bmECObject.SetDoubleValue("LENGTH", 0.001);
                this.length = 0.001;
            }

            //adjust main size
            if (this.connectionType == "FLANGE_IN" || this.connectionType == "FLUSH") //Inner  //Flush
            {
                //outer boundary
                this.frameWidth = this.mainWidth - 2 * this.frameSideOffset;
                // The frame shrinks inward by the border on each side. Example: 600 x 400 with
                // border 25 gives a 550 x 350 frame.
                this.frameHeight = this.mainHeight - 2 * this.frameTopOffset;
            }
            else if(this.connectionType == "FLANGE_OUT") //outer
            {
                //X and Y axis both are larger
                this.frameWidth = this.mainWidth + 2 * this.frameSideOffset;
                // The frame grows outward by the border on each side. Example: 600 x 400 with
                // border 25 gives a 650 x 450 frame.
                this.frameHeight = this.mainHeight + 2 * this.frameTopOffset;
            }  

           //calculate the rest
            if (this.stripThickness < HvacUtil.GetGrilleMinValue(1))
                this.stripThickness = HvacUtil.GetGrilleMinValue(1);

            // The slots fill the main size for FLANGE_OUT and the computed frame size otherwise.
            if (this.connectionType == "FLANGE_OUT") //Outer
            {
                //outer boundary    Outer main shape width
                this.insideWidth = this.mainWidth;
                this.insideHeight = this.mainHeight;
            }
            else
            {
                // define inner boundary    inner main shape width
                this.insideWidth = this.frameWidth;
                this.insideHeight = this.frameHeight;
            }

            // Both inside dimensions are raised to at least the grille minimum returned for 90
            // before the slot diameter is taken from them.
            if (this.insideWidth < HvacUtil.GetGrilleMinValue(90))
                this.insideWidth = HvacUtil.GetGrilleMinValue(90);
            if (this.insideHeight < HvacUtil.GetGrilleMinValue(90))
                this.insideHeight = HvacUtil.GetGrilleMinValue(90);

            // Example: a 550 x 350 inside area gives a frame diameter of 350.
            if (this.insideWidth > this.insideHeight)
                this.frameDiameter = this.insideHeight;
            else
                this.frameDiameter = this.insideWidth;

            // This default applies only if the strip thickness is still zero after the minimum
            // clamp above. Example: frame diameter 350 gives 10 strips of 0.125 * 350 / 10 =
            // 4.375.
            if (this.numStrips == 0 && this.stripThickness == 0)
            {
                this.numStrips = 10;
                this.stripThickness = (.125 * frameDiameter) / this.numStrips;
            }
        }

        /// <summary>
        /// Draws the frame box, then the slotted cover beyond the frame and collar, then a collar
        /// cylinder when the port is round. An exception stops the sequence, and the elements
        /// gathered so far are returned.
        /// </summary>
        private List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();
            DPoint3d ctrStartLoc;
            DVector3d ctrNormal;

            try
            {
                // 1) the grille frame
                ctrStartLoc = DPoint3d.Zero;
                ctrNormal = DVector3d.Zero;
                // The frame sits at the origin and spans length along X, with the collar
                // dimensions passed in for its round end.
                GrilleCubeEnd grilleCube = new GrilleCubeEnd(this.mainWidth, this.mainHeight, this.frameWidth, 
                   this.frameHeight, this.length, DVector3d.Zero, ctrStartLoc, ctrNormal, 0, this.connectionDiameter, this.connectionLength);
                ehList.AddRange(grilleCube.Create3DElements());

                // 2) the round holes through the end plate
                ctrStartLoc = DPoint3d.FromXYZ(this.length + this.connectionLength, 0, 0);
                // The cover starts where the frame and collar end. Example: length 50 and collar
                // length 30 put it at x = 80.
                DrawRectCoverRoundSlots drawCover = new DrawRectCoverRoundSlots(this.mainWidth, this.mainHeight,
                    this.frameDiameter, this.numStrips, this.stripThickness, ctrStartLoc, ctrNormal);
                ehList.AddRange(drawCover.Create3DElements());

                // 3) the port on the round end cap          
                if (this.mainPort_round != null)
                {                    
                    // The collar runs from the origin along +X for connectionLength with a
                    // constant diameter. It exists only when Setup chose a round port.
                    ctrNormal = DVector3d.FromXYZ(1, 0, 0);
                    ctrStartLoc = DPoint3d.Zero;
                    Cylinder cylinder = new Cylinder(this.connectionDiameter, this.connectionDiameter, this.connectionLength,
                        DVector3d.Zero, ctrStartLoc, ctrNormal, 0);
                    ehList.AddRange(cylinder.Create3DElements());
                }
            }
            catch (System.Exception)
            {                
            }

            // ehList is created at the start and never reassigned, so symbology is applied even
            // after a caught exception.
            if (ehList != null)
                this.SetTypeAndSymbology(ref ehList, BMdGraphicsType.PRIMARY);

            return ehList;
        }

        /// <summary>
        /// Draws one line from port 0's location, running length units along +X.
        /// </summary>
        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();

            DPoint3d endPoint = this._ports[0].Location;
            endPoint.X += this.length;
            ehList.Add(this._app.CreateLineElement(this._ports[0].Location, endPoint));

            if (ehList != null)
                this.SetTypeAndSymbology(ref ehList, BMdGraphicsType.CENTERLINE);

            return ehList;
        }

        /// <summary>
        /// _elements is rebuilt on every call. Setup must run first because the profile and center
        /// line use the fields and port location it sets. Any exception ends the build and returns
        /// what was collected.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            this._elements = new List<ElementHolder>();
            try
            {
                this.Setup();

                List<ElementHolder> ehList = this.create3DProfile();
                if (ehList != null)
                    this._elements.AddRange(ehList);

                // CreateInsulation here returns an empty list, so this step adds nothing whatever
                // the thickness.
                if (this._insulationThickness > .001)
                    this._elements.AddRange(this.CreateInsulation());

                this._elements.AddRange(this.CreateHvacEndPreps());

                // center lines
                if (this._addcenterline)
                    this._elements.AddRange(this.createCenterLine());
            }
            catch (System.Exception)
            {
            }

            return this._elements;
        }

        /// <summary>
        /// setup the fitting defaults and create the connections.
        /// </summary>
        public override void Setup()
        {
            // setFittingDefaults must run before the profile checks below, since it is what reads
            // connectionProfile.
            base.Setup();

            this.setFittingDefaults();

            // create connections
            if (this.connectionProfile.Equals("RECTANGULAR"))
            {
                // Reuses the existing port with ID 1 when it is rectangular; otherwise a new one
                // is created.
                this.mainPort_rect = (BMEndPrepHelper.GetPortByID(this._ports, 1) as RectangularGasPort) ?? new RectangularGasPort();
                this.mainPort_round = null;
            }
            else if (this.connectionProfile.Equals("ROUND"))
            {
                this.mainPort_round = new RoundGasPort();
                this.mainPort_rect = null;
            }

            // reset end port attributes
            if (this.mainPort_rect != null)
            {
                this.mainPort_rect.ID = 1;
                this.mainPort_rect.Name = "MAIN_PORT";
                this.mainPort_rect.Location = DPoint3d.FromXYZ(0, 0, 0);
                this.mainPort_rect.Orientation = DVector3d.FromXYZ(0, 0, 1);
                this.mainPort_rect.Direction = DVector3d.FromXYZ(-1, 0, 0);
                this.mainPort_rect.Width = this.mainWidth;
                this.mainPort_rect.Height = this.mainHeight;

                // Slot 0 is overwritten rather than appended, which relies on the constructor's
                // port still being in the list.
                this._ports[0] = this.mainPort_rect;
                this.mainPort_round = null;
            }
            else if (this.mainPort_round != null)
            {
                this.mainPort_round.ID = 1;
                this.mainPort_round.Name = "MAIN_PORT";
                this.mainPort_round.Location = DPoint3d.FromXYZ(0, 0, 0);
                this.mainPort_round.Orientation = DVector3d.FromXYZ(0, 0, 1);
                this.mainPort_round.Direction = DVector3d.FromXYZ(-1, 0, 0);
                this.mainPort_round.Diameter = this.connectionDiameter;

                // The list is emptied so the round port becomes the only port. A later RECTANGULAR
                // call then finds no rectangular port with ID 1 and creates a new one.
                this._ports.Clear();
                this._ports.Add(this.mainPort_round);
                this.mainPort_rect = null;
            }

            // setup the placement points
            this._placementPoints.Clear();
            PlacementPoint placePt;
            // Rebuilt from scratch each call, one port-flagged placement point per port.
            foreach (GasPort gPort in this._ports)
            {
                placePt = new PlacementPoint(gPort);
                placePt.IsPort = true;
                this._placementPoints.Add(placePt);
            }
        }

        /// <summary>
        /// creates insulation along the end preps by overriding C# base implementation
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> CreateInsulation()
        {
            // Returns an empty list, so no insulation geometry is produced for this component.
            List<ElementHolder> ehList = new List<ElementHolder>();

            return ehList;
        }

    }

    /// <summary>
    /// Side view of Rectangular Grille with Round slots
    /// </summary>
    public class HvacRectangularRoundSlotGrilleSide : HvacComponent
    {
        private double mainWidth;
        private double mainHeight;
        /// <summary>
        /// A value of exactly 1 measures the port offset from the box width; any other value uses
        /// the box depth.
        /// </summary>
        private double widthOffset;
        private double ductHeight;
        private double ductWidth;
        private double length = 0;
        private double frameWidth;
        private double frameDiameter = 0;
        private double stripThickness;
        private int numStrips;
        private string connectionType;
        private double insideWidth;
        private double insideHeight;
        private double frameHeight;
        /// <summary>
        /// Half the box width or depth; shifts the run port and the cover along Y.
        /// </summary>
        private double mainPortOffset;
        private double frameSideOffset;
        private double frameTopOffset;

        private RectangularGasPort mainPort;
        private RectangularGasPort runPort;

        public HvacRectangularRoundSlotGrilleSide()
            : base()
        {
            // Both ports get a fixed flange end prep with zero length and size. They are added in
            // ID order, so main is _ports[0] and run is _ports[1].
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_FLANGE_END";   // "HVAC_FLANGE_END" or "HVAC_BUTT_END"
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;
            mainPort.isFixedEndprep = true;

            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            runPort.EndPreparation = "HVAC_FLANGE_END";   // "HVAC_FLANGE_END" or "HVAC_BUTT_END"
            runPort.EndPreparationLength = 0;
            runPort.EndPreparationSize = 0;
            runPort.isFixedEndprep = true;

            this._ports.Add(mainPort);
            this._ports.Add(runPort);
        }

        private void setFittingDefaults()
        {
            // Follows the same frame, inside-size and strip rules as the end view. This view has
            // no collar, but it also reads the box size to locate the top port.
            this.mainWidth = (this.GetPropertyAsDouble("MAIN_WIDTH", true));
            this.mainHeight = (this.GetPropertyAsDouble("MAIN_HEIGHT", true));
            this.length = (this.GetPropertyAsDouble("LENGTH", true));
            this.frameWidth = (this.GetPropertyAsDouble("FRAME_WIDTH", true));
            this.stripThickness = (this.GetPropertyAsDouble("STRIP_THICKNESS", true));
            this.numStrips = (this.GetPropertyAsInt("NUMBER_OF_STRIPS", true));
            this.widthOffset = (this.GetPropertyAsDouble("WIDTH_OFFSET", true));
            this.connectionType = (this.GetPropertyAsString("CONNECTION_TYPE", true));
            this.ductWidth = (this.GetPropertyAsDouble("BOX_WIDTH", true));
            this.ductHeight = (this.GetPropertyAsDouble("BOX_DEPTH", true));

            this.frameSideOffset = this.frameWidth;
            this.frameTopOffset = this.frameWidth;
           
           //check Flush or not. If Flush, no port should generate
            if (this.connectionType == "FLUSH")
            {
                // LENGTH is written to the underlying object as well as to the field, so the
                // near-zero length persists on the element.
                this._bmECObject.SetDoubleValue("LENGTH", 0.001);
                this.length = 0.001;
            }

            //adjust main size
            if (this.connectionType == "FLANGE_IN" || this.connectionType == "FLUSH") //Inner  //Flush
            {
                //outer boundary
                this.frameWidth = this.mainWidth - 2 * this.frameSideOffset;
                // Example: 600 x 400 with border 25 gives a 550 x 350 frame.
                this.frameHeight = this.mainHeight - 2 * this.frameTopOffset;
            }
            else if (this.connectionType == "FLANGE_OUT") //outer
            {
                //X and Y axis both are larger
                 this.frameWidth = this.mainWidth + 2 * this.frameSideOffset;
                 this.frameHeight = this.mainHeight + 2 * this.frameTopOffset;
            }  
            
            // alignment of ports for placement
            if (this.widthOffset == 1)      // it is on the outer width
            {
                // Example: BOX_WIDTH 800 with widthOffset 1 gives an offset of 400. With length
                // 50, the run port and cover then sit at y = 450.
                this.mainPortOffset = this.ductWidth / 2;
            }
            else                          // it is on the outer height
            {
                this.mainPortOffset = this.ductHeight / 2;
            }

            // calculate the rest
            if (this.stripThickness < HvacUtil.GetGrilleMinValue(1))
                this.stripThickness = HvacUtil.GetGrilleMinValue(1);

            if (this.connectionType == "FLANGE_OUT") //Outer
            {
                //outer boundary    Outer main shape width
                this.insideWidth = this.mainWidth;
                this.insideHeight = this.mainHeight;
            }
            else
            {
                // define inner boundary    inner main shape width
                this.insideWidth = this.frameWidth;
                this.insideHeight = this.frameHeight;
            }

            if (this.insideWidth < HvacUtil.GetGrilleMinValue(90))
                this.insideWidth = HvacUtil.GetGrilleMinValue(90);
            if (this.insideHeight < HvacUtil.GetGrilleMinValue(90))
                this.insideHeight = HvacUtil.GetGrilleMinValue(90);

            if (this.insideWidth > this.insideHeight)
                this.frameDiameter = this.insideHeight;
            else
                this.frameDiameter = this.insideWidth;

            // Applies only if the thickness is still zero after the minimum clamp. Example: frame
            // diameter 350 gives 10 strips of 4.375.
            if (this.numStrips == 0 && this.stripThickness == 0)
            {
                this.numStrips = 10;
                this.stripThickness = (.125 * this.frameDiameter) / this.numStrips;
            }
        }

        /// <summary>
        /// Draws the side frame box at the origin, then the slotted cover at the run port's
        /// position facing −Y. An exception returns the elements gathered so far.
        /// </summary>
        private List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();
            DPoint3d ctrStartLoc;
            DVector3d ctrNormal;

            DVector3d topNormal = DVector3d.FromXYZ(-1, 0, 0); 

            try
            {
                ctrStartLoc = DPoint3d.Zero;
                ctrNormal = DVector3d.Zero;
                // The port offset is passed so the box reaches from the main port up to the run
                // port.
                GrilleCubeSide grilleCube = new GrilleCubeSide(this.mainWidth, this.mainHeight, this.mainPortOffset, this.frameWidth, 
                    this.frameHeight, this.length, DVector3d.Zero, ctrStartLoc, topNormal, 0);
                ehList.AddRange(grilleCube.Create3DElements());

                ctrNormal = DVector3d.FromXYZ(0, -1, 0);
                // Matches the run port location set in Setup, so the cover caps the top opening.
                ctrStartLoc = DPoint3d.FromXYZ(0, this.length + this.mainPortOffset, 0);
                DrawRectCoverRoundSlots drawCover = new DrawRectCoverRoundSlots(this.mainWidth, this.mainHeight,
                    this.frameDiameter, this.numStrips, this.stripThickness, ctrStartLoc, ctrNormal);
                ehList.AddRange(drawCover.Create3DElements());
            }
            catch (System.Exception)
            {
            }

            if (ehList != null)
                this.SetTypeAndSymbology(ref ehList, BMdGraphicsType.PRIMARY);

            return ehList;
        }

        /// <summary>
        /// Starts at port 0, the main port at the origin, and runs length units along +X.
        /// </summary>
        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();

            DPoint3d endPoint = this._ports[0].Location;
            endPoint.X += this.length;
            ehList.Add(this._app.CreateLineElement(this._ports[0].Location, endPoint));

            if (ehList != null)
                this.SetTypeAndSymbology(ref ehList, BMdGraphicsType.CENTERLINE);

            return ehList;
        }

        /// <summary>
        /// _elements is rebuilt on every call after Setup refreshes fields and ports. Any exception
        /// ends the build and returns what was collected.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            this._elements = new List<ElementHolder>();
            try
            {
                this.Setup();

                List<ElementHolder> ehList = this.create3DProfile();
                if (ehList != null)
                    this._elements.AddRange(ehList);

                if (this._insulationThickness > .001)
                    this._elements.AddRange(this.CreateInsulation());

                this._elements.AddRange(this.CreateHvacEndPreps());

                // center lines
                if (this._addcenterline)
                    this._elements.AddRange(this.createCenterLine());
            }
            catch (System.Exception)
            {
            }

            return this._elements;
        }

        public override void Setup()
        {
            base.Setup();

            this.setFittingDefaults();

            // create connections
            this.mainPort = BMEndPrepHelper.GetPortByID(this._ports, 1) as RectangularGasPort;
            this.runPort = BMEndPrepHelper.GetPortByID(this._ports, 2) as RectangularGasPort;

            // reset end port attributes
            if (this.mainPort != null)              // the port on the left side
            {
                // The main port sits at the origin facing −Y.
                this.mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                this.mainPort.Orientation = DVector3d.FromXYZ(0, 1, 0);
                this.mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                this.mainPort.Width = this.mainWidth;
                this.mainPort.Height = this.mainHeight;
                this.mainPort.isFixedEndprep = true;
            }
            if (this.runPort != null)               // the port on the top side
            {
                // The run port sits length plus the offset along +Y and faces +Y, opposite the
                // main port.
                this.runPort.Location = DPoint3d.FromXYZ(0, this.length + this.mainPortOffset, 0);
                this.runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                this.runPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                this.runPort.Width = this.mainWidth;
                this.runPort.Height = this.mainHeight;
                this.runPort.isFixedEndprep = true;
            }

            // setup the placement points
            this._placementPoints.Clear();
            PlacementPoint placePt;
            // The typed loop casts each entry, so every port in the list must be a
            // RectangularGasPort.
            foreach (RectangularGasPort gPort in this._ports)
            {
                placePt = new PlacementPoint(gPort);
                placePt.IsPort = true;
                this._placementPoints.Add(placePt);
            }
        }

        /// <summary>
        /// creates insulation along the end preps by overriding C# base implementation
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> CreateInsulation()
        {
            // Returns an empty list, so no insulation geometry is produced for this component.
            List<ElementHolder> ehList = new List<ElementHolder>();

            return ehList;
        }
    }
}
