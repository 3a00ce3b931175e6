/*
 * Models a centrifugal fan as a box of LENGTH by WIDTH by HEIGHT along X, with a main opening at
 * X=0, a run opening at X=LENGTH and a small round electric supply port on one side. Setup reads
 * the properties through setFittingDefaults and clamps the opening sizes to the box. When the
 * connection shape has changed, Setup also swaps the port objects on the EC object, then places
 * the ports and rebuilds the placement points. Create3DElements calls Setup first, because the
 * profile, end preps and center line all read the sizes and port locations that Setup leaves in
 * fields and in _ports.
 */
using System;
using System.Collections.Generic;

using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Keeps the main port at _ports[0] and the run port at _ports[1]; the center line and the
    /// casts in Setup index them that way.
    /// </summary>
    public class HvacCentrifugalFan : HvacComponent
    {
        #region variables
        string cellLibName;

        string cellSymbolName;

        /// <summary>
        /// Cell names resolved from CELL_SYMBOL; create3DProfile reads entries 0 and 2, so fewer
        /// than three entries throws there.
        /// </summary>
        List<string> cellNames;

        double length;

        double height;

        double width;

        double mainDiameter;

        double mainHeight;

        double mainWidth;

        double runDiameter;

        double runHeight;

        double runWidth;

        /// <summary>
        /// Filled as an out value together with cellNames and passed to every cell display call.
        /// </summary>
        double scale;

        /// <summary>
        /// Diameter given to the electric supply port; setFittingDefaults resets it to 1.0 on every
        /// Setup.
        /// </summary>
        double m_eleSupplyDia;

        /// <summary>
        /// Connection shape, one of "RECTANGULAR", "ROUND" or "OVAL"; it stays null until the first
        /// Setup, which Setup uses to detect a first call.
        /// </summary>
        string legType;

        /// <summary>
        /// Port objects are held per shape so a later shape change in Setup reuses an existing pair
        /// instead of always allocating.
        /// </summary>
        RectangularGasPort mainPort_rect;

        RectangularGasPort runPort_rect;

        RoundGasPort mainPort_round;

        RoundGasPort runPort_round;

        OvalGasPort mainPort_oval;

        OvalGasPort runPort_oval;

        RoundGasPort eleSupplyPort;
        #endregion

        #region Constructors
        /// <summary>
        /// Starts with rectangular main and run ports plus the supply port, IDs 1 to 3, added to
        /// _ports in that order. On the first Setup, the type of _ports[0] stands in for the
        /// previous shape.
        /// </summary>
        public HvacCentrifugalFan()
        {
            mainPort_rect = new RectangularGasPort();
            mainPort_rect.ID = 1;
            mainPort_rect.Name = "MAIN_PORT";

            runPort_rect = new RectangularGasPort();
            runPort_rect.ID = 2;
            runPort_rect.Name = "RUN_PORT";

            _ports.Add(mainPort_rect);
            _ports.Add(runPort_rect);

            eleSupplyPort = new RoundGasPort();
            eleSupplyPort.ID = 3;
            eleSupplyPort.Name = "ELE_SUPPLY_PORT";
            eleSupplyPort.EndPreparation = "HVAC_PLAIN_END";
            eleSupplyPort.EndPreparationLength = 0;
            eleSupplyPort.EndPreparationSize = 0;
            eleSupplyPort.isFixedEndprep = true;
            _ports.Add(eleSupplyPort);
        }
        #endregion
        /// <summary>
        /// Loads sizes and shape from the instance properties and writes corrected values back, so
        /// the stored properties match the geometry that gets drawn.
        /// </summary>
        private void setFittingDefaults()
        {
            length = GetPropertyAsDouble("LENGTH", true);
            height = GetPropertyAsDouble("HEIGHT", true);
            width = GetPropertyAsDouble("WIDTH", true);
            mainDiameter = GetPropertyAsDouble("MAIN_DIAMETER", true);
            mainHeight = GetPropertyAsDouble("MAIN_HEIGHT", true);
            mainWidth = GetPropertyAsDouble("MAIN_WIDTH", true);
            legType = GetPropertyAsString("CONNECTION_TYPE", true);

            cellLibName = GetPropertyAsString("CELL_LIBRARY", true);
            cellSymbolName = GetPropertyAsString("CELL_SYMBOL", true);
            cellNames = GetCellNamesFromSymbol(cellSymbolName, out scale);

            m_eleSupplyDia = 1.0;
            // An empty CONNECTION_TYPE falls back to rectangular; the chosen shape is then
            // published as COMPONENT_SHAPE.
            if (legType.Equals(""))
            {
                legType = "RECTANGULAR";
            }
            SetPropertyAsString("COMPONENT_SHAPE", legType, true);
            // An opening may not be larger than the box face it is cut through, so each oversize
            // value is clamped and stored.
            if (mainWidth > width)
            {
                mainWidth = width;
                SetPropertyAsDouble("MAIN_WIDTH", mainWidth, true);
            }
            if (mainHeight > height)
            {
                mainHeight = height;
                SetPropertyAsDouble("MAIN_HEIGHT", mainHeight, true);
            }
            // Takes the smaller box side. For example, width 20, height 12 and diameter 15 give 15
            // > 12, and since width >= height the diameter becomes 12.
            if (mainDiameter > width || mainDiameter > height)
            {
                //diameter is kept the same as the height or width whichever is Smaller
                if (width >= height)
                {
                    mainDiameter = height;
                }
                if (height > width)
                {
                    mainDiameter = width;
                }
                SetPropertyAsDouble("MAIN_DIAMETER", mainDiameter, true);
            }

            // The run opening always matches the main opening in size.
            runDiameter = mainDiameter;
            runHeight = mainHeight;
            runWidth = mainWidth;
        }

        /// <summary>
        /// Builds the body solid and the fan cell graphics into the shared _elements list, clearing
        /// it first, and returns that same list.
        /// </summary>
        private List<ElementHolder> create3DProfile()
        {
            _elements.Clear();
            BMGatheredElement tempEle = _app.CreateGatheredElement();
            //outer profile

            BMechEndData outerEnd = new BMechEndData();
            //rect
            {
                outerEnd.Width = width;
                outerEnd.Depth = height;
                outerEnd.Shape = BMdEndShape.Rectangle;
                outerEnd.Discipline = _discipline;


                tempEle.Cursor.Initialize();
                tempEle.Cursor.Location = DPoint3d.Zero;
                // Outer body: a rectangle of width by height swept for length from the origin.
                tempEle.AddSurface(outerEnd, outerEnd, DPoint3d.Zero, BMdGraphicsType.Active, BMdComponentType.Body, length);
            }

            //Inner Profile
            BMechEndData innerEnd = new BMechEndData();
            if (legType.Equals("RECTANGULAR"))
            {
                innerEnd.Width = mainWidth;
                innerEnd.Depth = mainHeight;
                innerEnd.Shape = BMdEndShape.Rectangle;
            }
            else if (legType.Equals("ROUND"))
            {
                innerEnd.Width = mainDiameter;
                innerEnd.Depth = mainDiameter;
                innerEnd.Shape = BMdEndShape.Round;
            }
            else if(legType.Equals("OVAL"))
            {
                innerEnd.Width = mainWidth;
                innerEnd.Depth = mainHeight;
                innerEnd.Shape = BMdEndShape.Oval;
            }
            innerEnd.Discipline = _discipline;

            //add hole at start end
            tempEle.Cursor.Initialize();
            // Cuts the inner opening through the outer profile at the start face, at the cursor's
            // initialized location.
            tempEle.AddDifference(outerEnd, innerEnd, DPoint3d.Zero, BMdComponentType.None, BMdGraphicsType.Active);

            //add hole at end
            tempEle.Cursor.Location = DPoint3d.FromXYZ(length, 0, 0);
            // Moves the cursor to X=length so the same cut makes the run opening on the far face.
            tempEle.AddDifference(outerEnd, innerEnd, DPoint3d.Zero, BMdComponentType.None, BMdGraphicsType.Active);

            _elements.Add(tempEle.Create());

            ElementHolder cell;
            DMatrix3d orienLeftAndRight;
            orienLeftAndRight = new DMatrix3d();
            orienLeftAndRight.InitIdentity();
            //create bottom
            ElementHolder originalfan;
            // Bottom fan cell, drawn with cell 0 and view 1 at the origin and scaled to the box.
            originalfan = _app.DisplayCellByView(cellLibName, cellNames[0], width, height, length, 1, orienLeftAndRight, DPoint3d.Zero, scale);
            _elements.Add(originalfan);
            cell = (ElementHolder)originalfan.Clone();
            // The copy is shifted down by height to give the matching cell on the opposite face.
            _app.TranslateElement(cell, orienLeftAndRight, DPoint3d.FromXYZ(0, 0, -height));
            _elements.Add(cell);

            //create top
            originalfan = _app.DisplayCellByView(cellLibName, cellNames[2], width, height, length, 5, orienLeftAndRight, DPoint3d.Zero, scale);
            _elements.Add(originalfan);
            cell = (ElementHolder)originalfan.Clone();
            // The top cell from entry 2 and view 5 is copied and shifted by width along Y onto the
            // opposite side.
            _app.TranslateElement(cell, orienLeftAndRight, DPoint3d.FromXYZ(0, width, 0));
            _elements.Add(cell);
            SetTypeAndSymbology(ref _elements, BMdGraphicsType.Active);

            return _elements;
        }

        /// <summary>
        /// Draws one construction line from the main port location to the run port location, both
        /// set by Setup.
        /// </summary>
        private List<ElementHolder> createCenterLine()
        {
            var tempElements = new List<ElementHolder>();
            
            tempElements.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));
            if (tempElements != null)
            {
                SetTypeAndSymbology(ref tempElements, BMdGraphicsType.Construction);
            }
            return tempElements;
        }


        /// <summary>
        /// Any exception stops generation and returns whatever elements were gathered up to that
        /// point.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            _elements = new List<ElementHolder>();
            try
            {
                // Setup must come first: it sets the sizes and port locations that the geometry
                // reads.
                Setup();
                //profile
                create3DProfile();

                // End preps are appended after the profile, because create3DProfile clears
                // _elements.
                _elements.AddRange(CreateHvacEndPreps());

                //center line
                if (_addcenterline)
                {
                    _elements.AddRange(createCenterLine());
                }
            }
            catch (Exception)
            {
                return _elements;
            }
            return _elements;
        }

        public override void Setup()
        {
            // Saves the shape from before properties are reloaded, so a shape change can be
            // detected after setFittingDefaults.
            string oldLegType = legType;
            if (oldLegType == null)
            {
                // On the first call there is no earlier shape, so it is inferred from the type of
                // the main port object.
                if (_ports[0].GetType() == typeof(RectangularGasPort))
                {
                    oldLegType = "RECTANGULAR";
                }
                else if (_ports[0].GetType() == typeof(RoundGasPort))
                {
                    oldLegType = "ROUND";
                }
                else if (_ports[0].GetType() == typeof(OvalGasPort))
                {
                    oldLegType = "OVAL";
                }
            }
            base.Setup();
            // Reloads legType and the sizes; the shape comparison below depends on this happening
            // after oldLegType is captured.
            setFittingDefaults();
            //sort ports
            if (legType.Equals("RECTANGULAR"))
            {
                #region rect
                //for legacy sake
                if (oldLegType != null && oldLegType != legType)
                {
                    //if port not initializeds
                    if (mainPort_rect == null)
                        mainPort_rect = new RectangularGasPort();

                    if (runPort_rect == null)
                        runPort_rect = new RectangularGasPort();

                    // On a shape change, the reused or new rectangular pair is sized before it
                    // replaces the ports on the EC object.
                    mainPort_rect.Width = mainWidth;
                    mainPort_rect.Height = mainHeight;
                    runPort_rect.Width = runWidth;
                    runPort_rect.Height = runHeight;


                    // Clearing before adding leaves only the two ports of the new shape on the EC
                    // object.
                    _bmECObject.ClearPorts();
                    _bmECObject.AddPort(mainPort_rect);
                    _bmECObject.AddPort(runPort_rect);
                }
                #endregion
            }
            else if (legType.Equals("ROUND"))
            {
                #region round
                //for legacy sake
                if (oldLegType != null && oldLegType != legType)
                {
                    //if port not initializeds
                    if (mainPort_round == null)
                        mainPort_round = new RoundGasPort();

                    if (runPort_round == null)
                        runPort_round = new RoundGasPort();

                    // Round openings use a single diameter; mainWidth and mainHeight are set to
                    // match it.
                    mainPort_round.Diameter = mainDiameter;
                    runPort_round.Diameter = runDiameter;
                    mainWidth = mainDiameter;
                    mainHeight = mainDiameter;

                    _bmECObject.ClearPorts();
                    _bmECObject.AddPort(mainPort_round);
                    _bmECObject.AddPort(runPort_round);
                }
                #endregion
            }
            else if (legType.Equals("OVAL"))
            {
                #region oval
                //for legacy sake
                if (oldLegType != null && oldLegType != legType)
                {
                    //if port not initializeds
                    if (mainPort_oval == null)
                        mainPort_oval = new OvalGasPort();

                    if (runPort_oval == null)
                        runPort_oval = new OvalGasPort();

                    mainPort_oval.Width = mainWidth;
                    mainPort_oval.Height = mainHeight;
                    runPort_oval.Width = runWidth;
                    runPort_oval.Height = runHeight;


                    _bmECObject.ClearPorts();
                    _bmECObject.AddPort(mainPort_oval);
                    _bmECObject.AddPort(runPort_oval);
                }
                #endregion
            }
            //main
            DVector3d orientation = DVector3d.FromXYZ(0, 0, 1);
            // The main port sits at the origin and faces -X, with +Z as its orientation.
            DPoint3d location = DPoint3d.FromXYZ(0, 0, 0);
            DVector3d direction = DVector3d.FromXYZ(-1, 0, 0);

            _ports[0].ID = 1;
            _ports[0].Name = "MAIN_PORT";
            _ports[0].Location = location;
            _ports[0].Orientation = orientation;
            _ports[0].Direction = direction;
            // Each cast requires _ports[0] to be the port type for legType; any other type throws
            // InvalidCastException.
            if (legType.Equals("RECTANGULAR"))
            {
                ((RectangularGasPort)_ports[0]).Width = mainWidth;
                ((RectangularGasPort)_ports[0]).Height = mainHeight;
            }
            else if (legType.Equals("ROUND"))
            {
                ((RoundGasPort)_ports[0]).Diameter = mainDiameter;
            }
            else if (legType.Equals("OVAL"))
            {
                ((OvalGasPort)_ports[0]).Width = mainWidth;
                ((OvalGasPort)_ports[0]).Height = mainHeight;
            }

            //other
            location = DPoint3d.FromXYZ(length, 0, 0);
            // The run port sits at the far face X=length and faces +X, using the same orientation.
            direction = DVector3d.FromXYZ(1, 0, 0);

            // The run port is configured only when at least two ports exist.
            if (_ports.Count > 1)
            {
                _ports[1].ID = 2;
                _ports[1].Name = "RUN_PORT";
                _ports[1].Location = location;
                _ports[1].Orientation = orientation;
                _ports[1].Direction = direction;
                if (legType.Equals("RECTANGULAR"))
                {
                    ((RectangularGasPort)_ports[1]).Width = runWidth;
                    ((RectangularGasPort)_ports[1]).Height = runHeight;
                }
                else if (legType.Equals("ROUND"))
                {
                    ((RoundGasPort)_ports[1]).Diameter = runDiameter;
                }
                else if (legType.Equals("OVAL"))
                {
                    ((OvalGasPort)_ports[1]).Width = runWidth;
                    ((OvalGasPort)_ports[1]).Height = runHeight;
                }
            }






            // Placement points are rebuilt from scratch, one per port in _ports, each flagged as a
            // port.
            _placementPoints.Clear();
            foreach (GasPort port in _ports)
            {
                PlacementPoint pp = new PlacementPoint(port);
                pp.IsPort = true;
                _placementPoints.Add(pp);
            }

            //Default Electric Supply Port
            if (eleSupplyPort == null)
            {
                eleSupplyPort = new RoundGasPort();
            }
            // Midpoint of the -Y side face. For example, length 40 and width 20 give (20, -10, 0),
            // facing -Y.
            location = DPoint3d.FromXYZ(length * 0.5, -width * 0.5, 0);
            direction = DVector3d.FromXYZ(0, -1, 0);


            eleSupplyPort.ID = 3;
            eleSupplyPort.Name = "ELE_SUPPLY_PORT";
            eleSupplyPort.Diameter = m_eleSupplyDia;
            eleSupplyPort.EndPreparation = "HVAC_PLAIN_END";
            eleSupplyPort.EndPreparationLength = 0;
            eleSupplyPort.EndPreparationSize = 0;
            eleSupplyPort.isFixedEndprep = true;
            eleSupplyPort.Direction = direction;
            eleSupplyPort.Orientation = orientation;
            eleSupplyPort.Location = location;
            // The supply port is added to the EC object only when exactly two ports are counted in
            // _ports.
            if (_ports.Count == 2)
            {
                _bmECObject.AddPort(eleSupplyPort);
            }



            // Finally the EC object's port list is replaced with the contents of _ports.
            _bmECObject.Ports.Clear();
            _bmECObject.Ports.AddRange(_ports);
        }

        /// <summary>
        /// No insulation geometry is produced for this fan; callers always get an empty list.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            return new List<ElementHolder>();
        }
    }
}
