/*
 * Builds the 3D body and the two connection ports of a centrifugal fan from nine double properties
 * read off its EC object. Setup loads those values, corrects them through ValidateProperties, and
 * places a rectangular port at the casing opening and a round port at the end of the round duct.
 * Create3DElements calls Setup, then joins the round duct, scroll casing, stand and motor box into
 * one element list. The geometry methods share the dimension fields, so call order matters:
 * FanBoxBody turns fanAngle into radians in place, FanStand1 may widen motorHousingWidth before
 * MotorHousing reads it, and MotorHousing leaves fanAngle at zero.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
    {
    using System;
    using System.Collections.Generic;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Geometry;
    using Bentley.ECObjects.Instance;

    ///<summary>
    ///<para>
    ///<b>Centrifugal Utility Fan</b>.<br/>
    /// </para>     
    ///</summary>
    public class CentrifugalUtilityFan : HVACBaseEquipment
        {
        #region "Variable declaration"
        /// <summary>
        /// Depth of the casing along -y; the two circular face plates sit at y = 0 and y =
        /// -fanboxWidth.
        /// </summary>
        double fanboxWidth;
        double fanboxLength;
        /// <summary>
        /// Radius of the casing circle in the xz plane, and also the height of the rectangular
        /// opening and of mainPort.
        /// </summary>
        double radiusD;
        /// <summary>
        /// Diameter of the hole in the far plate, the round duct and runPort; ValidateProperties
        /// keeps airflowDia / 2 below radiusD.
        /// </summary>
        double airflowDia;
        /// <summary>
        /// Holds degrees after Setup; FanBoxBody overwrites it with radians and MotorHousing sets
        /// it to 0, so only a fresh Setup makes it degrees again.
        /// </summary>
        double fanAngle;
        double standLength;
        /// <summary>
        /// Set to fanboxLength * 0.25; used as the round duct length and, times 0.25 again, as the
        /// stand thickness.
        /// </summary>
        double airflowLength;
        double motorHousingWidth;
        double motorHousingDepth;
        double motorHousingLength;
        /// <summary>
        /// Distance in the xz plane from the origin to the unrotated mainPort centre, e.g.
        /// fanboxLength 20 and radiusD 10 give sqrt(400 + 25) ≈ 20.62.
        /// </summary>
        double distanceToLocalOrigin;
        /// <summary>
        /// These fields mirror entries 0 and 1 of _fluidPorts; Setup re-reads them from the list by
        /// index.
        /// </summary>
        RectangularGasPort mainPort;
        RoundGasPort runPort;
        #endregion

        ///<summary>
        ///<para>
        ///Default constructor.
        ///</para>
        ///</summary>
        public CentrifugalUtilityFan()
            {
            this._discipline = (ushort)BMdDiscipline.Mechanical;
            this._app = new BMApplication();

            this._fluidPorts = new List<Port>();
            this._placementPoints = new List<PlacementPoint>();

            this.mainPort = new RectangularGasPort();
            this.mainPort.ID = 1;
            this.mainPort.Name = "MAIN_PORT";

            this.runPort = new RoundGasPort();
            this.runPort.ID = 2;
            this.runPort.Name = "RUN_PORT";

            // Order matters: Setup casts _fluidPorts[0] to RectangularGasPort and _fluidPorts[1]
            // to RoundGasPort, so another order or type gives null there.
            this._fluidPorts.Add(this.mainPort);
            this._fluidPorts.Add(this.runPort);
            }

        /// <summary>
        /// 3D Body creation
        /// </summary>
        /// <returns>List<ElementHolder></returns>
        public override List<ElementHolder> Create3DElements()
            {
            // Setup reloads every dimension from the EC object, which restores fanAngle to degrees
            // after an earlier build changed it.
            this.Setup();

            // Repeats the value Setup assigned, e.g. fanboxLength 20 gives a duct length of 5.
            this.airflowLength = this.fanboxLength * 0.25;

            List<ElementHolder> eltColl = new List<ElementHolder>();

            // PropBody returns its gathered element unbuilt, so Create is called here; unlike the
            // FanBoxBody output it is not rotated by fanAngle.
            BMGatheredElement prop = this.PropBody();
            eltColl.Add(prop.Create());

            eltColl.AddRange(this.FanBoxBody());
            // FanStand1 must run before MotorHousing because it may raise motorHousingWidth, which
            // sets the motor box section.
            eltColl.AddRange(this.FanStand1());
            eltColl.AddRange(this.MotorHousing());

            return eltColl;
            }

        /// <summary>
        ///Validate if properties are assigned with proper value and assign them default value if they are not
        /// </summary>
        public void ValidateProperties()
            {
            // Checks run in order so later rules use corrected values: airflowDia first,
            // standLength before motorHousingLength. Example: radiusD 10 and airflowDia 24 give 12
            // >= 10, so airflowDia becomes 10.
            if (this.airflowDia / 2 >= this.radiusD)
                {
                this.airflowDia = this.radiusD;
                SetPropertyAsDouble("MAIN_DIAMETER", airflowDia, true);
                }
            // Example: radiusD 10 and fanboxLength 8 give a new length of 11.25.
            if (this.fanboxLength <= this.radiusD)
                {
                this.fanboxLength = this.radiusD * 1.125;
                SetPropertyAsDouble("FAN_BOX_LENGTH", fanboxLength, true);
                }

            // Only the field changes here, with no SetPropertyAsDouble call, so each Setup reads
            // the stored value and corrects it again. radiusD 10 gives 15.
            if (this.radiusD > this.standLength)
                {
                this.standLength = this.radiusD * 1.5;
                }

            // Keeps the length strictly between standLength and standLength + radiusD; with
            // standLength 15 and airflowDia 10 an out-of-range value becomes 15 + 6 = 21.
            if (this.motorHousingLength >= this.standLength + this.radiusD || this.motorHousingLength <= this.standLength)
                {
                this.motorHousingLength = standLength + airflowDia * 0.6;
                SetPropertyAsDouble("MOTOR_HOUSING_LENGTH", motorHousingLength, true);
                }
            // Caps the width at airflowDia and replaces zero or negative values; FanStand1 later
            // also replaces widths under airflowDia / √2.
            if (this.motorHousingWidth > this.airflowDia || this.motorHousingWidth <= 0)
                {
                this.motorHousingWidth = airflowDia;
                SetPropertyAsDouble("MOTOR_HOUSING_WIDTH", motorHousingWidth, true);
                }
            // Depth falls back to the width that was already corrected above.
            if (this.motorHousingDepth <= 0)
                {
                this.motorHousingDepth = motorHousingWidth;
                SetPropertyAsDouble("MOTOR_HOUSING_DEPTH", motorHousingWidth, true);
                }
            }

        /// <summary>
        /// Body creation for Fan box
        /// </summary>
        /// <returns>List<ElementHolder></returns>
        public List<ElementHolder> FanBoxBody()
            {
            List<ElementHolder> elementHolder = new List<ElementHolder>();
            BMGatheredElement gatheredElement = this._app.CreateGatheredElement();
            // Points 0–3 lie on the radius-radiusD circle at y = 0 (top, +x, bottom, -x), 4–7
            // repeat them at y = -fanboxWidth, 8–11 are the opening corners at x = -fanboxLength,
            // and 12–15 lie on the airflow circle of the far face.
            DPoint3d[] startPointOnCircle = new DPoint3d[16];

            //Fan Box start cross section's circles endpoints - 1
            startPointOnCircle[0] = DPoint3d.FromXYZ(0, 0, this.radiusD);
            startPointOnCircle[1] = DPoint3d.FromXYZ(this.radiusD, 0, 0);
            startPointOnCircle[2] = DPoint3d.FromXYZ(0, 0, -this.radiusD);
            startPointOnCircle[3] = DPoint3d.FromXYZ(-this.radiusD, 0, 0);

            //Fan Box End cross section's circles endpoints - 2
            startPointOnCircle[4] = DPoint3d.FromXYZ(0, -this.fanboxWidth, this.radiusD);
            startPointOnCircle[5] = DPoint3d.FromXYZ(this.radiusD, -this.fanboxWidth, 0);
            startPointOnCircle[6] = DPoint3d.FromXYZ(0, -this.fanboxWidth, -this.radiusD);
            startPointOnCircle[7] = DPoint3d.FromXYZ(-this.radiusD, -this.fanboxWidth, 0);

            //Fanbox Inner cross section's circle endpoints
            startPointOnCircle[8] = DPoint3d.FromXYZ(-this.fanboxLength, 0, 0);
            startPointOnCircle[9] = DPoint3d.FromXYZ(-this.fanboxLength, 0, this.radiusD);

            //Fanbox Inner End cross section's circle endpoints
            startPointOnCircle[10] = DPoint3d.FromXYZ(-this.fanboxLength, -this.fanboxWidth, 0);
            startPointOnCircle[11] = DPoint3d.FromXYZ(-this.fanboxLength, -this.fanboxWidth, this.radiusD);

            //Fanbox Air exhaust circle's endpoints
            startPointOnCircle[12] = DPoint3d.FromXYZ(0, -this.fanboxWidth, this.airflowDia / 2);
            startPointOnCircle[13] = DPoint3d.FromXYZ(-this.airflowDia / 2, -this.fanboxWidth, 0);
            startPointOnCircle[14] = DPoint3d.FromXYZ(0, -this.fanboxWidth, -this.airflowDia / 2);
            startPointOnCircle[15] = DPoint3d.FromXYZ(this.airflowDia / 2, -this.fanboxWidth, 0);

            BMechEndData mainCircle = new BMechEndData();
            mainCircle.Width = this.radiusD * 2;
            mainCircle.Depth = this.radiusD * 2;
            mainCircle.Shape = BMdEndShape.Oval;

            //Minor Circle cross section
            BMechEndData minorCircle = new BMechEndData();
            // A radiusD / 8 circle; subtracting it from mainCircle below gives the near plate a
            // small centre hole.
            minorCircle.Width = this.radiusD * 0.125;
            minorCircle.Depth = this.radiusD * 0.125;
            minorCircle.Shape = BMdEndShape.Oval;

            //Fan box body creation
            gatheredElement.Cursor.Initialize();            
            // PropBody applies the same 90° rotation and -fanboxWidth move, so the far plate and
            // the round duct share one frame.
            gatheredElement.Cursor.Rotate(BMdCursorDirection.Normal, Angle.DegreesToRadians(90));            
            gatheredElement.AddDifference(mainCircle, minorCircle, DPoint3d.Zero, BMdComponentType.CasingWall,BMdGraphicsType.Body);
            elementHolder.Add(gatheredElement.Create());
            // Moves the cursor to the far face before the second plate is added.
            gatheredElement.Cursor.Translate(DPoint3d.FromXYZ(-this.fanboxWidth, 0, 0));

            BMechEndData airFlowCircle = new BMechEndData();
            airFlowCircle.Width = this.airflowDia;
            airFlowCircle.Depth = this.airflowDia;
            airFlowCircle.Shape = BMdEndShape.Oval;

            // The far plate is the full circle minus the airflowDia hole where the round duct
            // attaches.
            gatheredElement.AddDifference(mainCircle, airFlowCircle, DPoint3d.Zero, BMdComponentType.CasingWall, BMdGraphicsType.Body);
            elementHolder.Add(gatheredElement.Create());
            gatheredElement.Cursor.Initialize();            
            ElementHolder[] sideWallHolder = new ElementHolder[4];
            ElementHolder[] lineHolder = new ElementHolder[3];
            ElementHolder[] lineHolder1 = new ElementHolder[3];

            ElementHolder lComplexHolder = null;

            //Loft two points to another two points
            //Based on Outer inclined Line
            lineHolder[0] = this._app.CreateLineElement(startPointOnCircle[9], startPointOnCircle[0]);
            lineHolder[1] = this._app.CreateArcElementByPoints(startPointOnCircle[0], startPointOnCircle[1], startPointOnCircle[3]);
            lineHolder[2] = this._app.CreateLineElement(startPointOnCircle[3], startPointOnCircle[8]);


            lineHolder1[0] = this._app.CreateLineElement(startPointOnCircle[11], startPointOnCircle[4]);
            lineHolder1[1] = this._app.CreateArcElementByPoints(startPointOnCircle[4], startPointOnCircle[5], startPointOnCircle[7]);
            lineHolder1[2] = this._app.CreateLineElement(startPointOnCircle[7], startPointOnCircle[10]);

            gatheredElement.AddLoftingSurface(lineHolder[0], lineHolder1[0], BMdGraphicsType.Body);
            elementHolder.Add(gatheredElement.Create());

            gatheredElement.AddLoftingSurface(lineHolder[1], lineHolder1[1], BMdGraphicsType.Body);
            elementHolder.Add(gatheredElement.Create());

            gatheredElement.AddLoftingSurface(lineHolder[2], lineHolder1[2], BMdGraphicsType.Body);
            elementHolder.Add(gatheredElement.Create());

            ////Fanbox side wall 1
            sideWallHolder[0] = this._app.CreateLineElement(startPointOnCircle[3], startPointOnCircle[8]);
            sideWallHolder[1] = this._app.CreateLineElement(startPointOnCircle[8], startPointOnCircle[9]);
            sideWallHolder[2] = this._app.CreateLineElement(startPointOnCircle[9], startPointOnCircle[0]);
            sideWallHolder[3] = this._app.CreateArcElementByPoints(startPointOnCircle[0],
                DPoint3d.FromXYZ(-(Math.Sqrt((Math.Pow(this.radiusD, 2) - Math.Pow(this.radiusD * 0.5, 2)))), 0, this.radiusD * 0.5),
                startPointOnCircle[3]);
            lComplexHolder = this._app.CreateComplexShapeElement(sideWallHolder, 0);
            elementHolder.Add(lComplexHolder);

            //Fanbox side wall 2
            sideWallHolder[0] = this._app.CreateLineElement(startPointOnCircle[7], startPointOnCircle[10]);
            sideWallHolder[1] = this._app.CreateLineElement(startPointOnCircle[10], startPointOnCircle[11]);
            sideWallHolder[2] = this._app.CreateLineElement(startPointOnCircle[11], startPointOnCircle[4]);
            sideWallHolder[3] = this._app.CreateArcElementByPoints(startPointOnCircle[4],
                DPoint3d.FromXYZ(-(Math.Sqrt((Math.Pow(this.radiusD, 2) - Math.Pow(this.radiusD * 0.5, 2)))), -this.fanboxWidth, this.radiusD * 0.5),
                startPointOnCircle[7]);
            lComplexHolder = this._app.CreateComplexShapeElement(sideWallHolder, 0);
            elementHolder.Add(lComplexHolder);
            //Apply Angle

            DMatrix3d roll = new DMatrix3d();
            // Converts the field in place, so a second call without Setup in between would convert
            // an angle that is already in radians.
            this.fanAngle = Angle.DegreesToRadians(this.fanAngle);
            Angle fanNoAngle;
            fanNoAngle = Angle.FromRadians(this.fanAngle);
            // Rotates every element of this method about axis 1 through the origin; Setup rotates
            // the mainPort centre by the same angle so the port follows the opening.
            roll.InitRotation(1, fanNoAngle);
            this._app.TranslateElement(elementHolder, roll, DPoint3d.Zero);

            return elementHolder;

            }//FanBoxBody

        /// <summary>
        /// Prop body creation
        /// </summary>
        /// <returns>BMGatheredElement</returns>
        public BMGatheredElement PropBody()
            {
            // Builds a surface cylinder of diameter airflowDia that starts at the far face and
            // runs -airflowLength; Setup puts runPort at y = -(fanboxWidth + airflowLength), e.g.
            // -13 for width 8 and length 20.
            double fanNoAngle = Angle.DegreesToRadians(90);
            BMGatheredElement bmGatheredElement = this._app.CreateGatheredElement();
            BMechEndData insideCircle = new BMechEndData();
            insideCircle.Width = this.airflowDia;
            insideCircle.Depth = this.airflowDia;
            insideCircle.Shape = BMdEndShape.Oval;

            bmGatheredElement.Cursor.Initialize();
            bmGatheredElement.Cursor.Rotate(BMdCursorDirection.Normal, fanNoAngle);
            bmGatheredElement.Cursor.Translate(DPoint3d.FromXYZ(-this.fanboxWidth, 0, 0));
            bmGatheredElement.AddSurface(insideCircle, insideCircle, DPoint3d.Zero, BMdGraphicsType.Body,
                BMdComponentType.Duct, -this.airflowLength);
            
            return bmGatheredElement;

            }//PropBody

        /// <summary>
        /// Stand-1 for Fan body creation
        /// </summary>
        /// <returns>List<ElementHolder></returns>
        public List<ElementHolder> FanStand1()
            {
            List<ElementHolder> elementHolder = new List<ElementHolder>();

            BMGatheredElement gatheredElement = this._app.CreateGatheredElement();
            ElementHolder[] lineHolder = new ElementHolder[6];
            ElementHolder[] lineHolder1 = new ElementHolder[3];
            ElementHolder lComplexHolder = null;
            // Equals (airflowDia / 2) · sin 45°, the x and z offset of the 45° points on the
            // airflow circle; airflowDia 10 gives 3.536.
            double angle = this.airflowDia / (Math.Sqrt(2) * 2);
            // Widths under airflowDia / √2 (7.07 for airflowDia 10) become airflowDia, so points 3
            // and 4 lie at or outside points 0 and 2.
            if (this.motorHousingWidth < angle * 2)
                {
                this.motorHousingWidth = this.airflowDia;
                SetPropertyAsDouble("MOTOR_HOUSING_WIDTH", motorHousingWidth, true);
                }
            DPoint3d[] minorCirclePoint = new DPoint3d[5];//0-Bottom stand top left point, 1-Bottom middle, 2-Bottom stand top right point, 3-Top stand left point, 4- Top stand right point
            minorCirclePoint[0] = DPoint3d.FromXYZ(-angle, -this.fanboxWidth, -angle);
            minorCirclePoint[1] = DPoint3d.FromXYZ(0, -this.fanboxWidth, -this.airflowDia / 2);
            minorCirclePoint[2] = DPoint3d.FromXYZ(angle, -this.fanboxWidth, minorCirclePoint[0].z);
            minorCirclePoint[3] = DPoint3d.FromXYZ((-this.motorHousingWidth / 2), -this.fanboxWidth, -angle);
            minorCirclePoint[4] = DPoint3d.FromXYZ((this.motorHousingWidth / 2), -this.fanboxWidth, -angle);

            //Start Surface
            lineHolder[0] = this._app.CreateLineElement(minorCirclePoint[0], minorCirclePoint[3]);
            lineHolder[1] = this._app.CreateLineElement(minorCirclePoint[3], DPoint3d.FromXYZ(minorCirclePoint[3].x, minorCirclePoint[3].y, -this.standLength));
            lineHolder[2] = this._app.CreateLineElement(DPoint3d.FromXYZ(minorCirclePoint[3].x, minorCirclePoint[3].y, -this.standLength),
                                                    DPoint3d.FromXYZ(minorCirclePoint[4].x, minorCirclePoint[4].y, -this.standLength));
            lineHolder[3] = this._app.CreateLineElement(DPoint3d.FromXYZ(minorCirclePoint[4].x, minorCirclePoint[4].y, -this.standLength), minorCirclePoint[4]);
            lineHolder[4] = this._app.CreateLineElement(minorCirclePoint[4], minorCirclePoint[2]);
            lineHolder[5] = this._app.CreateArcElementByPoints(minorCirclePoint[2], minorCirclePoint[1], minorCirclePoint[0]);
            lComplexHolder = this._app.CreateComplexShapeElement(lineHolder, 0);
            elementHolder.Add(lComplexHolder);

            //End Surface
            lineHolder1[0] = this._app.CreateLineElement(DPoint3d.FromXYZ(minorCirclePoint[3].x, minorCirclePoint[3].y - this.airflowLength * 0.25, minorCirclePoint[3].z),
                                                     DPoint3d.FromXYZ(minorCirclePoint[3].x, minorCirclePoint[3].y - this.airflowLength * 0.25, -this.standLength));
            lineHolder1[1] = this._app.CreateLineElement(DPoint3d.FromXYZ(minorCirclePoint[3].x, minorCirclePoint[3].y - this.airflowLength * 0.25, -this.standLength),
                                                     DPoint3d.FromXYZ(minorCirclePoint[4].x, minorCirclePoint[4].y - this.airflowLength * 0.25, -this.standLength));
            lineHolder1[2] = this._app.CreateLineElement(DPoint3d.FromXYZ(minorCirclePoint[4].x, minorCirclePoint[4].y - this.airflowLength * 0.25, -this.standLength),
                                                     DPoint3d.FromXYZ(minorCirclePoint[4].x, minorCirclePoint[4].y - this.airflowLength * 0.25, minorCirclePoint[4].z));

            ////Surface Joints

            gatheredElement.AddLoftingSurface(lineHolder[1], lineHolder1[0], BMdGraphicsType.Body);
            elementHolder.Add(gatheredElement.Create());

            gatheredElement.AddLoftingSurface(lineHolder[2], lineHolder1[1], BMdGraphicsType.Body);
            elementHolder.Add(gatheredElement.Create());

            gatheredElement.AddLoftingSurface(lineHolder[3], lineHolder1[2], BMdGraphicsType.Body);
            elementHolder.Add(gatheredElement.Create());

            return elementHolder;

            }//Fan Stand-1 creation

        /// <summary>
        /// Motor housing body creation
        /// </summary>
        /// <returns>List<ElementHolder></returns>
        public List<ElementHolder> MotorHousing()
            {
            List<ElementHolder> elementHolder = new List<ElementHolder>();

            BMGatheredElement bmGatheredElement = this._app.CreateGatheredElement();
            double fanNoAngle = Angle.DegreesToRadians(90);
            BMechEndData motorHousingCircle = new BMechEndData();
            // Width takes motorHousingDepth and Depth takes motorHousingWidth.
            motorHousingCircle.Width = this.motorHousingDepth;
            motorHousingCircle.Depth = this.motorHousingWidth;
            motorHousingCircle.Shape = BMdEndShape.Box;

            bmGatheredElement.Cursor.Initialize();

            // The cursor turns -90° about Moment and moves -standLength along its local x before
            // the motorHousingLength extrusion; ValidateProperties keeps that length between
            // standLength and standLength + radiusD.
            bmGatheredElement.Cursor.Rotate(BMdCursorDirection.Moment, -fanNoAngle);
            bmGatheredElement.Cursor.Translate(DPoint3d.FromXYZ(-this.standLength, 0, 0));

            bmGatheredElement.AddSolid(motorHousingCircle, motorHousingCircle, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Body,
                BMdComponentType.Duct, this.motorHousingLength);

            elementHolder.Add(bmGatheredElement.Create());

            DMatrix3d roll = new DMatrix3d();
            // A zero angle makes the rotation an identity, so this call only shifts the box by
            // motorHousingDepth / 2 along y, and it leaves fanAngle at 0.
            this.fanAngle = Angle.DegreesToRadians(0);
            Angle fanNoAngle1;
            fanNoAngle1 = Angle.FromRadians(this.fanAngle);
            roll.InitRotation(1, fanNoAngle1);
            this._app.TranslateElement(elementHolder, roll, DPoint3d.FromXYZ(0, this.motorHousingDepth * 0.5, 0));


            return elementHolder;

            }//MotorHousing

        ///<summary>
        /// Setups the asset, mounted under component folder properties and ports attributes
        ///</summary>
        public override void Setup()
            {
            if (!this._initialized)
                {
                this._initialized = true;
                }

            // Reads all nine dimensions; FAN_ANGLE is taken as degrees, since localAngle below
            // converts it.
            this.fanboxWidth = this._bmECObject.GetDoubleValue("FAN_BOX_WIDTH");
            this.fanAngle = this._bmECObject.GetDoubleValue("FAN_ANGLE");
            this.fanboxLength = this._bmECObject.GetDoubleValue("FAN_BOX_LENGTH");
            this.radiusD = this._bmECObject.GetDoubleValue("RADIUS_D");
            this.airflowDia = this._bmECObject.GetDoubleValue("MAIN_DIAMETER");
            this.motorHousingWidth = this._bmECObject.GetDoubleValue("MOTOR_HOUSING_WIDTH");
            this.standLength = this._bmECObject.GetDoubleValue("STAND_LENGTH");

            this.motorHousingDepth = this._bmECObject.GetDoubleValue("MOTOR_HOUSING_DEPTH");
            this.motorHousingLength = this._bmECObject.GetDoubleValue("MOTOR_HOUSING_LENGTH");
            // Runs before port placement so both ports use the corrected sizes.
            this.ValidateProperties();
            this.mainPort = this._fluidPorts[0] as RectangularGasPort;
            this.runPort = this._fluidPorts[1] as RoundGasPort;

            double localAngle = this.fanAngle * (Math.PI / 180);
            DVector3d portZ = DVector3d.FromXYZ(0, 0, 1);

            this.distanceToLocalOrigin = Math.Sqrt(Math.Pow(this.fanboxLength, 2) + Math.Pow((this.radiusD * 0.5), 2));
            this.airflowLength = this.fanboxLength * 0.25;
            // runPort sits at the end of the round duct and points along -y, e.g. (0, -13, 0) for
            // width 8 and fanboxLength 20.
            DPoint3d runLocation = DPoint3d.FromXYZ(0, -(this.fanboxWidth + this.airflowLength), 0);
            DVector3d runDirection = DVector3d.FromXYZ(0, -1, 0);

            this.runPort.Location = runLocation;
            this.runPort.Orientation = portZ;
            this.runPort.Direction = runDirection;
            this.runPort.Diameter = this.airflowDia;
            this.runPort.Diameter = this.airflowDia;

            BMCursor cursor = new BMCursor();
            // The port frame comes from a cursor turned by fanAngle about Moment with its tangent
            // flipped; columns 2 and 0 become port Z and X.
            cursor.Rotate(BMdCursorDirection.Moment, localAngle);
            cursor.FlipDirection(BMdCursorDirection.Tangent);

            DVector3d portX;
            portZ = cursor.Orientation.GetColumn(2);//.Z;
            portX = cursor.Orientation.GetColumn(0);//.X;

            portZ.NormalizeInPlace();
            portX.NormalizeInPlace();

            // Rotates the opening centre (-L, R/2) in the xz plane by localAngle, as FanBoxBody
            // rotates the casing, at half the casing depth. L 20, R 10 at 0° gives (-20, -W/2, 5);
            // at 90° it gives (5, -W/2, 20).
            DPoint3d mPortLoc = DPoint3d.FromXYZ(-this.fanboxLength * Math.Cos(localAngle) + this.radiusD * 0.5 * Math.Sin(localAngle), -this.fanboxWidth * 0.5,
                                                 this.radiusD * 0.5 * Math.Cos(localAngle) + this.fanboxLength * Math.Sin(localAngle));

            this.mainPort.Location = mPortLoc;
            this.mainPort.Orientation = portZ;
            this.mainPort.Direction = portX;
            // The port matches the opening: fanboxWidth wide and radiusD high.
            this.mainPort.Width = this.fanboxWidth;
            this.mainPort.Height = this.radiusD;
            }
        }
    }
