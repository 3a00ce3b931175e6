/*
 * Builds the parametric geometry of a supply diffuser: a box behind a grille, fed by one round
 * duct port. Setup calls setFittingDefaults, which reads the element's properties into member
 * fields, clamps them to minimums and consistent proportions, and writes any corrected value back
 * to _bmECObject. Setup then places the single port at the origin and orients it from the
 * connection location and mounting type. Create3DElements runs Setup and then gathers box solids,
 * optional insulation, a center line, throw symbols, end preps and the grille into one list,
 * tagging each group with a graphics type. The helper builders read the member fields, so
 * setFittingDefaults must have run before them.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    using System;
    using System.Collections.Generic;
    using Bentley.Building.Mechanical.Api;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Geometry;

    public class HvacRoundSupplyDiffuser : HvacComponent
    {
        /// <summary>
        /// Set to true on the first Setup call; the shown code reads it nowhere else.
        /// </summary>
        private bool _initialized;
        private RoundGasPort mainPort;

        /// <summary>
        /// Creates the component's only port, with ID 1, so _ports[0] is this port; Setup and
        /// CreateCenterLine both rely on that index.
        /// </summary>
        public HvacRoundSupplyDiffuser()
        {
            _discipline = 0;
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            _ports.Add(mainPort);
        }

        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }
            base.Setup();
            // Re-reads the port from index 0 after base.Setup, so mainPort refers to whatever
            // object the list then holds at that position.
            mainPort = _ports[0] as RoundGasPort;

            // Must run before the port is configured below, because the diameter, connection
            // location and type used there are loaded and clamped here.
            setFittingDefaults();

            mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            // Port axes by case: TOP with FLOOR gives orientation +X and direction -Z; TOP with
            // WALL gives +Z and -X; TOP with any other type, including the CEILING default, gives
            // -X and +Z; any non-TOP location gives +Z and -X.
            if (m_connection_Location == "TOP")
            {
                if (m_type == "FLOOR")
                {
                    mainPort.Orientation = DVector3d.FromXYZ(1.0, 0.0, 0);
                    mainPort.Direction = DVector3d.FromXYZ(0, 0.0, -1.0);
                }
                else if (m_type == "WALL")
                {
                    mainPort.Orientation = DVector3d.FromXYZ(0, 0.0, 1.0);
                    mainPort.Direction = DVector3d.FromXYZ(-1, 0.0, 0);
                }
                else
                {
                    mainPort.Orientation = DVector3d.FromXYZ(-1.0, 0.0, 0);
                    mainPort.Direction = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                }
                mainPort.Diameter = m_main_Diameter;
            }
            else
            {
                mainPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                mainPort.Direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                mainPort.Diameter = m_main_Diameter;
            }
            // Each Setup call appends one port placement point per entry in _ports to
            // _placementPoints.
            foreach (RoundGasPort rgp in _ports)
            {
                var point = new PlacementPoint(rgp);
                point.IsPort = true;
                _placementPoints.Add(point);
            }
        }

        /// <summary>
        /// Passes the clamped grille, bar and box fields to SupplyDiffuserGrilles, together with
        /// _bmECObject by reference, and tags the returned elements as solids.
        /// </summary>
        private List<ElementHolder> CreateGrille()
        {
            var grille = new List<ElementHolder>();
            var sdg = new SupplyDiffuserGrilles(ref _bmECObject, m_box_Depth, m_box_Height, m_box_Width, m_connection_Length,
                                                   m_connection_Location, m_type, m_grille_Type, m_bar_Direction,
                                                   m_bar_Thickness, m_grille_Depth, m_grille_Thickness, m_grille_Width,
                                                   m_horizontal_Angle, m_vertical_Angle, m_horizontal_Spacing,
                                                   m_vertical_Spacing, m_throw_Distance, m_number_Of_Horizontal_Bars,
                                                   m_number_Of_Vertical_Bars, m_number_Of_Slots);
            grille.AddRange(sdg.CreateGrille());
            if (grille != null)
            {
                SetTypeAndSymbology(ref grille, BMdGraphicsType.Solid);
            }
            return grille;
        }

        /// <summary>
        /// Builds throw-pattern symbols beneath the grille face, sized from the grille diagonal.
        /// </summary>
        private List<ElementHolder> CreateThrowSymbols()
        {
            var tsymbols = new List<ElementHolder>();

            // Create throw symbols
            double hel = Math.Sqrt(m_grille_Depth * m_grille_Depth + m_grille_Width * m_grille_Width)*0.1;
            // Places the symbols below the box and the grille; for example, grille thickness 1 and
            // box height 4 give zpos = -5.
            double zpos = -(m_grille_Thickness + m_box_Height);
            double y = 0.0;

            var throwsym = new DrawRectCoverThrow(m_grille_Width, m_grille_Depth, hel, y, zpos, m_throw_Type);
            tsymbols.AddRange(throwsym.CreateSymbology());
            if (m_connection_Location != "TOP")
            {
                //The throw symbols need some displaced as they are hiden behind grille frame
                var displacement = DPoint3d.FromXYZ(m_box_Width * 0.50, 0.0, (m_box_Height) * 0.50);
                DMatrix3d axes = new DMatrix3d();
                axes.InitIdentity();
                _app.TranslateElement(tsymbols, axes, displacement);
            }

            SetTypeAndSymbology(ref tsymbols, BMdGraphicsType.Solid);
            return tsymbols;
        }

        /// <summary>
        /// Builds insulation for the box from the current member fields without calling Setup, so
        /// setFittingDefaults must already have populated them. The box itself is constructed with
        /// the same arguments as in Create3DElements.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            var theInsulation = new List<ElementHolder>();
            int nDirty = 2;
            var sdb = new SupplyDiffuserBox(nDirty, m_box_Border, m_box_Depth, m_box_Height, m_box_Width,
                                             m_box_Top_Border,
                                             m_box_Top_Depth, m_box_Top_Width, m_main_Diameter, m_main_Diameter,
                                             m_connection_Location,
                                             m_connection_Length, m_grille_Width, m_grille_Depth, m_grille_Thickness);
            sdb.setInsulation(_insulationThickness);
            theInsulation.AddRange(sdb.CreateBoxInsulation());
            SetTypeAndSymbology(ref theInsulation, BMdGraphicsType.Insulation);
            return theInsulation;
        }

        /// <summary>
        /// Draws the duct center line from the port. A TOP connection gives one segment straight
        /// down in Z by box height plus connection length. A side connection gives two segments,
        /// one out along X and one down.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            var centerline = new List<ElementHolder>();
            DPoint3d point1;
            DPoint3d point2;
            if (m_connection_Location == "TOP")
            {
                point1 = DPoint3d.FromXYZ(mainPort.Location.X, mainPort.Location.Y, mainPort.Location.Z - m_box_Height - m_connection_Length);
                centerline.Add(_app.CreateLineElement(_ports[0].Location, point1));
            }
            else
            {
                // Side example: box width 20 and connection length 2 put point1 at X + 12; with
                // box height 8, point2 then drops to Z - 4.
                point1 = DPoint3d.FromXYZ(mainPort.Location.X + m_box_Width * 0.5 + m_connection_Length, mainPort.Location.Y, mainPort.Location.Z);
                centerline.Add(_app.CreateLineElement(_ports[0].Location, point1));
                point2 = DPoint3d.FromXYZ(mainPort.Location.X + m_box_Width * 0.5 + m_connection_Length, mainPort.Location.Y, mainPort.Location.Z - m_box_Height * 0.5);
                centerline.Add(_app.CreateLineElement(point1, point2));
            }
            if (centerline != null)
            {
                SetTypeAndSymbology(ref centerline, BMdGraphicsType.CenterLine);
            }
            return centerline;
        }

        /// <summary>
        /// Calls Setup first, so every field is reloaded and clamped from the element's properties
        /// before any geometry is built.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            var bodyElements = new List<ElementHolder>();
            Setup();

            int nDirty = 2;
            var sdb = new SupplyDiffuserBox(nDirty, m_box_Border, m_box_Depth, m_box_Height, m_box_Width, m_box_Top_Border,
                                             m_box_Top_Depth, m_box_Top_Width, m_main_Diameter, m_main_Diameter, m_connection_Location,
                                             m_connection_Length, m_grille_Width, m_grille_Depth, m_grille_Thickness);
            bodyElements.AddRange(sdb.CreateBox());
            SetTypeAndSymbology(ref bodyElements, BMdGraphicsType.Solid);


            // Insulation is added only for a positive thickness; it reuses the same box object
            // after setInsulation.
            if (_insulationThickness > 0.0)
            {
                var insulationElements = new List<ElementHolder>();
                sdb.setInsulation(_insulationThickness);
                insulationElements = sdb.CreateBoxInsulation();
                SetTypeAndSymbology(ref insulationElements, BMdGraphicsType.Insulation);
                bodyElements.AddRange(insulationElements);
            }
            bodyElements.AddRange(CreateCenterLine());
            // Throw symbols are skipped when the pattern is empty or is FOUR_WAY.
            if (m_throw_Type.Length > 0 && m_throw_Type != "FOUR_WAY")
            {
                bodyElements.AddRange(CreateThrowSymbols());
            }
            // For TOP connections with the FLOOR or WALL type, everything gathered so far goes to
            // TranslateElement with a zero displacement and a direction vector. End preps and the
            // grille are added after this call, so they are not passed to it.
            if (m_connection_Location == "TOP")
            {
                if (m_type == "FLOOR")
                {
                    var displacement = DPoint3d.Zero;
                    var axes = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                    _app.TranslateElement(bodyElements, axes, displacement);
                }
                else if (m_type == "WALL")
                {
                    var displacement = DPoint3d.Zero;
                    var axes = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                    _app.TranslateElement(bodyElements, axes, displacement);
                }
            }

            bodyElements.AddRange(CreateHvacEndPreps());
            bodyElements.AddRange(CreateGrille());

            return bodyElements;
        }

        //SetDefaults used to insure that not only would we get sensible defaults when setting in the UI
        //but also that if the user has entered invalid values these would always get corrected.
        public void setFittingDefaults()
        {
            // Both floors are 1.5 and are applied to grille sizes, main diameter and box height.
            // Each clamp that changes a value also writes it back to the property, so the UI shows
            // the corrected number.
            double minimumThickness = 1.5;
            double internalMinimum = 1.5;

            m_connection_Location = GetPropertyAsString("CONNECTION_LOCATION", false);
            // m_grille_Depth is loaded from the GRILLE_WIDTH property and m_grille_Width from
            // GRILLE_DEPTH.
            m_grille_Depth = _bmECObject.GetDoubleValue("GRILLE_WIDTH");
            if (m_grille_Depth < minimumThickness)
            {
                m_grille_Depth = minimumThickness;
                _bmECObject.SetDoubleValue("GRILLE_WIDTH", m_grille_Depth);
            }
            m_grille_Width = _bmECObject.GetDoubleValue("GRILLE_DEPTH");
            if (m_grille_Width < minimumThickness)
            {
                m_grille_Width = minimumThickness;
                _bmECObject.SetDoubleValue("GRILLE_DEPTH", m_grille_Width);
            }
            m_main_Diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            if (m_main_Diameter < internalMinimum)
            {
                m_main_Diameter = internalMinimum;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
            }
            // The diameter is kept no larger than either grille dimension; for example, diameter
            // 30 with grille sizes 24 and 20 ends at 20.
            if (m_main_Diameter > m_grille_Width)
            {
                m_main_Diameter = m_grille_Width;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
            }
            if (m_main_Diameter > m_grille_Depth)
            {
                m_main_Diameter = m_grille_Depth;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
            }
            m_box_Border = _bmECObject.GetDoubleValue("BOX_BORDER");
            if (m_box_Border < 0.0)
            {
                m_box_Border = 0.0;
                _bmECObject.SetDoubleValue("BOX_BORDER", m_box_Border);
            }
            m_box_Top_Border = _bmECObject.GetDoubleValue("BOX_TOPBORDER");
            if (m_box_Top_Border < 0.0)
            {
                m_box_Top_Border = 0.0;
                _bmECObject.SetDoubleValue("BOX_TOPBORDER", m_box_Top_Border);
            }
            // Box depth is the grille depth minus a border on each side. If that would not exceed
            // the diameter, the border is shrunk to fit. For example, grille depth 24, border 10
            // and diameter 8 give 4, so the border becomes 8 and the box depth 8.
            m_box_Depth = m_grille_Depth - m_box_Border * 2D;
            if (m_box_Depth <= m_main_Diameter)
            {
                m_box_Border = (m_grille_Depth - m_main_Diameter) * .5;
                if (m_box_Border < 0)
                {
                    m_grille_Depth = m_main_Diameter;
                    _bmECObject.SetDoubleValue("GRILLE_DEPTH", m_grille_Depth);
                    m_box_Border = 0.0;
                }
                m_box_Depth = m_grille_Depth - m_box_Border * 2D;
                _bmECObject.SetDoubleValue("BOX_BORDER", m_box_Border);
            }
            m_box_Width = m_grille_Width - m_box_Border * 2D;
            // The matching width clamp applies only to TOP connections.
            if (m_connection_Location == "TOP" && m_box_Width <= m_main_Diameter)
            {
                m_box_Border = (m_grille_Width - m_main_Diameter) * .5;
                if (m_box_Border < 0D)
                {
                    m_grille_Width = m_main_Diameter;
                    _bmECObject.SetDoubleValue("GRILLE_WIDTH", m_grille_Width);
                    m_box_Border = 0.0;
                }
                m_box_Width = m_grille_Width - m_box_Border * 2D;
                _bmECObject.SetDoubleValue("BOX_BORDER", m_box_Border);
            }
            m_box_Height = _bmECObject.GetDoubleValue("BOX_HEIGHT");
            if (m_box_Height < internalMinimum)
            {
                m_box_Height = internalMinimum;
                _bmECObject.SetDoubleValue("BOX_HEIGHT", m_box_Height);
            }
            // A side connection needs the box taller than the duct; for example, diameter 8 and
            // height 6 make the height 8.1.
            if (m_connection_Location == "SIDE" && m_box_Height <= m_main_Diameter)
            {
                m_box_Height = m_main_Diameter + .1;
                _bmECObject.SetDoubleValue("BOX_HEIGHT", m_box_Height);
            }
            // Re-reads the top border from the property as an absolute value before deriving the
            // top opening.
            m_box_Top_Border = Math.Abs(_bmECObject.GetDoubleValue("BOX_TOPBORDER"));

            //TopDepth == grille_depth - 2xtopborder
            m_box_Top_Depth = m_grille_Depth - m_box_Top_Border * 2D;
            // Same rule for the top opening; for example, grille depth 24, top border 10 and
            // diameter 8 give top border 8 and top depth 8.
            if (m_box_Top_Depth < m_main_Diameter)
            {
                m_box_Top_Border = (m_grille_Depth - m_main_Diameter) * .5;
                if (m_box_Top_Border < 0D)
                {
                    m_grille_Depth = m_main_Diameter;
                    _bmECObject.SetDoubleValue("GRILLE_DEPTH", m_grille_Depth);
                    m_box_Top_Border = 0.0;
                }
                m_box_Top_Depth = m_grille_Depth - m_box_Top_Border * 2D;
                _bmECObject.SetDoubleValue("BOX_TOPBORDER", m_box_Top_Border);
            }

            m_box_Top_Width = m_grille_Width - m_box_Top_Border * 2D;
            if (m_box_Top_Width < m_main_Diameter)
            {
                m_box_Top_Border = (m_grille_Width - m_main_Diameter) * .5;
                if (m_box_Top_Border < 0D)
                {
                    m_grille_Width = m_main_Diameter;
                    _bmECObject.SetDoubleValue("GRILLE_WIDTH", m_grille_Width);
                    m_box_Top_Border = 0.0;
                }
                m_box_Top_Width = m_grille_Width - m_box_Top_Border * 2D;
                _bmECObject.SetDoubleValue("BOX_TOPBORDER", m_box_Top_Border);
            }

            // The derived box sizes are written crosswise: the BOX_DEPTH property receives
            // m_box_Width and BOX_WIDTH receives m_box_Depth, and likewise for the top sizes.
            _bmECObject.SetDoubleValue("BOX_DEPTH", m_box_Width);
            _bmECObject.SetDoubleValue("BOX_WIDTH", m_box_Depth);
            _bmECObject.SetDoubleValue("BOX_TOPDEPTH", m_box_Top_Width);
            _bmECObject.SetDoubleValue("BOX_TOPWIDTH", m_box_Top_Depth);

            // Side slope angle in radians from the border difference over the box height; for
            // example, top border 3, border 1 and height 4 give atan2(2, 4) ≈ 0.464.
            m_side_VAngle = Math.Atan2(m_box_Top_Border - m_box_Border, m_box_Height);
            m_type = GetPropertyAsString("TYPE", false);
            // An empty TYPE falls back to CEILING, which selects the last orientation case in
            // Setup.
            if (m_type == "")
            {
                m_type = "CEILING";
            }

            m_bar_Direction = GetPropertyAsString("BAR_DIRECTION", false);

            m_bar_Thickness = _bmECObject.GetDoubleValue("BAR_THICKNESS");
            if (m_bar_Thickness < 0.01)
            {
                m_bar_Thickness = 0.01;
                _bmECObject.SetDoubleValue("BAR_THICKNESS", m_bar_Thickness);
            }
            m_grille_Thickness = _bmECObject.GetDoubleValue("GRILLE_THICKNESS");
            if (m_grille_Thickness < 0D)
            {
                m_grille_Thickness = 0.0;
                _bmECObject.SetDoubleValue("GRILLE_THICKNESS", m_grille_Thickness);
            }
            m_grille_Type = GetPropertyAsString("GRILLE_TYPE", false);

            m_horizontal_Angle = _bmECObject.GetDoubleValue("HORIZONTAL_ANGLE");
            m_vertical_Angle = _bmECObject.GetDoubleValue("VERTICAL_ANGLE");
            // Angles closer than 0.1 apart are reset to 0 and 90; for example, 45 and 45.05 become
            // 0 and 90.
            if (Math.Abs(m_vertical_Angle - m_horizontal_Angle) < 0.1)
            {
                m_horizontal_Angle = 0.0;
                _bmECObject.SetDoubleValue("HORIZONTAL_ANGLE", m_horizontal_Angle);
                m_vertical_Angle = m_horizontal_Angle + 90.0;
                _bmECObject.SetDoubleValue("VERTICAL_ANGLE", m_vertical_Angle);
            }
            m_horizontal_Spacing = _bmECObject.GetDoubleValue("HORIZONTAL_SPACING");
            if (m_horizontal_Spacing < 0.1)
            {
                m_horizontal_Spacing = 0.1;
                _bmECObject.SetDoubleValue("HORIZONTAL_SPACING", m_horizontal_Spacing);
            }
            m_vertical_Spacing = _bmECObject.GetDoubleValue("VERTICAL_SPACING");
            if (m_vertical_Spacing < 0.1)
            {
                m_vertical_Spacing = 0.1;
                _bmECObject.SetDoubleValue("VERTICAL_SPACING", m_vertical_Spacing);
            }
            // Sign is dropped from noise, bar counts, slot count and throw distance, so -3 bars
            // becomes 3; these are not written back.
            m_noise_Emission = Math.Abs(_bmECObject.GetDoubleValue("NOISE_EMISSION"));
            m_number_Of_Horizontal_Bars = Math.Abs(_bmECObject.GetIntValue("NUMBER_OF_HORIZONTAL_BARS"));
            m_number_Of_Vertical_Bars = Math.Abs(_bmECObject.GetIntValue("NUMBER_OF_VERTICAL_BARS"));
            m_number_Of_Slots = Math.Abs(_bmECObject.GetIntValue("NUMBER_OF_SLOTS"));
            m_throw_Distance = Math.Abs(_bmECObject.GetDoubleValue("THROW_DISTANCE"));
            m_throw_Type = GetPropertyAsString("THROW_PATTERN", false);
            // Connection length is nonzero only for SIDE with a border wider than the top border;
            // for example, border 3 and top border 1 give 2.
            m_connection_Length = 0.0;
            if (m_connection_Location == "SIDE")
            {
                if (m_box_Border > m_box_Top_Border)
                {
                    m_connection_Length = m_box_Border - m_box_Top_Border;
                }
            }
        }

        #region Member Variable Declarations

        /// <summary>
        /// All of these fields are refreshed by setFittingDefaults on every Setup call, and the
        /// geometry builders read them directly.
        /// </summary>
        private double m_box_Border;
        private double m_box_Depth;
        private double m_box_Height;
        private double m_box_Top_Border;
        private double m_box_Top_Depth;
        private double m_box_Top_Width;
        private double m_box_Width;
        private string m_connection_Location;

        private double m_main_Diameter;

        /// <summary>
        /// Initial value only; setFittingDefaults overwrites it from TYPE on each Setup.
        /// </summary>
        private string m_type = "CEILING";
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
        private double m_noise_Emission;
        private int m_number_Of_Horizontal_Bars;
        private int m_number_Of_Vertical_Bars;
        private int m_number_Of_Slots;
        /// <summary>
        /// Overwritten from THROW_PATTERN in setFittingDefaults, so this default holds only until
        /// Setup first runs.
        /// </summary>
        private string m_throw_Type = "ONE_WAY";
        private double m_throw_Distance = 0;

        private double m_connection_Length;
        private double m_side_VAngle;

        #endregion
    }
}
