/*
 * Builds a lateral fitting in which a round branch leaves a rectangular duct at an angle, as two
 * ports and a single swept solid. Setup reads the stored sizes and validates them, converting the
 * angle to radians. It can then lengthen the branch for double-wall insulated specs before placing
 * the main port at the origin and the branch port along the angled axis. Create3DElements calls
 * Setup and sweeps the round body from the duct face to the branch port. It then adds end preps,
 * an optional center line and, through CreateInsulation, an insulation copy built with an enlarged
 * diameter while creatingInsulation suppresses Setup and the extras.
 */
using System;
using System.Collections.Generic;
using BM = Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{

    public class HvacRectangularToRoundLateral : HvacComponent
    {
        private bool _initialized = false;
        private double ductheight = 0;
        private double ductwidth = 0;
        private double rundiameter = 0;
        private double inlinelength = 0;
        /// <summary>
        /// Degrees as read, radians after ValidateProperties; every Setup rereads the degree value.
        /// </summary>
        private double angle = 0;
        private bool creatingInsulation = false;
        /// <summary>
        /// Branch-axis distance from the origin to the duct face. DoubleWallLindabCalculations can
        /// extend it by the insulation thickness.
        /// </summary>
        private double mainPortOffset = 0;
        private double widthOffset = 0;
        /// <summary>
        /// Sideways shift of the branch in Z, limited by ValidateProperties to half the gap between
        /// the larger duct side and the diameter.
        /// </summary>
        private double centerOffset = 0;

        protected RectangularGasPort mainPort;
        protected RoundGasPort runPort;

        public HvacRectangularToRoundLateral() : base()
        {
            _discipline = 0;
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            ((GasPort)mainPort).EndPreparation = "HVAC_PLAIN_END";
            ((GasPort)mainPort).isFixedEndprep = true;
            ((GasPort)mainPort).EndPreparationLength = 0;
            ((GasPort)mainPort).EndPreparationSize = 0;
            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "BRANCH_PORT";

            // Main port first and branch port second, matching the indexes Setup reads back.
            _ports.Add((Port)mainPort);
            _ports.Add((Port)runPort);
        }

        /// <summary>
        /// Clamps the angle, converts it to radians, enforces the minimum inline length, corrects
        /// the sizes, then derives mainPortOffset and clamps centerOffset, writing each corrected
        /// value back to the object.
        /// </summary>
        public void ValidateProperties()
        {
            double temp = 0;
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

            angle = angle * (Math.PI / 180);
            if (angle != Math.PI / 2)
            {
                // The minimum length is the branch radius divided by the tangent plus the minimum
                // length constant. At 45 degrees with a diameter of 10 this is 5 plus that
                // constant, and 5.123 would be stored as 5.13.
                double low = Math.Abs((rundiameter / 2) / Math.Tan(angle)) + TakeOff.LowestLength;
                if (inlinelength < low)
                {
                    inlinelength = Math.Round(low + 0.004, 2);
                    _bmECObject.SetDoubleValue("LENGTH", inlinelength);
                }
            }

            if (inlinelength < TakeOff.LowestLength)
            {
                inlinelength = TakeOff.LowestLength;
                _bmECObject.SetDoubleValue("LENGTH", inlinelength);
            }


            if (ductheight <= 0)
            {
                ductheight = -ductheight;
                _bmECObject.SetDoubleValue("DUCT_HEIGHT", ductheight);
            }
            if (ductwidth <= 0)
            {
                ductwidth = -ductwidth;
                _bmECObject.SetDoubleValue("DUCT_WIDTH", ductwidth);
            }
            if (rundiameter < TakeOff.LowestDimension)
            {
                rundiameter = TakeOff.LowestDimension;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }
            // Capped at the larger duct side: in a 20 x 10 duct, a diameter of 25 becomes 20.
            if (rundiameter > ductwidth && rundiameter > ductheight)
            {
                rundiameter = (ductwidth > ductheight) ? ductwidth : ductheight;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }

            // For a 20 x 10 duct with a diameter of 12, the center offset is limited to plus or
            // minus 4.
            temp = (ductwidth > ductheight) ? (ductwidth - rundiameter) / 2 : (ductheight - rundiameter) / 2;

            // A widthOffset of 0.0 puts the branch against the duct height; any other value uses
            // the width.
            if (0.0 == widthOffset)
            {
                mainPortOffset = ((ductheight / 2) / (Math.Sin(angle)));
            }
            else
            {
                mainPortOffset = ((ductwidth / 2) / (Math.Sin(angle)));
            }

            if (centerOffset < -temp)
            {
                centerOffset = -temp;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
            }
            else if (centerOffset > temp)
            {
                centerOffset = temp;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
            }
        }

        //Set up for Lindab DoubleWall Pressure Independent
        private bool checkContructionConfiguration()
        {
            bool isDoubleWall = false;
            BMECApi Api = BMECApi.Instance;
            string speckeywordname = Api.CurrentSpecName;
            if (speckeywordname.ToLower().Contains("lindab") && speckeywordname.ToLower().Contains("doublewall"))
            {
                isDoubleWall = true;
                string val = GetPropertyAsString("COMPONENT_TYPE", false);
                if (!val.ToLower().Contains("double"))
                    _bmECObject.SetStringValue("COMPONENT_TYPE", "DOUBLEWALL_ONE");
            }
            return isDoubleWall;
        }

        /// <summary>
        /// Runs only with a non-zero insulation thickness, a matching spec and one of the two
        /// device type codes. It replaces the validated length with one computed from the diameter
        /// and thickness.
        /// </summary>
        private void DoubleWallLindabCalculations()
        {
            if (_insulationThickness != 0 && checkContructionConfiguration())
            {

                string dev_type_code = ""; 
                dev_type_code = GetPropertyAsString("DEVICE_TYPE_CODE", false);
                
                if (dev_type_code.Contains("PSVFI") || dev_type_code.Contains("PSVFUI"))
                {

                    double tantheta = 1;
                    // At a right angle the tangent is left at 1 instead of being computed.
                    if (angle != Math.PI / 2)
                    {
                        tantheta = Math.Abs(Math.Tan(angle));
                    }
                    // Works out to 2.5 + (radius + thickness) / tan. At 45 degrees with a diameter
                    // of 10 and a thickness of 1 this is 2.5 + 6 = 8.5; at a right angle the same
                    // inputs also give 8.5.
                    inlinelength = ((tantheta * 2.5) + (rundiameter / 2 * 1) + (_insulationThickness)) / tantheta;
                    // The nudge rounds up to three decimals, so 8.1232 becomes 8.124 while 8.5
                    // stays 8.5.
                    inlinelength = Math.Round(inlinelength + 0.0004999, 3);
                    _bmECObject.SetDoubleValue("LENGTH", inlinelength);
                    // Moves the duct face out along the branch axis by the thickness divided by
                    // the sine of the angle.
                    mainPortOffset += _insulationThickness / Math.Sin(angle);
                }
            }
        }

        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();
            // Taken back from _ports after base.Setup.
            mainPort = _ports[0] as RectangularGasPort;
            if (_ports.Count > 1)
                runPort = _ports[1] as RoundGasPort;

            ductheight = _bmECObject.GetDoubleValue("DUCT_HEIGHT");
            ductwidth = _bmECObject.GetDoubleValue("DUCT_WIDTH");
            rundiameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            inlinelength = _bmECObject.GetDoubleValue("LENGTH");
            angle = _bmECObject.GetDoubleValue("ANGLE");
            widthOffset = _bmECObject.GetDoubleValue("WIDTH_OFFSET");
            centerOffset = _bmECObject.GetDoubleValue("CENTER_OFFSET");
            mainPortOffset = 0;

            // Needed before the ports are placed, since it produces the radian angle,
            // mainPortOffset and the clamped sizes.
            ValidateProperties();

            _bmECObject.SetDoubleValue("MAIN_HEIGHT", ductheight);
            _bmECObject.SetDoubleValue("MAIN_WIDTH", ductwidth);

            //    DoubleWall Lindab DoubleWall Pressure Independent pre-conditions\Initial Setup
            DoubleWallLindabCalculations();

            creatingInsulation = false;

            //    ROUTING PORT
            DVector3d PortDir = DVector3d.FromXYZ(0, 0, 1);

            if (mainPort == null)
            {
                // A replacement port made here is not added to _ports.
                mainPort = new RectangularGasPort();
                mainPort.ID = 1;
            }
            //    MAIN PORT
            if (mainPort != null)
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = PortDir;
                // Both sides of the main port take the branch diameter.
                mainPort.Width = rundiameter;
                mainPort.Height = rundiameter;
                mainPort.isFixedEndprep = true;
                mainPort.EndPreparation = "HVAC_PLAIN_END";
            }
            DVector3d tempDir = DVector3d.FromXYZ(0, 0, 0);
            //    BRANCH Port
            if(runPort!=null)
            { 
                // Lies mainPortOffset + inlinelength along the angle in XY, shifted by
                // centerOffset in Z.
                runPort.Location = DPoint3d.FromXYZ((mainPortOffset + inlinelength) * Math.Cos(angle), (mainPortOffset + inlinelength) * Math.Sin(angle), centerOffset);
                runPort.Orientation = PortDir;
                tempDir = DVector3d.FromXYZ(runPort.Location.x - mainPort.Location.x, runPort.Location.y - mainPort.Location.y, runPort.Location.z - mainPort.Location.z);
                tempDir.NormalizeInPlace();
                runPort.Direction = tempDir;
                runPort.Diameter = rundiameter;
            }
            PlacementPoint pp = null;
            if (mainPort != null)
            {
                // The main port faces opposite to the branch direction.
                tempDir.NegateInPlace();
                mainPort.Direction = tempDir;
                pp = new PlacementPoint(mainPort);
                pp.IsPort = true;
                _placementPoints.Add(pp);
            }

            if (runPort != null)
            {
                pp = new PlacementPoint(runPort);
                pp.IsPort = true;
                _placementPoints.Add(pp);        
            }
            
        }

        /// <summary>
        /// Requires Setup to have placed both ports, since the line joins their locations.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> eltList = new List<ElementHolder>();
            eltList.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));
            if (eltList != null)
                SetTypeAndSymbology(ref eltList, BM.BMdGraphicsType.Axis);

            return eltList;
        }

        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> eltList = new List<ElementHolder>();
            // The diameter grows by twice the thickness: 10 with thickness 1 becomes 12, until the
            // next Setup rereads it.
            rundiameter += 2 * _insulationThickness;
            creatingInsulation = true;
            eltList.AddRange(Create3DElements());
            creatingInsulation = false;
            if (eltList != null)
                SetTypeAndSymbology(ref eltList, BM.BMdGraphicsType.Insulation);
            // Cleared so the metal pass that called this adds no further insulation.
            _insulationThickness = 0;

            return eltList;
        }

        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0;
            List<ElementHolder> eltList = new List<ElementHolder>();
            if (!creatingInsulation)
                this.Setup();

            //    Main Device Body
            BMechEndData endData1 = new BMechEndData();
            endData1.Width = rundiameter;
            endData1.Depth = rundiameter;
            endData1.Shape = BM.BMdEndShape.LinearRound;

            BMechEndData endData2 = new BMechEndData();
            endData2.Width = rundiameter;
            endData2.Depth = rundiameter;
            endData2.Shape = BM.BMdEndShape.LinearRound;

            BMGatheredElement gatheredElt = _app.CreateGatheredElement();
            gatheredElt.isHVAC = true;
            double radius = 0;
            // Only 1.0 selects the width side here, while ValidateProperties uses 0.0 as its test.
            if (1.0 == widthOffset) 
            {
                radius = ductwidth * 0.5;
            }
            else
            {
                radius = ductheight * 0.5;
            }
            gatheredElt.Cursor.Initialize();
            gatheredElt.Cursor.Rotate(BM.BMdCursorDirection.East, angle);
            // k equals radius / tan(angle) and p equals radius / sin(angle). The point (k, radius)
            // lies p along the branch axis, where the axis meets the duct face at y = radius.
            double k = radius * Math.Tan((Math.PI / 2) - angle);
            double p = radius / Math.Cos((Math.PI / 2) - angle);
            double saddle = 0;
            // The branch angle measured from perpendicular: 45 degrees gives -45 and 90 degrees
            // gives 0.
            double pipeangle = angle * 180 / Math.PI - 90;
            double insetoffset = 0;
            gatheredElt.Cursor.Location = DPoint3d.FromXYZ(k, radius, centerOffset);
            // The length mainPortOffset + inlinelength - p runs from the duct face to the branch
            // port. Without a double-wall adjustment and with a widthOffset of 0, p equals
            // mainPortOffset, so the length is just inlinelength.
            gatheredElt.AddSurface(endData1, endData2, DPoint3d.FromXYZ(0, 0, 0), BM.BMdGraphicsType.Metal, BM.BMdComponentType.Straight, (mainPortOffset + inlinelength) - p, (double)(saddle), pipeangle, insetoffset, true, false);
            eltList.Add(gatheredElt.Create());
            CalculateOutsideSurfaceArea(gatheredElt.SurfaceArea);

            if (eltList != null)
                SetTypeAndSymbology(ref eltList, BM.BMdGraphicsType.Metal);

            //    End Prep
            if (!creatingInsulation)
                eltList.AddRange(CreateHvacEndPreps());

            //    Center Line
            if (!creatingInsulation && _addcenterline)
                eltList.AddRange(CreateCenterLine());

            // Insulation is added only on the metal pass; CreateInsulation sets the flag, so it
            // recurses once at most.
            if (!creatingInsulation)
                if (_insulationThickness != 0)
                    eltList.AddRange(CreateInsulation());

            return eltList;
        }
    }
}
