using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Class defining the ECClass to create a standard rectangular End Grill using rectangular slots
    /// </summary>
    public class HvacRectangularSlotGrilleEnd : HvacComponent
    {
        /// <summary>
        /// Setup geometric variables
        /// </summary>
        #region Member Data

        private double
            mainWidth, // Width of main port (x dimension)
            mainHeight, // Height of main port (y dimension)
            length, // Length of fitting (along z dimension)
            frameWidth, // Width of frame piece
            stripThickness, // Strip thickness
            insideWidth, // The inside width dimension of the main frame
            insideHeight, // The inside height dimension of the main frame
            frameHeight, // Height of frame piece
            frameSideOffset, // Offset of fame piece on the sides
            frameTopOffset, // Offset of fame piece on the top
            connectionDiameter, //Connection diameter for HVAC ROUND end Preparation
            connectionLength; // Connection length for HVAC ROUND and RECT end Preparation

        /// <summary>
        /// Number of slot strips, passed straight to DrawRectCoverRectSlots.
        /// </summary>
        private int
            numStrips; // Number of frame strips

        private string
            connectionProfile, // Connection Profile used by Connections 
            connectionType; // Connections Type Flanges_Out, Flange_In, Flush 

        /// <summary>
        /// After Setup exactly one of these two ports is non-null, chosen by CONNECTION_PROFILE;
        /// create3DProfile tests mainPort_round to decide whether to draw the round collar.
        /// </summary>
        private RectangularGasPort mainPort_rect = null;
        private RoundGasPort mainPort_round = null;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public HvacRectangularSlotGrilleEnd()
        {
            mainPort_round = null;
            // Starts as a rectangular port with ID 1; Setup may swap it for a round port once
            // CONNECTION_PROFILE is known.
            mainPort_rect = new RectangularGasPort();
            mainPort_rect.ID = 1;
            mainPort_rect.Name = "MAIN_PORT";
            _ports.Add(mainPort_rect);
         }
        #region Member Functions
        /// <summary>
        /// Set default dimensions
        /// </summary>
        private void setFittingDefaults()
        {
            // get ECPropeties.
            mainWidth = GetPropertyAsDouble("MAIN_WIDTH", true);
            mainHeight = GetPropertyAsDouble("MAIN_HEIGHT", true);
            length = GetPropertyAsDouble("LENGTH", true);
            frameWidth = GetPropertyAsDouble("FRAME_WIDTH", true);
            stripThickness = GetPropertyAsDouble("STRIP_THICKNESS", true);
            numStrips = GetPropertyAsInt("NUMBER_OF_STRIPS", true);
            connectionDiameter = GetPropertyAsDouble("CONNECTION_DIAMETER", true);
            // The diameter is clamped to the smaller side only when it exceeds both sides, e.g.
            // width 400, height 300, diameter 500 gives 300; a diameter larger than just one side
            // is kept.
            if (connectionDiameter > mainHeight && connectionDiameter > mainWidth)
            {
                connectionDiameter = (mainWidth - mainHeight) >= 0 ? mainHeight : mainWidth;
            }        
            connectionLength = GetPropertyAsDouble("CONNECTION_LENGTH", true);
            connectionProfile = GetPropertyAsString("CONNECTION_PROFILE", true);
            connectionType = GetPropertyAsString("CONNECTION_TYPE", true);
            if (connectionProfile.Equals("RECTANGULAR"))
            {
                // A rectangular profile has no round collar, so both are zeroed; the slots then
                // start at x = length.
                connectionLength = connectionDiameter = 0;
            }
            SetPropertyAsDouble("BOX_WIDTH", mainWidth, true);
            SetPropertyAsDouble("BOX_DEPTH", mainHeight, true);

            // if (Main port frame sits inside round connection), set frame piece offsets 
            // if (Main port frame sits outside round connection) set frame piece offsets  
            frameSideOffset = frameWidth;
            // Offsets are taken from the FRAME_WIDTH property here, before frameWidth is
            // overwritten below with the derived frame size.
            frameTopOffset = frameWidth;

            // flush connections are treated as a special case
            if (connectionType == "FLUSH")
            {
                // Both the stored LENGTH property and the local field are set, so the saved object
                // and the geometry agree on the near-zero depth.
                _bmECObject.SetDoubleValue("LENGTH", 0.001);
                length = 0.001;
            }

            if ((connectionType == "FLANGE_IN" || connectionType == "FLUSH"))
            {
                // Frame shrinks by one offset per side: width 400 with FRAME_WIDTH 25 gives 350.
                // For types other than these three, frameWidth stays the raw FRAME_WIDTH and
                // frameHeight keeps its previous value.
                frameWidth = mainWidth - (2 * frameSideOffset);
                frameHeight = mainHeight - (2 * frameTopOffset);
            }
            else if (connectionType == "FLANGE_OUT")
            {
                // Frame grows by one offset per side: width 400 with FRAME_WIDTH 25 gives 450.
                frameWidth = mainWidth + (2 * frameSideOffset);
                frameHeight = mainHeight + (2 * frameTopOffset);
            }

            if (stripThickness < HvacUtil.GetGrilleMinValue(1))
            {
                stripThickness = HvacUtil.GetGrilleMinValue(1);
            }

            // With FLANGE_OUT the slot area is the full port size; otherwise it is the reduced
            // frame opening.
            if (connectionType == "FLANGE_OUT")
            {
                insideWidth = mainWidth;
                insideHeight = mainHeight;
            }
            else
            {
                insideWidth = frameWidth;
                insideHeight = frameHeight;
            }
            // Floors both opening sizes, which also covers a frame subtraction that reached zero
            // or went negative on small ports.
            if (insideWidth < HvacUtil.GetGrilleMinValue(90))
            {
                insideWidth = HvacUtil.GetGrilleMinValue(90);
            }
            if (insideHeight < HvacUtil.GetGrilleMinValue(90))
            {
                insideHeight = HvacUtil.GetGrilleMinValue(90);
            }

        }

        /// <summary>
        /// Create fitting/ main part geometry
        /// </summary>    
        /// <returns>ElementHolder</returns>
        private List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> profile3d = new List<ElementHolder>();

            try
            {
                // Create standard rect or round 4 side cube
                DPoint3d origin = DPoint3d.Zero;
                DVector3d vec = DVector3d.Zero;
                // Build the main (ends) of the fitting 
                GrilleCubeEnd rightSideCube = new GrilleCubeEnd(mainWidth, mainHeight, frameWidth, frameHeight, length, DVector3d.Zero, origin, vec, 0, connectionDiameter, connectionLength);
                profile3d.AddRange(rightSideCube.Create3DElements());

                // Fit rectangular grill strips into main cube   
                origin = DPoint3d.FromXYZ(length + connectionLength, 0, 0);
                // Slots sit at x = length + connectionLength, past the round collar; for a
                // rectangular profile that is just length.
                DrawRectCoverRectSlots rightSide3DSlots = new DrawRectCoverRectSlots(mainWidth, mainHeight, insideWidth, insideHeight, numStrips, stripThickness, origin, vec);
                profile3d.AddRange(rightSide3DSlots.Create3DElements());

                // Create cylinder for center of grill, which will be a hole
                if (null != mainPort_round)
                {
                    // Round collar only: a cylinder from the origin along +X with the connection
                    // diameter and length.
                    vec = DVector3d.FromXYZ(1, 0, 0);
                    origin = DPoint3d.Zero;
                    Cylinder cylinder = new Cylinder(connectionDiameter, connectionDiameter, connectionLength, DVector3d.Zero, origin, vec, 0);
                    profile3d.AddRange(cylinder.Create3DElements());
                }
            }
            catch (Exception)
            {
            }
            // Set symbology
            if (null != profile3d)
                SetTypeAndSymbology(ref profile3d, BMdGraphicsType.Profile);

            return profile3d;
        }

        /// <summary>
        /// Create the centerline for the fitting, will automatically create both centerline lines, if needed
        /// </summary>    
        /// <returns>ElementHolder</returns>
        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> centerlines = new List<ElementHolder>();
            // Runs from the main port along +X by length only; connectionLength is not added.
            DPoint3d endPoint = _ports[0].Location;
            endPoint.X += length;
            centerlines.Add(_app.CreateLineElement(_ports[0].Location, endPoint));

            // Set symbology
            if (null != centerlines)
                SetTypeAndSymbology(ref centerlines, BMdGraphicsType.Centerline);

            return centerlines;
        }

        /// <summary>
        /// <para>Create 3D Elements.</para>
        /// <para>Creates a list of ElementHolder that represent the 3D graphics for this manipulator, 
        /// such as physical geometry, end caps, labels, and other various information.</para>
        /// </summary>
        /// <returns>List&lt;ElementHolder&gt; representing 3D graphics.</returns>
        public override List<ElementHolder> Create3DElements()
        {
            _elements = new List<ElementHolder>();
          
            try
            {
                // Setup must run first: it reads the properties and places the ports that the
                // profile and centerline use.
                Setup();
                // Create the fitting's insides/geometry
                List<ElementHolder> profile3d = create3DProfile();
                if (profile3d != null)
                    _elements.AddRange(profile3d);

                // Create insulation for the main part
                if (_insulationThickness > .001)
                {
                    _elements.AddRange(CreateInsulation());
                }

                //Create connections or caps
                _elements.AddRange(CreateHvacEndPreps());

                // Create Centerlines, if requested
                if (_addcenterline)
                {
                    _elements.AddRange(createCenterLine());
                }
            }
            catch (Exception)
            {
            }
            return _elements;
        }

        /// <summary>
        /// Overloaded version of base Setup. This function is used to set up
        // the priorities for the products
        // resize the dimensions based on end caps etc.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            setFittingDefaults();
                            
             // A profile other than RECTANGULAR or ROUND leaves whichever port the previous call
             // chose.
             if(connectionProfile.Equals("RECTANGULAR"))
             {
                // Reuses the existing ID 1 port when it is rectangular; if the list holds a round
                // port from an earlier ROUND setup, the cast yields null and a new port is made.
                mainPort_rect = BMEndPrepHelper.GetPortByID(_ports, 1) as RectangularGasPort;
                if (mainPort_rect == null)
                    mainPort_rect = new RectangularGasPort();
                mainPort_round = null;
             }
             else if (connectionProfile.Equals("ROUND"))
             {
                mainPort_round = new RoundGasPort();
                mainPort_rect = null;
            }

            if (mainPort_rect != null)
            {
                mainPort_rect.ID = 1;
                mainPort_rect.Name = "MAIN_PORT";
                mainPort_rect.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort_rect.Orientation = DVector3d.FromXYZ(0, 0, 1);
                // Port faces -X, away from the body, which is built along +X from the origin.
                mainPort_rect.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort_rect.Width = mainWidth;
                mainPort_rect.Height = mainHeight;
                // Replaces the first entry in place; the list always holds one port, since the
                // constructor adds it and the round branch re-adds one after clearing.
                _ports[0] = mainPort_rect;
                mainPort_round = null;
            }
            else if (mainPort_round != null)
            {
                mainPort_round.ID = 1;
                mainPort_round.Name = "MAIN_PORT";
                mainPort_round.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort_round.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort_round.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort_round.Diameter = connectionDiameter;
                // The whole list is replaced so that _ports[0] is the round port used by the
                // centerline.
                _ports.Clear();
                _ports.Add(mainPort_round);
                mainPort_rect = null;
            }

            // Only base class ports allowed into placement points.
            _placementPoints.Clear();
            // Placement points are rebuilt on every Setup so they follow the port that was just
            // swapped in.
            foreach (GasPort gp in _ports)
            {
                PlacementPoint pp = new PlacementPoint(gp);
                pp.IsPort = true;
                _placementPoints.Add(pp);
            }
        }

        /// <summary>
        /// Create Linear insulation to the profile geometry of the fitting
        /// </summary>    
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            return elements;
        }
        #endregion
    }
}
