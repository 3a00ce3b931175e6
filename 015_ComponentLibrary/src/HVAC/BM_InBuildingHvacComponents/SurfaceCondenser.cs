using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.HvacComponents;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;
using MstnMath = System.Math;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// This class describes a surface condenser.
    /// </summary>
    public class SurfaceCondenser : HVACBaseEquipment
    {
        // Private variables
        private double condenserWidth, condenserDepth, condenserHeight, airflowDia;
        private double airflowLength, lowerHeight, upperHeight, distRefrigOut;
        private string numberOfRefrigPorts;
        private int numberOfFans, maxNumOfFans;
        private double refrigPortDia, overflowDia, makeUpDia;
        private double drainDia, refrigPortDistance, spaceRefrigPorts, overflowHeight;
        private string portSide;
        private int signValue1, signValue2;
        private DVector3d orientation, direction;
        private FluidPort outletPort1;

        /// <summary>
        /// Initializes a new instance of the <see cref="SurfaceCondenser"/> class.
        /// </summary>
        public SurfaceCondenser()
        {
            _app = new BMApplication();
            // Set the discipline to CHW
            _discipline = (ushort)BMdDiscipline.CHW;

            // Create collections
            _fluidPorts = new List<Port>();
            _placementPoints = new List<PlacementPoint>();

            // Create the port.
            outletPort1 = new FluidPort();
            outletPort1.ID = 1;
            outletPort1.Name = "OUTLET_PORT_1";
            _fluidPorts.Add(outletPort1);
        }

        /// <summary>
        /// Create3Ds the elements.
        /// </summary>
        /// <returns>A list of 3D elements.</returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> holder = new List<ElementHolder>();
            try
            {
                // Obtain the properties of the family members.
                Setup();

                // Create the condenser body.
                holder.AddRange(CondenserBody());

                // Setup has already called Port_Side_Properties, so the default case uses the
                // signs it set. A side other than LEFT, RIGHT or BOTH leaves both signs at their
                // earlier values.
                switch (portSide)
                {
                    // portSide is overwritten here, but Setup reads PORT_SIDE again at the start
                    // of every call, so the next call still sees BOTH. Each side's signs must be
                    // set before CreateOutlets, which reads them.
                    case "BOTH":
                        // Create the port on the one side.
                        portSide = "LEFT";
                        Port_Side_Properties();
                        holder.AddRange(CreateOutlets());

                        // Create the port on the opposite side.
                        portSide = "RIGHT";
                        Port_Side_Properties();
                        holder.AddRange(CreateOutlets());
                        break;

                    default:
                        // Create the ports on the specified side.
                        holder.AddRange(CreateOutlets());
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return holder;
        }

        // This method created the condenser body.
        /// <summary>
        /// Condensers the body.
        /// </summary>
        /// <returns>A list of 3D elements.</returns>
        public List<ElementHolder> CondenserBody()
        {
            List<ElementHolder> holder1 = new List<ElementHolder>();

            DPoint3d[] points1st = new DPoint3d[4];
            ElementHolder e1 = null, e2 = null;

            // Define an array of points.
            points1st[0] = DPoint3d.FromXYZ((-condenserDepth * 0.5), (-condenserWidth * 0.5), 0);
            points1st[1] = DPoint3d.FromXYZ((condenserDepth * 0.5), (-condenserWidth * 0.5), 0);
            points1st[2] = DPoint3d.FromXYZ((condenserDepth * 0.5), (condenserWidth * 0.5), 0);
            points1st[3] = DPoint3d.FromXYZ((-condenserDepth * 0.5), (condenserWidth * 0.5), 0);

            // Create a solid of the condenser.
            double angle = MstnMath.PI * 0.5;

            BMGatheredElement ge1 = _app.CreateGatheredElement();
            // After this rotation the offsets below are written with the cursor's X along the
            // height (lowerHeight, airflowLength) and Z across the depth.
            ge1.Cursor.Rotate(BMdCursorDirection.Y, -angle);

            BMechEndData mainBodyData = new BMechEndData();
            mainBodyData.Width = condenserWidth;
            mainBodyData.Depth = condenserDepth;
            mainBodyData.Shape = BMdEndShape.Rectangular;

            BMechEndData airflowData = new BMechEndData();
            airflowData.Width = airflowDia;
            airflowData.Depth = airflowDia;
            airflowData.Shape = BMdEndShape.Circular;

            ge1.AddSurface(mainBodyData, mainBodyData, DPoint3d.Zero, BMdGraphicsType.Transient, BMdComponentType.Supply, condenserHeight);
            holder1.Add(ge1.Create());

            // Outline of the base face at z = 0, centred on the origin, with depth along X and
            // width along Y.
            e1 = _app.CreateShapeElement(points1st, 0);
            holder1.Add(e1);

            // Create the enclosure for the fan.
            if (numberOfFans == 1)
            {
                ge1.AddDifference(mainBodyData, airflowData, DPoint3d.Zero, BMdComponentType.Supply, BMdGraphicsType.Transient);
                holder1.Add(ge1.Create());

                ge1.AddSurface(airflowData, airflowData, DPoint3d.Zero, BMdGraphicsType.Transient, BMdComponentType.Supply, airflowLength);
                holder1.Add(ge1.Create());
            }
            else if (numberOfFans == 2)
            {
                // Create the solid with 2 cicular holes.
                DPoint3d[] points2nd = new DPoint3d[4];
                ElementHolder e3 = null;
                DMatrix3d matrix = new DMatrix3d();
                // The rotation angle is zero, so the hole circles keep the default orientation on
                // the top face.
                double degree = Angle.DegreesToRadians(0);
                Angle circleAngle = Angle.FromRadians(degree);
                matrix.InitRotation(1, circleAngle);
                points2nd[0] = DPoint3d.FromXYZ((-condenserDepth * 0.5), (-condenserWidth * 0.5), condenserHeight);
                points2nd[1] = DPoint3d.FromXYZ((condenserDepth * 0.5), (-condenserWidth * 0.5), condenserHeight);
                points2nd[2] = DPoint3d.FromXYZ((condenserDepth * 0.5), (condenserWidth * 0.5), condenserHeight);
                points2nd[3] = DPoint3d.FromXYZ((-condenserDepth * 0.5), (condenserWidth * 0.5), condenserHeight);
                e2 = _app.CreateShapeElement(points2nd, 0);

                ElementHolder[] holes = new ElementHolder[2];
                // Hole centres at x = ±depth/4 split the depth in halves. For example, depth 40
                // puts them at -10 and 10, each with radius airflowDia/2.
                holes[0] = _app.CreateEllipseElement(DPoint3d.FromXYZ(-condenserDepth * 0.25, 0, condenserHeight), airflowDia * 0.5, airflowDia * 0.5, matrix, 0);
                holes[1] = _app.CreateEllipseElement(DPoint3d.FromXYZ(condenserDepth * 0.25, 0, condenserHeight), airflowDia * 0.5, airflowDia * 0.5, matrix, 0);

                e3 = _app.CreateShapeWithHoles(e2, holes);
                holder1.Add(e3);

                // Create the samller cylinder on top of the surface condenser.
                ge1.Cursor.Translate(DPoint3d.FromXYZ(0, 0, -condenserDepth * 0.25));
                // The cursor starts at Z = -depth/4 and each pass steps Z by depth/2 to reach
                // +depth/4, matching the hole centres. The X step of -airflowLength offsets the
                // fan length so both fans start at the same height.
                for (int i = 1; i <= 2; ++i)
                {
                    ge1.AddSurface(airflowData, airflowData, DPoint3d.Zero, BMdGraphicsType.Transient, BMdComponentType.Supply, airflowLength);
                    holder1.Add(ge1.Create());

                    ge1.Cursor.Translate(DPoint3d.FromXYZ(-airflowLength, 0, condenserDepth * 0.5));
                }
            }

            // Create the fan cavity.
            ge1.Cursor.Initialize();
            ge1.Cursor.Rotate(BMdCursorDirection.Y, -angle);
            // For example, lowerHeight 20, distRefrigOut 3 and refrigPortDistance 6 give a start
            // of 32. The loop steps back by the same 12, so the second band starts at lowerHeight.
            ge1.Cursor.Translate(DPoint3d.FromXYZ(lowerHeight + distRefrigOut * 2 + refrigPortDistance, 0, 0));

            BMechEndData cavityData = new BMechEndData();
            // The cavity is one converted unit larger than the body each way, so subtracting the
            // body leaves a thin band around it.
            cavityData.Width = condenserWidth + HvacUtil.ConvertValue(1);
            cavityData.Depth = condenserDepth + HvacUtil.ConvertValue(1);
            cavityData.Shape = BMdEndShape.Rectangular;

            for (int i = 1; i <= 2; ++i)
            {
                ge1.AddDifference(cavityData, mainBodyData, DPoint3d.Zero, BMdComponentType.Supply, BMdGraphicsType.Transient);
                holder1.Add(ge1.Create());

                ge1.Cursor.Translate(DPoint3d.FromXYZ(-(distRefrigOut * 2 + refrigPortDistance), 0, 0));
            }

            return holder1;
        }

        // This method creates the outlets of the condenser.
        /// <summary>
        /// Creates the outlets.
        /// </summary>
        /// <returns>A list of 3D elements.</returns>
        public List<ElementHolder> CreateOutlets()
        {
            List<ElementHolder> outletsHolder = new List<ElementHolder>();

            // Create the refrigeration port(s).
            BMGatheredElement ge2 = _app.CreateGatheredElement();
            ge2.Cursor.Initialize();

            BMechEndData refrigPort = new BMechEndData();
            refrigPort.Width = refrigPortDia;
            refrigPort.Depth = refrigPortDia;
            refrigPort.Shape = BMdEndShape.Circular;

            // Setup upper-cases the value before these comparisons. Any value other than ONE or
            // TWO draws no refrigeration ports, only the drain, make-up and overflow.
            if (numberOfRefrigPorts.Equals("ONE"))
            {
                // signValue1 picks the face: -1 for x = -depth/2 and +1 for x = +depth/2. Stubs
                // are 5 long and point outward. The first port sits at lowerHeight +
                // distRefrigOut, the same height Setup gives outletPort1.
                ge2.Cursor.Translate(DPoint3d.FromXYZ(signValue1 * condenserDepth * 0.5, 0, lowerHeight + distRefrigOut));

                for (int i = 1; i <= 2; ++i)
                {
                    ge2.AddSurface(refrigPort, refrigPort, DPoint3d.Zero, BMdGraphicsType.Transient, BMdComponentType.Supply, signValue1 * 5);
                    outletsHolder.Add(ge2.Create());

                    // signValue2 * 5 is the negative of the stub length, so the X position stays
                    // on the face. Each port sits refrigPortDistance above the last; for example,
                    // 20 + 3 gives ports at 23 and 29 with a distance of 6.
                    ge2.Cursor.Translate(DPoint3d.FromXYZ(signValue2 * 5, 0, refrigPortDistance));
                }
            }

            if (numberOfRefrigPorts.Equals("TWO"))
            {
                // Draw the refrigeration in ports.
                ge2.Cursor.Translate(DPoint3d.FromXYZ(signValue1 * condenserDepth * 0.5, spaceRefrigPorts * 0.5, lowerHeight + distRefrigOut));

                for (int i = 1; i <= 2; ++i)
                {
                    ge2.AddSurface(refrigPort, refrigPort, DPoint3d.Zero, BMdGraphicsType.Transient, BMdComponentType.Supply, signValue1 * 5);
                    outletsHolder.Add(ge2.Create());

                    ge2.Cursor.Translate(DPoint3d.FromXYZ(signValue2 * 5, 0, refrigPortDistance));
                }

                // After the in loop the cursor is two distances up. This step returns it to the
                // upper in-port height and moves Y from +space/2 to -space/2, so the out ports
                // mirror the in ports while the next loop walks down.
                ge2.Cursor.Translate(DPoint3d.FromXYZ(0, -spaceRefrigPorts, -refrigPortDistance));

                // Draw the refrigeration out ports.
                for (int i = 1; i <= 2; ++i)
                {
                    ge2.AddSurface(refrigPort, refrigPort, DPoint3d.Zero, BMdGraphicsType.Transient, BMdComponentType.Supply, signValue1 * 5);
                    outletsHolder.Add(ge2.Create());

                    ge2.Cursor.Translate(DPoint3d.FromXYZ(signValue2 * 5, 0, -refrigPortDistance));
                }
            }

            // Create the drain at the bottom.
            ge2.Cursor.Initialize();

            BMechEndData drainData = new BMechEndData();
            drainData.Width = drainDia;
            drainData.Depth = drainDia;
            drainData.Shape = BMdEndShape.Circular;

            // Pow(signValue2, 2) is 1 for either side and 0 only while the signs are unset, so the
            // drain sits at z = 3. The Y of width/2 - drainDia keeps it one diameter in from the
            // edge.
            ge2.Cursor.Translate(DPoint3d.FromXYZ(signValue1 * condenserDepth * 0.5, condenserWidth * 0.5 - drainDia, MstnMath.Pow(signValue2, 2) * 3));
            ge2.AddSurface(drainData, drainData, DPoint3d.Zero, BMdGraphicsType.Transient, BMdComponentType.Supply, signValue1 * 2);
            outletsHolder.Add(ge2.Create());

            // Create the make up port at the bottom.
            BMechEndData makeupData = new BMechEndData();
            makeupData.Width = makeUpDia;
            makeupData.Depth = makeUpDia;
            makeupData.Shape = BMdEndShape.Circular;

            ge2.Cursor.Initialize();
            ge2.Cursor.Translate(DPoint3d.FromXYZ(signValue1 * condenserDepth * 0.5, condenserWidth * 0.5 - makeUpDia, lowerHeight * 0.5));
            ge2.AddSurface(makeupData, makeupData, DPoint3d.Zero, BMdGraphicsType.Transient, BMdComponentType.Supply, signValue1 * 2);
            outletsHolder.Add(ge2.Create());

            // Create the overflow port at the top.
            BMechEndData overflowData = new BMechEndData();
            overflowData.Width = overflowDia;
            overflowData.Depth = overflowDia;
            overflowData.Shape = BMdEndShape.Circular;

            ge2.Cursor.Initialize();
            ge2.Cursor.Translate(DPoint3d.FromXYZ(signValue1 * condenserDepth * 0.5, -condenserWidth * 0.25, MstnMath.Pow(signValue2, 2) * overflowHeight));
            ge2.AddSurface(overflowData, overflowData, DPoint3d.Zero, BMdGraphicsType.Transient, BMdComponentType.Supply, signValue1 * 2);
            outletsHolder.Add(ge2.Create());

            return outletsHolder;
        }

        // Setup the signValue1 and signValue2 variables.
        /// <summary>
        /// Port sides the properties.
        /// </summary>
        public void Port_Side_Properties()
        {
            // BOTH takes the left signs, so Setup places outletPort1 on the left face for BOTH.
            // Whenever a branch runs, signValue2 is the negative of signValue1.
            if (portSide.Equals("LEFT") || portSide.Equals("BOTH"))
            {
                signValue1 = -1;
                signValue2 = 1;
            }

            if (portSide.Equals("RIGHT"))
            {
                signValue1 = 1;
                signValue2 = -1;
            }
        }

        // This method validates the properties of the condenser body and its ports.
        /// <summary>
        /// Validates the properties.
        /// </summary>
        public void ValidateProperties()
        {
            // Ensure the fan diameter is not larger than the condenser's width or depth.
            if (airflowDia >= condenserWidth || airflowDia >= condenserDepth)
            {
                if (condenserDepth <= condenserWidth)
                {
                    // For example, depth 40 and width 60 clamp the fan to 30, three quarters of
                    // the smaller side.
                    airflowDia = condenserDepth * 0.75;
                    _bmECObject.SetDoubleValue("FAN_DIAMETER", airflowDia);
                }
                else
                {
                    airflowDia = condenserWidth * 0.75;
                }

                _bmECObject.SetDoubleValue("FAN_DIAMETER", airflowDia);
            }

            // Ensure the port distance is not less than the refrigeration port diameter.
            if (refrigPortDistance <= refrigPortDia * 1.25)
            {
                // This clamp must run before the distRefrigOut check, which compares against the
                // clamped distance.
                refrigPortDistance = refrigPortDia * 1.25;
                _bmECObject.SetDoubleValue("DISTANCE_BETWEEN_REFRIG_IN_OUT", refrigPortDistance);
            }

            // Ensure the refrigeration out port height is not larger than the refrigeration in port and its default value is not zero.
            if (distRefrigOut <= 0 || distRefrigOut >= refrigPortDistance)
            {
                // The accepted range is strictly between 0 and refrigPortDistance. For example, a
                // port diameter of 4 resets it to 3.
                distRefrigOut = refrigPortDia * 0.75;
                _bmECObject.SetDoubleValue("DISTANCE_REFRIG_OUT_FROM_LOWER", distRefrigOut);
            }

            // Ensure the space between the refrigeration in ports is not too small or too large.
            if (spaceRefrigPorts <= condenserWidth * 0.125 || spaceRefrigPorts >= condenserWidth - HvacUtil.ConvertValue(10))
            {
                // The accepted range is strictly between width/8 and width minus ConvertValue(10).
                // Anything outside it resets to the midpoint, width/2.
                spaceRefrigPorts = condenserWidth * 0.5;
                _bmECObject.SetDoubleValue("SPACE_BETWEEN_IN_TO_IN_PORTS", spaceRefrigPorts);
            }

            // Ensure the condenser does not have more than two fans.
            if (numberOfFans > maxNumOfFans)
            {
                // Only the upper bound is enforced. Zero or negative counts pass through, and
                // CondenserBody then draws no fan. This clamp must precede the next check, which
                // tests for the maximum.
                numberOfFans = maxNumOfFans;
                _bmECObject.SetIntValue("NUMBER_OF_FANS", numberOfFans);
            }

            // Ensure the fan diameter is not larger than the condenser's width or depth when there are multiple fans.
            if (numberOfFans == maxNumOfFans && airflowDia >= condenserDepth * 0.5)
            {
                // With two fans each hole must fit in half the depth. For example, depth 40 gives
                // a diameter of 12.
                airflowDia = condenserDepth * 0.3;
                _bmECObject.SetDoubleValue("FAN_DIAMETER", airflowDia);
            }

            // Ensure the ports diameter is not larger than the condenser's width or depth.
            if (refrigPortDia >= condenserWidth * 0.25)
            {
                refrigPortDia = condenserWidth * 0.125;
                _bmECObject.SetDoubleValue("REFRIG_PORT_DIAMETER", refrigPortDia);
            }
        }

        // Get the properties of the condenser.
        /// <summary>
        /// Setups this instance.
        /// </summary>
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }
            PopulatePorts();

            // Get the condenser body properties.
            maxNumOfFans = 2;
            condenserDepth = _bmECObject.GetDoubleValue("CONDENSER_DEPTH");
            condenserWidth = _bmECObject.GetDoubleValue("CONDENSER_WIDTH");
            condenserHeight = _bmECObject.GetDoubleValue("CONDENSER_HEIGHT");
            airflowDia = _bmECObject.GetDoubleValue("FAN_DIAMETER");
            airflowLength = _bmECObject.GetDoubleValue("FAN_LENGTH");
            refrigPortDia = _bmECObject.GetDoubleValue("REFRIG_PORT_DIAMETER");
            overflowDia = _bmECObject.GetDoubleValue("OVERFLOW_DIAMETER");
            makeUpDia = _bmECObject.GetDoubleValue("MAKE_UP_DIAMETER");
            drainDia = _bmECObject.GetDoubleValue("DRAIN_DIAMETER");
            refrigPortDistance = _bmECObject.GetDoubleValue("DISTANCE_BETWEEN_REFRIG_IN_OUT");
            numberOfRefrigPorts = _bmECObject.GetStringValue("PAIR_OF_REFRIG_PORTS");
            // Upper-casing makes the ONE/TWO and side comparisons case-insensitive.
            numberOfRefrigPorts = numberOfRefrigPorts.ToUpper();
            distRefrigOut = _bmECObject.GetDoubleValue("DISTANCE_REFRIG_OUT_FROM_LOWER");
            lowerHeight = _bmECObject.GetDoubleValue("LOWER_CONDENSER_HEIGHT");
            upperHeight = _bmECObject.GetDoubleValue("UPPER_CONDENSER_HEIGHT");
            spaceRefrigPorts = _bmECObject.GetDoubleValue("SPACE_BETWEEN_IN_TO_IN_PORTS");
            overflowHeight = _bmECObject.GetDoubleValue("OVERFLOW_HEIGHT");
            numberOfFans = _bmECObject.GetIntValue("NUMBER_OF_FANS");
            portSide = _bmECObject.GetStringValue("PORT_SIDE");
            portSide = portSide.ToUpper();

            // Pass the signValue1 and signValue2 variables.
            ValidateProperties();
            // maxNumOfFans is set above before validation reads it. Validation runs before the
            // signs are set, and both precede the port data, which uses the validated values and
            // signValue1.
            Port_Side_Properties();

            // Assign orientation and direction
            orientation = DVector3d.FromXYZ(1, 0, 0);
            direction = DVector3d.FromXYZ(-1, 0, 0);

            // Write port data for OUTLET_PORT_1
            outletPort1.Location = DPoint3d.FromXYZ((signValue1 * condenserDepth * 0.5 + signValue1 * 5), 0, lowerHeight + distRefrigOut);
            outletPort1.Orientation = orientation;
            outletPort1.Direction = direction;
            outletPort1.Diameter = refrigPortDia;
        }

    }
}
