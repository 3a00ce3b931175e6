/*
 * Builds a rectangular lateral as a smart part with two rectangular gas ports: a straight
 * rectangular branch leaving the main duct at an angle. Create3DElements calls Setup, which reads
 * the EC properties. ValidateProperties then clamps the angle, length, sizes and centre offset,
 * writes any corrections back and converts the angle to radians. Setup then places both ports
 * along the angled axis. The body is swept from a cursor yawed by that angle, and end preps,
 * centerline and insulation follow. Insulation reruns Create3DElements with creatingInsulation
 * set, so Setup is skipped and the enlarged run section survives.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;

using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Class housing Data and functionality for HVAC RectangualrLateral component.
    /// </summary>
    public class HvacRectangularLateral : HvacComponent
    {
        #region Protected Ports

        /// <summary>
        /// Port 0 is the main port at the origin; runPort is port 1 at the end of the angled axis.
        /// </summary>
        protected RectangularGasPort mainPort;
        protected RectangularGasPort runPort;

        #endregion

        #region Class Constructor

        /// <summary>
        /// Default Constructor for  HVAC RectangularLateral  component.
        /// </summary>
        public HvacRectangularLateral()
        {
    		_discipline = 0;
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0    ;
            mainPort.EndPreparationSize = 1.0;

            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";


            // Setup relies on this order, taking index 0 as the main port and index 1 as the run
            // port.
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        #endregion

        #region Public Methods

       /// <summary>
       /// Method to validate the properties read from the ECObject and write corrected values back.
       /// </summary>
        public void ValidateProperties()
        {
            double maxCenterOffset= 0.0;
            // Angle restricted to the allowed range
            if (angle < TakeOff.LowestAngle)
            {
                angle = TakeOff.LowestAngle;
                _bmECObject.SetDoubleValue("ANGLE",angle);
            }
            else if (angle > TakeOff.MaximumAngle)
            {
                angle = TakeOff.MaximumAngle;
                _bmECObject.SetDoubleValue("ANGLE",angle);
            }
            angle *= Math.PI / 180.0;

            // inline length too short for angle
            if (angle != Math.PI / 2)
            {
                double templen = Math.Abs((runwidth / 2)/Math.Tan(angle)) + TakeOff.LowestLength;
                if (inlinelength < templen)
                {
                    inlinelength = Math.Round(templen + 0.004, 2);
                     _bmECObject.SetDoubleValue ("LENGTH", inlinelength);
                }
            }

            // inline length is zero
            if (inlinelength <TakeOff.LowestLength)
            {
                inlinelength = TakeOff.LowestLength;
                _bmECObject.SetDoubleValue ("LENGTH",  inlinelength);

            }


            // Height and Width of the Main Less than Zero
            if (ductheight <= 0.0)
            {
                ductheight = -ductheight;
                _bmECObject.SetDoubleValue("DUCT_HEIGHT", ductheight);
            }
            if (ductwidth <= 0.0)
            {
                ductwidth = -ductwidth;
                _bmECObject.SetDoubleValue("DUCT_WIDTH", ductwidth);
            }

            // Height and Width of run less than lowests
            if (runheight < TakeOff.LowestDimension)
            {
                runheight = TakeOff.LowestDimension;
                 _bmECObject.SetDoubleValue("RUN_HEIGHT",runheight);
            }
            if (runwidth < TakeOff.LowestDimension)
            {
                runwidth = TakeOff.LowestDimension;
                 _bmECObject.SetDoubleValue("RUN_WIDTH",runwidth);
            }

            // Height and Width of the run bigger than Main
            if (runheight > ductwidth && runheight > ductheight)
            {
                runheight = ductwidth > ductheight ? ductwidth : ductheight;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
            }
            if (runwidth > ductwidth * 1.5 && runwidth > ductheight * 1.5)
            {
                runwidth = ductwidth > ductheight ? ductwidth * 1.5 : ductheight * 1.5;
                _bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
            }

            // Max center offset

            maxCenterOffset = widthOffset == 0 ? (ductwidth - runheight)/2.0 : (ductheight - runheight)/2.0;

            // Width Offset and Height Offset
            if (widthOffset ==0)
                mainPortOffset = ductheight / 2 / Math.Sin(angle);
            else
                mainPortOffset = ductwidth / 2 / Math.Sin(angle);
                
            if (centerOffset < -maxCenterOffset)
            {
                centerOffset = -maxCenterOffset;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
            }
            else if (centerOffset > maxCenterOffset)
            {
                centerOffset = maxCenterOffset;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
            }


        }

        /// <summary>
        /// Reads the properties of the smart part, validates them and initializes
        /// the port positions and placement points.
        /// </summary>

        public override void Setup()
        {

            if (!_initialized)
			{
                this._initialized = true;
            }
            // base.Setup runs first; the ports are then fetched again from _ports, with runPort
            // only when a second port exists.
            base.Setup();
            this.mainPort = this._ports[0] as RectangularGasPort;
            if (_ports.Count > 1) this.runPort = this._ports[1] as RectangularGasPort;

            //Reading the properties of the ECObject
            ductheight = this._bmECObject.GetDoubleValue("DUCT_HEIGHT");
            ductwidth = this._bmECObject.GetDoubleValue("DUCT_WIDTH");
            runheight = this._bmECObject.GetDoubleValue("RUN_HEIGHT");
            runwidth = this._bmECObject.GetDoubleValue("RUN_WIDTH");
            inlinelength = this._bmECObject.GetDoubleValue("LENGTH");
            // ANGLE is read in degrees; ValidateProperties leaves the field in radians.
            angle = this._bmECObject.GetDoubleValue("ANGLE");
            widthOffset = this._bmECObject.GetDoubleValue("WIDTH_OFFSET");
            centerOffset = this._bmECObject.GetDoubleValue("CENTER_OFFSET");

            // initialize mainportoffset
            mainPortOffset = 0.0;
            // Validating Properties
            ValidateProperties();
            this._bmECObject.SetDoubleValue("MAIN_HEIGHT", ductheight);
            this._bmECObject.SetDoubleValue("MAIN_WIDTH", ductwidth);

            creatingInsulation = false;
            DVector3d globalz = DVector3d.FromXYZ(0, 0, 1);
            DVector3d direction = DVector3d.FromXYZ(0,0,0);

            // Setting up port
            if (mainPort != null)
            {
                this.mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                this.mainPort.Orientation = globalz;
                this.mainPort.Width = runwidth ;
                this.mainPort.Height = runheight ;
                mainPort.isFixedEndprep = true;
                mainPort.EndPreparation = "HVAC_PLAIN_END";
            }
            if (runPort != null)
            {
                // The run port lies mainPortOffset + inlinelength along (cos, sin) in XY, shifted
                // in Z by centerOffset. For example, 30 degrees, offset 10 and length 6 give about
                // (13.86, 8).
                this.runPort.Location = DPoint3d.FromXYZ((mainPortOffset + inlinelength) * Math.Cos(angle), (mainPortOffset + inlinelength) * Math.Sin(angle), centerOffset);
                this.runPort.Orientation = globalz;
                // The unit vector from the main port to the run port becomes the run direction. It
                // includes the Z shift, so a nonzero centerOffset tilts it.
                direction = DVector3d.FromXYZ(runPort.Location.x - mainPort.Location.x, runPort.Location.y - mainPort.Location.y, runPort.Location.z - mainPort.Location.z);
                direction.NormalizeInPlace();
                this.runPort.Direction = direction;
                this.runPort.Width = runwidth  ;
                this.runPort.Height = runheight ;

            }
            // This must follow the run port setup because it negates that direction, so the main
            // port faces the opposite way. Without a run port, the direction stays the zero
            // vector.
            if (mainPort != null)
            {
                direction.NegateInPlace();
                this.mainPort.Direction = direction;
           }

            // Each port gets a placement point flagged as a port.
            foreach (RectangularGasPort port in this._ports)
            {
                PlacementPoint point = new PlacementPoint(port);
                point.IsPort = true;
                this._placementPoints.Add(point);
            }

        }

      /// <summary>
      /// Method to Create Centerlines
      /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> centerLineElements = new List<ElementHolder>();
            // A single straight line joins the two port locations, so Setup must already have run.
            centerLineElements.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));
            if ((centerLineElements != null))
            {
                SetTypeAndSymbology(ref centerLineElements, BMdGraphicsType.Centerline);
            }
            return (centerLineElements);
        }

      /// <summary>
      /// Method to Create Insulation
      /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> insulationElements = new List<ElementHolder>();
            // Each run dimension grows by twice the thickness. With creatingInsulation set,
            // Create3DElements skips Setup and adds no nested extras, and the thickness is cleared
            // afterwards.
            runheight = runheight + 2.0 * _insulationThickness;
            runwidth = runwidth + 2.0 * _insulationThickness;
            creatingInsulation = true;
            insulationElements.AddRange(Create3DElements());
            creatingInsulation = false;
            if ((insulationElements != null))
            {
                SetTypeAndSymbology(ref insulationElements, BMdGraphicsType.Insulation);
            }
            _insulationThickness = 0.0;
            return (insulationElements);
        }

      /// <summary>
      /// Method to create surfaces
      /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            // The area is reset so that CalculateOutsideSurfaceArea records only this body.
            surfaceArea = 0.0;
            List<ElementHolder> cgElements = new List<ElementHolder>();
            if (!creatingInsulation)
            {
                Setup();
            }

            BMechEndData endData0 = new BMechEndData();
            endData0.Width = runwidth;
            endData0.Depth = runheight;

            double widthOffsetAmount = 0;
            // Only a widthOffset of exactly 1 uses half the duct width; any other value uses half
            // the duct height. ValidateProperties splits on zero instead, so the two agree only
            // for the values 0 and 1.
            if (1 == widthOffset)
            {
                widthOffsetAmount = ductwidth * 0.5;
            }
            else
            {
                widthOffsetAmount = ductheight * 0.5;
            }

            endData0.Shape = BMdEndShape.Rectangular;
            BMechEndData endData1 = new BMechEndData();
            endData1.Width = runwidth;
            endData1.Depth = runheight;
            endData1.Shape = BMdEndShape.Rectangular;
            BMGatheredElement surface = _app.CreateGatheredElement();
            surface.isHVAC = true;
            surface.Cursor.Initialize();
            // The cursor is yawed by the angle, which is in radians at this point.
            surface.Cursor.Rotate(BMdCursorDirection.Yaw, angle);
            // movex equals widthOffsetAmount / tan(angle), and movey equals widthOffsetAmount /
            // sin(angle), where the axis crosses the duct face. For example, an amount of 5 at 30
            // degrees gives movex ≈ 8.66 and movey = 10.
            double movex = widthOffsetAmount * Math.Tan(Math.PI / 2 - angle);
            double movey = widthOffsetAmount / Math.Cos(Math.PI / 2 - angle);
            double pitch = 0;
            // The yaw passed to AddSurface is in degrees, measured from 90, so a 90-degree lateral
            // passes 0.
            double yaw = angle * 180 / Math.PI - 90;
            double roll = 0;


            surface.Cursor.Location = DPoint3d.FromXYZ(movex, widthOffsetAmount, centerOffset);
            // The sweep starts at the duct face, and its length is mainPortOffset + inlinelength -
            // movey, which is just inlinelength when both steps used the same duct side.
            surface.AddSurface(endData0, endData1, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Body, BMdComponentType.Run, mainPortOffset + inlinelength - movey, pitch, yaw, roll, true, false);
            cgElements.Add(surface.Create());
            CalculateOutsideSurfaceArea(surface.SurfaceArea);
            SetTypeAndSymbology(ref cgElements, BMdGraphicsType.Body);
            // End preps, centerline and insulation are added only for the main body, never inside
            // the insulation pass.
            if (!creatingInsulation) cgElements.AddRange(CreateHvacEndPreps());
            if (!creatingInsulation && _addcenterline) cgElements.AddRange(CreateCenterLine());
            if (!creatingInsulation && _insulationThickness != 0) cgElements.AddRange(CreateInsulation());

            return (cgElements);
        }

        #endregion

        #region Class Data Members

        /// <summary>
        /// Flag to indicate whether the class has been initialized first time or not
        /// </summary>
        private bool _initialized = false;

        /// <summary>
        /// Ductheight
        /// </summary>
        private double ductheight;

        /// <summary>
        /// Ductwidth
        /// </summary>
        private double ductwidth;   

        //     Run Height and Width
        /// <summary>
        /// Runheight
        /// </summary>
        private double runheight;

        /// <summary>
        /// Runwidth
        /// </summary>
        private double runwidth;

        /// <summary>
        /// inlinelength
        /// </summary>
        private double inlinelength;
        /// <summary>
        /// Holds degrees after Setup reads it and radians once ValidateProperties has run.
        /// </summary>
        private double angle;


        /// <summary>
        /// Flag to indicate whether insulation is being created
        /// </summary>
        private bool creatingInsulation;

        

        /// <summary>
        /// The distance along the branch axis from the main port to the duct face, from
        /// ValidateProperties.
        /// </summary>
        private double mainPortOffset;
        /// <summary>
        /// Zero selects the duct height for mainPortOffset in ValidateProperties; Create3DElements
        /// selects the duct width only when this value is 1.
        /// </summary>
        private double widthOffset;
        /// <summary>
        /// The Z shift of the run, clamped to the space left on the chosen main duct side.
        /// </summary>
        private double centerOffset;
        #endregion


    }
}
