using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Lateral fitting with an oval main port at the origin and an oval run port set at ANGLE in
    /// plan. Setup reads the EC properties, clamps them and places the ports. Create3DElements
    /// builds the solid from that cached state.
    /// </summary>
    public class HvacOvalLateral : HvacComponent
    {
        private bool _initialized = false;
        private double ductheight;
        private double ductwidth;
        private double runheight;
        private double runwidth;
        private double inlinelength;
        private double angle;
        private bool creatingInsulation;
        private double mainPortOffset;
        private double widthOffset;
        private double centerOffset;

        ///////////////////////////////////////////
        // Define the component ports.
        ///////////////////////////////////////////

        protected OvalGasPort mainPort;
        protected OvalGasPort runPort;

        /// <summary>
        /// Ports are added main first, then run. Setup reads them back by index, so this order must
        /// hold.
        /// </summary>
        public HvacOvalLateral()
        {
            _discipline = (ushort)BMdDiscipline.BMC_DISCIP_GAS;  // by default the discipline of Hvac shall be Gas and user wants it to be mech, they will change this..

            ///////////////////////////////////////////
            // Instance variable initialization
            ///////////////////////////////////////////

            mainPort = new OvalGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;

            runPort = new OvalGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            // Add the ports to the ports array
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        /// <summary>
        /// Clamps the cached values and writes each changed one back to the EC object, so the
        /// stored properties match the geometry. The angle is clamped first because radang feeds
        /// the length and offset maths below.
        /// </summary>
        public void ValidateProperties()
        {
            double minCenterOffset = 0;

            // Verify angle
            if (angle < TakeOff.LowestAngle)
            {
                angle = TakeOff.LowestAngle;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }
            else if (angle > TakeOff.MaximumAngle)
            {
                angle = TakeOff.MaximumAngle;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }

            // Verify duct height
            if (ductheight <= 0)
            {
                ductheight = -ductheight;
                _bmECObject.SetDoubleValue("DUCT_HEIGHT", ductheight);
            }

            // Verify duct width
            if (ductwidth <= 0)
            {
                ductwidth = -ductwidth;
                _bmECObject.SetDoubleValue("DUCT_WIDTH", ductwidth);
            }

            // Verify run height
            if (runheight < TakeOff.LowestDimension)
            {
                runheight = TakeOff.LowestDimension;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
            }

            // Verify run width
            if (runwidth < TakeOff.LowestDimension)
            {
                runwidth = TakeOff.LowestDimension;
                _bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
            }

            // Verify that the run size is not too big
            if (runheight > ductwidth && runheight > ductheight)
            {
                // Run height is capped at the larger main dimension.
                runheight = ductwidth > ductheight ? ductwidth : ductheight;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
            }

            // Run width is capped at 1.5 times the larger main dimension; with a 30 by 20 main, a
            // run width of 50 becomes 45.
            if (runwidth > ductwidth * 1.5 && runwidth > ductheight * 1.5)
            {
                runwidth = ductwidth > ductheight ? ductwidth * 1.5 : ductheight * 1.5;
                _bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
            }

            // Calculate the port locations. Run lateral shall be flat at the end.
            // findout the minimum inline length and extend it

            double radang = angle * Math.PI / 180;
            // A right angle adds no extra length. Otherwise the run's half width projected along
            // the main sets a minimum: runwidth 10 at 45 degrees gives 5 plus
            // TakeOff.LowestLength.
            if (radang != (Math.PI / 2))
            {
                double calculatedInlineLength = Math.Abs(runwidth / 2 / Math.Tan(radang)) + TakeOff.LowestLength;
                // Adding 0.004 before rounding to two places moves most values up to the next
                // hundredth, e.g. 5.123 becomes 5.13.
                if (inlinelength < calculatedInlineLength)  // user shall not change the length less than this, we shall force minimum
                {
                    // setting InlineLength in API causes the component to be regenerated...
                    inlinelength = Math.Round((calculatedInlineLength + 0.004), 2);
                    _bmECObject.SetDoubleValue("LENGTH", inlinelength);
                }
            }

            // Applied after the angle-based minimum, so the length never ends below
            // TakeOff.LowestLength.
            if (inlinelength < TakeOff.LowestLength)
            {
                inlinelength = TakeOff.LowestLength;
                _bmECObject.SetDoubleValue("LENGTH", inlinelength);
            }

            // Offset distance is calculated from the bottom distance or top distance of the main if we can
            minCenterOffset = ductwidth > ductheight ? (ductwidth - runheight) / 2 : (ductheight - runheight) / 2;
            // Calculate main port offset
            if (widthOffset == 0)
            {
                // Half the main dimension across the lateral divided by sin(angle). Height 20 at
                // 30 degrees gives 10 / 0.5 = 20. Any nonzero WIDTH_OFFSET uses the width instead.
                mainPortOffset = ductheight / 2 / Math.Sin(radang);
            }
            else
            {
                mainPortOffset = ductwidth / 2 / Math.Sin(radang);
            }

            // Keeps the clamp range below from inverting.
            if (minCenterOffset < 0)
            {
                minCenterOffset = 0;
            }

            // CENTER_OFFSET is held within plus or minus half the gap between the larger main
            // dimension and the run height. A 30 by 20 main with run height 10 allows -10 to 10.
            if (centerOffset < -minCenterOffset)
            {
                centerOffset = -minCenterOffset;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
            }
            else if (centerOffset > minCenterOffset)
            {
                centerOffset = minCenterOffset;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
            }
        }

        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();

            // defensive programming
            mainPort = _ports[0] as OvalGasPort;
            // runPort keeps its constructor instance when only one port exists.
            if (_ports.Count > 1)
                runPort = _ports[1] as OvalGasPort;

            // Every value is re-read here, which also drops the insulation growth that
            // CreateInsulation applied to runheight and runwidth.
            ductheight = _bmECObject.GetDoubleValue("DUCT_HEIGHT");
            ductwidth = _bmECObject.GetDoubleValue("DUCT_WIDTH");
            runheight = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            runwidth = _bmECObject.GetDoubleValue("RUN_WIDTH");
            inlinelength = _bmECObject.GetDoubleValue("LENGTH");
            angle = _bmECObject.GetDoubleValue("ANGLE");
            widthOffset = _bmECObject.GetDoubleValue("WIDTH_OFFSET");
            centerOffset = _bmECObject.GetDoubleValue("CENTER_OFFSET");
            mainPortOffset = 0;

            // Validate properties.
            ValidateProperties();

            // Set the Dimensions.
            IECPropertyValue val = _bmECObject.Instance.FindPropertyValue("MAIN_HEIGHT", false, false, false);
            // MAIN_HEIGHT and MAIN_WIDTH are written only when the instance has them. A failed
            // write is caught, so Setup goes on to place the ports.
            if (val != null)
            {
                try
                {
                    _bmECObject.SetDoubleValue("MAIN_HEIGHT", ductheight);
                }
                catch (Exception ex)
                {
                    String exString = ex.ToString();
                    exString = exString.ToLower();
                }
            }
            val = _bmECObject.Instance.FindPropertyValue("MAIN_WIDTH", false, false, false);
            if (val != null)
            {
                try
                {
                    _bmECObject.SetDoubleValue("MAIN_WIDTH", ductwidth);
                }
                catch (Exception ex)
                {
                    String exString = ex.ToString();
                    exString = exString.ToLower();
                }
            }
                            
            creatingInsulation = false;
            DVector3d defaultRefVector = DVector3d.FromXYZ(0, 0, 1);
            // Determine the ports
            mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
            mainPort.Orientation = defaultRefVector;
            mainPort.Width = runwidth;
            mainPort.Height = runheight;
            mainPort.isFixedEndprep = true;

            // The run port sits mainPortOffset + inlinelength along the lateral axis in plan,
            // raised by centerOffset. 20 + 30 at 30 degrees gives about (43.3, 25, centerOffset).
            runPort.Location = DPoint3d.FromXYZ((mainPortOffset + inlinelength) * Math.Cos(angle * Math.PI / 180), (mainPortOffset + inlinelength) * Math.Sin(angle * Math.PI / 180), centerOffset);
            runPort.Orientation = defaultRefVector;

            // Get the direction of the port from the points.
            DVector3d portDirection = new DVector3d();
            // Built from the final locations, so it must follow both Location assignments.
            portDirection = DVector3d.FromXYZ(
                runPort.Location.x - mainPort.Location.x,
                runPort.Location.y - mainPort.Location.y,
                runPort.Location.z - mainPort.Location.z
                );
            portDirection.NormalizeInPlace();

            // The run port points away from the main port and the main port gets the reverse. The
            // run direction is assigned before the negation.
            runPort.Direction = portDirection;
            runPort.Width = runwidth;
            runPort.Height = runheight;
            portDirection.NegateInPlace();
            mainPort.Direction = portDirection;

            // Setup placement points.
            PlacementPoint placementPoint;

            // Placement Points must match the number of ports

            foreach (OvalGasPort port in _ports)
            {
                // One placement point per port, in _ports order, each flagged as a port.
                placementPoint = new PlacementPoint(port);
                placementPoint.IsPort = true;

                _placementPoints.Add(placementPoint);
            }
            
        }

        // Create the centerline.
        public List<ElementHolder> CreateCenterLine()
        {
            // Straight line between the two port locations, so Setup must have placed them first.
            List<ElementHolder> returnElems = new List<ElementHolder>();

            returnElems.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));

            if (returnElems != null)
            {
                SetTypeAndSymbology(ref returnElems, BMdGraphicsType.BMG_TYPE_CENTERLINE);
            }

            return returnElems;
        }

        /// <summary>
        /// Grows the run section by twice the thickness and rebuilds with creatingInsulation set.
        /// That skips Setup, so the grown sizes are used, and it skips end preps, centerline and a
        /// nested insulation pass. The thickness is reset to zero afterwards.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> returnElems = new List<ElementHolder>();

            runheight += (2 * _insulationThickness);
            runwidth += (2 * _insulationThickness);

            creatingInsulation = true;
            returnElems.AddRange(Create3DElements());
            creatingInsulation = false;

            if (returnElems != null)
            {
                SetTypeAndSymbology(ref returnElems, BMdGraphicsType.BMG_TYPE_INSULATION);
            }
            _insulationThickness = 0.0;

            return returnElems;
        }

        // Create the 3D elements. This is the main function of the class.
        public override List<ElementHolder> Create3DElements()
        {
            // Reset so the area reflects only this build.
            surfaceArea = 0;
            List<ElementHolder> returnElems = new List<ElementHolder>();

            // Setup class variables before we start.
            if (!creatingInsulation)
                Setup();

            // calculate some things here first.

            // set the ends of our duct to the run height...
            BMechEndData face1EndData = new BMechEndData();
            face1EndData.Width = runwidth;
            face1EndData.Depth = runheight;

            // Equal run width and height give a round section, otherwise obround. 20 by 20 is a
            // cylinder and 30 by 20 is obround.
            if (Math.Abs(runwidth - runheight) > 0)
                face1EndData.Shape = BMdEndShape.BME_SHAPE_OBROUND;
            else
                face1EndData.Shape = BMdEndShape.BME_SHAPE_CYLINDER;

            BMechEndData face2EndData = new BMechEndData();
            face2EndData.Width = runwidth;
            face2EndData.Depth = runheight;
            face2EndData.Shape = face1EndData.Shape;

            // Create element so Pushbuttons array etc is set up correctly
            BMGatheredElement element = _app.CreateGatheredElement();
            element.isHVAC = true;

            element.Cursor.Initialize();
            element.Cursor.Rotate(BMdCursorDirection.BMC_CURSOR_AZIMUTH, angle * Math.PI / 180);

            // center of main duct is at XYZ=(mainPortOffset+inlinelength, 0, etc) but generated in the ZZ direction direction
            // so we need to set the cursor X offset so this is the centre
            double distFromMainCentreLine;
            bool yOffsetOn = false;
            // With WIDTH_OFFSET 1 the main's centre line lies half the width-height difference
            // away; 30 by 20 gives 5. yOffsetOn marks a run that, with its offset, reaches past
            // the main's cross dimension: height 20, run height 10 and offset 6 give 22 > 20.
            if (widthOffset == 1)
            {
                distFromMainCentreLine = (ductwidth - ductheight) * 0.5;

                yOffsetOn = runheight + Math.Abs(centerOffset) * 2 > ductheight;
            }
            else
            {
                distFromMainCentreLine = 0;
                yOffsetOn = runheight + Math.Abs(centerOffset) * 2 > ductwidth;
            }

            // The body starts on the main's centre line, pulled back by the run's half width along
            // the main. A 30 by 20 main with WIDTH_OFFSET 1 and run width 10 at 90 degrees gives 5
            // / 1 = 5. The surface length subtracts this, so the far face lands at the run port
            // distance.
            double cursorXOffset = Math.Abs(runwidth * 0.5 * Math.Cos(angle * Math.PI / 180));
            double disToMaineCenter = (distFromMainCentreLine - cursorXOffset) / Math.Sin(angle * Math.PI / 180);

            element.Cursor.Location = DPoint3d.FromXYZ(disToMaineCenter * Math.Cos(angle * Math.PI / 180), disToMaineCenter * Math.Sin(angle * Math.PI / 180), centerOffset);

            // build 3d elements
            // if angle is bigger than 90, then the AddDuctSurface function will draw 2 set of branch sides: head and outside body 
            // the head set will lock the endprep of main side
            element.AddSurface(face1EndData, face2EndData, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.BMG_TYPE_SOLID, BMdComponentType.BMF_CP_PRIMARY, mainPortOffset + inlinelength - disToMaineCenter
                                        );

            // now the run side, this is a tube cut out of the main
            BMechEndData tubeEndData = new BMechEndData();

            DPoint3d runCutOrigin = new DPoint3d();
            runCutOrigin = DPoint3d.FromXYZ(runPort.Location.x, runPort.Location.y, runheight / 2);

            tubeEndData.Shape = BMdEndShape.BME_SHAPE_OBROUND;  // always obround for now
            if (widthOffset == 1)
            {
                tubeEndData.Width = ductwidth + HvacUtil.ConvertValue(0.0001); // make sure it cuts clean through
                tubeEndData.Depth = ductheight + HvacUtil.ConvertValue(0.0001); // make sure it cuts clean through

                if (yOffsetOn)
                {
                    // Object does not have a depth in this case so slcase come out wrong
                    // So chamge to a box and increase the depth to cover lateral
                    tubeEndData.Shape = BMdEndShape.BME_SHAPE_BOX;
                    tubeEndData.Depth = tubeEndData.Depth * 2;
                }
            }
            else
            {
                tubeEndData.Width = ductheight + HvacUtil.ConvertValue(0.0001); // make sure it cuts clean through
                tubeEndData.Depth = ductwidth + HvacUtil.ConvertValue(0.0001); // make sure it cuts clean through

                if (yOffsetOn)
                {
                    // Object does not have a depth in this case so slcase come out wrong
                    // So chamge to a box and increase the depth to cover lateral
                    tubeEndData.Shape = BMdEndShape.BME_SHAPE_BOX;
                    tubeEndData.Width = tubeEndData.Width * 2;
                }
            }

            element.SaveBodySet(runCutOrigin, 0);  // so contruction can access it later to end prep runtube

            // now create a cutting tool - marked planning to we can use it to end prep runtube
            // this is taken from the spiral tees - pants curves etc
            element.Cursor.Initialize();

            // The cutter starts 5 * maxWidth behind the origin and runs 15 * maxWidth, spanning
            // the whole fitting. A 30 by 20 main gives -250 to 500.
            double maxWidth = ductwidth + ductheight;

            element.Cursor.Location = DPoint3d.FromXYZ(-5 * maxWidth, 0, 0);
            element.AddSurface(tubeEndData, tubeEndData, DPoint3d.Zero, BMdGraphicsType.BMG_TYPE_SOLID, BMdComponentType.BMR_CP_AUXILARY, 15 * maxWidth
                                        );

            // runCutOrigin lies inside the run body at half the run height and marks which side of
            // the cut is kept.
            element.SetCuttingToolSubsetKeepPoint(runCutOrigin, 0);
            element.SaveCuttingToolSet(element.Cursor.Location, 0);

            returnElems.Add(element.Create());

            // insulation may be needed for total surface area
            CalculateOutsideSurfaceArea(element.SurfaceArea);

            SetTypeAndSymbology(ref returnElems, BMdGraphicsType.BMG_TYPE_SOLID);

            // Only the outer pass adds these; the insulation pass returns the body alone.
            if (!creatingInsulation)
                returnElems.AddRange(CreateHvacEndPreps());

            if (!creatingInsulation && _addcenterline)
                returnElems.AddRange(CreateCenterLine());

            if (!creatingInsulation && _insulationThickness != 0)
                returnElems.AddRange(CreateInsulation());

            return returnElems;
        }
    }
}
