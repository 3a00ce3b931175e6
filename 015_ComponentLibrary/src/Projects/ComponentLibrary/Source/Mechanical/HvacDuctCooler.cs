/*
 * Models a duct cooler as a box-shaped HVAC component. It has a duct connection at each end (main
 * port at x = 0, run port at x = length) and two round coil pipes (inlet and outlet fluid ports)
 * on one side face. Setup runs base.Setup and then setFittingDefaults, which reads the component
 * properties, clamps them to workable ranges, writes any changed value back and stores the results
 * in fields. Setup then positions and sizes the four ports from those fields. Create3DElements
 * calls Setup first, then builds the body, end connections, coil pipes and cell graphics into the
 * shared _elements list, so the geometry depends on fields that Setup fills.
 */
using System;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Manage an duct cooler component
    /// </summary>
    public class HvacDuctCooler : HvacComponent
    {
        /// <summary>
        /// cellNames and scale both come from GetCellNamesFromSymbol(cellSymbolName);
        /// create3DProfile reads cellNames[0] and cellNames[2], so the symbol must yield at least
        /// three names.
        /// </summary>
        private string cellLibName;
        private string cellSymbolName;
        private List<string> cellNames;

        /// <summary>
        /// Body size: length runs along x from 0 to length. Width and height form the
        /// cross-section, which the pipe-location formulas treat as centred on the x axis (side
        /// faces at y = ±width/2, bottom at z = -height/2).
        /// </summary>
        private double length;
        private double height;
        private double width;

        /// <summary>
        /// Size of the end connections; which of these is used depends on legType (diameter for
        /// ROUND, width and height otherwise).
        /// </summary>
        private double mainDiameter;
        private double mainHeight;
        private double mainWidth;

        /// <summary>
        /// Run-end sizes are copied from the main sizes after clamping, so both ends always match.
        /// </summary>
        private double runDiameter;
        private double runHeight;
        private double runWidth;

        /// <summary>
        /// legType holds the connection shape. After setFittingDefaults an empty value becomes
        /// RECTANGULAR, and the geometry and port code compare it with RECTANGULAR, ROUND and OVAL.
        /// </summary>
        private double scale;
        private string legType;

        private string m_coolerType;
        /// <summary>
        /// Upper-cased side name; "LEFT" puts the coil pipes on the +y face, and any other value
        /// puts them on the -y face.
        /// </summary>
        private string m_connectSide;
        private double m_inletDia, m_outletDia;
        private double m_inletLength, m_outletLength;

        /// <summary>
        /// Height of the pipe centres above the body's bottom face, clamped so that both pipes fit
        /// inside the height.
        /// </summary>
        private double m_connectBottomOffset;
        /// <summary>
        /// Points on the side face where the inlet and outlet pipes start, at one quarter and three
        /// quarters of the length.
        /// </summary>
        private DPoint3d m_inletLocation;
        private DPoint3d m_outletLocation;


        // Port declarations
        RectangularGasPort mainPort_rect, runPort_rect;
        /// <summary>
        /// Shape-specific port objects that Setup creates on demand and attaches when the
        /// connection shape differs from the previous one.
        /// </summary>
        RoundGasPort mainPort_round, runPort_round;
        OvalGasPort mainPort_oval, runPort_oval;
        /// <summary>
        /// Coil pipe connections; Setup places them at the outer tips of the pipes.
        /// </summary>
        FluidPort inletPort, outletPort;



        /// <summary>
        /// Initializes a new instance of the HvacDuctCooler class
        /// </summary>
        public HvacDuctCooler()
        {
            // Add Ports
            mainPort_rect = new RectangularGasPort();
            // The order of _ports matters: index 0 is the main end, 1 the run end, 2 the inlet and
            // 3 the outlet. Setup and createCenterLine address the ports by these indices.
            mainPort_rect.ID = 1;
            mainPort_rect.Name = "MAIN_PORT";
            runPort_rect = new RectangularGasPort();
            runPort_rect.ID = 2;
            runPort_rect.Name = "RUN_PORT";
            _ports.Add(mainPort_rect);
            _ports.Add(runPort_rect);
            inletPort = new FluidPort();
            inletPort.ID = 3;
            inletPort.Name = "INLET_PORT";
            _ports.Add(inletPort);
            outletPort = new FluidPort();
            outletPort.ID = 4;
            outletPort.Name = "OUTLET_PORT";
            _ports.Add(outletPort);
        }
        /// <summary>
        /// Set some default values if properties are not set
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
            // Besides the list of cell names, this call returns through scale the scale factor
            // later passed to DisplayCellByView.
            cellNames = GetCellNamesFromSymbol(cellSymbolName, out scale);
            m_coolerType = GetPropertyAsString("TYPE", true);
            // Upper-casing makes the later "LEFT" and shape comparisons independent of how the
            // property was typed.
            m_coolerType = m_coolerType.ToUpper();
            m_connectSide = GetPropertyAsString("CONNECTION_SIDE", true);
            m_connectSide = m_connectSide.ToUpper();
            m_connectBottomOffset = GetPropertyAsDouble("CONNECTION_OFFSET", true);
            m_inletDia = GetPropertyAsDouble("INLET_DIAMETER", true);
            m_outletDia = GetPropertyAsDouble("OUTLET_DIAMETER", true);
            m_inletLength = GetPropertyAsDouble("INLET_LENGTH", true);
            m_outletLength = GetPropertyAsDouble("OUTLET_LENGTH", true);

            // Check properties for reasonable values, and modify the property
            // values if the properties are drastically off.
            if (legType.Equals(""))
                legType = "RECTANGULAR";
            // The chosen shape is written back as COMPONENT_SHAPE, so an empty CONNECTION_TYPE is
            // stored as RECTANGULAR.
            SetPropertyAsString("COMPONENT_SHAPE", legType, true);

            // The main connection may not be wider or taller than the body. Each clamp also
            // updates the stored property so that the model and its data agree.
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

            // The diameter is reduced to the smaller body dimension. Example: width 2, height 1.5,
            // diameter 1.8 gives width >= height, so the diameter becomes 1.5; when width equals
            // height only the first branch applies.
            if ((mainDiameter > width) || (mainDiameter > height))
            {
                if (width >= height)
                    mainDiameter = height;
                if (height > width)
                    mainDiameter = width;

                SetPropertyAsDouble("MAIN_DIAMETER", mainDiameter, true);
            }

            // The run end copies the main end after its clamps, so both ends share one size.
            runDiameter = mainDiameter;
            runHeight = mainHeight;
            runWidth = mainWidth;

            // These minimums apply after the connection clamps, which used the unraised values.
            // Example: width 0.3 and mainWidth 0.4 give mainWidth 0.3, and then width rises to 0.5
            // while mainWidth stays 0.3.
            if (length < 0.5)
            {
                length = 0.5;
                SetPropertyAsDouble("LENGTH", length, true);
            }

            if (height < 0.5)
            {
                height = 0.5;
                SetPropertyAsDouble("HEIGHT", height, true);
            }

            if (width < 0.5)
            {
                width = 0.5;
                SetPropertyAsDouble("WIDTH", width, true);
            }

            // The pipe diameter is kept within [0.25, length/2]. The length is already at least
            // 0.5, so the upper limit is never below the lower one. Each upper-limit check comes
            // after the lower-limit check and wins if both apply.
            if (m_inletDia < 0.25)
            {
                m_inletDia = 0.25;
                SetPropertyAsDouble("INLET_DIAMETER", m_inletDia, true);
            }
            if (m_inletDia > length * 0.5)
            {
                m_inletDia = length * 0.5;
                SetPropertyAsDouble("INLET_DIAMETER", m_inletDia, true);
            }
            if (m_inletLength < 0.1)
            {
                m_inletLength = 0.1;
                SetPropertyAsDouble("INLET_LENGTH", m_inletLength, true);
            }
            if (m_outletDia < 0.25)
            {
                m_outletDia = 0.25;
                SetPropertyAsDouble("OUTLET_DIAMETER", m_outletDia, true);
            }
            if (m_outletDia > length * 0.5)
            {
                m_outletDia = length * 0.5;
                SetPropertyAsDouble("OUTLET_DIAMETER", m_outletDia, true);
            }
            if (m_outletLength < 0.1)
            {
                m_outletLength = 0.1;
                SetPropertyAsDouble("OUTLET_LENGTH", m_outletLength, true);
            }
            // The side face lies at y = -width/2, and its sign flips to +width/2 for LEFT.
            // Example: width 1 with LEFT gives y = 0.5.
            double coilRunLocationY = -width * 0.5;
            if (m_connectSide.Equals("LEFT"))
                coilRunLocationY *= -1;
            // Four clamps run in order: inlet bounds first, then outlet bounds, and the last
            // applicable clamp wins. Example: height 1, inlet 0.4, outlet 0.6, offset 0.1 → 0.2
            // (inlet minimum) → 0.3 (outlet minimum), which passes both upper checks.
            if (m_connectBottomOffset < m_inletDia * 0.5)
            {
                m_connectBottomOffset = m_inletDia * 0.5;
                SetPropertyAsDouble("CONNECTION_OFFSET", m_connectBottomOffset, true);
            }
            if (m_connectBottomOffset > (height - m_inletDia * 0.5))
            {
                m_connectBottomOffset = height - m_inletDia * 0.5;
                SetPropertyAsDouble("CONNECTION_OFFSET", m_connectBottomOffset, true);
            }
            if (m_connectBottomOffset < m_outletDia * 0.5)
            {
                m_connectBottomOffset = m_outletDia * 0.5;
                SetPropertyAsDouble("CONNECTION_OFFSET", m_connectBottomOffset, true);
            }
            if (m_connectBottomOffset > (height - m_outletDia * 0.5))
            {
                m_connectBottomOffset = height - m_outletDia * 0.5;
                SetPropertyAsDouble("CONNECTION_OFFSET", m_connectBottomOffset, true);
            }
            // Z is measured up from the bottom face at -height/2. Example: length 2 gives the
            // inlet at x = 0.5 and the outlet at x = 1.5.
            m_inletLocation = DPoint3d.FromXYZ(length * 0.25, coilRunLocationY, -height * 0.5 + m_connectBottomOffset);
            m_outletLocation = DPoint3d.FromXYZ(length * 0.75, coilRunLocationY, -height * 0.5 + m_connectBottomOffset);
        }

        /// <summary>
        /// Create and return the graphical display elements of the 3D profile
        /// </summary>
        /// <returns>The elements of the graphical display elements</returns>
        private List<ElementHolder> create3DProfile()
        {
            // The shared _elements list is reset, so this method's output replaces anything added
            // before it. Create3DElements appends its further pieces only after this call.
            _elements.Clear();
            BMGatheredElement gatheredElem = _app.CreateGatheredElement();
            BMechEndData mainendData = new BMechEndData();
            mainendData.Width = width;
            mainendData.Depth = height;
            mainendData.Shape = BMdEndShape.Rectangular;
            gatheredElem.Cursor.Initialize();
            gatheredElem.Cursor.Location = DPoint3d.Zero;
            // The body is a rectangular surface extruded over the full length from the origin.
            gatheredElem.AddSurface(mainendData, mainendData, DPoint3d.Zero, BMdGraphicsType.Primary, BMdComponentType.Equipment, length);

            // Create the connections
            BMechEndData connectionEndData = new BMechEndData();
            // Connection cross-section for the chosen shape; a legType outside the three known
            // shapes leaves connectionEndData unset.
            if (legType.Equals("RECTANGULAR"))
            {
                connectionEndData.Width = mainWidth;
                connectionEndData.Depth = mainHeight;
                connectionEndData.Shape = BMdEndShape.Rectangular;
            }
            else if (legType.Equals("ROUND"))
            {
                connectionEndData.Width = mainDiameter;
                connectionEndData.Depth = mainDiameter;
                connectionEndData.Shape = BMdEndShape.Round;
            }
            else if (legType.Equals("OVAL"))
            {
                connectionEndData.Width = mainWidth;
                connectionEndData.Depth = mainHeight;
                connectionEndData.Shape = BMdEndShape.OpenOval;
            }

            // Start end
            gatheredElem.Cursor.Initialize();
            // At each end, a difference element joins the body section to the connection section,
            // first at the origin and then at x = length.
            gatheredElem.AddDifference(mainendData, connectionEndData, DPoint3d.Zero, BMdComponentType.None, BMdGraphicsType.Primary);

            // End end
            gatheredElem.Cursor.Location = DPoint3d.FromXYZ(length, 0, 0);
            gatheredElem.AddDifference(mainendData, connectionEndData, DPoint3d.Zero, BMdComponentType.None, BMdGraphicsType.Primary);

            // The same end data is now reused as a round pipe section of the inlet diameter.
            mainendData.Width = m_inletDia;
            mainendData.Depth = mainendData.Width;
            mainendData.Shape = BMdEndShape.Round;
            
            // Inlet coil run
            gatheredElem.Cursor.Initialize();
            gatheredElem.Cursor.Location = m_inletLocation;
            // The cursor is turned ±90 degrees so that the pipe extrudes outward: toward +y for
            // LEFT, toward -y otherwise. This matches the fluid port directions set in Setup.
            if (m_connectSide.Equals("LEFT"))
                gatheredElem.Cursor.Rotate(BMdCursorDirection.face, Angle.DegreesToRadians(90));
            else
                gatheredElem.Cursor.Rotate(BMdCursorDirection.face, Angle.DegreesToRadians(-90));
            gatheredElem.AddSurface(mainendData, mainendData, DPoint3d.Zero, BMdGraphicsType.Primary, BMdComponentType.Equipment, m_inletLength);
            mainendData.Width = m_outletDia;
            mainendData.Depth = mainendData.Width;
            gatheredElem.Cursor.Initialize();
            gatheredElem.Cursor.Location = m_outletLocation;
            if (m_connectSide.Equals("LEFT"))
                gatheredElem.Cursor.Rotate(BMdCursorDirection.face, Angle.DegreesToRadians(90));
            else
                gatheredElem.Cursor.Rotate(BMdCursorDirection.face, Angle.DegreesToRadians(-90));
            gatheredElem.AddSurface(mainendData, mainendData, DPoint3d.Zero, BMdGraphicsType.Primary, BMdComponentType.Equipment, m_outletLength);
            // All gathered surfaces and differences become a single element.
            _elements.Add(gatheredElem.Create());

            ElementHolder multilineElem;
            DMatrix3d rotMat;

            rotMat = new DMatrix3d();
            rotMat.InitIdentity();

            // Coil Top Cells
            ElementHolder cellElem = _app.DisplayCellByView(cellLibName, cellNames[0], width, height, length, 1, rotMat, DPoint3d.Zero, scale);
            _elements.Add(cellElem);
            // Coil Bottom Cell
            multilineElem = (ElementHolder)cellElem.Clone();
            _app.TranslateElement(multilineElem, rotMat, DPoint3d.FromXYZ(0, 0, -height));
            _elements.Add(multilineElem);

            // Coil Front Cell
            cellElem = _app.DisplayCellByView(cellLibName, cellNames[2], width, height, length, 5, rotMat, DPoint3d.Zero, scale);
            _elements.Add(cellElem);
            // Coil Back Cell
            multilineElem = (ElementHolder)cellElem.Clone();
            _app.TranslateElement(multilineElem, rotMat, DPoint3d.FromXYZ(0, width, 0));
            _elements.Add(multilineElem);

            // Every profile element gets primary graphics symbology.
            SetTypeAndSymbology(ref _elements, BMdGraphicsType.Primary);
            return _elements;
        }

        /// <summary>
        /// Create and return the graphical display elements of the centerline
        /// </summary>
        /// <returns>The elements of the graphical display elements</returns>
        private List<ElementHolder> createCenterLine()
        {
            // Centerline
            List<ElementHolder> centerElems = new List<ElementHolder>();
            // After Setup, the centerline runs from the main port at the origin to the run port at
            // (length, 0, 0).
            centerElems.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));
            if (centerElems != null)
                SetTypeAndSymbology(ref centerElems, BMdGraphicsType.CenterLine);

            return centerElems;
        }

        /// <summary>
        /// Build all the elements of the component
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            // Any exception is swallowed, so the caller gets whatever elements were added before
            // the failure, possibly an empty list.
            _elements = new List<ElementHolder>();

            try
            {
                // Setup must run first because the profile, end preps and centerline all read the
                // fields and port locations it sets.
                Setup();    // Adjust input properties, set defaults
                create3DProfile();
                _elements.AddRange(CreateHvacEndPreps());
                if (_addcenterline)
                    _elements.AddRange(createCenterLine());

            }
            catch (Exception)
            {
            }
            return _elements;
        }

        /// <summary>
        /// Clamps the properties and positions the ports; Create3DElements calls it before building
        /// geometry.
        /// </summary>
        public override void Setup()
        {
            // checkType is the shape from the previous Setup call. On the first call legType is
            // null, so the shape is inferred from the type of _ports[0], which the constructor
            // makes rectangular.
            string checkType = this.legType;

            if (checkType == null)
            {
                if (_ports[0].GetType() == typeof(RectangularGasPort))
                    checkType = "RECTANGULAR";
                else if (_ports[0].GetType() == typeof(RoundGasPort))
                    checkType = "ROUND";
                else if (_ports[0].GetType() == typeof(OvalGasPort))
                    checkType = "OVAL";
            }
            base.Setup();

            setFittingDefaults();

            // When the shape has changed since the last call, the port objects on _bmECObject are
            // replaced by a main/run pair of the new shape, each created only if still null.
            if (legType.Equals("RECTANGULAR") && checkType != null && checkType != legType)
            {

                if (mainPort_rect == null)
                    mainPort_rect = new RectangularGasPort();

                if (runPort_rect == null)
                    runPort_rect = new RectangularGasPort();


                mainPort_rect.Width = mainWidth;
                mainPort_rect.Height = mainHeight;


                runPort_rect.Width = runWidth;
                runPort_rect.Height = runHeight;


                _bmECObject.ClearPorts();
                _bmECObject.AddPort(mainPort_rect);
                _bmECObject.AddPort(runPort_rect);


            }
            else if (legType.Equals("ROUND") && checkType != null && checkType != legType)
            {

                if (mainPort_round == null)
                    mainPort_round = new RoundGasPort();

                if (runPort_round == null)
                    runPort_round = new RoundGasPort();


                mainPort_round.Diameter = mainDiameter;
                runPort_round.Diameter = runDiameter;

                // For round connections, the width and height fields are set to the diameter so
                // that later size-based code sees a consistent square.
                mainWidth = mainDiameter;
                mainHeight = mainDiameter;
                _bmECObject.ClearPorts();
                _bmECObject.AddPort(mainPort_round);
                _bmECObject.AddPort(runPort_round);


            }
            else if (legType.Equals("OVAL") && checkType != null && checkType != legType)
            {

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

            // Main port at the origin facing -x, run port at x = length facing +x, both with +z as
            // orientation.
            DVector3d axisVec = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            DPoint3d startPos = DPoint3d.FromXYZ(0, 0, 0);
            DVector3d startDir = DVector3d.FromXYZ(-1.0, 0, 0);
            _ports[0].ID = 1;
            _ports[0].Name = "MAIN_PORT";
            _ports[0].Location = startPos;
            _ports[0].Orientation = axisVec;
            _ports[0].Direction = startDir;
            // The casts require _ports[0] to hold the port class that matches legType.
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

            DPoint3d endPos = DPoint3d.FromXYZ(length, 0, 0);
            DVector3d endDir = DVector3d.FromXYZ(1.0, 0, 0);
            // The run port is set only when a second entry exists, although the placement point
            // below reads _ports[1] regardless.
            if (_ports.Count > 1)
            {
                _ports[1].ID = 2;
                _ports[1].Name = "RUN_PORT";
                _ports[1].Location = endPos;
                _ports[1].Orientation = axisVec;
                _ports[1].Direction = endDir;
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
            // Placement points are rebuilt each call from the main and run ports, in that order.
            _placementPoints.Clear();
            PlacementPoint pt = new PlacementPoint(_ports[0]);
            pt.IsPort = true;
            _placementPoints.Add(pt);

            pt = new PlacementPoint(_ports[1]);
            pt.IsPort = true;
            _placementPoints.Add(pt);

            // Each fluid port sits at the outer tip of its pipe, offset from the side-face point
            // by the pipe length along ±y. Example: width 1, LEFT, inlet length 0.2 gives a port
            // at y = 0.7 facing +y.
            inletPort.Orientation = axisVec;
            if (m_connectSide.Equals("LEFT"))
            {
                inletPort.Location = DPoint3d.FromXYZ(m_inletLocation.X, m_inletLocation.Y + m_inletLength, m_inletLocation.Z);
                inletPort.Direction = DVector3d.FromXYZ(0.0, 1.0, 0);
            }
            else
            {
                inletPort.Location = DPoint3d.FromXYZ(m_inletLocation.X, m_inletLocation.Y - m_inletLength, m_inletLocation.Z);
                inletPort.Direction = DVector3d.FromXYZ(0.0, -1.0, 0);
            }
            inletPort.Diameter = m_inletDia;

            outletPort.Orientation = axisVec;
            if (m_connectSide.Equals("LEFT"))
            {
                outletPort.Location = DPoint3d.FromXYZ(m_outletLocation.X, m_outletLocation.Y + m_outletLength, m_outletLocation.Z);
                outletPort.Direction = DVector3d.FromXYZ(0.0, 1.0, 0);
            }
            else
            {
                outletPort.Location = DPoint3d.FromXYZ(m_outletLocation.X, m_outletLocation.Y - m_outletLength, m_outletLocation.Z);
                outletPort.Direction = DVector3d.FromXYZ(0.0, -1.0, 0);
            }
            outletPort.Diameter = m_outletDia;

            // With only two entries in _ports, the fluid ports are added to _bmECObject. With
            // more, entries 2 and 3 are updated in place from the computed inlet and outlet
            // values.
            if (_ports.Count == 2)
            {
                _bmECObject.AddPort(inletPort);
                _bmECObject.AddPort(outletPort);
            }
            else if (_ports.Count > 2)
            {
                _ports[2].Location = inletPort.Location;
                _ports[2].Direction = inletPort.Direction;
                ((FluidPort)_ports[2]).Diameter = m_inletDia;
                if (_ports.Count > 3)
                {
                    _ports[3].Location = outletPort.Location;
                    _ports[3].Direction = outletPort.Direction;
                    ((FluidPort)_ports[3]).Diameter = m_outletDia;
                }
            }

            // The object's port list is rebuilt to hold exactly the entries of _ports, in order.
            _bmECObject.Ports.Clear();
            _bmECObject.Ports.AddRange(_ports);
        }


        /// <summary>
        /// Returns an empty list, so this component produces no insulation geometry.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            return new List<ElementHolder>();
        }

    }
}
