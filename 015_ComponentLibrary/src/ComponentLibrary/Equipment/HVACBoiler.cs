/*
 * Models a boiler as a parametric 3D component with seven connections (supply, return, gas inlet,
 * air intake, drain, flue outlet and electric supply), a control box and, for the FIRETUBE type,
 * braces and base rails. The constructor registers the seven ports in _fluidPorts. Setup reads
 * every property through setFittingDefaults, clamps it and writes corrected values back, then
 * places each port at the outer end of its connection stub and rebuilds the placement points.
 * Create3DElements runs Setup and then create3DProfile, which builds the geometry from the same
 * fields, so those fields hold meaningful values only after Setup. A FIRETUBE boiler is a cylinder
 * of diameter width along X; any other type is a cuboid.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.HvacComponents;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// Body frame shared by the helpers and the geometry: X runs from 0 to length, Y from -width/2
    /// to width/2 and Z from -height/2 to height/2, so the survey point at the origin sits at the
    /// centre of the left face.
    /// </summary>
    public class HVACBoiler : HVACBaseEquipment
    {
        #region private members
        /// <summary>
        /// Body extent along X, with the left face at X = 0 and the right face at X = length;
        /// validateBodyLowValues keeps it at or above the converted 10.
        /// </summary>
        private double length;
        /// <summary>
        /// Body extent along Z, centred on Z = 0. For FIRETUBE it is overwritten with width so the
        /// cylinder section is a circle.
        /// </summary>
        private double height;
        /// <summary>
        /// Body extent along Y, centred on Y = 0. For FIRETUBE it is the cylinder diameter, and the
        /// fit checks use it as the limit for LEFT and RIGHT side offsets.
        /// </summary>
        private double width;
        /// <summary>
        /// Only the exact string FIRETUBE changes behaviour (cylindrical body, braces, base rails,
        /// fittings started on the axis); any other value takes the cuboid path. It is read from
        /// BOILER_TYPE in setFittingDefaults and used by getConnectLocation and both validate
        /// helpers, so it must be loaded before they run.
        /// </summary>
        private string boilerType;
        //parameters for inlet gas connection
        private string inGasConnectSide;
        /// <summary>
        /// Gas inlet diameter, raised to at least the converted 0.1 before use. The matching side
        /// string is one of LEFT, RIGHT, TOP, BACK or FRONT; any other string places the port at
        /// the origin with a zero direction.
        /// </summary>
        private double inGasDia;
        /// <summary>
        /// Bottom offset: measured up from the bottom face for LEFT, RIGHT, BACK and FRONT, but
        /// across Y from the -Y face for TOP, as getConnectLocation shows.
        /// </summary>
        private double inGasBottomOffset;
        /// <summary>
        /// Side offset: measured in from the +Y face for LEFT and RIGHT, along X from the left face
        /// for TOP and FRONT, and back from the right face for BACK.
        /// </summary>
        private double inGasSideOffset;
        /// <summary>
        /// Stub length, fixed at the converted 4 in setFittingDefaults rather than read from a
        /// property; each port sits this far out from the body face.
        /// </summary>
        private double inGasConnectLength;

        //parameters for inlet intake air connection
        private string inAirConnectSide;
        /// <summary>
        /// Air intake diameter, offsets and stub length, clamped and placed exactly like the gas
        /// inlet values.
        /// </summary>
        private double inAirDia;
        private double inAirBottomOffset;
        private double inAirSideOffset;
        private double inAirConnectLength;

        //parameters for supply connection
        private int numSupplies;
        private string supConnectSide;
        /// <summary>
        /// Supply diameter, offsets and stub length, following the same conventions as the gas
        /// inlet.
        /// </summary>
        private double supDia;
        private double supBottomOffset;
        private double supSideOffset;
        private double supConnectLength;

        //parameters for return connection
        private int numReturns;
        private string retConnectSide;
        /// <summary>
        /// Return connection values, following the same conventions as the gas inlet.
        /// </summary>
        private double retDia;
        private double retBottomOffset;
        private double retSideOffset;
        private double retConnectLength;
        /// <summary>
        /// Drain connection values; they go through validateProperties and getConnectLocation like
        /// the other round connections.
        /// </summary>
        private string drainConnectSide;
        private double drainDia;
        private double drainBottomOffset;
        private double drainSideOffset;
        private double drainConnectLength;

        //parameters for flue connection
        private string flueConnectSide;
        /// <summary>
        /// Flue outlet values; its port is a RoundGasPort and is the only port whose orientation is
        /// set to +Y in Setup.
        /// </summary>
        private double flueDia;
        private double flueBottomOffset;
        private double flueSideOffset;
        private double flueConnectLength;

        //parameters for electric connection
        private string eleConnectSide;
        /// <summary>
        /// The electric supply is modelled as a round stub with a diameter and a RoundGasPort, the
        /// same way as the flue and air intake.
        /// </summary>
        private double eleDia;
        private double eleBottomOffset;
        private double eleSideOffset;
        private double eleConnectLength;

        //parameters for control box
        private string ctrlConnectSide;
        /// <summary>
        /// Control box size: ctrlWidth and ctrlHeight span the face of the wedge on the body, and
        /// ctrlLength is passed as its third dimension. Width and height fall back to one eighth of
        /// the body width and height when they do not fit.
        /// </summary>
        private double ctrlWidth;
        private double ctrlHeight;
        private double ctrlLength;
        /// <summary>
        /// Control box offsets, measured down from the top and in from a side edge;
        /// validateBoxProperties turns negative values positive.
        /// </summary>
        private double ctrlTopOffset;
        private double ctrlSideOffset;

        //parameters for base 
        private double baseOutside;
        /// <summary>
        /// baseOutside and baseInside are the outer and inner spans across Y of the two base rails;
        /// baseWidth is derived from them in setFittingDefaults as the width of one rail.
        /// </summary>
        private double baseInside;
        /// <summary>
        /// Gap from the body bottom down to the rail tops. It may be negative, letting the rails
        /// rise under the curve of a cylindrical body.
        /// </summary>
        private double baseToBottom;
        private double baseWidth;
        private double baseHeight;
        private double baseLength;

        /// <summary>
        /// Port objects created in the constructor and rebound by ID in Setup; the three
        /// RoundGasPort instances carry a plain end preparation of zero length and size.
        /// </summary>
        private RoundGasPort airInPort;
        private RoundGasPort fluePort;
        private RoundGasPort elePort;
        private FluidPort supplyPort;
        private FluidPort returnPort;
        private FluidPort gasInPort;
        private FluidPort drainPort;
        #endregion

        #region constructor
        /// <summary>
        /// Setup looks the ports up by these IDs and casts them to FluidPort or RoundGasPort, so an
        /// ID or type changed here must be changed there as well.
        /// </summary>
        public HVACBoiler():base()
        {
            //add ports
            supplyPort = new FluidPort();
            supplyPort.ID = 1;
            supplyPort.Name = "SUPPLY_PORT";
            
            returnPort = new FluidPort();
            returnPort.ID = 2;
            returnPort.Name = "RETURN_PORT";
            
            gasInPort = new FluidPort();
            gasInPort.ID = 3;
            gasInPort.Name = "GAS_INLET_PORT";
            
            // Air intake, flue and electric ports use RoundGasPort with HVAC_PLAIN_END, zero
            // end-preparation length and size, and isFixedEndprep set.
            airInPort = new RoundGasPort();
            airInPort.ID = 4;
            airInPort.Name = "AIR_INTAKE_PORT";
            airInPort.EndPreparation = "HVAC_PLAIN_END";
            airInPort.EndPreparationLength = 0d;
            airInPort.EndPreparationSize = 0d;
            airInPort.isFixedEndprep = true;

            drainPort = new FluidPort();
            drainPort.ID = 5;
            drainPort.Name = "DRAIN_OUTLET_PORT";
            
            fluePort = new RoundGasPort();
            fluePort.ID = 6;
            fluePort.Name = "FLUE_OUTLET_PORT";
            fluePort.EndPreparation = "HVAC_PLAIN_END";
            fluePort.EndPreparationLength = 0d;
            fluePort.EndPreparationSize = 0d;
            fluePort.isFixedEndprep = true;
           
            elePort = new RoundGasPort();
            elePort.ID = 7;
            elePort.Name = "ELECTRIC_SUPPLY_PORT";
            elePort.EndPreparation = "HVAC_PLAIN_END";
            elePort.EndPreparationLength = 0d;
            elePort.EndPreparationSize = 0d;
            elePort.isFixedEndprep = true;

            // Registered in the inherited _fluidPorts list in ID order; Setup reads them back from
            // this list by ID.
            _fluidPorts.Add(supplyPort);
            _fluidPorts.Add(returnPort);
            _fluidPorts.Add(gasInPort);
            _fluidPorts.Add(airInPort);
            _fluidPorts.Add(drainPort);
            _fluidPorts.Add(fluePort);
            _fluidPorts.Add(elePort);
        }
        #endregion

        #region helpers
        /// <summary>
        /// gets the location of the connection on the boiler
        /// </summary>
        private DPoint3d getConnectLocation(string side, double connectLength, double sideOffset, double bottomOffset, bool isPortLocation)
        {
            // Returns the origin when side matches none of the five names. With isPortLocation
            // true the result is the outer end of the stub, where the port sits; with false it is
            // the point where create3DProfile starts the fitting, which differs by side and by
            // boiler type.
            DPoint3d location = DPoint3d.Zero;
            if (side.Equals("LEFT"))
            {
                // LEFT face at X = 0. The side offset counts down from the +Y edge and the bottom
                // offset up from the bottom. Example: width 20, height 10, side 5, bottom 3 and
                // stub 4 give the port at (-4, 5, -2).
                location = DPoint3d.FromXYZ(0d, (width / 2d) - sideOffset, -(height / 2d) + bottomOffset);
                // For a box boiler the geometry point is also moved out by the stub length, so for
                // LEFT it matches the port point. A FIRETUBE LEFT geometry point stays on the face
                // at X = 0, where create3DProfile draws a separate Cylinder outward.
                if (isPortLocation)
                    location.X -= connectLength;
                else if(!boilerType.Equals("FIRETUBE"))
                    location.X -= connectLength;
            }
            else if (side.Equals("RIGHT"))
            {
                // RIGHT face at X = length. Only the port point is pushed out by the stub length;
                // the geometry point stays on the face.
                location = DPoint3d.FromXYZ(length, (width / 2d) - sideOffset, -(height / 2d) + bottomOffset);
                if (isPortLocation)
                    location.X += connectLength;
            }
            else if (side.Equals("TOP"))
            {
                // TOP face at Z = height/2. Here the side offset runs along X from the left face
                // and the bottom offset along Y from the -Y face.
                location = DPoint3d.FromXYZ(sideOffset, -(width / 2d) + bottomOffset, height / 2d);
                if(isPortLocation)
                    location.Z += connectLength;
                // A cylinder has no flat top, so FIRETUBE moves Y onto the axis, and the geometry
                // point drops to Z = 0 so the fitting starts on the axis. create3DProfile adds
                // width/2 to that fitting's length to cover the extra run.
                if (boilerType.Equals("FIRETUBE"))
                {
                    location.Y = 0;
                    if(!isPortLocation)
                        location.Z = 0;
                }
            }
            else if (side.Equals("BACK"))
            {
                // BACK face at Y = width/2. The side offset counts back from the right face, so
                // side 5 on a body of length 30 puts X at 25.
                location = DPoint3d.FromXYZ(length - sideOffset, width / 2d, -(height / 2d) + bottomOffset);
                if (isPortLocation)
                    location.Y += connectLength;
                // FIRETUBE centres BACK and FRONT connections at Z = 0, ignoring the bottom
                // offset, and starts the geometry point on the axis at Y = 0.
                if (boilerType.Equals("FIRETUBE"))
                {
                    location.Z = 0;
                    if (!isPortLocation)
                        location.Y = 0;
                }
            }
            else if (side.Equals("FRONT"))
            {
                // FRONT face at Y = -width/2, with the side offset measured from the left face, as
                // for TOP.
                location = DPoint3d.FromXYZ(sideOffset, -width / 2, -(height / 2d) + bottomOffset);
                if (isPortLocation)
                    location.Y -= connectLength;
                if (boilerType.Equals("FIRETUBE"))
                {
                    location.Z = 0;
                    if (!isPortLocation)
                        location.Y = 0;
                }
            }
            return location;
        }

        /// <summary>
        /// gets the orientation of the connection on the boiler
        /// </summary>
        /// <param name="side"></param>
        /// <returns></returns>
        private DVector3d getConnectDirection(string side)
        {
            // Returns the outward unit normal of the named face. It serves as the port direction
            // in Setup and as the fitting axis in create3DProfile; an unknown side yields the zero
            // vector.
            DVector3d direction = DVector3d.Zero;
            if (side.Equals("LEFT"))
            {
                direction = DVector3d.FromXYZ(-1d, 0d, 0d);
            }
            else if (side.Equals("RIGHT"))
            {
                direction = DVector3d.FromXYZ(1d, 0d, 0d);
            }
            else if (side.Equals("TOP"))
            {
                direction = DVector3d.FromXYZ(0d, 0d, 1d);
            }
            else if (side.Equals("BACK"))
            {
                direction = DVector3d.FromXYZ(0, 1d, 0d);
            }
            else if (side.Equals("FRONT"))
            {
                direction = DVector3d.FromXYZ(0d, -1d, 0d);
            }
            return direction;
        }
        /// <summary>
        /// validates the value for length, height, width against a minimum value
        /// </summary>
        private void validateBodyLowValues(double dLowValue)
        {
            // Each dimension below the minimum is raised to it and written back with
            // SetPropertyAsDouble, so the stored property matches what is drawn; values at or
            // above the minimum are left alone.
            if (width < dLowValue)
            {
                width = dLowValue;
                SetPropertyAsDouble("WIDTH", width, true);
            }
            if (height < dLowValue)
            {
                height = dLowValue;
                SetPropertyAsDouble("HEIGHT", height, true);
            }
            if (length < dLowValue)
            {
                length = dLowValue;
                SetPropertyAsDouble("LENGTH", length, true);
            }
        }

        /// <summary>
        /// validates the values for the various parameters to check whether connections fit on the boiler
        /// the caller is responsible for setting the values on the FlitPropertiesCollection
        /// </summary>
        /// <param name="sideOffset"></param>
        /// <param name="bottomOffset"></param>
        /// <param name="diameter"></param>
        /// <param name="connectSide"></param>
        private bool validateProperties(ref double sideOffset, ref double bottomOffset, 
            double diameter, string connectSide)
        {
            // The flag is the return value, and setFittingDefaults persists both offsets only when
            // it is true. The diameter is never changed here. The margins of the converted 0.001
            // or 0.01 keep a clamped stub just inside a limit rather than on it.
            bool isPropSet = false;
            if (boilerType.Equals("FIRETUBE"))
            {
                // On a FIRETUBE end face the offsets are first kept within [d/2, width - d/2] and
                // [d/2, height - d/2], and then tested against the circle.
                if (connectSide.Equals("LEFT") || connectSide.Equals("RIGHT"))
                {
                    // In offset coordinates the end face is a circle of this radius centred at
                    // (radius, radius), because height equals width for FIRETUBE.
                    double radius = width / 2;
                    // Example: with diameter 4, a side offset of 1 is below 2, so it becomes 2
                    // plus the converted 0.001. The else branch caps the offset on the far side in
                    // the same way.
                    if (sideOffset < diameter / 2)
                    {
                        sideOffset = (diameter / 2) + HvacUtil.ConvertValue(0.001);
                        isPropSet = true;
                    }
                    else if (sideOffset > width - (diameter / 2))
                    {
                        sideOffset = width - (diameter / 2) - HvacUtil.ConvertValue(0.001);
                        isPropSet = true;
                    }
                    if (bottomOffset < diameter / 2)
                    {
                        bottomOffset = (diameter / 2) + HvacUtil.ConvertValue(0.001);
                        isPropSet = true;
                    }
                    else if (bottomOffset > height - (diameter / 2))
                    {
                        bottomOffset = height - (diameter / 2) - HvacUtil.ConvertValue(0.001);
                        isPropSet = true;
                    }

                    // sideSquare and bottomSquare measure how far each offset lies from the circle
                    // centre; dist combines them and is rounded to two decimals before the
                    // comparison.
                    double connectRadius = diameter / 2;
                    double sideSquare, bottomSquare;
                    if (sideOffset < radius)
                        sideSquare = Math.Pow(radius - sideOffset, 2);
                    else if (sideOffset > radius)
                        sideSquare = Math.Pow(sideOffset - radius, 2);
                    else
                        sideSquare = radius;
                    if (bottomOffset < radius)
                        bottomSquare = Math.Pow(radius - bottomOffset, 2);
                    else if (bottomOffset > radius)
                        bottomSquare = Math.Pow(bottomOffset - radius, 2);
                    else
                        bottomSquare = radius;
                    // Example: width 20 (radius 10) with both offsets at 2 gives sqrt(64 + 64) =
                    // 11.31, which is beyond 10, so the offsets are moved below.
                    double dist = Math.Round(Math.Sqrt(sideSquare + bottomSquare), 2);
                    // When the stub centre lies outside the circle, each off-centre offset is
                    // replaced by radius minus or plus Math.Sin(45) or Math.Cos(45) times radius,
                    // moved toward the centre by the stub radius and margin, and rounded to two
                    // decimals. An offset exactly on the centre line is left unchanged.
                    if (dist > radius)
                    {
                        if (sideOffset < radius)//y negative
                        {
                            sideOffset = Math.Round(radius - (Math.Sin(45) * radius) + connectRadius + HvacUtil.ConvertValue(0.001), 2);
                            isPropSet = true;
                        }
                        else if (sideOffset > radius)//y positive
                        {
                            sideOffset = Math.Round(radius + (Math.Sin(45) * radius) - connectRadius - HvacUtil.ConvertValue(0.001), 2);
                            isPropSet = true;
                        }
                        if (bottomOffset < radius)//z negative
                        {
                            bottomOffset = Math.Round(radius - (Math.Cos(45) * radius) + connectRadius + HvacUtil.ConvertValue(0.001), 2);
                            isPropSet = true;
                        }
                        else if (bottomOffset > radius)//z positive
                        {
                            bottomOffset = Math.Round(radius + (Math.Cos(45) * radius) - connectRadius - HvacUtil.ConvertValue(0.001), 2);
                            isPropSet = true;
                        }
                    }
                }
                else if (connectSide.Equals("TOP"))
                {
                    // On a FIRETUBE top, only sideOffset > length + d/2 is caught, and it resets
                    // the offset to d/2 plus the converted 0.01. The bottom offset needs no check
                    // because getConnectLocation moves TOP onto the axis. BACK and FRONT on a
                    // cylinder get no check here.
                    double sideBottom = length - sideOffset + (diameter / 2);
                    if (sideBottom < 0)
                    {
                        sideOffset = (diameter / 2) + HvacUtil.ConvertValue(0.01);
                        isPropSet = true;
                    }
                }
            }
            else
            {
                // Box body, LEFT or RIGHT: an offset at or past the face size restarts at d/2 plus
                // the converted 0.01.
                if (connectSide.Equals("LEFT") || connectSide.Equals("RIGHT"))
                {
                    if (sideOffset >= width)
                    {
                        sideOffset = (diameter / 2) + HvacUtil.ConvertValue(0.01);
                    }
                    else
                    {
                        double sideBottom = width - sideOffset + (diameter / 2);
                        if (sideBottom < 0)
                        {
                            sideOffset = (diameter / 2) + HvacUtil.ConvertValue(0.01);
                        }
                    }
                    if (bottomOffset >= height)
                    {
                        bottomOffset = (diameter / 2) + HvacUtil.ConvertValue(0.01);
                    }
                    else
                    {
                        double bottomBottom = height - bottomOffset + (diameter / 2);
                        if (bottomBottom < 0)
                        {
                            bottomOffset = (diameter / 2) + HvacUtil.ConvertValue(0.01);
                        }
                    }
                }
                else if (connectSide.Equals("TOP") || connectSide.Equals("BACK")
                    || connectSide.Equals("FRONT"))
                {
                    // Box body, TOP, BACK or FRONT: the side offset runs along the length, so the
                    // stub's extent sideOffset ± d/2 is kept within [0, length]. Example: length
                    // 30, diameter 4 and offset 29 give sideTop 31, so the offset becomes 28 minus
                    // the converted 0.01.
                    if (sideOffset >= length)
                    {
                        sideOffset = length - (diameter / 2) + HvacUtil.ConvertValue(0.01);
                        isPropSet = true;
                    }
                    else
                    {
                        double sideBottom = length - sideOffset + (diameter / 2);
                        if (sideBottom < 0)
                        {
                            sideOffset = (diameter / 2) + HvacUtil.ConvertValue(0.01);
                            isPropSet = true;
                        }
                        double sideTop = sideOffset + (diameter / 2);
                        double sideBottomF = sideOffset - (diameter / 2);
                        if (sideTop > length)
                        {
                            sideOffset = length - (diameter / 2) - HvacUtil.ConvertValue(0.01);
                            isPropSet = true;
                        }
                        // The low-side test runs last, so a stub wider than the length ends at d/2
                        // plus the margin.
                        if (sideBottomF < 0)
                        {
                            sideOffset = (diameter / 2) + HvacUtil.ConvertValue(0.01);
                            isPropSet = true;
                        }
                    }
                    // The bottom offset runs across the face: along Y with width as the limit for
                    // TOP, and along Z with height as the limit for BACK and FRONT, matching
                    // getConnectLocation.
                    double boltm = width;
                    if (connectSide.Equals("BACK") || connectSide.Equals("FRONT"))
                        boltm = height;
                    if (bottomOffset >= boltm)
                    {
                        bottomOffset = boltm - (diameter / 2) - HvacUtil.ConvertValue(0.01);
                        isPropSet = true;
                    }
                    else
                    {
                        // Keeps bottomOffset ± d/2 within [0, limit]. Example: limit 10, diameter
                        // 4 and offset 9 give bottomTop 11, so the offset becomes 8 minus the
                        // converted 0.01.
                        double bottomTop = bottomOffset + (diameter / 2);
                        double bottomBottom = bottomOffset - (diameter / 2);
                        if (bottomTop > boltm)
                        {
                            bottomOffset = boltm - (diameter / 2) - HvacUtil.ConvertValue(0.01);
                            isPropSet = true;
                        }
                        if (bottomBottom < 0)
                        {
                            bottomOffset = (diameter / 2) + HvacUtil.ConvertValue(0.001);
                            isPropSet = true;
                        }
                    }
                }
            }

            return isPropSet;
        }

        /// <summary>
        /// validates the values for the various parameters to check whether wedge fit on the boiler
        /// the caller is responsible for setting the values on the FlitPropertiesCollection
        /// </summary>
        /// <param name="sideOffset"></param>
        /// <param name="topOffset"></param>
        /// <param name="boxWidth"></param>
        /// <param name="boxHeight"></param>
        /// <param name="connectSide"></param>
        private bool validateBoxProperties(ref double sideOffset, ref double topOffset, ref double boxWidth, 
            ref double boxHeight, string connectSide)
        {
            // Works like validateProperties, but for the rectangular control box, with the
            // converted 1.0 as margin. All four values are ref so the caller can persist them when
            // the returned flag is true.
            bool isPorpSet = false;
            // Compares the box diagonal with the face diagonal, or with the diameter for FIRETUBE.
            // A box that fails is reset to one eighth of the body width and height. Example: body
            // 20 by 10 and box 18 by 9 give 20.1 against 22.4, so the box keeps its size.
            double boxDia = Math.Sqrt(Math.Pow(boxWidth, 2) + Math.Pow(boxHeight, 2));
            double boltDia = Math.Sqrt(Math.Pow(width, 2) + Math.Pow(height, 2));
            if (boilerType.Equals("FIRETUBE"))
                boltDia = width;
            if (boxDia > boltDia)
            {
                boxWidth = width * 0.125;
                boxHeight = height * 0.125;
                isPorpSet = true;
            }
            // Each box dimension that is non-positive or not smaller than the body is replaced
            // separately, even after the diagonal check has passed.
            if (boxWidth <= 0 || boxWidth >= width)
            {
                boxWidth = width * 0.125;
                isPorpSet = true;
            }
            if (boxHeight <= 0 || boxHeight >= height)
            {
                boxHeight = height * 0.125;
                isPorpSet = true;
            }
            // Negative offsets are mirrored to positive rather than reset.
            if (sideOffset < 0)
            {
                sideOffset = Math.Abs(sideOffset);
                isPorpSet = true;
            }
            if (topOffset < 0)
            {
                topOffset = Math.Abs(topOffset);
                isPorpSet = true;
            }

            if (boilerType.Equals("FIRETUBE"))
            {
                // On a cylinder end face, offsets at or beyond the face size are first reset so
                // the box ends the converted 1.0 inside the far edge. The box corners are then
                // tested against the circle.
                if (connectSide.Equals("LEFT") || connectSide.Equals("RIGHT"))
                {
                    if (sideOffset >= width)
                    {
                        sideOffset = width - boxWidth - HvacUtil.ConvertValue(1.0);
                        isPorpSet = true;
                    }
                    if (topOffset >= height)
                    {
                        topOffset = height - boxHeight - HvacUtil.ConvertValue(1.0);
                        isPorpSet = true;
                    }


                    // The four corners of the box on the end plane, in order: lower near, upper
                    // near, upper far, lower far. The near edge lies sideOffset in from -Y for
                    // RIGHT and from +Y for LEFT, and the upper edge lies topOffset below the top.
                    DPoint3d[] wedgePoints = new DPoint3d[4];
                    // centerOfBolt is the point on the cylinder axis in the same end plane, at X =
                    // 0 for LEFT or X = length for RIGHT.
                    DPoint3d centerOfBolt = DPoint3d.Zero;
                    double xPoint = 0;
                    if (connectSide.Equals("RIGHT"))
                        xPoint = length;
                    centerOfBolt.X = xPoint;

                    if (connectSide.Equals("RIGHT"))
                    {
                        wedgePoints[0] = DPoint3d.FromXYZ(xPoint, (-width / 2) + sideOffset, (height / 2) - topOffset - boxHeight);
                        wedgePoints[1] = DPoint3d.FromXYZ(xPoint, wedgePoints[0].Y, (height / 2) - topOffset);
                        wedgePoints[2] = DPoint3d.FromXYZ(xPoint, (-width / 2) + sideOffset + boxWidth, wedgePoints[1].Z);
                        wedgePoints[3] = DPoint3d.FromXYZ(xPoint, wedgePoints[2].Y, wedgePoints[0].Z);
                    }
                    else if (connectSide.Equals("LEFT"))
                    {
                        wedgePoints[0] = DPoint3d.FromXYZ(xPoint, (width / 2) - sideOffset, (height / 2) - topOffset - boxHeight);
                        wedgePoints[1] = DPoint3d.FromXYZ(xPoint, wedgePoints[0].Y, (height / 2) - topOffset);
                        wedgePoints[2] = DPoint3d.FromXYZ(xPoint, (width / 2) - sideOffset - boxWidth, wedgePoints[1].Z);
                        wedgePoints[3] = DPoint3d.FromXYZ(xPoint, wedgePoints[2].Y, wedgePoints[0].Z);
                    }

                    // Each corner farther from the axis than radius minus the converted 1.0 is
                    // moved toward the axis by the excess, and the offsets are recomputed so they
                    // again describe the upper near corner. The corners are computed once before
                    // the loop, so when several are out of range the last one processed sets the
                    // offsets.
                    for (int index = 0; index < wedgePoints.Length; index++)
                    {
                        // Distance and limit are both rounded to three decimals before the
                        // comparison.
                        double dist = Math.Round(centerOfBolt.Distance(ref wedgePoints[index]), 3);
                        double inLimitCheck = Math.Round((width / 2) - HvacUtil.ConvertValue(1.0), 3);

                        if (dist > inLimitCheck)
                        {
                            // Unit vector from the corner toward the axis; scaled by the excess,
                            // it puts the corner on the limit circle. Example: with a limit of 9,
                            // a corner at distance 10.5 moves 1.5 toward the axis.
                            DVector3d vector = DVector3d.FromXYZ(wedgePoints[index].X - centerOfBolt.X, wedgePoints[index].Y - centerOfBolt.Y, wedgePoints[index].Z - centerOfBolt.Z);
                            vector.NormalizeInPlace();
                            vector.NegateInPlace();
                            DPoint3d scaledPoint;
                            scaledPoint = new DPoint3d();
                            scaledPoint.Init(ref wedgePoints[index]);

                            double lengthToScale = dist - inLimitCheck;
                            vector.ScaleInPlace(lengthToScale);
                            scaledPoint.AddInPlace(ref vector);
                            //for ports 2 and 3 the y of the point gets effected
                            if (connectSide.Equals("RIGHT"))
                            {
                                // Far corners (index 2 and 3) are shifted back by boxWidth so the
                                // Y used for the side offset is the near edge.
                                if (index > 1)
                                    scaledPoint.Y = scaledPoint.Y - boxWidth;
                                sideOffset = Math.Abs((-width / 2) - (scaledPoint.Y));
                            }
                            else if (connectSide.Equals("LEFT"))
                            {
                                if (index > 1)
                                    scaledPoint.Y = scaledPoint.Y + boxWidth;
                                sideOffset = Math.Abs((width / 2) - (scaledPoint.Y));
                            }
                            // Lower corners (index 0 and 3) are lifted by boxHeight so the Z used
                            // for the top offset is the upper edge.
                            if (index == 0 || index == 3)
                                scaledPoint.Z = scaledPoint.Z + boxHeight;
                            topOffset = Math.Abs((height / 2) - (scaledPoint.Z));

                            // Offsets are rounded to three decimals and the flag is set so the
                            // caller stores them.
                            sideOffset = Math.Round(sideOffset, 3);
                            topOffset = Math.Round(topOffset, 3);
                            isPorpSet = true;
                        }
                    }
                }
                else if (connectSide.Equals("TOP") || connectSide.Equals("BACK")
                    || connectSide.Equals("FRONT"))
                {
                    // On a cylinder the TOP, BACK and FRONT checks match the box rules. The box
                    // must end within the length along X and within the width (TOP) or height
                    // (BACK, FRONT) across the face; otherwise it is pulled back to end the
                    // converted 1.0 inside.
                    if (sideOffset >= length)
                    {
                        sideOffset = length - boxWidth - HvacUtil.ConvertValue(1.0);
                        isPorpSet = true;
                    }
                    else
                    {
                        // sideBottom is the room left beyond the box's far edge; a negative value
                        // means the box overruns the end.
                        double sideBottom = length - sideOffset - boxWidth;
                        if (sideBottom < 0)
                        {
                            sideOffset = length - boxWidth - HvacUtil.ConvertValue(1.0);
                            isPorpSet = true;
                        }
                    }
                    // Cross-face limit: width for TOP, height for BACK and FRONT, the same choice
                    // validateProperties makes.
                    double boltm = width;
                    if (connectSide.Equals("BACK") || connectSide.Equals("FRONT"))
                        boltm = height;
                    if (topOffset >= boltm)
                    {
                        topOffset = boltm - boxHeight - HvacUtil.ConvertValue(1.0);
                        isPorpSet = true;
                    }
                    else
                    {
                        double bottomBottom = boltm - topOffset - boxHeight;
                        if (bottomBottom < 0)
                        {
                            topOffset = boltm - boxHeight - HvacUtil.ConvertValue(1.0);
                            isPorpSet = true;
                        }
                    }
                }
            }
            else
            {
                // Box body, LEFT and RIGHT: the same fit rules, with width as the limit for the
                // side offset and height for the top offset.
                if (connectSide.Equals("LEFT") || connectSide.Equals("RIGHT"))
                {
                    if (sideOffset >= width)
                    {
                        sideOffset = width - boxWidth - HvacUtil.ConvertValue(1.0);
                        isPorpSet = true;
                    }
                    else
                    {
                        // Example: width 20, box width 4 and offset 18 leave -2, so the offset
                        // becomes 16 minus the converted 1.0.
                        double sideBottom = width - sideOffset - boxWidth;
                        if (sideBottom < 0)
                        {
                            sideOffset = width - boxWidth - HvacUtil.ConvertValue(1.0);
                            isPorpSet = true;
                        }
                    }
                    if (topOffset >= height)
                    {
                        topOffset = height - boxHeight - HvacUtil.ConvertValue(1.0);
                        isPorpSet = true;
                    }
                    else
                    {
                        double bottomBottom = height - topOffset - boxHeight;
                        if (bottomBottom < 0)
                        {
                            topOffset = height - boxHeight - HvacUtil.ConvertValue(1.0);
                            isPorpSet = true;
                        }
                    }
                }
                else if (connectSide.Equals("TOP") || connectSide.Equals("BACK")
                    || connectSide.Equals("FRONT"))
                {
                    // Box body, TOP, BACK and FRONT: identical to the FIRETUBE rules for these
                    // sides.
                    if (sideOffset >= length)
                    {
                        sideOffset = length - boxWidth - HvacUtil.ConvertValue(1.0);
                        isPorpSet = true;
                    }
                    else
                    {
                        double sideBottom = length - sideOffset - boxWidth;
                        if (sideBottom < 0)
                        {
                            sideOffset = length - boxWidth - HvacUtil.ConvertValue(1.0);
                            isPorpSet = true;
                        }
                    }
                    double boltm = width;
                    if (connectSide.Equals("BACK") || connectSide.Equals("FRONT"))
                        boltm = height;
                    if (topOffset >= boltm)
                    {
                        topOffset = boltm - boxHeight - HvacUtil.ConvertValue(1.0);
                        isPorpSet = true;
                    }
                    else
                    {
                        double bottomBottom = boltm - topOffset - boxHeight;
                        if (bottomBottom < 0)
                        {
                            topOffset = boltm - boxHeight - HvacUtil.ConvertValue(1.0);
                            isPorpSet = true;
                        }
                    }
                }
            }
            return isPorpSet;
        }

        /// <summary>
        /// validates and sets default values for the properties if necessary
        /// </summary>
        private void setFittingDefaults()
        {
            // Order matters: body dimensions and boilerType are loaded first because
            // validateProperties and validateBoxProperties read width, height, length and
            // boilerType from the fields. Every corrected value is written back with
            // SetPropertyAsDouble so the stored properties match the drawn geometry.
            try
            {
                width = GetPropertyAsDouble("WIDTH", true);
                height = GetPropertyAsDouble("HEIGHT", true);
                length = GetPropertyAsDouble("LENGTH", true);
                // The minimum is applied before the FIRETUBE override, so a firetube height is
                // replaced by a width that has already been clamped.
                validateBodyLowValues(HvacUtil.ConvertValue(10));

                boilerType = GetPropertyAsString("BOILER_TYPE", true);
                // A firetube is a circular cylinder, so height follows width and is persisted; the
                // circle tests in validateProperties rely on the two being equal.
                if (boilerType.Equals("FIRETUBE"))
                {
                    height = width;
                    SetPropertyAsDouble("HEIGHT", height, true);
                }

                //Inlet Gas Connection Attributes
                inGasConnectSide = GetPropertyAsString("INLET_GAS_CONNECTION_SIDE", true);
                // Each round connection follows the same steps: read side and diameter, raise the
                // diameter to at least the converted 0.1, read both offsets, fix the stub length,
                // validate, and persist the offsets only if validation reports a change.
                inGasDia = GetPropertyAsDouble("INLET_GAS_DIAMETER", true);
                if (inGasDia < HvacUtil.ConvertValue(0.1))
                {
                    inGasDia = HvacUtil.ConvertValue(0.1);
                    SetPropertyAsDouble("INLET_GAS_DIAMETER", inGasDia, true);
                }
                inGasBottomOffset = GetPropertyAsDouble("INLET_GAS_BOTTOM_OFFSET", true);
                inGasSideOffset = GetPropertyAsDouble("INLET_GAS_SIDE_OFFSET", true);
                // The stub length has no backing property; each connection uses the same converted
                // 4.
                inGasConnectLength = HvacUtil.ConvertValue(4);
                // Offsets are passed by ref, so the fields already hold any clamped values; the
                // Set calls only update the stored properties.
                if (validateProperties(ref inGasSideOffset, ref inGasBottomOffset, inGasDia, inGasConnectSide))
                {
                    SetPropertyAsDouble("INLET_GAS_SIDE_OFFSET", inGasSideOffset, true);
                    SetPropertyAsDouble("INLET_GAS_BOTTOM_OFFSET", inGasBottomOffset, true);
                }

                //Inlet Air Connection Attributes
                inAirConnectSide = GetPropertyAsString("INTAKE_AIR_CONNECTION_SIDE", true);
                inAirDia = GetPropertyAsDouble("INTAKE_AIR_DIAMETER", true);
                if (inAirDia < HvacUtil.ConvertValue(0.1))
                {
                    inAirDia = HvacUtil.ConvertValue(0.1);
                    SetPropertyAsDouble("INTAKE_AIR_DIAMETER", inAirDia, true);
                }
                inAirBottomOffset = GetPropertyAsDouble("INTAKE_AIR_BOTTOM_OFFSET", true);
                inAirSideOffset = GetPropertyAsDouble("INTAKE_AIR_SIDE_OFFSET", true);
                inAirConnectLength = HvacUtil.ConvertValue(4);
                if (validateProperties(ref inAirSideOffset, ref inAirBottomOffset, inAirDia, inAirConnectSide))
                {
                    SetPropertyAsDouble("INTAKE_AIR_SIDE_OFFSET", inAirSideOffset, true);
                    SetPropertyAsDouble("INTAKE_AIR_BOTTOM_OFFSET", inAirBottomOffset, true);
                }

                //Supply Connection Attributes
                numSupplies = GetPropertyAsInt("NUMBER_OF_SUPPLIES", true);
                supConnectSide = GetPropertyAsString("SUPPLY_CONNECTION_SIDE", true);
                supDia = GetPropertyAsDouble("SUPPLY_DIAMETER", true);
                if (supDia < HvacUtil.ConvertValue(0.1))
                {
                    supDia = HvacUtil.ConvertValue(0.1);
                    SetPropertyAsDouble("SUPPLY_DIAMETER", supDia, true);
                }
                supBottomOffset = GetPropertyAsDouble("SUPPLY_BOTTOM_OFFSET", true);
                supSideOffset = GetPropertyAsDouble("SUPPLY_SIDE_OFFSET", true);
                supConnectLength = HvacUtil.ConvertValue(4);
                if (validateProperties(ref supSideOffset, ref supBottomOffset, supDia, supConnectSide))
                {
                    SetPropertyAsDouble("SUPPLY_SIDE_OFFSET", supSideOffset, true);
                    SetPropertyAsDouble("SUPPLY_BOTTOM_OFFSET", supBottomOffset, true);
                }

                //Return Connection Attributes
                numReturns = GetPropertyAsInt("NUMBER_OF_RETURNS", true);
                retConnectSide = GetPropertyAsString("RETURN_CONNECTION_SIDE", true);
                retDia = GetPropertyAsDouble("RETURN_DIAMETER", true);
                if (retDia < HvacUtil.ConvertValue(0.1))
                {
                    retDia = HvacUtil.ConvertValue(0.1);
                    SetPropertyAsDouble("RETURN_DIAMETER", retDia, true);
                }
                retBottomOffset = GetPropertyAsDouble("RETURN_BOTTOM_OFFSET", true);
                retSideOffset = GetPropertyAsDouble("RETURN_SIDE_OFFSET", true);
                retConnectLength = HvacUtil.ConvertValue(4);
                if (validateProperties(ref retSideOffset, ref retBottomOffset, retDia, retConnectSide))
                {
                    SetPropertyAsDouble("RETURN_SIDE_OFFSET", retSideOffset, true);
                    SetPropertyAsDouble("RETURN_BOTTOM_OFFSET", retBottomOffset, true);
                }
                drainConnectSide = GetPropertyAsString("DRAIN_CONNECTION_SIDE", true);
                drainDia = GetPropertyAsDouble("DRAIN_DIAMETER", true);
                if (drainDia < HvacUtil.ConvertValue(0.1))
                {
                    drainDia = HvacUtil.ConvertValue(0.1);
                    SetPropertyAsDouble("DRAIN_DIAMETER", drainDia, true);
                }
                drainBottomOffset = GetPropertyAsDouble("DRAIN_BOTTOM_OFFSET", true);
                drainSideOffset = GetPropertyAsDouble("DRAIN_SIDE_OFFSET", true);
                drainConnectLength = HvacUtil.ConvertValue(4);
                if (validateProperties(ref drainSideOffset, ref drainBottomOffset, drainDia, drainConnectSide))
                {
                    SetPropertyAsDouble("DRAIN_SIDE_OFFSET", drainSideOffset, true);
                    SetPropertyAsDouble("DRAIN_BOTTOM_OFFSET", drainBottomOffset, true);
                }

                //Flue Connection Attributes
                flueConnectSide = GetPropertyAsString("FLUE_OUTLET_CONNECTION_SIDE", true);
                flueDia = GetPropertyAsDouble("FLUE_OUTLET_DIAMETER", true);
                if (flueDia < HvacUtil.ConvertValue(0.1))
                {
                    flueDia = HvacUtil.ConvertValue(0.1);
                    SetPropertyAsDouble("FLUE_OUTLET_DIAMETER", flueDia, true);
                }
                flueBottomOffset = GetPropertyAsDouble("FLUE_OUTLET_BOTTOM_OFFSET", true);
                flueSideOffset = GetPropertyAsDouble("FLUE_OUTLET_SIDE_OFFSET", true);
                flueConnectLength = HvacUtil.ConvertValue(4);
                if (validateProperties(ref flueSideOffset, ref flueBottomOffset, flueDia, flueConnectSide))
                {
                    SetPropertyAsDouble("FLUE_OUTLET_SIDE_OFFSET", flueSideOffset, true);
                    SetPropertyAsDouble("FLUE_OUTLET_BOTTOM_OFFSET", flueBottomOffset, true);
                }

                //Electric Connection Attributes
                eleConnectSide = GetPropertyAsString("ELECTRIC_SUPPLY_CONNECTION_SIDE", true);
                eleDia = GetPropertyAsDouble("ELECTRIC_SUPPLY_DIAMETER", true);
                if (eleDia < HvacUtil.ConvertValue(0.1))
                {
                    eleDia = HvacUtil.ConvertValue(0.1);
                    SetPropertyAsDouble("ELECTRIC_SUPPLY_DIAMETER", eleDia, true);
                }
                eleBottomOffset = GetPropertyAsDouble("ELECTRIC_SUPPLY_BOTTOM_OFFSET", true);
                eleSideOffset = GetPropertyAsDouble("ELECTRIC_SUPPLY_SIDE_OFFSET", true);
                eleConnectLength = HvacUtil.ConvertValue(4);
                if (validateProperties(ref eleSideOffset, ref eleBottomOffset, eleDia, eleConnectSide))
                {
                    SetPropertyAsDouble("ELECTRIC_SUPPLY_SIDE_OFFSET", eleSideOffset, true);
                    SetPropertyAsDouble("ELECTRIC_SUPPLY_BOTTOM_OFFSET", eleBottomOffset, true);
                }

                //Control Connection Attributes
                ctrlConnectSide = GetPropertyAsString("CONTROL_CONNECTION_SIDE", true);
                // Control box values are validated together, and when any value changed all four
                // are written back.
                ctrlWidth = GetPropertyAsDouble("CONTROL_WIDTH", true);
                ctrlHeight = GetPropertyAsDouble("CONTROL_HEIGHT", true);
                ctrlLength = GetPropertyAsDouble("CONTROL_LENGTH", true);
                ctrlTopOffset = GetPropertyAsDouble("CONTROL_TOP_OFFSET", true);
                ctrlSideOffset = GetPropertyAsDouble("CONTROL_SIDE_OFFSET", true);
                if (validateBoxProperties(ref ctrlSideOffset, ref ctrlTopOffset, ref ctrlWidth, ref ctrlHeight, ctrlConnectSide))
                {
                    SetPropertyAsDouble("CONTROL_WIDTH", ctrlWidth, true);
                    SetPropertyAsDouble("CONTROL_HEIGHT", ctrlHeight, true);
                    SetPropertyAsDouble("CONTROL_SIDE_OFFSET", ctrlSideOffset, true);
                    SetPropertyAsDouble("CONTROL_TOP_OFFSET", ctrlTopOffset, true);
                }

                //base dimensions
                baseOutside = GetPropertyAsDouble("BASE_OUTSIDE", true);
                // baseOutside is clamped to [0.3, 2] times width, with the upper check first.
                // Example: width 20 turns 50 into 40 and 4 into 6.
                if (baseOutside > width * 2)
                {
                    baseOutside = width * 2;
                    SetPropertyAsDouble("BASE_OUTSIDE", baseOutside, true);
                }
                if (baseOutside < width * 0.3)
                {
                    baseOutside = width * 0.3;
                    SetPropertyAsDouble("BASE_OUTSIDE", baseOutside, true);
                }
                baseInside = GetPropertyAsDouble("BASE_INSIDE", true);
                // baseInside is kept at one tenth of width or more, then forced below baseOutside
                // by the converted 1 so each rail keeps a positive width.
                if (baseInside < width * 0.1)
                {
                    baseInside = width * 0.1;
                    SetPropertyAsDouble("BASE_INSIDE", baseInside, true);
                }
                if (baseInside >= baseOutside)
                {
                    baseInside = baseOutside - HvacUtil.ConvertValue(1);
                    SetPropertyAsDouble("BASE_INSIDE", baseInside, true);
                }
                // Width of one rail across Y: the span between the inner and outer edges shared by
                // two rails. Example: outside 16 and inside 8 give 4.
                baseWidth = (baseOutside - baseInside) / 2;
                baseHeight = GetPropertyAsDouble("BASE_HEIGHT", true);
                // Zero base height or length is allowed; create3DProfile draws the rails only when
                // both exceed 0.001.
                if (baseHeight < 0)
                {
                    baseHeight = 0;
                    SetPropertyAsDouble("BASE_HEIGHT", baseHeight, true);
                }
                baseLength = GetPropertyAsDouble("BASE_LENGTH", true);
                if (baseLength < 0)
                {
                    baseLength = 0;
                    SetPropertyAsDouble("BASE_LENGTH", baseLength, true);
                }

                baseToBottom = GetPropertyAsDouble("BASE_TO_BOTTOM", true);
                // theta is the angle from the vertical, at the body centre, to where the inner
                // rail edge at Y = baseInside/2 meets the circle of radius height/2. minTop is the
                // gap that keeps the converted 1 of clearance from the body there. Example: height
                // 20 and inside 12 give sin 0.6 and cos 0.8, so minTop is 8 - 10 plus the
                // converted 1.
                double theta = Math.Asin((baseInside * 0.5) / (height * .5));
                double minTop = ((height * 0.5) * Math.Cos(theta)) - (height * 0.5) + HvacUtil.ConvertValue(1);// 1 mm distance between body and base
                // The clamp runs for both boiler types, and the stored value is rounded to two
                // decimals.
                if (baseToBottom < minTop)
                {
                    baseToBottom = Math.Round(minTop, 2);
                    SetPropertyAsDouble("BASE_TO_BOTTOM", baseToBottom, true);
                }
            }
            catch (Exception)
            {
                // The catch only rethrows, so errors reach the caller with their original stack.
                throw;
            }
        }

        /// <summary>
        /// Function will call the CylinderComponent elements and returns the list of created elements
        /// All parameter retrieval must occur in SetUp
        /// </summary>
        /// <returns></returns>
        private List<ElementHolder> create3DProfile()
        {
            // Only fields filled by setFittingDefaults are used; no properties are read here. The
            // list holds the body with its fittings, any standalone stubs, braces, base rails and
            // the control box.
            List<ElementHolder> elements = new List<ElementHolder>();
            try
            {
                // localOrigin carries a direction vector and localTranslation a point; both are
                // reassigned for each connection and passed to the component constructors.
                DVector3d localOrigin = DVector3d.Zero;
                DPoint3d localTranslation = DPoint3d.Zero;
                double localRotationAngle = Angle.DegreesToRadians(0);
                // FIRETUBE path: round connections on TOP, BACK, FRONT and RIGHT are added to the
                // cylinder as intersecting fittings, while a LEFT connection becomes a standalone
                // Cylinder.
                if (boilerType.Equals("FIRETUBE"))
                {
                    // Main cylinder of diameter width and length along X. Its elements are
                    // collected only after all fittings have been added, so any new fitting must
                    // be added before that call.
                    CylinderFittingsIntersection fittingComponentMain = new CylinderFittingsIntersection(width, width, length,
                                                    DVector3d.Zero, localRotationAngle, localTranslation,
                                                    localOrigin, 0D);

                    //supply
                    localOrigin = getConnectDirection(supConnectSide);
                    // Geometry point (isPortLocation false): on the left face for LEFT, on the
                    // right face for RIGHT, and on the axis for TOP, BACK and FRONT.
                    localTranslation = getConnectLocation(supConnectSide, supConnectLength, supSideOffset, supBottomOffset, false);
                    // A LEFT stub is drawn as its own Cylinder of stub length, starting on the
                    // left face.
                    if (supConnectSide.Equals("LEFT"))
                    {
                        Cylinder cylinderSupplyFitting = new Cylinder(supDia, supDia, supConnectLength,
                                                                    DVector3d.Zero, localTranslation,
                                    localOrigin, 0D);
                        elements.AddRange(cylinderSupplyFitting.Create3DElements());
                    }
                    else
                    {
                        // This local length hides the body length field within the block. Fittings
                        // that start on the axis get width/2 extra so they pass through the shell
                        // and still project by the stub length; example: width 20 and stub 4 give
                        // 14. TOP and FRONT turn -90 degrees and BACK turns 90 degrees.
                        double length = supConnectLength;
                        if (supConnectSide.Equals("TOP") || supConnectSide.Equals("FRONT"))
                        {
                            localRotationAngle = Angle.DegreesToRadians(-90d);
                            length += (width / 2);
                        }
                        else if (supConnectSide.Equals("BACK"))
                        {
                            localRotationAngle = Angle.DegreesToRadians(90d);
                            length += (width / 2);
                        }
                        fittingComponentMain.AddFitting(supDia, supDia, length,
                                                                    DVector3d.Zero, localRotationAngle, localTranslation,
                                    localOrigin, 0D);
                    }

                    //return
                    localOrigin = getConnectDirection(retConnectSide);
                    // The return, gas, air, drain, flue and electric stubs repeat the supply
                    // pattern with their own fields.
                    localTranslation = getConnectLocation(retConnectSide, retConnectLength, retSideOffset, retBottomOffset, false);
                    if (retConnectSide.Equals("LEFT"))
                    {
                        Cylinder cylinderReturnFitting = new Cylinder(retDia, retDia, retConnectLength,
                                                                    DVector3d.Zero, localTranslation,
                                                                    localOrigin, 0D);
                        elements.AddRange(cylinderReturnFitting.Create3DElements());
                    }
                    else
                    {
                        double length = retConnectLength;
                        if (retConnectSide.Equals("TOP") || retConnectSide.Equals("FRONT"))
                        {
                            localRotationAngle = Angle.DegreesToRadians(-90);
                            length += (width / 2);
                        }
                        else if (retConnectSide.Equals("BACK"))
                        {
                            localRotationAngle = Angle.DegreesToRadians(90);
                            length += (width / 2);
                        }
                        fittingComponentMain.AddFitting(retDia, retDia, length,
                                                                    DVector3d.Zero, localRotationAngle, localTranslation,
                                                                    localOrigin, 0D);
                    }

                    //gas inlet connection
                    localOrigin = getConnectDirection(inGasConnectSide);
                    localTranslation = getConnectLocation(inGasConnectSide, inGasConnectLength, inGasSideOffset, inGasBottomOffset, false);
                    if (inGasConnectSide.Equals("LEFT"))
                    {
                        Cylinder cylinderInGasFitting = new Cylinder(inGasDia, inGasDia, inGasConnectLength,
                                                                    DVector3d.Zero, localTranslation,
                                                                    localOrigin, 0D);
                        elements.AddRange(cylinderInGasFitting.Create3DElements());
                    }
                    else
                    {
                        double length = inGasConnectLength;
                        if (inGasConnectSide.Equals("TOP") || inGasConnectSide.Equals("FRONT"))
                        {
                            localRotationAngle = Angle.DegreesToRadians(-90);
                            length += (width / 2);
                        }
                        else if (inGasConnectSide.Equals("BACK"))
                        {
                            localRotationAngle = Angle.DegreesToRadians(90);
                            length += (width / 2);
                        }
                        fittingComponentMain.AddFitting(inGasDia, inGasDia, length,
                                                                    DVector3d.Zero, localRotationAngle, localTranslation,
                                                                    localOrigin, 0D);
                    }

                    //air intake connection
                    localOrigin = getConnectDirection(inAirConnectSide);
                    localTranslation = getConnectLocation(inAirConnectSide, inAirConnectLength, inAirSideOffset, inAirBottomOffset, false);
                    if (inAirConnectSide.Equals("LEFT"))
                    {
                        Cylinder cylinderInAirFitting = new Cylinder(inAirDia, inAirDia, inAirConnectLength,
                                                                    DVector3d.Zero, localTranslation,
                                                                    localOrigin, 0D);
                        elements.AddRange(cylinderInAirFitting.Create3DElements());
                    }
                    else
                    {
                        double length = inAirConnectLength;
                        if (inAirConnectSide.Equals("TOP") || inAirConnectSide.Equals("FRONT"))
                        {
                            localRotationAngle = Angle.DegreesToRadians(-90);
                            length += (width / 2);
                        }
                        else if (inAirConnectSide.Equals("BACK"))
                        {
                            localRotationAngle = Angle.DegreesToRadians(90);
                            length += (width / 2);
                        }
                        fittingComponentMain.AddFitting(inAirDia, inAirDia, length,
                                                                    DVector3d.Zero, localRotationAngle, localTranslation,
                                                                    localOrigin, 0D);
                    }

                    //drain connection
                    localOrigin = getConnectDirection(drainConnectSide);
                    localTranslation = getConnectLocation(drainConnectSide, drainConnectLength, drainSideOffset, drainBottomOffset, false);
                    if (drainConnectSide.Equals("LEFT"))
                    {
                        Cylinder cylinderDrainFitting = new Cylinder(drainDia, drainDia, drainConnectLength,
                                                                    DVector3d.Zero, localTranslation,
                                                                    localOrigin, 0D);
                        elements.AddRange(cylinderDrainFitting.Create3DElements());
                    }
                    else
                    {
                        double length = drainConnectLength;
                        if (drainConnectSide.Equals("TOP") || drainConnectSide.Equals("FRONT"))
                        {
                            localRotationAngle = Angle.DegreesToRadians(-90);
                            length += (width / 2);
                        }
                        else if (drainConnectSide.Equals("BACK"))
                        {
                            localRotationAngle = Angle.DegreesToRadians(90);
                            length += (width / 2);
                        }
                        fittingComponentMain.AddFitting(drainDia, drainDia, length,
                                                                    DVector3d.Zero, localRotationAngle, localTranslation,
                                                                    localOrigin, 0D);
                    }

                    //flue connection
                    localOrigin = getConnectDirection(flueConnectSide);
                    localTranslation = getConnectLocation(flueConnectSide, flueConnectLength, flueSideOffset, flueBottomOffset, false);
                    if (flueConnectSide.Equals("LEFT"))
                    {
                        Cylinder cylinderFlueFitting = new Cylinder(flueDia, flueDia, flueConnectLength,
                                                                    DVector3d.Zero, localTranslation,
                                                                    localOrigin, 0D);
                        elements.AddRange(cylinderFlueFitting.Create3DElements());
                    }
                    else
                    {
                        double length = flueConnectLength;
                        if (flueConnectSide.Equals("TOP") || flueConnectSide.Equals("FRONT"))
                        {
                            localRotationAngle = Angle.DegreesToRadians(-90);
                            length += (width / 2);
                        }
                        else if (flueConnectSide.Equals("BACK"))
                        {
                            localRotationAngle = Angle.DegreesToRadians(90);
                            length += (width / 2);
                        }
                        fittingComponentMain.AddFitting(flueDia, flueDia, length,
                                                                    DVector3d.Zero, localRotationAngle, localTranslation,
                                                                    localOrigin, 0D);
                    }

                    //electric connection
                    localOrigin = getConnectDirection(eleConnectSide);
                    localTranslation = getConnectLocation(eleConnectSide, eleConnectLength, eleSideOffset, eleBottomOffset, false);
                    if (eleConnectSide.Equals("LEFT"))
                    {
                        Cylinder cylinderEleFitting = new Cylinder(eleDia, eleDia, eleConnectLength,
                                                                    DVector3d.Zero, localTranslation,
                                                                    localOrigin, 0D);
                        elements.AddRange(cylinderEleFitting.Create3DElements());
                    }
                    else
                    {
                        double length = eleConnectLength;
                        if (eleConnectSide.Equals("TOP") || eleConnectSide.Equals("FRONT"))
                        {
                            localRotationAngle = Angle.DegreesToRadians(-90);
                            length += (width / 2);
                        }
                        else if (eleConnectSide.Equals("BACK"))
                        {
                            localRotationAngle = Angle.DegreesToRadians(90);
                            length += (width / 2);
                        }
                        fittingComponentMain.AddFitting(eleDia, eleDia, length,
                                                                    DVector3d.Zero, localRotationAngle, localTranslation,
                                                                    localOrigin, 0D);
                    }

                    // Collects the cylinder with all the fittings added so far; the braces below
                    // come back separately from AddBrace.
                    elements.AddRange(fittingComponentMain.Create3DElements());

                    // Braces
                    DPoint3d[] braceProfile = new DPoint3d[4];
                    // Brace profile: a four-point section in the YZ plane at X = 0 that joins the
                    // top of the +Y rail to the body shell. braceRad, the converted 10, is passed
                    // to AddBrace and also offsets the end braces along X.
                    DMatrix3d braceTransform;
                    braceTransform = new DMatrix3d();
                    braceTransform.InitIdentity();
                    double braceRad = HvacUtil.ConvertValue(10.0);

                    // Point 0 is the inner top corner of the +Y rail; point 1 is its outer top
                    // corner, baseWidth further out.
                    braceProfile[0] = DPoint3d.FromXYZ(0.0, baseInside / 2, -(height / 2) - baseToBottom);
                    braceProfile[1] = braceProfile[0];
                    braceProfile[1].Y = braceProfile[1].Y + baseWidth;
                    // theta is the angle of the line from the axis to point 0, and point 3 is
                    // where that line meets the circle of radius height/2. Example: height 20,
                    // baseToBottom 2 and inside 12 give atan2(12, 6), about 63.4 degrees, so point
                    // 3 is about (4.47, -8.94).
                    double theta = Math.Atan2(((height / 2) + baseToBottom), (baseInside / 2));
                    double x = (Math.Cos(theta) * (height / 2));
                    double y = (Math.Sin(theta) * (height / 2));
                    braceProfile[3] = DPoint3d.FromXYZ(0.0, x, -y);
                    // Point 2 lies on the shell at three quarters of point 3's depth, with Y taken
                    // from the circle of radius width/2; in the example, depth 6.71 gives Y of
                    // about 7.42.
                    y = y * .75;
                    x = Math.Sqrt(Math.Pow(width / 2, 2) - Math.Pow(y, 2));
                    braceProfile[2] = DPoint3d.FromXYZ(0.0, x, -y);

                    //first brace
                    localOrigin = DVector3d.Zero;
                    localTranslation = DPoint3d.Zero;
                    // The first pair uses the identity transform, at X = 0 and at X = baseLength -
                    // braceRad.
                    elements.AddRange(fittingComponentMain.AddBrace(braceProfile, braceRad, DVector3d.Zero, localTranslation, localOrigin, braceTransform));
                    //2nd brace
                    localOrigin = DVector3d.Zero;
                    localTranslation = DPoint3d.FromXYZ(baseLength - braceRad, 0.0, 0.0);
                    elements.AddRange(fittingComponentMain.AddBrace(braceProfile, braceRad, DVector3d.Zero, localTranslation, localOrigin, braceTransform));
                    //3rd brace
                    double pi_val = Math.PI;
                    // The second pair uses a half-turn rotation about axis index 2 to carry the
                    // profile to the other side; its translations, braceRad and baseLength,
                    // correspond to the first pair's positions.
                    braceTransform = DMatrix3d.Zero;
                    braceTransform.InitRotation(2, Angle.FromRadians(pi_val));
                    localOrigin = DVector3d.Zero;
                    localTranslation = DPoint3d.FromXYZ(braceRad, 0.0, 0.0);
                    elements.AddRange(fittingComponentMain.AddBrace(braceProfile, braceRad, DVector3d.Zero, localTranslation, localOrigin, braceTransform));
                    //4th brace
                    localOrigin = DVector3d.Zero;
                    localTranslation = DPoint3d.FromXYZ(baseLength, 0.0, 0.0);
                    elements.AddRange(fittingComponentMain.AddBrace(braceProfile, braceRad, DVector3d.Zero, localTranslation, localOrigin, braceTransform));
                    
                    // Base rails are skipped when base height or base length is 0.001 or less.
                    if (baseHeight > 0.001 && baseLength > 0.001)
                    {
                        //first base
                        localOrigin = DVector3d.Zero;
                        // Rail centre: halfway between baseInside/2 and baseOutside/2 across Y,
                        // and half a rail height below the rail tops at -(height/2) -
                        // baseToBottom.
                        localTranslation = DPoint3d.FromXYZ(0.0, baseInside / 2 + baseWidth / 2, -(height / 2)
                            - baseToBottom - baseHeight / 2);
                        Cuboid cuboidBaseComponent1 = new Cuboid(baseWidth, baseHeight, baseLength,
                                                            DVector3d.Zero, localTranslation, localOrigin, 0D);
                        elements.AddRange(cuboidBaseComponent1.Create3DElements());

                        //2nd base
                        localTranslation = DPoint3d.FromXYZ(0.0, -baseInside / 2 - baseWidth / 2, -(height / 2)
                            - baseToBottom - baseHeight / 2);
                        // Mirror rail on the -Y side, with the same size.
                        cuboidBaseComponent1 = new Cuboid(baseWidth, baseHeight, baseLength,
                                                            DVector3d.Zero, localTranslation, localOrigin, 0D);
                        elements.AddRange(cuboidBaseComponent1.Create3DElements());
                    }
                }
                else
                {
                    // Box path: every connection, LEFT included, becomes a round fitting on the
                    // cuboid. The rotation starts at zero for each connection, so LEFT and RIGHT
                    // stay unrotated.
                    CuboidFittingsIntersection fittingComponentMain = new CuboidFittingsIntersection(width, height, length,
                                                    DVector3d.Zero, localTranslation, localOrigin, 0D);
                    //supply
                    localOrigin = getConnectDirection(supConnectSide);
                    // For LEFT this point is the stub end rather than the face, because
                    // getConnectLocation moves it out for box boilers.
                    localTranslation = getConnectLocation(supConnectSide, supConnectLength, supSideOffset, supBottomOffset, false);
                    // TOP and FRONT fittings turn -90 degrees and BACK turns 90 degrees; LEFT,
                    // RIGHT and unknown sides keep zero.
                    if (supConnectSide.Equals("TOP"))
                        localRotationAngle = Angle.DegreesToRadians(-90d);
                    else if (supConnectSide.Equals("BACK"))
                        localRotationAngle = Angle.DegreesToRadians(90d);
                    else if (supConnectSide.Equals("FRONT"))
                        localRotationAngle = Angle.DegreesToRadians(-90d);

                    fittingComponentMain.AddRoundFitting(supDia, supDia, supConnectLength,
                                                                DVector3d.Zero, localRotationAngle, localTranslation,
                                                                localOrigin, 0D);

                    //return
                    localOrigin = getConnectDirection(retConnectSide);
                    localTranslation = getConnectLocation(retConnectSide, retConnectLength, retSideOffset, retBottomOffset, false);
                    localRotationAngle = Angle.DegreesToRadians(0);
                    if (retConnectSide.Equals("TOP"))
                        localRotationAngle = Angle.DegreesToRadians(-90d);
                    else if (retConnectSide.Equals("BACK"))
                        localRotationAngle = Angle.DegreesToRadians(90d);
                    else if (retConnectSide.Equals("FRONT"))
                        localRotationAngle = Angle.DegreesToRadians(-90d);
                    fittingComponentMain.AddRoundFitting(retDia, retDia, retConnectLength,
                                                                DVector3d.Zero, localRotationAngle, localTranslation,
                                                                localOrigin, 0D);

                    //gas inlet connection
                    localOrigin = getConnectDirection(inGasConnectSide);
                    localTranslation = getConnectLocation(inGasConnectSide, inGasConnectLength, inGasSideOffset, inGasBottomOffset, false);
                    localRotationAngle = Angle.DegreesToRadians(0);
                    if (inGasConnectSide.Equals("TOP"))
                        localRotationAngle = Angle.DegreesToRadians(-90d);
                    else if (inGasConnectSide.Equals("BACK"))
                        localRotationAngle = Angle.DegreesToRadians(90d);
                    else if (inGasConnectSide.Equals("FRONT"))
                        localRotationAngle = Angle.DegreesToRadians(-90d);
                    fittingComponentMain.AddRoundFitting(inGasDia, inGasDia, inGasConnectLength,
                                                                DVector3d.Zero, localRotationAngle, localTranslation,
                                                                localOrigin, 0D);


                    //air intake connection
                    localOrigin = getConnectDirection(inAirConnectSide);
                    localTranslation = getConnectLocation(inAirConnectSide, inAirConnectLength, inAirSideOffset, inAirBottomOffset, false);
                    localRotationAngle = Angle.DegreesToRadians(0);
                    if (inAirConnectSide.Equals("TOP"))
                        localRotationAngle = Angle.DegreesToRadians(-90d);
                    else if (inAirConnectSide.Equals("BACK"))
                        localRotationAngle = Angle.DegreesToRadians(90d);
                    else if (inAirConnectSide.Equals("FRONT"))
                        localRotationAngle = Angle.DegreesToRadians(-90d);
                    fittingComponentMain.AddRoundFitting(inAirDia, inAirDia, inAirConnectLength,
                                                                DVector3d.Zero, localRotationAngle, localTranslation,
                                                                localOrigin, 0D);

                    //drain connection
                    localOrigin = getConnectDirection(drainConnectSide);
                    localTranslation = getConnectLocation(drainConnectSide, drainConnectLength, drainSideOffset, drainBottomOffset, false);
                    localRotationAngle = Angle.DegreesToRadians(0);
                    if (drainConnectSide.Equals("TOP"))
                        localRotationAngle = Angle.DegreesToRadians(-90d);
                    else if (drainConnectSide.Equals("BACK"))
                        localRotationAngle = Angle.DegreesToRadians(90d);
                    else if (drainConnectSide.Equals("FRONT"))
                        localRotationAngle = Angle.DegreesToRadians(-90d);
                    fittingComponentMain.AddRoundFitting(drainDia, drainDia, drainConnectLength,
                                                                DVector3d.Zero, localRotationAngle, localTranslation,
                                                                localOrigin, 0D);

                    //flue connection
                    localOrigin = getConnectDirection(flueConnectSide);
                    localTranslation = getConnectLocation(flueConnectSide, flueConnectLength, flueSideOffset, flueBottomOffset, false);
                    localRotationAngle = Angle.DegreesToRadians(0);
                    if (flueConnectSide.Equals("TOP"))
                        localRotationAngle = Angle.DegreesToRadians(-90d);
                    else if (flueConnectSide.Equals("BACK"))
                        localRotationAngle = Angle.DegreesToRadians(90d);
                    else if (flueConnectSide.Equals("FRONT"))
                        localRotationAngle = Angle.DegreesToRadians(-90d);
                    fittingComponentMain.AddRoundFitting(flueDia, flueDia, flueConnectLength,
                                                                DVector3d.Zero, localRotationAngle, localTranslation,
                                                                localOrigin, 0D);

                    //electric connection
                    localOrigin = getConnectDirection(eleConnectSide);
                    localTranslation = getConnectLocation(eleConnectSide, eleConnectLength, eleSideOffset, eleBottomOffset, false);
                    localRotationAngle = Angle.DegreesToRadians(0);
                    if (eleConnectSide.Equals("TOP"))
                        localRotationAngle = Angle.DegreesToRadians(-90d);
                    else if (eleConnectSide.Equals("BACK"))
                        localRotationAngle = Angle.DegreesToRadians(90d);
                    else if (eleConnectSide.Equals("FRONT"))
                        localRotationAngle = Angle.DegreesToRadians(-90d);
                    fittingComponentMain.AddRoundFitting(eleDia, eleDia, eleConnectLength,
                                                                DVector3d.Zero, localRotationAngle, localTranslation,
                                                                localOrigin, 0D);

                    // Collects the cuboid with all seven round fittings.
                    elements.AddRange(fittingComponentMain.Create3DElements());
                }

                // The control box is drawn for both boiler types as a RectangularWedge; a control
                // side matching none of the five names draws no box. Each translation places the
                // wedge at a corner of the box that validateBoxProperties tested.
                if (ctrlConnectSide.Equals("RIGHT"))
                {
                    // RIGHT: on the right face with direction +X, half-turned about axis index 2.
                    // The corner is ctrlWidth + ctrlSideOffset in from -Y and at the lower edge of
                    // the box.
                    localOrigin = DVector3d.FromXYZ(1d, 0d, 0d);
                    localTranslation = DPoint3d.FromXYZ(length, -width / 2 + ctrlWidth + ctrlSideOffset,
                                                        height / 2 - ctrlHeight - ctrlTopOffset);
                    DMatrix3d matrix = DMatrix3d.Zero;
                    double pi = Math.PI;
                    Angle angle = Angle.FromRadians(pi);
                    matrix.InitRotation(2, angle);
                    RectangularWedge wedgeComponent = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength,
                                                                DVector3d.Zero, localTranslation, localOrigin, matrix);
                    elements.AddRange(wedgeComponent.Create3DElements());
                }
                else if (ctrlConnectSide.Equals("LEFT"))
                {
                    // LEFT uses the identity matrix and a zero direction vector, with the corner
                    // ctrlWidth + ctrlSideOffset in from +Y at the lower edge of the box.
                    localOrigin = DVector3d.FromXYZ(0d, 0d, 0d);
                    localTranslation = DPoint3d.FromXYZ(0d, width / 2 - ctrlWidth - ctrlSideOffset,
                                                        height / 2 - ctrlHeight - ctrlTopOffset);
                    DMatrix3d matrix;
                    matrix = new DMatrix3d();
                    matrix.InitIdentity();

                    RectangularWedge wedgeComponent = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength,
                                                                DVector3d.Zero, localTranslation, localOrigin, matrix);
                    elements.AddRange(wedgeComponent.Create3DElements());

                }
                else if (ctrlConnectSide.Equals("BACK"))
                {
                    // BACK: at Y = width/2 with the corner ctrlWidth + ctrlSideOffset back from
                    // the right face, half-turned like RIGHT.
                    localOrigin = DVector3d.FromXYZ(0d, 1d, 0d);
                    localTranslation = DPoint3d.FromXYZ(length - ctrlWidth - ctrlSideOffset, width / 2,
                                                        height / 2 - ctrlHeight - ctrlTopOffset);
                    DMatrix3d matrix = DMatrix3d.Zero;
                    double pi = Math.PI;
                    Angle angle = Angle.FromRadians(pi);
                    matrix.InitRotation(2, angle);
                    RectangularWedge wedgeComponent = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength,
                                                                DVector3d.Zero, localTranslation, localOrigin, matrix);
                    elements.AddRange(wedgeComponent.Create3DElements());

                }
                else if (ctrlConnectSide.Equals("FRONT"))
                {
                    // FRONT: at Y = -width/2 with the corner ctrlWidth + ctrlSideOffset from the
                    // left face, half-turned like RIGHT.
                    localOrigin = DVector3d.FromXYZ(0d, -1d, 0d);
                    localTranslation = DPoint3d.FromXYZ(ctrlWidth + ctrlSideOffset, -width / 2,
                                                        height / 2 - ctrlHeight - ctrlTopOffset);
                    DMatrix3d matrix = DMatrix3d.Zero;
                    double pi = Math.PI;
                    Angle angle = Angle.FromRadians(pi);
                    matrix.InitRotation(2, angle);
                    RectangularWedge wedgeComponent = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength,
                                                                DVector3d.Zero, localTranslation, localOrigin, matrix);
                    elements.AddRange(wedgeComponent.Create3DElements());
                }
                else if (ctrlConnectSide.Equals("TOP"))
                {
                    localOrigin = DVector3d.FromXYZ(0d, 1d, 0d);
                    // TOP: at Z = height/2, turned a quarter turn about axis index 1. The top
                    // offset and box height are measured across Y from the +Y edge instead of down
                    // Z.
                    localTranslation = DPoint3d.FromXYZ(ctrlWidth + ctrlSideOffset, width / 2 - ctrlHeight - ctrlTopOffset,
                                                        height / 2);
                    DMatrix3d matrix = DMatrix3d.Zero;
                    double pi = Math.PI / 2;
                    Angle angle = Angle.FromRadians(pi);
                    matrix.InitRotation(1, angle);
                    RectangularWedge wedgeComponent = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength,
                                                                DVector3d.Zero, localTranslation, localOrigin, matrix);
                    elements.AddRange(wedgeComponent.Create3DElements());
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, like the other catch blocks.
                throw;
            }
            return elements;
        }
        #endregion

        #region overrides

        /// <summary>
        /// This function creates 3d graphics based on persisted properties/ports of the boiler.
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            // Each call rebuilds everything from the stored properties, because Setup reloads and
            // clamps them before the profile is generated.
            List<ElementHolder> elementHolders = new List<ElementHolder>();
            try
            {
                Setup();
                List<ElementHolder> profile = create3DProfile();
                if (profile != null)
                    elementHolders.AddRange(profile);
            }
            catch (Exception)
            {
                throw;
            }

            return elementHolders;
        }

        /// <summary>
        /// must be called before create 3D elements only
        /// </summary>
        public override void Setup()
        {
            // PopulatePorts runs before the properties are read and the ports are looked up. The
            // fields are then rebound to the _fluidPorts entries, so the assignments below act on
            // the objects held in that list.
            PopulatePorts();
            setFittingDefaults();
            // IDs 1 to 7 must match the constructor. If an ID is missing or has another type, the
            // as cast yields null and the next assignment throws.
            supplyPort = BMEndPrepHelper.GetPortByID(_fluidPorts, 1) as FluidPort;
            returnPort = BMEndPrepHelper.GetPortByID(_fluidPorts, 2) as FluidPort;
            gasInPort = BMEndPrepHelper.GetPortByID(_fluidPorts, 3) as FluidPort;
            airInPort = BMEndPrepHelper.GetPortByID(_fluidPorts, 4) as RoundGasPort;
            drainPort = BMEndPrepHelper.GetPortByID(_fluidPorts, 5) as FluidPort;
            fluePort = BMEndPrepHelper.GetPortByID(_fluidPorts, 6) as RoundGasPort;
            elePort = BMEndPrepHelper.GetPortByID(_fluidPorts, 7) as RoundGasPort;

            // Each port gets its face normal as direction, the outer stub end as location, and the
            // clamped diameter; orientation is +Z for every port except the flue.
            supplyPort.Direction = getConnectDirection(supConnectSide);
            supplyPort.Location = getConnectLocation(supConnectSide, supConnectLength, supSideOffset, supBottomOffset, true);
            supplyPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            supplyPort.Diameter = supDia;

            returnPort.Direction = getConnectDirection(retConnectSide);
            returnPort.Location = getConnectLocation(retConnectSide, retConnectLength, retSideOffset, retBottomOffset, true);
            returnPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            returnPort.Diameter = retDia;

            gasInPort.Direction = getConnectDirection(inGasConnectSide);
            gasInPort.Location = getConnectLocation(inGasConnectSide, inGasConnectLength, inGasSideOffset, inGasBottomOffset, true);
            gasInPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            gasInPort.Diameter = inGasDia;

            airInPort.Direction = getConnectDirection(inAirConnectSide);
            airInPort.Location = getConnectLocation(inAirConnectSide, inAirConnectLength, inAirSideOffset, inAirBottomOffset, true);
            airInPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            airInPort.Diameter = inAirDia;

            drainPort.Direction = getConnectDirection(drainConnectSide);
            drainPort.Location = getConnectLocation(drainConnectSide, drainConnectLength, drainSideOffset, drainBottomOffset, true);
            drainPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            drainPort.Diameter = drainDia;

            fluePort.Direction = getConnectDirection(flueConnectSide);
            fluePort.Location = getConnectLocation(flueConnectSide, flueConnectLength, flueSideOffset, flueBottomOffset, true);
            // The flue port alone uses +Y as its orientation.
            fluePort.Orientation = DVector3d.FromXYZ(0.0, 1.0, 0.0);
            fluePort.Diameter = flueDia;

            elePort.Direction = getConnectDirection(eleConnectSide);
            elePort.Location = getConnectLocation(eleConnectSide, eleConnectLength, eleSideOffset, eleBottomOffset, true);
            elePort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            elePort.Diameter = eleDia;

            // Placement points are rebuilt on each Setup call, in this order: the base point at
            // the bottom -Y corner of the left face, the survey point at the origin, and the right
            // point at the matching corner of the right face.
            _placementPoints.Clear();
            DPoint3d basePoint = DPoint3d.FromXYZ(0.0, -width / 2, -height / 2);
            // A cylinder has no -Y bottom corner, so the base point moves to Y = 0, directly under
            // the axis at the bottom of the circle.
            if (boilerType.Equals("FIRETUBE"))
                basePoint.Y = 0d;
            PlacementPoint placementPoint = new PlacementPoint(basePoint);
            placementPoint.IsPort = false;
            placementPoint.Name = CommonLocalized.BASE_POINT;
            _placementPoints.Add(placementPoint);

            placementPoint = new PlacementPoint(DPoint3d.FromXYZ(0.0, 0.0, 0.0));
            placementPoint.IsPort = false;
            placementPoint.Name = CommonLocalized.SURVEY_POINT;
            _placementPoints.Add(placementPoint);

            // Same corner as the base point but on the right face at X = length, with the same
            // FIRETUBE adjustment.
            basePoint = DPoint3d.FromXYZ(length, -width / 2, -height / 2);
            if (boilerType.Equals("FIRETUBE"))
                basePoint.Y = 0d;
            placementPoint = new PlacementPoint(basePoint);
            placementPoint.IsPort = false;
            placementPoint.Name = CommonLocalized.RIGHT_POINT;
            _placementPoints.Add(placementPoint);

        }
        #endregion
    }
}
