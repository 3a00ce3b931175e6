using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Class defining the ECClass to create a standard rectangular side Grill using rectangular slots
    /// </summary>
    public class HvacRectangularSlotGrilleSide : HvacComponent
    {
        /// <summary>
        /// Setup geometric variables
        /// </summary>
        #region Member Data

        private double
            mainWidth, // Width of main port (x dimension)
            mainHeight, // Height of main port (y dimension)
            widthOffset,
            ductWidth,
            ductHeight,
            length, // Length of fitting (along z dimension)
            mainPortOffset,
            frameWidth, // Width of frame piece
            stripThickness, // Strip thickness
            insideWidth, // The inside width dimension of the main frame
            insideHeight, // The inside height dimension of the main frame
            frameHeight, // Height of frame piece
            frameSideOffset, // Offset of fame piece on the sides
            frameTopOffset; // Offset of fame piece on the top
            
        private int
            numStrips; // Number of frame strips

        private string
            connectionType; // Connections Type Flanges_Out, Flange_In, Flush 

        /// <summary>
        /// Two rectangular ports: MAIN_PORT (ID 1) at the origin and RUN_PORT (ID 2) at the far end
        /// of the grille.
        /// </summary>
        private RectangularGasPort mainPort = null, runPort = null;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public HvacRectangularSlotGrilleSide()
        {
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            // Flange end prep with zero length and size, marked fixed; Setup sets isFixedEndprep
            // again on each call.
            mainPort.EndPreparation = "HVAC_FLANGE_END";
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;
            mainPort.isFixedEndprep = true;

            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            runPort.EndPreparation = "HVAC_FLANGE_END";
            runPort.EndPreparationLength = 0;
            runPort.EndPreparationSize = 0;
            runPort.isFixedEndprep = true;

            _ports.Add(mainPort);
            _ports.Add(runPort);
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
            widthOffset = GetPropertyAsDouble("WIDTH_OFFSET", true);
            connectionType = GetPropertyAsString("CONNECTION_TYPE", true);
            // Duct size comes from BOX_WIDTH and BOX_DEPTH and is only used to derive
            // mainPortOffset.
            ductWidth = GetPropertyAsDouble("BOX_WIDTH", true);
            ductHeight = GetPropertyAsDouble("BOX_DEPTH", true);
         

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

            // Offset of the main port from the duct centre
            if (widthOffset == 1)
            {
                mainPortOffset = ductWidth / 2;
            }
            else
            {
                mainPortOffset = ductHeight / 2;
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
                // Create standard rect 2 side cube (frame) 
                DPoint3d origin = DPoint3d.Zero;
                DVector3d vec = DVector3d.FromXYZ(-1, 0, 0);  // Cross section placed on XY plane
                DVector3d normal = DVector3d.FromXYZ(0, 0, 1);
                // Build the main (ends) of the fitting 
                GrilleCubeSide rightSideCube = new GrilleCubeSide(mainWidth, mainHeight, mainPortOffset, frameWidth, frameHeight, length, DVector3d.Zero, origin, vec, 0);
                profile3d.AddRange(rightSideCube.Create3DElements());

                // Create strips
                vec = DVector3d.FromXYZ(0, -1, 0);  // Cross section placed on Right Side    
                // Slots sit at y = length + mainPortOffset, the same point as the run port, so the
                // grille face lies at the far end.
                origin = DPoint3d.FromXYZ(0, length + mainPortOffset, 0);
                DrawRectCoverRectSlots rightSide3DSlots = new DrawRectCoverRectSlots(mainWidth, mainHeight, insideWidth, insideHeight, numStrips, stripThickness, origin, vec);
                profile3d.AddRange(rightSide3DSlots.Create3DElements());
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
            DPoint3d endPoint = _ports[0].Location;
            // Ends at the run port location: the main port at the origin plus length +
            // mainPortOffset along +Y.
            endPoint.Y += length + mainPortOffset;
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
            // Ports are looked up by ID; a missing ID gives null, and that port is skipped below.
            mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as RectangularGasPort;
            runPort = BMEndPrepHelper.GetPortByID(_ports, 2) as RectangularGasPort;

            if (mainPort != null)
            {                
                
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 1, 0);
                // Main port faces -Y and run port faces +Y, so the two sit at opposite ends of the
                // Y span.
                mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);        
                mainPort.Width = mainWidth;
                mainPort.Height = mainHeight;
                mainPort.isFixedEndprep = true;
            }
            if (runPort != null)
            {            

                // Example: length 100 and mainPortOffset 300 put the run port at y = 400.
                runPort.Location = DPoint3d.FromXYZ(0, length+mainPortOffset, 0);
                runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                runPort.Width = mainWidth;
                runPort.Height = mainHeight;
                runPort.isFixedEndprep = true;
            }

            // Only base class ports allowed into placement points.
            _placementPoints.Clear();
            // The loop variable type requires every entry in _ports to be a RectangularGasPort;
            // the constructor adds only those.
            foreach (RectangularGasPort gp in _ports)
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
