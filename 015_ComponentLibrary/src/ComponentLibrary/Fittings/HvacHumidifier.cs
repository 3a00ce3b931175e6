/*
 * Builds a duct-mounted humidifier fitting. The body is a box running along X from 0 to length,
 * centred on Y and Z. It has gas openings at both ends, a round inlet stub on one side wall and a
 * round drain stub under the bottom face. Setup reads the properties and clamps them through
 * setFittingDefaults, swaps the gas port objects when the connection shape changes, and places the
 * four ports. Create3DElements calls Setup before create3DProfile because the geometry reads the
 * fields Setup fills. If any step throws, the exception is swallowed and whatever elements were
 * gathered so far are returned.
 */
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System;
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Ports are addressed by position throughout: index 0 is the main gas end, 1 the run gas end,
    /// 2 the inlet and 3 the drain.
    /// </summary>
    public class HvacHumidifier : HvacComponent
    {
        /// <summary>
        /// cellNames comes from the CELL_SYMBOL property, and create3DProfile reads entries 0 and 2
        /// of it.
        /// </summary>
        String cellLibName, cellSymbolName;
        List<String> cellNames;

        /// <summary>
        /// width is the body size along Y and height along Z. The run sizes are always copied from
        /// the main sizes, so both gas ends match.
        /// </summary>
        Double length,
            height,
            width,
            mainDiameter,
            mainHeight,
            mainWidth,
            runDiameter,
            runHeight,
            runWidth;

        /// <summary>
        /// Filled by the out parameter of GetCellNamesFromSymbol and passed to each
        /// DisplayCellByView call.
        /// </summary>
        double scale;

        /// <summary>
        /// m_inletBottomOffset is derived rather than read from a property: it is the inlet
        /// centre's height above the bottom face.
        /// </summary>
        Double m_inletBottomOffset,
            m_inletLength,
            m_inletDia;
        /// <summary>
        /// "LEFT" puts the inlet on the +Y wall; any other value puts it on the -Y wall.
        /// </summary>
        String m_inletSide;
        /// <summary>
        /// m_drainOffsetY is the drain centre's Y position under the body, which is non-zero only
        /// for rectangular connections.
        /// </summary>
        Double m_drainLength,
            m_drainDia,
            m_drainOffsetY;
        /// <summary>
        /// legType is upper-cased from CONNECTION_TYPE and chooses both the gas port class and the
        /// shape of the end openings.
        /// </summary>
        String legType;

        /// <summary>
        /// Only the rectangular gas ports are created up front; the round and oval ones are created
        /// in Setup the first time that shape is selected.
        /// </summary>
        RectangularGasPort mainPort_rect, runPort_rect;
        RoundGasPort mainPort_round, runPort_round;
        OvalGasPort mainPort_oval, runPort_oval;
        FluidPort inletPort, drainPort;

        /// <summary>
        /// The order of these Add calls fixes the index of each port, which Setup and
        /// createCenterLine rely on.
        /// </summary>
        public HvacHumidifier()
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
            drainPort = new FluidPort();
            drainPort.ID = 4;
            drainPort.Name = "DRAIN_PORT";
            _ports.Add(drainPort);

        }

        /// <summary>
        /// Reads the properties, then enforces the limits in a fixed order: first a 1.0 minimum,
        /// then gas, drain and inlet sizes capped by the body. Every corrected value is written
        /// back so the stored property matches the geometry.
        /// </summary>
        private void setFittingDefaults()
        {
            double MINDIM = 1.0;
            length = GetPropertyAsDouble("LENGTH", true);
            height = GetPropertyAsDouble("HEIGHT", true);
            width = GetPropertyAsDouble("WIDTH", true);

            mainDiameter = GetPropertyAsDouble("MAIN_DIAMETER", true);
            mainHeight = GetPropertyAsDouble("MAIN_HEIGHT", true);
            mainWidth = GetPropertyAsDouble("MAIN_WIDTH", true);

            legType = GetPropertyAsString("CONNECTION_TYPE", true);
            // Upper-casing lets the later comparisons with "RECTANGULAR", "ROUND" and "OVAL"
            // accept any letter case.
            legType = legType.ToUpper();

            cellLibName = GetPropertyAsString("CELL_LIBRARY", true);
            cellSymbolName = GetPropertyAsString("CELL_SYMBOL", true);
            cellNames = GetCellNamesFromSymbol(cellSymbolName, out scale);

            m_inletLength = GetPropertyAsDouble("INLET_LENGTH", true);
            m_inletDia = GetPropertyAsDouble("INLET_DIAMETER", true);
            m_inletSide = GetPropertyAsString("INLET_CONNECTION_SIDE", true);
            m_inletSide = m_inletSide.ToUpper();

            m_drainLength = GetPropertyAsDouble("DRAIN_LENGTH", true);
            m_drainDia = GetPropertyAsDouble("DRAIN_DIAMETER", true);

            // Any size below MINDIM is raised to it; a LENGTH of 0 becomes 1.0 and is stored back.
            if (length < MINDIM)
            {
                length = MINDIM;
                SetPropertyAsDouble("LENGTH", length, true);
            }
            if (height < MINDIM)
            {
                height = MINDIM;
                SetPropertyAsDouble("HEIGHT", height, true);
            }
            if (width < MINDIM)
            {
                width = MINDIM;
                SetPropertyAsDouble("WIDTH", width, true);
            }

            if (mainDiameter < MINDIM)
            {
                mainDiameter = MINDIM;
                SetPropertyAsDouble("MAIN_DIAMETER", mainDiameter, true);
            }
            if (mainHeight < MINDIM)
            {
                mainHeight = MINDIM;
                SetPropertyAsDouble("MAIN_HEIGHT", mainHeight, true);
            }
            if (mainWidth < MINDIM)
            {
                mainWidth = MINDIM;
                SetPropertyAsDouble("MAIN_WIDTH", mainWidth, true);
            }

            if (m_inletLength < MINDIM)
            {
                m_inletLength = MINDIM;
                SetPropertyAsDouble("INLET_LENGTH", m_inletLength, true);
            }
            if (m_inletDia < MINDIM)
            {
                m_inletDia = MINDIM;
                SetPropertyAsDouble("INLET_DIAMETER", m_inletDia, true);
            }

            if (m_drainLength < MINDIM)
            {
                m_drainLength = MINDIM;
                SetPropertyAsDouble("DRAIN_LENGTH", m_drainLength, true);
            }
            if (m_drainDia < MINDIM)
            {
                m_drainDia = MINDIM;
                SetPropertyAsDouble("DRAIN_DIAMETER", m_drainDia, true);
            }

            // An empty connection type falls back to rectangular, and the chosen shape is mirrored
            // into COMPONENT_SHAPE.
            if (legType.Equals("")) legType = "RECTANGULAR";
            SetPropertyAsString("COMPONENT_SHAPE", legType, true);

            // A gas opening may not be wider or taller than the body cross-section it is cut from.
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

            // The diameter is clamped to the smaller of width and height. For example, width 10,
            // height 6 and diameter 8 fail the height test, and since width >= height the diameter
            // becomes 6.
            if ((mainDiameter > width) || (mainDiameter > height))
            {
                if (width >= height)
                    mainDiameter = height;
                if (height > width)
                    mainDiameter = width;
                SetPropertyAsDouble("MAIN_DIAMETER", mainDiameter, true);
            }

            runDiameter = mainDiameter;
            runHeight = mainHeight;
            runWidth = mainWidth;

            // The three checks in turn cap the drain diameter at the smallest body dimension. For
            // example, drain 12 with length 20, height 8 and width 10 ends at 8. The inlet block
            // below works the same way.
            if (m_drainDia > length)
            {
                m_drainDia = length;
                SetPropertyAsDouble("DRAIN_DIAMETER", m_drainDia, true);
            }
            if (m_drainDia > height)
            {
                m_drainDia = height;
                SetPropertyAsDouble("DRAIN_DIAMETER", m_drainDia, true);
            }
            if (m_drainDia > width)
            {
                m_drainDia = width;
                SetPropertyAsDouble("DRAIN_DIAMETER", m_drainDia, true);
            }

            if (m_inletDia > length)
            {
                m_inletDia = length;
                SetPropertyAsDouble("INLET_DIAMETER", m_inletDia, true);
            }
            if (m_inletDia > height)
            {
                m_inletDia = height;
                SetPropertyAsDouble("INLET_DIAMETER", m_inletDia, true);
            }
            if (m_inletDia > width)
            {
                m_inletDia = width;
                SetPropertyAsDouble("INLET_DIAMETER", m_inletDia, true);
            }

            // The inlet centre starts at mid-height and is held within [dia/2, height - dia/2] so
            // the stub stays inside the body's vertical extent. For example, height 6 with
            // diameter 2 gives an offset of 3.
            m_inletBottomOffset = height * 0.5;
            if (m_inletBottomOffset < m_inletDia * 0.5) m_inletBottomOffset = m_inletDia * 0.5;
            if (m_inletBottomOffset > (height - m_inletDia * 0.5)) m_inletBottomOffset = height - m_inletDia * 0.5;

            // For rectangular bodies the drain is pushed against the side wall on the inlet's
            // side. For example, width 10 and drain 2 give +4 for LEFT (spanning y 3 to 5) and -4
            // otherwise. For round and oval connections the drain stays centred.
            m_drainOffsetY = 0;
            if (legType.Equals("RECTANGULAR"))
            {
                if (m_inletSide.Equals("LEFT"))
                {
                    m_drainOffsetY = (width - m_drainDia) * 0.5;
                }
                else
                    m_drainOffsetY = (m_drainDia - width) * 0.5;

            }
        }

        /// <summary>
        /// Fills the shared _elements list in place and returns that same list, so Create3DElements
        /// can ignore the return value. It needs Setup to have run first, because every size and
        /// offset comes from the fields Setup sets.
        /// </summary>
        List<ElementHolder> create3DProfile()
        {
            _elements.Clear();
            var eleHolder = _app.CreateGatheredElement();
            var endData = new BMechEndData();
            endData.Width = width;
            endData.Depth = height;
            endData.Shape = BMdEndShape.Rectangular;
            eleHolder.Cursor.Initialize();
            eleHolder.Cursor.Location = DPoint3d.Zero;
            // The rectangular body is extruded from the origin along the length.
            eleHolder.AddSurface(endData, endData, DPoint3d.Zero, BMdGraphicsType.TemplateGraphics, BMdComponentType.Cylinder,
                length);

            var gasEnd = new BMechEndData();
            if (legType.Equals("RECTANGULAR"))
            {
                gasEnd.Width = mainWidth;
                gasEnd.Depth = mainHeight;
                gasEnd.Shape = BMdEndShape.Rectangular;

            }
            else if (legType.Equals("ROUND"))
            {
                gasEnd.Width = mainDiameter;
                gasEnd.Depth = mainDiameter;
                gasEnd.Shape = BMdEndShape.Round;
            }
            else if (legType.Equals("OVAL"))
            {
                gasEnd.Width = mainWidth;
                gasEnd.Depth = mainHeight;
                gasEnd.Shape = BMdEndShape.Oval;
            }

            // The gas-shaped opening is cut at x = 0 and at x = length, the same points where
            // Setup places MAIN_PORT and RUN_PORT.
            eleHolder.Cursor.Initialize();
            eleHolder.AddDifference(endData, gasEnd, DPoint3d.Zero, BMdComponentType.NULL, BMdGraphicsType.TemplateGraphics);
            eleHolder.Cursor.Location = DPoint3d.FromXYZ(length, 0, 0);
            eleHolder.AddDifference(endData, gasEnd, DPoint3d.Zero, BMdComponentType.NULL, BMdGraphicsType.TemplateGraphics);


            // endData is reused for the inlet after the body has been added, so changing its size
            // here does not alter the body.
            endData.Width = m_inletDia;
            endData.Depth = m_inletDia;
            endData.Shape = BMdEndShape.Round;

            eleHolder.Cursor.Initialize();
            // The stub starts on the chosen side wall at the inlet's height; Setup puts INLET_PORT
            // m_inletLength further out along ±Y.
            if (m_inletSide.Equals("LEFT"))
            {
                eleHolder.Cursor.Location = DPoint3d.FromXYZ(length * 0.5, width * 0.5, -height * 0.5 + m_inletBottomOffset);
                eleHolder.Cursor.Rotate(BMdCursorDirection.YPlane, Math.PI / 2);
            }
            else
            {
                eleHolder.Cursor.Location = DPoint3d.FromXYZ(length * 0.5, -width * 0.5, -height * 0.5 + m_inletBottomOffset);
                eleHolder.Cursor.Rotate(BMdCursorDirection.YPlane, -Math.PI / 2);
            }
            eleHolder.AddSurface(endData, endData, DPoint3d.Zero, BMdGraphicsType.TemplateGraphics, BMdComponentType.Cylinder,
                m_inletLength);

            // The drain keeps the Round shape set for the inlet; only its diameter changes.
            endData.Width = m_drainDia;
            endData.Depth = m_drainDia;

            eleHolder.Cursor.Initialize();
            // The drain starts on the bottom face; Setup puts DRAIN_PORT m_drainLength below this
            // point.
            eleHolder.Cursor.Location = DPoint3d.FromXYZ(length * 0.5, m_drainOffsetY, -height * 0.5);
            eleHolder.Cursor.Rotate(BMdCursorDirection.XPlane, Math.PI / 2);
            eleHolder.AddSurface(endData, endData, DPoint3d.Zero, BMdGraphicsType.TemplateGraphics, BMdComponentType.Cylinder,
                m_drainLength);
            // The finished solid becomes the first entry in _elements, ahead of the cell graphics.
            _elements.Add(eleHolder.Create());

            ElementHolder r;
            ElementHolder r1;
            DMatrix3d rMatrix = new DMatrix3d();
            rMatrix.InitIdentity();
            // Each cell graphic is placed at the origin and a clone is moved by -height in Z or
            // +width in Y. Reading entry 2 means the name list needs at least three entries.
            // Otherwise an ArgumentOutOfRangeException ends creation, and Create3DElements catches
            // it.
            r = _app.DisplayCellByView(cellLibName, cellNames[0], width, height, length, 1, rMatrix, DPoint3d.Zero, scale);
            _elements.Add(r);
            r1 = (ElementHolder)r.Clone();
            _app.TranslateElement(r1, rMatrix,
                DPoint3d.FromXYZ(0, 0, -height));
            _elements.Add(r1);

            r = _app.DisplayCellByView(cellLibName, cellNames[2], width, height, length, 5, rMatrix, DPoint3d.Zero, scale);
            _elements.Add(r);
            r1 = (ElementHolder)r.Clone();
            _app.TranslateElement(r1, rMatrix,
                DPoint3d.FromXYZ(0, width, 0));
            _elements.Add(r1);

            // This marks every collected element, including the cell graphics, as template
            // graphics.
            SetTypeAndSymbology(ref _elements, BMdGraphicsType.TemplateGraphics);

            return _elements;
        }

        /// <summary>
        /// Draws a single line between the two gas port locations, which after Setup is (0,0,0) to
        /// (length,0,0).
        /// </summary>
        List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> _centerLine = new List<ElementHolder>();
            _centerLine.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));

            if (_centerLine != null) SetTypeAndSymbology(ref _centerLine, BMdGraphicsType.CenterLine);

            return _centerLine;
        }

        /// <summary>
        /// Create the fitting's 3D graphics
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            // A fresh list is assigned here; create3DProfile then clears and fills this same list,
            // and end preps and the centre line are appended after it.
            _elements = new List<ElementHolder>();
            try
            {
                Setup();
                create3DProfile();
                _elements.AddRange(CreateHvacEndPreps());
                if (_addcenterline) _elements.AddRange(createCenterLine());
            }
            catch (Exception)
            {
            }

            return _elements;
        }

        /// <summary>
        /// Detects a connection-shape change by comparing legType before and after the properties
        /// are reread, then rebuilds the port set and positions all ports and placement points.
        /// </summary>
        public override void Setup()
        {
            string prevLegType = legType;
            // On the first call legType is still null, so the previous shape is inferred from the
            // exact runtime type of port 0.
            if (prevLegType == null)
            {
                if (_ports[0].GetType() == typeof(RectangularGasPort))
                    prevLegType = "RECTANGULAR";
                else if (_ports[0].GetType() == typeof(RoundGasPort))
                    prevLegType = "ROUND";
                else if (_ports[0].GetType() == typeof(OvalGasPort))
                    prevLegType = "OVAL";
            }
            base.Setup();
            setFittingDefaults();
            // When the shape changes, the gas port objects of that shape are loaded on
            // _bmECObject. ClearPorts drops every port, including the inlet and drain, which are
            // re-added below only when _ports.Count is below 3.
            if (legType.Equals("RECTANGULAR") && prevLegType != null && prevLegType != legType)
            {
                if (mainPort_rect == null) mainPort_rect = new RectangularGasPort();
                if (runPort_rect == null) runPort_rect = new RectangularGasPort();
                mainPort_rect.Width = mainWidth;
                mainPort_rect.Height = mainHeight;
                runPort_rect.Width = runWidth;
                runPort_rect.Height = runHeight;
                _bmECObject.ClearPorts();
                _bmECObject.AddPort(mainPort_rect);
                _bmECObject.AddPort(runPort_rect);
            }
            else if (legType.Equals("ROUND") && prevLegType != null && prevLegType != legType)
            {
                if (mainPort_round == null) mainPort_round = new RoundGasPort();
                if (runPort_round == null) runPort_round = new RoundGasPort();
                mainPort_round.Diameter = mainDiameter;
                runPort_round.Diameter = runDiameter;
                mainWidth = mainDiameter;
                mainHeight = mainDiameter;
                _bmECObject.ClearPorts();
                _bmECObject.AddPort(mainPort_round);
                _bmECObject.AddPort(runPort_round);
            }
            else if (legType.Equals("OVAL") && prevLegType != null && prevLegType != legType)
            {
                if (mainPort_oval == null) mainPort_oval = new OvalGasPort();
                if (runPort_oval == null) runPort_oval = new OvalGasPort();
                mainPort_oval.Width = mainWidth;
                mainPort_oval.Height = mainHeight;
                runPort_oval.Width = runWidth;
                runPort_oval.Height = runHeight;
                _bmECObject.ClearPorts();
                _bmECObject.AddPort(mainPort_oval);
                _bmECObject.AddPort(runPort_oval);
            }

            // The inlet and drain port objects are refreshed on every call so their diameters
            // track the clamped values.
            if (inletPort == null) inletPort = new FluidPort();
            inletPort.ID = 3;
            inletPort.Name = "INLET_PORT";
            inletPort.Diameter = m_inletDia;
            if (drainPort == null) drainPort = new FluidPort();
            drainPort.ID = 4;
            drainPort.Name = "INLET_PORT";
            drainPort.Diameter = m_drainDia;

            if (_ports.Count < 3)
            {
                _bmECObject.AddPort(inletPort);
                _bmECObject.AddPort(drainPort);
            }


            // MAIN_PORT sits at the origin facing -X, and RUN_PORT sits at (length,0,0) facing +X.
            // Both use +Z as their orientation.
            DVector3d zAxisVector = DVector3d.FromXYZ(0, 0, 1);
            DPoint3d loc = DPoint3d.FromXYZ(0, 0, 0);
            DVector3d dir = DVector3d.FromXYZ(-1, 0, 0);
            _ports[0].ID = 1;
            _ports[0].Name = "MAIN_PORT";
            _ports[0].Location = loc;
            _ports[0].Orientation = zAxisVector;
            _ports[0].Direction = dir;

            // These casts throw InvalidCastException unless port 0 is of the class matching
            // legType, so the port swap above has to keep the types in step.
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

            loc = DPoint3d.FromXYZ(length, 0, 0);
            dir = DVector3d.FromXYZ(1, 0, 0);

            if (_ports.Count > 1)
            {
                _ports[1].ID = 2;
                _ports[1].Name = "RUN_PORT";
                _ports[1].Location = loc;
                _ports[1].Orientation = zAxisVector;
                _ports[1].Direction = dir;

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

            // Third port is for humidifier inlet
            if (_ports.Count > 2)
            {
                // For example, length 20, width 10, height 6, inlet length 3 and offset 3 give
                // (10, 8, 0) for LEFT and (10, -8, 0) otherwise.
                if (m_inletSide.Equals("LEFT"))
                {
                    loc = DPoint3d.FromXYZ(length * 0.5, (width * 0.5) + m_inletLength, (-height * 0.5) + m_inletBottomOffset);
                    dir = DVector3d.FromXYZ(0, 1, 0);
                }
                else
                {
                    loc = DPoint3d.FromXYZ(length * 0.5, (-width * 0.5) - m_inletLength, (-height * 0.5) + m_inletBottomOffset);
                    dir = DVector3d.FromXYZ(0, -1, 0);
                }
                _ports[2].ID = 3;
                _ports[2].Name = "INLET_PORT";
                _ports[2].Location = loc;
                _ports[2].Orientation = zAxisVector;
                _ports[2].Direction = dir;
                ((FluidPort)_ports[2]).Diameter = m_inletDia;
            }

            // Fourth port is for drain port
            if (_ports.Count > 3)
            {
                // The drain points down; for example, height 6 and drain length 2 put it at z =
                // -5.
                dir = DVector3d.FromXYZ(0, 0, -1);
                loc = DPoint3d.FromXYZ(length * 0.5, m_drainOffsetY, -height * 0.5 - m_drainLength);
                _ports[3].ID = 4;
                _ports[3].Name = "DRAIN_PORT";
                _ports[3].Location = loc;
                _ports[3].Orientation = zAxisVector;
                _ports[3].Direction = dir;
                ((FluidPort)_ports[3]).Diameter = m_drainDia;
            }


            // Only the two gas ports become placement points, so the fitting is placed by its duct
            // ends and never by the inlet or drain.
            _placementPoints.Clear();

            PlacementPoint p = new PlacementPoint(_ports[0]);
            p.IsPort = true;
            _placementPoints.Add(p);
            p = new PlacementPoint(_ports[1]);
            p.IsPort = true;
            _placementPoints.Add(p);

            // This replaces the object's port list with _ports so both hold the same ports once
            // Setup finishes.
            _bmECObject.Ports.Clear();
            _bmECObject.Ports.AddRange(_ports);
        }
        /// <summary>
        /// No insulation graphics are produced for this fitting; the list is always empty.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            var _insulation = new List<ElementHolder>();

            return _insulation;
        }
    }
}
