/*
 * Models a duct heater as a parametric HVAC component: a rectangular body along X, one duct
 * connection at each end, and either an electric supply port or a pair of round pipe stubs on one
 * side face. Create3DElements calls Setup, which runs the base setup and then setFittingDefaults.
 * setFittingDefaults reads the properties, clamps them, writes any corrected value back, and
 * stores the results in fields. Setup places and sizes the ports from those fields, then
 * create3DProfile and createCenterLine build geometry from the same fields and port locations, so
 * Setup must run before either of them.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Holds every port object in fields so Setup can move, resize or swap the ones registered with
    /// the component each time it runs.
    /// </summary>
    public class HvacDuctHeater : HvacComponent
    {
        private String cellLibName;
        private String cellSymbolName;
        /// <summary>
        /// Filled from CELL_SYMBOL; create3DProfile reads entries 0 and 2, so the symbol must yield
        /// at least three names.
        /// </summary>
        private List<String> cellNames;

        private double length;
        private double height;
        private double width;

        private double mainDiameter;
        private double mainHeight;
        private double mainWidth;

        /// <summary>
        /// Copies of the main connection sizes, so the run end always matches the main end.
        /// </summary>
        private double runDiameter;
        private double runHeight;
        private double runWidth;

        private double m_inletDia;
        private double m_outletDia;
        private double m_eleSupplyDia;

        /// <summary>
        /// Lengths of the round pipe stubs; the inlet and outlet fluid ports sit at the far end of
        /// each stub, not on the body face.
        /// </summary>
        private double m_inletLength;
        private double m_outletLength;
        /// <summary>
        /// Height of the pipe centre line measured up from the bottom face of the body; clamped so
        /// each pipe's radius fits inside the body height.
        /// </summary>
        private double m_connectBottomOffset;

        /// <summary>
        /// Centre points of the pipes on the side face, set in setFittingDefaults and shared by the
        /// stub geometry and the port placement in Setup.
        /// </summary>
        private DPoint3d m_inletLocation;
        private DPoint3d m_outletLocation;
        private DPoint3d m_supplyLocation;

        /// <summary>
        /// Set through the out parameter of GetCellNamesFromSymbol and passed on to every
        /// DisplayCellByView call.
        /// </summary>
        private double scale;

        private String legType;
        private String m_heaterType;
        private String m_connectSide;

        /// <summary>
        /// Only the rectangular pair exists after construction; Setup creates the round or oval
        /// pair the first time the shape changes to it.
        /// </summary>
        private RectangularGasPort mainPort_rect = null;
        private RectangularGasPort runPort_rect = null;
        private RoundGasPort mainPort_round = null;
        private RoundGasPort runPort_round = null;
        private OvalGasPort mainPort_oval = null;
        private OvalGasPort runPort_oval = null;

        private RoundGasPort eleSupplyPort = null;
        private FluidPort inletPort = null;
        private FluidPort outletPort = null;

        /// <summary>
        /// Registers five ports in _ports with IDs 1 to 5: rectangular main and run ports, fluid
        /// inlet and outlet, and a round electric supply port whose end preparation is fixed to a
        /// plain end of zero length and size.
        /// </summary>
        public HvacDuctHeater()
            : base()
        {
            mainPort_rect = new RectangularGasPort();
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

            eleSupplyPort = new RoundGasPort();
            eleSupplyPort.ID = 5;
            eleSupplyPort.Name = "ELE_SUPPLY_PORT";
            eleSupplyPort.EndPreparation = "HVAC_PLAIN_END";
            eleSupplyPort.EndPreparationLength = 0.0;
            eleSupplyPort.EndPreparationSize = 0.0;
            eleSupplyPort.isFixedEndprep = true;
            _ports.Add(eleSupplyPort);
        }

        /// <summary>
        /// Loads every dimension and option into fields, then clamps them in a fixed order, writing
        /// each corrected value back with SetPropertyAsDouble so the stored property matches what
        /// is drawn.
        /// </summary>
        private void setFittingDefaults()
        {
            // Components default properties
            length = GetPropertyAsDouble("LENGTH", true);
            height = GetPropertyAsDouble("HEIGHT", true);
            width = GetPropertyAsDouble("WIDTH", true);

            mainDiameter = GetPropertyAsDouble("MAIN_DIAMETER", true);
            mainHeight = GetPropertyAsDouble("MAIN_HEIGHT", true);
            mainWidth = GetPropertyAsDouble("MAIN_WIDTH", true);

            legType = GetPropertyAsString("CONNECTION_TYPE", true);

            cellLibName = GetPropertyAsString("CELL_LIBRARY", true);
            cellSymbolName = GetPropertyAsString("CELL_SYMBOL", true);

            // Also fills scale through the out parameter.
            cellNames = this.GetCellNamesFromSymbol(cellSymbolName, out scale);

            m_heaterType = GetPropertyAsString("TYPE", true);
            // TYPE and CONNECTION_SIDE are upper-cased so the later comparisons with "ELECTRIC"
            // and "LEFT" accept input in any case.
            m_heaterType = m_heaterType.ToUpper();

            m_connectSide = GetPropertyAsString("CONNECTION_SIDE", true);
            m_connectSide = m_connectSide.ToUpper();

            m_connectBottomOffset = GetPropertyAsDouble("CONNECTION_OFFSET", true);

            m_inletDia = GetPropertyAsDouble("INLET_DIAMETER", true);
            m_outletDia = GetPropertyAsDouble("OUTLET_DIAMETER", true);
            // The supply port size does not come from a property; it is always 1.0.
            m_eleSupplyDia = 1.0;

            m_inletLength = GetPropertyAsDouble("INLET_LENGTH", true);
            m_outletLength = GetPropertyAsDouble("OUTLET_LENGTH", true);

            // An empty CONNECTION_TYPE falls back to RECTANGULAR before it is copied to
            // COMPONENT_SHAPE.
            if (legType.Equals(""))
                legType = "RECTANGULAR";

            SetPropertyAsString("COMPONENT_SHAPE", legType, true);

            // Checking input property values
            if (mainWidth > width)
            {
                // The connection is capped by the body using the width and height as read, before
                // the 0.5 minimums below are applied.
                mainWidth = width;
                SetPropertyAsDouble("MAIN_WIDTH", mainWidth, true);
            }

            if (mainHeight > height)
            {
                mainHeight = height;
                SetPropertyAsDouble("MAIN_HEIGHT", mainHeight, true);
            }

            // The diameter is capped at the smaller body side; for example width 12, height 8 and
            // diameter 10 fail the height test, and since width >= height the diameter becomes 8.
            if (mainDiameter > width || mainDiameter > height)
            {
                if (width >= height)
                    mainDiameter = height;

                if (height > width)
                    mainDiameter = width;

                SetPropertyAsDouble("MAIN_DIAMETER", mainDiameter, true);
            }

            // Run sizes are copied after the main sizes have been capped, so they carry the same
            // limits.
            runDiameter = mainDiameter;
            runHeight = mainHeight;
            runWidth = mainWidth;

            if (length < 0.5)   // Length must be larger than half of an inch for calculation errors
            {
                length = 0.5;
                SetPropertyAsDouble("LENGTH", length, true);
            }

            if (height < 0.5)   // Height must be larger than half of an inch for calculation errors
            {
                height = 0.5;
                SetPropertyAsDouble("HEIGHT", height, true);
            }

            if (width < 0.5)    // Width must be larger than half of an inch for calculation errors
            {
                width = 0.5;
                SetPropertyAsDouble("WIDTH", width, true);
            }

            // Each pipe diameter is kept between 0.25 and half the length. With the pipes centred
            // at a quarter and three quarters of the length, a radius of at most length/4 keeps
            // the inlet within 0..length/2 and the outlet within length/2..length. Because length
            // is at least 0.5 by now, the upper cap is never below the lower one.
            if (m_inletDia < 0.25)
            {
                m_inletDia = 0.25;
                SetPropertyAsDouble("INLET_DIAMETER", m_inletDia, true);
            }

            if (m_inletDia > (length * 0.5))
            {
                m_inletDia = length * 0.5;
                SetPropertyAsDouble("INLET_DIAMETER", m_inletDia, true);
            }

            // Stubs are at least 0.1 long.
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

            if (m_outletDia > (length * 0.5))
            {
                m_outletDia = length * 0.5;
                SetPropertyAsDouble("OUTLET_DIAMETER", m_outletDia, true);
            }

            if (m_outletLength < 0.1)
            {
                m_outletLength = 0.1;
                SetPropertyAsDouble("OUTLET_LENGTH", m_outletLength, true);
            }

            // The pipe face is at y = -width/2 unless the side is LEFT, which mirrors it; for
            // example width 12 gives y = -6, or y = +6 for LEFT.
            double side = -width * 0.5;
            if (m_connectSide.Equals("LEFT"))
                side = -side;

            // The inlet limits run first and the outlet limits second, so the outlet's range has
            // the final say. For example, height 10, inlet 2, outlet 4 and offset 0.5: the offset
            // is raised to 1 for the inlet, then to 2 for the outlet, which leaves it in the range
            // 2 to 8.
            if (m_connectBottomOffset < (m_inletDia * 0.5))
            {
                m_connectBottomOffset = m_inletDia * 0.5;
                SetPropertyAsDouble("CONNECTION_OFFSET", m_connectBottomOffset, true);
            }

            if (m_connectBottomOffset > (height - (m_inletDia * 0.5)))
            {
                m_connectBottomOffset = height - (m_inletDia * 0.5);
                SetPropertyAsDouble("CONNECTION_OFFSET", m_connectBottomOffset, true);
            }

            if (m_connectBottomOffset < (m_outletDia * 0.5))
            {
                m_connectBottomOffset = m_outletDia * 0.5;
                SetPropertyAsDouble("CONNECTION_OFFSET", m_connectBottomOffset, true);
            }

            if (m_connectBottomOffset > (height - (m_outletDia * 0.5)))
            {
                m_connectBottomOffset = height - (m_outletDia * 0.5);
                SetPropertyAsDouble("CONNECTION_OFFSET", m_connectBottomOffset, true);
            }

            // The body is centred on z = 0, so the bottom face is at -height/2. For example length
            // 20, height 10 and offset 2 give the inlet at x 5, the supply at x 10, the outlet at
            // x 15, all at z = -3.
            m_inletLocation = DPoint3d.FromXYZ(length * 0.25, side, -height * 0.5 + m_connectBottomOffset);
            m_outletLocation = DPoint3d.FromXYZ(length * 0.75, side, -height * 0.5 + m_connectBottomOffset);
            m_supplyLocation = DPoint3d.FromXYZ(length * 0.5, side, -height * 0.5 + m_connectBottomOffset);
        }

        /// <summary>
        /// Builds one gathered solid from the body, the two end frames and, for non-electric
        /// heaters, the two pipe stubs, then adds four cell symbol elements. It fills the _elements
        /// field directly, clearing it first, and returns that same list.
        /// </summary>
        private List<ElementHolder> create3DProfile()
        {
            _elements.Clear();

            BMGatheredElement eBuilder = _app.CreateGatheredElement();
            BMechEndData end_rect = new BMechEndData();

            end_rect.Width = width;
            end_rect.Depth = height;
            end_rect.Shape = BMdEndShape.RECTANGULAR;

            eBuilder.Cursor.Initialize();
            eBuilder.Cursor.Location = DPoint3d.Zero;
            // The body is a rectangle of width by height, extruded for the full length from the
            // origin.
            eBuilder.AddSurface(end_rect, end_rect, DPoint3d.Zero, BMdGraphicsType.SMARTSOLID, BMdComponentType.COMPONENT_SHAPE, length);

            // Connection outline for the ends, chosen from legType; ROUND uses the diameter for
            // both sides and OVAL is drawn as a D shape.
            BMechEndData end = new BMechEndData();

            if (legType.Equals("RECTANGULAR"))
            {
                end.Width = mainWidth;
                end.Depth = mainHeight;
                end.Shape = BMdEndShape.RECTANGULAR;
            }
            else if (legType.Equals("ROUND"))
            {
                end.Width = mainDiameter;
                end.Depth = mainDiameter;
                end.Shape = BMdEndShape.ROUND;
            }
            else if (legType.Equals("OVAL"))
            {
                end.Width = mainWidth;
                end.Depth = mainHeight;
                end.Shape = BMdEndShape.D_SHAPED;
            }

            eBuilder.Cursor.Initialize();
            // Each end gets a frame made of the body rectangle minus the connection outline, first
            // at x = 0 and then, with only the cursor location moved, at x = length.
            eBuilder.AddDifference(end_rect, end, DPoint3d.Zero, BMdComponentType.COMPONENT_EQUIPMENT, BMdGraphicsType.SMARTSOLID);

            eBuilder.Cursor.Location = DPoint3d.FromXYZ(length, 0, 0);
            eBuilder.AddDifference(end_rect, end, DPoint3d.Zero, BMdComponentType.COMPONENT_EQUIPMENT, BMdGraphicsType.SMARTSOLID);

            // Stubs are drawn only for non-electric heaters; an electric heater gets its supply
            // port in Setup and no stub geometry.
            if (!m_heaterType.Equals("ELECTRIC"))
            {
                // end_rect is reused as the round stub profile; this is safe only because the body
                // and both frames using the rectangle have already been added.
                end_rect.Width = m_inletDia;
                end_rect.Depth = end_rect.Width;
                end_rect.Shape = BMdEndShape.ROUND;

                eBuilder.Cursor.Initialize();
                eBuilder.Cursor.Location = m_inletLocation;
                // The rotation sign follows the connection side, matching the +Y or -Y direction
                // Setup gives the ports on that side.
                if (m_connectSide.Equals("LEFT"))
                    eBuilder.Cursor.Rotate(BMdCursorDirection.BMD_CURSOR_Y_DIRECTION, Angle.DegreesToRadians(90));
                else
                    eBuilder.Cursor.Rotate(BMdCursorDirection.BMD_CURSOR_Y_DIRECTION, Angle.DegreesToRadians(-90));
                eBuilder.AddSurface(end_rect, end_rect, DPoint3d.Zero, BMdGraphicsType.SMARTSOLID, BMdComponentType.COMPONENT_SHAPE, m_inletLength);

                end_rect.Width = m_outletDia;
                end_rect.Depth = end_rect.Width;

                eBuilder.Cursor.Initialize();
                eBuilder.Cursor.Location = m_outletLocation;
                if (m_connectSide.Equals("LEFT"))
                    eBuilder.Cursor.Rotate(BMdCursorDirection.BMD_CURSOR_Y_DIRECTION, Angle.DegreesToRadians(90));
                else
                    eBuilder.Cursor.Rotate(BMdCursorDirection.BMD_CURSOR_Y_DIRECTION, Angle.DegreesToRadians(-90));
                eBuilder.AddSurface(end_rect, end_rect, DPoint3d.Zero, BMdGraphicsType.SMARTSOLID, BMdComponentType.COMPONENT_SHAPE, m_outletLength);
            }

            // The gathered element is created only after every surface and difference has been
            // queued on the builder.
            _elements.Add(eBuilder.Create());

            ElementHolder element, newCell;
            DMatrix3d rMtx = new DMatrix3d();
            rMtx.InitIdentity();
            // Cell 0 is placed at the origin and a copy is shifted down by the body height; cell 2
            // is placed and a copy is shifted by width along Y. Both use the identity matrix.
            ElementHolder se = _app.DisplayCellByView(cellLibName, cellNames[0], width, height, length, 1, rMtx, DPoint3d.Zero, scale);
            _elements.Add(se);
            element = (ElementHolder)se.Clone();
            _app.TranslateElement(element, rMtx, DPoint3d.FromXYZ(0, 0, -height));
            _elements.Add(element);

            se = _app.DisplayCellByView(cellLibName, cellNames[2], width, height, length, 5, rMtx, DPoint3d.Zero, scale);
            _elements.Add(se);
            newCell = (ElementHolder)se.Clone();
            _app.TranslateElement(newCell, rMtx, DPoint3d.FromXYZ(0, width, 0));
            _elements.Add(newCell);

            // Type and symbology are applied to every element in the list, the gathered solid and
            // the cells alike.
            SetTypeAndSymbology(ref _elements, BMdGraphicsType.SMARTSOLID);

            return _elements;
        }

        /// <summary>
        /// Draws a single line between ports 0 and 1; after Setup these are at the origin and at
        /// (length, 0, 0), so it runs along the body axis.
        /// </summary>
        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            elements.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));

            // The list is created just above, so this test always passes.
            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, BMdGraphicsType.CENTERLINE);
            }

            return elements;
        }

        /// <summary>
        /// Runs Setup, then the body geometry, then the end preparations, and adds the centre line
        /// only when _addcenterline is set. Any exception is caught and discarded, so the caller
        /// receives whatever had been added to _elements before the failure.
        /// </summary>
        override public List<ElementHolder> Create3DElements()
        {
            _elements = new List<ElementHolder>();

            try
            {
                this.Setup();
                // Its return value is not needed because it fills _elements itself. Because it
                // clears that list first, nothing may be added before this call.
                this.create3DProfile();

                _elements.AddRange(this.CreateHvacEndPreps());

                if (_addcenterline)
                    _elements.AddRange(this.createCenterLine());
            }
            catch (Exception)
            {
            }

            return _elements;
        }

        /// <summary>
        /// Refreshes the properties, swaps the duct ports when the connection shape changes, places
        /// and sizes every port, and rebuilds the placement points. It then brings the registered
        /// ports into line with TYPE, and finally copies _ports into the component's port list.
        /// </summary>
        override public void Setup()
        {
            // On the first call legType has never been set, so the previous shape is inferred from
            // the class of port 0.
            string prevShape = legType;
            if (prevShape == null)
            {
                if (_ports[0].GetType() == typeof(RectangularGasPort))
                    prevShape = "RECTANGULAR";
                else if (_ports[0].GetType() == typeof(RoundGasPort))
                    prevShape = "ROUND";
                else if (_ports[0].GetType() == typeof(OvalGasPort))
                    prevShape = "OVAL";
            }

            base.Setup();

            // legType holds the new shape only after this call, so the checks below compare the
            // new shape with the one recorded beforehand.
            this.setFittingDefaults();

            if (legType.Equals("RECTANGULAR"))
            {
                // The duct port pair is replaced only when the shape actually changes; otherwise
                // the existing ports are just resized further down.
                if (prevShape != null && !prevShape.Equals(legType))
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
            }
            else if (legType.Equals("ROUND"))
            {
                if (prevShape != null && !prevShape.Equals(legType))
                {
                    if (mainPort_round == null)
                        mainPort_round = new RoundGasPort();
                    if (runPort_round == null)
                        runPort_round = new RoundGasPort();

                    mainPort_round.Diameter = mainDiameter;
                    runPort_round.Diameter = runDiameter;

                    // For round ends, width and height are set to the diameter so every size field
                    // describes the same circle.
                    mainWidth = mainDiameter;
                    mainHeight = mainDiameter;

                    _bmECObject.ClearPorts();
                    _bmECObject.AddPort(mainPort_round);
                    _bmECObject.AddPort(runPort_round);
                }
            }
            else if (legType.Equals("OVAL"))
            {
                if (prevShape != null && !prevShape.Equals(legType))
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
            }

            // Port 0 sits at the origin facing -X and port 1 sits at the far end facing +X, both
            // with +Z as orientation.
            DVector3d Z = DVector3d.FromXYZ(0, 0, 1);
            DPoint3d SeLoc = DPoint3d.FromXYZ(0, 0, 0);
            DVector3d X = DVector3d.FromXYZ(-1, 0, 0);

            _ports[0].ID = 1;
            _ports[0].Name = "MAIN_PORT";
            _ports[0].Location = SeLoc;
            _ports[0].Orientation = Z;
            _ports[0].Direction = X;

            // The casts assume ports 0 and 1 already have the class that matches legType; any
            // other class throws InvalidCastException.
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

            SeLoc = DPoint3d.FromXYZ(length, 0, 0);
            X = DVector3d.FromXYZ(1, 0, 0);

            if (_ports.Count > 1)
            {
                _ports[1].ID = 2;
                _ports[1].Name = "RUN_PORT";
                _ports[1].Location = SeLoc;
                _ports[1].Orientation = Z;
                _ports[1].Direction = X;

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

            // Placement points are rebuilt from the two duct ports only, not from the pipe or
            // supply ports.
            _placementPoints.Clear();
            PlacementPoint pp;
            pp = new PlacementPoint(_ports[0]);
            pp.IsPort = true;
            _placementPoints.Add(pp);
            pp = new PlacementPoint(_ports[1]);
            pp.IsPort = true;
            _placementPoints.Add(pp);

            // The port count decides what to change: two means only the duct ports, three means a
            // supply port is present, and four means an inlet and outlet are present. Any other
            // count changes nothing in this branch.
            if (m_heaterType.Equals("ELECTRIC"))
            {
                eleSupplyPort.Location = m_supplyLocation;
                eleSupplyPort.Orientation = Z;
                if (m_connectSide.Equals("LEFT"))
                    eleSupplyPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                else
                    eleSupplyPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                eleSupplyPort.Diameter = m_eleSupplyDia;

                // Inlet and outlet are removed, index 3 before index 2.
                if (_ports.Count == 4)
                {
                    _bmECObject.RemovePort(_ports[3]);
                    _bmECObject.RemovePort(_ports[2]);
                }
                else if (_ports.Count == 3)
                {
                    // An existing supply port is moved and resized in place instead of being
                    // replaced.
                    _ports[2].Location = m_supplyLocation;
                    _ports[2].Direction = eleSupplyPort.Direction;
                    ((RoundGasPort)_ports[2]).Diameter = m_eleSupplyDia;
                }

                // Checked again after the removals above, so the supply port is added whenever
                // only the duct ports are registered.
                if (_ports.Count == 2)
                    _bmECObject.AddPort(eleSupplyPort);
            }
            else
            {
                // Each fluid port sits at the outer end of its stub; for example LEFT with a face
                // at y = 6 and a stub length of 3 puts the inlet at y = 9, facing +Y.
                inletPort.Orientation = Z;
                if (m_connectSide.Equals("LEFT"))
                {
                    inletPort.Location = DPoint3d.FromXYZ(m_inletLocation.X, m_inletLocation.Y + m_inletLength, m_inletLocation.Z);
                    inletPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                }
                else
                {
                    inletPort.Location = DPoint3d.FromXYZ(m_inletLocation.X, m_inletLocation.Y - m_inletLength, m_inletLocation.Z);
                    inletPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                }
                inletPort.Diameter = m_inletDia;

                outletPort.Orientation = Z;
                if (m_connectSide.Equals("LEFT"))
                {
                    outletPort.Location = DPoint3d.FromXYZ(m_outletLocation.X, m_outletLocation.Y + m_outletLength, m_outletLocation.Z);
                    outletPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                }
                else
                {
                    outletPort.Location = DPoint3d.FromXYZ(m_outletLocation.X, m_outletLocation.Y - m_outletLength, m_outletLocation.Z);
                    outletPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                }
                outletPort.Diameter = m_outletDia;

                // Three ports here mean a supply port from an electric setup, which is removed.
                if (_ports.Count == 3)
                    _bmECObject.RemovePort(_ports[2]);
                else if (_ports.Count == 4)
                {
                    // With four ports, indexes 2 and 3 are taken as inlet and outlet and take the
                    // new locations, directions and diameters.
                    _ports[2].Location = inletPort.Location;
                    _ports[2].Direction = inletPort.Direction;
                    ((FluidPort)_ports[2]).Diameter = m_inletDia;

                    _ports[3].Location = outletPort.Location;
                    _ports[3].Direction = outletPort.Direction;
                    ((FluidPort)_ports[3]).Diameter = m_outletDia;
                }

                // With only the duct ports registered, the inlet and outlet are added in that
                // order.
                if (_ports.Count == 2)
                {
                    _bmECObject.AddPort(inletPort);
                    _bmECObject.AddPort(outletPort);
                }
            }

            // The component's port list is replaced with the contents of _ports so both lists hold
            // the same ports.
            _bmECObject.Ports.Clear();
            _bmECObject.Ports.AddRange(_ports);
        }

        /// <summary>
        /// No insulation geometry is produced for this heater; the result is always an empty list.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            return elements;
        }
    }
}
