/*
 * Builds the 3D wireframe geometry and the single connection port of a rectangular bar grille
 * placed on a duct end. Create3DElements first runs Setup, which reads the component's properties
 * into fields, limits the connection diameter and rebuilds the port and placement points.
 * CreateGrilleBox then draws the outer box and frame face, a round stub cylinder is added when the
 * port is round, and createBars lays out evenly spaced bars. The frame and bar fields are shared
 * mutable state: CreateGrilleBox overwrites frameWidth and frameHeight, and CheckBarLimits may
 * change barThickness and numBars, which is why Create3DElements reloads everything through Setup
 * each time.
 */
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;
using System.Collections.Generic;
using System;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class HvacRectangularBarGrilleEnd : HvacComponent
    {
        #region Private Members

        // Main
        private double          grilleHeight;
        private double          grilleWidth;
        private double          ductWidth;
        private double          ductHeight;

        // Grille 
        private double          grilleThickness;
        private double          frameHeight;
        /// <summary>
        /// After Setup this holds the FRAME_WIDTH property, the border width; after CreateGrilleBox
        /// it holds the width of the frame opening instead, so its meaning depends on which step
        /// ran last.
        /// </summary>
        private double          frameWidth;
        /// <summary>
        /// Both offsets take the FRAME_WIDTH value in Setup and are the border subtracted or added
        /// on each side of the grille.
        /// </summary>
        private double          frameSideOffset;
        private double          frameTopOffset;

        // Bars
        private int             numBars;
        private double          barThickness;
        private string          barOrientation;
        /// <summary>
        /// Gap between neighbouring bars, and between the outer bars and the frame edges, computed
        /// in createBars.
        /// </summary>
        private double          dTemp;

        // Connection 
        private double          connectionDiameter;
        private double          connectionLength;
        private string          connectionProfile;
        private string          connectionType;

        /// <summary>
        /// For the RECTANGULAR and ROUND profiles, Setup leaves one of these set and the other
        /// null; a non-null mainPort_round switches on the round cut in the box and the stub
        /// cylinder.
        /// </summary>
        private RectangularGasPort          mainPort_rect;
        private RoundGasPort                mainPort_round;

        #endregion
        #region Constructors and Initial Functions

        /// <summary>
        /// Starts with a rectangular main port with ID 1, so _ports has an entry at index 0 that
        /// Setup later overwrites or replaces.
        /// </summary>
        public HvacRectangularBarGrilleEnd()
        {
            _discipline = (int)BMdDiscipline.BMCD_DSCP_HVAC;
            mainPort_round = null;

            mainPort_rect           = new RectangularGasPort();
            mainPort_rect.ID        = 1;
            mainPort_rect.Name      = "MAIN_PORT";

            _ports.Add(mainPort_rect);
        }

        #endregion
        #region Private Functions: Component 3D Creation

        /// <summary>
        /// Creates the a box for the grille
        /// </summary>
        public BMGatheredElement CreateGrilleBox()
        {
            // FLANGE_IN and FLUSH shrink the frame by the border on each side and FLANGE_OUT grows
            // it: a 400 by 300 grille with a 25 border gives 350 by 250 inside or 450 by 350
            // outside. Any other type leaves both fields as they stand.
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
            BMGatheredElement gE = _app.CreateGatheredElement();

            // Placing at centre
            gE.Cursor.Initialize();

            BMechEndData ed1    = new BMechEndData();
            ed1.Width           = grilleWidth;
            ed1.Depth           = grilleHeight;
            ed1.Shape           = BMdEndShape.RECTANGULAR;

            BMechEndData ed2 = new BMechEndData();
            ed2.Width           = frameWidth;
            ed2.Depth           = frameHeight;
            ed2.Shape           = BMdEndShape.RECTANGULAR;

            // The box starts past the connection stub, which runs from X = 0 to connectionLength;
            // for the RECTANGULAR profile Setup zeroes connectionLength, so the box starts at the
            // origin.
            gE.Cursor.Location = DPoint3d.FromXYZ(connectionLength, 0, 0);
            // Extruding the outer rectangle onto itself over grilleThickness gives the grille
            // body; the zero-length surface from the outer to the frame rectangle gives the flat
            // frame face between them.
            gE.AddSurface(ed1, ed1, DPoint3d.Zero, BMdGraphicsType.WIREFRAME, BMdComponentType.BODY, grilleThickness);
            gE.AddSurface(ed1, ed2, DPoint3d.Zero, BMdGraphicsType.WIREFRAME, BMdComponentType.BODY, 0.0);

            #region Connection

            if (mainPort_round != null)
            {
                BMechEndData ed3 = new BMechEndData();
                ed3.Width = connectionDiameter;
                ed3.Depth = connectionDiameter;
                ed3.Shape = BMdEndShape.ROUND;

                gE.Cursor.Location = DPoint3d.FromXYZ(connectionLength, 0, 0);
                // Cuts the round connection outline out of the outer rectangle at the same X,
                // where the stub cylinder meets the box.
                gE.AddDifference(ed1, ed3, DPoint3d.Zero, BMdComponentType.BODY, BMdGraphicsType.WIREFRAME);
            }

            #endregion
            return gE;
        }

        /// <summary>
        /// Creates the bars for the grille
        /// </summary>
        private List<ElementHolder> createBars()
        {
            List<ElementHolder> elements    =  new List<ElementHolder>();
            // For FLANGE_OUT the frame from CreateGrilleBox is larger than the grille, so the bars
            // are held to the grille size instead.
            if (connectionType == "FLANGE_OUT")
            {
                frameWidth = grilleWidth;
                frameHeight = grilleHeight;
            }

            ElementHolder           eH      = null;
            // Zero or negative sizes, or no bars, give an empty list. CheckBarLimits runs only
            // after this check, so it can still cut numBars to 0, and the loop then draws nothing.
            if (frameHeight > 0 && frameWidth > 0 && numBars > 0)
            {
                if (barOrientation == "HORIZONTAL")
                {
                    CheckBarLimits(true);
                    // Spreads the space left over by the bars across numBars + 1 equal gaps.
                    // Example: frameHeight 300 and 4 bars of 20 give (300 - 80) / 5 = 44, so the
                    // bar tops fall at 106, 42, -22 and -86, and the last bottom at -106 leaves a
                    // final 44 gap to -150.
                    dTemp = frameHeight - numBars * barThickness;
                    dTemp /= (numBars + 1);
                    double yBorder  = frameHeight/2 - dTemp;

                    for (int i = 1; i <= numBars; i++)
                    {
                        DPoint3d[]      corners = new DPoint3d[4];
                        // Horizontal bars span the frame width along Y at X = grilleThickness and
                        // step downward in Z, despite the yBorder name.
                        corners[0] = DPoint3d.FromXYZ(grilleThickness, frameWidth / 2, yBorder);
                        corners[1] = DPoint3d.FromXYZ(grilleThickness, -frameWidth / 2, yBorder);
                        corners[2] = DPoint3d.FromXYZ(grilleThickness, -frameWidth / 2, yBorder - barThickness);
                        corners[3] = DPoint3d.FromXYZ(grilleThickness, frameWidth / 2, yBorder - barThickness);

                        eH = _app.CreateShapeElement(corners, 0);
                        elements.Add(eH);
                        yBorder = yBorder - barThickness - dTemp;
                    }
                }
                else
                {
                    CheckBarLimits(false);
                    dTemp = frameWidth - numBars * barThickness;
                    dTemp /= (numBars + 1);
                    // Vertical bars use the same spacing across the width: zBorder is applied to
                    // Y, and each bar spans the full frame height in Z.
                    double zBorder  = frameWidth/2 - dTemp;
                        
                    for (int i = 1; i <= numBars; i++)
                    {
                        DPoint3d[] corners = new DPoint3d[4];
                        corners[0] = DPoint3d.FromXYZ(grilleThickness, zBorder, -frameHeight / 2);
                        corners[1] = DPoint3d.FromXYZ(grilleThickness, zBorder, frameHeight / 2);
                        corners[2] = DPoint3d.FromXYZ(grilleThickness, zBorder - barThickness, frameHeight / 2);
                        corners[3] = DPoint3d.FromXYZ(grilleThickness, zBorder - barThickness, -frameHeight / 2);

                        eH = _app.CreateShapeElement(corners, 0);
                        elements.Add(eH);
                        zBorder = zBorder - barThickness - dTemp;
                    }
                }
            }

            // Moves the bars by connectionLength along X so they line up with the box, whose
            // cursor was placed at that X.
            _app.TranslateElement(elements, DVector3d.FromXYZ(1.0, 0.0, 0.0),
                     DPoint3d.FromXYZ(connectionLength, 0, 0));
            return elements;
        }

        /// <summary>
        /// Creates the 3D elements of the grille
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder>     elements    = new List<ElementHolder>();
            try
            {
                // Setup must come first because it fills every field the geometry steps below
                // read.
                Setup();

                // Creating the Main box of the frame
                BMGatheredElement       gE      = CreateGrilleBox();
                elements.Add(gE.Create());

                // Creating the connection
                #region Connection

                if (mainPort_round != null)
                {
                    // The round stub is built from connectionDiameter at both ends and runs
                    // connectionLength along +X from the origin, filling the space up to where the
                    // box starts.
                    DVector3d       axis    = DVector3d.FromXYZ(1, 0, 0);
                    DPoint3d        center  = DPoint3d.Zero;
                    Cylinder        c       = new Cylinder(connectionDiameter, connectionDiameter, connectionLength,
                                                             DVector3d.Zero, center, axis, 0);
                    elements.AddRange(c.Create3DElements());
                }
                
                #endregion

                // Creating the main bars
                elements.AddRange(createBars());

                // Setting types and colors and transparency
                SetTypeAndSymbology(ref elements, BMdGraphicsType.WIREFRAME);
            }
            catch (Exception e)
            {;}
            // Any exception thrown above is caught and dropped, so the caller gets whatever
            // elements were added before it, possibly an empty list.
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
                // A bar thicker than the frame is reset to 5% of the frame with 10 bars; a 120 bar
                // in a 100 frame becomes ten bars of 5.
                if (barThickness > frameHeight)
                {
                    barThickness = (0.05) * frameHeight;
                    numBars = 10;
                }
                // Requires n bars plus n + 1 gaps of 0.0001 to fit; otherwise n becomes the
                // largest count that does. Example: with a 100 frame and bars of 30, 4 bars need
                // 120.0005, so n = floor(99.9999 / 30.0001) = 3, which needs 90.0004.
                double temp = numBars * barThickness + (numBars + 1) * (0.0001);
                if (temp > frameHeight)
                {
                    numBars = System.Convert.ToInt32(Math.Floor((frameHeight - (0.0001)) / (barThickness + (0.0001))));
                }
                return;
            }

            if (barThickness > frameWidth)
            {
                barThickness = (0.05) * frameWidth;
                numBars = 10;
            }

            // Applies the same rule to vertical bars, measured against the frame width.
            double temp1 = numBars * barThickness + (numBars + 1) * (0.0001);
            if (temp1 > frameWidth)
            {
                numBars = System.Convert.ToInt32(Math.Floor((frameWidth - (0.0001)) / (barThickness + (0.0001))));
            }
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
            ductWidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            ductHeight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");

            // GRILLE BOX
            grilleThickness             = _bmECObject.GetDoubleValue("LENGTH");

            // FRAME
            frameWidth                  = _bmECObject.GetDoubleValue("FRAME_WIDTH");

            // BARS
            barThickness                = _bmECObject.GetDoubleValue("BAR_THICKNESS");
            barOrientation              = GetPropertyAsString("BAR_DIRECTION", false);
            numBars                     = _bmECObject.GetIntValue("NUMBER_OF_BARS");

            // CONNECTION
            connectionDiameter          = GetPropertyAsDouble("CONNECTION_DIAMETER", true);
            // When the diameter exceeds both duct sides, it is cut to the smaller side; a 350
            // diameter on a 300 by 200 duct becomes 200.
            if (connectionDiameter > ductHeight && connectionDiameter > ductWidth)
            {
                connectionDiameter      = (ductWidth - ductHeight) >= 0 ? ductHeight : ductWidth;
            }
            connectionLength            = GetPropertyAsDouble("CONNECTION_LENGTH", true);
            connectionProfile           = GetPropertyAsString("CONNECTION_PROFILE", true);
            connectionType              = GetPropertyAsString("CONNECTION_TYPE", false);
            // A rectangular connection has no round stub, so its length and diameter are zeroed
            // and the box starts at X = 0.
            if (connectionProfile.Equals("RECTANGULAR"))
            {
                connectionLength    = connectionDiameter    = 0;
            }

            // Creating NECESSARY PROPERTIES
            SetPropertyAsDouble("BOX_WIDTH", ductWidth, true);
            SetPropertyAsDouble("BOX_DEPTH", ductHeight, true);

            #region GRILLE BOX
            grilleWidth     = ductWidth;
            grilleHeight    = ductHeight;
            #endregion
            #region FRAME
            // Both offsets take the border width here, before CreateGrilleBox reuses frameWidth
            // for the opening size.
            frameSideOffset = frameWidth;
            frameTopOffset  = frameWidth;
            if (connectionType == "FLUSH")
            {
                // FLUSH writes the 0.001 thickness back to the LENGTH property as well as to the
                // field, so the stored value changes too.
                _bmECObject.SetDoubleValue("LENGTH", 0.001);
                grilleThickness         = 0.001;
            }
            grilleWidth                 = ductWidth;
            grilleHeight                = ductHeight;
            #endregion
            #region Port
            if (connectionProfile.Equals("RECTANGULAR"))
            {
                // When the port with ID 1 is not a RectangularGasPort, for example the round port
                // left by an earlier ROUND setup, the cast gives null and a new rectangular port
                // is made.
                mainPort_rect               = BMEndPrepHelper.GetPortByID(_ports, 1) as RectangularGasPort ?? new RectangularGasPort();
                mainPort_round              = null;
            }
            else if (connectionProfile.Equals("ROUND"))
            {
                mainPort_round          = new RoundGasPort();
                mainPort_rect           = null;
            }

            if (mainPort_rect != null)
            {
                mainPort_rect.ID            = 1;
                mainPort_rect.Name          = "MAIN_PORT";
                mainPort_rect.Location      = DPoint3d.FromXYZ(0, 0, 0); 
                // The port sits at the origin and faces -X, away from the grille, which is built
                // on the +X side.
                mainPort_rect.Orientation   = DVector3d.FromXYZ(0, 0, 1);       // From interior to exterior
                mainPort_rect.Direction     = DVector3d.FromXYZ(-1, 0, 0);

                // Dimensions
                mainPort_rect.Width         = grilleWidth;  
                mainPort_rect.Height        = grilleHeight;

                // Overwriting index 0 needs _ports to hold at least one entry, which the
                // constructor or an earlier ROUND setup provides.
                _ports[0]                           = mainPort_rect;
                mainPort_round                      = null;
            }
            else if (mainPort_round != null)
            {
                mainPort_round.ID                   = 1;
                mainPort_round.Name                 = "MAIN_PORT";
                mainPort_round.Location             = DPoint3d.FromXYZ(0, 0, 0);
                mainPort_round.Orientation          = DVector3d.FromXYZ(0, 0, 1);       // From interior to exterior
                mainPort_round.Direction            = DVector3d.FromXYZ(-1, 0, 0);
                mainPort_round.Diameter             = connectionDiameter;               

                // The round port replaces the whole port list and becomes the only port.
                _ports.Clear();
                _ports.Add(mainPort_round);
                mainPort_rect                       = null;
            }
            #region Placement Point
            // Placement points are rebuilt from scratch, one for each port.
            _placementPoints.Clear();
            PlacementPoint pP;
            foreach(GasPort port in _ports)
            {
                pP          = new PlacementPoint(port);
                pP.IsPort   = true;
                _placementPoints.Add(pP);
            }
            #endregion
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
