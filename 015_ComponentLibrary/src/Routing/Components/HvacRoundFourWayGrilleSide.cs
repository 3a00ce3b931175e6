/*
 * Builds a side-outlet round grille whose end is covered by a grid of horizontal and vertical
 * bars. A cylinder section runs along +Y from the main port to the run port, where
 * DrawRoundCoverFourWay draws the grid, and a centerline joins the two ports. Create3DElements
 * calls Setup first; Setup reads and clamps the properties in setFittingDefaults and then places
 * both ports. The drawing methods rely on the fields filled in that step. Failures while drawing
 * are caught, and the elements built so far are still returned.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Objects of this class describe hvac_round_four_way_grille_side fitting. 
    /// </summary>
    public class HvacRoundFourWayGrilleSide : HvacComponent
    {
        /// <summary>
        /// Used for both port diameters and FACE_DIAMETER, and as the basis for the offset, side
        /// and frame thickness.
        /// </summary>
        private double mainDiameter;
        /// <summary>
        /// Added to half of mainDiameter to place the run port and to size the cylinder and
        /// centerline.
        /// </summary>
        private double length;
        /// <summary>
        /// Capped at mainDiameter, with the capped value written back to FRAME_DIAMETER.
        /// </summary>
        private double frameDiameter;
        /// <summary>
        /// Raised to the grille minimum for 1.0 when too small, and the raised value is written
        /// back.
        /// </summary>
        private double barThickness;
        /// <summary>
        /// Passed as read, together with the vertical count, to DrawRoundCoverFourWay.
        /// </summary>
        private Int32 numHorizontalBars;
        private Int32 numVerticalBars;
        /// <summary>
        /// Starts at 5% of mainDiameter, is raised to the grille minimum for 1.0, then capped at
        /// half of side; the cap is applied last.
        /// </summary>
        private double frameThickness;
        /// <summary>
        /// Side of the square inscribed in the grille face; it feeds innerOffset and the frame
        /// thickness cap.
        /// </summary>
        private double side;
        /// <summary>
        /// Gap between the inscribed square and the diameter, passed to the bar grid.
        /// </summary>
        private double innerOffset;

        private RoundGasPort mainPort;
        private RoundGasPort runPort;

        //************************************************************************************************
        // Constructor
        //************************************************************************************************
        /// <summary>
        /// Constructor of the HvacRoundFourWayGrilleSide class. 
        /// </summary>
        public HvacRoundFourWayGrilleSide(): base()
        {
            //Create the ports/placement points
            this.mainPort = new RoundGasPort();
            // Setup looks this port up by ID 1.
            this.mainPort.ID = 1;
            this.mainPort.Name = "MAIN_PORT";
            this.mainPort.EndPreparation = "HVAC_PLAIN_END";
            this.mainPort.EndPreparationLength = 0.0;
            this.mainPort.EndPreparationSize = 0.0;
            this.mainPort.isFixedEndprep = true;

            this.runPort = new RoundGasPort();
            // Setup looks this port up by ID 2.
            this.runPort.ID = 2;
            this.runPort.Name = "RUN_PORT";
            this.runPort.EndPreparation = "HVAC_PLAIN_END";
            this.runPort.EndPreparationLength = 0.0;
            this.runPort.EndPreparationSize = 0.0;
            this.runPort.isFixedEndprep = true;

            // The main port is added first because createCenterLine starts from _ports[0].
            _ports.Add(this.mainPort);
            _ports.Add(this.runPort);

        }

        /// <summary>
        /// Main setup function.
        /// </summary>
        private void setFittingDefaults()
        {
            this.mainDiameter = this.GetPropertyAsDouble("MAIN_DIAMETER");
            this.length = this.GetPropertyAsDouble("LENGTH");
            this.frameDiameter = this.GetPropertyAsDouble("FRAME_DIAMETER");
            this.barThickness = this.GetPropertyAsDouble("BAR_THICKNESS");
            // Horizontal and vertical bar counts are read separately and are not range-checked.
            this.numHorizontalBars = this.GetPropertyAsInt("NUMBER_OF_HORIZONTAL_BARS");
            this.numVerticalBars = this.GetPropertyAsInt("NUMBER_OF_VERTICAL_BARS");

            //Set face diameter as main diameter setting the ECData value properly
            this.SetPropertyAsDouble("FACE_DIAMETER", this.mainDiameter);

            //Checks to make sure the input is properly set, and not overly large
            if( this.frameDiameter > this.mainDiameter )
            {
                this.frameDiameter = this.mainDiameter;
                this.SetPropertyAsDouble("FRAME_DIAMETER", this.frameDiameter);
            }

            if( this.barThickness < HvacUtil.GetGrilleMinValue(1.0 ) )
            {
                this.barThickness = HvacUtil.GetGrilleMinValue(1.0);
                // Unlike the bar grille fittings, the raised thickness is also stored back in
                // BAR_THICKNESS.
                this.SetPropertyAsDouble("BAR_THICKNESS", this.barThickness);
            }

            //Calculations for stuff
            double diagonal = Math.Sqrt( 2.0 );
            this.innerOffset = 0.05 * mainDiameter;
            // For diameter 200, this starts at 10.
            this.frameThickness = 0.05 * mainDiameter;
            // Side of a square whose diagonal is 90% of the diameter; for 200, 0.9 * 200 / 1.414 ≈
            // 127.3.
            this.side = 0.9* mainDiameter / diagonal;

            // Lower bound from the grille minimum for 100 / √2 ≈ 70.7.
            if( this.side < HvacUtil.GetGrilleMinValue(100.0/diagonal) )
            {
                this.side = HvacUtil.GetGrilleMinValue(100.0/diagonal);                
            }

            // side exceeds this only when the lower bound raised it; it is then capped at the
            // square inscribed in the full diameter, and the offset becomes zero.
            double tempSide = mainDiameter / diagonal;
            if( this.side > tempSide )
            {                
                this.side = tempSide;
                this.innerOffset = 0.0;                
            }
            else
            {
                // For diameter 200 and side 127.3, this gives 0.5 * (200 − 180) = 10.
                this.innerOffset = 0.5*( mainDiameter - this.side*diagonal);                            
            }

            // Raises the frame thickness to at least the grille minimum for 1.0.
            if( this.frameThickness < HvacUtil.GetGrilleMinValue( 1.0 ) )
            {
                this.frameThickness = HvacUtil.GetGrilleMinValue( 1.0 );
            }

            // Runs after the minimum check, so this cap takes precedence; for side 127.3 the frame
            // is at most 63.6.
            if( this.frameThickness > 0.5 * this.side )
            {
                this.frameThickness = 0.5 * this.side;
            }

        }

         /// <summary>
        /// Function for creating the 3D profile of the component.
        /// </summary>
        /// <returns></returns>
        private List<ElementHolder> create3DProfile() 
        {
            List<ElementHolder> container = new List<ElementHolder>();

            //Protection against zero area throwing off Functions down the line
            if( this.mainDiameter <= 0.0001 )
            {
                // A near-zero diameter yields no body; end preparations and the centerline are
                // still added by Create3DElements.
                return container;
            }
            
            //Try/Catch so we can still generate as much as possible if something happens
            try
            {

                //---Setup geometric constants and others for 3D profile
                //DGN points and vectors
                DPoint3d zero = DPoint3d.Zero;
                // Direction given to the cylinder section.
                DVector3d vectorEx = DVector3d.FromXYZ(-1.0, 0.0, 0.0 );
                DVector3d vectorX = DVector3d.FromXYZ(1.0, 0.0, 0.0);

                //First part of grille
                GrilleCylinderSide firstPartGrille = new GrilleCylinderSide(
                    this.mainDiameter,
                    this.frameDiameter,
                    this.length + 0.5 * this.mainDiameter,
                    DVector3d.Zero, //D Direction
                    zero,
                    vectorEx,
                    0.0 //segment factor
                                                       
                    );

                // The cylinder spans length plus half the diameter, ending at the run port.
                container.AddRange(firstPartGrille.Create3DElements());
                
                // The grid faces −Y, back toward the main port.
                vectorEx = DVector3d.FromXYZ(0.0, -1.0, 0.0);
                // Same location Setup gives runPort, so the grid closes the outlet end.
                DPoint3d point = DPoint3d.FromXYZ(0.0,this.length+0.5* this.mainDiameter,0.0);

                // Receives the component's EC object along with the sizes, bar counts and both
                // thicknesses.
                DrawRoundCoverFourWay secondPartGrille = new DrawRoundCoverFourWay(
                    this._bmECObject,
                    this.mainDiameter,
                    this.frameDiameter,
                    this.innerOffset,
                    this.numHorizontalBars,
                    this.numVerticalBars,
                    this.barThickness,
                    this.frameThickness,                                        
                    point,
                    vectorEx
                    );

                container.AddRange(secondPartGrille.Create3DElements());
                
            }
            catch (Exception)
            {
            }

            if (container != null)
            {
                // Also applied after a caught exception, so partial geometry is still tagged as
                // Pipe.
                SetTypeAndSymbology(ref container, BMdGraphicsType.Pipe); 
            }

            return container;
        }


        /// <summary>
        /// Create the center line(s) from port to tee intersection.
        /// </summary>
        /// <returns></returns>
        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> container = new List<ElementHolder>();
            DPoint3d endPoint = _ports[0].Location;
            // Ends level with the run port: for length 100 and diameter 200, at (0, 200, 0).
            endPoint.Y += length + 0.5 * mainDiameter;
            // The line is added only when there is more than one port; otherwise the returned list
            // is empty.
            if (_ports.Count > 1)
            {
                container.Add(_app.CreateLineElement(_ports[0].Location, endPoint));
            }
            
            if (container != null)
            {
                SetTypeAndSymbology(ref container, BMdGraphicsType.Centerline);
            }

            return container;
        }

        //************************************************************************************************
        // Element Generation
        //************************************************************************************************
        /// <summary>
        /// Create 3D Geometry Elements.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            // Rebuilt on every call, so elements from earlier calls are discarded.
            _elements = new List<ElementHolder>();

            try
            {
                // Runs first so the fields and port positions are current before any drawing.
                Setup();
                
                //3D Profile 
                List<ElementHolder> profile = create3DProfile();
                if( profile != null )
                {
                    _elements.AddRange( profile );
                }

                //Insulation if set by adding insulation thickness to inside and outside diameters
                if (_insulationThickness > 1E-3)
                {
                    // CreateInsulation returns an empty list here, so this adds nothing.
                    _elements.AddRange(this.CreateInsulation());
                }

                //Acpbst, annotations, and centerline
                _elements.AddRange(CreateHvacEndPreps());
                _elements.AddRange(createCenterLine());
            }
            catch (Exception)
            {
            }

            // After a caught exception, this holds the elements added before it.
            return _elements;
        }       
        
        /// <summary>
        /// Initialize data
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            this.setFittingDefaults();

            //Set the ports 
            mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as RoundGasPort;
            runPort = BMEndPrepHelper.GetPortByID(_ports, 2) as RoundGasPort;

            // Each port is placed only if its lookup returned a RoundGasPort.
            if( mainPort != null )
            {
                //Map for locations and orientation
                mainPort.Location = DPoint3d.FromXYZ( 0.0, 0.0, 0.0 );
                mainPort.Orientation = DVector3d.FromXYZ( 0.0, 0.0, 1.0 );
                // The main port opens toward −Y and the run port toward +Y, at opposite ends of
                // the body.
                mainPort.Direction = DVector3d.FromXYZ( 0.0, -1.0, 0.0);
                mainPort.Diameter = this.mainDiameter;

                mainPort.isFixedEndprep = true;
            }

            if( runPort != null )
            {
                //Map for locations and orientation
                runPort.Location = DPoint3d.FromXYZ(0.0, length + 0.5 * mainDiameter, 0.0);
                runPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                runPort.Direction = DVector3d.FromXYZ(0.0, 1.0, 0.0);
                runPort.Diameter = this.mainDiameter;

                runPort.isFixedEndprep = true;
            }
            
            //Create placement points
            _placementPoints.Clear();
            // One placement point per port, in _ports order, each flagged as a port.
            foreach (RoundGasPort e in _ports)
            {
                PlacementPoint p = new PlacementPoint(e);
                p.IsPort = true;
                _placementPoints.Add(p);
            }
        }
        /// <summary>
        /// Create Insulation.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            // No insulation elements are produced for this fitting.
            List<ElementHolder> container = new List<ElementHolder>();

            return container;
        }

    }
}
