/*
 * Builds the 3D graphics for a rectangular supply air diffuser that has a single rectangular gas
 * port. Create3DElements calls Setup, and Setup calls setFittingDefaults. That method reads the
 * element's properties, clamps them to minimum sizes, writes corrected values back, and derives
 * the box sizes. Setup then places and orients the port. Create3DElements collects the box body,
 * optional insulation, an optional centerline, throw symbols, end preps and the grille into one
 * list. CreateInsulation, CreateGrille, CreateThrowSymbols and CreateCenterLine read the fields
 * and mainPort without refreshing them, so they depend on an earlier Setup call.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary;


namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Supply diffuser component
    /// </summary>
    public class HvacRectangularSupplyDiffuser : HvacComponent
    {
        bool _initialized = false;
		/// <summary>
		/// setFittingDefaults fills these fields. The GRILLE_WIDTH property feeds m_grille_Depth
		/// and GRILLE_DEPTH feeds m_grille_Width. The box and top sizes are derived from the grille
		/// size and the borders, not read from properties.
		/// </summary>
		double m_box_Border;
		double m_box_Depth;
		double m_box_Height;
		double m_box_Top_Border;
		double m_box_Top_Depth;
		double m_box_Top_Width;
		double m_box_Width;
        string m_connection_Location;
		double m_main_Height;
		double m_main_Width;
		string m_bar_Direction;
		double m_bar_Thickness;
		double m_grille_Depth;
		double m_grille_Thickness;
		double m_grille_Width;
		string m_grille_Type;
		double m_horizontal_Angle;
		double m_vertical_Angle;
		double m_horizontal_Spacing;
		double m_vertical_Spacing;
		double m_noise_Emission;
		int    m_number_Of_Horizontal_Bars;
		int    m_number_Of_Vertical_Bars;
		int    m_number_Of_Slots;
		double m_throw_Distance;
		/// <summary>
		/// Stays 0 unless the connection is SIDE and the bottom border exceeds the top border; in
		/// that case it equals the difference between the two borders.
		/// </summary>
		double m_connection_Length;

        // auxiliary variables
        string m_throw_Type = "ONE_WAY";
        /// <summary>
        /// Angle in radians from Math.Atan2 of the border difference over the box height. For
        /// example, a top border of 1, a border of 0 and a box height of 1 give π/4.
        /// </summary>
        double m_side_VAngle;

        /// <summary>
        /// Created in the constructor, then re-read from _ports[0] on every Setup call.
        /// </summary>
        RectangularGasPort mainPort;

        /// <summary>
        /// Falls back to CEILING whenever the TYPE property comes back as an empty string.
        /// </summary>
        string m_type = "CEILING";       

        /// <summary>
        /// The constructor HvacRectangularSupplyDiffuser called when a graphically placed instance is created
        /// </summary>
        public HvacRectangularSupplyDiffuser()
            : base()
        {
            _discipline = (ushort)BMdDiscipline.Hvac;
            // This port is the only one added, so it sits at index 0, which Setup and
            // CreateCenterLine read back.
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            _ports.Add(mainPort);
        }

        /// <summary>
        /// Perform all one-time initialization the hvac converter requires.
        /// </summary>
        /// <remarks>This is a derived method as we need to setup mainPort</remarks>
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();           

            // An `as` cast gives null instead of throwing if slot 0 holds another port type.
            mainPort = (_ports[0]) as RectangularGasPort;

           
            // Must run before the port is sized and oriented, because the connection location,
            // type and main sizes all come from the clamped property values.
            setFittingDefaults();
           
			mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);

            // A TOP connection points the port along +Z for a ceiling, along -Z for a floor and
            // along -X for a wall. Any other connection location uses the wall-style orientation,
            // with the port facing -X.
            if (m_connection_Location == "TOP")
            {
                if (m_type == "FLOOR")
                {
                    mainPort.Orientation = DVector3d.FromXYZ(1, 0, 0);
                    mainPort.Direction = DVector3d.FromXYZ(0, 0, -1);
                }
                else if (m_type == "WALL")
                {
                    mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                    mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                }
                else
                {
                    mainPort.Orientation = DVector3d.FromXYZ(-1, 0, 0);
                    mainPort.Direction = DVector3d.FromXYZ(0, 0, 1);
                }
            }
            else
            {
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
            }

            // Uses the main sizes after setFittingDefaults has clamped them to at least 1.5.
            mainPort.Height = m_main_Height;
            mainPort.Width  = m_main_Width;
          
            PlacementPoint pp;
            // Adds one placement point per port, flagged as a port, so the port can be used for
            // placement. Every entry must be a RectangularGasPort or the foreach cast throws.
            foreach (RectangularGasPort port in _ports)
            {
                pp = new PlacementPoint(port);
                pp.IsPort = true;
                _placementPoints.Add(pp);
            }

        }

        /// <summary>
        /// Hands every box, grille, bar, angle and spacing value to SupplyDiffuserGrilles and tags
        /// the result as HVAC graphics. Create3DElements appends this last, after its own
        /// translation step.
        /// </summary>
        private List<ElementHolder> CreateGrille()
        {
            List<ElementHolder> outElList = new List<ElementHolder>();

            SupplyDiffuserGrilles grille = new SupplyDiffuserGrilles(ref _bmECObject, m_box_Depth, m_box_Height, m_box_Width, 
                                                                     m_connection_Length, m_connection_Location, m_type, 
							                                         m_grille_Type, m_bar_Direction, m_bar_Thickness, 
							                                         m_grille_Depth, m_grille_Thickness, m_grille_Width, 
							                                         m_horizontal_Angle, m_vertical_Angle, 
                                                                     m_horizontal_Spacing, m_vertical_Spacing, 
							                                         m_throw_Distance, m_number_Of_Horizontal_Bars, 
							                                         m_number_Of_Vertical_Bars, m_number_Of_Slots);

            outElList.AddRange(grille.CreateGrille());
            if (outElList != null)
            {
                SetTypeAndSymbology(ref outElList, BMdGraphicsType.Hvac);
            }

            return outElList;

		}

		private List<ElementHolder> CreateThrowSymbols()
		{
			List<ElementHolder> outElList = new List<ElementHolder>();

            // The symbol size is a tenth of the grille face diagonal. For example, a grille depth
            // of 3 and a width of 4 give a diagonal of 5, so r is 0.5.
            double r = Math.Sqrt(m_grille_Depth * m_grille_Depth + m_grille_Width * m_grille_Width) * 0.1;
            // Places the symbols below the grille by the grille thickness plus the box height.
            double zOfs = -(m_grille_Thickness + m_box_Height);
            double xOfs = 0.0;

            DrawRectCoverThrow throwObj = new DrawRectCoverThrow(m_grille_Width, m_grille_Depth, r, xOfs, zOfs, m_throw_Type);

            outElList.AddRange(throwObj.CreateSymbology());

			// For non-TOP connections, the symbols are shifted by half the box width along X and
			// half the box height up along Z. The identity matrix means no rotation is applied.
			if (m_connection_Location != "TOP")
			{
                DPoint3d offsPoint = DPoint3d.FromXYZ(m_box_Width * 0.5, 0, m_box_Height * 0.5);
                DMatrix3d matrix;
                matrix = new DMatrix3d();
                matrix.InitIdentity();
                _app.TranslateElement(outElList, matrix, offsPoint);
			}
		
            SetTypeAndSymbology(ref outElList, BMdGraphicsType.Hvac);

			return outElList;
		}

        /// <summary>
        /// Create insulation solid inside the the compMain solid.
        /// </summary>
        /// <remarks>This is not normally invoked by the user, but rather by the Create3DElements logic.</remarks>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> outElList = new List<ElementHolder>();

			int shapeType = 1;  // Box
            SupplyDiffuserBox sBox = new SupplyDiffuserBox(shapeType, m_box_Border, m_box_Depth, m_box_Height, m_box_Width, m_box_Top_Border,
                                                           m_box_Top_Depth, m_box_Top_Width, m_main_Height, m_main_Width, 
                                                           m_connection_Location, m_connection_Length, m_grille_Width, 
                                                           m_grille_Depth,m_grille_Thickness);

            // Reuses the same box description as the body so the insulation follows its shape,
            // thickened by _insulationThickness.
            sBox.setInsulation(_insulationThickness);
            outElList.AddRange(sBox.CreateBoxInsulation());

            // Set type && symbology for insulation
            SetTypeAndSymbology(ref outElList, BMdGraphicsType.Insulation);

            return outElList;
        }

        /// <summary>
        /// A TOP connection gives one line straight down from the port by the box height plus the
        /// connection length. Otherwise it draws two segments: first out along X, then down by half
        /// the box height.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> outElList = new List<ElementHolder>();

			DPoint3d p1, p2;

			if (m_connection_Location == "TOP")
			{
                DPoint3d portLocation = mainPort.Location;				
                p2 = DPoint3d.FromXYZ(portLocation.X, mainPort.Location.Y, mainPort.Location.Z - m_box_Height - m_connection_Length);
				outElList.Add(_app.CreateLineElement(_ports[0].Location, p2));
			}
			else
			{
                DPoint3d portLocation = mainPort.Location;
                // For example, with the port at the origin, a box width of 10 and a connection
                // length of 1, the first segment ends at x = 6.
                p1 = DPoint3d.FromXYZ(portLocation.X + m_box_Width * 0.5 + m_connection_Length, mainPort.Location.Y, mainPort.Location.Z);
                outElList.Add(_app.CreateLineElement(_ports[0].Location, p1));

                portLocation = mainPort.Location;
                p2 = DPoint3d.FromXYZ(portLocation.X + m_box_Width * 0.5 + m_connection_Length, mainPort.Location.Y, mainPort.Location.Z - m_box_Height * 0.5);
                outElList.Add(_app.CreateLineElement(p1, p2));
			}

			if (outElList != null)
			{
                // Tags the lines as centerline graphics rather than HVAC body graphics.
                SetTypeAndSymbology(ref outElList, BMdGraphicsType.CenterLine);
			}

			return outElList;
        }

        /// <summary>
        /// Create the 3D geometry of the HvacRectangularSupplyDiffuser
        /// </summary>
        /// <remarks>Virtual</remarks>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> outElList = new List<ElementHolder>();

            // Refreshes every field and the port from the current properties before any geometry
            // is built.
            Setup();

            int shapeType = 1;  // Box
            SupplyDiffuserBox sBox = new SupplyDiffuserBox(shapeType, m_box_Border, m_box_Depth, m_box_Height, m_box_Width, m_box_Top_Border,
                                                           m_box_Top_Depth, m_box_Top_Width, m_main_Height, m_main_Width, 
                                                           m_connection_Location, m_connection_Length, m_grille_Width, m_grille_Depth,
                                                           m_grille_Thickness);

            outElList.AddRange(sBox.CreateBox());
            SetTypeAndSymbology(ref outElList, BMdGraphicsType.Hvac);

            // Insulation is added only for a positive thickness, and it gets its own Insulation
            // symbology.
            if (_insulationThickness > 0) // create insulation
            {
				List<ElementHolder> insElList = new List<ElementHolder>();
                sBox.setInsulation(_insulationThickness);
                insElList = sBox.CreateBoxInsulation();

                SetTypeAndSymbology(ref insElList, BMdGraphicsType.Insulation);
                outElList.AddRange(insElList);
            }

			// The centerline is only drawn when the _addcenterline flag is set.
			if (_addcenterline)
			{
                outElList.AddRange(CreateCenterLine());
			}

			// A FOUR_WAY pattern or an empty THROW_PATTERN draws no throw symbols.
			if ((m_throw_Type.Length > 0) && (m_throw_Type != "FOUR_WAY"))
			{
                outElList.AddRange(CreateThrowSymbols());
			}

			// move flow diffuser downward to be inside ceiling or wall (relative to connection)
			if (m_connection_Location == "TOP")
			{
				// The translation applies only to what has been collected so far. The end preps
				// and grille are added afterwards, so this step does not move them.
				if (m_type == "FLOOR")
				{
                    DPoint3d p = DPoint3d.Zero;
                    DVector3d translate = DVector3d.FromXYZ(-1, 0, 0);
					_app.TranslateElement(outElList, translate, p);
				}
				else if (m_type == "WALL")
				{
                    DPoint3d p = DPoint3d.Zero;
                    DVector3d translate = DVector3d.FromXYZ(0, 0, 1);
                    _app.TranslateElement(outElList, translate, p);
				}
			}

            // The port end preps are appended after the floor and wall translation, so it does not
            // move them.
            outElList.AddRange(CreateHvacEndPreps());
            outElList.AddRange(CreateGrille());

            return outElList;
        }
  

        /// <summary>
        /// Fill fitting properties with reasonable values (if PEC exists)
        /// </summary>
        public void setFittingDefaults()
        {
			// put general restrictions here
			double minFaceSize = 1.5;    // a few inches
			// Every clamp below writes its corrected value back to the property, so the element
			// shows the sizes that were actually drawn.
			double minBarThickness = 1.5;
                                               
            // Read first because the TOP and front branches below depend on it.
            m_connection_Location = GetPropertyAsString("CONNECTION_LOCATION", false);

			// The grille axes are crossed here: the GRILLE_WIDTH property drives the depth field,
			// and the next read does the opposite.
			m_grille_Depth = _bmECObject.GetDoubleValue("GRILLE_WIDTH");
			if (m_grille_Depth < minFaceSize)
			{
				m_grille_Depth = minFaceSize;
                _bmECObject.SetDoubleValue("GRILLE_WIDTH", m_grille_Depth);
			}

			// vice versa
			m_grille_Width = _bmECObject.GetDoubleValue("GRILLE_DEPTH");
			if (m_grille_Width < minFaceSize)
			{
				m_grille_Width = minFaceSize;
                _bmECObject.SetDoubleValue("GRILLE_DEPTH", m_grille_Width);
            }
            // The main width and box height below use minBarThickness, which has the same 1.5
            // value as minFaceSize.
            m_main_Height = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
			if (m_main_Height < minFaceSize)
			{
				m_main_Height = minFaceSize;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
			}

			m_main_Width = _bmECObject.GetDoubleValue("MAIN_WIDTH");
			if (m_main_Width < minBarThickness)
			{
				m_main_Width = minBarThickness;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", m_main_Width);
			}		
		
			m_box_Height = _bmECObject.GetDoubleValue("BOX_HEIGHT");
			if (m_box_Height < minBarThickness)
			{
				m_box_Height = minBarThickness;
                _bmECObject.SetDoubleValue("BOX_HEIGHT", m_box_Height);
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

			// If a border leaves less than 1.5 for the box, the border shrinks so the box is
			// exactly 1.5. For example, a grille depth of 4 and a border of 1.5 give a depth of 1,
			// so the border becomes 1.25 and the depth 1.5.
			m_box_Depth = m_grille_Depth - m_box_Border * 2;
			if (m_box_Depth < minBarThickness)
			{
				m_box_Border = (m_grille_Depth - minBarThickness) * 0.5 ;
				m_box_Depth = m_grille_Depth - m_box_Border * 2;
				_bmECObject.SetDoubleValue("BOX_BORDER", m_box_Border);
			}

			// The width check uses the border as it stands after the depth check above.
			m_box_Width = m_grille_Width - m_box_Border * 2;
			if (m_box_Width < minBarThickness)
			{
				m_box_Border = (m_grille_Width - minBarThickness) * 0.5;
				m_box_Width = m_grille_Width - m_box_Border * 2;
				_bmECObject.SetDoubleValue("BOX_BORDER", m_box_Border);
			}

			// The top opening follows the same rule as the box body, using the top border.
			m_box_Top_Depth = m_grille_Depth - m_box_Top_Border * 2;
			if (m_box_Top_Depth < minBarThickness)
			{
				m_box_Top_Border = (m_grille_Depth - minBarThickness) * 0.5;
				m_box_Top_Depth = m_grille_Depth - m_box_Top_Border * 2;
				_bmECObject.SetDoubleValue("BOX_TOPBORDER", m_box_Top_Border);
			}

			m_box_Top_Width = m_grille_Width - m_box_Top_Border * 2;
			if (m_box_Top_Width < minBarThickness)
			{
				m_box_Top_Border = (m_grille_Width - minBarThickness) * 0.5;
				m_box_Top_Width = m_grille_Width - m_box_Top_Border * 2;
				_bmECObject.SetDoubleValue("BOX_TOPBORDER", m_box_Top_Border);
			}

			// With a TOP connection, the box and top openings must be wider than the port height.
			// The border is reduced to leave 0.1 per side. For example, a grille width of 10 and a
			// main height of 9 give a border of 0.4 and an opening of 9.2.
			if (m_connection_Location == "TOP")
			{
				// Grille should be large enough for connection
				if (m_box_Top_Width <= m_main_Height)
				{
					m_box_Top_Border = (m_grille_Width - m_main_Height) * 0.5 - 0.1;
					if (m_box_Top_Border < 0.0)
					{
						// If no non-negative border fits, the grille itself grows to the port
						// height plus 0.1 and the border becomes 0.
						m_grille_Width = m_main_Height + 0.1;
						_bmECObject.SetDoubleValue("GRILLE_DEPTH", m_grille_Width);
						m_box_Top_Border = 0.0;
					}
					m_box_Top_Width = m_grille_Width - m_box_Top_Border * 2;
					_bmECObject.SetDoubleValue("BOX_TOPBORDER", m_box_Top_Border);
				}

				if (m_box_Width <= m_main_Height) 
				{
					m_box_Border = (m_grille_Width - m_main_Height) * 0.5 - 0.1;
					if (m_box_Border < 0.0)
					{
						m_grille_Width = m_main_Height + 0.1;
						_bmECObject.SetDoubleValue("GRILLE_DEPTH", m_grille_Width);
						m_box_Border = 0.0;
					}
					m_box_Width = m_grille_Width - m_box_Border * 2;
					_bmECObject.SetDoubleValue("BOX_BORDER", m_box_Border);
				}
			}
			else // front connection
			{
				// A front connection needs the box to be taller than the port. For example, a main
				// height of 3 with a box height of 3 makes the box height 3.1.
				if (m_main_Height >= m_box_Height)
				{
					m_box_Height = m_main_Height + 0.1;
					_bmECObject.SetDoubleValue("BOX_HEIGHT", m_box_Height);
				}
		
                // The same shrink-border-then-grow-grille rule keeps the box depth at least the
                // port width.
                if (m_box_Depth < m_main_Width)
				{
					m_box_Border = (m_grille_Depth - m_main_Width) * 0.5 - 0.1;
					if (m_box_Border < 0.0)
					{
						m_grille_Depth = m_main_Width + 0.1;
						_bmECObject.SetDoubleValue("GRILLE_WIDTH", m_grille_Depth);
						m_box_Border = 0.0;
					}
					m_box_Depth = m_grille_Depth - m_box_Border * 2;
					_bmECObject.SetDoubleValue("BOX_BORDER", m_box_Border);
				}

			}

			// Runs for every connection location: the top opening depth must exceed the port
			// width.
			if (m_box_Top_Depth <= m_main_Width) 
			{
				m_box_Top_Border = (m_grille_Depth - m_main_Width) * 0.5 - 0.1;
				if (m_box_Top_Border < 0.0)
				{
					m_grille_Depth = m_main_Width + 0.1;
					_bmECObject.SetDoubleValue("GRILLE_WIDTH", m_grille_Depth);
					m_box_Top_Border = 0.0;
				}
				m_box_Top_Depth = m_grille_Depth - m_box_Top_Border * 2;
				_bmECObject.SetDoubleValue("BOX_TOPBORDER", m_box_Top_Border);
			}

			//  box_depth  := box_width
			//  box_width  := box_depth
			//  box_topdep := top_width
			//  box_topwid := top_depth
            _bmECObject.SetDoubleValue("BOX_DEPTH", m_box_Width);
            // The derived sizes are written back with depth and width crossed, as the preceding
            // comment lists.
            _bmECObject.SetDoubleValue("BOX_WIDTH", m_box_Depth);
            _bmECObject.SetDoubleValue("BOX_TOPDEPTH", m_box_Top_Width);
            _bmECObject.SetDoubleValue("BOX_TOPWIDTH", m_box_Top_Depth);

			// some auxiliary angles for later use
			m_side_VAngle = Math.Atan2(m_box_Top_Border - m_box_Border, m_box_Height);
                     
            // GetPropertyAsString is called with false, and an empty result falls back to CEILING.
            m_type = GetPropertyAsString("TYPE", false);
			if (m_type == "") // empty value
				m_type = "CEILING";	

			m_bar_Direction = GetPropertyAsString("BAR_DIRECTION", false);

			m_bar_Thickness = _bmECObject.GetDoubleValue("BAR_THICKNESS");  
			// Bars are at least 0.01 thick. A negative grille thickness becomes 0.
			if (m_bar_Thickness < 0.01)
            {
				m_bar_Thickness = 0.01;
                _bmECObject.SetDoubleValue("BAR_THICKNESS", m_bar_Thickness);
            }
                                    
			m_grille_Thickness = _bmECObject.GetDoubleValue("GRILLE_THICKNESS");
			if (m_grille_Thickness < 0.0)
			{
				m_grille_Thickness = 0.0;
                _bmECObject.SetDoubleValue("GRILLE_THICKNESS", m_grille_Thickness);
			}

            m_grille_Type = GetPropertyAsString("GRILLE_TYPE", false);

			m_horizontal_Angle = _bmECObject.GetDoubleValue("HORIZONTAL_ANGLE");
			m_vertical_Angle = _bmECObject.GetDoubleValue("VERTICAL_ANGLE");
			// If the two bar angles are within 0.1 of each other, they are reset to 0 and 90.
			if (Math.Abs(m_vertical_Angle - m_horizontal_Angle) < 0.1)
			{
				m_horizontal_Angle = 0.0;
                _bmECObject.SetDoubleValue("HORIZONTAL_ANGLE", m_horizontal_Angle);
				m_vertical_Angle = m_horizontal_Angle + 90;
                _bmECObject.SetDoubleValue("VERTICAL_ANGLE", m_vertical_Angle);
			}

			// Both spacings are held at a minimum of 0.1.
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

			m_noise_Emission = _bmECObject.GetDoubleValue("NOISE_EMISSION");
			
			// Counts and the throw distance take their absolute value, so negative input becomes
			// positive instead of being rejected.
			m_number_Of_Horizontal_Bars = Math.Abs(_bmECObject.GetIntValue("NUMBER_OF_HORIZONTAL_BARS"));

			m_number_Of_Vertical_Bars = Math.Abs(_bmECObject.GetIntValue("NUMBER_OF_VERTICAL_BARS"));

			m_number_Of_Slots = Math.Abs(_bmECObject.GetIntValue("NUMBER_OF_SLOTS"));

			m_throw_Distance = Math.Abs(_bmECObject.GetDoubleValue("THROW_DISTANCE"));

            // This overwrites the ONE_WAY default, and Create3DElements checks its length and
            // FOUR_WAY value.
            m_throw_Type = GetPropertyAsString("THROW_PATTERN", false);
			
            // Reset on every call so a length from an earlier SIDE setup does not carry over.
            m_connection_Length = 0.0;
			// Only SIDE is tested here, while other methods test for TOP, so any location other
			// than these two gives a connection length of 0 and follows the non-TOP geometry
			// paths.
			if ((m_connection_Location == "SIDE") && (m_box_Border > m_box_Top_Border))
			{	
				m_connection_Length = m_box_Border - m_box_Top_Border;
			}
        }
    }
}
