/*
 * Builds a water-cooled chiller component on top of HvacChiller by adding two condenser-water
 * ports and the geometry for a second tube with its own connections. Setup runs base setup, then
 * setFittingDefaults reads the condenser properties, derives the tube offsets from the width and
 * corrects out-of-range offsets through ValidateProperties before placing the condenser ports with
 * GetConnectLocation. Create3DElements calls Setup and then create3DProfile, which draws both
 * tubes, braces, end plates, every connection cylinder and an optional control panel. The tube
 * offsets and condenserBottomOffset are shared state: GetConnectLocation and create3DProfile read
 * them, so Setup has to run before either gives meaningful results.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    using System;
    using System.Collections.Generic;
    using Bentley.Building.Mechanical.ComponentLibrary.Common;
    using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
    using Bentley.Building.Mechanical.ComponentLibrary.HvacComponents;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Geometry;

    /// <summary>
    /// Chiller variant whose second tube, placed at Y equal to tubeSideOffset and raised by
    /// condenserBottomOffset, carries the condenser water inlet and outlet alongside the inherited
    /// chilled-water, drain and electric connections.
    /// </summary>
    public class HvacWatercooledChiller : HvacChiller
    {
        #region Private Variables
        /// <summary>
        /// Inlet settings read in setFittingDefaults; the side is stored upper-cased and the two
        /// offsets may be rewritten by ValidateProperties.
        /// </summary>
        private string condenserInConnectSide;
        private double condenserInDia;
        private double condenserInBottomOffset;
        private double condenserInSideOffset;
        private double condenserInLength;

        /// <summary>
        /// Outlet settings, handled exactly like the inlet ones.
        /// </summary>
        private string condenserOutConnectSide;
        private double condenserOutDia;
        private double condenserOutBottomOffset;
        private double condenserOutSideOffset;
        private double condenserOutLength;

        /// <summary>
        /// Half the width scaled by 1.25 and 1.4; for width 40 these give 25 and 28. The tube
        /// created as topTube sits at Y = 3 * tubeSideOffset and the other at Y = tubeSideOffset.
        /// </summary>
        private double tubeSideOffset;
        private double tubeBottomOffset;
        /// <summary>
        /// Extra Z added to everything that belongs to the condenser tube, set from
        /// HvacUtil.ConvertValue(12).
        /// </summary>
        private double condenserBottomOffset;

        /// <summary>
        /// IDs used in Setup to find the condenser ports again in _fluidPorts.
        /// </summary>
        private int condInPortId;
        private int condOutPortId;

        /// <summary>
        /// References refreshed in Setup from _fluidPorts by ID before their direction, location
        /// and diameter are set.
        /// </summary>
        private FluidPort condInPort;
        private FluidPort condOutPort;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the HvacWatercooledChiller
        /// </summary>
        public HvacWatercooledChiller()
        {
            // Marks the inherited chillerType as water-cooled.
            this.chillerType = Constants.WATERCOOLED;

            // The new IDs sit one and two past the number of ports already in _fluidPorts; with
            // three inherited ports, the inlet gets 4 and the outlet gets 5.
            this.condInPortId = this.condOutPortId = this._fluidPorts.Count;
            this.condInPortId++;
            this.condOutPortId += 2;

            // The port names are fixed strings, while the IDs stay the key that Setup uses for
            // lookup.
            this.condInPort = new FluidPort();
            this.condInPort.ID = this.condInPortId;
            this.condInPort.Name = "CONDENSER_WATER_IN_PORT";

            this.condOutPort = new FluidPort();
            this.condOutPort.ID = this.condOutPortId;
            this.condOutPort.Name = "CONDENSER_WATER_OUT_PORT";

            // Appended after the inherited ports, so the count taken above still matches their
            // positions.
            this._fluidPorts.Add(this.condInPort);
            this._fluidPorts.Add(this.condOutPort);
        }
        #endregion

        #region Protected & Private Methods
        /// <summary>
        /// Call back method to set the values for the Components properties.
        /// Here it reads the condenser water connection properties and corrects invalid offsets.
        /// </summary>
        private void setFittingDefaults()
        {
            try
            {
                // Height is forced to equal the width and written back to the property, so any
                // stored HEIGHT value is overridden.
                this.height = this.width;
                this.SetPropertyAsDouble("HEIGHT", this.height, true);
                // Same formulas as in ValidateProperties; both must stay in step, because
                // GetConnectLocation reads these fields to place every connection.
                this.tubeSideOffset = (this.width / 2) + ((this.width / 2) * 0.25);
                this.tubeBottomOffset = (this.width / 2) + ((this.width / 2) * 0.4);
                // Must be set before the ValidateProperties calls below, which read it when a
                // connection is marked as condenser.
                this.condenserBottomOffset = HvacUtil.ConvertValue(12);
                //// Condenser water inlet properties
                this.condenserInConnectSide = this.GetPropertyAsString("CONDENSER_WATER_IN_CONNECTION_SIDE", true);
                // string.Equals is case-sensitive, so the side is upper-cased before it is
                // compared with the Constants side names in GetConnectLocation and
                // ValidateProperties.
                this.condenserInConnectSide = this.condenserInConnectSide.ToUpper();
                this.condenserInDia = this.GetPropertyAsDouble("CONDENSER_WATER_IN_DIAMETER", true);
                this.condenserInBottomOffset = this.GetPropertyAsDouble("CONDENSER_WATER_IN_BOTTOM_OFFSET", true);
                this.condenserInSideOffset = this.GetPropertyAsDouble("CONDENSER_WATER_IN_SIDE_OFFSET", true);
                // The condenser stub length is fixed at HvacUtil.ConvertValue(4) and is not read
                // from a property.
                this.condenserInLength = HvacUtil.ConvertValue(4);

                // ValidateProperties changes the offsets through ref; they are written back to the
                // properties only when it reports a change, so stored values stay untouched when
                // they are already valid.
                if (this.ValidateProperties(ref this.condenserInSideOffset, ref this.condenserInBottomOffset, this.condenserInDia, this.condenserInConnectSide, Constants.CONDENSER))
                {
                    this.SetPropertyAsDouble("CONDENSER_WATER_IN_SIDE_OFFSET", this.condenserInSideOffset, true);
                    this.SetPropertyAsDouble("CONDENSER_WATER_IN_BOTTOM_OFFSET", this.condenserInBottomOffset, true);
                }

                //// Condenser water outlet properties
                this.condenserOutConnectSide = this.GetPropertyAsString("CONDENSER_WATER_OUT_CONNECTION_SIDE", true);
                this.condenserOutConnectSide = this.condenserOutConnectSide.ToUpper();
                this.condenserOutDia = this.GetPropertyAsDouble("CONDENSER_WATER_OUT_DIAMETER", true);
                this.condenserOutBottomOffset = this.GetPropertyAsDouble("CONDENSER_WATER_OUT_BOTTOM_OFFSET", true);
                this.condenserOutSideOffset = this.GetPropertyAsDouble("CONDENSER_WATER_OUT_SIDE_OFFSET", true);
                this.condenserOutLength = HvacUtil.ConvertValue(4);

                // Same correction as for the inlet, applied to the outlet offsets.
                if (this.ValidateProperties(ref this.condenserOutSideOffset, ref this.condenserOutBottomOffset, this.condenserOutDia, this.condenserOutConnectSide, Constants.CONDENSER))
                {
                    this.SetPropertyAsDouble("CONDENSER_WATER_OUT_SIDE_OFFSET", this.condenserOutSideOffset, true);
                    this.SetPropertyAsDouble("CONDENSER_WATER_OUT_BOTTOM_OFFSET", this.condenserOutBottomOffset, true);
                }
            }
            catch (Exception)
            {
                // throw; rethrows the caught exception unchanged, keeping its stack trace.
                throw;
            }
        }

        /// <summary>
        /// Call back method to create the frames.
        /// </summary>
        /// <returns>List of ElementHolders created for the profile</returns>
        private List<ElementHolder> create3DProfile()
        {
            // Every part created below is appended in order to this single list, which
            // Create3DElements returns.
            List<ElementHolder> totalElementsToCreate = new List<ElementHolder>();

            try
            {
                DVector3d direction = DVector3d.Zero;
                DPoint3d location = DPoint3d.Zero;
                double angleInRadians = Angle.DegreesToRadians(0);

                //// Top tube
                location = DPoint3d.FromXYZ(0, this.tubeSideOffset * 3, this.tubeBottomOffset);

                ChillerTube topTube = new ChillerTube(location, direction);
                location = DPoint3d.Zero;
                // The tube's cross-section is width by width and it runs along X for the chiller
                // length.
                topTube.CreateTube(this.width, this.width, this.length, DVector3d.Zero, angleInRadians, location, direction, 0.0);
                totalElementsToCreate.AddRange(topTube.Create3DElements());

                //// Create chiller inlet connection
                direction = this.GetConnectDirection(this.chilledInConnectSide);
                location = this.GetConnectLocation(this.chilledInConnectSide, this.chilledInLength, this.chilledInSideOffset, this.chilledInBottomOffset, Constants.CHILLER, false);

                Cylinder chillerInConnection = new Cylinder(this.chilledInDia, this.chilledInDia, this.chilledInLength, DVector3d.Zero, location, direction, 0.0);
                totalElementsToCreate.AddRange(chillerInConnection.Create3DElements());

                //// Create chiller outlet connection
                direction = this.GetConnectDirection(this.chilledOutConnectSide);
                location = this.GetConnectLocation(this.chilledOutConnectSide, this.chilledOutLength, this.chilledOutSideOffset, this.chilledOutBottomOffset, Constants.CHILLER, false);

                Cylinder chillerOutConnection = new Cylinder(this.chilledOutDia, this.chilledOutDia, this.chilledOutLength, DVector3d.Zero, location, direction, 0.0);
                totalElementsToCreate.AddRange(chillerOutConnection.Create3DElements());

                //// Create Drain connection
                direction = this.GetConnectDirection(this.drainConnectSide);
                // "DRAIN" is a literal rather than a Constants value; any name other than
                // CONDENSER gets the same top-tube placement.
                location = this.GetConnectLocation(this.drainConnectSide, this.drainConnectLength, this.drainSideOffset, this.drainBottomOffset, "DRAIN", false);

                Cylinder chillerDrain = new Cylinder(this.drainDia, this.drainDia, this.drainConnectLength, DVector3d.Zero, location, direction, 0.0);
                totalElementsToCreate.AddRange(chillerDrain.Create3DElements());

                //// Create Electric and Control Panel connection
                direction = this.GetConnectDirection(this.eleConnectSide);
                location = this.GetConnectLocation(this.eleConnectSide, this.eleConnectLength, this.eleSideOffset, this.eleBottomOffset, Constants.ELECTRIC, false);

                Cylinder chillerEleConnection = new Cylinder(this.eleDia, this.eleDia, this.eleConnectLength, DVector3d.Zero, location, direction, 0.0);
                totalElementsToCreate.AddRange(chillerEleConnection.Create3DElements());

                //// Create vertical tube with wedge
                DPoint3d[] knots = new DPoint3d[30];
                DMatrix3d elementDirection = new DMatrix3d();
                elementDirection.InitIdentity();
                double radius = HvacUtil.ConvertValue(4);

                double offsetLength = this.tubeBottomOffset;
                double offsetWidth = this.tubeSideOffset;

                double tubeWidth = HvacUtil.ConvertValue(2.5);
                // bendOffset is a plain fraction of offsetWidth (1/32) and is not unit-converted,
                // unlike tubeWidth.
                double bendOffset = 0.03125;

                // Worked values for width 40 (offsetWidth 25, offsetLength 28): knot 0 is (0, 25,
                // -28) and knot 1 is (0, 25, -19.6), because -28 + 28 * 0.3 = -19.6.
                knots[0] = DPoint3d.FromXYZ(0, offsetWidth, -offsetLength);
                knots[1] = DPoint3d.FromXYZ(0, offsetWidth, -offsetLength + (offsetLength * 0.3));
                knots[2] = DPoint3d.FromXYZ(0, offsetWidth - (offsetWidth * bendOffset), -offsetLength + (offsetLength * 0.3));
                knots[3] = DPoint3d.FromXYZ(0, offsetWidth - (offsetWidth * bendOffset) - tubeWidth, -offsetLength + (offsetLength * 0.3));
                knots[4] = DPoint3d.FromXYZ(0, offsetWidth - (offsetWidth * bendOffset) - tubeWidth, -offsetLength + (offsetLength * 0.3) - tubeWidth);
                knots[5] = DPoint3d.FromXYZ(0, offsetWidth - (offsetWidth * bendOffset) - (tubeWidth * 2), -offsetLength + (offsetLength * 0.3));
                knots[6] = DPoint3d.FromXYZ(0, offsetWidth - (offsetWidth * bendOffset) - tubeWidth, -offsetLength + (offsetLength * 0.3) + tubeWidth);
                knots[7] = DPoint3d.FromXYZ(0, offsetWidth, -offsetLength + (offsetLength * 0.3) + tubeWidth);
                // The outline climbs to 0.875 * offsetLength; knots 12 and 13 peak at 1.125 *
                // offsetLength.
                knots[8] = DPoint3d.FromXYZ(0, offsetWidth, offsetLength - (offsetLength * 0.125));
                knots[9] = DPoint3d.FromXYZ(0, offsetWidth - (offsetWidth * 0.125), offsetLength - (offsetLength * 0.125));
                knots[10] = DPoint3d.FromXYZ(0, offsetWidth - (offsetWidth * 0.125), offsetLength);
                knots[11] = DPoint3d.FromXYZ(0, offsetWidth - (offsetWidth / 2), offsetLength);
                knots[12] = DPoint3d.FromXYZ(0, offsetWidth - (offsetWidth / 1.75), offsetLength + (offsetLength * 0.125));
                knots[13] = DPoint3d.FromXYZ(0, -offsetWidth + (offsetWidth / 1.75), offsetLength + (offsetLength * 0.125));
                knots[14] = DPoint3d.FromXYZ(0, -offsetWidth + (offsetWidth / 2), offsetLength);
                knots[15] = DPoint3d.FromXYZ(0, -offsetWidth + (offsetWidth * 0.125), offsetLength);
                knots[16] = DPoint3d.FromXYZ(0, -offsetWidth + (offsetWidth * 0.125), offsetLength - (offsetLength * 0.125));
                knots[17] = DPoint3d.FromXYZ(0, -offsetWidth, offsetLength - (offsetLength * 0.125));
                knots[18] = DPoint3d.FromXYZ(0, -offsetWidth, -offsetLength + (offsetLength * 0.3) + tubeWidth);
                knots[19] = DPoint3d.FromXYZ(0, -offsetWidth + (offsetWidth * bendOffset) + tubeWidth, -offsetLength + (offsetLength * 0.3) + tubeWidth);
                knots[20] = DPoint3d.FromXYZ(0, -offsetWidth + (offsetWidth * bendOffset) + (tubeWidth * 2), -offsetLength + (offsetLength * 0.3));
                knots[21] = DPoint3d.FromXYZ(0, -offsetWidth + (offsetWidth * bendOffset) + tubeWidth, -offsetLength + (offsetLength * 0.3) - tubeWidth);
                knots[22] = DPoint3d.FromXYZ(0, -offsetWidth + (offsetWidth * bendOffset) + tubeWidth, -offsetLength + (offsetLength * 0.3));
                knots[23] = DPoint3d.FromXYZ(0, -offsetWidth + (offsetWidth * bendOffset), -offsetLength + (offsetLength * 0.3));
                knots[24] = DPoint3d.FromXYZ(0, -offsetWidth, -offsetLength + (offsetLength * 0.3));
                knots[25] = DPoint3d.FromXYZ(0, -offsetWidth, -offsetLength);
                knots[26] = DPoint3d.FromXYZ(0, -offsetWidth + (offsetWidth / 2), -offsetLength);
                knots[27] = DPoint3d.FromXYZ(0, -offsetWidth + (offsetWidth / 1.75), -offsetLength + (offsetLength * 0.125));
                knots[28] = DPoint3d.FromXYZ(0, offsetWidth - (offsetWidth / 1.75), -offsetLength + (offsetLength * 0.125));
                knots[29] = DPoint3d.FromXYZ(0, offsetWidth - (offsetWidth / 2), -offsetLength);

                // Braces are inset by HvacUtil.ConvertValue(20) from each end of the tube.
                double offset = HvacUtil.ConvertValue(20);

                direction = DVector3d.Zero;
                location = DPoint3d.FromXYZ(offset, this.tubeSideOffset * 3, offsetLength);
                // The same knot array is reused for both top-tube braces and, after the Z shift
                // below, for the other tube's braces.
                totalElementsToCreate.AddRange(topTube.AddBrace(knots, radius, DVector3d.Zero, location, direction, elementDirection));

                location = DPoint3d.FromXYZ(this.length - offset, this.tubeSideOffset * 3, offsetLength);
                totalElementsToCreate.AddRange(topTube.AddBrace(knots, radius, DVector3d.Zero, location, direction, elementDirection));

                location = DPoint3d.FromXYZ(0, this.tubeSideOffset * 3, this.tubeBottomOffset);
                angleInRadians = Angle.DegreesToRadians(0);
                double bracePosition = this.width / 2 * 0.125;
                // bracePosition is width / 16, which gives 2.5 for width 40. End plates go at X =
                // 0 and at X = length, with the second one reversed along -X.
                totalElementsToCreate.AddRange(topTube.AddFrontSide(this.width, this.width, HvacUtil.ConvertValue(6), DVector3d.Zero, angleInRadians, location, direction, bracePosition));

                // Reversing the direction makes the far end plate face back along the tube.
                direction = DVector3d.FromXYZ(-1, 0, 0);
                location = DPoint3d.FromXYZ(this.length, this.tubeSideOffset * 3, this.tubeBottomOffset);
                angleInRadians = Angle.DegreesToRadians(0);
                bracePosition = this.width / 2 * 0.125;
                totalElementsToCreate.AddRange(topTube.AddFrontSide(this.width, this.width, HvacUtil.ConvertValue(6), DVector3d.Zero, angleInRadians, location, direction, bracePosition));

                //// Create bottom tube
                location = DPoint3d.FromXYZ(0, this.tubeSideOffset, this.condenserBottomOffset + this.tubeBottomOffset);
                direction = DVector3d.Zero;

                ChillerTube bottomTube = new ChillerTube(location, direction);
                location = DPoint3d.Zero;
                bottomTube.CreateTube(this.width, this.width, this.length, DVector3d.Zero, angleInRadians, location, direction, 0.0);
                totalElementsToCreate.AddRange(bottomTube.Create3DElements());

                //// Create condenser inlet connection
                direction = this.GetConnectDirection(this.condenserInConnectSide);
                // Passing CONDENSER makes GetConnectLocation measure these stubs from the second
                // tube's position.
                location = this.GetConnectLocation(this.condenserInConnectSide, this.condenserInLength, this.condenserInSideOffset, this.condenserInBottomOffset, Constants.CONDENSER, false);

                Cylinder conderInConnection = new Cylinder(this.condenserInDia, this.condenserInDia, this.condenserInLength, DVector3d.Zero, location, direction, 0.0);
                totalElementsToCreate.AddRange(conderInConnection.Create3DElements());

                //// Create condenser outlet connection
                direction = this.GetConnectDirection(this.condenserOutConnectSide);
                location = this.GetConnectLocation(this.condenserOutConnectSide, this.condenserOutLength, this.condenserOutSideOffset, this.condenserOutBottomOffset, Constants.CONDENSER, false);

                Cylinder conderOutConnection = new Cylinder(this.condenserOutDia, this.condenserOutDia, this.condenserOutLength, DVector3d.Zero, location, direction, 0.0);
                totalElementsToCreate.AddRange(conderOutConnection.Create3DElements());

                // Only knots 1 to 24 are raised by condenserBottomOffset. Knots 0 and 25 to 29,
                // the foot of the outline, keep their Z, so the second tube's braces stretch
                // taller while their bases stay at the same level.
                for (int i = 1; i < 25; i++)
                {
                    knots[i].Z += this.condenserBottomOffset;
                }

                direction = DVector3d.Zero;
                // These braces use Z = tubeBottomOffset without condenserBottomOffset, because the
                // height difference is already built into the shifted knots.
                location = DPoint3d.FromXYZ(offset, this.tubeSideOffset, this.tubeBottomOffset);
                totalElementsToCreate.AddRange(bottomTube.AddBrace(knots, radius, DVector3d.Zero, location, direction, elementDirection));

                location = DPoint3d.FromXYZ(this.length - offset, this.tubeSideOffset, this.tubeBottomOffset);
                totalElementsToCreate.AddRange(bottomTube.AddBrace(knots, radius, DVector3d.Zero, location, direction, elementDirection));

                location = DPoint3d.FromXYZ(0, this.tubeSideOffset, this.condenserBottomOffset + this.tubeBottomOffset);
                angleInRadians = Angle.DegreesToRadians(0);
                totalElementsToCreate.AddRange(bottomTube.AddFrontSide(this.width, this.width, HvacUtil.ConvertValue(6), DVector3d.Zero, angleInRadians, location, direction, bracePosition));

                direction = DVector3d.FromXYZ(-1, 0, 0);
                location = DPoint3d.FromXYZ(this.length, this.tubeSideOffset, this.condenserBottomOffset + this.tubeBottomOffset);
                angleInRadians = Angle.DegreesToRadians(0);
                bracePosition = this.width / 2 * 0.125;
                totalElementsToCreate.AddRange(bottomTube.AddFrontSide(this.width, this.width, HvacUtil.ConvertValue(6), DVector3d.Zero, angleInRadians, location, direction, bracePosition));

                // The control panel is drawn only when the inherited ctrlConnectionSide matches
                // one of the four sides exactly (case-sensitive); otherwise no panel is created.
                if (this.ctrlConnectionSide.Equals(Constants.RIGHT))
                {
                    direction = DVector3d.FromXYZ(1, 0, 0);
                    // Starts from the raised tube's top (condenserBottomOffset + 2 *
                    // tubeBottomOffset) minus the panel's top offset and height. When the side
                    // offset exceeds 1.25 * width, condenserBottomOffset is taken back out; for
                    // width 40 that threshold is 50.
                    double wedgeOffset = this.condenserBottomOffset + (this.tubeBottomOffset * 2) - this.ctrlTopOffset - this.ctrlHeight;
                    double offsetCheck = this.width * 1.25;
                    if (this.ctrlSideOffset > offsetCheck)
                    {
                        wedgeOffset -= this.condenserBottomOffset;
                    }

                    location = DPoint3d.FromXYZ(this.length - offset + radius, this.ctrlWidth + this.ctrlSideOffset, wedgeOffset);
                    elementDirection = DMatrix3d.Zero;
                    double radiansAngle = Angle.DegreesToRadians(180);
                    Angle angle = Angle.FromRadians(radiansAngle);
                    elementDirection.InitRotation(2, angle);

                    RectangularWedge ctrlPanel = new RectangularWedge(this.ctrlWidth, this.ctrlHeight, this.ctrlLength, DVector3d.Zero, location, direction, elementDirection);
                    ctrlPanel.SetWedgeTo90();
                    totalElementsToCreate.AddRange(ctrlPanel.Create3DElements());
                }
                else if (this.ctrlConnectionSide.Equals(Constants.LEFT))
                {
                    direction = DVector3d.FromXYZ(0, 0, 0);
                    // Mirror of the RIGHT case: the base leaves out condenserBottomOffset and adds
                    // it only when the side offset exceeds 1.25 * width.
                    double wedgeOffset = (this.tubeBottomOffset * 2) - this.ctrlTopOffset - this.ctrlHeight;
                    double offsetCheck = this.width * 1.25;
                    if (this.ctrlSideOffset > offsetCheck)
                    {
                        wedgeOffset += this.condenserBottomOffset;
                    }

                    // 4 * tubeSideOffset is used as the far Y edge, from which the panel width and
                    // side offset are measured back.
                    location = DPoint3d.FromXYZ(offset, (this.tubeSideOffset * 4) - this.ctrlWidth - this.ctrlSideOffset, wedgeOffset);
                    elementDirection = new DMatrix3d();
                    elementDirection.InitIdentity();

                    RectangularWedge ctrlPanel = new RectangularWedge(this.ctrlWidth, this.ctrlHeight, this.ctrlLength, DVector3d.Zero, location, direction, elementDirection);
                    ctrlPanel.SetWedgeTo90();
                    totalElementsToCreate.AddRange(ctrlPanel.Create3DElements());
                }
                else if (this.ctrlConnectionSide.Equals(Constants.BACK))
                {
                    direction = DVector3d.FromXYZ(0, 1, 0);

                    // Both BACK and FRONT add two small cuboids, ctrlWidth / 12 by ctrlHeight / 4,
                    // on the 45-degree wedge.
                    double curveSize = this.ctrlWidth / 12;
                    double box = this.ctrlHeight / 4;
                    double wedgeOffset = (this.tubeBottomOffset * 2) - this.ctrlTopOffset - this.ctrlHeight;
                    location = DPoint3d.FromXYZ(this.length - this.ctrlWidth - this.ctrlSideOffset, (this.tubeSideOffset * 4) + 0, wedgeOffset);

                    elementDirection = DMatrix3d.Zero;
                    double radiansAngle = Angle.DegreesToRadians(180);
                    Angle angle = Angle.FromRadians(radiansAngle);
                    elementDirection.InitRotation(2, angle);

                    RectangularWedge ctrlPanel1 = new RectangularWedge(this.ctrlWidth, this.ctrlHeight, this.ctrlLength, DVector3d.Zero, location, direction, elementDirection);
                    ctrlPanel1.SetWedgeTo45();
                    totalElementsToCreate.AddRange(ctrlPanel1.Create3DElements());

                    // The cuboids land at 0.875 and 0.125 of ctrlWidth from the panel's X. For
                    // ctrlWidth 24, the first step adds 21 and the next subtracts 18, leaving 3. Z
                    // is lowered by half a cuboid height.
                    location.X = location.X + (this.ctrlWidth * 0.875);
                    location.Z -= box / 2;
                    Cuboid ctrl1 = new Cuboid(curveSize, box, this.ctrlLength, DVector3d.Zero, location, direction, 0.0);
                    totalElementsToCreate.AddRange(ctrl1.Create3DElements());

                    location.X = location.X - (this.ctrlWidth * 0.75);
                    ctrl1 = new Cuboid(curveSize, box, this.ctrlLength, DVector3d.Zero, location, direction, 0.0);
                    totalElementsToCreate.AddRange(ctrl1.Create3DElements());
                }
                else if (this.ctrlConnectionSide.Equals(Constants.FRONT))
                {
                    direction = DVector3d.FromXYZ(0, -1, 0);

                    double curveSize = this.ctrlWidth / 12;
                    double box = this.ctrlHeight / 4;
                    double wedgeOffset = this.condenserBottomOffset + (this.tubeBottomOffset * 2) - this.ctrlTopOffset - this.ctrlHeight;
                    location = DPoint3d.FromXYZ(this.ctrlWidth + this.ctrlSideOffset, 0, wedgeOffset);

                    elementDirection = DMatrix3d.Zero;
                    double radiansAngle = Angle.DegreesToRadians(180);
                    Angle angle = Angle.FromRadians(radiansAngle);
                    elementDirection.InitRotation(2, angle);

                    RectangularWedge ctrlPanel1 = new RectangularWedge(this.ctrlWidth, this.ctrlHeight, this.ctrlLength, DVector3d.Zero, location, direction, elementDirection);
                    ctrlPanel1.SetWedgeTo45();
                    totalElementsToCreate.AddRange(ctrlPanel1.Create3DElements());

                    // Mirrored steps for FRONT: with ctrlWidth 24 the cuboids sit at -21 and then
                    // -3 from the panel's X.
                    location.X = location.X - (this.ctrlWidth * 0.875);
                    location.Z -= box / 2;
                    Cuboid ctrl1 = new Cuboid(curveSize, box, this.ctrlLength, DVector3d.Zero, location, direction, 0.0);
                    totalElementsToCreate.AddRange(ctrl1.Create3DElements());

                    location.X = location.X + (this.ctrlWidth * 0.75);
                    ctrl1 = new Cuboid(curveSize, box, this.ctrlLength, DVector3d.Zero, location, direction, 0.0);
                    totalElementsToCreate.AddRange(ctrl1.Create3DElements());
                }
            }
            catch (Exception)
            {
                throw;
            }

            return totalElementsToCreate;
        }

        public override DPoint3d GetConnectLocation(string side, double connectLength,
                                                    double sideOffset, double bottomOffset, string connectName, bool isPortLocation)
        {
            // Starts at the center line of the tube at Y = 3 * tubeSideOffset. CONDENSER
            // connections switch to the second tube in each branch, and any side not matched falls
            // through to return the zero point.
            DPoint3d location = DPoint3d.Zero;
            double yValue = this.tubeSideOffset * 3;
            double zValue = this.tubeBottomOffset;

            // Comparisons are case-sensitive, which is why setFittingDefaults upper-cases the
            // condenser side strings.
            if (side.Equals(Constants.LEFT))
            {
                // The condenser tube is at Y = tubeSideOffset and condenserBottomOffset higher.
                if (connectName.Equals(Constants.CONDENSER))
                {
                    yValue = this.tubeSideOffset;
                    zValue += this.condenserBottomOffset;
                }

                // On LEFT the reference is the tube's outer +Y edge and its lower face at X = 0.
                // sideOffset is measured inward (-Y) and bottomOffset upward. With width 40, a
                // chilled connection with offsets 10 and 5 lands at (0, 85, 13).
                yValue += this.width / 2;
                zValue -= this.width / 2;

                location = DPoint3d.FromXYZ(0, yValue - sideOffset, zValue + bottomOffset);

                if (isPortLocation)
                {
                    // For a port, the point moves outward by the stub length to the free end of
                    // the connection cylinder.
                    location.X -= connectLength;
                }
            }
            else if (side.Equals(Constants.RIGHT))
            {
                // RIGHT mirrors LEFT at X = length: the reference is the -Y edge and sideOffset is
                // added toward +Y.
                if (connectName.Equals(Constants.CONDENSER))
                {
                    yValue = this.tubeSideOffset;
                    zValue += this.condenserBottomOffset;
                }

                yValue -= this.width / 2;
                zValue -= this.width / 2;

                location = DPoint3d.FromXYZ(this.length, yValue + sideOffset, zValue + bottomOffset);

                if (isPortLocation)
                {
                    location.X += connectLength;
                }
            }
            else if (side.Equals(Constants.TOP))
            {
                if (connectName.Equals(Constants.CONDENSER))
                {
                    yValue = this.tubeSideOffset;
                    zValue += this.condenserBottomOffset;
                }

                // TOP places the point on the tube's upper face, using sideOffset as the X
                // position along the tube; bottomOffset is not used.
                zValue += this.width / 2;

                location = DPoint3d.FromXYZ(sideOffset, yValue, zValue);

                if (isPortLocation)
                {
                    location.Z += connectLength;
                }
            }
            else if (side.Equals(Constants.BACK))
            {
                if (connectName.Equals(Constants.CONDENSER))
                {
                    yValue = this.tubeSideOffset;
                    zValue += this.condenserBottomOffset;
                }

                yValue += this.width / 2;

                // BACK measures sideOffset back from X = length on the +Y face at the center-line
                // height; FRONT measures it from X = 0 on the -Y face. bottomOffset is used by
                // neither.
                location = DPoint3d.FromXYZ(this.length - sideOffset, yValue, zValue);

                if (isPortLocation)
                {
                    location.Y += connectLength;
                }
            }
            else if (side.Equals(Constants.FRONT))
            {
                if (connectName.Equals(Constants.CONDENSER))
                {
                    yValue = this.tubeSideOffset;
                    zValue += this.condenserBottomOffset;
                }

                yValue -= this.width / 2;

                location = DPoint3d.FromXYZ(sideOffset, yValue, zValue);

                if (isPortLocation)
                {
                    location.Y -= connectLength;
                }
            }

            // Zero point when the side is not recognized.
            return location;
        }

        /// <summary>
        /// Validates the properties.
        /// </summary>
        /// <param name="sideOffset">The side offset.</param>
        /// <param name="bottomOffset">The bottom offset.</param>
        /// <param name="diameter">The diameter.</param>
        /// <param name="connectSide">The connect side.</param>
        /// <param name="connectName">Name of the connect.</param>
        /// <returns>bool validation</returns>
        public override bool ValidateProperties(ref double sideOffset, ref double bottomOffset, double diameter, string connectSide, string connectName)
        {
            bool isValidated = false;

            // Negative offsets are made positive and reported as a change, so the caller writes
            // them back.
            if (bottomOffset < 0)
            {
                bottomOffset = Math.Abs(bottomOffset);
                isValidated = true;
            }

            if (sideOffset < 0)
            {
                sideOffset = Math.Abs(sideOffset);
                isValidated = true;
            }

            // diameter is not passed by ref, so the absolute value only affects the clearance
            // check below.
            if (diameter < 0)
            {
                diameter = Math.Abs(diameter);
                isValidated = true;
            }

            // The offsets are recomputed from the width here, so the check does not depend on
            // setFittingDefaults having set them first.
            this.tubeSideOffset = (this.width / 2) + ((this.width / 2) * 0.25);
            this.tubeBottomOffset = (this.width / 2) + ((this.width / 2) * 0.4);

            double yValue = 0;
            // Despite its name, yValue becomes the X of the reference point: 0, or the chiller
            // length for RIGHT.
            if (connectSide.Equals(Constants.RIGHT))
            {
                yValue = this.length;
            }

            double connectionLocationY = this.tubeSideOffset * 3;
            double connectionLocationZ = this.tubeBottomOffset;

            if (connectName.Equals(Constants.CONDENSER))
            {
                connectionLocationY = this.tubeSideOffset;
                connectionLocationZ += this.condenserBottomOffset;
            }

            // Point on the tube's center line at the chosen end, compared below against the
            // connection point computed with zero stub length.
            DPoint3d originalLocation = DPoint3d.FromXYZ(yValue, connectionLocationY, connectionLocationZ);

            DPoint3d newLocation = this.GetConnectLocation(connectSide, 0, sideOffset, bottomOffset, connectName, false);

            // Distances are rounded to 3 decimals, so tiny overshoots below that precision do not
            // trigger a correction.
            double distanceApart = Math.Round(originalLocation.Distance(ref newLocation), 3);
            double offsetTubeRadius = Math.Round(((this.width / 2) - (diameter / 2)) - HvacUtil.ConvertValue(0.001), 3);

            // A connection whose center lies farther from the tube's center line than the tube
            // radius minus the connection radius, less a ConvertValue(0.001) margin, is pulled
            // back inside.
            if (distanceApart > offsetTubeRadius)
            {
                // The point is moved toward the center line by exactly the excess. For LEFT, width
                // 40 and diameter 10, offsets 0 and 0 give a distance of about 28.28 against an
                // allowed 15, ignoring the margin. Both offsets are then rewritten to about 9.39.
                DVector3d direction = DVector3d.FromXYZ(newLocation.X - originalLocation.X, newLocation.Y - originalLocation.Y, newLocation.Z - originalLocation.Z);
                direction.NormalizeInPlace();
                direction.NegateInPlace();
                DPoint3d newProperLocation = new DPoint3d();
                newProperLocation.Init(ref newLocation);
                double moveBy = distanceApart - offsetTubeRadius;
                direction.ScaleInPlace(moveBy);
                newProperLocation.AddInPlace(ref direction);

                // The side offset is solved back from the moved point using the same edge
                // reference as GetConnectLocation. Other sides keep their sideOffset, but
                // bottomOffset below is still rewritten.
                if (connectSide.Equals(Constants.LEFT))
                {
                    connectionLocationY += this.width / 2;
                    sideOffset = connectionLocationY - newProperLocation.Y;
                }
                else if (connectSide.Equals(Constants.RIGHT))
                {
                    connectionLocationY -= this.width / 2;
                    sideOffset = newProperLocation.Y - connectionLocationY;
                }

                // bottomOffset becomes the moved point's height above the tube's lower face.
                connectionLocationZ -= this.width / 2;
                bottomOffset = newProperLocation.Z - connectionLocationZ;

                sideOffset = Math.Round(sideOffset, 3);
                bottomOffset = Math.Round(bottomOffset, 3);

                isValidated = true;
            }

            // True if any value was negated or moved; setFittingDefaults uses this to decide
            // whether to write the offsets back.
            return isValidated;
        }

        /// <summary>
        /// Creates the ElementHolders for the Component
        /// </summary>
        /// <returns>List of ElementHolders created for the Component</returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            try
            {
                // Setup must run first because create3DProfile reads the offsets and port data it
                // computes.
                this.Setup();
                List<ElementHolder> profileElement = this.create3DProfile();
                // create3DProfile always returns a list, so the null check only guards against
                // future changes to that method.
                if (profileElement != null)
                {
                    elements.AddRange(profileElement);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return elements;
        }

        /// <summary>
        /// Used to set the parameters either from schema or initializing from the property list
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            this.setFittingDefaults();

            // The ports are looked up again by ID in _fluidPorts. If an ID is missing or the entry
            // is not a FluidPort, the as-cast gives null and the assignments below throw.
            this.condInPort = BMEndPrepHelper.GetPortByID(this._fluidPorts, this.condInPortId) as FluidPort;
            this.condOutPort = BMEndPrepHelper.GetPortByID(this._fluidPorts, this.condOutPortId) as FluidPort;

            // Port locations are computed with isPortLocation true, which places them at the outer
            // end of each condenser stub.
            this.condInPort.Direction = this.GetConnectDirection(this.condenserInConnectSide);
            this.condInPort.Location = this.GetConnectLocation(this.condenserInConnectSide, this.condenserInLength,
                                                                        this.condenserInSideOffset, this.condenserInBottomOffset,
                                                                        Constants.CONDENSER, true);
            // Both condenser ports are given +Z as their orientation, whichever side they face.
            this.condInPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            this.condInPort.Diameter = this.condenserInDia;

            this.condOutPort.Direction = this.GetConnectDirection(this.condenserOutConnectSide);
            this.condOutPort.Location = this.GetConnectLocation(this.condenserOutConnectSide, this.condenserOutLength,
                                                                         this.condenserOutSideOffset, this.condenserOutBottomOffset,
                                                                         Constants.CONDENSER, true);
            this.condOutPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            this.condOutPort.Diameter = this.condenserOutDia;

            // The origin placement point lies midway in Y between the two tube center lines (Y =
            // tubeSideOffset and 3 * tubeSideOffset), at the top tube's height.
            DPoint3d location = DPoint3d.FromXYZ(0, this.tubeSideOffset * 2, this.tubeBottomOffset);
            this._placementPoints[BMPlacementPoint.Origin].Value = location;
        }
        #endregion
    }
}
