/*
 * Builds the geometry and connection ports of an HVAC air filter: a rectangular body of LENGTH by
 * WIDTH by HEIGHT, with one end connection at each end whose shape (rectangular, round or oval)
 * comes from CONNECTION_TYPE. Setup first reads and clamps the property values through
 * setFittingDefaults. If the connection shape differs from the one it had before, Setup swaps in
 * ports of the matching class. It then places both ports and rebuilds the placement points and the
 * ECObject's port list. Create3DElements calls Setup before any geometry is built, because
 * create3DProfile and createCenterLine read the fields and port locations that Setup fills.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    /// <summary>
    /// A two-port component: _ports[0] is the main port at the origin and _ports[1] is the run port
    /// at x = length, with the body running between them along X.
    /// </summary>
    public class HvacAirFilter : HvacComponent
        {
        #region Private variables

        private string cellLibName;
        private string cellSymbolName;
        /// <summary>
        /// Filled from the cell symbol. create3DProfile reads entries 0 and 2, so the symbol has to
        /// yield at least three names.
        /// </summary>
        private List<string> cellNames;
        private double length;
        private double height;
        private double width;
        private double mainDiameter;
        private double mainHeight;
        private double mainWidth;
        private double runDiameter;
        private double runHeight;
        private double runWidth;
        /// <summary>
        /// Output value of GetCellNamesFromSymbol, passed unchanged to each DisplayCellByView call.
        /// </summary>
        private double scale;
        /// <summary>
        /// Null until the first Setup. After setFittingDefaults it is never empty, because an empty
        /// property becomes RECTANGULAR. Setup compares its old and new values to detect a change
        /// of shape.
        /// </summary>
        private string legType;

        //end ports
        private RectangularGasPort mainPort_rect = null;
        /// <summary>
        /// One cached port per shape for each end. Setup creates these lazily, so switching back to
        /// a shape reuses the port object made earlier.
        /// </summary>
        private RectangularGasPort runPort_rect = null;
        private RoundGasPort mainPort_round = null;
        private RoundGasPort runPort_round = null;
        private OvalGasPort mainPort_oval = null;
        private OvalGasPort runPort_oval = null;
        #endregion Private variables

        #region Constructor

        /// <summary>
        /// Starts with rectangular ports so that _ports already holds two entries, which Setup
        /// reads when it infers the initial shape on its first call.
        /// </summary>
        public HvacAirFilter()
            {
            mainPort_rect = new RectangularGasPort ();
            mainPort_rect.ID = 1;
            mainPort_rect.Name = "MAIN_PORT";

            runPort_rect = new RectangularGasPort ();
            runPort_rect.ID = 2;
            runPort_rect.Name = "RUN_PORT";


            _ports.Add(mainPort_rect);
            _ports.Add(runPort_rect);
            }

        #endregion Constructor

        #region Private methods

        /// <summary>
        /// Loads the dimensions into fields and clamps the main port so it fits inside the body
        /// cross-section. Any clamped value is written back to its property so the stored
        /// properties agree with the geometry.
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

            // An unset connection type is treated as rectangular, and the result is stored as
            // COMPONENT_SHAPE on the next line.
            if (legType.Equals(""))
                legType = "RECTANGULAR";

            SetPropertyAsString("COMPONENT_SHAPE", legType, true);

            // From tech quote, the main ports of rectangular filter have to be smaller or
            // equal to the ports of the inlet and outlet.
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

            // From tech quote, the main ports of round filter are smaller or
            // equal to the width and height of the inlet and outlet.
            if (mainDiameter > width || mainDiameter > height)
                {
                // Clamps the diameter to the smaller body side; when the sides are equal, the
                // first branch applies. Example: width 300, height 200 and diameter 250 give 250 >
                // 200, and since width >= height the diameter becomes 200.
                if (width >= height)
                    mainDiameter = height;

                if (height > width)
                    mainDiameter = width;

                SetPropertyAsDouble("MAIN_DIAMETER", mainDiameter, true);
                }

            // The run port always takes the main port's sizes, so both ends are identical.
            runDiameter = mainDiameter;
            runHeight = mainHeight;
            runWidth = mainWidth;
            }

        /// <summary>
        /// Adds a rectangular body swept along X for length. At x = 0 and x = length it adds a
        /// profile that is the body rectangle minus the main port shape, then adds filter cells
        /// from the cell library.
        /// </summary>
        private List<ElementHolder> create3DProfile()
            {
            _elements.Clear();
            BMGatheredElement unionElement = _app.CreateGatheredElement();
            BMechEndData ecoGE1 = new BMechEndData();
            ecoGE1.Width = width;
            ecoGE1.Depth = height;
            ecoGE1.Shape = BMdEndShape.Rectangular;
            unionElement.Cursor.Initialize();
            unionElement.Cursor.Location = DPoint3d.Zero;
            unionElement.AddSurface(ecoGE1, ecoGE1, DPoint3d.Zero, BMdGraphicsType.Profile, BMdComponentType.Body, length);

            BMechEndData ecoGE2 = new BMechEndData();

            // For a value other than the three shapes, ecoGE2 keeps its default-constructed
            // values.
            if (legType.Equals("RECTANGULAR"))
                {
                ecoGE2.Width = mainWidth;
                ecoGE2.Depth = mainHeight;
                ecoGE2.Shape = BMdEndShape.Rectangular;
                }
            else if (legType.Equals("ROUND"))
                {
                ecoGE2.Width = mainDiameter;
                ecoGE2.Depth = mainDiameter;
                ecoGE2.Shape = BMdEndShape.Round;
                }
            else if (legType.Equals("OVAL"))
                {
                ecoGE2.Width = mainWidth;
                ecoGE2.Depth = mainHeight;
                ecoGE2.Shape = BMdEndShape.Oval;
                }

            // The cursor is reset before the first end ring and moved to x = length before the
            // second, so both rings use the same profiles at the two ends of the body.
            unionElement.Cursor.Initialize();
            unionElement.AddDifference(ecoGE1, ecoGE2, DPoint3d.Zero, BMdComponentType.None, BMdGraphicsType.Profile);
            unionElement.Cursor.Location = DPoint3d.FromXYZ(length, 0, 0);
            unionElement.AddDifference(ecoGE1, ecoGE2, DPoint3d.Zero, BMdComponentType.None, BMdGraphicsType.Profile);

            _elements.Add(unionElement.Create());

            ElementHolder cell;

            DMatrix3d rotationMatrix;
            rotationMatrix = new DMatrix3d ();
            rotationMatrix.InitIdentity();

            // Places cellNames[0] at the origin, then a clone moved down by height. It then places
            // cellNames[2] and a clone moved along Y by width. The identity matrix means no
            // rotation is applied.
            ElementHolder newcell = _app.DisplayCellByView(cellLibName, cellNames[0], width, height, length, 1, rotationMatrix, DPoint3d.Zero,
                scale);

            _elements.Add(newcell);

            cell = (ElementHolder)newcell.Clone();
            _app.TranslateElement(cell, rotationMatrix, DPoint3d.FromXYZ(0.0, 0.0,-height));
            _elements.Add(cell);

            newcell = _app.DisplayCellByView(cellLibName, cellNames[2], width, height, length, 5, rotationMatrix, DPoint3d.Zero,
                scale);

            _elements.Add(newcell);

            cell = (ElementHolder)newcell.Clone();
            _app.TranslateElement(cell, rotationMatrix, DPoint3d.FromXYZ(0.0, width, 0.0));
            _elements.Add(cell);

            // Set type and symbology on holders
            SetTypeAndSymbology(ref _elements, BMdGraphicsType.Profile);

            // Returns the shared _elements list it filled. Create3DElements ignores this return
            // value and keeps using the field.
            return (_elements);
            }

        private List<ElementHolder> createCenterLine()
            {
            List<ElementHolder> line = new List<ElementHolder>();
            // Draws the line from the main port to the run port, so it relies on Setup having set
            // both port locations.
            line.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));

            if (line != null)
                SetTypeAndSymbology(ref line, BMdGraphicsType.CenterLine);
            return (line);
            }

        #endregion Private methods

        #region Public implementation

        /// <summary>
        /// Runs Setup, then the body, end preps and an optional centre line, all into _elements.
        /// Any exception is caught, and the method returns whatever was added before the failure.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            _elements = new List<ElementHolder>();

            try
                {
                Setup();

                create3DProfile();

                _elements.AddRange(CreateHvacEndPreps());

                if (_addcenterline)
                    {
                    _elements.AddRange(createCenterLine());
                    }
                }
            catch(Exception){}

            return (_elements);
            }

        public override void Setup()
            {
            // Captures the previous shape before setFittingDefaults overwrites legType. On the
            // first call legType is null, so the shape is inferred from the class of the first
            // port instead.
            string legtype = legType;

            if (legtype == null )
                {
                if (_ports[0].GetType() == typeof(RectangularGasPort))
                    legtype = "RECTANGULAR";
                else if (_ports[0].GetType() == typeof(RoundGasPort))
                    legtype = "ROUND";
                else if (_ports[0].GetType() == typeof(OvalGasPort))
                    legtype = "OVAL";
                }

            base.Setup();
            setFittingDefaults();

            // Only when the shape has changed does it swap both ports for the cached ports of the
            // new class and replace them by index in the ECObject. Otherwise the existing port
            // objects are kept.
            if (legType.Equals("RECTANGULAR") && legtype != null && legtype != legType)
                {
                if (mainPort_rect == null)
                    mainPort_rect = new RectangularGasPort();

                if (runPort_rect == null)
                    runPort_rect = new RectangularGasPort();

                mainPort_rect.Width = mainWidth;
                mainPort_rect.Height = mainHeight;

                runPort_rect.Width = runWidth;
                runPort_rect.Height = runHeight;

                _ports.Clear();
                _ports.Add(mainPort_rect);
                _ports.Add(runPort_rect);
                _bmECObject.ReplacePort(mainPort_rect, _bmECObject.Ports[0]);
                _bmECObject.ReplacePort(runPort_rect, _bmECObject.Ports[1]);
                }
            else if (legType.Equals("ROUND") && legtype != null && legtype != legType)
                {
                if (mainPort_round == null)
                    mainPort_round = new RoundGasPort();
                
                if (runPort_round == null)
                    runPort_round = new RoundGasPort();

                mainPort_round.Diameter = mainDiameter;
                runPort_round.Diameter = runDiameter;
                // For round ends, the main width and height follow the diameter.
                mainWidth = mainDiameter;
                mainHeight = mainDiameter;

                _ports.Clear();
                _ports.Add(mainPort_round);
                _ports.Add(runPort_round);
                _bmECObject.ReplacePort(mainPort_round, _bmECObject.Ports[0]);
                _bmECObject.ReplacePort(runPort_round, _bmECObject.Ports[1]);
                }
            else if (legType.Equals("OVAL") && legtype != null && legtype != legType)
                {
                if (mainPort_oval == null)
                    mainPort_oval = new OvalGasPort();
                
                if (runPort_oval == null)
                    runPort_oval = new OvalGasPort();
                
                mainPort_oval.Width = mainWidth;
                mainPort_oval.Height = mainHeight;

                runPort_oval.Width = runWidth;
                runPort_oval.Height = runHeight;

                _ports.Clear();
                _ports.Add(mainPort_oval);
                _ports.Add(runPort_oval);
                _bmECObject.ReplacePort(mainPort_oval, _bmECObject.Ports[0]);
                _bmECObject.ReplacePort(runPort_oval, _bmECObject.Ports[1]);
                }

            // Both ports share the Z-up orientation. The main port sits at the origin facing -X,
            // and the run port sits at x = length facing +X, so the two ends point away from each
            // other.
            DVector3d orientation = DVector3d.FromXYZ(0, 0, 1);
            DPoint3d location = DPoint3d.FromXYZ(0, 0, 0);
            DVector3d dir = DVector3d.FromXYZ(-1, 0, 0);

            _ports[0].ID = 1;
            _ports[0].Name = "MAIN_PORT";
            _ports[0].Location = location;
            _ports[0].Orientation = orientation;
            _ports[0].Direction = dir;
            // These casts rely on _ports holding the port class that matches legType, which the
            // swap above ensures whenever the shape changed since the last Setup.
            if (legType.Equals("RECTANGULAR"))
                {
                ((RectangularGasPort)_ports[0]).Width = mainWidth;
                ((RectangularGasPort)_ports[0]).Height = mainHeight;
                }
            else if (legType.Equals("ROUND"))
                ((RoundGasPort)_ports[0]).Diameter = mainDiameter;
            else if (legType.Equals("OVAL"))
                {
                ((OvalGasPort)_ports[0]).Width = mainWidth;
                ((OvalGasPort)_ports[0]).Height = mainHeight;
                }

            location = DPoint3d.FromXYZ(length, 0, 0);
            dir = DVector3d.FromXYZ(1, 0, 0);
            // Guards the second port. The constructor and each swap branch leave two ports in the
            // list.
            if (_ports.Count > 1)
                {
                _ports[1].ID = 2;
                _ports[1].Name = "RUN_PORT";
                _ports[1].Location = location;
                _ports[1].Orientation = orientation;
                _ports[1].Direction = dir;
                if (legType.Equals("RECTANGULAR"))
                    {
                    ((RectangularGasPort)_ports[1]).Width = runWidth;
                    ((RectangularGasPort)_ports[1]).Height = runHeight;
                    }
                else if (legType.Equals("ROUND"))
                    ((RoundGasPort)_ports[1]).Diameter = runDiameter;
                else if (legType.Equals("OVAL"))
                    {
                    ((OvalGasPort)_ports[1]).Width = runWidth;
                    ((OvalGasPort)_ports[1]).Height = runHeight;
                    }
                }

            // Refresh the placement points
            _placementPoints.Clear();
            // Creates one placement point per port, marked as a port point, replacing the old
            // points cleared just above.
            foreach (GasPort port in _ports)
                {
                PlacementPoint pt = new PlacementPoint(port);
                pt.IsPort = true;
                _placementPoints.Add(pt);
                }

            // Refresh the ports in the ECObject
            _bmECObject.Ports.Clear();
            // Replaces the ECObject's port list wholesale, so it matches _ports in both order and
            // port instances.
            _bmECObject.Ports.AddRange(_ports);
            }

        /// <summary>
        /// This component has no insulation geometry, so an empty list is returned.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
            {
            System.Collections.Generic.List<ElementHolder> nilElements = new List<ElementHolder>();
            return (nilElements);
            }

        #endregion Public implementation
        }
    }
