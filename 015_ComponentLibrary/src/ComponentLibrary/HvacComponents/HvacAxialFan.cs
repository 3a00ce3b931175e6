/*
 * Builds the geometry and ports of an axial fan component that is a rectangular box with a shaped
 * opening at each end. Setup must run first: it reads the size and shape properties through
 * setFittingDefaults, rebuilds the end ports when the connection shape changes, and positions
 * every port. create3DProfile and createCenterLine then draw from those fields and port locations,
 * and Create3DElements runs the steps in that order. The two end ports share one size, and a fixed
 * round electrical supply port sits on one side.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    public class HvacAxialFan : HvacComponent
        {
         /// <summary>
         /// Cell library and symbol read from the CELL_LIBRARY and CELL_SYMBOL properties.
         /// create3DProfile reads cellNames[0] and cellNames[2], so the symbol must give at least
         /// three names.
         /// </summary>
         string cellLibName, cellSymbolName;
        List<string> cellNames;
        /// <summary>
        /// Body size (length along X, width along Y, height along Z) and end-opening sizes. The run
        /// sizes always copy the main sizes after setFittingDefaults.
        /// </summary>
        double length, height, width, mainDiameter, mainHeight, mainWidth, runDiameter, runHeight, runWidth;
        double scale;

        /// <summary>
        /// Diameter given to the electrical supply port, set to 1.0 on every setFittingDefaults
        /// call.
        /// </summary>
        double m_eleSupplyDia;

        /// <summary>
        /// Connection shape: "RECTANGULAR", "ROUND" or "OVAL". Setup reads the previous value
        /// before it is re-read, to detect a shape change.
        /// </summary>
        string legType;
        #region VARIABLES

        /// <summary>
        /// Port objects kept for each shape so that Setup can reuse them when the connection shape
        /// changes back.
        /// </summary>
        RectangularGasPort mainPort_rect = null;
        RectangularGasPort runPort_rect = null;
        RoundGasPort mainPort_round = null;
        RoundGasPort runPort_round = null;
        OvalGasPort mainPort_oval = null;
        OvalGasPort runPort_oval = null;

        RoundGasPort eleSupplyPort = null;

        #endregion

        public HvacAxialFan()
            : base()
            {

            // New fans start with rectangular end ports. On the first Setup call, legType is still
            // null, so Setup infers the previous shape from these ports.
            mainPort_rect = new RectangularGasPort()
                {
                ID = 1,
                Name = "MAIN_PORT"
                };


            runPort_rect = new RectangularGasPort()
            {
                ID = 2,
                Name = "RUN_PORT"
            };

            // set up default ports
            _ports.Add(mainPort_rect);
            _ports.Add(runPort_rect);

            // create elec supply port
            eleSupplyPort = new RoundGasPort()
                {
                    ID = 3,
                    Name = "ELE_SUPPLY_PORT"
                };
            // The supply port has a plain, fixed end preparation of zero length and size. Setup
            // sets the same values again.
            eleSupplyPort.EndPreparation = "HVAC_PLAIN_END";
            eleSupplyPort.EndPreparationLength = 0;
            eleSupplyPort.EndPreparationSize = 0;
            eleSupplyPort.isFixedEndprep = true;

            _ports.Add(eleSupplyPort);
            }

        /// <summary>
        /// Reads the fan's properties into fields and clamps the end-opening sizes to the body. Any
        /// clamped value is written back so the stored property matches the drawn geometry.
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
             cellNames =  GetCellNamesFromSymbol(cellSymbolName, out scale);

            m_eleSupplyDia = 1.0;

            // An empty CONNECTION_TYPE falls back to rectangular. The result is stored as
            // COMPONENT_SHAPE.
            if (legType.Equals(""))
                legType = "RECTANGULAR";

            SetPropertyAsString("COMPONENT_SHAPE", legType, true);

            //This can get us in a real pinch...lets make sure that we have valid sizes to avoid lofting errors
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
            // Clamps the diameter to the smaller body side. Example: width 20, height 12, diameter
            // 15 gives 15 > 12, and width >= height, so the diameter becomes 12.
            if (mainDiameter > width || mainDiameter > height)
                {
                if (width >= height)
                    mainDiameter = height;
                if (height > width)
                    mainDiameter = width;
                SetPropertyAsDouble("MAIN_DIAMETER", mainDiameter, true);
                }

            // Both ends share one size, so the run port copies the main port's dimensions.
            runDiameter = mainDiameter;
            runHeight = mainHeight;
            runWidth = mainWidth;
            }

        /// <summary>
        /// Draws the body and the grille cells into the shared _elements list, clearing it first.
        /// Create3DElements relies on that list being filled and ignores the return value.
        /// </summary>
        private List<ElementHolder> create3DProfile()
            {
            _elements.Clear();

            var gatheredProfile = _app.CreateGatheredElement();
            // Body cross-section: width by height, extruded along X for length.
            var data = new BMechEndData { Width = width, Depth = height, Shape = BMdEndShape.Rectangular };

            gatheredProfile.Cursor.Initialize();
            gatheredProfile.Cursor.Location = DPoint3d.Zero;
            gatheredProfile.AddSurface(data, data, DPoint3d.Zero,
                                      BMdGraphicsType.Profile, BMdComponentType.Fabrication, length);

            var mainData = new BMechEndData();
            // The end opening takes the shape of legType. Round uses the diameter for both width
            // and depth.
            if (legType.Equals("RECTANGULAR"))
                {
                mainData.Width = mainWidth;
                mainData.Depth = mainHeight;
                mainData.Shape = BMdEndShape.Rectangular;
                }
            else if (legType.Equals("ROUND"))
                {
                mainData.Width = mainDiameter;
                mainData.Depth = mainDiameter;
                mainData.Shape = BMdEndShape.Round;
                }
            else if (legType.Equals("OVAL"))
                {
                mainData.Width = mainWidth;
                mainData.Depth = mainHeight;
                mainData.Shape = BMdEndShape.Oval;
                }

            mainData.Discipline = _discipline;

            // Subtracts a void of the opening shape from the body profile at each end: first at
            // the origin, then with the cursor moved to x = length.
            gatheredProfile.Cursor.Initialize();
            gatheredProfile.AddDifference(data, mainData, DPoint3d.Zero,
                                      BMdComponentType.Void, BMdGraphicsType.Profile);
            gatheredProfile.Cursor.Location = DPoint3d.FromXYZ(length, 0, 0);
            gatheredProfile.AddDifference(data, mainData, DPoint3d.Zero,
                                     BMdComponentType.Void, BMdGraphicsType.Profile);

            _elements.Add(gatheredProfile.Create());

            DMatrix3d rotMatrix = DMatrix3d.Identity;

            //add lower side grille
            var topElem = _app.DisplayCellByView(cellLibName, cellNames[0], width, height, length, 1, DMatrix3d.Identity,
                                                 DPoint3d.Zero, scale);
            _elements.Add(topElem);
            // Copies the first cell and moves the copy down by height, so the two copies sit on
            // opposite faces.
            ElementHolder elemCopy = (ElementHolder) topElem.Clone();
            _app.TranslateElement(elemCopy, rotMatrix, DPoint3d.FromXYZ(0, 0, -height));
            _elements.Add(elemCopy);
            
            //add outlet grille
            var outletElem = _app.DisplayCellByView(cellLibName, cellNames[2], width, height, length, 5, DMatrix3d.Identity,
                                                  DPoint3d.Zero, scale);
            _elements.Add(outletElem);
            ElementHolder outletCopy = (ElementHolder) outletElem.Clone();
            _app.TranslateElement(outletCopy, rotMatrix, DPoint3d.FromXYZ(0, width, 0));
            _elements.Add(outletCopy);
        

            SetTypeAndSymbology(ref _elements, BMdGraphicsType.Profile);

            return _elements;
            }

        /// <summary>
        /// Draws a single line between the main and run ports. It relies on Setup having placed
        /// them at (0,0,0) and (length,0,0).
        /// </summary>
        private List<ElementHolder> createCenterLine()
            {
            var lstElements = new List<ElementHolder> { _app.CreateLineElement(_ports[0].Location, _ports[1].Location) };

            if (lstElements != null)
                SetTypeAndSymbology(ref lstElements, BMdGraphicsType.CenterLine);

            return lstElements;
            }

        /// <summary>
        /// Rebuilds all the graphics in the needed order: Setup first, because it loads the
        /// dimensions and port positions that the profile, end preparations and center line use.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            _elements = new List<ElementHolder>();

            // Any exception, including a bad cast in Setup or too few cell names, is swallowed.
            // The caller then gets whatever elements were added before the failure, possibly none.
            try
                {
                Setup();

                //create the microstation elements, put into list, pass back

                create3DProfile();

                //create the endpreps
                _elements.AddRange(CreateHvacEndPreps());

                if (_addcenterline)
                    _elements.AddRange(createCenterLine());
                }
            catch (Exception)
                {
                }
            return _elements;
            }

        public override void Setup()
            {
                // legType still holds the shape from the previous Setup call, or null before the
                // first one. It is compared below with the freshly read shape.
                var connectionType = legType;
                // Don't force the connection type to be valid otherwise
                // we cannot switch properly between connection types.
                // Also, it can cause problems when the connection type is
                // modified via the 'biv' command.
                if (connectionType == null)
                {
                    if (_ports[0].GetType() ==
                        typeof (RectangularGasPort))
                    {
                        connectionType = "RECTANGULAR";
                    }
                    else if (_ports[0].GetType() ==
                             typeof (RoundGasPort))
                    {
                        connectionType = "ROUND";
                    }
                    else if (_ports[0].GetType() ==
                             typeof (OvalGasPort))
                    {
                        connectionType = "OVAL";
                    }
                }

                // Properties are re-read only after the previous shape has been captured.
                base.Setup();
                setFittingDefaults();
                var dimensionResolver = new DimensionResolver(_ports[0]);

                // Port objects are replaced only when the shape has changed. Example: a new fan
                // has rectangular ports, so connectionType is "RECTANGULAR". If CONNECTION_TYPE is
                // "ROUND", the round branch runs, sets both diameters, and swaps the object's
                // ports for round ones.
                if (legType.Equals("RECTANGULAR") && connectionType != null &&
                    connectionType != legType)
                {
                    if (mainPort_rect == null)
                    {
                        mainPort_rect = new RectangularGasPort();
                    }

                    if (runPort_rect == null)
                    {
                        runPort_rect = new RectangularGasPort();
                    }

                    mainPort_rect.Width = mainWidth;
                    mainPort_rect.Height = mainHeight;

                    runPort_rect.Width = runWidth;
                    runPort_rect.Height = runHeight;

                    //Update the port list
                    _bmECObject.ClearPorts();

                    _bmECObject.AddPort(mainPort_rect);
                    _bmECObject.AddPort(runPort_rect);
                }
                else if (legType.Equals("ROUND") && connectionType != null &&
                         connectionType != legType)
                {
                    if (mainPort_round == null)
                    {
                        mainPort_round = new RoundGasPort();
                    }

                    if (runPort_round == null)
                    {
                        runPort_round = new RoundGasPort();
                    }

                    mainPort_round.Diameter = mainDiameter;
                    runPort_round.Diameter = runDiameter;

                    // A round opening is as wide and tall as its diameter. These fields are kept
                    // in step for code that reads width and height.
                    mainWidth = mainDiameter;
                    mainHeight = mainDiameter;

                    _bmECObject.ClearPorts();

                    _bmECObject.AddPort(mainPort_round);
                    _bmECObject.AddPort(runPort_round);
                }
                else if (legType.Equals("OVAL") && connectionType != null &&
                         connectionType != legType)
                {
                    if (mainPort_oval == null)
                    {
                        mainPort_oval = new OvalGasPort();
                    }

                    if (runPort_oval == null)
                    {
                        runPort_oval = new OvalGasPort();
                    }

                    mainPort_oval.Width = mainWidth;
                    mainPort_oval.Height = mainHeight;

                    runPort_oval.Width = runWidth;
                    runPort_oval.Height = runHeight;

                    //Update the port list
                    _bmECObject.ClearPorts();

                    _bmECObject.AddPort(mainPort_oval);
                    _bmECObject.AddPort(runPort_oval);
                }

                //Now assign ports based on current connection types...
                var port1Orientation = DVector3d.FromXYZ(0, 0, 1);

                var port1Location = DPoint3d.FromXYZ(0, 0, 0);
                var port1Direction = DVector3d.FromXYZ(-1, 0, 0);

                _ports[0].ID = 1;
                _ports[0].Name = "MAIN_PORT";
                _ports[0].Location = port1Location;
                _ports[0].Orientation = port1Orientation;
                _ports[0].Direction = port1Direction;
                // The casts assume _ports[0] already holds a port of the legType shape. A mismatch
                // throws InvalidCastException, which Create3DElements catches.
                if (legType.Equals("RECTANGULAR"))
                {
                    ((RectangularGasPort) _ports[0]).Width = mainWidth;
                    ((RectangularGasPort) _ports[0]).Height = mainHeight;
                }
                else if (legType.Equals("ROUND"))
                {
                    ((RoundGasPort) _ports[0]).Diameter = mainDiameter;
                }
                else if (legType.Equals("OVAL"))
                {
                    ((OvalGasPort) _ports[0]).Width = mainWidth;
                    ((OvalGasPort) _ports[0]).Height = mainHeight;
                }


                var port2Location = DPoint3d.FromXYZ(length, 0, 0);
                var port2Direction = DVector3d.FromXYZ(1, 0, 0);

                if (_ports.Count > 1)
                {
                    _ports[1].ID = 2;
                    _ports[1].Name = "RUN_PORT";
                    _ports[1].Location = port2Location;
                    _ports[1].Orientation = port1Orientation;
                    _ports[1].Direction = port2Direction;

                    if (legType.Equals("RECTANGULAR"))
                    {
                        ((RectangularGasPort) _ports[1]).Width = runWidth;
                        ((RectangularGasPort) _ports[1]).Height = runHeight;
                    }
                    else if (legType.Equals("ROUND"))
                    {
                        ((RoundGasPort) _ports[1]).Diameter = runDiameter;
                    }
                    else if (legType.Equals("OVAL"))
                    {
                        ((OvalGasPort) _ports[1]).Width = runWidth;
                        ((OvalGasPort) _ports[1]).Height = runHeight;
                    }
                }


                // Each entry in _ports, including the supply port when present, becomes a port
                // placement point.
                _placementPoints.Clear();

                foreach (GasPort port in _ports)
                {
                    var p = new PlacementPoint(port) {IsPort = true};
                    _placementPoints.Add(p);
                }

                //add the elec supply port
                if (eleSupplyPort == null)
                    {
                    eleSupplyPort = new RoundGasPort();
                    }

                // Supply port at mid-length on the -Y face, pointing outward. Example: length 40,
                // width 20 gives (20, -10, 0).
                var eleLocation = DPoint3d.FromXYZ(length * 0.5, -width * 0.5, 0);
                var eleDirection = DVector3d.FromXYZ(0, -1, 0);

                eleSupplyPort.ID = 3;
                eleSupplyPort.Name = "ELE_SUPPLY_PORT";
                eleSupplyPort.Diameter = m_eleSupplyDia;

                eleSupplyPort.EndPreparation = "HVAC_PLAIN_END";
                eleSupplyPort.EndPreparationLength = 0;
                eleSupplyPort.EndPreparationSize = 0;
                eleSupplyPort.isFixedEndprep = true;

                eleSupplyPort.Direction = eleDirection;
                eleSupplyPort.Orientation = port1Orientation;
                eleSupplyPort.Location = eleLocation;

                // With exactly two ports, the list lacks the supply port, so it is added to the
                // object here.
                if (_ports.Count == 2)
                    {
                    _bmECObject.AddPort(eleSupplyPort);
                    }


                // The object's port list is finally replaced by _ports. _ports decides which ports
                // the component exposes.
                _bmECObject.Ports.Clear();
                _bmECObject.Ports.AddRange(_ports);
            }
        }
    }
