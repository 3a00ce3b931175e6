/*
 * Builds a takeoff that leaves a round main duct straight along +Y and ends in an oval run port.
 * The body is modelled as a rectangular sweep that flares toward the main when an angle is set,
 * then cut by a cylinder slightly smaller than the main duct. Setup reads sizes, length and angle,
 * sanitises them in ValidateProperties, and for imperial units lets GetLindabValues rewrite
 * length, device code, description and manufacturer for Lindab specs. It then converts the angle
 * to radians, derives mainPortOffset and angleExtension, and places the ports. Create3DElements
 * calls Setup, builds and cuts the body, and adds end preps, a centerline and insulation.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class RoundToOvalTakeoff : HvacComponent
    {
        private bool _initialized = false;        
        private double ductdiameter;      
        /// <summary>
        /// Oval run section sizes; both are made non-negative, and CreateInsulation enlarges them
        /// until the next Setup rereads them.
        /// </summary>
        private double runheight;          
        private double runwidth; 
        /// <summary>
        /// Distance past mainPortOffset to the run port; Lindab specs at 0° or 45° force it to 6.
        /// </summary>
        private double inlinelength;            
        /// <summary>
        /// Read in degrees and clamped to 0–75, then converted to radians in Setup after
        /// GetLindabValues has run.
        /// </summary>
        private double angle;            
        /// <summary>
        /// Extra width added to the main-side end of the sweep, (inlinelength + mainPortOffset) ×
        /// tan(angle), or zero at 0°.
        /// </summary>
        private double angleExtension;  
        private bool creatingInsulation;         
        private double runConnectionLength; 
        /// <summary>
        /// Half the duct diameter; the sweep starts at the main's centre, so this much of its
        /// length lies inside the main.
        /// </summary>
        private double mainPortOffset;   

        /// <summary>
        /// Setup refetches both ports from _ports by position, so index 0 must stay the round main
        /// port and index 1 the oval branch.
        /// </summary>
        protected RoundGasPort mainPort;                  
        protected OvalGasPort runPort;                    

        public RoundToOvalTakeoff()
        {
            _discipline = (ushort)BMdDiscipline.BMDISCIPLINE_HVAC;

            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0.0;
            mainPort.EndPreparationSize = 0.0;

            runPort = new OvalGasPort();
            runPort.ID = 2;
            runPort.Name = "BRANCH_PORT";

            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        public void ValidateProperties()
        {
            // Non-positive sizes are negated, so a zero stays zero; each correction is written
            // back to its property.
            if(ductdiameter <= 0)
            {
                ductdiameter = -ductdiameter;
                _bmECObject.SetDoubleValue("DUCT_DIAMETER", ductdiameter);
            }
            if(runheight <= 0)
            {
                runheight = -runheight;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
            }
            if (runwidth <= 0)
            {
                runwidth = -runwidth;
                _bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
            }
            if (runConnectionLength<0)
            {
                runConnectionLength = 0;
                _bmECObject.SetDoubleValue("RUN_CONNECTION_LENGTH", runConnectionLength); 
            }
            if (inlinelength<0)
            {
                inlinelength = -inlinelength;
                _bmECObject.SetDoubleValue("LENGTH", inlinelength);
            }
            // Angle is clamped to 0–75 while still in degrees.
            if (angle < 0)
            {
                angle = 0;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }
            else if (angle > 75)
            {
                angle = 75;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }
            // RUN_HEIGHT is stored as the duct diameter, while the field used for geometry is
            // 0.001 smaller, so the built run height stays below the duct diameter. Example: duct
            // 20 and run height 25 store 20 and build with 19.999.
            if (ductdiameter <= runheight)
            {
                _bmECObject.SetDoubleValue("RUN_HEIGHT", ductdiameter);
                runheight = ductdiameter - 0.001;
            }
        }

        private void SetEndprepValues()
        {
            // Lindab run ports get a male end with prep length 2.
            runPort.EndPreparation = "HVAC_MALE_END";
            runPort.EndPreparationLength = 2;
        }

        /// <summary>
        /// Chooses a Lindab catalogue identity from the spec name and the stored ANGLE; returns
        /// with nothing changed when SPECIFICATION is null.
        /// </summary>
        private void GetLindabValues()
        {
            BMECApi bmcApp = BMECApi.Instance;
            string sName="";

            //Get Spec Name and set it!
            sName = GetPropertyAsString("SPECIFICATION");

            if(sName == null)
            {
                return;
            }
           
            // A non-empty SPECIFICATION becomes the application's current spec; an empty one falls
            // back to the current spec.
            if (sName != "")
            {
                bmcApp.CurrentSpecName = sName;
            }
            else
            {
                sName = bmcApp.CurrentSpecName;
            }

            // Only names containing lindab-singlewall or lindab-doublewall qualify; qualifying
            // names that contain "safe" change nothing, and any other spec clears manufacturer,
            // device code and description.
            if((sName.ToLower().Contains("lindab-singlewall")) || (sName.ToLower().Contains("lindab-doublewall")))
            {
                //If not SAFE
                if(!(sName.ToLower().Contains("safe")))
                {
                    SetEndprepValues();
                    _bmECObject.SetStringValue("SPECIFICATION", sName);
                    double insthick = GetWallThickness();

                    // ANGLE is compared exactly, in degrees, after ValidateProperties clamped it;
                    // only 0 and 45 have catalogue codes.
                    if(_bmECObject.GetDoubleValue("ANGLE") == 0)
                    {
                        if(insthick != 0)
                        {
                            inlinelength = 6;
                            _bmECObject.SetDoubleValue("LENGTH", inlinelength);
                            // The code joins width, height and duct diameter with dashes, plus
                            // thickness when insulated. Example: width 12, height 6, diameter 10
                            // and no thickness at 0° give FOST-12-6-10.
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOSTI-" + runwidth.ToString() + "-" + runheight.ToString() + "-" + ductdiameter.ToString() + "-" + insthick.ToString());
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval expanded base saddle tap");
                            _bmECObject.SetStringValue("MANUFACTURER", "Lindab");                            
                        }
                        else
                        {
                            inlinelength = 6;
                            _bmECObject.SetDoubleValue("LENGTH", inlinelength);
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOST-" + runwidth.ToString() + "-" + runheight.ToString() + "-" + ductdiameter.ToString() );
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval expanded base saddle tap");
                            _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
                            
                        }
                    }
                    else if(_bmECObject.GetDoubleValue("ANGLE") == 45)
                    {
                        if(insthick != 0)
                        {
                            inlinelength = 6;
                            _bmECObject.SetDoubleValue("LENGTH", inlinelength);
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOSBTI-" + runwidth.ToString() + "-" + runheight.ToString() + "-" + ductdiameter.ToString() + "-" + insthick.ToString());
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval boot saddle tap");
                            _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
                        }
                        else
                        {

                            inlinelength = 6;
                            _bmECObject.SetDoubleValue("LENGTH", inlinelength);
                            _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOSBT-" + runwidth.ToString() + "-" + runheight.ToString() + "-" + ductdiameter.ToString());
                            _bmECObject.SetStringValue("DESCRIPTION", "Oval boot saddle tap");
                            _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
                        }
                    }
                    else
                    {
                        // Any other angle clears the Lindab identity and leaves LENGTH as
                        // validated.
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
                        _bmECObject.SetStringValue("DESCRIPTION", "");
                        _bmECObject.SetStringValue("MANUFACTURER", "");
                    }
                }   
            }
            else
            {
                _bmECObject.SetStringValue("MANUFACTURER", "");
                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
                _bmECObject.SetStringValue("DESCRIPTION", "");
            }
        }

        //  Setup() This method extracts the parameters used during calculations or during the creation of new elements. 
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();

            // Getting the component ports
            mainPort = _ports[0] as RoundGasPort;
            if(_ports.Count > 1)
            {
                runPort = _ports[1] as OvalGasPort;
            }

            // Channel takeoff parameters from ECProperties
            ductdiameter = _bmECObject.GetDoubleValue("DUCT_DIAMETER");
            runheight = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            runwidth = _bmECObject.GetDoubleValue("RUN_WIDTH");
            inlinelength = _bmECObject.GetDoubleValue("LENGTH");
            angle = _bmECObject.GetDoubleValue("ANGLE");
            runConnectionLength = _bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH"); 
            ValidateProperties();

            if(imperialFlag)
            {
                // Runs only in imperial units, after validation so it sees corrected sizes and
                // before the angle becomes radians.
                GetLindabValues();
            }

            _bmECObject.SetDoubleValue("MAIN_DIAMETER", ductdiameter); 
            // Example: ductdiameter 20 gives mainPortOffset 10, so with LENGTH 10 the run port
            // sits at y = 20.
            mainPortOffset = ductdiameter / 2.0;

            //Converting from degrees to radians
            angle *= Angle.PiOver180;

            // At 0° the sweep is a straight prism; otherwise the main-side width grows by (length
            // + offset) × tan(angle). Example: offset 10 and length 10 at 45° give 20.
            if (angle == 0)
            {
                angleExtension = 0;
            }
            else
            {
                angleExtension = (inlinelength + mainPortOffset) * Math.Tan(angle);
            }            

            creatingInsulation = false;

            DVector3d portOrientation = DVector3d.FromXYZ(0,0,1);

            if (mainPort != null)
            {
                // The main port sits at the origin facing −Y with the duct diameter, and the run
                // port sits straight up the Y axis facing +Y, so the angle only widens the body
                // and never moves a port.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = portOrientation;
                mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                mainPort.Diameter = ductdiameter;
                mainPort.isFixedEndprep = true;
            }

            if (runPort != null)
            {
                runPort.Location = DPoint3d.FromXYZ(0, mainPortOffset + inlinelength, 0);
                runPort.Orientation = portOrientation;
                runPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                runPort.Width = runwidth;
                runPort.Height = runheight;
            }

            // Setup new PLC objects.
            PlacementPoint plc = null;

            // Create a PLC for each port
            if (mainPort != null)
            {
                // One placement point per non-null port, main first.
                plc = new PlacementPoint(mainPort);
                plc.IsPort = true;
                _placementPoints.Add(plc);
            }
            if (runPort != null)
            {
                plc = new PlacementPoint(runPort);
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
            centerlines.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));

            if (centerlines != null)
            {
                SetTypeAndSymbology(ref centerlines, BMdGraphicsType.CenterLine);
            }

            return centerlines;
        }

        /// <summary>
        /// Creates the insulation elements by enlarging the run section by the insulation thickness
        /// and building the component body again.
        /// </summary>
        /// <returns>List of ElementHolders</returns>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> insulation = new List<ElementHolder>();
            // Both run dimensions grow by twice the thickness, while angleExtension and the ports
            // from the last Setup are kept because Setup is skipped. Example: 12 × 6 with
            // thickness 1 becomes 14 × 8.
            runheight += 2.0 * _insulationThickness;
            runwidth += 2.0 * _insulationThickness;
            creatingInsulation = true;
            insulation.AddRange(Create3DElements());
            creatingInsulation = false;            

            if (insulation != null)
            {
                SetTypeAndSymbology(ref insulation, BMdGraphicsType.Insulation);
            }

            // The thickness is zeroed once the insulation body exists; the run sizes stay enlarged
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
                // Skipped on the insulation pass so the enlarged run sizes survive.
                Setup();
            }

            BMechEndData ductIn = new BMechEndData();
            // The main-side end is angleExtension wider than the run end, which flares the body
            // toward the main when the angle is nonzero.
            ductIn.Width = runwidth + angleExtension;
            ductIn.Depth = runheight;
            ductIn.Shape = BMdEndShape.Rectangular;

            //hack to elminate endcap for Lindab components
            string matg = GetPropertyAsString("MANUFACTURER");
            if(matg == "Lindab")
            {
                // Tested against the stored ANGLE in degrees; at 0°, where angleExtension is zero,
                // the main-side end instead grows by 1 in both width and depth.
                if(_bmECObject.GetDoubleValue("ANGLE") == 0)
                {
                    ductIn.Width = runwidth + 1;
                    ductIn.Depth = runheight + 1;
                }
            }
      
            BMechEndData ductOut = new BMechEndData();
            ductOut.Width = runwidth;
            ductOut.Depth = runheight;
            // Both ends are rectangular sections even though the run port is oval.
            ductOut.Shape = BMdEndShape.Rectangular;
       
            //Large Round
            BMechEndData roundBig = new BMechEndData();
            // The cutter is slightly smaller than the duct diameter.
            roundBig.Width = ductdiameter - 0.0001;
            roundBig.Depth = ductdiameter - 0.0001;
            roundBig.Shape = BMdEndShape.Round;

            BMGatheredElement gathElem = _app.CreateGatheredElement();
            gathElem.isHVAC = true;

            gathElem.Cursor.Initialize();
            // The cursor starts at _centerOffset, shifted by half the extension in x, and is
            // turned 90° so the sweep heads toward the run port.
            gathElem.Cursor.Location = DPoint3d.FromXYZ(_centerOffset.X + angleExtension / 2, _centerOffset.Y, _centerOffset.Z);
            gathElem.Cursor.Rotate(BMdCursorDirection.RightHand, Angle.DegreesToRadians(90));

            // A sweep length of mainPortOffset + inlinelength reaches from the main's centre to
            // the run port.
            gathElem.AddSurface(ductIn, ductOut, DPoint3d.FromXYZ(0, angleExtension / 2, 0), BMdGraphicsType.Surface,
                                 BMdComponentType.Take_Off, mainPortOffset + inlinelength);

            //Cutter - Round
            DPoint3d cuttingPoint = new DPoint3d();
            // This point, at the run port and raised by half the run height, serves as both the
            // body-set point and the cutter's keep point.
            cuttingPoint = DPoint3d.FromXYZ(runPort.Location.x, runPort.Location.y, runheight / 2.0);
            gathElem.SaveBodySet(cuttingPoint, 0);            

            //Round Cutter
            gathElem.Cursor.Initialize();
            // From a reset cursor the cutter starts at x = -4 × runheight and runs 8 duct
            // diameters.
            gathElem.Cursor.Location = DPoint3d.FromXYZ(-4 * runheight, 0, 0);
            gathElem.AddSurface(roundBig, roundBig, DPoint3d.Zero, BMdGraphicsType.Surface,
                 BMdComponentType.Cutting_Tool, 8.0 * ductdiameter);

            gathElem.SetCuttingToolSubsetKeepPoint(cuttingPoint, 0);
            gathElem.SaveCuttingToolSet(gathElem.Cursor.Location, 0);

            elemList.Add(gathElem.Create());
            CalculateOutsideSurfaceArea(gathElem.SurfaceArea);
            
            // NegateOffset is applied to the body list only, before end preps and the centerline
            // are appended.
            NegateOffset(elemList);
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
                // Insulation comes last because CreateInsulation alters runheight and runwidth.
                elemList.AddRange(CreateInsulation());
            }


            return elemList;
        }
    }
}
