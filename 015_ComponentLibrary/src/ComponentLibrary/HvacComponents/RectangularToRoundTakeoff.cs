/*
 * Models an HVAC takeoff from a rectangular main port to a round run port and builds its solid,
 * centerline and insulation geometry. Setup loads the duct size, main and run diameters, length,
 * angle and offsets from the EC object, corrects them in ValidateProperties, and places both ports
 * along Y. Create3DElements calls Setup and uses the diameters and the angle to choose an oval or
 * round shape for the main end. It builds one junction surface, rotates and moves it, then adds
 * end preparations, a centerline and insulation as requested. CreateInsulation enlarges both
 * diameters and re-enters Create3DElements with a flag set, so Setup does not reload them.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary;
using Bentley.Building.Mechanical.ComponentLibrary.HvacComponents;
using Bentley.Geometry;


namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{

    public class RectangularToRoundTakeoff : HvacComponent
    {
        private bool _initialized = false;
        /// <summary>
        /// Duct size from DUCT_HEIGHT and DUCT_WIDTH. It sets mainPortOffset and the center-offset
        /// bound and is copied to MAIN_HEIGHT and MAIN_WIDTH.
        /// </summary>
        private double ductheight;
        private double ductwidth;
        /// <summary>
        /// Sizes the run port and the run end, and also the main port's height and base width.
        /// </summary>
        private double rundiameter;
        /// <summary>
        /// From MAIN_DIAMETER, it sizes the main end of the junction. When it is zero,
        /// ValidateProperties falls back to rundiameter.
        /// </summary>
        private double maindiameter;
        private double inlinelength;
        /// <summary>
        /// Holds degrees during validation and radians after Setup converts it. Create3DElements
        /// declares its own local angle, read in degrees.
        /// </summary>
        private double angle;
        /// <summary>
        /// Set to inlinelength * tan(angle) by Setup. Create3DElements resets it to zero whenever
        /// it builds the main end round from unequal diameters or an angle of 0 or 90.
        /// </summary>
        private double angleExtension = 0;
        /// <summary>
        /// True only while CreateInsulation runs Create3DElements. During that call it skips Setup,
        /// the end preps, the centerline and any nested insulation.
        /// </summary>
        private bool creatingInsulation = false;
        private double runConnectionLength = 0;
        /// <summary>
        /// Y distance from the origin to where the junction starts. It is half the duct height when
        /// widthOffset is zero, otherwise half the duct width.
        /// </summary>
        private double mainPortOffset;
        private double widthOffset;
        /// <summary>
        /// Z offset of the run port, kept within half the duct side minus half the run diameter.
        /// </summary>
        private double centerOffset;
        protected RectangularGasPort mainPort;
        protected RoundGasPort runPort;

        /// <summary>
        /// The main port is added first and the run port second; Setup reads them back by index in
        /// that order.
        /// </summary>
        public RectangularToRoundTakeoff()
        {
            this._discipline = (ushort)BMdDiscipline.HVAC;

            mainPort = new RectangularGasPort();
            mainPort.ID = 1;

            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0.0;
            mainPort.EndPreparationSize = 0.0;

            runPort = new RoundGasPort();
            runPort.ID = 2;

            runPort.Name = "RUN_PORT";
            this._ports.Add(mainPort);
            this._ports.Add(runPort);
        }
        /// <summary>
        /// Like the oval variant, it negates non-positive sizes and clamps the angle and
        /// centerOffset, but it raises the length to a minimum instead of negating it. Changed
        /// values are written back, except the main diameter fallback.
        /// </summary>
        public void ValidateProperties()
        {
            double maximum = 0.0;

            // A zero main diameter takes the run diameter, so the main end matches the run. This
            // fallback is not written back to MAIN_DIAMETER.
            if (0 == maindiameter) maindiameter = rundiameter;

            if (ductheight <= 0.0)
            {
                ductheight = -1 * ductheight;
                this._bmECObject.SetDoubleValue("DUCT_HEIGHT", ductheight);
            }
            //Validate main duct width
            if (ductwidth <= 0.0)
            {
                ductwidth = -1 * ductwidth;
                this._bmECObject.SetDoubleValue("DUCT_WIDTH", ductwidth);
            }
            //Validate run duct diameter
            if (rundiameter <= 0.0)
            {
                rundiameter = -1 * rundiameter;
                this._bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }
            if (this.runConnectionLength < 0.0)
            {
                this.runConnectionLength = 0.0;
                _bmECObject.SetDoubleValue("RUN_CONNECTION_LENGTH", runConnectionLength);
            }
            //Validate in line length
            if (inlinelength < TakeOff.LowestLength)
            {
                // Lengths below TakeOff.LowestLength are raised to it, rather than negated as the
                // other sizes are.
                inlinelength = TakeOff.LowestLength;
                _bmECObject.SetDoubleValue("LENGTH", inlinelength);
            }
            //Validate angle
            if (angle < 0)
            {
                angle = 0;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }
            else if (angle > 90)
            {
                angle = 90;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }
            // Example: with widthOffset zero, ductwidth 24 and rundiameter 10, maximum is 12 - 5 =
            // 7, so centerOffset is kept within -7..7.
            if (0.0 == this.widthOffset)
            {
                mainPortOffset = ductheight / 2;
                maximum = (ductwidth / 2) - (rundiameter / 2);
            }
            else
            {
                mainPortOffset = ductwidth / 2;
                maximum = (ductheight / 2) - (rundiameter / 2);
            }

            // A run wider than the duct side gives a negative bound; flooring it at zero pins
            // centerOffset to 0.
            if (maximum < 0.0) maximum = 0.0;
            if (this.centerOffset < (-1 * maximum))
            {
                this.centerOffset = -1 * maximum;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
            }
            else if (this.centerOffset > maximum)
            {
                this.centerOffset = maximum;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
            }
        }

        /// <summary>
        /// Reloads every property on each call, so the enlarged insulation diameters survive only
        /// while creatingInsulation keeps this from running.
        /// </summary>
        public override void Setup()
        {

            if (!_initialized)
            {
                _initialized = true;
            }

            // base.Setup runs before the ports are fetched. An as-cast leaves a port null if its
            // slot holds another type, and the null checks below then skip placing that port.
            base.Setup();
            //now get the ports
            mainPort = this._ports[0] as RectangularGasPort;

            if (this._ports.Count > 1)
            {
                runPort = this._ports[1] as RoundGasPort;
            }

            //Get takeoff properties
            ductheight = _bmECObject.GetDoubleValue("DUCT_HEIGHT");
            ductwidth = _bmECObject.GetDoubleValue("DUCT_WIDTH");
            maindiameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            rundiameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            inlinelength = _bmECObject.GetDoubleValue("LENGTH");
            angle = _bmECObject.GetDoubleValue("ANGLE");
            this.runConnectionLength = _bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH");
            this.widthOffset = _bmECObject.GetDoubleValue("WIDTH_OFFSET");
            this.centerOffset = _bmECObject.GetDoubleValue("CENTER_OFFSET");
            this.mainPortOffset = 0.0;
            ValidateProperties();

            this._bmECObject.SetDoubleValue("MAIN_HEIGHT", ductheight);
            this._bmECObject.SetDoubleValue("MAIN_WIDTH", ductwidth);

            //radians
            angle *= (Math.PI / 180);

            //Determine the distance along the x-axis the run port is offset from the origin
            //of the main port.  This offset is default to zero because most takeoffs are 90 degree
            if ((this._bmECObject.GetDoubleValue("ANGLE") != 0.0) && (this._bmECObject.GetDoubleValue("ANGLE") != 90.0))
            {
                // Example: a length of 10 at 30 degrees gives 10 * 0.577 ≈ 5.77. The test uses the
                // stored degrees, and 90 is excluded because its tangent is unbounded.
                this.angleExtension = inlinelength * Math.Tan(angle);
            }
            else
            {
                this.angleExtension = 0.0;
            }

            this.creatingInsulation = false;

            DVector3d zVector = DVector3d.FromXYZ(0, 0, 1);
            PlacementPoint placementPoint = null;

            if (null != mainPort)
            {

                mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                mainPort.Orientation = zVector;
                mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                // The main port sits at the origin facing -Y. It is sized from the run diameter,
                // with its width widened by the angle extension.
                mainPort.Width = rundiameter + this.angleExtension;
                mainPort.Height = rundiameter;
                mainPort.isFixedEndprep = true;

                placementPoint = new PlacementPoint(mainPort);

                placementPoint.IsPort = true;

                mainPort.EndPreparation = "HVAC_PLAIN_END";

                this._placementPoints.Add(placementPoint);
            }
            if (null != runPort)
            {

                // The run port faces +Y at mainPortOffset plus inlinelength along Y, shifted by
                // centerOffset along Z.
                runPort.Location = DPoint3d.FromXYZ(0.0, mainPortOffset + inlinelength, centerOffset);

                runPort.Orientation = zVector;
                runPort.Direction = DVector3d.FromXYZ(0.0, 1.0, 0.0);
                runPort.Diameter = rundiameter;
                placementPoint = new PlacementPoint(runPort);

                placementPoint.IsPort = true;

                this._placementPoints.Add(placementPoint);
            }
        }
        /// <summary>
        /// Draws a line between the two port locations placed by Setup; both ports must be
        /// non-null.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            //no insulation thickness is added if we are creating centerline.
            elements.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));
            if (elements != null)
                this.SetTypeAndSymbology(ref elements, BMdGraphicsType.CenterLine);

            return elements;
        }
        /// <summary>
        /// Grows both diameters by the same amount, so 10 with thickness 1 becomes 12. The equality
        /// test in Create3DElements therefore makes the same shape choice as for the bare solid.
        /// The flag keeps Setup from reloading the original diameters.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            this.rundiameter = this.rundiameter + (2 * _insulationThickness);
            this.maindiameter = this.maindiameter + (2 * _insulationThickness);
            this.creatingInsulation = true;
            elements.AddRange(this.Create3DElements());
            this.creatingInsulation = false;

            if (elements != null)
                this.SetTypeAndSymbology(ref elements, BMdGraphicsType.Insulation);

            // Zeroing the thickness records that it has already been applied to both diameters.
            this._insulationThickness = 0.0; //Set the insulation thickness back to zero since we have added it already

            return elements;
        }

        /// <summary>
        /// Rebuilds the geometry from scratch. The surface area is reset, and outside insulation
        /// mode Setup first refreshes the ports and dimensions.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            this.surfaceArea = 0.0;
            List<ElementHolder> elements = new List<ElementHolder>();

            if (!this.creatingInsulation)
                this.Setup();

            BMechEndData runEndData = new BMechEndData();
            BMechEndData mainEndData = new BMechEndData();
            // This local reads ANGLE in degrees from the object and hides the field, which holds
            // radians by now.
            double angle = _bmECObject.GetDoubleValue("ANGLE");

            // Example: with both diameters 10, length 10 and 30 degrees, the main end is an oval
            // 15.77 wide and 10 deep. Unequal diameters such as 12 and 10, or an angle of 0 or 90,
            // take the round branch.
            if (this.maindiameter == this.rundiameter && (angle > 0 && angle < 90))
            {
                mainEndData.Width = this.maindiameter + angleExtension;
                mainEndData.Depth = this.maindiameter;

                if (this.angleExtension > 0)
                {
                    mainEndData.Shape = BMdEndShape.Oval;
                }
                else
                {
                    mainEndData.Shape = BMdEndShape.Round;
                }
                runEndData.Width = this.rundiameter;
                runEndData.Depth = this.rundiameter;
                runEndData.Shape = BMdEndShape.Round;
            }
            else
            {
                // Zeroing the field here also puts the cursor and the surface end at the origin
                // below. It stays zero in a following insulation pass, because Setup is skipped
                // then.
                this.angleExtension = 0.0; mainEndData.Width = this.maindiameter;
                mainEndData.Depth = this.maindiameter;
                mainEndData.Shape = BMdEndShape.Round;
                runEndData.Width = rundiameter;
                runEndData.Depth = rundiameter;
                runEndData.Shape = BMdEndShape.Round;

            }

            BMGatheredElement mainPIPEandRunJunction = _app.CreateGatheredElement();
            mainPIPEandRunJunction.isHVAC = true;
            // The cursor at -angleExtension/2 and the surface end at +angleExtension/2 along Y are
            // symmetric about the origin.
            mainPIPEandRunJunction.Cursor.Location = DPoint3d.FromXYZ(0, -angleExtension / 2, 0);

            mainPIPEandRunJunction.AddSurface(mainEndData, runEndData,
                DPoint3d.FromXYZ(0, (angleExtension) / 2, 0),
                BMdGraphicsType.Physical, BMdComponentType.Hvac,
                this.inlinelength);

            elements.Add(mainPIPEandRunJunction.Create());
            this.CalculateOutsideSurfaceArea(mainPIPEandRunJunction.SurfaceArea);

            // Moves the junction by mainPortOffset along Y and centerOffset along Z, together with
            // the rotation whose rows are (0,-1,0), (1,0,0) and (0,0,1).
            DPoint3d translation = DPoint3d.FromXYZ(0, mainPortOffset, this.centerOffset);
            DMatrix3d rotation = Bentley.Geometry.DMatrix3d.Zero;

            DVector3d mainDirection = DVector3d.FromXYZ(0, -1, 0);
            DVector3d threeDMatrix = DVector3d.FromXYZ(1.0, 0, 0);
            DVector3d componentOrientation = DVector3d.FromXYZ(0, 0, 1.0);

            rotation.InitRows(ref mainDirection, ref threeDMatrix, ref componentOrientation);

            if (elements != null && elements[elements.Count - 1] != null)
            {
                // Only the last element, the junction just created, is transformed.
                _app.TranslateElement(elements[elements.Count - 1], rotation, translation);
            }

            // Tags every element as Physical. In insulation mode, CreateInsulation later retags
            // them as Insulation.
            this.SetTypeAndSymbology(ref elements, BMdGraphicsType.Physical);
            if (!this.creatingInsulation)
                elements.AddRange(this.CreateHvacEndPreps());

            //Add a center line element
            if ((!this.creatingInsulation) && (this._addcenterline == true))
                elements.AddRange(this.CreateCenterLine());

            // If the insulationThickness is defaulted to 0.0 then there is no insulation for this takeoff
            if ((!this.creatingInsulation) && (this._insulationThickness != 0.0))
                elements.AddRange(this.CreateInsulation());

            return (elements);
        }
    }
}
