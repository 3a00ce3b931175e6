/*
 * Builds an HVAC supply diffuser with an oval connection from its EC property values: a box,
 * optional insulation and centerline, throw symbols, end preps and a grille. Setup reads and
 * clamps every size through setFittingDefaults, writes corrected values back into _bmECObject, and
 * then aims the single oval port by connection location and mounting type. Create3DElements calls
 * Setup first, so the builders it calls read freshly clamped fields. CreateInsulation and
 * CreateCenterLine are public and do not call Setup themselves, so when called alone they use
 * whatever the latest Setup left. The geometry itself comes from SupplyDiffuserBox,
 * SupplyDiffuserGrilles and DrawRectCoverThrow, and each result list is tagged with a graphics
 * type before it is merged.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    public class HvacOvalSupplyDiffuser : HvacComponent
        {
        /// <summary>
        /// Set on the first Setup call. The guarded block does nothing else, so every Setup call
        /// still re-reads all properties.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// Box sizes and borders. Depth, width and the top sizes are derived in setFittingDefaults
        /// as a grille side minus twice a border; the borders and the height are read from
        /// properties.
        /// </summary>
        private double m_box_Border;
        private double m_box_Depth;
        private double m_box_Height;
        private double m_box_Top_Border;
        private double m_box_Top_Depth;
        private double m_box_Top_Width;
        private double m_box_Width;
        private string m_connection_Location;
        private double m_main_Height;
        private double m_main_Width;

        /// <summary>
        /// Grille and bar parameters, passed unchanged to SupplyDiffuserGrilles. Spacings are
        /// floored at 0.1 and bar thickness at 0.01, and the bar and slot counts are made
        /// non-negative.
        /// </summary>
        private string m_bar_Direction;
        private double m_bar_Thickness;
        private double m_grille_Depth;
        private double m_grille_Thickness;
        private double m_grille_Width;
        private string m_grille_Type;
        private double m_horizontal_Angle;
        private double m_vertical_Angle;
        private double m_horizontal_Spacing;
        private double m_vertical_Spacing;
        private int m_number_Of_Horizontal_Bars;
        private int m_number_Of_Vertical_Bars;
        private int m_number_Of_Slots;

        /// <summary>
        /// Initial values before the first Setup. setFittingDefaults overwrites both, and falls
        /// back to CEILING only for the type.
        /// </summary>
        private string m_type = "CEILING";
        private double m_throw_Distance;
        private string m_throw_Type = "ONE_WAY";
        /// <summary>
        /// Zero unless the connection is on the SIDE and the bottom border exceeds the top border;
        /// in that case it is their difference.
        /// </summary>
        private double m_connection_Length;

        /// <summary>
        /// Side slope angle in radians from Math.Atan2; a worked value is given where it is
        /// computed.
        /// </summary>
        private double m_side_VAngle;

        /// <summary>
        /// The only port. It is created in the constructor and re-fetched from _ports[0] in Setup.
        /// </summary>
        private OvalGasPort mainPort;

        /// <summary>
        /// Registers the single oval port with ID 1 as the first entry of _ports, which Setup and
        /// CreateCenterLine reach as _ports[0].
        /// </summary>
        public HvacOvalSupplyDiffuser ()
            {
            _discipline = (ushort)BMdDiscipline.Air;
            mainPort = new OvalGasPort ();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            _ports.Add(mainPort);
            }

        /// <summary>
        /// Refreshes all fields from the EC object and positions the port; Create3DElements calls
        /// it before building any geometry.
        /// </summary>
        public override void Setup ()
            {
            if (!_initialized)
                {
                // If initializing something that doesnt need to be refreshed put it here
                _initialized = true;
                }
            base.Setup ();
            // define the component scalar parameters from the bmECObject definitions

            mainPort = _ports[0] as OvalGasPort;
            // This must run before the orientation block, because it loads the
            // m_connection_Location and m_type values that the block branches on.
            setFittingDefaults ();

            // The port always sits at the local origin; only its orientation and direction vary.
            mainPort.Location = DPoint3d.FromXYZ (0, 0, 0);
            if (m_connection_Location == "TOP")
                {
                // For a TOP connection, FLOOR points the port direction down (-Z), WALL points it
                // along -X, and any other type, including the CEILING fallback, points it up (+Z).
                if (m_type == "FLOOR")
                    {
                    mainPort.Orientation = DVector3d.FromXYZ (1, 0, 0);
                    mainPort.Direction = DVector3d.FromXYZ (0, 0, -1);
                    }
                else if (m_type == "WALL")
                    {
                    mainPort.Orientation = DVector3d.FromXYZ (0, 0, 1);
                    mainPort.Direction = DVector3d.FromXYZ (-1, 0, 0);
                    }
                else
                    {
                    mainPort.Orientation = DVector3d.FromXYZ (-1, 0, 0);
                    mainPort.Direction = DVector3d.FromXYZ (0, 0, 1);
                    }
                }
            else
                {
                // Any connection location other than TOP gets the same vectors as a top-connected
                // wall diffuser.
                mainPort.Orientation = DVector3d.FromXYZ (0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ (-1, 0, 0);
                }

            // The oval port size comes from the clamped MAIN_HEIGHT and MAIN_WIDTH, each at least
            // 1.5.
            mainPort.Height = m_main_Height;
            mainPort.Width = m_main_Width;

            // Each entry in _ports is cast to OvalGasPort and gets a placement point flagged as a
            // port.
            foreach (OvalGasPort p in _ports)
                {
                PlacementPoint pp = new PlacementPoint (p);
                pp.IsPort = true;
                _placementPoints.Add (pp);
                }
            }

        /// <summary>
        /// Hands the current box, connection and grille fields to SupplyDiffuserGrilles and tags
        /// the result as body graphics. Create3DElements appends this last, after its mounting
        /// call.
        /// </summary>
        private List<ElementHolder> CreateGrille ()
            {
            List<ElementHolder> elems = new List<ElementHolder> ();

            SupplyDiffuserGrilles thisGrille = 
                new SupplyDiffuserGrilles (ref _bmECObject, m_box_Depth, m_box_Height, m_box_Width, m_connection_Length,
                m_connection_Location, m_type, m_grille_Type, m_bar_Direction, m_bar_Thickness, m_grille_Depth, m_grille_Thickness,
                m_grille_Width, m_horizontal_Angle, m_vertical_Angle, m_horizontal_Spacing, m_vertical_Spacing, m_throw_Distance,
                m_number_Of_Horizontal_Bars, m_number_Of_Vertical_Bars, m_number_Of_Slots);
            elems.AddRange (thisGrille.CreateGrille ());

            if (elems != null)
                {
                SetTypeAndSymbology (ref elems, BMdGraphicsType.Body);
                }
            return elems;
            }

        /// <summary>
        /// Draws the throw-pattern symbols for the grille outline, using the pattern named in
        /// m_throw_Type, and tags them as body graphics.
        /// </summary>
        private List<ElementHolder> CreateThrowSymbols ()
            {
            // The throw radius is 10% of the grille diagonal. With grille depth 2 and width 2 it
            // is sqrt(8) * 0.10 ≈ 0.283.
            List<ElementHolder> elems = new List<ElementHolder> ();

            // Create the throw symbols
            double throwRadius = Math.Sqrt (m_grille_Depth * m_grille_Depth + m_grille_Width * m_grille_Width) * 0.10;
            // The symbols sit below the origin by the grille thickness plus the box height; for
            // example, -(0.1 + 1.5) = -1.6.
            double rectHeight = -(m_grille_Thickness + m_box_Height);
            double rectRadius = 0;
            DrawRectCoverThrow drawThrow = 
                new DrawRectCoverThrow (m_grille_Width, m_grille_Depth, throwRadius, rectRadius, rectHeight, m_throw_Type);
            elems.AddRange (drawThrow.CreateSymbology ());

            // For non-TOP connections the symbols are shifted by half the box width in X and half
            // the box height in Z. An identity matrix is used, so nothing is rotated. A box 2 wide
            // and 1.5 high gives an offset of (1, 0, 0.75).
            if (m_connection_Location != "TOP")
                {
                DPoint3d tOrigin = DPoint3d.FromXYZ (m_box_Width * 0.5, 0, m_box_Height * 0.5);
                DMatrix3d tMAtrix = new DMatrix3d ();
                tMAtrix.InitIdentity ();
                _app.TranslateElement (elems, tMAtrix, tOrigin);
                }

            if (elems != null)
                {
                SetTypeAndSymbology (ref elems, BMdGraphicsType.Body);
                }

            return elems;
            }

        /// <summary>
        /// Builds only the insulation shell, using the same SupplyDiffuserBox arguments as
        /// Create3DElements.
        /// </summary>
        public override List<ElementHolder> CreateInsulation ()
            {
            List<ElementHolder> elems = new List<ElementHolder> ();

            // Both methods pass the same side count, 3, so the body and the insulation are built
            // from matching inputs.
            int sides = 3;
            SupplyDiffuserBox thisSupplyBox = new SupplyDiffuserBox (sides, m_box_Border, m_box_Depth, m_box_Height, m_box_Width, m_box_Top_Border,
                m_box_Top_Depth, m_box_Top_Width, m_main_Height, m_main_Width, m_connection_Location, m_connection_Length, m_grille_Width, m_grille_Depth,
                m_grille_Thickness);
            // The thickness is handed over before the insulation geometry is requested.
            thisSupplyBox.setInsulation (_insulationThickness);
            elems.AddRange (thisSupplyBox.CreateBoxInsulation ());

            SetTypeAndSymbology (ref elems, BMdGraphicsType.Insulation);

            return elems;
            }
        /// <summary>
        /// Traces the duct path from the port and tags the lines as centerline graphics.
        /// </summary>
        public List<ElementHolder> CreateCenterLine ()
            {
            List<ElementHolder> elems = new List<ElementHolder> ();

            if (m_connection_Location == "TOP")
                {
                DPoint3d lineEnd = mainPort.Location;
                // For a TOP connection there is one vertical line from the port, going down by the
                // box height plus the connection length. For example, 1.5 + 0 gives a line to (0,
                // 0, -1.5).
                DPoint3d startPtr = DPoint3d.FromXYZ (lineEnd.X, mainPort.Location.Y, (mainPort.Location.Z) - m_box_Height - m_connection_Length);
                elems.Add (_app.CreateLineElement (_ports[0].Location, startPtr));
                }
            else
                {
                // Otherwise there are two lines: along +X to half the box width plus the
                // connection length, then down half the box height. Box width 2, height 1.5 and
                // connection length 0.3 give (0,0,0) to (1.3,0,0) to (1.3,0,-0.75).
                DPoint3d midPtr1 = DPoint3d.FromXYZ (
                     (mainPort.Location.X + (m_box_Width * 0.5)) + m_connection_Length, mainPort.Location.Y, mainPort.Location.Z);
                elems.Add (_app.CreateLineElement (_ports[0].Location, midPtr1));

                DPoint3d startPtr2 = DPoint3d.FromXYZ (
                    (mainPort.Location.X + (m_box_Width * 0.5)) + m_connection_Length, mainPort.Location.Y, mainPort.Location.Z - (m_box_Height * 0.5));

                elems.Add (_app.CreateLineElement (midPtr1, startPtr2));
                }

            if (elems != null)
                {
                SetTypeAndSymbology (ref elems, BMdGraphicsType.Centerline);
                }
            return elems;
            }

        public override List<ElementHolder> Create3DElements ()
            {
            List<ElementHolder> elems = new List<ElementHolder> ();
            // Setup runs first so that every field below reflects the current properties and
            // clamps.
            this.Setup ();

            int sides = 3;
            SupplyDiffuserBox thisSupplyBox = new SupplyDiffuserBox (sides, m_box_Border, m_box_Depth, m_box_Height, m_box_Width, m_box_Top_Border,
                m_box_Top_Depth, m_box_Top_Width, m_main_Height, m_main_Width, m_connection_Location, m_connection_Length, m_grille_Width, m_grille_Depth,
                m_grille_Thickness);
            elems.AddRange (thisSupplyBox.CreateBox ());

            SetTypeAndSymbology (ref elems, BMdGraphicsType.Body);

            // Insulation is added only for a positive thickness, and it reuses the box builder
            // that already holds the body sizes.
            if (_insulationThickness > 0)
                {
                List<ElementHolder> ins = new List<ElementHolder> ();
                thisSupplyBox.setInsulation (_insulationThickness);
                ins = thisSupplyBox.CreateBoxInsulation ();
                SetTypeAndSymbology (ref ins, BMdGraphicsType.Insulation);
                elems.AddRange (ins);
                }

            // The centerline is included only when _addcenterline is set.
            if (_addcenterline)
                {
                elems.AddRange (CreateCenterLine ());
                }

            // Throw symbols are skipped for an empty pattern and for FOUR_WAY.
            if ((m_throw_Type.Length > 0) && (m_throw_Type != "FOUR_WAY"))
                {
                elems.AddRange (CreateThrowSymbols ());
                }

            // For TOP-connected FLOOR and WALL types, everything gathered so far is passed to
            // _app.TranslateElement with a zero origin and a type-specific vector. Other
            // combinations get no such call.
            if (m_connection_Location == "TOP")
                {
                if (m_type == "FLOOR")
                    {
                    DPoint3d origin = new DPoint3d ();
                    origin = DPoint3d.Zero;
                    DVector3d orient = DVector3d.FromXYZ (-1, 0, 0);
                    _app.TranslateElement (elems, orient, origin);
                    }
                else if (m_type == "WALL")
                    {
                    DPoint3d origin = new DPoint3d ();
                    origin = DPoint3d.Zero;
                    DVector3d orient = DVector3d.FromXYZ (0, 0, 1);
                    _app.TranslateElement (elems, orient, origin);
                    }
                }

            // End preps and the grille are appended after that call, so they are never passed
            // through it.
            elems.AddRange (CreateHvacEndPreps ());

            elems.AddRange (CreateGrille ());

            return elems;
            }
        //Set fitting defults : add a method to set parameters to defaults if not set in BMK file
        public void setFittingDefaults ()
            {
            // Loads each size from _bmECObject, clamps it, and writes any corrected value back.
            // Several names map crosswise: GRILLE_WIDTH feeds m_grille_Depth and GRILLE_DEPTH
            // feeds m_grille_Width, and at the end m_box_Width is stored as BOX_DEPTH and
            // m_box_Depth as BOX_WIDTH. Both minimums are 1.5.
            double min_largedim = 1.5;
            double min_smalldim = 1.5;
            m_connection_Location = GetPropertyAsString ("CONNECTION_LOCATION", false);

            m_grille_Depth = _bmECObject.GetDoubleValue ("GRILLE_WIDTH");
            if (m_grille_Depth < min_largedim)
                {
                m_grille_Depth = min_largedim;
                _bmECObject.SetDoubleValue ("GRILLE_WIDTH", m_grille_Depth);
                }

            m_grille_Width = _bmECObject.GetDoubleValue ("GRILLE_DEPTH");
            if (m_grille_Width < min_largedim)
                {
                m_grille_Width = min_largedim;
                _bmECObject.SetDoubleValue ("GRILLE_DEPTH", m_grille_Width);
                }

            m_main_Height = _bmECObject.GetDoubleValue ("MAIN_HEIGHT");
            if (m_main_Height < min_largedim)
                {
                m_main_Height = min_largedim;
                _bmECObject.SetDoubleValue ("MAIN_HEIGHT", m_main_Height);
                }

            m_main_Width = _bmECObject.GetDoubleValue ("MAIN_WIDTH");
            if (m_main_Width < min_smalldim)
                {
                m_main_Width = min_smalldim;
                _bmECObject.SetDoubleValue ("MAIN_WIDTH", m_main_Width);
                }

            m_box_Height = _bmECObject.GetDoubleValue ("BOX_HEIGHT");
            if (m_box_Height < min_smalldim)
                {
                m_box_Height = min_smalldim;
                _bmECObject.SetDoubleValue ("BOX_HEIGHT", m_box_Height);
                }

            // Borders may be zero but not negative.
            m_box_Border = _bmECObject.GetDoubleValue ("BOX_BORDER");
            if (m_box_Border < 0.0)
                {
                m_box_Border = 0.0;
                _bmECObject.SetDoubleValue ("BOX_BORDER", m_box_Border);
                }

            m_box_Top_Border = _bmECObject.GetDoubleValue ("BOX_TOPBORDER");
            if (m_box_Top_Border < 0.0)
                {
                m_box_Top_Border = 0.0;
                _bmECObject.SetDoubleValue ("BOX_TOPBORDER", m_box_Top_Border);
                }

            // A box side is the grille side minus a border on each side, and the border is shrunk
            // if the result falls below 1.5. Grille depth 4 with border 1.5 gives depth 1, so the
            // border becomes (4 - 1.5) * 0.5 = 1.25 and the depth 1.5. The grille side is already
            // at least 1.5, so the new border is never negative.
            m_box_Depth = m_grille_Depth - m_box_Border * 2.0;
            if (m_box_Depth < min_smalldim)
                {
                m_box_Border = (m_grille_Depth - min_smalldim) * 0.5;
                m_box_Depth = m_grille_Depth - m_box_Border * 2.0;
                _bmECObject.SetDoubleValue ("BOX_BORDER", m_box_Border);
                }
            m_box_Width = m_grille_Width - m_box_Border * 2.0;
            if (m_box_Width < min_smalldim)
                {
                m_box_Border = (m_grille_Width - min_smalldim) * 0.5;
                m_box_Width = m_grille_Width - m_box_Border * 2.0;
                _bmECObject.SetDoubleValue ("BOX_BORDER", m_box_Border);
                }

            // The same clamp is applied to the top opening, using the top border.
            m_box_Top_Depth = m_grille_Depth - m_box_Top_Border * 2.0;
            if (m_box_Top_Depth < min_smalldim)
                {
                m_box_Top_Border = (m_grille_Depth - min_smalldim) * 0.5;
                m_box_Top_Depth = m_grille_Depth - m_box_Top_Border * 2.0;
                _bmECObject.SetDoubleValue ("BOX_TOPBORDER", m_box_Top_Border);
                }
            m_box_Top_Width = m_grille_Width - m_box_Top_Border * 2.0;
            if (m_box_Top_Width < min_smalldim)
                {
                m_box_Top_Border = (m_grille_Width - min_smalldim) * 0.5;
                m_box_Top_Width = m_grille_Width - m_box_Top_Border * 2.0;
                _bmECObject.SetDoubleValue ("BOX_TOPBORDER", m_box_Top_Border);
                }

            // With a TOP connection, the top width and box width must exceed the port's main
            // height. The border is reset to half the spare width less 0.10: grille width 3 and
            // main height 2.5 give a top border of 0.15 and a top width of 2.7. If the border
            // would go negative, the grille is widened to main height + 0.10 and the border set to
            // 0.
            if (m_connection_Location == "TOP")
                {
                if (m_box_Top_Width <= m_main_Height)
                    {
                    m_box_Top_Border = (m_grille_Width - m_main_Height) * 0.5 - 0.10;
                    if (m_box_Top_Border < 0.0)
                        {
                        m_grille_Width = m_main_Height + 0.10;
                        _bmECObject.SetDoubleValue ("GRILLE_DEPTH", m_grille_Width);
                        m_box_Top_Border = 0.0;
                        }
                    m_box_Top_Width = m_grille_Width - m_box_Top_Border * 2.0;
                    _bmECObject.SetDoubleValue ("BOX_TOPBORDER", m_box_Top_Border);
                    }

                if (m_box_Width <= m_main_Height)
                    {
                    m_box_Border = (m_grille_Width - m_main_Height) * 0.5 - 0.10;
                    if (m_box_Border < 0.0)
                        {
                        m_grille_Width = m_main_Height + 0.10;
                        _bmECObject.SetDoubleValue ("GRILLE_DEPTH", m_grille_Width);
                        m_box_Border = 0.0;
                        }
                    m_box_Width = m_grille_Width - m_box_Border * 2.0;
                    _bmECObject.SetDoubleValue ("BOX_BORDER", m_box_Border);
                    }
                }
            else
                {
                // For other locations the box must be taller than the port: a main height of 2
                // against a box height of 1.5 makes the box 2.1.
                if (m_main_Height >= m_box_Height)
                    {
                    m_box_Height = m_main_Height + 0.10;
                    _bmECObject.SetDoubleValue ("BOX_HEIGHT", m_box_Height);
                    }
                // The box depth must exceed the port's main width; the same rule of shrinking the
                // border, then widening the grille, applies along the depth.
                if (m_box_Depth < m_main_Width)
                    {
                    m_box_Border = (m_grille_Depth - m_main_Width) * 0.5 - 0.10;
                    if (m_box_Border < 0.0)
                        {
                        m_grille_Depth = m_main_Width + 0.10;
                        _bmECObject.SetDoubleValue ("GRILLE_WIDTH", m_grille_Depth);
                        m_box_Border = 0.0;
                        }
                    m_box_Depth = m_grille_Depth - m_box_Border * 2.0;
                    _bmECObject.SetDoubleValue ("BOX_BORDER", m_box_Border);
                    }
                }

            // This runs for every connection location and keeps the top opening deeper than the
            // port's main width.
            if (m_box_Top_Depth <= m_main_Width)
                {
                m_box_Top_Border = (m_grille_Depth - m_main_Width) * 0.5 - 0.10;
                if (m_box_Top_Border < 0.0)
                    {
                    m_grille_Depth = m_main_Width + 0.10;
                    _bmECObject.SetDoubleValue ("GRILLE_WIDTH", m_grille_Depth);
                    m_box_Top_Border = 0.0;
                    }
                m_box_Top_Depth = m_grille_Depth - m_box_Top_Border * 2.0;
                _bmECObject.SetDoubleValue ("BOX_TOPBORDER", m_box_Top_Border);
                }

            // The derived sizes are written back so the stored properties agree with the geometry.
            _bmECObject.SetDoubleValue ("BOX_DEPTH", m_box_Width);
            _bmECObject.SetDoubleValue ("BOX_WIDTH", m_box_Depth);
            _bmECObject.SetDoubleValue ("BOX_TOPDEPTH", m_box_Top_Width);
            _bmECObject.SetDoubleValue ("BOX_TOPWIDTH", m_box_Top_Depth);

            // The tangent is the border difference over the box height: top border 0.5, border 0
            // and box height 1.5 give atan(1/3) ≈ 0.322 rad.
            m_side_VAngle = Math.Atan2 (m_box_Top_Border - m_box_Border, m_box_Height);

            // An empty TYPE falls back to CEILING, matching the field's initial value.
            m_type = GetPropertyAsString ("TYPE", false);
            if (m_type == "")
                m_type = "CEILING";


            m_bar_Direction = GetPropertyAsString ("BAR_DIRECTION", false);
            m_bar_Thickness = _bmECObject.GetDoubleValue ("BAR_THICKNESS");
            if (m_bar_Thickness < 0.01)
                {
                m_bar_Thickness = 0.01;
                _bmECObject.SetDoubleValue ("BAR_THICKNESS", m_bar_Thickness);
                }

            m_grille_Thickness = _bmECObject.GetDoubleValue ("GRILLE_THICKNESS");
            if (m_grille_Thickness < 0.0)
                {
                m_grille_Thickness = 0.0;
                _bmECObject.SetDoubleValue ("GRILLE_THICKNESS", m_grille_Thickness);
                }

            m_grille_Type = GetPropertyAsString ("GRILLE_TYPE", false);

            m_horizontal_Angle = _bmECObject.GetDoubleValue ("HORIZONTAL_ANGLE");
            m_vertical_Angle = _bmECObject.GetDoubleValue ("VERTICAL_ANGLE");
            // Horizontal and vertical bar angles closer than 0.1 to each other are reset to 0 and
            // 90.
            if (Math.Abs (m_vertical_Angle - m_horizontal_Angle) < 0.1)
                {
                m_horizontal_Angle = 0.0;
                _bmECObject.SetDoubleValue ("HORIZONTAL_ANGLE", m_horizontal_Angle);
                m_vertical_Angle = m_horizontal_Angle + 90.0;
                _bmECObject.SetDoubleValue ("VERTICAL_ANGLE", m_vertical_Angle);
                }

            m_horizontal_Spacing = _bmECObject.GetDoubleValue ("HORIZONTAL_SPACING");
            if (m_horizontal_Spacing < 0.1)
                {
                m_horizontal_Spacing = 0.1;
                _bmECObject.SetDoubleValue ("HORIZONTAL_SPACING", m_horizontal_Spacing);
                }
            m_vertical_Spacing = _bmECObject.GetDoubleValue ("VERTICAL_SPACING");
            if (m_vertical_Spacing < 0.1)
                {
                m_vertical_Spacing = 0.1;
                _bmECObject.SetDoubleValue ("VERTICAL_SPACING", m_vertical_Spacing);
                }
            // Counts and the throw distance are made non-negative with Math.Abs, so -3 becomes 3.
            m_number_Of_Horizontal_Bars = Math.Abs (_bmECObject.GetIntValue ("NUMBER_OF_HORIZONTAL_BARS"));
            m_number_Of_Vertical_Bars = Math.Abs (_bmECObject.GetIntValue ("NUMBER_OF_VERTICAL_BARS"));
            m_number_Of_Slots = Math.Abs (_bmECObject.GetIntValue ("NUMBER_OF_SLOTS"));
            m_throw_Distance = Math.Abs (_bmECObject.GetDoubleValue ("THROW_DISTANCE"));
            m_throw_Type = GetPropertyAsString ("THROW_PATTERN", false);
            // Reset on each call so no earlier value carries over. A SIDE connection with border
            // 0.5 and top border 0.2 gives 0.3.
            m_connection_Length = 0;
            if ((m_connection_Location == "SIDE") && (m_box_Border > m_box_Top_Border))
                {
                m_connection_Length = m_box_Border - m_box_Top_Border;
                }
            }
        }
    }
