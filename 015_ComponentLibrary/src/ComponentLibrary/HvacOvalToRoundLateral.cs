/*
 * Builds a lateral takeoff: a round branch of diameter RUN_DIAMETER leaving an oval duct at an
 * angle, described by two ports. Setup loads the stored properties, clamps them with
 * ValidateProperties, optionally applies Lindab catalogue values, and then places the main port at
 * the origin and the run port along the branch angle. Create3DElements calls Setup unless
 * insulation is being built, sweeps a round body from the origin to the run port, and trims it
 * with a cutter sized to the host duct. End preps, a centre line and insulation are then appended.
 * CreateInsulation re-enters Create3DElements with an enlarged diameter and the creatingInsulation
 * flag set, so Setup does not reload the diameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Converts an oval duct to a branch of some diameter.
    /// </summary>
    public class HvacOvalToRoundLateral : HvacComponent
    {
        #region Members

        private bool _initialized = false;

        private Double ductheight;
        private Double ductwidth;
        private Double rundiameter;

        private Double inlinelength; // length of the hvac component from inlet to outlet, or from end to run port.
        private Double angle; // angle between the inline branch and the host branch, in degrees.  right angle = pi/2 radians, straight section = 0.
        private Boolean creatingInsulation;

        private Double mainPortOffset; // offset from the center of the main port to the x = -mainPortOffset, i.e., (x, y, z) = (-mainPortOffset, 0, 0);
        private Double widthOffset; // 1 if the connection is offset by the width
        private Double centerOffset; // Offset between the center of the main duct and the modified portion of the elbow;
        protected OvalGasPort mainPort;
        protected RoundGasPort runPort;

        /// <summary>
        /// True only when the integer value of WIDTH_OFFSET is 1; it chooses between the side and
        /// the "on flat" device codes and descriptions.
        /// </summary>
        private bool m_connectOnSide = false;
        private string m_takeofftap_Type;

        #endregion
//----------------------------------------------------------------------------------------
        #region Constructors

        public HvacOvalToRoundLateral()
        {
            // The port order matters: Setup reads _ports[0] as the oval main port and _ports[1] as
            // the round run port.
            _discipline = 0;
            // Create the ports.  
            mainPort = new OvalGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;
            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            _ports.Add(mainPort);
            _ports.Add(runPort);
        }


        #endregion
//----------------------------------------------------------------------------------------
        #region Properties

        #endregion
//----------------------------------------------------------------------------------------
        #region Methods

        public void ValidateProperties()
        {
            Double offsetDistance = 0;
            // The floor for the inline length; the angle-based minimum below is added on top of
            // it.
            Double startingMinimumInlineLength = TakeOff.LowestLength;

            // Angle limits are applied in degrees here, before the conversion to radians further
            // down.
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

            // A negative height or width is made positive and written back; zero passes through
            // unchanged.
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
            // The diameter is only reduced when it exceeds both duct sides, and then to the larger
            // side; for example, width 20, height 10 and diameter 25 gives 20.
            if (rundiameter > ductheight && rundiameter > ductwidth)
            {
                rundiameter = ductwidth > ductheight ? ductwidth : ductheight;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }

            // From here on angle holds radians, and Setup, GetLindabValues and Create3DElements
            // all use it in that form.
            angle *= System.Math.PI / 180;
            // At exactly a right angle the diameter term would be near zero, so only the plain
            // minimum length below applies.
            if (angle != Math.PI / 2.0)
            {
                // Half the branch diameter divided by tan(angle) is the run needed to clear the
                // duct. At 45 degrees with diameter 10 that is 5, plus LowestLength.
                Double InstanceLengthCheck = Math.Abs(rundiameter / 2.0d / Math.Tan(angle)) + startingMinimumInlineLength;
                if (inlinelength < InstanceLengthCheck)
                {
                    // Adding 0.004 before rounding to two places pushes most values up to the next
                    // hundredth; for example, 7.5012 becomes 7.5052, which rounds to 7.51, so the
                    // stored length is not below the check.
                    inlinelength = System.Math.Round(InstanceLengthCheck + 0.004, 2);
                    _bmECObject.SetDoubleValue("LENGTH", inlinelength);
                }
            }
            if (inlinelength < TakeOff.LowestLength)
            {
                inlinelength = TakeOff.LowestLength;
                _bmECObject.SetDoubleValue("LENGTH", inlinelength);
            }

            // The slack between the larger duct side and the branch; for example, width 20, height
            // 10 and diameter 8 give (20 - 8) / 2 = 6, so centerOffset is clamped to the range -6
            // to 6.
            offsetDistance = ductwidth > ductheight ? (ductwidth - rundiameter) / 2.0d : (ductheight - rundiameter) / 2.0d;

            if (offsetDistance < 0)
            {
                offsetDistance = 0;
            }

            if (centerOffset < -offsetDistance)
            {
                centerOffset = -offsetDistance;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
            }
            else if (centerOffset > offsetDistance)
            {
                centerOffset = offsetDistance;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
            }
        }

        /// <summary>
        /// Works only on the current spec name of the API. If that name mentions lindab together
        /// with doublewall or singlewall, COMPONENT_TYPE is forced to a matching wall type whenever
        /// the stored type lacks that word.
        /// </summary>
        private void checkContructionConfiguration()
        {
            BMECApi bmecApi = BMECApi.Instance;
            String currentConfiguration = bmecApi.CurrentSpecName;
            if (currentConfiguration.ToLower().Contains("lindab"))
            {
                if (currentConfiguration.ToLower().Contains("doublewall"))
                {
                    string type = GetPropertyAsString("COMPONENT_TYPE");
                    if (!((type.ToLower()).Contains("double")))
                    {
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "DOUBLEWALL_ONE");
                    }
                }
                else if (currentConfiguration.ToLower().Contains("singlewall"))
                {
                    string type = GetPropertyAsString("COMPONENT_TYPE");
                    if (!((type.ToLower()).Contains("single")))
                    {
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "SINGLEWALL");
                    }
                }
            }
        }

        /// <summary>
        /// The main port gets a plain end of length 2, and the run port gets a male end whose
        /// length comes from Get_ConnectionLength for the current diameter.
        /// </summary>
        private void SetEndprepValues()
        {
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.EndPreparationLength = 2;
            runPort.EndPreparation = "HVAC_MALE_END";
            double endprepLength = Get_ConnectionLength(rundiameter);
            runPort.EndPreparationLength = endprepLength;
        }

        /// <summary>
        /// Runs only from Setup when imperialFlag is set, after ValidateProperties, so angle is
        /// already in radians. A null SPECIFICATION leaves everything untouched. An empty one falls
        /// back to the current spec name, and a non-empty one replaces the API-wide current spec
        /// before the construction type is checked.
        /// </summary>
        private void GetLindabValues()
        {
            BMECApi bmecApi = BMECApi.Instance;

            string selectedCatalogue = "";
            selectedCatalogue = (GetPropertyAsString("SPECIFICATION"));
            if (selectedCatalogue == null)
            {
                return;
            }
            if (selectedCatalogue != "")
            {
                bmecApi.CurrentSpecName = selectedCatalogue;
            }
            else
            {
                selectedCatalogue = bmecApi.CurrentSpecName;
            }
            checkContructionConfiguration();
            if (selectedCatalogue.ToLower().Contains("lindab-singlewall") || selectedCatalogue.ToLower().Contains("lindab-doublewall"))
            {
                double wallThickness = GetWallThickness();
                // Device codes and descriptions use the angle in degrees, the raw duct and branch
                // sizes, and the wall thickness when it is non-zero.
                Double angleDegrees = Geometry.Angle.RadiansToDegrees(angle);
                // The value is passed through HvacUtil.ConvertValue before it serves as the
                // minimum straight run in the length formula below.
                double minInlength = HvacUtil.ConvertValue(2.5);
                if (!(selectedCatalogue.ToLower().Contains("safe")))
                {
                    SetEndprepValues();
                    _bmECObject.SetStringValue("SPECIFICATION", selectedCatalogue);
                    // This reduces to minInlength + (rundiameter + 2 * wallThickness) / (2 *
                    // tan(angle)). It replaces the validated LENGTH; for example, with a converted
                    // minimum of 2.5, diameter 10, no wall and 45 degrees, the result is 2.5 + 5 =
                    // 7.5.
                    inlinelength = (minInlength * Math.Tan(angle) + (rundiameter + 2 * wallThickness) * 0.5) / Math.Tan(angle);
                    _bmECObject.SetDoubleValue("LENGTH", inlinelength);

                    if (m_connectOnSide == true)
                    {
                        if (wallThickness != 0)
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "PSVI" + angleDegrees + "-" + ductwidth + "-" + ductheight + "-" + rundiameter + "-" + wallThickness);
                            _bmECObject.SetStringValue("DESCRIPTION", "Double wall " + angleDegrees + " lateral tap");
                        }
                        else
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "PSV" + angleDegrees + "-" + ductwidth + "-" + ductheight + "-" + rundiameter);
                            _bmECObject.SetStringValue("DESCRIPTION", angleDegrees + " lateral tap");
                        }
                    }
                    else
                    {
                        if (wallThickness != 0)
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "PSVFI" + angleDegrees + "-" + ductwidth + "-" + ductheight + "-" + rundiameter + "-" + wallThickness);
                            _bmECObject.SetStringValue("DESCRIPTION", "Double wall " + angleDegrees + " lateral tap on flat");
                        }
                        else
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "PSVF" + angleDegrees + "-" + ductwidth + "-" + ductheight + "-" + rundiameter);
                            _bmECObject.SetStringValue("DESCRIPTION", angleDegrees + " lateral tap on flat");
                        }
                    }
                }
                else if (selectedCatalogue.ToLower().Contains("safe"))
                {
                    SetEndprepValues();
                    _bmECObject.SetStringValue("SPECIFICATION", selectedCatalogue);
                    if (m_connectOnSide == true)
                    {
                        if (wallThickness != 0)
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "PSVUI" + angleDegrees + "-" + ductwidth + "-" + ductheight + "-" + rundiameter + "-" + wallThickness);
                            _bmECObject.SetStringValue("DESCRIPTION", "Double wall " + angleDegrees + " lateral tap");
                        }
                        else
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "PSVU" + angleDegrees + "-" + ductwidth + "-" + ductheight + "-" + rundiameter);
                            _bmECObject.SetStringValue("DESCRIPTION", angleDegrees + " lateral tap");
                        }
                    }
                    else
                    {
                        if (wallThickness != 0)
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "PSVFUI" + angleDegrees + "-" + ductwidth + "-" + ductheight + "-" + rundiameter + "-" + wallThickness);
                            _bmECObject.SetStringValue("DESCRIPTION", "Double wall " + angleDegrees + " lateral tap on flat");
                        }
                        else
                        {
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "PSVFU" + angleDegrees + "-" + ductwidth + "-" + ductheight + "-" + rundiameter);
                            _bmECObject.SetStringValue("DESCRIPTION", angleDegrees + " lateral tap on flat");
                        }
                    }
                }
                _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
            }
            else
            {
                // Non-Lindab catalogues have their manufacturer, device code and description
                // blanked.
                _bmECObject.SetStringValue("MANUFACTURER", "");
                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
                _bmECObject.SetStringValue("DESCRIPTION", "");
            }
        }

        //gets invoked every time the instance is recreated.

        public override void Setup()
        {
            // The flag is only ever set here; nothing in this class reads it.
            if (!_initialized)
            {
                _initialized = true;
            }

            // Before you can do anything, you must call the Setup method.  
            // This grabs data from the element in memory, and loads it into this instance of the part.
            // All port data etc. will be correctly set up after this call.
            base.Setup();
            // base.Setup rebuilds _ports from the element, so the port fields are reassigned here;
            // the run port stays as it was if only one port came back.
            mainPort = _ports[0] as OvalGasPort;
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as RoundGasPort;
            }


            // This is where you load the instance properties from the database.
            ductheight = _bmECObject.GetDoubleValue("DUCT_HEIGHT");
            ductwidth = _bmECObject.GetDoubleValue("DUCT_WIDTH");
            rundiameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            inlinelength = _bmECObject.GetDoubleValue("LENGTH");
            angle = _bmECObject.GetDoubleValue("ANGLE");
            widthOffset = _bmECObject.GetDoubleValue("WIDTH_OFFSET");
            centerOffset = _bmECObject.GetDoubleValue("CENTER_OFFSET");
            // WIDTH_OFFSET is read twice: as a double for the geometry choices and as an integer
            // for the connection style.
            m_connectOnSide = (_bmECObject.GetIntValue("WIDTH_OFFSET") == 1);
            IECPropertyValue proptypeOnSide = _bmECObject.Instance["TAPTYPE"];
            // TAPTYPE is stored only when the property exists, is not null and is not an empty
            // string.
            if (proptypeOnSide != null && !proptypeOnSide.IsNull)
            {
                if (proptypeOnSide.StringValue != "")
                    m_takeofftap_Type = _bmECObject.GetStringValue("TAPTYPE");
            }
            // This must run before any geometry is computed, because it clamps the inputs and
            // turns angle into radians.
            ValidateProperties();

            if (imperialFlag == true)
            {
                GetLindabValues();
            }

            // The main port is pulled back along the branch by half the relevant duct side over
            // sin(angle); for example, height 10 at 90 degrees gives 5, and at 30 degrees gives
            // 10.
            if (widthOffset == 0)
            {
                mainPortOffset = (ductheight / 2) / System.Math.Sin(angle);
            }
            else
            {
                mainPortOffset = (ductwidth / 2) / System.Math.Sin(angle);
            }

            // MAIN_HEIGHT and MAIN_WIDTH are mirrored only when the instance has those properties;
            // an exception while writing them is caught and not rethrown, so Setup carries on.
            IECPropertyValue mainHeight = _bmECObject.Instance.FindPropertyValue("MAIN_HEIGHT");
            if (mainHeight != null)
            {
                try
                {
                    _bmECObject.SetDoubleValue("MAIN_HEIGHT", ductheight);
                }
                catch (Exception ex)
                {
                    String errorMsg = ex.ToString();
                    errorMsg = errorMsg.ToLower();
                }
            }
            IECPropertyValue mainWidth = _bmECObject.Instance.FindPropertyValue("MAIN_WIDTH");
            if (mainWidth != null)
            {
                try
                {
                    _bmECObject.SetDoubleValue("MAIN_WIDTH", ductwidth);
                }
                catch (Exception ex)
                {
                    String errorMsg = ex.ToString();
                    errorMsg = errorMsg.ToLower();
                }
            }

            // Setup always leaves the flag cleared, and CreateInsulation sets it again only around
            // its own Create3DElements call.
            creatingInsulation = false;
            // Set up the port locations;
            DVector3d mainPortorient = DVector3d.FromXYZ(0, 0, 1);
            if (mainPort != null)
            {
                mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                mainPort.Orientation = mainPortorient;
                // The oval main port takes the branch diameter for both width and height, rather
                // than the duct sizes.
                mainPort.Width = rundiameter;
                mainPort.Height = rundiameter;
                mainPort.isFixedEndprep = true;
            }

            DVector3d portDir = DVector3d.FromXYZ(0.0, 0.0, 0.0);
            if (runPort != null)
            {
                // The run port lies in the XY plane at angle from the X axis, at a distance of
                // mainPortOffset + inlinelength from the origin, and is lifted to z =
                // centerOffset.
                runPort.Location = DPoint3d.FromXYZ((mainPortOffset + inlinelength) * System.Math.Cos(angle), (mainPortOffset + inlinelength) * System.Math.Sin(angle), centerOffset);
                runPort.Orientation = mainPortorient;
                // The unit vector from the main port to the run port becomes the run port
                // direction; negated, it becomes the main port direction.
                portDir = DVector3d.FromXYZ(runPort.Location.x - mainPort.Location.x, runPort.Location.y - mainPort.Location.y, runPort.Location.z - mainPort.Location.z);
                portDir.NormalizeInPlace();
                runPort.Direction = portDir;
                runPort.Diameter = rundiameter;
            }

            // Placement points are added in port order, one for each port that exists.
            PlacementPoint pp = null;
            if (mainPort != null)
            {
                portDir.NegateInPlace();
                mainPort.Direction = portDir;
                pp = new PlacementPoint(mainPort); pp.IsPort = true; _placementPoints.Add(pp);
            }
            if (runPort != null)
            {
                pp = new PlacementPoint(runPort); pp.IsPort = true; _placementPoints.Add(pp);
            }
        }

        /// <summary>
        /// Draws one straight line between the two port locations, so it depends on Setup having
        /// placed both ports.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> holders = new List<ElementHolder>();
            holders.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));
            if (holders != null)
            {
                SetTypeAndSymbology(ref holders, BMdGraphicsType.CenterLine);
            }
            return holders;
        }

        public override List<ElementHolder> CreateInsulation()
        {
            // The enlarged diameter lasts only until the next Setup reloads RUN_DIAMETER from the
            // element.
            List<ElementHolder> holders = new List<ElementHolder>();
            //by enlarging the run diameter, the body is built with the insulation around it
            rundiameter += 2 * _insulationThickness;
            //and, we set a global property since we are calling Create3DElements during CreateInsulation, to inform it
            //that we are creating insulation.
            creatingInsulation = true;
            holders.AddRange(Create3DElements());
            creatingInsulation = false;

            if (holders != null)
            {
                SetTypeAndSymbology(ref holders, BMdGraphicsType.Insulation);
            }
            _insulationThickness = 0;  //causes CreateInsulation to end
            return holders;
        }

        public override List<ElementHolder> Create3DElements()
        {
            // Reset so that CalculateOutsideSurfaceArea below reflects only the body built in this
            // call.
            surfaceArea = 0.0;
            List<ElementHolder> holders = new List<ElementHolder>();

            // Skipping Setup while insulating keeps the diameter enlarged by CreateInsulation from
            // being overwritten.
            if (!creatingInsulation) Setup();

            BMechEndData ped1 = new BMechEndData();
            ped1.Width = rundiameter;
            ped1.Depth = rundiameter;
            ped1.Shape = BMdEndShape.CenteredCircle;
            BMechEndData ped2 = new BMechEndData();
            ped2.Width = rundiameter;
            ped2.Depth = rundiameter;
            ped2.Shape = BMdEndShape.CenteredCircle;
            BMGatheredElement ge = _app.CreateGatheredElement();
            ge.isHVAC = true;
            ge.Cursor.Initialize();
            // Rotating the cursor by angle about Z makes the sweep follow the same direction as
            // the run port location.
            ge.Cursor.Rotate(BMdCursorDirection.Z, angle);
            ge.Cursor.Location = DPoint3d.FromXYZ(0, 0, centerOffset);
            // The round body is swept from z = centerOffset for mainPortOffset + inlinelength, the
            // same distance at which Setup placed the run port.
            ge.AddSurface(ped1, ped2, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Solid, BMdComponentType.LineOrService, mainPortOffset + inlinelength);

            BMechEndData ducup = new BMechEndData();
            ducup.Shape = BMdEndShape.BeveledCornersCenteredCircle;
            DPoint3d center = new DPoint3d();
            // The point lies at the run port's X and Y and half a diameter up in Z; it marks the
            // body when saving it and when choosing which part the cutter keeps.
            center = DPoint3d.FromXYZ(runPort.Location.x, runPort.Location.y, rundiameter / 2.0);
            Boolean fullAllBase = false;
            // The cutter profile follows the host duct sizes, padded by a converted 0.001, with
            // width and height swapped depending on whether the tap sits on the width side.
            if (widthOffset == 1)
            {
                ducup.Width = ductwidth + HvacUtil.ConvertValue(.001);
                ducup.Depth = ductheight + HvacUtil.ConvertValue(.001);
                // When the branch plus twice the offset is wider than the duct side, the profile
                // switches to RectangleForBasin and grows by the diameter; for example, height 10,
                // diameter 8 and offset 1.5 give 8 + 3 = 11, which is more than 10.
                fullAllBase = (rundiameter + (Math.Abs(centerOffset * 2)) > ductheight);
                if (fullAllBase)
                {
                    ducup.Shape = BMdEndShape.RectangleForBasin; //This parameter solves the connection problem
                    ducup.Depth += rundiameter;
                }
                else
                {
                    ducup.Shape = BMdEndShape.BeveledCornersCenteredCircle;
                }
            }
            else
            {
                ducup.Width = ductheight + HvacUtil.ConvertValue(.001);
                ducup.Depth = ductwidth + HvacUtil.ConvertValue(.001);
                fullAllBase = (rundiameter + (Math.Abs(centerOffset * 2)) > ductwidth);
                if (fullAllBase)
                {
                    ducup.Shape = BMdEndShape.RectangleForBasin; //This parameter solves the connection problem
                    ducup.Width += rundiameter;
                }
                else
                {
                    ducup.Shape = BMdEndShape.BeveledCornersCenteredCircle;
                }
            }

            ge.SaveBodySet(center, BMdCreationType.Body);
            //TeeJoint angles are evaluted by widths not by depths. So we should be careful to choose right params for two duct's width and depth values.

            //Cutter
            ge.Cursor.Initialize();
            // The cutter extends well past the body: with width 20 and height 10, maxProj is 30,
            // so it starts at x = -150 and runs for 450.
            double maxProj = ductwidth + ductheight;
            ge.Cursor.Location = DPoint3d.FromXYZ(-5 * maxProj, 0, 0);
            ge.AddSurface(ducup, ducup, DPoint3d.Zero, BMdGraphicsType.Solid, BMdComponentType.SolidRectangular, 15 * maxProj); //cutter 
            // center is passed as the keep point for the cut, tying the trimmed result to the
            // branch body saved above.
            ge.SetCuttingToolSubsetKeepPoint(center, BMdCreationType.Body);
            ge.SaveCuttingToolSet(ge.Cursor.Location, BMdCreationType.Body);
            holders.Add(ge.Create());
            CalculateOutsideSurfaceArea(ge.SurfaceArea);
            SetTypeAndSymbology(ref holders, BMdGraphicsType.Solid);
            // End preps, the centre line and nested insulation are added only on the outer call,
            // not while insulation is being built.
            if (!creatingInsulation)
            {
                holders.AddRange(CreateHvacEndPreps());
            }
            if (!creatingInsulation && _addcenterline)
            {
                holders.AddRange(CreateCenterLine());
            }
            if (!creatingInsulation && _insulationThickness != 0)
            {
                holders.AddRange(CreateInsulation());
            }

            return holders;
        }
        #endregion
    }
}
