/*
 * Builds a lateral fitting in which an oval or round branch leaves a rectangular duct at an angle,
 * as two ports and one trimmed solid. Setup reads the stored dimensions and clamps them in
 * ValidateProperties, which writes corrected values back to the object and converts the angle to
 * radians. It then places the main port at the origin and the run port along the branch axis.
 * Create3DElements calls Setup, sweeps the branch body, trims it with a cutting box, and adds end
 * preps, an optional center line and insulation. CreateInsulation re-enters Create3DElements with
 * enlarged run dimensions and creatingInsulation set, so that pass skips Setup and the extras.
 */
using System;
using System.Collections.Generic;
using BM = Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class HvacRectangularToOvalLateral : HvacComponent
    {
        private bool _initialized = false;
        private double ductheight = 0;
        private double ductwidth = 0;
        private double runheight = 0;
        private double runwidth = 0;
        private double inlinelength = 0;
        /// <summary>
        /// Holds degrees when read from the object and radians once ValidateProperties has
        /// converted it; Setup rereads it, so every pass starts again from degrees.
        /// </summary>
        private double angle = 0;
        /// <summary>
        /// While true, Create3DElements neither calls Setup, which would reread and overwrite the
        /// enlarged insulation dimensions, nor adds end preps, center line or a further insulation
        /// layer.
        /// </summary>
        private bool creatingInsulation = false;
        /// <summary>
        /// Distance along the branch axis from the origin to the duct face, derived in
        /// ValidateProperties from half the duct height or width divided by the sine of the angle;
        /// it is not stored on the object.
        /// </summary>
        private double mainPortOffset = 0;
        /// <summary>
        /// ValidateProperties treats 0.0 as height-side and any other value as width-side, while
        /// Create3DElements treats only 1.0 as width-side.
        /// </summary>
        private double widthOffset = 0;
        private double centerOffset = 0;

        protected RectangularGasPort mainPort;
        protected OvalGasPort runPort;

        public HvacRectangularToOvalLateral() : base()
        {
            _discipline = 0;
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            ((GasPort)mainPort).EndPreparation = "HVAC_PLAIN_END";
            ((GasPort)mainPort).isFixedEndprep = true;
            ((GasPort)mainPort).EndPreparationLength = 0;
            ((GasPort)mainPort).EndPreparationSize = 1;
            runPort = new OvalGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            // Setup reads these back by index, so the main port must stay at index 0 and the run
            // port at index 1.
            _ports.Add((Port)mainPort);
            _ports.Add((Port)runPort);

        }

        /// <summary>
        /// Expects the raw stored values from Setup. Each correction is written back to the object
        /// so that the stored properties match what is drawn, and the angle leaves this method in
        /// radians.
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


            if (ductheight <= 0)
            {
                // A negative size has its sign flipped; zero passes through unchanged.
                ductheight = -ductheight;
                _bmECObject.SetDoubleValue("DUCT_HEIGHT", ductheight);
            }
            if (ductwidth <= 0)
            {
                ductwidth = -ductwidth;
                _bmECObject.SetDoubleValue("DUCT_WIDTH", ductwidth);
            }
            if (runheight < TakeOff.LowestDimension)
            {
                runheight = TakeOff.LowestDimension;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
            }
            if (runwidth < TakeOff.LowestDimension)
            {
                runwidth = TakeOff.LowestDimension;
                _bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
            }
            // A 20 x 10 duct with a run height of 25 gives a run height of 20, the larger duct
            // side; a run height of 15 stays 15 because it does not exceed both sides.
            if (runheight > ductwidth && runheight > ductheight)
            {
                runheight = (ductwidth > ductheight) ? ductwidth : ductheight;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
            }
            // For a 20 x 10 duct the run width is capped at 30, that is 1.5 times the larger side.
            if (runwidth > ductwidth * 1.5 && runwidth > ductheight * 1.5)
            {
                runwidth = (ductwidth > ductheight) ? ductwidth * 1.5 : ductheight * 1.5;
                _bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
            }

            angle = angle * (Math.PI / 180);
            if (angle != Math.PI / 2)
            {
                // The run's half width divided by the tangent is how far along the main the branch
                // edge reaches. With a run width of 10 at 45 degrees this gives 5, plus the
                // minimum length.
                double low = Math.Abs((runwidth / 2) / Math.Tan(angle)) + TakeOff.LowestLength;
                if (inlinelength < low)
                {
                    // Adds a small amount and rounds to two decimals, so a minimum of 5.123
                    // becomes 5.13.
                    inlinelength = Math.Round(low + 0.004, 2);
                    _bmECObject.SetDoubleValue("LENGTH", inlinelength);
                }
            }
            if (inlinelength < TakeOff.LowestLength)
            {
                inlinelength = TakeOff.LowestLength;
                _bmECObject.SetDoubleValue("LENGTH", inlinelength);
            }

            // Half the gap between the larger duct side and the run height is how far the branch
            // can shift sideways. For a 20 x 10 duct and a run height of 12 this is 4.
            temp = (ductwidth > ductheight) ? (ductwidth - runheight) / 2 : (ductheight - runheight) / 2;

            if (0.0 == widthOffset)
            {
                mainPortOffset = ((ductheight / 2) / (Math.Sin(angle)));
            }
            else
            {
                mainPortOffset = ((ductwidth / 2) / (Math.Sin(angle)));
            }

            // With temp at 4, a stored offset of -6 becomes -4 and an offset of 7 becomes 4.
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

        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;

            }

            base.Setup();
            // The port objects are taken back from _ports after base.Setup, replacing the ones
            // made in the constructor.
            mainPort = _ports[0] as RectangularGasPort;
            if (_ports.Count > 1)
                runPort = _ports[1] as OvalGasPort;

            ductheight = _bmECObject.GetDoubleValue("DUCT_HEIGHT");
            ductwidth = _bmECObject.GetDoubleValue("DUCT_WIDTH");
            runheight = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            runwidth = _bmECObject.GetDoubleValue("RUN_WIDTH");
            inlinelength = _bmECObject.GetDoubleValue("LENGTH");
            angle = _bmECObject.GetDoubleValue("ANGLE");
            widthOffset = _bmECObject.GetDoubleValue("WIDTH_OFFSET");
            centerOffset = _bmECObject.GetDoubleValue("CENTER_OFFSET");
            mainPortOffset = 0;
            // Must run before the ports are placed, because it supplies the radian angle,
            // mainPortOffset and the clamped sizes used below.
            ValidateProperties();

            _bmECObject.SetDoubleValue("MAIN_HEIGHT", ductheight);
            _bmECObject.SetDoubleValue("MAIN_WIDTH", ductwidth);

            creatingInsulation = false;

            //    ROUTING PORT
            DVector3d PortDir = DVector3d.FromXYZ(0, 0, 1);
           
           
            //    MAIN PORT
            if (mainPort != null)
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = PortDir;
                // The main port is sized from the run dimensions, not from the duct dimensions.
                mainPort.Width = runwidth;
                mainPort.Height = runheight;
                mainPort.isFixedEndprep = true;
                mainPort.EndPreparation = "HVAC_PLAIN_END";
            }
            DVector3d tempDir = DVector3d.FromXYZ(0, 0, 0);
            //    BRANCH Port
            if (runPort != null)
            {
                // Sits mainPortOffset + inlinelength from the origin along the angle in the XY
                // plane, lifted by centerOffset in Z.
                runPort.Location = DPoint3d.FromXYZ((mainPortOffset + inlinelength) * Math.Cos(angle), (mainPortOffset + inlinelength) * Math.Sin(angle), centerOffset);
                runPort.Orientation = PortDir;
                // Unit vector from the main port to the run port; the run port faces outward along
                // it.
                tempDir = DVector3d.FromXYZ(runPort.Location.x - mainPort.Location.x, runPort.Location.y - mainPort.Location.y, runPort.Location.z - mainPort.Location.z);
                tempDir.NormalizeInPlace();
                runPort.Direction = tempDir;
                runPort.Width = runwidth;
                runPort.Height = runheight;
            }
            PlacementPoint pp = null;
            if (mainPort != null)
            {
                // Reversed so that the main port faces back along the branch, away from the run
                // port.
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
        /// Draws a straight axis line between the two port locations, so it depends on Setup having
        /// placed them.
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
            // Each side grows by twice the thickness: a 10 x 6 run with thickness 1 becomes 12 x
            // 8. The enlarged values remain until the next Setup rereads them.
            runheight += 2 * _insulationThickness;
            runwidth += 2 * _insulationThickness;
            creatingInsulation = true;
            eltList.AddRange(Create3DElements());
            creatingInsulation = false;
            if (eltList != null)
                SetTypeAndSymbology(ref eltList, BM.BMdGraphicsType.Insulation);
            // Cleared so that the following metal pass adds no second insulation layer.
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
            endData1.Width = runwidth;
            endData1.Depth = runheight;
            // Unequal width and depth give an oval end; equal ones give a round end.
            if (Math.Abs(runwidth - runheight) > 0)
                endData1.Shape = BM.BMdEndShape.LinearOval;
            else
                endData1.Shape = BM.BMdEndShape.LinearRound;

            BMechEndData endData2 = new BMechEndData();
            endData2.Width = runwidth;
            endData2.Depth = runheight;
            endData2.Shape = endData1.Shape;

            double radius = 0;
            
            // Half of the duct side that the branch sits against.
            if (1.0 == widthOffset)
            {
                radius = ductwidth * 0.5;
            }
            else
            {
                radius = ductheight * 0.5;
            }

            // Projection of the run's half width onto the main direction, which is zero at 90
            // degrees.
            double node = Math.Abs(runwidth * 0.5 * Math.Cos(angle));
            // Start of the body along the branch axis. For a duct height of 10, a run width of 8
            // and 30 degrees: radius 5, node 3.464, k = (5 - 3.464) / 0.5 = 3.072, which is inside
            // the duct face at 10.
            double k = (radius - node) / Math.Sin(angle);


            BMGatheredElement gatheredElt = _app.CreateGatheredElement();
            gatheredElt.isHVAC = true;
            gatheredElt.Cursor.Initialize();
            gatheredElt.Cursor.Rotate(BM.BMdCursorDirection.East, angle);
             // The point lies k along the branch axis in XY, at the same Z shift as the run port.
             gatheredElt.Cursor.Location = DPoint3d.FromXYZ(k * Math.Cos(angle), k * Math.Sin(angle), centerOffset);


            // The length runs from k out to the run port, so the swept body ends exactly at the
            // run port.
            gatheredElt.AddSurface(endData1, endData2, DPoint3d.FromXYZ(0, 0, 0), BM.BMdGraphicsType.Metal, BM.BMdComponentType.Straight, (mainPortOffset + inlinelength) - k);
            BMechEndData endData3 = new BMechEndData();
            endData3.Shape = BM.BMdEndShape.Cube;
            DPoint3d savedPoint;
            savedPoint = default(DPoint3d);
            // A point at the run-port end, passed below as the body save point and as the keep
            // point for the cut.
            savedPoint = DPoint3d.FromXYZ(runPort.Location.x,runPort.Location.y, (double)(runheight / 2));

            // The box is as wide as the duct side that the branch meets and as deep as both duct
            // sides together.
            if (1.0 == widthOffset) 
            {
                endData3.Width = ductwidth;
                endData3.Depth = ductheight + ductwidth;
            }
            else
            {
                endData3.Width = ductheight;
                endData3.Depth = ductwidth + ductheight;
            }
            gatheredElt.SaveBodySet(savedPoint, 0);
            gatheredElt.Cursor.Initialize();
            double cutSize = ductwidth + ductheight;
            // The tool starts five cut sizes behind the origin and runs fifteen, so it spans well
            // past the fitting in both directions.
            gatheredElt.Cursor.Location = DPoint3d.FromXYZ(-5 * cutSize, 0, 0);
            gatheredElt.AddSurface(endData3, endData3, DPoint3d.Zero, BM.BMdGraphicsType.Metal, BM.BMdComponentType.CuttingTool, 15 * cutSize);
            gatheredElt.SetCuttingToolSubsetKeepPoint(savedPoint, 0);

            gatheredElt.SaveCuttingToolSet(gatheredElt.Cursor.Location, 0);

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

            // Only the metal pass adds insulation, and CreateInsulation sets the flag first, so
            // the recursion stops after one level.
            if (!creatingInsulation)
                if (_insulationThickness != 0)
                    eltList.AddRange(CreateInsulation());

            return eltList;
        }
    }
}
