/*
 * Builds a parametric cooling-tower equipment component: it reads box dimensions and connection
 * settings from the instance's properties, corrects out-of-range sizes and offsets, writes any
 * correction back, positions six ports, and draws the 3D body. Create3DElements runs Setup, which
 * calls PopulatePorts, then setFittingDefaults, then places ports and placement points, and only
 * then does create3DProfile draw. All of these share the instance fields filled by
 * setFittingDefaults, so drawing or placing ports before that call would use stale values. The
 * frame has X along length, Y along width and Z along height, with one box corner at the origin.
 * LEFT is the X=0 face, RIGHT is X=length, FRONT is Y=0, BACK is Y=width and TOP is Z=height.
 */
using System;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.HvacComponents;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Geometry;



namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    public class HvacCoolingTower : HVACBaseEquipment
    {
        /// <summary>
        /// Box extents along X, Z and Y. getConnectLocation and both validators read these, so
        /// setFittingDefaults must load them before it validates anything.
        /// </summary>
        double length;
        double height;
        double width;
        int numFans;
        /// <summary>
        /// Side fields hold upper-cased names ("LEFT", "RIGHT", "TOP", "BACK", "FRONT"), because
        /// every comparison in this class is a case-sensitive Equals against those literals.
        /// </summary>
        string fanConnectSide;
        double fanCylinderHeight;
        double fanDiameter; 
        int numInlets;

        string inConnectSide;
        double inDia;
        double inBottomOffset;
        double inSideOffset;
        double inSideDistance;

        string outConnectSide;
        double outDia;
        double outBottomOffset;
        double outSideOffset;

        double ovflowDia;
        double ovflowBottomOffset;
        double ovflowSideOffset;

        double drainDia;
        double drainBottomOffset;
        double drainSideOffset;

        string eleConnectSide;
        double eleDia;
        double eleBottomOffset;
        double eleSideOffset;
        double eleConnectLength;

        string ctrlConnectionSide;
        double ctrlWidth;
        double ctrlHeight;
        double ctrlLength;
        double ctrlTopOffset;
        double ctrlSideOffset;

        /// <summary>
        /// Side offset of the second inlet, derived as inSideOffset + inSideDistance. It is kept as
        /// a field so Setup and create3DProfile place inlet two at the validated position.
        /// </summary>
        double inTwoSideOffset;

        /// <summary>
        /// Stub lengths are set to HvacUtil.ConvertValue(2.00) in setFittingDefaults. A stub is
        /// drawn that long outward from its face, and its port sits at the stub's outer end.
        /// </summary>
        double inLength;
        double outLength;
        double ovflowLength;
        double drainLength;

        /// <summary>
        /// References into _fluidPorts, found again by ID in Setup.
        /// </summary>
        RoundGasPort elePort;

        FluidPort inOnePort;
        FluidPort inTwoPort;
        FluidPort outPort;
        FluidPort ovflowPort;
        FluidPort drainPort;

         /// <summary>
         /// Creates the six ports with IDs 1 to 6. Setup later looks them up by exactly these IDs,
         /// so changing an ID here without changing Setup would break the lookup.
         /// </summary>
         public HvacCoolingTower() : base()
        {
            inOnePort = new FluidPort();
            inOnePort.ID = 1;
            inOnePort.Name = "WATER_INLET_ONE_PORT";

            outPort = new FluidPort();
            outPort.ID = 2;
            outPort.Name= "WATER_OUTLET_PORT";

            ovflowPort = new FluidPort();
            ovflowPort.ID = 3;
            ovflowPort.Name="WATER_OVERFLOW_PORT";

            drainPort = new FluidPort();
            drainPort.ID = 4;
            drainPort.Name = "WATER_DRAIN_PORT";

            elePort = new RoundGasPort();
            elePort.ID = 5;
            elePort.Name = "ELECTRIC_SUPPLY_PORT"; 

            // Fixed plain end preparation of the electric port.
            elePort.EndPreparation = "HVAC_PLAIN_END";
            elePort.EndPreparationLength = 0.0;
            elePort.EndPreparationSize = 0.0;
            elePort.isFixedEndprep = true;

            inTwoPort = new FluidPort();
            inTwoPort.ID = 6;
            inTwoPort.Name = "WATER_INLET_TWO_PORT";

            // Inlet two is registered even when only one inlet is used. Its location and diameter
            // are assigned only when numInlets is 2.
            this._fluidPorts.Add(inOnePort);
            this._fluidPorts.Add(outPort);
            this._fluidPorts.Add(ovflowPort);
            this._fluidPorts.Add(drainPort);
            this._fluidPorts.Add(elePort);
            this._fluidPorts.Add(inTwoPort);
        }

        /// <summary>
        /// Returns a point on the chosen face, or, when isPortLocation is true, that point pushed
        /// outward by connectLength. For example, with length 10, width 4, height 6, side LEFT,
        /// sideOffset 1, bottomOffset 0, connectLength 2 and isPortLocation true, the result is
        /// (-2, 3, 3).
        /// </summary>
        DPoint3d getConnectLocation(string side, double connectLength, double sideOffset, double bottomOffset, bool isPortLocation)
        {
            DPoint3d location = DPoint3d.Zero;
            if (side.Equals("LEFT"))
            {
                // A zero offset means centred vertically. validateProperties raises a zero offset
                // to at least half the diameter plus a margin whenever the diameter is positive,
                // so in practice the fan calls, which pass 0.0, are the main users of this
                // default.
                if (bottomOffset == 0.0)
                {
                    bottomOffset = height / 2;
                }
                // On LEFT the side offset is measured from Y=width toward Y=0, the opposite
                // direction from RIGHT.
                location = DPoint3d.FromXYZ(0.0, width - sideOffset, bottomOffset);

                if (isPortLocation)
                {
                    // Moves the port to the outer end of the stub that create3DProfile draws from
                    // the face point.
                    location.X -= connectLength;
                }

            }
            else if (side.Equals("RIGHT"))
            {
                if (bottomOffset == 0.0)
                {
                    bottomOffset = height / 2;
                }
                location = DPoint3d.FromXYZ(length, sideOffset, bottomOffset);

                if (isPortLocation)
                {
                    location.X += connectLength;
                }
            }
            else if (side.Equals("TOP"))
            {
                // On TOP the "bottom" offset is the Y position across the width, so its centred
                // default is width/2 rather than height/2.
                if (bottomOffset == 0.0)
                {
                    bottomOffset = width / 2;
                }
                location = DPoint3d.FromXYZ(sideOffset, bottomOffset, height);

                if (isPortLocation)
                {
                    location.Z += connectLength;
                }

            }
            else if (side.Equals("BACK"))
            {
                if (bottomOffset == 0.0)
                {
                    bottomOffset = height / 2;
                }
                // On BACK the side offset is measured from X=length, the opposite direction from
                // FRONT.
                location = DPoint3d.FromXYZ(length - sideOffset, width, bottomOffset);

                if (isPortLocation)
                {
                    location.Y += connectLength;
                }

            }
            else if (side.Equals("FRONT"))
            {
                if (bottomOffset == 0.0)
                {
                    bottomOffset = height / 2;
                }
                location = DPoint3d.FromXYZ(sideOffset, 0.0, bottomOffset);

                if (isPortLocation)
                {
                    location.Y -= connectLength;
                }
            }
            // BOTTOM and any unrecognised side match no branch and return the origin.
            return location;
        }

        /// <summary>
        /// Returns the outward unit normal of the named face. Unlike getConnectLocation, this
        /// method also handles BOTTOM. Any other string yields the zero vector.
        /// </summary>
        DVector3d getConnectDirection(string side)
        {
            DVector3d direction = DVector3d.Zero;
            if (side.Equals("LEFT"))
            {
                direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
            }
            else if (side.Equals("RIGHT"))
            {
                direction = DVector3d.FromXYZ(1.0, 0.0, 0.0);
            }
            else if (side.Equals("TOP"))
            {
                direction = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            }
            else if (side.Equals("BOTTOM"))
            {
                direction = DVector3d.FromXYZ(0.0, 0.0, -1.0);
            }
            else if (side.Equals("BACK"))
            {
                direction = DVector3d.FromXYZ(0.0, 1.0, 0.0);
            }
            else if (side.Equals("FRONT"))
            {
                direction = DVector3d.FromXYZ(0.0, -1.0, 0.0);
            }
            return direction;
        }

        /// <summary>
        /// Adjusts a round connection's side offset, bottom offset and diameter in place so the
        /// circle stays within its face. It returns true when any value changed, so the caller
        /// writes all three back to the properties. Corrections leave a margin of
        /// HvacUtil.ConvertValue(0.001) at the edges.
        /// </summary>
        bool validateProperties(ref double sideOffset, ref double bottomOffset, ref double diameter,
                                        string connectSide)
        {
            bool updateProperty = false;

            // Negative inputs are turned into their absolute values rather than rejected.
            if (bottomOffset < 0.0)
            {
                bottomOffset = Math.Abs(bottomOffset);
                updateProperty = true;
            }

            if (sideOffset < 0.0)
            {
                sideOffset = Math.Abs(sideOffset);

                updateProperty = true;
            }

            if (diameter < 0.0)
            {
                diameter = Math.Abs(diameter);

                updateProperty = true;

            }
            // minDim starts at the diameter itself, so for an unrecognised side the cap below
            // never triggers.
            double minDim = diameter;

            if (connectSide.Equals("LEFT") || connectSide.Equals("RIGHT"))
            {
                if (height < width)
                {
                    minDim = height;
                }
                else
                {
                    minDim = width;
                }
            }
            else if (connectSide.Equals("TOP"))
            {
                if (length < width)
                {
                     minDim = length;
                }
                else
                {
                    minDim = width;
                }
            }
            else if (connectSide.Equals("BACK") || connectSide.Equals("FRONT"))
            {
                if (length < height)
                {
                    minDim = length;
                }
                else
                {
                    minDim = height;
                }
            }

            // Caps the diameter just under the smaller dimension of the face. For example, a 5
            // diameter on LEFT with height 6 and width 4 becomes 4 − ConvertValue(0.002).
            if (diameter > minDim)
            {
                diameter = minDim - HvacUtil.ConvertValue(0.002);
                updateProperty = true;
            }

            // On LEFT and RIGHT, the side axis runs along the width and the vertical axis along
            // the height.
            if (connectSide.Equals("LEFT") || connectSide.Equals("RIGHT"))
            {
                double halfDia = diameter / 2.0;

                // An offset at or past the far edge shrinks the diameter slightly and puts the
                // circle against that edge.
                if (sideOffset >= width)
                {

                    diameter = diameter - 0.002;
                    sideOffset = width - diameter / 2.0 - HvacUtil.ConvertValue(0.001);
                    updateProperty = true;
                }
                else if ((sideOffset + halfDia) > width)
                {
                    sideOffset = width - halfDia - HvacUtil.ConvertValue(0.001);

                    updateProperty = true;
                }
                else if (sideOffset < (halfDia))
                {
                    sideOffset = halfDia + HvacUtil.ConvertValue(0.001);

                    updateProperty = true;
                }

                // Recomputed because the first branch above may have reduced the diameter.
                halfDia = diameter / 2.0;

                // The same three-way clamp is applied vertically against the height.
                if (bottomOffset >= height)
                {
                    diameter = diameter - HvacUtil.ConvertValue(0.002);
                    bottomOffset = height - diameter / 2.0 - HvacUtil.ConvertValue(0.001);
                    updateProperty = true;
                }
                else if ((bottomOffset + halfDia) > height)
                {
                    bottomOffset = height - halfDia - HvacUtil.ConvertValue(0.001);

                    updateProperty = true;
                }
                else if (bottomOffset < (halfDia))
                {
                    bottomOffset = halfDia + HvacUtil.ConvertValue(0.001);

                    updateProperty = true;
                }

                // When the connection is on the same face as the control box, it must not overlap
                // the box along the side axis. The bottom offset is not compared here.
                if (connectSide.Equals(ctrlConnectionSide))
                {
                    double ctrlOffsetSide = ctrlSideOffset + ctrlWidth;

                    // This tests whether the intervals overlap. For example, width 4,
                    // ctrlSideOffset 1 and ctrlWidth 1 give a box at [1, 2]. A connection at 1.5
                    // with diameter 0.5 spans [1.25, 1.75], so they overlap.
                    if ((sideOffset + halfDia) >= ctrlSideOffset && (sideOffset - halfDia) <= ctrlOffsetSide)
                    {

                        double newSideOffset = ctrlSideOffset;

                        // The connection moves to the side with more room. In that example the
                        // space after the box is 4 − 2 = 2 and the space before it is 1, so
                        // sideOffset becomes 2 + 0.25 + the margin.
                        if (ctrlSideOffset < (width - ctrlOffsetSide))
                        {
                            newSideOffset = newSideOffset + ctrlWidth;

                            sideOffset = newSideOffset + halfDia + HvacUtil.ConvertValue(0.001);
                        }
                        else
                        {
                            sideOffset = newSideOffset - halfDia - HvacUtil.ConvertValue(0.001);

                        }
                        updateProperty = true;
                    }

                }

            }
            else
            {
                // TOP, BACK and FRONT use the length as the side span. Any other side, including
                // BOTTOM, keeps the width.
                double minSide = width;

                if (connectSide.Equals("TOP"))
                {
                    minSide = length;
                }
                else

                    if (connectSide.Equals("BACK") || connectSide.Equals("FRONT"))
                {
                    minSide = length;
                }

                double halfDia = diameter / 2.0;

                if (sideOffset >= minSide)
                {

                    diameter = diameter - 0.002;
                    sideOffset = minSide - diameter / 2.0 - HvacUtil.ConvertValue(0.001);
                    updateProperty = true;
                }
                else if ((sideOffset + halfDia) > minSide)
                {
                    sideOffset = minSide - halfDia - HvacUtil.ConvertValue(0.001);

                    updateProperty = true;
                }
                else if (sideOffset < (halfDia))
                {
                    sideOffset = halfDia + HvacUtil.ConvertValue(0.001);

                    updateProperty = true;
                }

                halfDia = diameter / 2.0;

                // The vertical limit is the height, except on TOP, where the second offset runs
                // across the width.
                double minHeight = height;

                if (connectSide.Equals("TOP"))
                {
                    minHeight = width;
                }
                if (bottomOffset >= minHeight)
                {
                    diameter = diameter - HvacUtil.ConvertValue(0.002);
                    bottomOffset = minHeight - diameter / 2.0 - HvacUtil.ConvertValue(0.001);
                    updateProperty = true;
                }
                else if ((bottomOffset + halfDia) > minHeight)
                {
                    bottomOffset = minHeight - halfDia - HvacUtil.ConvertValue(0.001);

                    updateProperty = true;
                }
                else if (bottomOffset < (halfDia))
                {
                    bottomOffset = halfDia + HvacUtil.ConvertValue(0.001);

                    updateProperty = true;
                }

                // This is the same control-box avoidance as the LEFT and RIGHT branch, but
                // measured against minSide.
                if (connectSide.Equals(ctrlConnectionSide))
                {
                    double newSideOffset = ctrlSideOffset + ctrlWidth;

                    if ((sideOffset + halfDia) >= ctrlSideOffset && (sideOffset - halfDia) <= newSideOffset)
                    {

                        double offsetSide = ctrlSideOffset;

                        if (ctrlSideOffset < (minSide - newSideOffset))
                        {
                            offsetSide = offsetSide + ctrlWidth;

                            sideOffset = offsetSide + halfDia + HvacUtil.ConvertValue(0.001);
                        }
                        else
                        {
                            sideOffset = offsetSide - halfDia - HvacUtil.ConvertValue(0.001);

                        }
                        updateProperty = true;
                    }

                }

            }

            // True when any of the three values changed.
            return updateProperty;
        }

        /// <summary>
        /// Adjusts the control box's side offset, top offset, width and height in place to keep the
        /// box on its face. It returns true if anything changed. ctrlLength is not checked here.
        /// </summary>
        bool validateBoxProperties(ref double sideOffset, ref double topOffset, ref double boxWidth,
                                        ref double boxHeight, string connectSide)
        {
            bool updateProperty = false;

            if (topOffset < 0.0)
            {
                topOffset = Math.Abs(topOffset);
                updateProperty = true;
            }

            if (sideOffset < 0.0)
            {
                sideOffset = Math.Abs(sideOffset);
                updateProperty = true;
            }

            if (boxWidth < 0.0)
            {
                boxWidth = Math.Abs(boxWidth);
                updateProperty = true;

            }
            if (boxHeight < 0.0)
            {
                boxHeight = Math.Abs(boxHeight);
                updateProperty = true;

            }

            // The span rules match validateProperties: length for TOP, BACK and FRONT, and width
            // otherwise.
            double minSide = width;

            if (connectSide.Equals("TOP"))
            {
                minSide = length;
            }
            else

                if (connectSide.Equals("BACK") || connectSide.Equals("FRONT"))
            {
                minSide = length;
            }

            // An oversized box is reset to half the span, not just under it. For example, a width
            // of 5 on a 4-wide face becomes 2 − ConvertValue(0.002).
            if (boxWidth >= minSide)
            {
                boxWidth = minSide / 2.0 - HvacUtil.ConvertValue(0.002);
                updateProperty = true;
            }

            // Only the far edge is enforced. Both cases place the box so it ends one margin inside
            // the span.
            if (sideOffset >= minSide)
            {
                sideOffset = minSide - boxWidth - HvacUtil.ConvertValue(0.001);
                updateProperty = true;
            }
            else if ((sideOffset + boxWidth) >= minSide)
            {
                sideOffset = minSide - boxWidth - HvacUtil.ConvertValue(0.001);
                updateProperty = true;
            }

            // The vertical limit is the height, or the width for TOP.
            double minHeight = height;

            if (connectSide.Equals("TOP"))
            {
                minHeight = width;
            }

            if (boxHeight >= minHeight)
            {
                boxHeight = minHeight / 2.0 - HvacUtil.ConvertValue(0.002);
                updateProperty = true;
            }

            // This covers an offset beyond the whole face.
            if (topOffset >= minHeight)
            {
                topOffset = minHeight - boxHeight - HvacUtil.ConvertValue(0.001);
                updateProperty = true;
            }
            // 1.5 × boxHeight equals the box plus two pieces of boxHeight/4 each: the cylinder and
            // the elliptical that create3DProfile stacks below the box. For example, with height 6
            // and boxHeight 2, any topOffset of 3 or more is reduced to 3 − margin.
            if ((topOffset + (boxHeight * 1.5)) >= minHeight)
            {
                topOffset = minHeight - (boxHeight * 1.5) - HvacUtil.ConvertValue(0.001);
                updateProperty = true;
            }

            return updateProperty;

        }

        /// <summary>
        /// Loads every dimension and connection setting into the fields, corrects each group with
        /// the validators, and writes corrected values back so the stored properties match what is
        /// drawn. The order matters: box size first, then the control box, then the connections,
        /// because validateProperties reads the size fields and the control-box fields.
        /// </summary>
        private void setFittingDefaults()
        {
            try
            {
                width = GetPropertyAsDouble("WIDTH", true);
                height = GetPropertyAsDouble("HEIGHT", true);
                length = GetPropertyAsDouble("LENGTH", true);

                // The side names are upper-cased so the literal comparisons match whatever case is
                // stored.
                ctrlConnectionSide = GetPropertyAsString("CONTROL_CONNECTION_SIDE", true);
                ctrlConnectionSide = ctrlConnectionSide.ToUpper();
                ctrlWidth = GetPropertyAsDouble("CONTROL_WIDTH", true);
                ctrlHeight = GetPropertyAsDouble("CONTROL_HEIGHT", true);
                ctrlLength = GetPropertyAsDouble("CONTROL_LENGTH", true);
                ctrlTopOffset = GetPropertyAsDouble("CONTROL_TOP_OFFSET", true);
                ctrlSideOffset = GetPropertyAsDouble("CONTROL_SIDE_OFFSET", true);

                // The control box must be final before any connection is validated, because
                // connections on its face are moved away from it.
                bool updateCtlProperty = validateBoxProperties(ref ctrlSideOffset, ref ctrlTopOffset,
                                                                  ref ctrlWidth, ref ctrlHeight, ctrlConnectionSide);

                if (updateCtlProperty)
                {
                    SetPropertyAsDouble("CONTROL_TOP_OFFSET", ctrlTopOffset, true);
                    SetPropertyAsDouble("CONTROL_SIDE_OFFSET", ctrlSideOffset, true);
                    SetPropertyAsDouble("CONTROL_WIDTH", ctrlWidth, true);
                    SetPropertyAsDouble("CONTROL_HEIGHT", ctrlHeight, true);
                }

                // Fan settings are only read here. The number of fans may still be reduced in
                // create3DProfile, where fan spacing is computed.
                fanConnectSide = GetPropertyAsString("FAN_CONNECTION_SIDE", true);
                fanConnectSide = fanConnectSide.ToUpper();

                numFans = GetPropertyAsInt("NUMBER_OF_FANS", true);
                fanDiameter = GetPropertyAsDouble("FAN_DIAMETER", true);
                fanCylinderHeight = GetPropertyAsDouble("FAN_CYLINDER_HEIGHT", true);

                numInlets = GetPropertyAsInt("NUMBER_OF_INLETS", true);
                inConnectSide = GetPropertyAsString("INLET_CONNECTION_SIDE", true);
                inConnectSide = inConnectSide.ToUpper();

                inDia = GetPropertyAsDouble("INLET_DIAMETER", true);
                inBottomOffset = GetPropertyAsDouble("INLET_BOTTOM_OFFSET", true);
                inSideOffset = GetPropertyAsDouble("INLET_SIDE_OFFSET", true);

                inSideDistance = GetPropertyAsDouble("INLET_SIDE_DISTANCE", true);
                inLength = HvacUtil.ConvertValue(2.00);

                // At most two inlets are supported. A larger value is lowered and stored.
                if (numInlets > 2)
                {
                    numInlets = 2;
                    SetPropertyAsInt("NUMBER_OF_INLETS", numInlets, true);

                }

                // With two inlets, only the second inlet's position goes through
                // validateProperties. The first follows at a fixed inSideDistance before it.
                if (numInlets == 2)
                {
                    // This keeps the first inlet at least one diameter plus the margin from the
                    // reference edge.
                    if (inSideOffset < inDia)
                    {
                        inSideOffset = inDia + +HvacUtil.ConvertValue(0.001);
                        SetPropertyAsDouble("INLET_SIDE_OFFSET", inSideOffset, true);
                    }
                    inTwoSideOffset = inSideOffset + inSideDistance;
                    bool updateProperty = validateProperties(ref inTwoSideOffset, ref inBottomOffset, ref inDia,
                                                                    inConnectSide);
                    if (updateProperty)
                    {
                        // The first inlet is shifted by the same amount, which keeps the spacing.
                        // For example, width 4, inSideOffset 1, inSideDistance 2.9 and diameter
                        // 0.4 give a second offset of 3.9. That is clamped to 3.8 − margin, so
                        // inSideOffset becomes 0.9 − margin.
                        inSideOffset = inTwoSideOffset - inSideDistance;
                        SetPropertyAsDouble("INLET_SIDE_OFFSET", inSideOffset, true);
                        SetPropertyAsDouble("INLET_BOTTOM_OFFSET", inBottomOffset, true);
                        SetPropertyAsDouble("INLET_DIAMETER", inDia, true);
                    }

                }
                else
                {
                    // Every count other than 2, including 0 or 1, takes this single-inlet path.
                    bool updateProperty = validateProperties(ref inSideOffset, ref inBottomOffset, ref inDia,
                                                                        inConnectSide);
                    if (updateProperty)
                    {
                        SetPropertyAsDouble("INLET_SIDE_OFFSET", inSideOffset, true);
                        SetPropertyAsDouble("INLET_BOTTOM_OFFSET", inBottomOffset, true);
                        SetPropertyAsDouble("INLET_DIAMETER", inDia, true);
                    }

                }

                outConnectSide = GetPropertyAsString("OUTLET_CONNECTION_SIDE", true);
                outConnectSide = outConnectSide.ToUpper();
                outBottomOffset = GetPropertyAsDouble("OUTLET_BOTTOM_OFFSET", true);
                outSideOffset = GetPropertyAsDouble("OUTLET_SIDE_OFFSET", true);
                outDia = GetPropertyAsDouble("OUTLET_DIAMETER", true);

                // This fixed stub length also sets how far the outlet port sits from the face.
                outLength = HvacUtil.ConvertValue(2.00);

                bool upDateProperty = validateProperties(ref outSideOffset, ref outBottomOffset, ref outDia,
                                                                outConnectSide);

                if (upDateProperty)
                {
                    SetPropertyAsDouble("OUTLET_SIDE_OFFSET", outSideOffset, true);
                    SetPropertyAsDouble("OUTLET_BOTTOM_OFFSET", outBottomOffset, true);
                    SetPropertyAsDouble("OUTLET_DIAMETER", outDia, true);
                }

                ovflowBottomOffset = GetPropertyAsDouble("OVERFLOW_BOTTOM_OFFSET", true);
                ovflowSideOffset = GetPropertyAsDouble("OVERFLOW_SIDE_OFFSET", true);
                ovflowDia = GetPropertyAsDouble("OVERFLOW_DIAMETER", true);
                ovflowLength = HvacUtil.ConvertValue(2.00);
                // The overflow is validated against outConnectSide because it is placed on the
                // outlet's face.
                upDateProperty = validateProperties(ref ovflowSideOffset, ref ovflowBottomOffset, ref ovflowDia,
                                                            outConnectSide);

                if (upDateProperty)
                {
                    SetPropertyAsDouble("OVERFLOW_SIDE_OFFSET", ovflowSideOffset, true);
                    SetPropertyAsDouble("OVERFLOW_BOTTOM_OFFSET", ovflowBottomOffset, true);
                    SetPropertyAsDouble("OVERFLOW_DIAMETER", ovflowDia, true);
                }

                drainBottomOffset = GetPropertyAsDouble("DRAIN_BOTTOM_OFFSET", true);
                drainSideOffset = GetPropertyAsDouble("DRAIN_SIDE_OFFSET", true);
                drainDia = GetPropertyAsDouble("DRAIN_DIAMETER", true);
                drainLength = HvacUtil.ConvertValue(2.00);

                // The drain also shares the outlet's face.
                upDateProperty = validateProperties(ref drainSideOffset, ref drainBottomOffset, ref drainDia,
                                                            outConnectSide);

                if (upDateProperty)
                {
                    SetPropertyAsDouble("DRAIN_SIDE_OFFSET", drainSideOffset, true);
                    SetPropertyAsDouble("DRAIN_BOTTOM_OFFSET", drainBottomOffset, true);
                    SetPropertyAsDouble("DRAIN_DIAMETER", drainDia, true);
                }

                // The electric supply uses its own side setting.
                eleConnectSide = GetPropertyAsString("ELECTRIC_SUPPLY_CONNECTION_SIDE", true);
                eleConnectSide = eleConnectSide.ToUpper();
                eleDia = GetPropertyAsDouble("ELECTRIC_SUPPLY_DIAMETER", true);
                eleBottomOffset = GetPropertyAsDouble("ELECTRIC_SUPPLY_BOTTOM_OFFSET", true);
                eleSideOffset = GetPropertyAsDouble("ELECTRIC_SUPPLY_SIDE_OFFSET", true);
                eleConnectLength = HvacUtil.ConvertValue(2.00);
                upDateProperty = validateProperties(ref eleSideOffset, ref eleBottomOffset, ref eleDia,
                    eleConnectSide);

                if (upDateProperty)
                {
                    SetPropertyAsDouble("ELECTRIC_SUPPLY_SIDE_OFFSET", eleSideOffset, true);
                    SetPropertyAsDouble("ELECTRIC_SUPPLY_BOTTOM_OFFSET", eleBottomOffset, true);
                    SetPropertyAsDouble("ELECTRIC_SUPPLY_DIAMETER", eleDia, true);
                }

            }
            catch (Exception)
            {
                // Rethrows unchanged, so callers get the original exception and stack trace.
                throw;
            }
        }

        /// <summary>
        /// Draws the body and its fittings, and returns all element holders in drawing order. It
        /// relies on Setup having filled the fields. It also writes NUMBER_OF_FANS when the fans do
        /// not fit.
        /// </summary>
        List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();
            try
            {
                // The top section is a height/4 block whose location is 7/8 of the height, the
                // midpoint of the top quarter.
                DVector3d columnDirection = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                DPoint3d columnLocation = DPoint3d.FromXYZ(0.0, width / 2.0, height - height / 8.0);

                Cuboid cuboidOne = new Cuboid(width, height / 4.0, length, DVector3d.Zero, columnLocation, columnDirection, 0.0);
                ehList.AddRange(cuboidOne.Create3DElements());

                double paneWidth = HvacUtil.ConvertValue(1.0);
                columnDirection = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                columnLocation = DPoint3d.FromXYZ(0.0, width / 2.0, height / 2.0);

                // The middle section is centred at half height and is 2 × paneWidth shorter than
                // half the height. paneWidth is also passed as the last Cuboid argument.
                Cuboid cuboidTwo = new Cuboid(width, height / 2.0 - (2 * paneWidth), length, DVector3d.Zero, columnLocation, columnDirection, paneWidth);
                ehList.AddRange(cuboidTwo.Create3DElements());

                // Draw coverbars in two faces of the cuboid.

                if (fanConnectSide.Equals("FRONT") || fanConnectSide.Equals("BACK"))
                {
                    // Both branches of the fan-side test draw the same two panels, on the X=0 and
                    // X=length faces, so the fan side does not change this output.
                    columnDirection = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                    columnLocation = DPoint3d.FromXYZ(0.0, width / 2.0, height / 2.0);
                    DrawRectCoverBars planeOne = new DrawRectCoverBars(width - (2 * paneWidth), height / 2.0 - (2 * paneWidth), width - (2 * paneWidth) - 2.0,
                           height / 2.0 - (2 * paneWidth) - 2.0, 10, HvacUtil.ConvertValue(0.5), "HORIZONTAL", columnLocation, columnDirection);
                    ehList.AddRange(planeOne.Create3DElements());

                    columnDirection = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                    columnLocation = DPoint3d.FromXYZ(length, width / 2.0, height / 2.0);
                    DrawRectCoverBars planeTwo = new DrawRectCoverBars(width - (2 * paneWidth), height / 2.0 - (2 * paneWidth), width - (2 * paneWidth) - 2.0,
                           height / 2.0 - (2 * paneWidth) - 2.0, 10, HvacUtil.ConvertValue(0.5), "HORIZONTAL", columnLocation, columnDirection);
                    ehList.AddRange(planeTwo.Create3DElements());

                }
                else
                {
                    columnDirection = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                    columnLocation = DPoint3d.FromXYZ(0.0, width / 2.0, height / 2.0);
                    DrawRectCoverBars planeOne = new DrawRectCoverBars(width - (2 * paneWidth), height / 2.0 - (2 * paneWidth), width - (2 * paneWidth) - 2.0,
                           height / 2.0 - (2 * paneWidth) - 2.0, 10, HvacUtil.ConvertValue(0.5), "HORIZONTAL", columnLocation, columnDirection);
                    ehList.AddRange(planeOne.Create3DElements());

                    columnDirection = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                    columnLocation = DPoint3d.FromXYZ(length, width / 2.0, height / 2.0);
                    DrawRectCoverBars planeTwo = new DrawRectCoverBars(width - (2 * paneWidth), height / 2.0 - (2 * paneWidth), width - (2 * paneWidth) - 2.0,
                           height / 2.0 - (2 * paneWidth) - 2.0, 10, HvacUtil.ConvertValue(0.5), "HORIZONTAL", columnLocation, columnDirection);
                    ehList.AddRange(planeTwo.Create3DElements());

                }

                // The bottom section mirrors the top one, centred at 1/8 of the height.
                columnDirection = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                columnLocation = DPoint3d.FromXYZ(0.0, width / 2.0, height / 8.0);

                Cuboid cuboidThree = new Cuboid(width, height / 4.0, length, DVector3d.Zero, columnLocation, columnDirection, 0.0);
                ehList.AddRange(cuboidThree.Create3DElements());

                DPoint3d centerpoint = DPoint3d.Zero;

                double lengthWidth = length;
                double connectSideOffset = 0.0;

                // Fans are spread along the length for TOP, BACK and FRONT, or along the width for
                // LEFT and RIGHT. For other sides connectSideOffset stays 0.
                columnDirection = getConnectDirection(this.fanConnectSide);
                if (fanConnectSide.Equals("TOP") || fanConnectSide.Equals("BACK") || fanConnectSide.Equals("FRONT"))
                {
                    lengthWidth = length;
                    // The equal gap at both ends and between fans is (span − n·d)/(n+1). For
                    // example, length 10 with 3 fans of diameter 2 gives (10 − 6)/4 = 1.
                    connectSideOffset = (length - (numFans * fanDiameter)) / (numFans + 1);

                }
                else
                 if (fanConnectSide.Equals("LEFT") || fanConnectSide.Equals("RIGHT"))
                {
                    lengthWidth = width;
                    connectSideOffset = (width - (numFans * fanDiameter)) / (numFans + 1);
                }

                // Tries fewer fans until the gap is positive, then stores the new count. For
                // example, span 10 with 4 fans of diameter 3 gives −0.4, while 3 fans gives 0.25.
                // If even one fan does not fit, the count is left unchanged.
                if (connectSideOffset < 0)
                {
                    // Update the number of fans to suitable value; 
                    for (int n = numFans - 1; n > 0; n--)
                    {
                        connectSideOffset = (lengthWidth - (n * fanDiameter)) / (n + 1);

                        if (connectSideOffset > 0)
                        {
                            numFans = n;
                            SetPropertyAsInt("NUMBER_OF_FANS", numFans, true);
                            break;
                        }
                    }
                }

                for (int i = 0; i < numFans; i++)
                {
                    // Each centre is at gap·(i+1) + d·(i+1) − d/2, which gives 2, 5 and 8 in the
                    // example above. bottomOffset 0.0 centres the fans vertically, or across the
                    // width on TOP.
                    centerpoint = getConnectLocation(fanConnectSide, fanCylinderHeight, (connectSideOffset * (i + 1)) + (fanDiameter * (i + 1)) - (fanDiameter / 2.0), 0.0, false);

                    Cylinder cylinderOne = new Cylinder(fanDiameter, fanDiameter, fanCylinderHeight, DVector3d.Zero, centerpoint, columnDirection, 0.0);
                    ehList.AddRange(cylinderOne.Create3DElements());

                    int numSlots = 12;
                    double wallThickness = HvacUtil.ConvertValue(0.4);
                    DPoint3d slotCenterPoint = centerpoint;

                    // The slotted cover goes at the outer end of the fan cylinder, one
                    // fanCylinderHeight beyond the face along the fan direction.
                    if (fanConnectSide.Equals("TOP"))
                    {
                        slotCenterPoint.Z = slotCenterPoint.Z + fanCylinderHeight;
                    }
                    else if (fanConnectSide.Equals("LEFT"))
                    {
                        slotCenterPoint.X = slotCenterPoint.X - fanCylinderHeight;
                    }
                    else if (fanConnectSide.Equals("RIGHT"))
                    {
                        slotCenterPoint.X = slotCenterPoint.X + fanCylinderHeight;
                    }
                    else if (fanConnectSide.Equals("BACK"))
                    {
                        slotCenterPoint.Y = slotCenterPoint.Y + fanCylinderHeight;
                    }
                    else if (fanConnectSide.Equals("FRONT"))
                    {
                        slotCenterPoint.Y = slotCenterPoint.Y - fanCylinderHeight;
                    }

                    DrawRoundCoverRoundSlots drawRoundCoverRoundSlotsFirst = new DrawRoundCoverRoundSlots(fanDiameter, fanDiameter, numSlots, wallThickness, slotCenterPoint, columnDirection);
                    ehList.AddRange(drawRoundCoverRoundSlotsFirst.Create3DElements());

                }


                // Inlet stubs start at the face point (isPortLocation false) and run inLength
                // outward, ending where Setup puts the port.
                columnDirection = getConnectDirection(inConnectSide);
                centerpoint = getConnectLocation(inConnectSide, inLength, inSideOffset, inBottomOffset, false);

                Cylinder inletOne = new Cylinder(inDia, inDia, inLength, DVector3d.Zero, centerpoint, columnDirection, 0.0);
                ehList.AddRange(inletOne.Create3DElements());


                // The second inlet uses inTwoSideOffset as corrected in setFittingDefaults.
                if (numInlets == 2)
                {
                    centerpoint = getConnectLocation(inConnectSide, inLength, inTwoSideOffset, inBottomOffset, false);

                    Cylinder inletTwo = new Cylinder(inDia, inDia, inLength, DVector3d.Zero, centerpoint, columnDirection, 0.0);
                    ehList.AddRange(inletTwo.Create3DElements());
                }


                columnDirection = getConnectDirection(outConnectSide);
                // connectLength is ignored when isPortLocation is false, so passing 0.0 here gives
                // the same face point.
                centerpoint = getConnectLocation(outConnectSide, 0.0, outSideOffset, outBottomOffset, false);

                Cylinder outletOne = new Cylinder(outDia, outDia, outLength, DVector3d.Zero, centerpoint, columnDirection, 0.0);
                ehList.AddRange(outletOne.Create3DElements());

                columnDirection = getConnectDirection(outConnectSide);
                // The overflow and drain stubs are drawn on the outlet's face.
                centerpoint = getConnectLocation(outConnectSide, 0.0, ovflowSideOffset, ovflowBottomOffset, false);

                Cylinder overflowOne = new Cylinder(ovflowDia, ovflowDia, ovflowLength, DVector3d.Zero, centerpoint, columnDirection, 0.0);
                ehList.AddRange(overflowOne.Create3DElements());

                columnDirection = getConnectDirection(outConnectSide);
                centerpoint = getConnectLocation(outConnectSide, 0.0, drainSideOffset, drainBottomOffset, false);

                Cylinder drainOne = new Cylinder(drainDia, drainDia, drainLength, DVector3d.Zero, centerpoint, columnDirection, 0.0);
                ehList.AddRange(drainOne.Create3DElements());

                // The electric stub is drawn on its own face, eleConnectLength long.
                columnDirection = getConnectDirection(eleConnectSide);
                centerpoint = getConnectLocation(eleConnectSide, eleConnectLength, eleSideOffset, eleBottomOffset, false);

                Cylinder electricOne = new Cylinder(eleDia, eleDia, eleConnectLength, DVector3d.Zero, centerpoint, columnDirection, 0.0);
                ehList.AddRange(electricOne.Create3DElements());

                //Control box section.

                if (ctrlConnectionSide.Equals("RIGHT"))
                {
                    // The control box sits on the RIGHT face. Its base Z is height − topOffset −
                    // ctrlHeight, so topOffset is measured down from the top of the tower.
                    double ctrlLocationX = length;
                    double ctrlLocationY = ctrlSideOffset + ctrlWidth;
                    double ctrlLocationZ = height - ctrlTopOffset - ctrlHeight;

                    columnDirection = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                    columnLocation = DPoint3d.FromXYZ(ctrlLocationX, ctrlLocationY, ctrlLocationZ);
                    DMatrix3d rotationMatrix = DMatrix3d.Zero;
                    // The RIGHT, BACK and FRONT boxes use a matrix from InitRotation(2, π). LEFT
                    // uses the identity.
                    double rad = Math.PI;
                    Angle angle = Angle.FromRadians(rad);
                    rotationMatrix.InitRotation(2, angle);

                    RectangularWedge wedgeOne = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength, DVector3d.Zero, columnLocation, columnDirection, rotationMatrix);
                    ehList.AddRange(wedgeOne.Create3DElements());

                    // The cylinder under the box is 90% of the smaller of ctrlWidth and
                    // ctrlLength. For example, width 1 and length 2 give 0.9.
                    double diameterOne = (ctrlLength * 0.90);
                    double cylHeight = ctrlHeight / 4.0;

                    if (ctrlWidth < ctrlLength)
                    {
                        diameterOne = (ctrlWidth * 0.90);
                    }

                    columnDirection = DVector3d.FromXYZ(0.0, 0.0, -1.0);
                    // The cylinder hangs below the box, centred on its footprint half a ctrlLength
                    // out from the face.
                    columnLocation = DPoint3d.FromXYZ(ctrlLocationX + (ctrlLength / 2.0), ctrlLocationY - (ctrlWidth / 2.0), ctrlLocationZ);

                    Cylinder cylinderOne = new Cylinder(diameterOne, diameterOne, cylHeight, DVector3d.Zero, columnLocation, columnDirection, 0.0);
                    ehList.AddRange(cylinderOne.Create3DElements());

                    columnDirection = DVector3d.FromXYZ(0.0, 0.0, -1.0);
                    // The elliptical piece starts at the cylinder's lower end, one cylHeight below
                    // the box.
                    columnLocation.Z = columnLocation.Z - cylHeight;
                    double ellipticMajorLength = ctrlHeight / 4.0;
                    Angle rotation = Angle.FromDegrees(180.0);

                    Elliptical ellipticalRotatedBase = new Elliptical(ellipticMajorLength, diameterOne / 2.0, diameterOne / 2.0, rotation, columnLocation, columnDirection);
                    ehList.AddRange(ellipticalRotatedBase.Create3DElements());

                }
                else if (ctrlConnectionSide.Equals("LEFT"))
                {
                    // On LEFT, Y is measured from Y=width, matching how getConnectLocation and
                    // validateProperties measure LEFT offsets.
                    double ctrlLocationX = 0.0;
                    double ctrlLocationY = width - ctrlSideOffset - ctrlWidth;
                    double ctrlLocationZ = height - ctrlTopOffset - ctrlHeight;

                    columnDirection = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                    columnLocation = DPoint3d.FromXYZ(ctrlLocationX, ctrlLocationY, ctrlLocationZ);
                    DMatrix3d rotationMatrix = DMatrix3d.Zero;
                    rotationMatrix.InitIdentity();

                    RectangularWedge wedgeOne = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength, DVector3d.Zero, columnLocation, columnDirection, rotationMatrix);
                    ehList.AddRange(wedgeOne.Create3DElements());

                    double diameterOne = (ctrlLength * 0.90);
                    double cylHeight = ctrlHeight / 4.0;

                    if (ctrlWidth < ctrlLength)
                    {
                        diameterOne = (ctrlWidth * 0.90);
                    }

                    columnDirection = DVector3d.FromXYZ(0.0, 0.0, -1.0);
                    // The footprint centre lies outside the X=0 face, half a ctrlLength out.
                    columnLocation = DPoint3d.FromXYZ(ctrlLocationX - (ctrlLength / 2.0), ctrlLocationY + (ctrlWidth / 2.0), ctrlLocationZ);

                    Cylinder cylinderOne = new Cylinder(diameterOne, diameterOne, cylHeight, DVector3d.Zero, columnLocation, columnDirection, 0.0);
                    ehList.AddRange(cylinderOne.Create3DElements());

                    columnDirection = DVector3d.FromXYZ(0.0, 0.0, -1.0);
                    columnLocation.Z = columnLocation.Z - cylHeight;
                    double ellipticMajorLength = ctrlHeight / 4.0;
                    Angle rotation = Angle.FromDegrees(180.0);

                    Elliptical ellipticalRotatedBase = new Elliptical(ellipticMajorLength, diameterOne / 2.0, diameterOne / 2.0, rotation, columnLocation, columnDirection);
                    ehList.AddRange(ellipticalRotatedBase.Create3DElements());

                }
                else if (ctrlConnectionSide.Equals("BACK"))
                {
                    // On BACK, X is measured from X=length, matching BACK connection offsets.
                    double ctrlLocationX = length - ctrlSideOffset - ctrlWidth;
                    double ctrlLocationY = width;
                    double ctrlLocationZ = height - ctrlTopOffset - ctrlHeight;

                    columnDirection = DVector3d.FromXYZ(0.0, 1.0, 0.0);
                    columnLocation = DPoint3d.FromXYZ(ctrlLocationX, ctrlLocationY, ctrlLocationZ);
                    DMatrix3d rotationMatrix = DMatrix3d.Zero;
                    double rad = Math.PI;
                    Angle angle = Angle.FromRadians(rad);
                    rotationMatrix.InitRotation(2, angle);

                    RectangularWedge wedgeOne = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength, DVector3d.Zero, columnLocation, columnDirection, rotationMatrix);
                    ehList.AddRange(wedgeOne.Create3DElements());

                    double diameterOne = (ctrlLength * 0.90);
                    double cylHeight = ctrlHeight / 4.0;

                    if (ctrlWidth < ctrlLength)
                    {
                        diameterOne = (ctrlWidth * 0.90);
                    }

                    columnDirection = DVector3d.FromXYZ(0.0, 0.0, -1.0);
                    // The centre is half a ctrlLength beyond the Y=width face.
                    columnLocation = DPoint3d.FromXYZ(ctrlLocationX + (ctrlWidth / 2.0), ctrlLocationY + (ctrlLength / 2.0), ctrlLocationZ);

                    Cylinder cylinderOne = new Cylinder(diameterOne, diameterOne, cylHeight, DVector3d.Zero, columnLocation, columnDirection, 0.0);
                    ehList.AddRange(cylinderOne.Create3DElements());

                    columnDirection = DVector3d.FromXYZ(0.0, 0.0, -1.0);
                    columnLocation.Z = columnLocation.Z - cylHeight;
                    double ellipticMajorLength = ctrlHeight / 4.0;
                    Angle rotation = Angle.FromDegrees(180.0);

                    Elliptical ellipticalRotatedBase = new Elliptical(ellipticMajorLength, diameterOne / 2.0, diameterOne / 2.0, rotation, columnLocation, columnDirection);
                    ehList.AddRange(ellipticalRotatedBase.Create3DElements());
                }
                else if (ctrlConnectionSide.Equals("FRONT"))
                {
                    // On FRONT, X runs from 0, and the anchor is the far edge of the box.
                    double ctrlLocationX = ctrlSideOffset + ctrlWidth;
                    double ctrlLocationY = 0.0;
                    double ctrlLocationZ = height - ctrlTopOffset - ctrlHeight;

                    columnDirection = DVector3d.FromXYZ(0.0, -1.0, 0.0);
                    columnLocation = DPoint3d.FromXYZ(ctrlLocationX, ctrlLocationY, ctrlLocationZ);
                    DMatrix3d rotationMatrix = DMatrix3d.Zero;
                    double rad = Math.PI;
                    Angle angle = Angle.FromRadians(rad);
                    rotationMatrix.InitRotation(2, angle);

                    RectangularWedge wedgeOne = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength, DVector3d.Zero, columnLocation, columnDirection, rotationMatrix);
                    ehList.AddRange(wedgeOne.Create3DElements());

                    double diameterOne = (ctrlLength * 0.90);
                    double cylHeight = ctrlHeight / 4.0;

                    if (ctrlWidth < ctrlLength)
                    {
                        diameterOne = (ctrlWidth * 0.90);
                    }

                    columnDirection = DVector3d.FromXYZ(0.0, 0.0, -1.0);
                    // The centre is half a ctrlLength in front of the Y=0 face.
                    columnLocation = DPoint3d.FromXYZ(ctrlLocationX - (ctrlWidth / 2.0), ctrlLocationY - (ctrlLength / 2.0), ctrlLocationZ);

                    Cylinder cylinderOne = new Cylinder(diameterOne, diameterOne, cylHeight, DVector3d.Zero, columnLocation, columnDirection, 0.0);
                    ehList.AddRange(cylinderOne.Create3DElements());

                    columnDirection = DVector3d.FromXYZ(0.0, 0.0, -1.0);
                    columnLocation.Z = columnLocation.Z - cylHeight;
                    double ellipticMajorLength = ctrlHeight / 4.0;
                    Angle rotation = Angle.FromDegrees(180.0);

                    Elliptical ellipticalRotatedBase = new Elliptical(ellipticMajorLength, diameterOne / 2.0, diameterOne / 2.0, rotation, columnLocation, columnDirection);
                    ehList.AddRange(ellipticalRotatedBase.Create3DElements());
                }
            }
            catch (Exception)
            {
                throw;
            }
            // A TOP or unrecognised control side matches no branch, so no control box is drawn.
            return ehList;
        }

        /// <summary>
        /// Runs Setup first so fields, corrected properties and ports are current, then returns the
        /// drawn geometry.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();

            try
            {
                Setup();
                List<ElementHolder> profileItemList = create3DProfile();
                // create3DProfile always returns a list, so this check only guards the AddRange.
                if (profileItemList != null)
                {
                    ehList.AddRange(profileItemList);
                }

            }
            catch (Exception)
            {
                throw;
            }

            return ehList;
        }

        /// <summary>
        /// PopulatePorts must run before setFittingDefaults, and both must run before the ports are
        /// positioned, because each port's location uses the corrected fields.
        /// </summary>
        public override void Setup()
        {
            PopulatePorts();
            setFittingDefaults();

            // The ports are looked up again by their constructor IDs, so the fields refer to the
            // objects _fluidPorts holds after PopulatePorts.
            inOnePort = BMEndPrepHelper.GetPortByID(_fluidPorts, 1) as FluidPort;
            outPort = BMEndPrepHelper.GetPortByID(_fluidPorts, 2) as FluidPort;
            ovflowPort = BMEndPrepHelper.GetPortByID(_fluidPorts, 3) as FluidPort;
            drainPort = BMEndPrepHelper.GetPortByID(_fluidPorts, 4) as FluidPort;
            elePort = BMEndPrepHelper.GetPortByID(_fluidPorts, 5) as RoundGasPort;

            // Every port gets the same +Z orientation, whatever face it is on.
            DVector3d direction = DVector3d.FromXYZ(0.0, 0.0, 1.0);

            inOnePort.Direction = getConnectDirection(inConnectSide);
            // The port is placed at the outer end of its stub, inLength beyond the face.
            inOnePort.Location = getConnectLocation(inConnectSide, inLength, inSideOffset, inBottomOffset, true);
            inOnePort.Orientation = direction;
            inOnePort.Diameter = inDia;

            // When there is one inlet, inlet two is neither looked up nor updated and keeps its
            // earlier values.
            if (numInlets == 2)
            {
                inTwoPort = BMEndPrepHelper.GetPortByID(_fluidPorts, 6) as FluidPort;
                inTwoPort.Direction = getConnectDirection(inConnectSide);
                inTwoPort.Location = getConnectLocation(inConnectSide, inLength, inTwoSideOffset, inBottomOffset, true);
                inTwoPort.Orientation = direction;
                inTwoPort.Diameter = inDia;
            }

            outPort.Direction = getConnectDirection(outConnectSide);
            outPort.Location = getConnectLocation(outConnectSide, outLength, outSideOffset, outBottomOffset, true);
            outPort.Orientation = direction;
            outPort.Diameter = outDia;

            // The overflow and drain ports point out of the outlet's face, matching how they are
            // drawn.
            ovflowPort.Direction = getConnectDirection(outConnectSide);
            ovflowPort.Location = getConnectLocation(outConnectSide, ovflowLength, ovflowSideOffset, ovflowBottomOffset, true);
            ovflowPort.Orientation = direction;
            ovflowPort.Diameter = ovflowDia;

            drainPort.Direction = getConnectDirection(outConnectSide);
            drainPort.Location = getConnectLocation(outConnectSide, drainLength, drainSideOffset, drainBottomOffset, true);
            drainPort.Orientation = direction;
            drainPort.Diameter = drainDia;

            elePort.Direction = getConnectDirection(eleConnectSide);
            elePort.Location = getConnectLocation(eleConnectSide, eleConnectLength, eleSideOffset, eleBottomOffset, true);
            elePort.Orientation = direction;
            elePort.Diameter = eleDia;
            
            // Setup the placement points of the component.
            _placementPoints.Clear();

            // The list is cleared first so repeated Setup calls do not duplicate points. The base
            // point is the box corner at the origin.
            DPoint3d location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            PlacementPoint pt = new PlacementPoint(location);
            pt.IsPort = false;
            pt.Name = CommonLocalized.BASE_POINT;
            _placementPoints.Add(pt);

            // The survey point is the centre of the X=0 face.
            location = DPoint3d.FromXYZ(0, width / 2.0, height / 2.0);
            pt = new PlacementPoint(location);
            pt.IsPort = false;
            pt.Name = CommonLocalized.SURVEY_POINT;
            _placementPoints.Add(pt);            
            
            // The right point is the bottom corner at X=length, Y=0.
            location = DPoint3d.FromXYZ(length, 0, 0);
            pt = new PlacementPoint(location);
            pt.IsPort = false;
            pt.Name = CommonLocalized.RIGHT_POINT;
            _placementPoints.Add(pt);

        }

    }
}
