/*
 * Models an HVAC takeoff that joins a rectangular main port to an oval run port and builds its
 * solid, centerline and insulation geometry. Setup reads the dimensions, offsets and angle from
 * the EC object and corrects them through ValidateProperties, writing any corrected value back. It
 * then places both ports along the Y axis. Create3DElements calls Setup, builds one oval junction
 * surface, rotates and moves it by the main-port offset and the center offset, then appends end
 * preparations, a centerline and insulation as requested. CreateInsulation enlarges the run
 * dimensions and re-enters Create3DElements with a flag set, so Setup does not reload the
 * unenlarged values.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary;
using Bentley.Building.Mechanical.ComponentLibrary.HvacComponents;
using Bentley.Geometry;


namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class RectangularToOvalTakeoff : HvacComponent
    {
        private bool _initialized = false;


        /// <summary>
        /// Read from DUCT_HEIGHT and DUCT_WIDTH. They set mainPortOffset and the center-offset
        /// bound and are copied to MAIN_HEIGHT and MAIN_WIDTH, but they do not size any port or end
        /// shape.
        /// </summary>
        private double ductheight;
        private double ductwidth;
        /// <summary>
        /// Run oval size. CreateInsulation grows each value by twice the insulation thickness, and
        /// it stays grown until the next Setup reloads it.
        /// </summary>
        private double runheight;
        private double runwidth;
        private double inlinelength;
        /// <summary>
        /// Holds degrees while ValidateProperties clamps it to 0..90; Setup then converts it to
        /// radians.
        /// </summary>
        private double angle;
        /// <summary>
        /// Extra main-end width for an angled takeoff, equal to inlinelength * tan(angle); it is
        /// zero at 0 or 90 degrees.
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
        /// <summary>
        /// Only compared with zero, to choose which duct side the run is measured against.
        /// </summary>
        private double widthOffset;
        /// <summary>
        /// Z offset of the run port, clamped so the run stays within the duct side it attaches to.
        /// </summary>
        private double centerOffset;

        protected RectangularGasPort mainPort;
        protected OvalGasPort runPort;

        /// <summary>
        /// The main port is added first and the run port second; Setup depends on that order when
        /// it reads _ports[0] and _ports[1] back.
        /// </summary>
        public RectangularToOvalTakeoff()
        {

            this._discipline = (ushort)BMdDiscipline.HVAC;

            mainPort = new RectangularGasPort();
            mainPort.ID = 1;

            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0.0;
            mainPort.EndPreparationSize = 0.0;

            runPort = new OvalGasPort();
            runPort.ID = 2;

            runPort.Name = "RUN_PORT";

            this._ports.Add(mainPort);
            this._ports.Add(runPort);
        }

        /// <summary>
        /// Replaces each non-positive duct, run or length value with its absolute value, so zero
        /// stays zero. It floors the run connection length at zero, clamps the angle to 0..90
        /// degrees and bounds centerOffset. Each changed value is written back to its EC property,
        /// so this must run after Setup has loaded the fields.
        /// </summary>
        public void ValidateProperties()
        {
            double maximum = 0.0;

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
            if (runheight <= 0.0)
            {
                runheight = -1 * runheight;
                this._bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
            }
            if (runwidth <= 0.0)
            {
                runwidth = -1 * runwidth;
                this._bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
            }

            if (this.runConnectionLength < 0.0)
            {
                this.runConnectionLength = 0.0;
                _bmECObject.SetDoubleValue("RUN_CONNECTION_LENGTH", runConnectionLength);
            }

            //Validate in line length
            if (inlinelength <= 0.0)
            {
                inlinelength = -1 * inlinelength;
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

            // Example: with widthOffset zero, ductwidth 20 and runheight 8, maximum is 10 - 4 = 6.
            // A centerOffset of 9 becomes 6, and -9 becomes -6.
            if (0.0 == this.widthOffset)
            {
                mainPortOffset = ductheight / 2;

                maximum = (ductwidth / 2) - (runheight / 2);
            }
            else
            {
                mainPortOffset = ductwidth / 2;
                maximum = (ductheight / 2) - (runheight / 2);
            }

            // A run taller than the duct side gives a negative bound; flooring it at zero pins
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
        /// Reloads every property on each call, so in-memory changes such as the insulation
        /// enlargement are lost whenever it runs.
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
                runPort = this._ports[1] as OvalGasPort;
            }

            //Get takeoff properties

            ductheight = _bmECObject.GetDoubleValue("DUCT_HEIGHT");
            ductwidth = _bmECObject.GetDoubleValue("DUCT_WIDTH");
            runheight = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            runwidth = _bmECObject.GetDoubleValue("RUN_WIDTH");
            inlinelength = _bmECObject.GetDoubleValue("LENGTH");
            angle = _bmECObject.GetDoubleValue("ANGLE");
            this.runConnectionLength = _bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH");
            this.widthOffset = _bmECObject.GetDoubleValue("WIDTH_OFFSET");
            this.centerOffset = _bmECObject.GetDoubleValue("CENTER_OFFSET");
            this.mainPortOffset = 0.0;
            ValidateProperties();

            // Mirrors the validated duct size into the MAIN_ properties.
            this._bmECObject.SetDoubleValue("MAIN_HEIGHT", ductheight);
            this._bmECObject.SetDoubleValue("MAIN_WIDTH", ductwidth);

            //radians
            angle *= (Math.PI / 180);

            //Determine the distance along the x-axis the run port is offset from the origin
            //of the main port.  This offset is default to zero because most takeoffs are 90 degree
            if ((this._bmECObject.GetDoubleValue("ANGLE") != 0.0) && (this._bmECObject.GetDoubleValue("ANGLE") != 90.0))
            {
                // Example: a length of 10 at 45 degrees gives 10 * tan(45°) = 10 of extension. The
                // test reads the stored degrees because the field is already in radians, and 90 is
                // excluded because its tangent is unbounded.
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
                // The main port sits at the origin facing -Y. It is sized from the run oval,
                // widened by the angle extension.
                mainPort.Width = runwidth + this.angleExtension;
                mainPort.Height = runheight;
                mainPort.isFixedEndprep = true;

                mainPort.EndPreparation = "HVAC_PLAIN_END";

                placementPoint = new PlacementPoint(mainPort);

                placementPoint.IsPort = true;

                this._placementPoints.Add(placementPoint);
            }
            if (null != runPort)
            {
                // The run port faces +Y at the far end: mainPortOffset plus inlinelength along Y,
                // shifted by centerOffset along Z.
                runPort.Location = DPoint3d.FromXYZ(0.0, mainPortOffset + inlinelength,
                    centerOffset);

                runPort.Orientation = zVector;
                runPort.Direction = DVector3d.FromXYZ(0.0, 1.0, 0.0);
                runPort.Width = runwidth;
                runPort.Height = runheight;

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
            elements.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));
            if (elements != null)
                this.SetTypeAndSymbology(ref elements, BMdGraphicsType.CenterLine);

            return elements;
        }

        /// <summary>
        /// Enlarges the run oval by the thickness on every side, so 10 x 6 with thickness 1 becomes
        /// 12 x 8, and builds the same solid at that size. The flag stops Create3DElements from
        /// calling Setup, which would reload the original sizes. angleExtension is not recomputed,
        /// so the main end keeps the same widening.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            //Determine the additional dimensions caused by insulation
            this.runheight = this.runheight + (2 * _insulationThickness);
            this.runwidth = this.runwidth + (2 * _insulationThickness);

            this.creatingInsulation = true;
            elements.AddRange(this.Create3DElements());
            this.creatingInsulation = false;

            if (elements != null)
                this.SetTypeAndSymbology(ref elements, BMdGraphicsType.Insulation);

            // Zeroing the thickness records that it has already been applied to the run fields.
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

            // The main end is the run oval widened by the angle extension; the run end is the
            // plain run oval.
            BMechEndData mainEndData = new BMechEndData();
            mainEndData.Width = this.runwidth + this.angleExtension;
            mainEndData.Depth = this.runheight;
            mainEndData.Shape = BMdEndShape.Oval;

            BMechEndData runEndData = new BMechEndData();
            runEndData.Width = this.runwidth;
            runEndData.Depth = this.runheight;
            runEndData.Shape = BMdEndShape.Oval;

            BMGatheredElement mainPIPEandRunJunction = _app.CreateGatheredElement();
            mainPIPEandRunJunction.isHVAC = true;
            // The cursor starts at -angleExtension/2 and the surface ends at +angleExtension/2
            // along Y, symmetric about the origin. Both are the origin when the extension is zero.
            mainPIPEandRunJunction.Cursor.Location = DPoint3d.FromXYZ(0, -angleExtension / 2, 0);

            mainPIPEandRunJunction.AddSurface(mainEndData, runEndData,
                DPoint3d.FromXYZ(0, (angleExtension) / 2, 0),
                BMdGraphicsType.Physical, BMdComponentType.Hvac
                , this.inlinelength);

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
