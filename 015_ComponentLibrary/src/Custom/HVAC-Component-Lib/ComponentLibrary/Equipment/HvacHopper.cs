/*
 * Builds a parametric hopper as equipment: it reads the box, brace, filter and connection
 * properties, fits each connection inside its face, writes any corrected values back to the
 * properties, places up to six ports and draws the 3D body. Create3DElements calls Setup before
 * drawing. Setup calls PopulatePorts, then setFittingDefaults, which fills the dimension and
 * connection fields. Setup then positions the ports and placement points from those fields, and
 * create3DProfile reads the same fields to draw the filter box with its fittings, the brace, four
 * corner gussets, the rails and an optional control box. The geometry uses X for width, Y for
 * depth and Z for height, with the origin at the front-left-bottom corner.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.HvacComponents;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// Every connection side is a string tested with Equals against "LEFT", "RIGHT", "TOP", "BACK"
    /// and "FRONT". A side that matches none of these gets no location and no fitting.
    /// </summary>
    public class HvacHopper : HVACBaseEquipment
    {
        #region variables
        /// <summary>
        /// height is never read from a property; setFittingDefaults sets it to braceHeight +
        /// filterHeight, so the filter box sits on top of the brace.
        /// </summary>
        private double height, width, depth, filterHeight, braceHeight;

        /// <summary>
        /// Side and shape of the standard inlet. The shape is "ROUND" or "RECTANGULAR", and
        /// setFittingDefaults throws on "OVAL".
        /// </summary>
        private string airStdInConnectSide, airStdInType;
        /// <summary>
        /// A quantity of zero or less leaves out both the port update and the fitting; any positive
        /// value draws exactly one fitting.
        /// </summary>
        private int airStdInQty;
        /// <summary>
        /// The diameter applies to ROUND connections and the width and height to RECTANGULAR ones.
        /// validateProperties may change the offsets and sizes in place.
        /// </summary>
        private double airStdInDia, airStdInWidth, airStdInHeight, airStdInBottomOffset, airStdInSideOffset;

        /// <summary>
        /// The alternate inlet works like the standard inlet, but it is validated only when its
        /// quantity is positive, and OVAL is not rejected for it.
        /// </summary>
        private string airAltInConnectSide, airAltInType;
        private int airAltInQty;
        private double airAltInDia, airAltInWidth, airAltInHeight, airAltInBottomOffset, airAltInSideOffset;

        /// <summary>
        /// The standard outlet follows the same rules as the standard inlet, including the OVAL
        /// rejection.
        /// </summary>
        private string airStdOutConnectSide, airStdOutType;
        private int airStdOutQty;
        private double airStdOutDia, airStdOutWidth, airStdOutHeight, airStdOutBottomOffset, airStdOutSideOffset;

        /// <summary>
        /// The alternate outlet follows the same rules as the alternate inlet: it is validated only
        /// when its quantity is positive.
        /// </summary>
        private string airAltOutConnectSide, airAltOutType;
        private int airAltOutQty;
        private double airAltOutDia, airAltOutWidth, airAltOutHeight, airAltOutBottomOffset, airAltOutSideOffset;

        /// <summary>
        /// The drain is always validated and drawn as a round connection, and it has no quantity,
        /// so it is present in every case.
        /// </summary>
        private string drainConnectSide;
        private double drainDia, drainBottomOffset, drainSideOffset, drainConnectLength;

        /// <summary>
        /// The electric supply is treated like the drain: always round, always validated and always
        /// drawn.
        /// </summary>
        private string eleConnectSide;
        private double eleDia, eleBottomOffset, eleSideOffset, eleConnectLength;

        /// <summary>
        /// Control box size and position. These values are used as read, with no range check.
        /// </summary>
        private string ctrlConnectionSide;
        private double ctrlWidth, ctrlHeight, ctrlLength, ctrlTopOffset, ctrlSideOffset;

        /// <summary>
        /// Outward stub lengths of the air connections; each is set to HvacUtil.ConvertValue(4) on
        /// every Setup.
        /// </summary>
        private double airStdInLength, airAltInLength, airStdOutLength, airAltOutLength;

        /// <summary>
        /// The round port objects are created in the constructor. Setup reuses them whenever the
        /// matching connection type is ROUND.
        /// </summary>
        private RoundGasPort airStdInPort, airAltInPort, airStdOutPort, airAltOutPort, elePort;
        /// <summary>
        /// The rectangular ports are created lazily in Setup the first time a connection is
        /// RECTANGULAR. They then take the round port's slot in _fluidPorts by ID.
        /// </summary>
        private RectangularGasPort airStdInPort_rect, airAltInPort_rect, airStdOutPort_rect, airAltOutPort_rect;
        private FluidPort drainPort;

        #endregion

        /// <summary>
        /// Creates the six ports with IDs 1 to 6 and adds them in ID order, so the list index
        /// starts out equal to ID minus one. Setup later finds ports by ID, not by position.
        /// </summary>
        public HvacHopper()
        {
            // Round air ports default to a plain end with zero end-preparation length and size,
            // marked as fixed.
            airStdInPort = new RoundGasPort();
            airStdInPort.ID = 1;
            airStdInPort.Name = "AIR_STD_IN_PORT";
            airStdInPort.EndPreparation = "HVAC_PLAIN_END";
            airStdInPort.EndPreparationLength = 0;
            airStdInPort.EndPreparationSize = 0;
            airStdInPort.isFixedEndprep = true;

            airAltInPort = new RoundGasPort();
            airAltInPort.ID = 2;
            airAltInPort.Name = "AIR_ALT_IN_PORT";
            airAltInPort.EndPreparation = "HVAC_PLAIN_END";
            airAltInPort.EndPreparationLength = 0;
            airAltInPort.EndPreparationSize = 0;
            airAltInPort.isFixedEndprep = true;

            airStdOutPort = new RoundGasPort();
            airStdOutPort.ID = 3;
            airStdOutPort.Name = "AIR_STD_OUT_PORT";
            airStdOutPort.EndPreparation = "HVAC_PLAIN_END";
            airStdOutPort.EndPreparationLength = 0;
            airStdOutPort.EndPreparationSize = 0;
            airStdOutPort.isFixedEndprep = true;

            airAltOutPort = new RoundGasPort();
            airAltOutPort.ID = 4;
            airAltOutPort.Name = "AIR_ALT_OUT_PORT";
            airAltOutPort.EndPreparation = "HVAC_PLAIN_END";
            airAltOutPort.EndPreparationLength = 0;
            airAltOutPort.EndPreparationSize = 0;
            airAltOutPort.isFixedEndprep = true;

            // The drain port gets only an ID and a name here; its size and position come from
            // Setup.
            drainPort = new FluidPort();
            drainPort.ID = 5;
            drainPort.Name = "DRAIN_OUTLET_PORT";

            elePort = new RoundGasPort();
            elePort.ID = 6;
            elePort.Name = "ELE_SUPPLY_PORT";
            elePort.EndPreparation = "HVAC_PLAIN_END";
            elePort.EndPreparationLength = 0;
            elePort.EndPreparationSize = 0;
            elePort.isFixedEndprep = true;

            // The order of these Add calls gives the initial positions 0 to 5 that the Count
            // checks in Setup rely on.
            _fluidPorts.Add(airStdInPort);
            _fluidPorts.Add(airAltInPort);
            _fluidPorts.Add(airStdOutPort);
            _fluidPorts.Add(airAltOutPort);
            _fluidPorts.Add(drainPort);
            _fluidPorts.Add(elePort);
        }
        #region helper functions

        /// <summary>
        /// Returns the outer end of a connection stub: the point on the chosen face pushed outward
        /// by connectLength. On each face sideOffset runs from the corner on the viewer's left when
        /// looking at that face from outside. For example, RIGHT with width 48, connectLength 4,
        /// sideOffset 10 and bottomOffset 6 gives (52, 10, 6).
        /// </summary>
        private DPoint3d getConnectLocation(string side, double connectLength, double sideOffset, double bottomOffset)
        {
            // Any side not listed below, BOTTOM included, leaves this at the origin.
            DPoint3d connectLocation = DPoint3d.Zero;

            // The LEFT face offset runs from the back edge (y = depth), and the BACK face offset
            // runs from the right edge (x = width). With FRONT and RIGHT, this keeps the offsets
            // measured the same way when each face is viewed from outside.
            if (side.Equals("LEFT"))
                connectLocation = DPoint3d.FromXYZ(-connectLength, depth - sideOffset, bottomOffset);
            else if (side.Equals("RIGHT"))
                connectLocation = DPoint3d.FromXYZ(width + connectLength, sideOffset, bottomOffset);
            else if (side.Equals("TOP"))
                connectLocation = DPoint3d.FromXYZ(sideOffset, bottomOffset, height + connectLength);
            else if (side.Equals("BACK"))
                connectLocation = DPoint3d.FromXYZ(width - sideOffset, depth + connectLength, bottomOffset);
            else if (side.Equals("FRONT"))
                connectLocation = DPoint3d.FromXYZ(sideOffset, -connectLength, bottomOffset);

            return connectLocation;
        }

        /// <summary>
        /// Returns the outward unit normal of the named face. An unknown name gives the zero
        /// vector. BOTTOM is handled here because the brace uses it as its direction.
        /// </summary>
        private DVector3d getConnectDirection(string side)
        {
            DVector3d connectDirection = DVector3d.Zero;
            if (side.Equals("LEFT"))
                connectDirection = DVector3d.FromXYZ(-1, 0, 0);
            else if (side.Equals("RIGHT"))
                connectDirection = DVector3d.FromXYZ(1, 0, 0);
            else if (side.Equals("TOP"))
                connectDirection = DVector3d.FromXYZ(0, 0, 1);
            else if (side.Equals("BOTTOM"))
                connectDirection = DVector3d.FromXYZ(0, 0, -1);
            else if (side.Equals("BACK"))
                connectDirection = DVector3d.FromXYZ(0, 1, 0);
            else if (side.Equals("FRONT"))
                connectDirection = DVector3d.FromXYZ(0, -1, 0);

            return connectDirection;
        }

        /// <summary>
        /// returns true if any of the values were out of range and were changed accordingly
        /// </summary>
        private bool validateProperties(string connectSide, string connectType, ref double sideOffset, ref double bottomOffset, ref double diameter, ref double connectWidth, ref double connectHeight)
        {
            // Fits one connection into its face. It first makes the offsets non-negative. It then
            // shrinks and centres an oversize connection, and finally slides the offset so the
            // connection edge stays just inside the face, above the brace. The three reference
            // arguments are changed in place, and the return value tells the caller whether to
            // write them back.
            bool retFlag = false;
            // dimY is the span the side offset runs across, dimX its lower bound (always 0), dimZ
            // the vertical span and braceH the lowest height a connection may reach. An unknown
            // side leaves all four at zero.
            double dimZ, dimY, dimX, braceH;
            dimZ = dimY = dimX = braceH = 0;

            //ensure offsets are not negative
            if (sideOffset < 0)
            {
                // A negative offset is flipped rather than zeroed, for example -3 becomes 3.
                sideOffset = Math.Abs(sideOffset);
                retFlag = true;
            }
            if (bottomOffset < 0)
            {
                bottomOffset = Math.Abs(bottomOffset);
                retFlag = true;
            }

            //initialize dimensions based on connection side
            if (connectSide.Equals("LEFT") || connectSide.Equals("RIGHT"))
            {
                // LEFT and RIGHT faces span the depth, and connections on them must stay above the
                // brace.
                dimY = depth;
                dimX = 0;
                dimZ = height;
                braceH = braceHeight;
            }
            else if (connectSide.Equals("TOP"))
            {
                // On TOP the offset runs across the width and the "bottom" offset runs across the
                // depth, so no brace floor applies.
                dimY = width;
                dimX = 0;
                dimZ = depth;
                braceH = 0;
            }
            else if (connectSide.Equals("BACK") || connectSide.Equals("FRONT"))
            {
                dimY = width;
                dimX = 0;
                dimZ = height;
                braceH = braceHeight;
            }


            // checkWidth is the size that the edge tests below use: the diameter or the
            // rectangular width. It stays 0 for any other type.
            double checkWidth = 0;

            //check if diameter/width is too big for available width
            if (connectType.Equals("ROUND"))
            {
                // An oversize round connection is cut to the span minus
                // HvacUtil.ConvertValue(0.002) and centred. For example, with dimY 24 and diameter
                // 30 the diameter becomes 24 minus that margin, and sideOffset becomes 12.
                if (diameter > dimY)
                {
                    diameter = dimY - dimX - HvacUtil.ConvertValue(0.002);
                    sideOffset = ((dimY - dimX) / 2);
                    retFlag = true;
                }
                checkWidth = diameter;
            }
            else if (connectType.Equals("RECTANGULAR"))
            {
                if (connectWidth > dimY)
                {
                    connectWidth = dimY - dimX - HvacUtil.ConvertValue(0.002);
                    sideOffset = ((dimY - dimX) / 2);
                    retFlag = true;
                }
                checkWidth = connectWidth;
            }

            // These are the connection's two edge positions along the face, with sideOffset taken
            // as its centre.
            double rightOffset = sideOffset + checkWidth / 2;
            double leftOffset = sideOffset - checkWidth / 2;

            // Only one edge is corrected, since else-if is used. For example, with dimY 24, size
            // 10 and sideOffset 22 the right edge is 27, so sideOffset becomes 24 - 5 -
            // ConvertValue(0.001). With sideOffset 3 the left edge is -2, so sideOffset becomes 5
            // + ConvertValue(0.001).
            if ((sideOffset >= dimY) || (rightOffset >= dimY))
            {
                sideOffset = dimY - (checkWidth / 2) - HvacUtil.ConvertValue(0.001);
                retFlag = true;
            }
            else if ((sideOffset <= dimX) || (leftOffset <= dimX))
            {
                sideOffset = dimX + (checkWidth / 2) + HvacUtil.ConvertValue(0.001);
                retFlag = true;
            }


            double checkHeight = 0;

            //check if diameter/height is too big for available height
            if (connectType.Equals("ROUND"))
            {
                if (diameter > dimZ)
                {
                    diameter = dimZ - braceH - HvacUtil.ConvertValue(0.002);
                    bottomOffset = ((dimZ - braceH) / 2);
                    retFlag = true;
                }
                checkHeight = diameter;
            }
            else if (connectType.Equals("RECTANGULAR"))
            {
                // Rectangular height is compared with the span above the brace, not the full face
                // height. For example, with height 30, brace 6 and connection height 28, the
                // height becomes 24 minus a margin and bottomOffset becomes 12.
                if (connectHeight > (dimZ - braceH))
                {
                    connectHeight = (dimZ - braceH) - HvacUtil.ConvertValue(0.002);
                    bottomOffset = ((dimZ - braceH) / 2);
                    retFlag = true;
                }
                checkHeight = connectHeight;
            }

            // These are the connection's top and bottom edges, with bottomOffset taken as its
            // centre height.
            double topOffset = bottomOffset + checkHeight / 2;
            double botOffset = bottomOffset - checkHeight / 2;

            //check bottom offset
            if ((bottomOffset >= dimZ) || (topOffset >= dimZ))
            {
                bottomOffset = dimZ - checkHeight / 2 - HvacUtil.ConvertValue(0.001);
                retFlag = true;
            }
            else if ((bottomOffset <= braceH) || botOffset <= braceH)
            {
                bottomOffset = braceH + checkHeight / 2 + HvacUtil.ConvertValue(0.001);
                retFlag = true;
            }

            return retFlag;
        }

        #endregion

        #region base class overrides
        /// <summary>
        /// Reads every property into the fields and clamps each connection through
        /// validateProperties. Whenever a clamp changes something, it writes all of that
        /// connection's values back, so the stored properties match what is drawn. It must run
        /// before create3DProfile and before any port is positioned, because both read only these
        /// fields.
        /// </summary>
        private void setFittingDefaults()
        {
            try
            {
                //read general properties
                filterHeight = GetPropertyAsDouble("FILTER_HEIGHT", true);
                braceHeight = GetPropertyAsDouble("BRACE_HEIGHT", true);
                width = GetPropertyAsDouble("WIDTH", true);
                depth = GetPropertyAsDouble("H_DEPTH", true);
                // For example, with brace 6 and filter 24 the overall height is 30.
                // validateProperties uses this value for side faces, so it has to be set before
                // any connection is checked.
                height = braceHeight + filterHeight;

                //read properties for air supply "in" ports
                airStdInConnectSide = GetPropertyAsString("AIR_STD_IN_CONNECTION_SIDE", true);
                airStdInType = GetPropertyAsString("AIR_STD_IN_TYPE", true);
                airStdInQty = GetPropertyAsInt("AIR_STD_IN_QUANTITY", true);
                airStdInDia = GetPropertyAsDouble("AIR_STD_IN_DIAMETER", true);
                airStdInWidth = GetPropertyAsDouble("AIR_STD_IN_WIDTH", true);
                airStdInHeight = GetPropertyAsDouble("AIR_STD_IN_HEIGHT", true);
                airStdInBottomOffset = GetPropertyAsDouble("AIR_STD_IN_BOTTOM_OFFSET", true);
                airStdInSideOffset = GetPropertyAsDouble("AIR_STD_IN_SIDE_OFFSET", true);
                // Stub length of the connection, and the outward shift used by getConnectLocation.
                airStdInLength = HvacUtil.ConvertValue(4);

                // OVAL is rejected before validation. The exception passes out through Setup and
                // Create3DElements.
                if (airStdInType.Equals("OVAL"))
                {
                    throw new Exception("Connection Type not valid");
                }

                //validate connect values
                if (validateProperties(airStdInConnectSide, airStdInType, ref airStdInSideOffset, ref airStdInBottomOffset, ref airStdInDia, ref airStdInWidth, ref airStdInHeight))
                {
                    // All five values are written back together even if only one changed, so the
                    // diameter, width and height properties are all refreshed.
                    SetPropertyAsDouble("AIR_STD_IN_SIDE_OFFSET", airStdInSideOffset, true);
                    SetPropertyAsDouble("AIR_STD_IN_BOTTOM_OFFSET", airStdInBottomOffset, true);
                    SetPropertyAsDouble("AIR_STD_IN_DIAMETER", airStdInDia, true);
                    SetPropertyAsDouble("AIR_STD_IN_WIDTH", airStdInWidth, true);
                    SetPropertyAsDouble("AIR_STD_IN_HEIGHT", airStdInHeight, true);
                }


                //read properties for air supply alt "in" ports
                airAltInConnectSide = GetPropertyAsString("AIR_ALT_IN_CONNECTION_SIDE", true);
                airAltInType = GetPropertyAsString("AIR_ALT_IN_TYPE", true);
                airAltInQty = GetPropertyAsInt("AIR_ALT_IN_QUANTITY", true);
                airAltInDia = GetPropertyAsDouble("AIR_ALT_IN_DIAMETER", true);
                airAltInWidth = GetPropertyAsDouble("AIR_ALT_IN_WIDTH", true);
                airAltInHeight = GetPropertyAsDouble("AIR_ALT_IN_HEIGHT", true);
                airAltInBottomOffset = GetPropertyAsDouble("AIR_ALT_IN_BOTTOM_OFFSET", true);
                airAltInSideOffset = GetPropertyAsDouble("AIR_ALT_IN_SIDE_OFFSET", true);
                airAltInLength = HvacUtil.ConvertValue(4);

                // An alternate connection with no quantity is not checked, so its properties stay
                // as entered.
                if (airAltInQty > 0)
                {
                    //validate connect values
                    if (validateProperties(airAltInConnectSide, airAltInType, ref airAltInSideOffset, ref airAltInBottomOffset, ref airAltInDia, ref airAltInWidth, ref airAltInHeight))
                    {
                        SetPropertyAsDouble("AIR_ALT_IN_SIDE_OFFSET", airAltInSideOffset, true);
                        SetPropertyAsDouble("AIR_ALT_IN_BOTTOM_OFFSET", airAltInBottomOffset, true);
                        SetPropertyAsDouble("AIR_ALT_IN_DIAMETER", airAltInDia, true);
                        SetPropertyAsDouble("AIR_ALT_IN_WIDTH", airAltInWidth, true);
                        SetPropertyAsDouble("AIR_ALT_IN_HEIGHT", airAltInHeight, true);
                    }
                }

                //read properties for air out
                airStdOutConnectSide = GetPropertyAsString("AIR_STD_OUT_CONNECTION_SIDE", true);
                airStdOutType = GetPropertyAsString("AIR_STD_OUT_TYPE", true);
                airStdOutQty = GetPropertyAsInt("AIR_STD_OUT_QUANTITY", true);
                airStdOutDia = GetPropertyAsDouble("AIR_STD_OUT_DIAMETER", true);
                airStdOutWidth = GetPropertyAsDouble("AIR_STD_OUT_WIDTH", true);
                airStdOutHeight = GetPropertyAsDouble("AIR_STD_OUT_HEIGHT", true);
                airStdOutBottomOffset = GetPropertyAsDouble("AIR_STD_OUT_BOTTOM_OFFSET", true);
                airStdOutSideOffset = GetPropertyAsDouble("AIR_STD_OUT_SIDE_OFFSET", true);
                airStdOutLength = HvacUtil.ConvertValue(4);

                if (airStdOutType.Equals("OVAL"))
                {
                    throw new Exception("Connection Type not valid");
                }

                //validate connect values
                if (validateProperties(airStdOutConnectSide, airStdOutType, ref airStdOutSideOffset, ref airStdOutBottomOffset, ref airStdOutDia, ref airStdOutWidth, ref airStdOutHeight))
                {
                    SetPropertyAsDouble("AIR_STD_OUT_SIDE_OFFSET", airStdOutSideOffset, true);
                    SetPropertyAsDouble("AIR_STD_OUT_BOTTOM_OFFSET", airStdOutBottomOffset, true);
                    SetPropertyAsDouble("AIR_STD_OUT_DIAMETER", airStdOutDia, true);
                    SetPropertyAsDouble("AIR_STD_OUT_WIDTH", airStdOutWidth, true);
                    SetPropertyAsDouble("AIR_STD_OUT_HEIGHT", airStdOutHeight, true);
                }

                //read properties for air out alt
                airAltOutConnectSide = GetPropertyAsString("AIR_ALT_OUT_CONNECTION_SIDE", true);
                airAltOutType = GetPropertyAsString("AIR_ALT_OUT_TYPE", true);
                airAltOutQty = GetPropertyAsInt("AIR_ALT_OUT_QUANTITY", true);
                airAltOutDia = GetPropertyAsDouble("AIR_ALT_OUT_DIAMETER", true);
                airAltOutWidth = GetPropertyAsDouble("AIR_ALT_OUT_WIDTH", true);
                airAltOutHeight = GetPropertyAsDouble("AIR_ALT_OUT_HEIGHT", true);
                airAltOutBottomOffset = GetPropertyAsDouble("AIR_ALT_OUT_BOTTOM_OFFSET", true);
                airAltOutSideOffset = GetPropertyAsDouble("AIR_ALT_OUT_SIDE_OFFSET", true);
                airAltOutLength = HvacUtil.ConvertValue(4);

                if (airAltOutQty > 0)
                {
                    //validate connect values
                    if (validateProperties(airAltOutConnectSide, airAltOutType, ref airAltOutSideOffset, ref airAltOutBottomOffset, ref airAltOutDia, ref airAltOutWidth, ref airAltOutHeight))
                    {
                        SetPropertyAsDouble("AIR_ALT_OUT_SIDE_OFFSET", airAltOutSideOffset, true);
                        SetPropertyAsDouble("AIR_ALT_OUT_BOTTOM_OFFSET", airAltOutBottomOffset, true);
                        SetPropertyAsDouble("AIR_ALT_OUT_DIAMETER", airAltOutDia, true);
                        SetPropertyAsDouble("AIR_ALT_OUT_WIDTH", airAltOutWidth, true);
                        SetPropertyAsDouble("AIR_ALT_OUT_HEIGHT", airAltOutHeight, true);
                    }
                }

                //read properties for drain
                drainConnectSide = GetPropertyAsString("DRAIN_CONNECTION_SIDE", true);
                drainDia = GetPropertyAsDouble("DRAIN_DIAMETER", true);
                drainBottomOffset = GetPropertyAsDouble("DRAIN_BOTTOM_OFFSET", true);
                drainSideOffset = GetPropertyAsDouble("DRAIN_SIDE_OFFSET", true);
                drainConnectLength = HvacUtil.ConvertValue(4);

                // These are placeholder width and height arguments for the round-only drain and
                // electric checks. validateProperties reads and writes width and height only for
                // RECTANGULAR, so these stay 0.
                double tempVar, tempVar1;
                tempVar = tempVar1 = 0;

                //validate connect values
                if (validateProperties(drainConnectSide, "ROUND", ref drainSideOffset, ref drainBottomOffset, ref drainDia, ref tempVar, ref tempVar1))
                {
                    SetPropertyAsDouble("DRAIN_SIDE_OFFSET", drainSideOffset, true);
                    SetPropertyAsDouble("DRAIN_BOTTOM_OFFSET", drainBottomOffset, true);
                    SetPropertyAsDouble("DRAIN_DIAMETER", drainDia, true);
                }

                //read properties for electric supply
                eleConnectSide = GetPropertyAsString("ELECTRIC_SUPPLY_CONNECTION_SIDE", true);
                eleDia = GetPropertyAsDouble("ELECTRIC_SUPPLY_DIAMETER", true);
                eleBottomOffset = GetPropertyAsDouble("ELECTRIC_SUPPLY_BOTTOM_OFFSET", true);
                eleSideOffset = GetPropertyAsDouble("ELECTRIC_SUPPLY_SIDE_OFFSET", true);
                eleConnectLength = HvacUtil.ConvertValue(4);

                //validate connect values
                if (validateProperties(eleConnectSide, "ROUND", ref eleSideOffset, ref eleBottomOffset, ref eleDia, ref tempVar, ref tempVar1))
                {
                    SetPropertyAsDouble("ELECTRIC_SUPPLY_SIDE_OFFSET", eleSideOffset, true);
                    SetPropertyAsDouble("ELECTRIC_SUPPLY_BOTTOM_OFFSET", eleBottomOffset, true);
                    SetPropertyAsDouble("ELECTRIC_SUPPLY_DIAMETER", eleDia, true);
                }

                //read properities for control
                ctrlConnectionSide = GetPropertyAsString("CONTROL_CONNECTION_SIDE", true);
                ctrlWidth = GetPropertyAsDouble("CONTROL_WIDTH", true);
                ctrlHeight = GetPropertyAsDouble("CONTROL_HEIGHT", true);
                ctrlLength = GetPropertyAsDouble("CONTROL_LENGTH", true);
                ctrlTopOffset = GetPropertyAsDouble("CONTROL_TOP_OFFSET", true);
                ctrlSideOffset = GetPropertyAsDouble("CONTROL_SIDE_OFFSET", true);
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, so the caller sees the original exception
                // and stack.
                throw;
            }
         }
         /// <summary>
         /// Adds one round or rectangular fitting to the filter cuboid. It converts the
         /// box-relative side offsets into the cuboid's frame: y is measured from the cuboid centre
         /// at depth/2, and z from bodyOriginZ. The face then chooses the direction and rotation.
         /// </summary>
         private void addFitting(CuboidFittingsIntersection body, double bodyOriginZ, string connectType, string connectSide, double sideOffset, double bottomOffset, double topDia, double botDia, double topWidth, double topHeight, double botWidth, double botHeight, double fittingLength)
         {
             DVector3d direction = DVector3d.Zero;
             DPoint3d location = DPoint3d.Zero;
             // The rotation stays 0 for LEFT and RIGHT; BACK uses +90°, and FRONT and TOP use
             // -90°.
             double rotnRad = Angle.DegreesToRadians(0);

             direction = getConnectDirection(connectSide);

             //set location based on side
             if (connectSide.Equals("LEFT"))
             {
                 location = DPoint3d.FromXYZ(0, depth - sideOffset - depth / 2, bottomOffset);
                 // The LEFT fitting start is moved outward by airStdInLength, which
                 // setFittingDefaults sets to ConvertValue(4), the same value as every other
                 // connection length.
                 location.X -= airStdInLength;
             }
             else if (connectSide.Equals("RIGHT"))
             {
                 location = DPoint3d.FromXYZ(width, sideOffset - depth / 2, bottomOffset);
             }
             else if (connectSide.Equals("TOP"))
             {
                 location = DPoint3d.FromXYZ(sideOffset, bottomOffset - depth / 2, height);
                 rotnRad = Angle.DegreesToRadians(-90);

                 // On TOP, width and height are swapped to match the -90° rotation, so a rectangle
                 // keeps its footprint across the width and depth.
                 double tempValue = topWidth;
                 topWidth = topHeight;
                 topHeight = tempValue;
                 tempValue = botWidth;
                 botWidth = botHeight;
                 botHeight = tempValue;
             }
             else if (connectSide.Equals("BACK"))
             {
                 location = DPoint3d.FromXYZ(width - sideOffset, depth / 2, bottomOffset);
                 rotnRad = Angle.DegreesToRadians(90);
             }
             else if (connectSide.Equals("FRONT"))
             {
                 location = DPoint3d.FromXYZ(sideOffset, -depth / 2, bottomOffset);
                 rotnRad = Angle.DegreesToRadians(-90);
             }
             // Makes z relative to the filter centre. For example, bottomOffset 20 with
             // bodyOriginZ 18 gives 2.
             location.Z -= bodyOriginZ;

             // A type other than ROUND or RECTANGULAR adds no fitting.
             if (connectType.Equals("ROUND"))
             {
                 body.AddRoundFitting(topDia, botDia, fittingLength, DVector3d.Zero, rotnRad, location, direction, 0);
             }
             else if (connectType.Equals("RECTANGULAR"))
             {
                 body.AddRectangularFitting(topWidth, topHeight, botWidth, botHeight, fittingLength, DVector3d.Zero, rotnRad, location, direction, 0);
             }
         }

         /// <summary>
         /// Draws the whole body from the fields that setFittingDefaults filled, so it must follow
         /// Setup. Create3DElements calls them in that order. Elements are appended in drawing
         /// order: filter with fittings, brace, gussets, rails, control box.
         /// </summary>
         private List<ElementHolder> create3DProfile()
         {
             List<ElementHolder> Holder = new List<ElementHolder>();
             try
             {
                 //filtration element
                 DVector3d angleDir = DVector3d.Zero;
                 DPoint3d filterCenter = DPoint3d.Zero;
                 // With a side inset of 0, the filter cuboid takes the full width and filter
                 // height.
                 double filterSideOffset = 0;

                 // Centre height of the filter box, which is the brace height plus half the filter
                 // height. For example, with brace 6 and filter 24 it is 18. Every fitting's z is
                 // measured from here.
                 double filterHeight_ = braceHeight + filterHeight / 2;

                 filterCenter = DPoint3d.FromXYZ(0, depth / 2, filterHeight_);
                 // The cuboid is given depth, filter height and width, centred at y = depth/2 and
                 // z = filterHeight_.
                 CuboidFittingsIntersection filter = new CuboidFittingsIntersection(depth, filterHeight - 2 * filterSideOffset, width - 2 * filterSideOffset, DVector3d.Zero, filterCenter, angleDir, 0);

                 //add fittings
                 if (airStdInQty > 0)
                     addFitting(filter, filterHeight_, airStdInType, airStdInConnectSide, airStdInSideOffset, airStdInBottomOffset, airStdInDia, airStdInDia, airStdInWidth, airStdInHeight, airStdInWidth, airStdInHeight, airStdInLength);

                 // The air fittings are added only when their quantity is positive, matching the
                 // ports that Setup updates.
                 if (airAltInQty > 0)
                     addFitting(filter, filterHeight_, airAltInType, airAltInConnectSide, airAltInSideOffset, airAltInBottomOffset, airAltInDia, airAltInDia, airAltInWidth, airAltInHeight, airAltInWidth, airAltInHeight, airAltInLength);
                 if (airStdOutQty > 0)
                     addFitting(filter, filterHeight_, airStdOutType, airStdOutConnectSide, airStdOutSideOffset, airStdOutBottomOffset, airStdOutDia, airStdOutDia, airStdOutWidth, airStdOutHeight, airStdOutWidth, airStdOutHeight, airStdOutLength);
                 if (airAltOutQty > 0)
                     addFitting(filter, filterHeight_, airAltOutType, airAltOutConnectSide, airAltOutSideOffset, airAltOutBottomOffset, airAltOutDia, airAltOutDia, airAltOutWidth, airAltOutHeight, airAltOutWidth, airAltOutHeight, airAltOutLength);

                 // The drain and electric fittings are always round, so their rectangular sizes
                 // are passed as 0.
                 addFitting(filter, filterHeight_, "ROUND", drainConnectSide, drainSideOffset, drainBottomOffset, drainDia, drainDia, 0, 0, 0, 0, drainConnectLength);

                 addFitting(filter, filterHeight_, "ROUND", eleConnectSide, eleSideOffset, eleBottomOffset, eleDia, eleDia, 0, 0, 0, 0, eleConnectLength);


                 // The filter elements are created only after every fitting is added, so the
                 // fittings appear in its output.
                 Holder.AddRange(filter.Create3DElements());

                 //brace element

                 double thickness = braceHeight * 0.66;

                 // The brace uses fixed 12-unit converted cross sizes and a thickness of 0.66
                 // times the brace height, facing down from the top of the brace.
                 double brcWidth = HvacUtil.ConvertValue(12);
                 double brcDepth = HvacUtil.ConvertValue(12);
                 // BOTTOM gives (0, 0, -1).
                 angleDir = getConnectDirection("BOTTOM");
                 DPoint3d braceLoc = DPoint3d.FromXYZ(width / 2 , depth / 2 , braceHeight);

                 Cuboid brace = new Cuboid(depth, width, brcDepth, brcWidth, thickness, DVector3d.Zero, braceLoc, angleDir, HvacUtil.ConvertValue(0.1));

                 Holder.AddRange(brace.Create3DElements());

                 #region gussets for brace
                 //gussets for brace
                 DPoint3d[] profilePts = new DPoint3d[6];
                 // One matrix is reused for all gusset and rail placements, and each use
                 // re-initialises it.
                 DMatrix3d matrixGusset;
                 matrixGusset = new DMatrix3d();
                 matrixGusset.InitIdentity();

                 double gussetThickness = HvacUtil.ConvertValue(2);
                 // The gusset leg length scales with the width. For example, width 48 gives legs
                 // of 6.
                 double gussetLength = width / 8;

                 // An L-shaped outline with its outer corner at the origin, legs of gussetLength
                 // along +X and +Y, and gussetThickness wide.
                 profilePts[0] = DPoint3d.Zero;
                 profilePts[1] = DPoint3d.FromXYZ(0, gussetLength, 0);
                 profilePts[2] = DPoint3d.FromXYZ(gussetThickness, gussetLength, 0);
                 profilePts[3] = DPoint3d.FromXYZ(gussetThickness, gussetThickness, 0);
                 profilePts[4] = DPoint3d.FromXYZ(gussetLength, gussetThickness, 0);
                 profilePts[5] = DPoint3d.FromXYZ(gussetLength, 0, 0);

                 ElementHolder gussetPrf = _app.CreateShapeElement(profilePts, -1);

                 List<ElementHolder> elements = new List<ElementHolder>();

                 BMGatheredElement shape = _app.CreateGatheredElement();

                 shape.Cursor.Initialize();
                 shape.Cursor.Location = DPoint3d.Zero;
                 // The outline is extruded upward by braceHeight, so each gusset spans the full
                 // brace height.
                 shape.AddProjectedSurfaceWithFaceRemoval(gussetPrf, null, BMdGraphicsType.Final, BMdComponentType.Circular, braceHeight, DPoint3d.FromXYZ(0, 0, 1));

                 ElementHolder singleGusset = shape.Create();

                 // Four clones go to the corners. The identity places one at the front-left
                 // corner. -90° about Z at (0, depth) places one at the back-left. +90° at (width,
                 // 0) places one at the front-right, and 180° at (width, depth) places one at the
                 // back-right. Each rotation turns the legs inward along the box edges.
                 DPoint3d zeroPt = DPoint3d.Zero;
                 matrixGusset = DMatrix3d.Identity;
                 ElementHolder profileHolder;

                 profileHolder = (ElementHolder)singleGusset.Clone();
                 _app.TranslateElement(profileHolder, matrixGusset, zeroPt);
                 elements.Add(profileHolder);

                 // Starting from DMatrix3d.Zero is harmless because InitRotation then fills the
                 // whole matrix.
                 matrixGusset = DMatrix3d.Zero;
                 double angleRad = -Math.PI / 2;
                 Angle rotnAngle = Angle.FromRadians(angleRad);
                 matrixGusset.InitRotation(2, rotnAngle);

                 DPoint3d dirpt1 = DPoint3d.FromXYZ(0, depth, 0);

                 profileHolder = (ElementHolder)singleGusset.Clone();

                 _app.TranslateElement(profileHolder, matrixGusset, dirpt1);
                 elements.Add(profileHolder);


                 matrixGusset = DMatrix3d.Zero;
                 angleRad = Math.PI / 2;
                 rotnAngle = Angle.FromRadians(angleRad);
                 matrixGusset.InitRotation(2, rotnAngle);

                 DPoint3d dirpt2 = DPoint3d.FromXYZ(width, 0, 0);

                 profileHolder = (ElementHolder)singleGusset.Clone();

                 _app.TranslateElement(profileHolder, matrixGusset, dirpt2);
                 elements.Add(profileHolder);


                 matrixGusset = DMatrix3d.Zero;
                 angleRad = Math.PI;
                 rotnAngle = Angle.FromRadians(angleRad);
                 matrixGusset.InitRotation(2, rotnAngle);

                 DPoint3d dirpt3 = DPoint3d.FromXYZ(width, depth, 0);

                 profileHolder = (ElementHolder)singleGusset.Clone();

                 _app.TranslateElement(profileHolder, matrixGusset, dirpt3);
                 elements.Add(profileHolder);

                 
                 Holder.AddRange(elements);
                #endregion

                 //handle rails for brace

                 angleDir = DVector3d.FromXYZ(0, 1, 0);
                 DPoint3d refPt = DPoint3d.Zero;
                 double lengthRail = HvacUtil.ConvertValue(4);
                 // Rail spacing fits between the front and back gussets. For example, depth 24 and
                 // gusset thickness 2 give 20 minus ConvertValue(0.0002).
                 double spacingRail = depth - (gussetThickness * 2) - HvacUtil.ConvertValue(0.0002);

                 Channel rail;
                 // The channel flanges are width/16 each. The rail length is a fixed converted 4.
                 rail = new Channel(width / 16, width / 16, lengthRail, spacingRail, 0, refPt, angleDir);

                 List<ElementHolder> profileHolders = rail.Create3DElements();
                 matrixGusset = DMatrix3d.Zero;

                 angleRad = Math.PI / 2;
                 rotnAngle = Angle.FromRadians(angleRad);
                 // Rotates the channel 90° about axis 1 before placing it.
                 matrixGusset.InitRotation(1, rotnAngle);

                 profileHolders.Clear();
                 profileHolders = rail.Create3DElements();

                 // The left rail is placed just inside the front-left gusset, half its length in
                 // from x = 0 plus the gusset thickness and a small gap, at half the brace height.
                 DPoint3d availAxis1 = DPoint3d.FromXYZ(lengthRail / 2 + (gussetThickness + HvacUtil.ConvertValue(0.0001)), gussetThickness + HvacUtil.ConvertValue(0.0001), braceHeight * 0.5);
                 _app.TranslateElement(profileHolders, matrixGusset, availAxis1);

                 Holder.AddRange(profileHolders);


                 matrixGusset = DMatrix3d.Zero;
                 angleRad = -Math.PI / 2;
                 rotnAngle = Angle.FromRadians(angleRad);
                 matrixGusset.InitRotation(1, rotnAngle);

                 profileHolders.Clear();
                 profileHolders = rail.Create3DElements();

                 // The right rail mirrors the left one with a -90° rotation, measured back from x
                 // = width.
                 DPoint3d availAxis3 = DPoint3d.FromXYZ(width - lengthRail / 2 - (gussetThickness + HvacUtil.ConvertValue(0.0001)), gussetThickness + HvacUtil.ConvertValue(0.0001), braceHeight * 0.5);

                 _app.TranslateElement(profileHolders, matrixGusset, availAxis3);

                 Holder.AddRange(profileHolders);


                 angleDir = DVector3d.FromXYZ(0, 1, 0);
                 refPt = DPoint3d.Zero;

                 // The third channel runs across the width, so its spacing clears the gussets at
                 // both side ends.
                 spacingRail = width - gussetThickness * 2 - HvacUtil.ConvertValue(0.0002);

                 Channel rData = new Channel(width / 16, width / 16, lengthRail, spacingRail, 0, refPt, angleDir);

                 matrixGusset = DMatrix3d.Zero;

                 angleRad = Math.PI / 2;
                 rotnAngle = Angle.FromRadians(angleRad);
                 matrixGusset.InitRotation(1, rotnAngle);

                 profileHolders.Clear();
                 profileHolders = rData.Create3DElements();

                 refPt = DPoint3d.Zero;
                 // Two transforms are applied in turn. The first rotates 90° about axis 1 at the
                 // origin. The second rotates -90° about Z and moves the channel near the back
                 // edge, at 0.33 of the brace height.
                 _app.TranslateElement(profileHolders, matrixGusset, refPt);

                 matrixGusset = DMatrix3d.Zero;

                 angleRad = -Math.PI / 2;
                 rotnAngle = Angle.FromRadians(angleRad);
                 matrixGusset.InitRotation(2, rotnAngle);

                
                 DPoint3d availAxis2 = DPoint3d.FromXYZ(gussetThickness + HvacUtil.ConvertValue(0.0001), depth - lengthRail / 2 - (gussetThickness + HvacUtil.ConvertValue(0.0001)), braceHeight * 0.33);
                 _app.TranslateElement(profileHolders, matrixGusset, availAxis2);
                 Holder.AddRange(profileHolders);

                 #region control element

                 // The control box is drawn on one of four faces. TOP or any other value draws
                 // nothing. Its height is height - ctrlTopOffset / 2, for example 30 - 4 / 2 = 28.
                 // Its side position is measured from the same corners as the port offsets,
                 // including its own width.
                 if (ctrlConnectionSide.Equals("RIGHT"))
                 {
                     angleDir = DVector3d.FromXYZ(1, 0, 0);
                     // On the right face, y = ctrlWidth + ctrlSideOffset, and a 180° turn about Z
                     // sets the wedge facing.
                     refPt = DPoint3d.FromXYZ(width, ctrlWidth + ctrlSideOffset, height - ctrlTopOffset / 2);

                     matrixGusset = DMatrix3d.Zero;

                     angleRad = Math.PI;
                     rotnAngle = Angle.FromRadians(angleRad);
                     matrixGusset.InitRotation(2, rotnAngle);

                     RectangularWedge cntrl = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength, DVector3d.Zero, refPt, angleDir, matrixGusset);
                     Holder.AddRange(cntrl.Create3DElements());
                 }
                 else if (ctrlConnectionSide.Equals("LEFT"))
                 {
                     angleDir = DVector3d.FromXYZ(0, 0, 0);
                     // On the left face, the position is mirrored from the back edge: y = depth -
                     // ctrlWidth - ctrlSideOffset, with the identity matrix.
                     refPt = DPoint3d.FromXYZ(0, depth - ctrlWidth - ctrlSideOffset, height - ctrlTopOffset / 2);

                     matrixGusset = DMatrix3d.Identity;

                     RectangularWedge cntrl = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength, DVector3d.Zero, refPt, angleDir, matrixGusset);
                     Holder.AddRange(cntrl.Create3DElements());
                 }
                 else if (ctrlConnectionSide.Equals("BACK"))
                 {
                     angleDir = DVector3d.FromXYZ(0, 1, 0);
                     // On the back face, the position is measured from the right edge: x = width -
                     // ctrlWidth - ctrlSideOffset, with a 180° turn about Z.
                     refPt = DPoint3d.FromXYZ(width - ctrlWidth - ctrlSideOffset, depth, height - ctrlTopOffset / 2);

                     matrixGusset = DMatrix3d.Zero;

                     angleRad = Math.PI;
                     rotnAngle = Angle.FromRadians(angleRad);
                     matrixGusset.InitRotation(2, rotnAngle);

                     RectangularWedge cntrl = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength, DVector3d.Zero, refPt, angleDir, matrixGusset);
                     Holder.AddRange(cntrl.Create3DElements());
                 }
                 else if (ctrlConnectionSide.Equals("FRONT"))
                 {
                     angleDir = DVector3d.FromXYZ(0, -1, 0);
                     // On the front face, x = ctrlWidth + ctrlSideOffset at y = 0, with a 180°
                     // turn about Z.
                     refPt = DPoint3d.FromXYZ(ctrlWidth + ctrlSideOffset, 0, height - ctrlTopOffset / 2);

                     matrixGusset = DMatrix3d.Zero;

                     angleRad = Math.PI;
                     rotnAngle = Angle.FromRadians(angleRad);
                     matrixGusset.InitRotation(2, rotnAngle);

                     RectangularWedge cntrl = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength, DVector3d.Zero, refPt, angleDir, matrixGusset);
                     Holder.AddRange(cntrl.Create3DElements());
                 }

                 #endregion
            }
            catch (Exception)
            {
                throw;
            }
            return Holder;
         }

        /// <summary>
        /// Runs Setup first, so the properties are re-read, clamped and the ports repositioned. It
        /// then returns the drawn elements, and returns an empty list if the profile is null.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> ElemColl = new List<ElementHolder>();
            try
            {
                Setup();
                List<ElementHolder> elements = create3DProfile();

                if (elements != null)
                {
                    ElemColl.AddRange(elements);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return ElemColl;
        }

        /// <summary>
        /// Refreshes the ports and placement points. It calls PopulatePorts, then
        /// setFittingDefaults. For each air connection with a positive quantity, it picks the round
        /// or rectangular port object and puts it in the slot holding that ID, then sets its
        /// location, orientation, direction and size. The drain and electric ports are found by ID
        /// and updated if present.
        /// </summary>
        public override void Setup()
        {
            DVector3d connectDir = DVector3d.Zero;
            DPoint3d connectLoc = DPoint3d.Zero;
            DVector3d connectOri = DVector3d.Zero;
            // portIndex carries the slot found for each connection into the writes that follow.
            int portIndex = 0;
            PopulatePorts();

            setFittingDefaults();

            //set air supply "in" port
            if (airStdInQty > 0)
            {
                // Rectangular ports default to a flanged end with converted length 2 and size
                // 0.125. Round ports default to a plain end with zeros.
                if (airStdInType.Equals("RECTANGULAR"))
                {
                    if (airStdInPort_rect == null)
                        airStdInPort_rect = new RectangularGasPort();

                    // Defaults are applied only while EndPreparation is empty, so a port that
                    // already carries an end preparation keeps it.
                    if (airStdInPort_rect.EndPreparation == "")
                    {
                        airStdInPort_rect.ID = 1;
                        airStdInPort_rect.Name = "AIR_STD_IN_PORT";
                        airStdInPort_rect.EndPreparation = "HVAC_FLANGE_END";
                        airStdInPort_rect.EndPreparationLength = HvacUtil.ConvertValue(2);
                        airStdInPort_rect.EndPreparationSize = HvacUtil.ConvertValue(0.125);
                        airStdInPort_rect.isFixedEndprep = true;
                    }

                    // If the list is shorter than the ID, the port is appended. Otherwise it
                    // replaces the slot holding ID 1. Switching between round and rectangular
                    // therefore keeps the same slot and ID.
                    if (_fluidPorts.Count < 1)
                        _fluidPorts.Add(airStdInPort_rect);
                    else
                    {
                        portIndex = BMEndPrepHelper.GetPortIndexByID(_fluidPorts,1);
                        _fluidPorts[portIndex] = airStdInPort_rect;
                    }
                }
                else if (airStdInType.Equals("ROUND"))
                {
                    if (airStdInPort == null)
                        airStdInPort = new RoundGasPort();

                    if (airStdInPort.EndPreparation == "")
                    {
                        airStdInPort.ID = 1;
                        airStdInPort.Name = "AIR_STD_IN_PORT";
                        airStdInPort.EndPreparation = "HVAC_PLAIN_END";
                        airStdInPort.EndPreparationLength = 0;
                        airStdInPort.EndPreparationSize = 0;
                        airStdInPort.isFixedEndprep = true;
                    }

                    if (_fluidPorts.Count < 1)
                        _fluidPorts.Add(airStdInPort);
                    else
                    {
                        portIndex = BMEndPrepHelper.GetPortIndexByID(_fluidPorts, 1);
                        _fluidPorts[portIndex] = airStdInPort;
                    }
                }

                // The port sits at the outer end of the stub and points out of its face.
                connectDir = getConnectDirection(airStdInConnectSide);
                connectLoc = getConnectLocation(airStdInConnectSide, airStdInLength, airStdInSideOffset, airStdInBottomOffset);
                // Every port's orientation is +Z.
                connectOri = DVector3d.FromXYZ(0, 0, 1);

                _fluidPorts[portIndex].Location = connectLoc;
                _fluidPorts[portIndex].Orientation = connectOri;
                _fluidPorts[portIndex].Direction = connectDir;

                // The `as` cast writes the size to the port type that was just placed.
                if (airStdInType.Equals("RECTANGULAR"))
                {
                    (_fluidPorts[portIndex] as RectangularGasPort).Width = airStdInWidth;
                    (_fluidPorts[portIndex] as RectangularGasPort).Height = airStdInHeight;
                }
                else if (airStdInType.Equals("ROUND"))
                {
                    (_fluidPorts[portIndex] as RoundGasPort).Diameter = airStdInDia;
                }
            }

            //set air supply alt "in" port
            if (airAltInQty > 0)
            {
                if (airAltInType.Equals("RECTANGULAR"))
                {
                    if (airAltInPort_rect == null)
                        airAltInPort_rect = new RectangularGasPort();

                    if (airAltInPort_rect.EndPreparation == "")
                    {
                        airAltInPort_rect.ID = 2;
                        airAltInPort_rect.Name = "AIR_ALT_IN_PORT";
                        airAltInPort_rect.EndPreparation = "HVAC_FLANGE_END";
                        airAltInPort_rect.EndPreparationLength = HvacUtil.ConvertValue(2);
                        airAltInPort_rect.EndPreparationSize = HvacUtil.ConvertValue(0.125);
                        airAltInPort_rect.isFixedEndprep = true;
                    }

                    // The threshold 2 matches ID 2, just as the thresholds 1, 3 and 4 match the
                    // other air ports.
                    if (_fluidPorts.Count < 2)
                        _fluidPorts.Add(airAltInPort_rect);
                    else
                    {
                        portIndex = BMEndPrepHelper.GetPortIndexByID(_fluidPorts, 2);
                        _fluidPorts[portIndex] = airAltInPort_rect;
                    }
                }
                else if (airAltInType.Equals("ROUND"))
                {
                    if (airAltInPort == null)
                        airAltInPort = new RoundGasPort();

                    if (airAltInPort.EndPreparation == "")
                    {
                        airAltInPort.ID = 2;
                        airAltInPort.Name = "AIR_ALT_IN_PORT";
                        airAltInPort.EndPreparation = "HVAC_PLAIN_END";
                        airAltInPort.EndPreparationLength = 0;
                        airAltInPort.EndPreparationSize = 0;
                        airAltInPort.isFixedEndprep = true;
                    }

                    if (_fluidPorts.Count < 2)
                        _fluidPorts.Add(airAltInPort);
                    else
                    {
                        portIndex = BMEndPrepHelper.GetPortIndexByID(_fluidPorts, 2);
                        _fluidPorts[portIndex] = airAltInPort;
                    }
                }

                // The slot holding ID 2 is looked up again after a possible append, so the writes
                // below hit the alternate inlet.
                portIndex = BMEndPrepHelper.GetPortIndexByID(_fluidPorts, 2);
                connectDir = getConnectDirection(airAltInConnectSide);
                connectLoc = getConnectLocation(airAltInConnectSide, airAltInLength, airAltInSideOffset, airAltInBottomOffset);
                connectOri = DVector3d.FromXYZ(0, 0, 1);

                _fluidPorts[portIndex].Location = connectLoc;
                _fluidPorts[portIndex].Orientation = connectOri;
                _fluidPorts[portIndex].Direction = connectDir;

                if (airAltInType.Equals("RECTANGULAR"))
                {
                    (_fluidPorts[portIndex] as RectangularGasPort).Width = airAltInWidth;
                    (_fluidPorts[portIndex] as RectangularGasPort).Height = airAltInHeight;
                }
                else if (airAltInType.Equals("ROUND"))
                {
                    (_fluidPorts[portIndex] as RoundGasPort).Diameter = airAltInDia;
                }
            }

            //set air supply "out" port
            if (airStdOutQty > 0)
            {
                if (airStdOutType.Equals("RECTANGULAR"))
                {
                    if (airStdOutPort_rect == null)
                        airStdOutPort_rect = new RectangularGasPort();

                    if (airStdOutPort_rect.EndPreparation == "")
                    {
                        airStdOutPort_rect.ID = 3;
                        airStdOutPort_rect.Name = "AIR_STD_OUT_PORT";
                        airStdOutPort_rect.EndPreparation = "HVAC_FLANGE_END";
                        airStdOutPort_rect.EndPreparationLength = HvacUtil.ConvertValue(2);
                        airStdOutPort_rect.EndPreparationSize = HvacUtil.ConvertValue(0.125);
                        airStdOutPort_rect.isFixedEndprep = true;
                    }

                    if (_fluidPorts.Count < 3)
                        _fluidPorts.Add(airStdOutPort_rect);
                    else
                    {
                        portIndex = BMEndPrepHelper.GetPortIndexByID(_fluidPorts, 3);
                        _fluidPorts[portIndex] = airStdOutPort_rect;
                    }
                }
                else if (airStdOutType.Equals("ROUND"))
                {
                    if (airStdOutPort == null)
                        airStdOutPort = new RoundGasPort();

                    if (airStdOutPort.EndPreparation == "")
                    {
                        airStdOutPort.ID = 3;
                        airStdOutPort.Name = "AIR_STD_OUT_PORT";
                        airStdOutPort.EndPreparation = "HVAC_PLAIN_END";
                        airStdOutPort.EndPreparationLength = 0;
                        airStdOutPort.EndPreparationSize = 0;
                        airStdOutPort.isFixedEndprep = true;
                    }

                    if (_fluidPorts.Count < 3)
                        _fluidPorts.Add(airStdOutPort);
                    else
                    {
                        portIndex = BMEndPrepHelper.GetPortIndexByID(_fluidPorts, 3);
                        _fluidPorts[portIndex] = airStdOutPort;
                    }
                }

                connectDir = getConnectDirection(airStdOutConnectSide);
                connectLoc = getConnectLocation(airStdOutConnectSide, airStdOutLength, airStdOutSideOffset, airStdOutBottomOffset);
                connectOri = DVector3d.FromXYZ(0, 0, 1);

                _fluidPorts[portIndex].Location = connectLoc;
                _fluidPorts[portIndex].Orientation = connectOri;
                _fluidPorts[portIndex].Direction = connectDir;

                if (airStdOutType.Equals("RECTANGULAR"))
                {
                    (_fluidPorts[portIndex] as RectangularGasPort).Width = airStdOutWidth;
                    (_fluidPorts[portIndex] as RectangularGasPort).Height = airStdOutHeight;
                }
                else if (airStdOutType.Equals("ROUND"))
                {
                    (_fluidPorts[portIndex] as RoundGasPort).Diameter = airStdOutDia;
                }
            }

            //set air supply alt "out" port
            if (airAltOutQty > 0)
            {
                if (airAltOutType.Equals("RECTANGULAR"))
                {
                    if (airAltOutPort_rect == null)
                        airAltOutPort_rect = new RectangularGasPort();

                    if (airAltOutPort_rect.EndPreparation == "")
                    {
                        airAltOutPort_rect.ID = 4;
                        airAltOutPort_rect.Name = "AIR_ALT_OUT_PORT";
                        airAltOutPort_rect.EndPreparation = "HVAC_FLANGE_END";
                        airAltOutPort_rect.EndPreparationLength = HvacUtil.ConvertValue(2);
                        airAltOutPort_rect.EndPreparationSize = HvacUtil.ConvertValue(0.125);
                        airAltOutPort_rect.isFixedEndprep = true;
                    }

                    if (_fluidPorts.Count <4)
                        _fluidPorts.Add(airAltOutPort_rect);
                    else
                    {
                        portIndex = BMEndPrepHelper.GetPortIndexByID(_fluidPorts, 4);
                        _fluidPorts[portIndex] = airAltOutPort_rect;
                    }
                }
                else if (airAltOutType.Equals("ROUND"))
                {
                    if (airAltOutPort == null)
                        airAltOutPort = new RoundGasPort();

                    if (airAltOutPort.EndPreparation == "")
                    {
                        airAltOutPort.ID = 4;
                        airAltOutPort.Name = "AIR_ALT_OUT_PORT";
                        airAltOutPort.EndPreparation = "HVAC_PLAIN_END";
                        airAltOutPort.EndPreparationLength = 0;
                        airAltOutPort.EndPreparationSize = 0;
                        airAltOutPort.isFixedEndprep = true;
                    }

                    if (_fluidPorts.Count < 4)
                        _fluidPorts.Add(airAltOutPort);
                    else
                    {
                        portIndex = BMEndPrepHelper.GetPortIndexByID(_fluidPorts, 4);
                        _fluidPorts[portIndex] = airAltOutPort;
                    }
                }

                // The slot holding ID 4 is looked up again after a possible append, so the writes
                // below hit the alternate outlet.
                portIndex = BMEndPrepHelper.GetPortIndexByID(_fluidPorts, 4);
                connectDir = getConnectDirection(airAltOutConnectSide);
                connectLoc = getConnectLocation(airAltOutConnectSide, airAltOutLength, airAltOutSideOffset, airAltOutBottomOffset);
                connectOri = DVector3d.FromXYZ(0, 0, 1);

                _fluidPorts[portIndex].Location = connectLoc;
                _fluidPorts[portIndex].Orientation = connectOri;
                _fluidPorts[portIndex].Direction = connectDir;

                if (airAltOutType.Equals("RECTANGULAR"))
                {
                    (_fluidPorts[portIndex] as RectangularGasPort).Width = airAltOutWidth;
                    (_fluidPorts[portIndex] as RectangularGasPort).Height = airAltOutHeight;
                }
                else if (airAltOutType.Equals("ROUND"))
                {
                    (_fluidPorts[portIndex] as RoundGasPort).Diameter = airAltOutDia;
                }
            }

            //set drain port
            drainPort = BMEndPrepHelper.GetPortByID(_fluidPorts, 5) as FluidPort;
            // If no port with ID 5 is found, the drain port is left as it is. Otherwise it is
            // updated and stored back in its slot.
            if (drainPort != null)
            {
                drainPort.Direction = getConnectDirection(drainConnectSide);
                drainPort.Location = getConnectLocation(drainConnectSide, drainConnectLength, drainSideOffset, drainBottomOffset);
                drainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                drainPort.Diameter = drainDia;

                portIndex = BMEndPrepHelper.GetPortIndexByID(_fluidPorts, 5);
                _fluidPorts[portIndex] = drainPort;

            }

            //set ele supply port
            elePort = BMEndPrepHelper.GetPortByID(_fluidPorts, 6) as RoundGasPort;
            // The electric supply port is looked up as round with ID 6, and updated and stored
            // back only if found.
            if (elePort != null)
            {
                elePort.Direction = getConnectDirection(eleConnectSide);
                elePort.Location = getConnectLocation(eleConnectSide, eleConnectLength, eleSideOffset, eleBottomOffset);
                elePort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                elePort.Diameter = eleDia;

                portIndex = BMEndPrepHelper.GetPortIndexByID(_fluidPorts, 6);
                _fluidPorts[portIndex] = elePort;
            }


            // The placement points are rebuilt on every Setup. The base point is at the origin,
            // the survey point at the middle of the left face, for example (0, 12, 15) for depth
            // 24 and height 30, and the right point at (width, 0, 0).
            _placementPoints.Clear();
            //set BASE_POINT
            connectLoc = DPoint3d.Zero;
            PlacementPoint placementPoint = new PlacementPoint(connectLoc);
            placementPoint.IsPort = false;
            placementPoint.Name = CommonLocalized.BASE_POINT;
            _placementPoints.Add(placementPoint);


            // survey point
            connectLoc = DPoint3d.FromXYZ(0, (depth/2), (height/2));
            PlacementPoint placementPoint1 = new PlacementPoint(connectLoc);
            placementPoint1.IsPort = false;
            placementPoint1.Name = CommonLocalized.SURVEY_POINT;
            _placementPoints.Add(placementPoint1);


            //set center right point
            connectLoc = DPoint3d.FromXYZ(width, 0, 0);
            PlacementPoint rightPlacementPt = new PlacementPoint(connectLoc);
            rightPlacementPt.IsPort = false;
            rightPlacementPt.Name = CommonLocalized.RIGHT_POINT;
            _placementPoints.Add(rightPlacementPt);

        }
        #endregion
    }
}
