/*
 * Builds the 3D geometry and the two connection ports of a rectangular inline fan from property
 * values read through _bmECObject. Create3DElements calls Setup first, which reads the dimensions,
 * clamps them in ValidateProperties and places the ports; it then builds the body pieces in
 * CreateFanBody and adds a motor housing only for the "BELT_DRIVE" drive type. The order of
 * _fluidPorts is shared state: index 0 must be the round main port and index 1 the rectangular run
 * port. The discharge-side string chooses both the body geometry and where the run port goes.
 */
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// Concrete implementation for Centrifugal Inline Fan Rectangular
    /// </summary>
    /// 
    public class CentrifugalInlineFanRectangular : HVACBaseEquipment
    {
        #region Fields

        /// <summary>
        /// Width of the fan
        /// </summary>
        private double fanWidth;

        /// <summary>
        /// Depth of the fan
        /// </summary>
        private double fanDepth;

        /// <summary>
        /// Length of the fan
        /// </summary>
        private double fanLength;

        /// <summary>
        /// Airflow Diameter
        /// </summary>
        private double airflowDia;

        /// <summary>
        /// Motor Housing width
        /// </summary>
        private double motorHousingWidth;

        /// <summary>
        /// Motor Housing depth
        /// </summary>
        private double motorHousingDepth;

        /// <summary>
        /// Motor Housing Length
        /// </summary>
        private double motorHousingLength;

        /// <summary>
        /// Drive type of the fan
        /// </summary>
        private string type;

        /// <summary>
        /// Discharge side of the fan
        /// </summary>
        private string dischargeSide;

        /// <summary>
        /// Discharge Height
        /// </summary>
        private double dischargeHeight;

        /// <summary>
        /// Discharge Width
        /// </summary>
        private double dischargeWidth;

        /// <summary>
        /// Main Port of the fan
        /// </summary>
        private RoundGasPort mainPort;

        /// <summary>
        /// Run Port of the fan
        /// </summary>
        private RectangularGasPort runPort;

        #endregion Fields

        /// <summary>
        /// Constructor of CentrifugalInlineFanRectangular
        /// </summary>
        public CentrifugalInlineFanRectangular()
        {
            _discipline = (ushort)BMdDiscipline.Equipment;
            _app = new BMApplication();
            _fluidPorts = new List<Port>();
            _placementPoints = new List<PlacementPoint>();
            //Create and Populate the Ports
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            // Main is added before run on purpose: Setup casts _fluidPorts[0] to RoundGasPort and
            // _fluidPorts[1] to RectangularGasPort, and CreateFanBody copies the port locations
            // into an array of exactly two.
            _fluidPorts.Add(mainPort);
            _fluidPorts.Add(runPort);
        }

        /// <summary>
        /// Overriden method that creates 3D elements
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            // Setup has to run before any geometry is built, so the fields hold current property
            // values and the port locations read by CreateFanBody are already placed.
            this.Setup();
            List<ElementHolder> elementList = new List<ElementHolder>();
            elementList.AddRange(CreateFanBody());
            // The comparison is exact and case-sensitive, so any other drive value produces the
            // body alone.
            if (type == "BELT_DRIVE")
            {
                elementList.AddRange(MotorHousing());
            }
            return elementList;
        }

        /// <summary>
        /// To do validations on Properties and fix it.
        /// </summary>
        public void ValidateProperties()
        {
            // A housing dimension that is not strictly smaller than the matching fan dimension
            // drops to 87.5% of it; for example, fanDepth 400 with housing depth 400 becomes 350,
            // while 300 stays 300. The discharge height may equal the fan depth but not exceed it,
            // and the discharge width is clamped later in CreateFanBody, against length or width
            // depending on the side.
            if (motorHousingDepth >= fanDepth)
            {
                motorHousingDepth = fanDepth * 0.875;
            }
            if (motorHousingWidth >= fanWidth)
            {
                motorHousingWidth = fanWidth * 0.875;
            }
            if (motorHousingLength >= fanLength)
            {
                motorHousingLength = fanLength * 0.875;
            }
            if (dischargeHeight > fanDepth)
            {
                dischargeHeight = fanDepth;
            }
        }

        /// <summary>
        /// To create the main fan body
        /// </summary>
        /// <returns></returns>
        public List<ElementHolder> CreateFanBody()
        {
            List<ElementHolder> elementList = new List<ElementHolder>();
            BMGatheredElement gatheringTool = _app.CreateGatheredElement();
            // A quarter turn is used to swing the cursor onto a side face for the RIGHT and LEFT
            // discharges.
            double rangeAngle = Angle.DegreesToRadians(90);
            DPoint3d[] vertices = new DPoint3d[4];
            ElementHolder[] lines = new ElementHolder[4];
            ElementHolder outline = null;
            // The profile is a rectangle in the YZ plane at x = 0, centred on the origin; with
            // width 600 and depth 400 its corners are (0, ±300, ±200). The four lines are joined
            // into a closed shape that the side-discharge branches project along X.
            vertices[0] = DPoint3d.FromXYZ(0, fanWidth * 0.5, fanDepth * 0.5);
            vertices[1] = DPoint3d.FromXYZ(0, fanWidth * 0.5, -fanDepth * 0.5);
            vertices[2] = DPoint3d.FromXYZ(0, -fanWidth * 0.5, -fanDepth * 0.5);
            vertices[3] = DPoint3d.FromXYZ(0, -fanWidth * 0.5, fanDepth * 0.5);
            lines[0] = _app.CreateLineElement(vertices[0], vertices[1]);
            lines[1] = _app.CreateLineElement(vertices[1], vertices[2]);
            lines[2] = _app.CreateLineElement(vertices[2], vertices[3]);
            lines[3] = _app.CreateLineElement(vertices[3], vertices[0]);
            outline = _app.CreateComplexShapeElement(lines, 0);
            // The array holds two entries, matching the two ports added in the constructor; a list
            // with more ports would throw here. The locations are the ones Setup has just set.
            DPoint3d[] fluidPortLocations = new DPoint3d[2];
            int i = 0;
            // Each entry is cast to GasPort by the foreach, so every port in the list must be a
            // GasPort.
            foreach (GasPort port in _fluidPorts)
            {
                fluidPortLocations[i++] = port.Location;
            }
            gatheringTool.Cursor.Initialize();
            gatheringTool.Cursor.Translate(DPoint3d.FromXYZ(0, 0, 0));
            BMechEndData mainShape = new BMechEndData
            {
                Width = fanWidth,
                Depth = fanDepth,
                Shape = BMdEndShape.Rectangular
            };
            BMechEndData dimensions = new BMechEndData
            {
                Width = fanLength,
                Depth = fanDepth,
                Shape = BMdEndShape.Rectangular
            };
            BMechEndData airFlow = new BMechEndData
            {
                Width = airflowDia,
                Depth = airflowDia,
                Shape = BMdEndShape.Round
            };
            // The first piece is a round surface with the airflow diameter at both ends and length
            // 2.0, placed at the origin where Setup puts the main port.
            gatheringTool.AddSurface(
              airFlow,
              airFlow,
              DPoint3d.Zero,
              BMdGraphicsType.Center,
              BMdComponentType.OuterBody,
              2.0);
            // Each Create call turns what was added since the previous call into one element.
            // Initialize is called again before the next piece, so it starts from the same cursor
            // state as the first.
            elementList.Add(gatheringTool.Create());
            gatheringTool.Cursor.Initialize();
            gatheringTool.Cursor.Translate(DPoint3d.FromXYZ(0, 0, 0));
            // Subtracting the round airflow shape from the width-by-depth rectangle gives an end
            // face with a round opening for the inlet.
            gatheringTool.AddDifference(mainShape, airFlow, DPoint3d.Zero, BMdComponentType.OuterBody, BMdGraphicsType.Center);
            elementList.Add(gatheringTool.Create());
            gatheringTool.Cursor.Initialize();


            // RIGHT and LEFT differ only in the sign of the first cursor offset. The width is
            // clamped to fanLength because a side opening lies along the fan length.
            if (dischargeSide == "RIGHT")
            {
                if (dischargeWidth > fanLength)
                {
                    dischargeWidth = fanLength;
                }
                // The rectangle outline is projected fanLength along +X, and the port locations
                // are passed in for face removal.
                gatheringTool.AddProjectedSurfaceWithFaceRemoval(
                    outline,
                    fluidPortLocations,
                    BMdGraphicsType.Center,
                    BMdComponentType.OuterBody,
                    fanLength,
                    DPoint3d.FromXYZ(1, 0, 0));
                elementList.Add(gatheringTool.Create());
                // The cursor is not reset after the previous Create, so the quarter turn and the
                // half-width, half-length move act on its current state and place the panel on the
                // discharge side.
                gatheringTool.Cursor.Rotate(BMdCursorDirection.Right, rangeAngle);
                gatheringTool.Cursor.Translate(DPoint3d.FromXYZ(-fanWidth * 0.5, -fanLength * 0.5, 0));
                BMechEndData dischargeShapeRight = new BMechEndData
                {
                    Width = dischargeWidth,
                    Depth = dischargeHeight,
                    Shape = BMdEndShape.Rectangular
                };
                // The length-by-depth panel minus the discharge rectangle gives the side panel
                // with its opening.
                gatheringTool.AddDifference(dimensions, dischargeShapeRight, DPoint3d.Zero, BMdComponentType.OuterBody, BMdGraphicsType.Center);
                elementList.Add(gatheringTool.Create());
                // Returning here skips the remaining side tests.
                return elementList;
            }

            if (dischargeSide == "LEFT")
            {
                if (dischargeWidth > fanLength)
                {
                    dischargeWidth = fanLength;
                }
                gatheringTool.AddProjectedSurfaceWithFaceRemoval(
                    outline,
                    fluidPortLocations,
                    BMdGraphicsType.Center,
                    BMdComponentType.OuterBody,
                    fanLength,
                    DPoint3d.FromXYZ(1, 0, 0));
                elementList.Add(gatheringTool.Create());
                gatheringTool.Cursor.Rotate(BMdCursorDirection.Right, rangeAngle);
                gatheringTool.Cursor.Translate(DPoint3d.FromXYZ(fanWidth * 0.5, -fanLength * 0.5, 0));
                BMechEndData dischargeShapeLeft = new BMechEndData
                {
                    Width = dischargeWidth,
                    Depth = dischargeHeight,
                    Shape = BMdEndShape.Rectangular
                };
                gatheringTool.AddDifference(dimensions, dischargeShapeLeft, DPoint3d.Zero, BMdComponentType.OuterBody, BMdGraphicsType.Center);
                elementList.Add(gatheringTool.Create());
                return elementList;
            }

            // Both "BACK" and "Back" are accepted, while RIGHT and LEFT match only in upper case.
            // Any other value returns just the two inlet pieces.
            if (dischargeSide == "BACK" || dischargeSide == "Back")
            {
                // A back opening lies in the width-by-depth face, so its width is capped at
                // fanWidth rather than fanLength.
                if (dischargeWidth > fanWidth)
                {
                    dischargeWidth = fanWidth;
                }
                // Here the body is a rectangular surface of the full cross-section with length
                // fanLength, instead of the projected outline used by the side branches.
                gatheringTool.AddSurface(
                    mainShape,
                    mainShape,
                    DPoint3d.Zero,
                    BMdGraphicsType.Center,
                    BMdComponentType.OuterBody,
                    fanLength);
                elementList.Add(gatheringTool.Create());
                BMechEndData dischargeShapeBack = new BMechEndData
                {
                    Width = dischargeWidth,
                    Depth = dischargeHeight,
                    Shape = BMdEndShape.Rectangular
                };
                gatheringTool.AddDifference(mainShape, dischargeShapeBack, DPoint3d.Zero, BMdComponentType.OuterBody, BMdGraphicsType.Center);
                elementList.Add(gatheringTool.Create());
            }
            return elementList;
        }

        /// <summary>
        /// To create motor housing if drive type is belt drive
        /// </summary>
        /// <returns></returns>
        public List<ElementHolder> MotorHousing()
        {
            List<ElementHolder> elementList = new List<ElementHolder>();
            BMGatheredElement gatheringTool = _app.CreateGatheredElement();
            BMechEndData motorHousingShape = new BMechEndData
            {
                Width = motorHousingWidth,
                Depth = motorHousingDepth,
                Shape = BMdEndShape.Rectangular
            };
            gatheringTool.Cursor.Initialize();
            // The X offset centres the housing along the fan, and the Z offset puts its centre
            // half a housing depth above the top face. For example, fanLength 1000 and housing
            // length 600 give x = 200; fanDepth 400 and housing depth 350 give z = 375. This
            // depends on ValidateProperties having kept the housing smaller than the fan.
            gatheringTool.Cursor.Translate(DPoint3d.FromXYZ((fanLength - motorHousingLength) * 0.5, 0, fanDepth * 0.5 + motorHousingDepth * 0.5));
            // The housing is added as a solid of length motorHousingLength, unlike the surfaces
            // used for the fan body.
            gatheringTool.AddSolid(motorHousingShape, motorHousingShape, DPoint3d.Zero, BMdGraphicsType.Center, BMdComponentType.OuterBody, motorHousingLength);
            elementList.Add(gatheringTool.Create());
            return elementList;
        }

        /// <summary>
        /// Method where driving dimensions are populated
        /// </summary>
        public override void Setup()
        {
            // The flag only records that Setup has run. Everything below runs on every call, so
            // the properties are re-read each time.
            if (!_initialized)
            {
                _initialized = true;
            }

            PopulatePorts();

            // Each call overwrites these fields with the stored property values, which discards
            // any clamping done by an earlier call before ValidateProperties runs again.
            fanWidth = _bmECObject.GetDoubleValue("FAN_WIDTH");
            fanDepth = _bmECObject.GetDoubleValue("FAN_DEPTH");
            fanLength = _bmECObject.GetDoubleValue("FAN_LENGTH");
            airflowDia = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            motorHousingWidth = _bmECObject.GetDoubleValue("MOTOR_HOUSING_WIDTH");
            motorHousingDepth = _bmECObject.GetDoubleValue("MOTOR_HOUSING_DEPTH");
            motorHousingLength = _bmECObject.GetDoubleValue("MOTOR_HOUSING_LENGTH");
            type = _bmECObject.GetStringValue("TYPE_OF_DRIVE");
            dischargeSide = _bmECObject.GetStringValue("RUN_SIDE");
            dischargeHeight = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            dischargeWidth = _bmECObject.GetDoubleValue("RUN_WIDTH");

            // Clamping has to come after the reads and before the ports are sized, because the run
            // port takes the clamped dischargeWidth and dischargeHeight.
            ValidateProperties();

            //Assign ports
            mainPort = _fluidPorts[0] as RoundGasPort;
            // Both fields are re-read from the list after PopulatePorts, so they refer to the
            // objects now at index 0 and 1. An as cast yields null if an entry is of another type.
            runPort = _fluidPorts[1] as RectangularGasPort;

            //Port positioning
            DVector3d orientation = DVector3d.FromXYZ(0, 0, 1);
            // The main port sits at the origin facing -X, so the inlet is at x = 0 and the fan
            // body extends toward +X.
            DPoint3d mainPortLocation = DPoint3d.FromXYZ(0, 0, 0);
            DVector3d mainPortDirection = DVector3d.FromXYZ(-1, 0, 0);
            mainPort.Location = mainPortLocation;
            mainPort.Orientation = orientation;
            mainPort.Direction = mainPortDirection;
            mainPort.Diameter = airflowDia;

            // For back discharge the run port sits at the far end, (fanLength, 0, 0), facing +X.
            // For any discharge value other than the three handled here, the run port keeps its
            // previous placement and size.
            if (dischargeSide == "BACK" || dischargeSide == "Back")
            {
                DPoint3d runPortLocation = DPoint3d.FromXYZ(fanLength, 0, 0);
                DVector3d runPortDirection = DVector3d.FromXYZ(1, 0, 0);
                runPort.Location = runPortLocation;
                runPort.Orientation = orientation;
                runPort.Direction = runPortDirection;
                runPort.Width = dischargeWidth;
                runPort.Height = dischargeHeight;
            }

            if (dischargeSide == "RIGHT")
            {
                // The RIGHT port sits at mid-length on the -Y face. With length 1000 and width 600
                // it is at (500, -300, 0) facing (0, -1, 0).
                DPoint3d runPortLocation = DPoint3d.FromXYZ(fanLength * 0.5, -fanWidth * 0.5, 0);
                DVector3d runPortDirection = DVector3d.FromXYZ(0, -1, 0);
                runPort.Location = runPortLocation;
                runPort.Orientation = orientation;
                runPort.Direction = runPortDirection;
                runPort.Width = dischargeWidth;
                runPort.Height = dischargeHeight;
            }

            if (dischargeSide == "LEFT")
            {
                // LEFT mirrors RIGHT across the XZ plane, giving the +Y face and a +Y direction.
                DPoint3d runPortLocation = DPoint3d.FromXYZ(fanLength * 0.5, fanWidth * 0.5, 0);
                DVector3d runPortDirection = DVector3d.FromXYZ(0, 1, 0);
                runPort.Location = runPortLocation;
                runPort.Orientation = orientation;
                runPort.Direction = runPortDirection;
                runPort.Width = dischargeWidth;
                runPort.Height = dischargeHeight;
            }
        }
    }
}
