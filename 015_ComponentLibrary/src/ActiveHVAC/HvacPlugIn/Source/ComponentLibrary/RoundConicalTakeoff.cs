/*
 * Builds a round takeoff fitting. Its body runs from a main port at the origin along +Y to a
 * branch port. The body has circular ends of the main and run diameters when those differ, and
 * square ends when they match. A slightly undersized round tube is saved as the body's cutting
 * tool. Setup reads the EC properties into fields, clamps them through ValidateProperties, and
 * places both ports and their placement points. Create3DElements calls Setup unless the insulation
 * pass is running, then returns the solid, end preps, centre line and insulation. CreateInsulation
 * widens the diameters by twice the insulation thickness and reruns Create3DElements with
 * creatingInsulation set, so Setup is skipped and the widened values are kept.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class RoundConicalTakeoff : HvacComponent
    {
#region Data Members 
        private bool _initialized;
        /// <summary>
        /// Diameter of the duct being tapped. ValidateProperties caps both the main and run
        /// diameters at this value, and it also sizes the main port and the cutting tube.
        /// </summary>
        private double ductdiameter;
        private double maindiameter;
        private double rundiameter;
        private double inlinelength;
        private double angle;
        /// <summary>
        /// Sideways widening of the square inlet end, computed as (inlinelength + mainPortOffset)
        /// times the tangent of the angle in radians. The body is also shifted along X by half this
        /// value.
        /// </summary>
        private double angleExtension;
        /// <summary>
        /// True only while CreateInsulation reruns Create3DElements. It makes that pass skip Setup,
        /// which would reread the properties and drop the widened diameters, and it stops the
        /// nested insulation call from recursing.
        /// </summary>
        private bool creatingInsulation;
        private double runConnectionLength;
        /// <summary>
        /// Half the duct diameter. The run port sits this far plus inlinelength along +Y from the
        /// main port; e.g. duct 12 and length 6 put it at y = 12.
        /// </summary>
        private double mainPortOffset;

        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;
        #endregion

        #region Contructor
        /// <summary>
        /// Adds the ports in a fixed order, main then run, which Setup relies on when it reads them
        /// back from _ports by index.
        /// </summary>
        public RoundConicalTakeoff()
        {
            _discipline = (ushort)BMdDiscipline.HVAC;

            // create the instances of the ports
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;

            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "BRANCH_PORT";

            // add the ports to the port list
            _ports.Add(mainPort);
            _ports.Add(runPort);

        }
        #endregion
 
        // Set Values
        public void ValidateProperties()
        {
            // Each corrected field is written back to the EC object so the stored property matches
            // the value the geometry uses.
            if (ductdiameter <= 0.0)
            {
                ductdiameter = ductdiameter * -1;
                _bmECObject.SetDoubleValue("DUCT_DIAMETER", ductdiameter);
            }

            // An unset or non-positive main diameter falls back to the duct diameter.
            if (maindiameter <= 0.0)
            {
                maindiameter = ductdiameter;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", maindiameter);
            }

            if (rundiameter <= 0.0)
            {
                rundiameter = rundiameter * -1;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }

            if (runConnectionLength < 0.0)
            {
                runConnectionLength = 0.0;
                _bmECObject.SetDoubleValue("RUN_CONNECTION_LENGTH", runConnectionLength);
            }

            if (inlinelength < 0.0)
            {
                inlinelength = inlinelength * -1;
                _bmECObject.SetDoubleValue("LENGTH", inlinelength);
            }

            // The angle is still in degrees here and is held between 0 and 75; Setup converts it
            // to radians afterwards.
            if (angle < 0.0)
            {
                angle = 0.0;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }
            else if (angle > 75.0)
            {
                angle = 75;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }

            // The order of these caps keeps run ≤ main ≤ duct, because main is capped before run
            // is compared to it. E.g. duct 12, main 10 and run 14 give run 12 after the duct cap
            // and 10 after the main cap.
            if (maindiameter > ductdiameter)
            {
                maindiameter = ductdiameter;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", maindiameter);
            }

            if (rundiameter > ductdiameter)
            {
                rundiameter = ductdiameter;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }

            if (rundiameter > maindiameter)
            {
                rundiameter = maindiameter;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }

        }//ValidateProperties

        public override void Setup()
        {
            if (!_initialized)
            {
                // set _initialized to true after setting non-ecproperty member variables
                // that need to be initialized once 
                _initialized = true;
            }
            // Ports are reread from _ports after base.Setup. Index 0 must be the main port and
            // index 1, when present, the run port. A failed 'as' cast leaves the field null, which
            // skips its placement block below.
            base.Setup();


            // Get Ports
            mainPort = _ports[0] as RoundGasPort;
            if(_ports.Count>1)
                runPort = _ports[1] as RoundGasPort;

            // Get Properties
            ductdiameter = _bmECObject.GetDoubleValue("DUCT_DIAMETER");
            maindiameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            rundiameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            inlinelength = _bmECObject.GetDoubleValue("LENGTH");
            angle = _bmECObject.GetDoubleValue("ANGLE");
            angle = 0.0;
            runConnectionLength = _bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH");

            // Validate Properties
            ValidateProperties();

            //calculate 
            mainPortOffset = ductdiameter / 2.0;

            // Converts degrees to radians for Math.Tan; the extension then scales with both the
            // length and the duct radius.
            angle *= Math.PI / 180.0;;
            angleExtension = (inlinelength + mainPortOffset) * Math.Tan(angle);
            creatingInsulation = false;

            // set port placement based on properties
            DVector3d orientDir = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            // The main port sits at the origin facing -Y with the full duct diameter and a fixed
            // end preparation. The run port faces +Y at mainPortOffset + inlinelength with the run
            // diameter, and both use +Z as orientation.
            if (mainPort != null)
            {
                mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                mainPort.Orientation = orientDir;
                mainPort.Direction = DVector3d.FromXYZ(0.0, -1.0, 0.0);
                mainPort.Diameter = ductdiameter;
                mainPort.isFixedEndprep = true;
            }
            if (runPort != null)
            {
                runPort.Location = DPoint3d.FromXYZ(0.0,  mainPortOffset + inlinelength, 0.0);
                runPort.Orientation = orientDir;
                runPort.Direction = DVector3d.FromXYZ(0.0, 1.0, 0.0);
                runPort.Diameter = rundiameter;
            }
            PlacementPoint newPoint;

            // Create PlacementPoints
            foreach (RoundGasPort port in _ports)
            {
                // One placement point is made per port in _ports, each flagged as a port point.
                newPoint = new PlacementPoint(port);
                newPoint.IsPort = true;
                _placementPoints.Add(newPoint);
            }
        }//Setup

        #region optional Takeoff Graphics
        public List<ElementHolder>  CreateCenterLine()
        {
            // aid to assist in locating the pipe
            List<ElementHolder> lines = new List<ElementHolder>();
            // Joins the two port locations set by Setup, so Setup must have run first.
            lines.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));
            if (lines != null)
                SetTypeAndSymbology(ref lines, BMdGraphicsType.CENTER_LINE);
            return lines;

        } // end of CreateCenterLine

        public override List<ElementHolder> CreateInsulation() //2.this creates the insulation
        {
            List<ElementHolder> holders = new List<ElementHolder>();

            // Thickness is added on both sides, e.g. 0.5 insulation turns a 10 run into 11. These
            // fields are not restored afterwards.
            maindiameter += 2 * _insulationThickness;
            rundiameter += 2 * _insulationThickness;

            creatingInsulation = true;
            holders.AddRange(Create3DElements());
            creatingInsulation = false;

            // set the type and symbology for all the ElementHolders
            if (holders != null)
                SetTypeAndSymbology(ref holders, BMdGraphicsType.INSULATION);
            // Zeroing the thickness means the next Create3DElements pass adds no insulation unless
            // the thickness is set again.
            _insulationThickness = 0;

            return holders;
        } // end of CreateInsulation
        #endregion
        #region Create 3D Graph

        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0;

            List<ElementHolder> holders = new List<ElementHolder>();
            // Setup is skipped on the insulation pass so the diameters enlarged by
            // CreateInsulation survive.
            if (!creatingInsulation)
                Setup();
            // setup can be pretty time consuming, should call it only once


            BMechEndData inEnd = new BMechEndData();
            BMechEndData outEnd = new BMechEndData();
            // Differing diameters give circular ends of the main and run sizes. Equal diameters
            // give square ends, with the inlet widened by angleExtension.
            if (maindiameter != rundiameter) // this is a round takeoff
            {
                // the tapered end should be ellipsoidial on the outside surface, but for now we are using a circle to represent its diameter/circumference
                inEnd.Width = maindiameter;
                inEnd.Depth = maindiameter;
                inEnd.Shape = BMdEndShape.CIRCLE;
                outEnd.Width = rundiameter;
                outEnd.Depth = rundiameter;
                outEnd.Shape = BMdEndShape.CIRCLE;
            }
            else // this is a round straight inline takeoff
            {
                inEnd.Width = rundiameter + angleExtension;
                inEnd.Depth = rundiameter;
                inEnd.Shape = BMdEndShape.RECTANGLE;
                outEnd.Width = rundiameter;
                outEnd.Depth = rundiameter;
                outEnd.Shape = BMdEndShape.RECTANGLE;
            }

            //create the uncut geometry for the run
            BMechEndData runCutEnd = new BMechEndData();
            // The cutting profile is 0.0001 under the duct diameter, e.g. 11.9999 for a 12 duct.
            runCutEnd.Width = ductdiameter - .0001;
            runCutEnd.Depth = ductdiameter - .0001;
            runCutEnd.Shape = BMdEndShape.CIRCLE;

            BMGatheredElement vol = _app.CreateGatheredElement();
            vol.isHVAC = true;

            // set the cursor to the location provided to startpoint
            vol.Cursor.Initialize();

            // The cursor starts half the angle extension along X from _centerOffset, matching the
            // Y offset given to AddSurface. It is turned 90 degrees before the surface of length
            // mainPortOffset + inlinelength, the port-to-port distance, is added.
            vol.Cursor.Location = DPoint3d.FromXYZ(_centerOffset.X + angleExtension / 2.0, _centerOffset.Y, _centerOffset.Z);


            vol.Cursor.Rotate(BMdCursorDirection.RIGHT, Angle.DegreesToRadians(90));
            vol.AddSurface(inEnd, outEnd, DPoint3d.FromXYZ(0.0, (angleExtension / 2.0), 0.0), BMdGraphicsType.OUTSIDE, BMdComponentType.CENTERLINE, mainPortOffset + inlinelength);
            DPoint3d runContactPoint;
            // The contact point is the run port location raised by half the run diameter. The same
            // point goes to SaveBodySet and to the cutting tool as its keep point.
            runContactPoint = DPoint3d.FromXYZ(runPort.Location.x, runPort.Location.y, rundiameter / 2.0);
            vol.SaveBodySet(runContactPoint, 0);

            //create a tube to store as the cuttingtool for the takeoff
            vol.Cursor.Initialize();
            // The tube starts 4 run diameters along -X and is 8 duct diameters long; run 10 and
            // duct 12 give a start at x = -40 and length 96.
            vol.Cursor.Location = DPoint3d.FromXYZ(-4 * rundiameter, 0.0, 0.0);
            vol.AddSurface(runCutEnd, runCutEnd, DPoint3d.Zero, BMdGraphicsType.OUTSIDE, BMdComponentType.GENERIC, 8 * ductdiameter);
            vol.SetCuttingToolSubsetKeepPoint(runContactPoint, 0);
            vol.SaveCuttingToolSet(vol.Cursor.Location, 0);
            

            holders.Add(vol.Create());
            CalculateOutsideSurfaceArea(vol.SurfaceArea);

            // adjust for offset, each bodySet keeps it's own offset
            NegateOffset(holders);

            // set the type and symbology for all the ElementHolders
            SetTypeAndSymbology(ref holders, BMdGraphicsType.OUTSIDE);
            
            // End preps, centre line and insulation are added only on the outer pass; the
            // insulation pass returns just the enlarged solid.
            if (!creatingInsulation)
                holders.AddRange(CreateHvacEndPreps());
            if (!creatingInsulation)
                holders.AddRange(CreateCenterLine());
            if (!creatingInsulation && _insulationThickness != 0.0)
                holders.AddRange(CreateInsulation());

            return holders;
        }//end Create3DElements

        #endregion

    }//End of class
} // end of namespace
