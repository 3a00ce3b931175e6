/*
 * Builds the 3D model of a round air diffuser that has one round gas port: a patterned grille, a
 * conical body with a cap, optional insulation and a connection centerline. Create3DElements
 * drives the work. It first calls Setup, which runs setFittingDefaults to read the EC object's
 * properties into the m_ fields, clamp them and write any corrected values back, and which then
 * places the port at the origin. Only after that does it call the geometry builders, and all of
 * them read those shared fields. The connection location (TOP or SIDE) decides where the body sits
 * relative to the port, and the diffuser type sets the port orientation.
 */
using System;
using System.Collections.Generic;

using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;


namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Round diffuser component. Every m_ field is shared state that setFittingDefaults fills and
    /// the Create methods read, so Setup must run before any builder is called.
    /// </summary>
    public class HvacRoundDiffuser : HvacComponent
    {
        private bool _initialized = false;

        /// <summary>
        /// Port and duct diameter, at least 1.5. It also sizes the hole in the TOP cap and the
        /// diameter of the SIDE stub.
        /// </summary>
        double m_main_Diameter;
        /// <summary>
        /// Wide bottom diameter of the body cone, at least 1.5. It is the lower bound for the
        /// grille diameter and is written out as FACE_DIAMETER.
        /// </summary>
        double m_body_Cone_Diameter;
        /// <summary>
        /// Narrow top diameter of the cone, clamped between 1.5 and the cone diameter. For TOP
        /// connections it is also raised above the main diameter so the cap annulus keeps a rim.
        /// </summary>
        double m_body_Cone_Top_Diameter;
        /// <summary>
        /// Cone height, at least 1.5. For SIDE connections it must also exceed the main diameter
        /// plus twice the insulation thickness plus 0.1.
        /// </summary>
        double m_body_Cone_Height;
        /// <summary>
        /// Compared with "TOP" and "SIDE". Any other value takes the non-TOP branch in Setup,
        /// CreateGrille and CreateCenterLine, but matches neither body branch in Create3DElements
        /// or CreateInsulation.
        /// </summary>
        string m_connection_Location;
        /// <summary>
        /// One of FLOOR, WALL or CEILING; an empty property falls back to CEILING in
        /// setFittingDefaults.
        /// </summary>
        string m_type = "CEILING";

        double m_grille_Diameter;
        double m_grille_Thickness;
        /// <summary>
        /// Selects the pattern in CreateGrille. A value matching none of the six names produces no
        /// pattern, only the thickness ring when the grille thickness is positive.
        /// </summary>
        string m_grille_Type;

        /// <summary>
        /// The default is overwritten by the clamped BAR_THICKNESS, which is at least 0.01, each
        /// time setFittingDefaults runs.
        /// </summary>
        double m_bar_Thickness = 0.1;
        string m_bar_Direction;

        double m_horizontal_Angle;
        double m_horizontal_Spacing;
        int m_number_Of_Horizontal_Bars;
        int m_number_Of_Vertical_Bars;
        /// <summary>
        /// Non-negative slot count shared by the bar-slot, star, rectangular-slot and round-slot
        /// grilles.
        /// </summary>
        int m_number_Of_Slots;
        double m_vertical_Angle;
        double m_vertical_Spacing;
        /// <summary>
        /// Star ring diameter, at least 0.1, and bounded again by the grille size and the slot
        /// count in CreateGrille.
        /// </summary>
        double m_inner_Diameter;

        /// <summary>
        /// Set to zero in setFittingDefaults and then used as an offset or extension length by
        /// every builder.
        /// </summary>
        double m_connection_Length;
        /// <summary>
        /// Half-angle of the cone side in radians. The insulation multiplies the insulation
        /// thickness by its tangent to pull the insulated top rim inward so it follows the slope.
        /// </summary>
        double m_side_VAngle;

        /// <summary>
        /// Reference to the port at index 0, reassigned in Setup so it matches the list entry.
        /// </summary>
        RoundGasPort mainPort;

        public HvacRoundDiffuser()
        {
            _discipline = (ushort)BMdDiscipline.M;

            // Registers the single port at index 0. Setup and CreateCenterLine later read
            // _ports[0] and treat it as a RoundGasPort.
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            _ports.Add(mainPort);
        }
        /// <summary>
        /// Rebuilds the port from current properties. Defaults must be loaded first, because the
        /// orientation branches and the port diameter depend on the connection location, type and
        /// main diameter that setFittingDefaults reads.
        /// </summary>
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }
            base.Setup(); //dont change this...even though it seems its not needed
            // Re-fetches index 0 after base setup so mainPort and _ports[0] refer to the same
            // object when CreateCenterLine uses both.
            mainPort = (RoundGasPort)this._ports[0];
            // Must precede the branches below, which test m_connection_Location and m_type, and
            // the Diameter assignments, which copy m_main_Diameter.
            this.setFittingDefaults();
            // Everything else is measured from this origin: the TOP body hangs below it in -Z, and
            // the SIDE body centre sits along +X.
            mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);

            // the orientation shows the style of the port, it shows the port direction
            // the direction is for the connection with other components
            // port direction can be either 'TOP' or 'SIDE'

            // the direction  is total opposite to the direction perpendicular of the circular surface of the port
            if (m_connection_Location ==  "TOP")
            {
                // TOP connection: FLOOR points the direction down (-Z), WALL points it along -X,
                // and CEILING or any other type points it up (+Z), with the orientation vector
                // chosen perpendicular in each case.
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
                mainPort.Diameter = m_main_Diameter;
            }
            else
            {
                // SIDE or any unrecognised location: the port faces -X, opposite the stub that
                // runs along +X from the origin to the body axis at m_connection_Length + D/2.
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Diameter = m_main_Diameter;
            }


            // Adds one port placement point per port. With the single registered port, each Setup
            // call adds one point.
            foreach (RoundGasPort portB in _ports)
            {
                PlacementPoint ptB = new PlacementPoint(portB);
                ptB.IsPort = true;
                _placementPoints.Add(ptB);
            }
        }

        /// <summary>
        /// create grille
        /// </summary>
        private List<ElementHolder> CreateGrille()
        {
            // Builds the grille pattern plus an optional thickness ring, all extruded along -Z.
            // The cursor starts at the body bottom: (0, 0, -H) for TOP, and (connLen + D/2, 0,
            // -H/2) otherwise, below the side stub's axis.
            var tmpList = new List<ElementHolder>();

            var z_Axis = DVector3d.FromXYZ(0.0,0.0,-1.0);
            DPoint3d CursorLocation;

            // starting with the grille top or side
            DPoint3d grilleTop_Center = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            if(m_connection_Location == "TOP")
            {
                CursorLocation = DPoint3d.FromXYZ(0.0, 0.0, - m_body_Cone_Height);
            }
            else
            {
                CursorLocation = DPoint3d.FromXYZ(m_connection_Length + m_body_Cone_Diameter*0.5, 0.0, -m_body_Cone_Height*0.5);
            }

            // By default the pattern fills 90% of the grille. For example, a grille of 20 gives an
            // inner pattern diameter of 18, leaving a 1-wide border ring.
            double grilleDiameter = m_grille_Diameter;
            double innerDiameter = m_grille_Diameter*0.9;
            // A grille wider than the cone with almost no thickness instead shrinks the pattern to
            // the cone diameter, so the pattern covers only the body opening.
            if((m_grille_Diameter > m_body_Cone_Diameter) && (m_grille_Thickness < 0.01))
            {
                // a grillie is just covering the upside of the body with no thickness and the bottom have
                // body cone diameter so no need to fill it.
                innerDiameter = m_body_Cone_Diameter;
            }

            // if there is grille thickness, use cylinders to create it.
            // The bottom of grille is the top of the diffuser body and the top of grille
            // is the same with the thickness
            if (m_grille_Thickness > 0.0)
            {

                // grille top location is the same with the cursor location
                grilleTop_Center = CursorLocation;
                // the location of the bottom of grille
                if (m_connection_Location == "TOP")
                {
                    CursorLocation = DPoint3d.FromXYZ(0.0, 0.0, -m_body_Cone_Height - m_grille_Thickness);
                }
                else
                {
                    CursorLocation = DPoint3d.FromXYZ(m_connection_Length + m_body_Cone_Diameter*0.5, 0.0, -m_body_Cone_Height*0.5 - m_grille_Thickness);
                }

            }

            // for mesh type grille use mesh function to get the pattern
            if( m_grille_Type ==  "MESH")
            {
                // The mesh pattern uses only the inner diameter, the two clamped spacings (at
                // least 0.1) and the two angles, which setFittingDefaults keeps at least 0.1
                // apart.
                var grilleMesh = new DrawRoundCoverMesh( 0.0, innerDiameter, m_horizontal_Spacing, m_vertical_Spacing,
                                                                m_horizontal_Angle, m_vertical_Angle, CursorLocation, z_Axis);

                tmpList.AddRange(grilleMesh.Create3DElements());
            }
            else if( m_grille_Type ==  "BAR_SLOTS")
            {
                // Width of the border outside the pattern. For example, a grille of 20 and an
                // inner diameter of 18 give 0.5 × 2 = 1.
                double distToCenter = 0.5 * (m_grille_Diameter - innerDiameter);
                var grilleBars = new DrawRoundCoverBars(distToCenter, grilleDiameter, innerDiameter, m_number_Of_Slots,
                                                             m_bar_Thickness, m_bar_Direction, CursorLocation, z_Axis);
                tmpList.AddRange(grilleBars.Create3DElements());
            }
            else if ( m_grille_Type == "STAR" )
            {
                // The star ring diameter starts from INNER_DIAMETER and is adjusted only when
                // there is at least one slot.
                double innerBarDiameter = m_inner_Diameter;

                // inner_Diameter is the diameter of the rings of the star and is calculated based on number of slots
                // if the number of slots exceeds the number of available spaces then starring is not possible
                // user should add more bars to the grille or reduce the inner diameter. Inner diameter is the same

                if ( m_number_Of_Slots > 0)
                {
                    // Half the angular gap between bars. For example, 4 slots give π/6, and a bar
                    // thickness of 0.1 needs a ring of at least 0.1 / tan(π/6) ≈ 0.173.
                    double insadeAngle     = Math.PI / ( m_number_Of_Slots + 2);
                    double minimumDistance = m_bar_Thickness / Math.Tan(insadeAngle);
                    // First caps the ring at half the pattern diameter, for example 18 → 9.
                    if (innerBarDiameter > innerDiameter * 0.5)
                    {
                        innerBarDiameter = innerDiameter * 0.5;
                    }

                    // The minimum is applied last, so when both limits conflict the bar-spacing
                    // minimum wins over the half-diameter cap.
                    if (innerBarDiameter < minimumDistance )
                    {
                        innerBarDiameter = minimumDistance;
                    }
                }
                var grilleStar = new DrawRoundCoverStar(grilleDiameter, innerDiameter, innerBarDiameter, m_number_Of_Slots,
                                                         m_bar_Thickness, CursorLocation, z_Axis);

                tmpList.AddRange(grilleStar.Create3DElements());
            }
            else if( m_grille_Type ==  "FOUR_WAY" )
            {
                // Both bar spacings are 3% of the pattern diameter; for example, 18 → 0.54.
                double horizontalBarSpacing = innerDiameter*0.03;
                double verticalBarSpacing = innerDiameter*0.03;
                var grilleFourWay = new DrawRoundCoverFourWay(this._bmECObject, grilleDiameter, innerDiameter, horizontalBarSpacing,
                                                                      m_number_Of_Horizontal_Bars, m_number_Of_Vertical_Bars, m_bar_Thickness,
                                                                      verticalBarSpacing, CursorLocation, z_Axis);
                tmpList.AddRange(grilleFourWay.Create3DElements());
            }
            else if( m_grille_Type== "RECTANGULAR_SLOTS")
            {
                // Same border width as the bar-slot case: half the difference between the grille
                // and pattern diameters.
                double grilleMarginToInnerCircle = (m_grille_Diameter - innerDiameter) * 0.5;
                var grilleRectSlots = new DrawRoundCoverRectSlots(grilleMarginToInnerCircle, grilleDiameter, innerDiameter, m_number_Of_Slots,
                                                                       m_bar_Thickness, CursorLocation, z_Axis);
                tmpList.AddRange(grilleRectSlots.Create3DElements());
            }
            else if ( m_grille_Type == "ROUND_SLOTS")
            {
                var grilleRoundSlots = new DrawRoundCoverRoundSlots(grilleDiameter, innerDiameter, m_number_Of_Slots,
                                                                         m_bar_Thickness, CursorLocation, z_Axis);
                tmpList.AddRange(grilleRoundSlots.Create3DElements());
            }

            // add cylinder to make grille thickness
            if (m_grille_Thickness > 0.0)
            {
                // Ring between the grille and pattern diameters, extruded the grille thickness
                // down from the pattern's original top position so it frames the pattern.
                var grilleThickness = new GrilleCylinderEnd(grilleDiameter, innerDiameter, m_grille_Thickness,
                                                             DVector3d.Zero, grilleTop_Center, z_Axis, 0.0);
                tmpList.AddRange(grilleThickness.Create3DElements());
            }

            if (tmpList != null)
            {
                // Marks every grille element as design graphics before the list is merged into the
                // component.
                SetTypeAndSymbology(ref tmpList, BMdGraphicsType.Design);
            }
            return tmpList;
        }

        /// <summary>
        /// create the insulation
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            // Builds an insulation shell around the body: each diameter is grown by twice the
            // insulation thickness, and the TOP or SIDE branch mirrors the body construction in
            // Create3DElements.
            var tmpList = new List<ElementHolder>();
            BMGatheredElement bmGath = _app.CreateGatheredElement();

            // Inward shift of the top rim along the sloped side. For example, a cone from 10 down
            // to 6 over height 2 has an angle of π/4, so insulation 0.5 gives 0.5 × tan(π/4) =
            // 0.5.
            double delDiameter = _insulationThickness * Math.Tan(m_side_VAngle);

            double topLocX = 0.0;
            double topLocZ = 0.0;

            BMechEndData bod_top = new BMechEndData();
            // Top end of the insulated cone. With the numbers above, 6 + 2 × (0.5 − 0.5) = 6.
            bod_top.Width = m_body_Cone_Top_Diameter + (2.0 * (_insulationThickness - delDiameter));
            bod_top.Depth = m_body_Cone_Top_Diameter + (2.0 * (_insulationThickness - delDiameter));
            bod_top.Shape = BMdEndShape.Round;

            BMechEndData bodNeg_body = new BMechEndData();
            // Bottom end grown by the full thickness on each side; for example, 10 + 2 × 0.5 = 11.
            bodNeg_body.Width = m_body_Cone_Diameter + (2.0 * _insulationThickness);
            bodNeg_body.Depth = m_body_Cone_Diameter + (2.0 * _insulationThickness);
            bodNeg_body.Shape = BMdEndShape.Round;

            // for a diffuser with vertical connection the body starts with conical shape
            bmGath.Cursor.Initialize();
            if (m_connection_Location == "TOP")
            {
                // The insulated cone starts one thickness above the body's cone start and is one
                // thickness taller, so it encloses the body top and bottom.
                bmGath.Cursor.Location = DPoint3d.FromXYZ(topLocX, 0.0, -m_connection_Length+_insulationThickness);

                bmGath.Cursor.Rotate(BMdCursorDirection.Up, Angle.DegreesToRadians(90.0));
                bmGath.AddSurface(bod_top, bodNeg_body, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Design,
                                   BMdComponentType.Support, m_body_Cone_Height+_insulationThickness);

                // the upper cylinder part
                bmGath.Cursor.Location = DPoint3d.FromXYZ(topLocX, 0.0, -m_connection_Length+_insulationThickness);

                // The same end data object is resized to the insulated duct diameter, so the cap
                // difference leaves a hole for the insulated duct and the extension below reuses
                // that size.
                bodNeg_body.Width = m_main_Diameter + (2.0 * _insulationThickness);
                bodNeg_body.Depth = m_main_Diameter + (2.0 * _insulationThickness);
                bmGath.AddDifference(bod_top, bodNeg_body, DPoint3d.FromXYZ(0.0, 0.0, 0.0),
                                      BMdComponentType.Support, BMdGraphicsType.Design);

                // the extension part
                if (m_connection_Length > _insulationThickness)
                {
                    bmGath.Cursor.Location = DPoint3d.Zero;
                    bmGath.AddSurface(bodNeg_body, bodNeg_body, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Design,
                                      BMdComponentType.Support, m_connection_Length);
                }
                bmGath.Cursor.Initialize();
                topLocZ = m_body_Cone_Height;
            }
            // for diffuser with horizontal connection the body starts with cylindrical shape
            else if (m_connection_Location == "SIDE")
            {
                // Body axis position for the side connection, matching the body centre used by the
                // grille and centerline.
                topLocX = m_connection_Length + (m_body_Cone_Diameter * 0.5);

                topLocZ = m_body_Cone_Height * .5;
                bmGath.Cursor.Location = DPoint3d.FromXYZ(topLocX, 0.0, topLocZ + _insulationThickness);
                bmGath.Cursor.Rotate(BMdCursorDirection.Up, Angle.DegreesToRadians(90.0));

                bmGath.AddSurface(bod_top, bodNeg_body, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Design,
                                   BMdComponentType.Body, m_body_Cone_Height+_insulationThickness);
                // save the shape
                bmGath.SaveBodySet(DPoint3d.FromXYZ(topLocX, 0.0, topLocZ+_insulationThickness), 0);

                // the rectangular part which is cut
                double del_length = ((m_body_Cone_Height * 0.5) - (m_main_Diameter * 0.5) - _insulationThickness) * Math.Tan(m_side_VAngle);
                bod_top.Width = m_main_Diameter + (2.0 * _insulationThickness);
                bod_top.Depth = m_main_Diameter + (2.0 * _insulationThickness);
                bmGath.Cursor.Initialize();

                // for zero connection length
                if (m_connection_Length > _insulationThickness || del_length > _insulationThickness)
                {
                    bmGath.AddSurface(bod_top, bod_top, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Design,
                                          BMdComponentType.Body,  (m_connection_Length + m_body_Cone_Diameter * 0.5));

                    // save the shape
                    bmGath.Cursor.Location = DPoint3d.Zero;
                    bmGath.SaveBodySet(bmGath.Cursor.Location, 0);
                }
                else
                {
                    bmGath.AddSurface(bod_top, bod_top, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Design,
                                          BMdComponentType.Insulation,  (m_body_Cone_Diameter * 0.5));

                    DPoint3d ptB = DPoint3d.FromXYZ(m_body_Cone_Diameter+_insulationThickness, 0.0, -m_body_Cone_Height * 0.5);
                    // save the shape
                    bmGath.SaveCuttingToolSet(ptB, 0);

                    ptB = DPoint3d.FromXYZ(m_body_Cone_Diameter * 0.5, -m_main_Diameter*0.5-_insulationThickness, m_body_Cone_Height * 0.5);
                    bmGath.SetCuttingToolSubsetKeepPoint(ptB, 0);

                    bmGath.SaveBodySet(ptB, 0);
                }

                // the final hat which covers the hole in the insulation
                ElementHolder[] boundary = new ElementHolder[4];

                // The cover disc for the insulated top sits one thickness above the body's top
                // plane at H/2.
                double topBodyHeight = m_body_Cone_Height * 0.5 + _insulationThickness;

                DPoint3d startPoint;
                DPoint3d centerPoint = DPoint3d.FromXYZ( topLocX, 0.0, topBodyHeight);
                // The disc is four quarter arcs about the body axis with radius Dtop/2 + t −
                // delDiameter, traced from -X through -Y, +X and +Y back to -X.
                DPoint3d endPoint = DPoint3d.FromXYZ( topLocX - m_body_Cone_Top_Diameter * 0.5 - _insulationThickness + delDiameter,
                                                      0.0 , topBodyHeight);;
                DPoint3d midPoint = DPoint3d.FromXYZ( topLocX , - (m_body_Cone_Top_Diameter * 0.5) - _insulationThickness + delDiameter,
                                                      topBodyHeight);
                // set the primitive location and axis for line path
                bmGath.Cursor.Location = DPoint3d.Zero;

                boundary[0]= _app.CreateArcElement(endPoint, centerPoint, midPoint);

                startPoint = midPoint;
                endPoint = DPoint3d.FromXYZ( topLocX +
                                             m_body_Cone_Top_Diameter * 0.5 + _insulationThickness - delDiameter,
                                             0.0, topBodyHeight);

                boundary[1]= _app.CreateArcElement(startPoint, centerPoint, endPoint);

                startPoint = endPoint;
                endPoint = DPoint3d.FromXYZ(topLocX,
                                            m_body_Cone_Top_Diameter * 0.5 + _insulationThickness - delDiameter,
                                            topBodyHeight);

                boundary[2]= _app.CreateArcElement(startPoint, centerPoint, endPoint);

                startPoint = endPoint;
                endPoint = DPoint3d.FromXYZ(topLocX - m_body_Cone_Top_Diameter * 0.5 - _insulationThickness + delDiameter, 0.0, topBodyHeight);

                boundary[3]= _app.CreateArcElement(startPoint, centerPoint, endPoint);

                // Joins the four arcs into one closed complex shape, which is added as a separate
                // element alongside the gathered insulation body.
                ElementHolder finalOut = _app.CreateComplexShapeElement(boundary, -1);
                bmGath.Cursor.Initialize();

                tmpList.Add(finalOut);
            }

            // The gathered element is created only after all its surfaces, differences and saved
            // sets have been added.
            tmpList.Add(bmGath.Create());
            // Marks the whole list as insulation graphics, including the separate cover disc.
            SetTypeAndSymbology(ref tmpList, BMdGraphicsType.Insulation);
            return (tmpList);
        }

        /// <summary>
        /// create the center line of the connection
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            // Needs Setup to have run, because it reads the port location at the origin along with
            // the cone and connection dimensions.
            var tmpList = new List<ElementHolder>();
            DPoint3d ptOne, ptTwo;
            // connect the pipe to the diffuser port
            if (m_connection_Location ==  "TOP")
            {
                ptOne = mainPort.Location;
                // The TOP line runs straight down from the port through the body. For example, a
                // port at the origin with H=4 and connection length 0 ends at (0, 0, -4).
                ptTwo = DPoint3d.FromXYZ(ptOne.X, this.mainPort.Location.Y, (this.mainPort.Location.Z -
                                                                             m_body_Cone_Height - m_connection_Length));
                tmpList.Add(_app.CreateLineElement(_ports[0].Location, ptTwo));
            }
            else
            {
                ptOne = mainPort.Location;
                // Other locations get two segments: along +X from the port to the body axis, then
                // down half the cone height to the body centre.
                ptOne = DPoint3d.FromXYZ(ptOne.X + m_body_Cone_Diameter *0.5 + m_connection_Length,
                                             this.mainPort.Location.Y, this.mainPort.Location.Z);
                tmpList.Add(_app.CreateLineElement(_ports[0].Location, ptOne));

                ptTwo = mainPort.Location;
                ptTwo = DPoint3d.FromXYZ(ptTwo.X + m_body_Cone_Diameter *0.5 +
                                              m_connection_Length, this.mainPort.Location.Y,
                                              this.mainPort.Location.Z - m_body_Cone_Height*0.5);
                tmpList.Add(_app.CreateLineElement(ptOne, ptTwo));
            }

            if (tmpList != null)
            {
                // Marks the line segments as centerline graphics.
                SetTypeAndSymbology(ref tmpList, BMdGraphicsType.Centerline);
            }
            return tmpList;
        }

        /// <summary>
        /// main method...
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            var tmpList = new List<ElementHolder>();
            // Loads properties and places the port; every step below reads the fields it sets.
            Setup();

            // create the grille work first
            tmpList.AddRange(CreateGrille());

            BMGatheredElement bmGath = _app.CreateGatheredElement();
            BMechEndData bod_top = new BMechEndData();
            BMechEndData bod_bot = new BMechEndData();
            // Narrow and wide ends of the body cone, both round.
            bod_top.Width = m_body_Cone_Top_Diameter;
            bod_top.Depth = m_body_Cone_Top_Diameter;
            bod_top.Shape = BMdEndShape.Round;
            bod_bot.Width = m_body_Cone_Diameter;
            bod_bot.Depth = m_body_Cone_Diameter;
            bod_bot.Shape = BMdEndShape.Round;

            // for a diffuser with vertical connection the body starts with conical shape
            bmGath.Cursor.Initialize();
            double topLocX = 0.0;
            double topLocZ = 0.0;
            if (m_connection_Location ==  "TOP")
            {
                // The cone and the cap difference start at the same cursor location, so the cap
                // sits at the cone's narrow end.
                bmGath.Cursor.Location = DPoint3d.FromXYZ(topLocX, 0.0, topLocZ - m_connection_Length);

                bmGath.Cursor.Rotate(BMdCursorDirection.Up, Angle.DegreesToRadians(90.0));
                bmGath.AddSurface(bod_top, bod_bot, DPoint3d.FromXYZ(topLocX, 0.0, 0.0), BMdGraphicsType.Design,
                                   BMdComponentType.Support, m_body_Cone_Height);

                // the upper cylinder part
                bmGath.Cursor.Location = DPoint3d.FromXYZ(topLocX, 0.0, topLocZ - m_connection_Length);

                // The cap is the annulus between the cone top diameter and the main diameter. For
                // TOP, setFittingDefaults keeps the top diameter at least 0.1 larger, so a rim
                // remains.
                bod_bot.Width = m_main_Diameter;
                bod_bot.Depth = m_main_Diameter;
                bmGath.AddDifference(bod_top, bod_bot, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdComponentType.Support,
                                   BMdGraphicsType.Design);

                // Duct extension only for a positive connection length.
                if (m_connection_Length > 0.0)
                {
                    bmGath.Cursor.Location = DPoint3d.Zero;
                    bmGath.AddSurface(bod_bot, bod_bot, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Design,
                                       BMdComponentType.Support, m_connection_Length);

                }

                topLocZ = m_body_Cone_Height;
            }
            // for diffuser with horizontal connection the body starts with cylindrcal shape
            else if (m_connection_Location == "SIDE")
            {
                // The body axis lies at x = connLen + D/2, and its centre sits at half the cone
                // height.
                topLocX = m_connection_Length + m_body_Cone_Diameter*0.5;
                topLocZ = m_body_Cone_Height * .5;
                bmGath.Cursor.Location = DPoint3d.FromXYZ(topLocX, 0.0, topLocZ);
                bmGath.Cursor.Rotate(BMdCursorDirection.Up, Angle.DegreesToRadians(90.0));

                bmGath.AddSurface(bod_top, bod_bot, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Design,
                                  BMdComponentType.Body, m_body_Cone_Height);

                // save the shape
                bmGath.SaveBodySet(DPoint3d.FromXYZ(topLocX, 0.0, m_body_Cone_Height*0.5), 0);

                // the rectangular part which is always exist
                bod_top.Width = m_main_Diameter;
                bod_top.Depth = m_main_Diameter;
                bmGath.Cursor.Initialize();

                // When the cone is effectively a cylinder, the stub is started 0.001 toward -X.
                // For example, D=10 and Dtop=10 give a difference of 0, which is below 0.001.
                if ((m_body_Cone_Diameter - m_body_Cone_Top_Diameter) < 0.001)
                {
                    bmGath.Cursor.Location = DPoint3d.FromXYZ(-0.001, 0.0, 0.0);
                }

                // The stub runs from the origin to the body axis, with length connLen + D/2.
                bmGath.AddSurface(bod_top, bod_top, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Design,
                                  BMdComponentType.Body, (m_connection_Length + m_body_Cone_Diameter *0.5));

                // save the shape
                bmGath.Cursor.Location = DPoint3d.Zero;
                // Repeats the same offset test, so the saved set's reference point matches the
                // stub's start.
                if( ( m_body_Cone_Diameter - m_body_Cone_Top_Diameter ) < 0.001)
                {
                    bmGath.Cursor.Location = DPoint3d.FromXYZ(-0.001, 0.0, 0.0);
                }

                bmGath.SaveBodySet(bmGath.Cursor.Location, 0);

                // the final hat which covers the top of the body
                ElementHolder[] boundary = new ElementHolder[4];
                DPoint3d startPoint;
                DPoint3d centerPoint = DPoint3d.FromXYZ(topLocX, 0.0, topLocZ);
                DPoint3d endPoint = DPoint3d.FromXYZ(topLocX- m_body_Cone_Top_Diameter*0.5 , 0.0 , topLocZ);;
                DPoint3d midPoint = DPoint3d.FromXYZ(topLocX , - m_body_Cone_Top_Diameter*0.5 , topLocZ);

                // set the primitive location and axis for line path
                bmGath.Cursor.Location = DPoint3d.Zero;

                boundary[0]= _app.CreateArcElement(endPoint, centerPoint, midPoint);

                startPoint = midPoint;
                endPoint = DPoint3d.FromXYZ( topLocX + m_body_Cone_Top_Diameter*0.5, 0.0, topLocZ);

                boundary[1]= _app.CreateArcElement(startPoint, centerPoint, endPoint);

                startPoint = endPoint;
                endPoint = DPoint3d.FromXYZ(topLocX, m_body_Cone_Top_Diameter*0.5, topLocZ);

                boundary[2]= _app.CreateArcElement(startPoint, centerPoint, endPoint);

                startPoint = endPoint;
                endPoint = DPoint3d.FromXYZ(topLocX - m_body_Cone_Top_Diameter*0.5, 0.0, topLocZ);

                boundary[3]= _app.CreateArcElement(startPoint, centerPoint, endPoint);

                ElementHolder finalOut = _app.CreateComplexShapeElement(boundary, -1);

                bmGath.Cursor.Initialize();
                tmpList.Add(finalOut);
            }

            // finally we need to cut a hole for the grille in the top section if there is a need to
            if(( m_grille_Diameter > m_body_Cone_Diameter) && (m_grille_Thickness > 0.001))
            {
                bmGath.Cursor.Initialize();
                // Places the plate at the body bottom: z=-H for TOP and z=-H/2 for SIDE, the same
                // plane where CreateGrille starts.
                bmGath.Cursor.Location = DPoint3d.FromXYZ(topLocX, 0.0 , -topLocZ);
                bmGath.Cursor.Rotate(BMdCursorDirection.Up, Angle.DegreesToRadians(90.0));

                bod_top.Width = m_grille_Diameter;
                bod_top.Depth = m_grille_Diameter;
                bod_bot.Width = m_body_Cone_Diameter;
                bod_bot.Depth = m_body_Cone_Diameter;
                bmGath.AddDifference(bod_top, bod_bot, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdComponentType.Support,
                                   BMdGraphicsType.Design);
            }

            // Builds the gathered body only after the optional grille plate has been added.
            tmpList.Add(bmGath.Create());
            // Applies design symbology to everything so far, which includes the grille elements a
            // second time.
            SetTypeAndSymbology(ref tmpList, BMdGraphicsType.Design);

            //Insulation
            if (this._insulationThickness > 0)
            {
                List<ElementHolder> insulationElmHldrList = CreateInsulation();
                tmpList.AddRange(insulationElmHldrList);
            }

            // create the center line
            tmpList.AddRange(CreateCenterLine());

            // move the body relative to the main port to create elbow like shape
            if (m_connection_Location ==  "TOP")
            {
                if( m_type ==  "FLOOR")
                {
                    DPoint3d origin1 = DPoint3d.Zero;
                    DVector3d rAxis1 = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                    _app.TranslateElement(tmpList, rAxis1, origin1);
                }
                else if (m_type == "WALL")
                {
                    DPoint3d origin1 = DPoint3d.Zero;
                    DVector3d rAxis1 = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                    _app.TranslateElement(tmpList, rAxis1, origin1);

                }
            }

            //Add End Preps to Port if Requested
            tmpList.AddRange(CreateHvacEndPreps());

            return tmpList;
        }

        /// <summary>
        /// convert AECOPM to application properties
        /// </summary>
        public void setFittingDefaults()
        {
            // Floor for the main, cone and height dimensions. Each clamped value is written back,
            // so the object shows what is drawn.
            double minimum_dimension = 1.5;

            // check the diameter to ensure that it is not zero or less
            m_main_Diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            if (m_main_Diameter < minimum_dimension)
            {
                m_main_Diameter = minimum_dimension;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
            }
            // connection location top or side
            m_connection_Location = GetPropertyAsString("CONNECTION_LOCATION", false);
            // diffuser type floor, wall or device
            m_type = GetPropertyAsString("TYPE", false);
            // Any type other than FLOOR or WALL is treated as CEILING by Setup; this only fills an
            // empty string.
            if (m_type.Length < 1)
            {
                m_type = "CEILING";
            }

            // body cone values forming the cone if the diffuser body
            m_body_Cone_Diameter = _bmECObject.GetDoubleValue("BODY_CONE_DIAMETER");
            if(m_body_Cone_Diameter < minimum_dimension)
            {
                m_body_Cone_Diameter = minimum_dimension;
                _bmECObject.SetDoubleValue("BODY_CONE_DIAMETER", m_body_Cone_Diameter);
            }

            // Order matters here: the top diameter is first floored at 1.5, then capped at the
            // cone diameter, then, for TOP, raised to main + 0.1. For example, main 6 and top 5
            // give 6.1.
            m_body_Cone_Top_Diameter = _bmECObject.GetDoubleValue("BODY_CONE_TOP_DIAMETER");
            if (m_body_Cone_Top_Diameter < minimum_dimension)
            {
                m_body_Cone_Top_Diameter = minimum_dimension;
                _bmECObject.SetDoubleValue("BODY_CONE_TOP_DIAMETER", m_body_Cone_Top_Diameter);
            }
            if (m_body_Cone_Top_Diameter > m_body_Cone_Diameter)
            {
                m_body_Cone_Top_Diameter = m_body_Cone_Diameter;
                _bmECObject.SetDoubleValue("BODY_CONE_TOP_DIAMETER", m_body_Cone_Top_Diameter);
            }
            if (m_connection_Location ==  "TOP" && m_body_Cone_Top_Diameter <= m_main_Diameter)
            {
                m_body_Cone_Top_Diameter = m_main_Diameter + 0.1;
                _bmECObject.SetDoubleValue("BODY_CONE_TOP_DIAMETER", m_body_Cone_Top_Diameter);
            }

            // grille diameter for the muain grille
            m_grille_Diameter = _bmECObject.GetDoubleValue("GRILLE_DIAMETER");
            // Requires the cone diameter to be clamped already, because the grille is never
            // narrower than the cone.
            if (m_grille_Diameter < m_body_Cone_Diameter)
            {
                m_grille_Diameter = m_body_Cone_Diameter;
                _bmECObject.SetDoubleValue("GRILLE_DIAMETER", m_grille_Diameter);
            }

            // body height is always the height of the cone for scatter
            m_body_Cone_Height = _bmECObject.GetDoubleValue("BODY_CONE_HEIGHT");
            if (m_body_Cone_Height < minimum_dimension)
            {
                m_body_Cone_Height = minimum_dimension;
                _bmECObject.SetDoubleValue("BODY_CONE_HEIGHT", m_body_Cone_Height);
            }
            // A side stub plus its insulation must fit within the cone height. For example, main 6
            // and insulation 1 force a height of at least 6 + 2 + 0.1 = 8.1.
            if (m_connection_Location ==  "SIDE" && m_body_Cone_Height <= (m_main_Diameter + (_insulationThickness*2.0) + 0.1))
            {
                m_body_Cone_Height = m_main_Diameter + (_insulationThickness*2.0) + 0.1;
                _bmECObject.SetDoubleValue("BODY_CONE_HEIGHT", m_body_Cone_Height);
            }

            // dependent parameters
            m_side_VAngle = Math.Atan2(m_body_Cone_Diameter - m_body_Cone_Top_Diameter, m_body_Cone_Height * 2.0);

            // bar direction true means parallel to the x axis of the component for the red arrow and false means
            // the direction is perpendicular to the x axis
            // bar thikness and grille thickness are the same thing
            m_bar_Direction = GetPropertyAsString("BAR_DIRECTION", false);
            m_bar_Thickness = _bmECObject.GetDoubleValue("BAR_THICKNESS");
            // Bar thickness also sets the star's minimum ring, so it is kept at least 0.01 to keep
            // that division finite.
            if (m_bar_Thickness < 0.01)
            {
                m_bar_Thickness = 0.01;
                _bmECObject.SetDoubleValue("BAR_THICKNESS", m_bar_Thickness);
            }
            m_grille_Thickness = _bmECObject.GetDoubleValue("GRILLE_THICKNESS");
            // Negative thickness becomes zero, which means no ring and no cap plate.
            if (m_grille_Thickness < 0.0)
            {
                m_grille_Thickness = 0.0;
                _bmECObject.SetDoubleValue("GRILLE_THICKNESS", m_grille_Thickness);
            }

            // type of grille
            m_grille_Type = GetPropertyAsString("GRILLE_TYPE", false);

            // spacings for mesh type grille
            m_horizontal_Spacing = _bmECObject.GetDoubleValue("HORIZONTAL_SPACING");
            // Mesh spacings below 0.1 are raised to 0.1.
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

            // angles between bars for mesh type grille
            m_horizontal_Angle = _bmECObject.GetDoubleValue("HORIZONTAL_ANGLE");
            m_vertical_Angle = _bmECObject.GetDoubleValue("VERTICAL_ANGLE");
            // Nearly equal mesh angles would give parallel bars. For example, 45 and 45 differ by
            // less than 0.1, so both are reset to 0 and 90.
            if (Math.Abs(m_vertical_Angle - m_horizontal_Angle) < 0.1)
            {
                m_horizontal_Angle = 0.0;
                _bmECObject.SetDoubleValue("HORIZONTAL_ANGLE", m_horizontal_Angle);

                m_vertical_Angle = m_horizontal_Angle + 90.0;
                _bmECObject.SetDoubleValue("VERTICAL_ANGLE", m_vertical_Angle);
            }

            // parameters needed for four way lines type grille
            m_number_Of_Horizontal_Bars = _bmECObject.GetIntValue("NUMBER_OF_HORIZONTAL_BARS");
            // Bar and slot counts are only floored at zero; zero is passed on to the grille
            // builders unchanged.
            if (m_number_Of_Horizontal_Bars < 0)
            {
                m_number_Of_Horizontal_Bars = 0;
                _bmECObject.SetIntValue("NUMBER_OF_HORIZONTAL_BARS", m_number_Of_Horizontal_Bars);
            }
            m_number_Of_Vertical_Bars = _bmECObject.GetIntValue("NUMBER_OF_VERTICAL_BARS");
            if (m_number_Of_Vertical_Bars < 0)
            {
                m_number_Of_Vertical_Bars = 0;
                _bmECObject.SetIntValue("NUMBER_OF_VERTICAL_BARS", m_number_Of_Vertical_Bars);
            }

            // number of slots
            m_number_Of_Slots = _bmECObject.GetIntValue("NUMBER_OF_SLOTS");
            if (m_number_Of_Slots < 0)
            {
                m_number_Of_Slots = 0;
                _bmECObject.SetIntValue("NUMBER_OF_SLOTS", m_number_Of_Slots);
            }

            // used for star type grille
            m_inner_Diameter = _bmECObject.GetDoubleValue("INNER_DIAMETER");
            // The star ring diameter is floored at 0.1 here and bounded further in CreateGrille.
            if (m_inner_Diameter < 0.1)
            {
                m_inner_Diameter = 0.1;
                _bmECObject.SetDoubleValue("INNER_DIAMETER", m_inner_Diameter);
            }

            // Fixed at zero rather than read from a property, so each connLen term in the offsets
            // adds nothing.
            m_connection_Length = 0.0;
            // Publishes the clamped cone diameter as the face diameter.
            SetPropertyAsDouble("FACE_DIAMETER", m_body_Cone_Diameter, true);
        }
    }
}
