/*
 * Builds the 3D wireframe geometry and the two rectangular connection ports of a bar grille placed
 * on the side of a duct. Create3DElements runs Setup to read the properties, work out
 * mainPortOffset from the box size and position the main and run ports. It then draws the box and
 * frame face with CreateGrilleBox, raises grilleThickness by mainPortOffset and appends the bars
 * through CreateBars. Order matters because the fields are shared: the box uses the plain
 * thickness, while the bars and the run port sit at thickness plus offset. CreateGrilleBox and
 * CheckBarLimits also rewrite the frame size and bar count.
 */
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;
using System.Collections.Generic;
using System;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class HvacRectangularBarGrilleSide : HvacComponent
    {
        #region Private Members

        // Main
        private double          mainHeight;
        private double          mainWidth;
        private double          grilleHeight;
        private double          grilleWidth;
        private double          ductWidth;
        private double          ductHeight;
        /// <summary>
        /// Only the value 1 selects the box width for mainPortOffset; any other value selects the
        /// depth.
        /// </summary>
        private double          widthOffset;
        /// <summary>
        /// Half the box width or depth: the distance along Y from the main port at the origin to
        /// where the grille box is drawn.
        /// </summary>
        private double          mainPortOffset;

        // Grille 
        private double          grilleThickness;
        private double          frameHeight;
        /// <summary>
        /// Holds the FRAME_WIDTH border after Setup and the frame opening width after
        /// CreateGrilleBox.
        /// </summary>
        private double          frameWidth;
        private double          frameSideOffset;
        private double          frameTopOffset;

        // Bars
        private int             numBars;
        private double          barThickness;
        private string          barOrientation;
        /// <summary>
        /// Gap between bars, and between the outer bars and the frame edges, computed in
        /// CreateBars.
        /// </summary>
        private double          dTemp;

        // Connection 
        private RectangularGasPort      mainPort;
        private RectangularGasPort      runPort;
        private string                  connectionType;

        #endregion
        #region Constructors and Initial Functions

        /// <summary>
        /// Creates both ports with IDs 1 and 2 and fixed flange end preparations; Setup finds them
        /// again by these IDs.
        /// </summary>
        public HvacRectangularBarGrilleSide()
        {
            _discipline                         = (int)BMdDiscipline.BMCD_DSCP_HVAC;

            mainPort                            = new RectangularGasPort();
            mainPort.ID                         = 1;
            mainPort.Name                       = "MAIN_PORT";
            mainPort.EndPreparation             = "HVAC_FLANGE_END";
            mainPort.EndPreparationLength       = 0;
            mainPort.EndPreparationSize         = 0;
            mainPort.isFixedEndprep             = true;
            _ports.Add(mainPort);

            runPort                             = new RectangularGasPort();
            runPort.ID                          = 2;
            runPort.Name                        = "RUN_PORT";
            runPort.EndPreparation              = "HVAC_FLANGE_END";
            runPort.EndPreparationLength        = 0;
            runPort.EndPreparationSize          = 0;
            runPort.isFixedEndprep              = true;
            _ports.Add(runPort);
        }

        #endregion
        #region Private Functions: Component 3D Creation

        /// <summary>
        /// Creates the a box for the grille
        /// </summary>
        public BMGatheredElement CreateGrilleBox()
        {
            // FLANGE_IN and FLUSH shrink the frame and FLANGE_OUT grows it: a 500 by 200 grille
            // with a 20 border gives 460 by 160 inside or 540 by 240 outside. Other types keep the
            // current values.
            if (connectionType == "FLANGE_IN" || connectionType == "FLUSH")
            {
                frameWidth = grilleWidth - 2 * frameSideOffset; 
                frameHeight = grilleHeight - 2 * frameTopOffset;
            }
            else if (connectionType == "FLANGE_OUT")
            {
                frameWidth = grilleWidth + 2 * frameSideOffset; 
                frameHeight = grilleHeight + 2 * frameTopOffset; 
            }

            BMGatheredElement           gE          = _app.CreateGatheredElement();
            
            // Placing at centre
            gE.Cursor.Initialize();
            // Rotates the cursor 90 degrees about Y and moves it mainPortOffset along Y, so the
            // box is drawn away from the main port at the origin.
            gE.Cursor.Rotate(BMdCursorDirection.BMCD_CURSORDIR_Y, Angle.DegreesToRadians(90));
            gE.Cursor.Location = DPoint3d.FromXYZ(0, mainPortOffset, 0);

            BMechEndData    endData1        = new BMechEndData();
            endData1.Width                  = grilleWidth;
            endData1.Depth                  = grilleHeight;
            endData1.Shape                  = BMdEndShape.RECTANGULAR;

            BMechEndData    endData2        = new BMechEndData();
            endData2.Width                  = frameWidth;
            endData2.Depth                  = frameHeight;
            endData2.Shape                  = BMdEndShape.RECTANGULAR;

            // The outer rectangle extruded over grilleThickness forms the body; the zero-length
            // surface forms the frame face between the outer and frame rectangles.
            gE.AddSurface(endData1, endData1, DPoint3d.Zero, 
                            BMdGraphicsType.WIREFRAME, BMdComponentType.BODY, grilleThickness);
            gE.AddSurface(endData1, endData2, DPoint3d.Zero, 
                            BMdGraphicsType.WIREFRAME, BMdComponentType.BODY, 0.0);

            return gE;
        }

        /// <summary>
        /// Creates the bars for the grille
        /// </summary>
        public void CreateBars(ref List<ElementHolder> elements)
        {
            // With FLANGE_OUT the frame is wider than the grille, so the bars are held to the
            // grille size.
            if (connectionType == "FLANGE_OUT")
            {
                frameWidth = grilleWidth;
                frameHeight = grilleHeight;
            }
            
            ElementHolder           eH      = null;
            // No bars are added for zero or negative sizes or a zero bar count; CheckBarLimits may
            // still cut numBars to 0 afterwards, which leaves the loop empty.
            if (frameHeight > 0 && frameWidth > 0 && numBars > 0)
            {
                if (barOrientation == "HORIZONTAL")
                {
                    CheckBarLimits(true);
                    // Example: frameHeight 200 with 3 bars of 10 gives (200 - 30) / 4 = 42.5, so
                    // the bar tops fall at 57.5, 5 and -47.5, and the last bottom at -57.5 leaves
                    // a 42.5 gap to -100.
                    dTemp = frameHeight - numBars * barThickness;
                    dTemp /= (numBars + 1);
                    double yBorder  = frameHeight/2 - dTemp;

                    for (int i = 1; i <= numBars; i++)
                    {
                        DPoint3d[]      corners = new DPoint3d[4];
                        // Bars lie in the plane Y = grilleThickness, which Create3DElements has
                        // already raised by mainPortOffset; horizontal bars span X and step
                        // downward in Z.
                        corners[0]  = DPoint3d.FromXYZ(frameWidth / 2, grilleThickness, yBorder);
                        corners[1]  = DPoint3d.FromXYZ(-frameWidth / 2, grilleThickness, yBorder);
                        corners[2]  = DPoint3d.FromXYZ(-frameWidth / 2, grilleThickness, yBorder - barThickness);
                        corners[3]  = DPoint3d.FromXYZ(frameWidth / 2, grilleThickness, yBorder - barThickness);

                        eH          = _app.CreateShapeElement(corners, 0);
                        elements.Add(eH);
                        yBorder     = yBorder - barThickness - dTemp;
                    }
                }
                else
                {
                    CheckBarLimits(false);
                    dTemp = frameWidth - numBars * barThickness;
                    dTemp /= (numBars + 1);
                    // Vertical bars step across the width in X and each spans the full frame
                    // height in Z.
                    double xBorder  = frameWidth/2 - dTemp;
                        
                    for (int i = 1; i <= numBars; i++)
                    {
                        DPoint3d[] corners = new DPoint3d[4];
                        corners[0]  = DPoint3d.FromXYZ(xBorder, grilleThickness, -frameHeight / 2);
                        corners[1]  = DPoint3d.FromXYZ(xBorder, grilleThickness, frameHeight / 2);
                        corners[2]  = DPoint3d.FromXYZ(xBorder - barThickness, grilleThickness, frameHeight / 2);
                        corners[3]  = DPoint3d.FromXYZ(xBorder - barThickness, grilleThickness, -frameHeight / 2);

                        eH          = _app.CreateShapeElement(corners, 0);
                        elements.Add(eH);
                        xBorder     = xBorder - barThickness - dTemp;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the 3D elements of the grille
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder>         elements        = new List<ElementHolder>();
            try
            {
                Setup();

                // Creating the Main box of the frame
                BMGatheredElement       gE              = CreateGrilleBox();
                // The increment must follow CreateGrilleBox, which used the plain thickness as the
                // box length, and come before CreateBars, which places the bars at the raised
                // value.
                grilleThickness                         += mainPortOffset;
                elements.Add(gE.Create());

                // Creating the main bars
                CreateBars(ref elements);

                // Each non-null element is switched to wireframe before the body symbology for
                // ductwork is applied from the component object.
                if (elements != null)
                {
                    foreach(ElementHolder eh in elements)
                    {
                        if (eh != null)
                        {
                            eh.SetGraphicsType(BMdGraphicsType.WIREFRAME, false);
                        }
                    }
                }
                
                BaseGeometry.SetSymbologyForElementTypes(elements, (int)BMdComponentType.BODY, -1,
                                            BMSymbolBasisType.Ductwork, _bmECObject);
            }
            catch (Exception e)
            {;}
            // Any exception above is caught and dropped, so the elements gathered up to that point
            // are returned, possibly none.
            return elements;
        }

        /// <summary>
        /// Checks if the depth/width of the bars is within the allowed range
        /// Prevents the bars from overlapping
        /// </summary>
        public void CheckBarLimits(bool horizontal)
        {
            if (horizontal)
            {
                // A bar thicker than the frame is reset to 5% of the frame with 10 bars; a 60 bar
                // in a 50 frame becomes ten bars of 2.5.
                if (barThickness > frameHeight)
                {
                    barThickness    = (0.05) * frameHeight;
                    numBars         = 10;
                }
                // The bars plus n + 1 gaps of 0.0001 must fit. Example: with an 80 frame and 5
                // bars of 20, they need 100.0006, so n = floor(79.9999 / 20.0001) = 3, which needs
                // 60.0004.
                double temp         = numBars * barThickness + (numBars + 1) * (0.0001);
                if (temp > frameHeight)
                {
                    numBars         = System.Convert.ToInt32(Math.Floor((frameHeight - (0.0001)) / (barThickness + (0.0001))));
                }
                return;
            }

            if (barThickness > frameWidth)
            {
                barThickness        = (0.05) * frameWidth;
                numBars             = 10;
            }

            // Applies the same check to vertical bars against the frame width.
            double temp1            = numBars * barThickness + (numBars + 1) * (0.0001);
            if (temp1 > frameWidth)
            {
                numBars             = System.Convert.ToInt32(Math.Floor((frameWidth - (0.0001)) / (barThickness + (0.0001))));
            }
            return;
        }

        #endregion
        #region Private Functions: Component Setup and ECObject Properties Creation

        /// <summary>
        /// Performs data validation and properties creation and initial values assignment
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            // MAIN
            mainWidth                   = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            mainHeight                  = _bmECObject.GetDoubleValue("MAIN_HEIGHT");

            // GRILLE BOX
            grilleThickness             = _bmECObject.GetDoubleValue("LENGTH");

            // FRAME
            frameWidth                  = _bmECObject.GetDoubleValue("FRAME_WIDTH");

            // BARS
            barThickness                = _bmECObject.GetDoubleValue("BAR_THICKNESS");
            barOrientation              = GetPropertyAsString("BAR_DIRECTION", false);
            numBars                     = _bmECObject.GetIntValue("NUMBER_OF_BARS");

            // CONNECTION
            connectionType              = GetPropertyAsString("CONNECTION_TYPE", false);
            widthOffset                 = GetPropertyAsDouble("WIDTH_OFFSET", true);
            // The box size only drives mainPortOffset; the grille and port size come from
            // MAIN_WIDTH and MAIN_HEIGHT.
            ductWidth                   = GetPropertyAsDouble("BOX_WIDTH", true);
            ductHeight                  = GetPropertyAsDouble("BOX_DEPTH", true);

            // For a 400 by 250 box, WIDTH_OFFSET 1 gives an offset of 200 and any other value
            // gives 125.
            if (widthOffset == 1)
            {
                mainPortOffset          = ductWidth/2;
            }
            else 
            {
                mainPortOffset          = ductHeight/2;
            }

            #region GRILLE BOX

            grilleWidth     = mainWidth;
            grilleHeight    = mainHeight;

            #endregion
            #region FRAME

            // Both offsets take the border width before CreateGrilleBox reuses frameWidth for the
            // opening.
            frameSideOffset = frameWidth;
            frameTopOffset  = frameWidth;
            if (connectionType == "FLUSH")
            {
                // FLUSH stores the 0.001 thickness back into LENGTH as well as into the field.
                _bmECObject.SetDoubleValue("LENGTH", 0.001);
                grilleThickness         = 0.001;
            }

            #endregion
            #region Ports

            // Ports are found by ID; one that is missing or not rectangular stays null and is
            // skipped below.
            mainPort                    = BMEndPrepHelper.GetPortByID(_ports, 1) as RectangularGasPort;
            runPort                     = BMEndPrepHelper.GetPortByID(_ports, 2) as RectangularGasPort;

            if (mainPort != null)
            {
                // The main port sits at the origin and faces -Y, opposite to the side where the
                // box is drawn.
                mainPort.Location           = DPoint3d.FromXYZ(0, 0, 0); 
                mainPort.Orientation        = DVector3d.FromXYZ(0, 1, 0);               // From interior to exterior
                mainPort.Direction          = DVector3d.FromXYZ(0, -1, 0);

                // Dimensions
                mainPort.Width              = grilleWidth;  
                mainPort.Height             = grilleHeight;

                mainPort.isFixedEndprep     = true;
            }
            if (runPort != null)
            {
                // The run port sits past the box at Y = thickness + mainPortOffset and faces +Y;
                // LENGTH 30 with an offset of 200 gives Y = 230, the same plane the bars use.
                runPort.Location            = DPoint3d.FromXYZ(0, grilleThickness + mainPortOffset, 0);
                runPort.Orientation         = DVector3d.FromXYZ(0,0,1);
                runPort.Direction           = DVector3d.FromXYZ(0,1,0);

                // Dimensions
                runPort.Width               = grilleWidth;  
                runPort.Height              = grilleHeight;

                runPort.isFixedEndprep      = true;
            }
            
            #endregion
            #region Placement Point

            // The foreach casts each entry to RectangularGasPort, so every port in _ports must be
            // one; each port gets one placement point.
            _placementPoints.Clear();
            PlacementPoint pP;
            foreach(RectangularGasPort port in _ports)
            {
                pP          = new PlacementPoint(port);
                pP.IsPort   = true;
                _placementPoints.Add(pP);
            }

            #endregion
        }

        /// <summary>
        /// Not being used
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
        	// No insulation geometry is produced for this grille.
        	return new List<ElementHolder>();
        }
        #endregion
    }
}
