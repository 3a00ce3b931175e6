/*
 * Builds a round lateral takeoff: a straight branch of the run diameter that leaves a round main
 * duct at a set angle and is cut back where it would sit inside the main. Setup reads
 * DUCT_DIAMETER, RUN_DIAMETER, LENGTH and ANGLE from the EC object. It clamps them in
 * ValidateProperties, which writes corrected values back and turns the angle into radians, may
 * replace the length for Lindab double-wall specs, and places both ports along the angled branch.
 * Create3DElements calls Setup, sweeps the branch, subtracts a duct-sized cutter, then adds end
 * preps, a centerline and insulation. CreateInsulation builds the insulation by re-entering
 * Create3DElements with creatingInsulation set.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class HvacRoundLateral : HvacComponent
    {
        private bool _initialized = false;
        /// <summary>
        /// Main duct diameter, made non-negative by ValidateProperties; it also sizes the cutter
        /// and is written back as MAIN_DIAMETER.
        /// </summary>
        private double ductdiameter;      
        /// <summary>
        /// Branch diameter, kept between TakeOff.LowestDimension and ductdiameter; CreateInsulation
        /// enlarges it in place until the next Setup rereads it.
        /// </summary>
        private double rundiameter;       
        /// <summary>
        /// Branch length beyond mainPortOffset; the run port sits at mainPortOffset + inlinelength
        /// along the branch.
        /// </summary>
        private double inlinelength;      
        /// <summary>
        /// Read in degrees and clamped, then held in radians from ValidateProperties onward; all
        /// trigonometry in Setup and Create3DElements expects radians.
        /// </summary>
        private double angle;                 
        /// <summary>
        /// True only while CreateInsulation rebuilds the body; Create3DElements then skips Setup,
        /// end preps, centerline and a further insulation pass.
        /// </summary>
        private bool creatingInsulation;     
        /// <summary>
        /// Distance along the branch from the origin to where it clears the main duct's radius, or
        /// zero when DEVICE_TYPE_CODE has a value.
        /// </summary>
        private double mainPortOffset;        

        /// <summary>
        /// Both ports are refetched from _ports in Setup by position, so index 0 must stay the main
        /// port and index 1 the branch.
        /// </summary>
        protected RoundGasPort mainPort;               
        protected RoundGasPort runPort;  

        // Constructor for this component class
        public HvacRoundLateral()
        {
            _discipline = (ushort)BMdDiscipline.BMDISCIPLINE_HVAC;

            // Creating component ports
            mainPort = new RoundGasPort();
            // The main port has a fixed plain end with zero prep length and size; the branch port
            // is given no end prep here.
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0.0;
            mainPort.EndPreparationSize = 0.0;

            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "BRANCH_PORT";

            // Adding mainPort before runPort fixes the indices that Setup reads back.
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        /// <summary>
        /// Method for validating the component properties.
        /// </summary>
        public void ValidateProperties()
        {
            // Validating the Angle
            if (angle < TakeOff.LowestAngle)
            {
                // Still in degrees here; each clamp writes the corrected value back so ANGLE
                // matches the field.
                angle = TakeOff.LowestAngle;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }
            else if (angle > TakeOff.MaximumAngle)
            {
                angle = TakeOff.MaximumAngle;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }

            // Validating the Duct Diameter
            if (ductdiameter <= 0)
            {
                // Negation turns a negative diameter positive; a zero diameter stays zero.
                ductdiameter = -ductdiameter;
                _bmECObject.SetDoubleValue("DUCT_DIAMETER", ductdiameter);
            }

            // Validating the Run Diameter
            if (rundiameter < TakeOff.LowestDimension)
            {
                rundiameter = TakeOff.LowestDimension;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }
            // This bound runs after the lower one, so if ductdiameter is below LowestDimension the
            // run diameter ends up equal to ductdiameter.
            if (rundiameter > ductdiameter)
            {
                rundiameter = ductdiameter;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }

            // Setting angle in radians
            angle *= Angle.PiOver180;

            // The radian value is not written back, so ANGLE keeps degrees while the field holds
            // radians, and a second call without rereading would convert again. At exactly 90° the
            // tangent term is skipped.
            if (angle != Math.PI / 2.0)   //Radian equivalent of 90.0 degrees
            {
                // Minimum length for the branch to clear the main: half the run diameter over
                // tan(angle), plus TakeOff.LowestLength. Example: rundiameter 10 at 45° gives 5 +
                // LowestLength.
                double branch_obstruct_main_len = Math.Abs((rundiameter * 0.5) / Math.Tan (angle)) + TakeOff.LowestLength;
      
                if (inlinelength < branch_obstruct_main_len)
                {
                   // Adding 0.004 before rounding to two decimals pushes most values up, e.g.
                   // 5.123 becomes 5.13 rather than 5.12.
                   inlinelength=Math.Round (branch_obstruct_main_len + 0.004, 2);
                   _bmECObject.SetDoubleValue("LENGTH", inlinelength);
                }
            }

            // This floor applies at every angle, including 90°.
            if (inlinelength < TakeOff.LowestLength)
            {
                inlinelength = TakeOff.LowestLength;
                _bmECObject.SetDoubleValue("LENGTH", inlinelength);
            }
        }

        /// <summary>
        /// Returns true when the application's current spec name contains both "lindab" and
        /// "doublewall", ignoring case; it then also sets COMPONENT_TYPE to DOUBLEWALL_ONE unless
        /// that already contains "double".
        /// </summary>
        bool checkContructionConfiguration ()
        {
            Boolean flag  = false;
            string str;
            BMECApi bmcApp = BMECApi.Instance;
            string sName = bmcApp.CurrentSpecName;
            if ((sName.ToLower().Contains("lindab")) && (sName.ToLower().Contains("doublewall")))
            {
                flag = true;
                str = GetPropertyAsString("COMPONENT_TYPE");
                if (!(str.ToLower().Contains("double")))
                {
                 _bmECObject.SetStringValue("COMPONENT_TYPE", "DOUBLEWALL_ONE");          
                }
            }
            return flag;
        }

        /// <summary>
        /// Replaces the length for insulated Lindab double-wall PSVI or PSVUI devices; angle must
        /// already be in radians, so this runs after ValidateProperties.
        /// </summary>
        void DoubleWallLindabCalculations()
        {
            if (_insulationThickness != 0)
            {
                if (checkContructionConfiguration ())
                {
                    string devCode = "";
                    devCode = GetPropertyAsString("DEVICE_TYPE_CODE");
                    if (devCode.Contains("PSVI") || devCode.Contains("PSVUI"))
                    {
                        double tan90MinusAngle = 1.0;
                        if (angle != Math.PI / 2.0)
                        {
                            tan90MinusAngle = Math.Abs(Math.Tan(angle));
                        }
                        // The result equals 2.5 + (rundiameter/2 + insulation)/tan(angle) +
                        // (ductdiameter/2 + insulation)/sin(angle). Example at 90° with
                        // rundiameter 10, ductdiameter 20 and insulation 1: 2.5 + 6 + 11 = 19.5.
                        inlinelength = (tan90MinusAngle * 2.5 + rundiameter * 0.5 + _insulationThickness) / tan90MinusAngle;
                        inlinelength += (ductdiameter * 0.5 + _insulationThickness) / Math.Sin(angle);
                        // Adding 0.0004999 before rounding to three decimals lifts nearly any
                        // remainder to the next thousandth, e.g. 19.5001 becomes 19.501.
                        inlinelength = Math.Round(inlinelength + 0.0004999, 3);
                        _bmECObject.SetDoubleValue("LENGTH", inlinelength);
                    }                
                }
            }
        }
        //  Setup() This method extracts the parameters used during calculations or during the creation of new elements. 
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            // The port fields are refetched from _ports after base.Setup, so they point at
            // whatever port objects the list holds then.
            base.Setup();

            // Getting the component ports
            mainPort = _ports[0] as RoundGasPort;
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as RoundGasPort;
            }

            // Channel takeoff parameters from ECProperties
            ductdiameter = _bmECObject.GetDoubleValue("DUCT_DIAMETER");
            rundiameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            inlinelength = _bmECObject.GetDoubleValue("LENGTH");
            angle = _bmECObject.GetDoubleValue("ANGLE");
            // ValidateProperties also converts angle to radians, so everything below uses radians.
            ValidateProperties();

            _bmECObject.SetDoubleValue("MAIN_DIAMETER", ductdiameter);  

            string devCode = "";

            devCode = GetPropertyAsString("DEVICE_TYPE_CODE");

            // With no device code the branch starts at the main duct surface:
            // (ductdiameter/2)/sin(angle). Example: ductdiameter 20 at 30° gives 10/0.5 = 20; at
            // 90° it is just the radius 10.
            if(devCode == "" || devCode == null)
            {
                mainPortOffset = (ductdiameter * 0.5) / Math.Sin(angle);
            }
            else
            {
                mainPortOffset = 0;
            }
            // Runs after mainPortOffset is set and may replace inlinelength, so the run port below
            // uses the final length.
            DoubleWallLindabCalculations();



            creatingInsulation = false;

            DVector3d portOrientation = DVector3d.FromXYZ(0, 0, 1);

            // Main Port Setup                 
            if (mainPort != null)
            {
                // The main port sits at the origin and takes the run diameter, not the duct
                // diameter.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = portOrientation;
                mainPort.Diameter = rundiameter;
                mainPort.isFixedEndprep = true;
            }

            DVector3d tempVector = DVector3d.FromXYZ(0, 0, 0);

            // Run Port Setup
            if (runPort != null)
            {
                // The run port lies in the XY plane at mainPortOffset + inlinelength along the
                // branch angle; at 90° that is (0, offset + length, 0).
                runPort.Location = DPoint3d.FromXYZ((mainPortOffset + inlinelength) * Math.Cos(angle),
                                                     (mainPortOffset + inlinelength) * Math.Sin(angle), 0);
                runPort.Orientation = portOrientation;

                tempVector = DVector3d.FromXYZ(runPort.Location.x - mainPort.Location.x,
                                                runPort.Location.y - mainPort.Location.y,
                                                runPort.Location.z - mainPort.Location.z);
                // The branch direction is the unit vector from main to run port; the main port
                // gets its negation below.
                tempVector.NormalizeInPlace();

                runPort.Direction = tempVector;
                runPort.Diameter = rundiameter;
            }

            // Pointing the main port away from the run port
            if (mainPort != null)
            {
                // If runPort is null, tempVector is still the zero vector here.
                tempVector.NegateInPlace();
                mainPort.Direction = tempVector;
            }

            // Setup new PLC objects.
            PlacementPoint plc;

            // Create a PLC for each port
            foreach(RoundGasPort port in _ports)
            {
                // One port placement point per entry in _ports, in list order.
                plc = new PlacementPoint(port);
                plc.IsPort = true;
                _placementPoints.Add(plc);
            }
        }

        // Create a centerline element
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> centerlines = new List<ElementHolder>();

            // A single straight line between the two port locations, so Setup must have placed
            // both ports first.
            centerlines.Add(_app.CreateLineElement(mainPort.Location,
                                                              runPort.Location));

            if (centerlines != null)
            {
                SetTypeAndSymbology(ref centerlines, BMdGraphicsType.CenterLine);
            }

            return centerlines;
        }


        /// <summary>
        /// Creates the insulation elements by enlarging the run diameter by the insulation thickness
        /// and building the component body again.
        /// </summary>
        /// <returns>List of ElementHolders</returns>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> insulation = new List<ElementHolder>();
            // Widening by twice the thickness works only because creatingInsulation stops
            // Create3DElements from calling Setup, which would reread RUN_DIAMETER. Example:
            // rundiameter 10 with thickness 1 builds the insulation body at 12.
            rundiameter += 2.0 * _insulationThickness;
            creatingInsulation = true;
            insulation.AddRange(Create3DElements());
            creatingInsulation = false;            

            if (insulation != null)
            {
                SetTypeAndSymbology(ref insulation, BMdGraphicsType.Insulation);
            }

            // The thickness is zeroed once the insulation body exists; rundiameter stays enlarged
            // until the next Setup.
            _insulationThickness = 0.0;

            return insulation;
        }

        /// <summary>
        /// Create3DElements() These are the elements making up the actual component Model:
        /// the body, end preparations, centerline and insulation.
        /// </summary>
        /// <returns>List of ElementHolders</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // Resetting surface area
            surfaceArea = 0.0;

            List<ElementHolder> elemList = new List<ElementHolder>();

            if(!creatingInsulation)
            {
                // Skipped on the insulation pass so the enlarged rundiameter and the already
                // computed ports are kept.
                Setup();
            }

            // Run Round
            BMechEndData ductIn = new BMechEndData();
            // Equal in and out sections make the branch a straight cylinder of the run diameter.
            ductIn.Width = rundiameter;
            ductIn.Depth = rundiameter;
            ductIn.Shape = BMdEndShape.Round;
       
            BMechEndData ductOut = new BMechEndData();
            ductOut.Width = rundiameter;
            ductOut.Depth = rundiameter;
            ductOut.Shape = BMdEndShape.Round;
       
            //Large Round
            BMechEndData roundBig = new BMechEndData();
            // The cutter is the duct diameter plus a small converted allowance.
            roundBig.Width = ductdiameter + HvacUtil.ConvertValue(0.001);
            roundBig.Depth = ductdiameter + HvacUtil.ConvertValue(0.001);
            roundBig.Shape = BMdEndShape.Round;
      
            BMGatheredElement gathElem = _app.CreateGatheredElement();
            gathElem.isHVAC = true;

            gathElem.Cursor.Initialize();
            // Rotating the cursor by angle in radians points the sweep along the branch, matching
            // the run port placed in Setup.
            gathElem.Cursor.Rotate(BMdCursorDirection.RightHand, angle);

            // The branch is swept from the origin for mainPortOffset + inlinelength, which ends at
            // the run port.
            gathElem.AddSurface(ductIn, ductOut, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Surface,
                                 BMdComponentType.Take_Off, mainPortOffset + inlinelength);

            //Cutter - Round
            DPoint3d cuttingPoint = new DPoint3d();
            // This point, at the run port and raised by half the run diameter, serves both as the
            // body-set point and as the cutting tool's keep point.
            cuttingPoint = DPoint3d.FromXYZ(runPort.Location.x, runPort.Location.y, rundiameter / 2.0);
            gathElem.SaveBodySet(cuttingPoint,0);

            //Round Cutter
            gathElem.Cursor.Initialize();
            // From a reset cursor the cutter starts at x = -10 × ductdiameter and runs 25
            // diameters, so it extends well past the branch on both sides of the origin.
            gathElem.Cursor.Location = DPoint3d.FromXYZ(-10 * ductdiameter, 0, 0);
            gathElem.AddSurface(roundBig, roundBig, DPoint3d.Zero, BMdGraphicsType.Surface,
                 BMdComponentType.Cutting_Tool, 25.0 * ductdiameter);

            gathElem.SetCuttingToolSubsetKeepPoint(cuttingPoint, 0);
            gathElem.SaveCuttingToolSet(gathElem.Cursor.Location, 0);

            elemList.Add(gathElem.Create());
            // Surface area is accumulated from the gathered body only.
            CalculateOutsideSurfaceArea(gathElem.SurfaceArea);

            SetTypeAndSymbology(ref elemList, BMdGraphicsType.Surface);

            // Create end prepartions for end ports
            if (!creatingInsulation)
            {
                // End preps, centerline and insulation are added only on the normal pass, so the
                // insulation pass returns just the body.
                elemList.AddRange(CreateHvacEndPreps());
            }

            // Create Centerline
            if (!creatingInsulation)
            {
                elemList.AddRange(CreateCenterLine());
            }

            // Create Insulation
            if (!creatingInsulation && _insulationThickness != 0)
            {
                // Insulation comes last because CreateInsulation alters rundiameter.
                elemList.AddRange(CreateInsulation());
            }


            return elemList;
        }
    }
}
