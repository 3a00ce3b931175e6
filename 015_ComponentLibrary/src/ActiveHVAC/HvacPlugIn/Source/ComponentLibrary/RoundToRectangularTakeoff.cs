/*
 * Builds a takeoff from a round main duct to a rectangular branch. A four-sided outline at half
 * the run height is projected down by the run height to form the body, and an undersized round
 * tube of the duct diameter is saved as its cutting tool. Setup reads the EC properties, clamps
 * them in ValidateProperties, and writes MAIN_DIAMETER from the duct diameter. It then converts
 * the angle to radians and places the round main port and the rectangular run port.
 * Create3DElements runs Setup unless the insulation pass is active. CreateInsulation enlarges the
 * run width and height by twice the insulation thickness and reruns Create3DElements with
 * creatingInsulation set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class RoundToRectangularTakeoff : HvacComponent
    {
        #region Data Members 
        private bool _initialized;
        private double ductdiameter;
        /// <summary>
        /// Branch height. It is both the projection depth of the outline and, halved, the Z of the
        /// outline plane, so the body spans -runheight/2 to +runheight/2 about _centerOffset.Z.
        /// </summary>
        private double runheight;
        private double runwidth;
        private double inlinelength;
        private double angle;
        /// <summary>
        /// How far the main-end edge of the outline reaches past the run width on +X, computed as
        /// (inlinelength + mainPortOffset) × tan(angle). E.g. angle 45°, length 10 and duct 20 give
        /// (10 + 10) × 1 = 20.
        /// </summary>
        private double angleExtension;
        /// <summary>
        /// True only during the insulation rerun. It makes Create3DElements skip Setup, end preps,
        /// the centre line and the nested insulation call.
        /// </summary>
        private bool creatingInsulation;
        private double runConnectionLength;
        /// <summary>
        /// Half the duct diameter. The run port sits this far plus inlinelength along +Y from the
        /// main port.
        /// </summary>
        private double mainPortOffset;

        protected RoundGasPort mainPort;
        /// <summary>
        /// The branch end is a rectangular port sized by RUN_WIDTH and RUN_HEIGHT, while the main
        /// end stays round.
        /// </summary>
        protected RectangularGasPort runPort;
        #endregion

        #region Contructor
        /// <summary>
        /// Ports are added main first, then run; Setup reads them back from _ports by those
        /// indexes.
        /// </summary>
        public RoundToRectangularTakeoff()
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

            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "BRANCH_PORT";

            // add the ports to the port list
            _ports.Add(mainPort);
            _ports.Add(runPort);

        }//contructor
        #endregion

        // Set Values
        public void ValidateProperties()
        {
            // Each corrected field is written back to the EC object so the stored property matches
            // the value used for geometry.
            if (ductdiameter <= 0.0)
            {
                ductdiameter = ductdiameter * -1;
                _bmECObject.SetDoubleValue("DUCT_DIAMETER", ductdiameter);
            }

            if (runheight <= 0.0)
            {
                runheight = runheight * -1;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
            }

            if (runwidth <= 0.0)
            {
                runwidth = -runwidth;
                _bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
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

            // The angle is still in degrees here and is held between 0 and 75 before Setup
            // converts it.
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

            // A run height not below the duct diameter is capped, but the stored RUN_HEIGHT
            // becomes the duct diameter while the field is set 0.001 lower. With duct 12 and
            // height 14, the property reads 12 and the geometry uses 11.999.
            if (ductdiameter <= runheight)
            {
                _bmECObject.SetDoubleValue("RUN_HEIGHT", ductdiameter);
                runheight = ductdiameter - .001;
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
            // After base.Setup the ports are reread by index, 0 for main and 1 for run. A failed
            // 'as' cast leaves a field null, so its placement block and placement point are
            // skipped.
            base.Setup();


            // Get Ports
            mainPort = _ports[0] as RoundGasPort;
            if (_ports.Count > 1)
                runPort = _ports[1] as RectangularGasPort;

            // Get Properties
            ductdiameter = _bmECObject.GetDoubleValue("DUCT_DIAMETER");
            runheight = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            runwidth = _bmECObject.GetDoubleValue("RUN_WIDTH");
            inlinelength = _bmECObject.GetDoubleValue("LENGTH");
            angle = _bmECObject.GetDoubleValue("ANGLE");
            runConnectionLength = _bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH");

            //calculate 
            mainPortOffset = ductdiameter / 2.0;

            // Validate Properties
            ValidateProperties();
            // Write the non-ecproperty member variables
            _bmECObject.SetDoubleValue("MAIN_DIAMETER", ductdiameter);

            // Converts the clamped 0–75 degree angle to radians. At 75 degrees tan is about 3.73,
            // so the extension reaches nearly four times inlinelength + mainPortOffset.
            angle *= Math.PI / 180.0;;
            angleExtension = (inlinelength + mainPortOffset) * Math.Tan(angle);
            creatingInsulation = false;


            // set port placement based on properties
            DVector3d orientDir = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            // The main port sits at the origin facing -Y with the duct diameter and a fixed end
            // preparation. The run port faces +Y at mainPortOffset + inlinelength with the run
            // width and height, and both use +Z as orientation.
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
                runPort.Location = DPoint3d.FromXYZ(0.0, mainPortOffset + inlinelength, 0.0);
                runPort.Orientation = orientDir;
                runPort.Direction = DVector3d.FromXYZ(0.0, 1.0, 0.0);
                runPort.Width = runwidth;
                runPort.Height = runheight;
            }
            // Placement points are added only for ports that resolved, main first, then run.
            PlacementPoint newPoint = null;
            // Create PlacementPoints
            if (mainPort != null)
            {
                newPoint = new PlacementPoint(mainPort);
                newPoint.IsPort = true;
                _placementPoints.Add(newPoint);
            }
            if (runPort != null)
            {
                newPoint = new PlacementPoint(runPort);
                newPoint.IsPort = true;
                _placementPoints.Add(newPoint);
            }
        }//Setup

        #region optional Takeoff Graphics
        public List<ElementHolder> CreateCenterLine()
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

            // Only the rectangular run size grows, e.g. 0.5 insulation turns a 10 × 6 run into 11
            // × 7. ductdiameter is unchanged, so the cutting tube keeps its size, and the enlarged
            // fields are not restored.
            runheight += 2 * _insulationThickness;
            runwidth += 2 * _insulationThickness;

            creatingInsulation = true;
            holders.AddRange(Create3DElements());
            creatingInsulation = false;

            if (holders != null)
                SetTypeAndSymbology(ref holders, BMdGraphicsType.INSULATION);
            // Zeroing the thickness means the next pass adds no insulation unless the thickness is
            // set again.
            _insulationThickness = 0;

            return holders;
        } // end of CreateInsulation
        #endregion

        #region Create 3D Graph

        public override List<ElementHolder> Create3DElements()
        {
            // Surface area is reset here and then filled from the solid through
            // CalculateOutsideSurfaceArea.
            surfaceArea = 0;

            List<ElementHolder> holders = new List<ElementHolder>();
            List<ElementHolder> lineElements = new List<ElementHolder>();
            // Setup is skipped on the insulation pass so the enlarged run width and height
            // survive.
            if (!creatingInsulation)
                Setup();
            // setup can be pretty time consuming, should call it only once

            double angleOffsetOffset = runheight / 2.0;

            // create the general takeoff shape
            List<DPoint3d> linePoints = new List<DPoint3d>();
            // The outline lies in the plane z = runheight/2. The edge at the main end spans
            // -runwidth/2 to runwidth/2 + angleExtension, and the edge at the run port spans
            // ±runwidth/2. E.g. width 10 and extension 20 give -5 to 25 and -5 to 5, all shifted
            // by _centerOffset.
            linePoints.Add(DPoint3d.FromXYZ(_centerOffset.X + runPort.Location.x - (runwidth / 2.0),
                                            _centerOffset.Y,
                                            _centerOffset.Z + angleOffsetOffset));
            linePoints.Add(DPoint3d.FromXYZ(_centerOffset.X + runPort.Location.x + (runwidth / 2.0) + angleExtension,
                                            _centerOffset.Y,
                                            _centerOffset.Z + angleOffsetOffset));
            linePoints.Add(DPoint3d.FromXYZ(_centerOffset.X + runPort.Location.x + (runwidth / 2.0),
                                            mainPortOffset + inlinelength + _centerOffset.Y,
                                            _centerOffset.Z + angleOffsetOffset));
            linePoints.Add(DPoint3d.FromXYZ(_centerOffset.X + runPort.Location.x - (runwidth / 2.0),
                                            mainPortOffset + inlinelength + _centerOffset.Y,
                                            _centerOffset.Z + angleOffsetOffset));

            // The edges chain 0→1→2→3→0 so the complex shape closes.
            lineElements.Add(_app.CreateLineElement(linePoints[0], linePoints[1]));
            lineElements.Add(_app.CreateLineElement(linePoints[1], linePoints[2]));
            lineElements.Add(_app.CreateLineElement(linePoints[2], linePoints[3]));
            lineElements.Add(_app.CreateLineElement(linePoints[3], linePoints[0]));

            ElementHolder shapeHolder = _app.CreateComplexShapeElement(lineElements.ToArray(), 0); // surface clipped out in vertical direction

            BMGatheredElement vol = _app.CreateGatheredElement();
            vol.isHVAC = true;
            // The outline is projected along -Z by runheight, so it runs from z = runheight/2 down
            // to -runheight/2. The two points are the locations of _ports[0] and _ports[1] shifted
            // by _centerOffset.
            vol.AddProjectedSurfaceWithFaceRemoval(shapeHolder, new DPoint3d[2] {DPoint3d.FromXYZ(_centerOffset.X + _ports[0].Location.X,
                                                                                                  _centerOffset.Y + _ports[0].Location.Y,
                                                                                                  _centerOffset.Z + _ports[0].Location.Z),
                                                                                DPoint3d.FromXYZ(_centerOffset.X + _ports[1].Location.X,
                                                                                                 _centerOffset.Y + _ports[1].Location.Y,
                                                                                                 _centerOffset.Z + _ports[1].Location.Z) }, BMdGraphicsType.OUTSIDE, BMdComponentType.CENTERLINE, runheight, DPoint3d.FromXYZ(0, 0, -1));


            //create the uncut geometry for the run
            BMechEndData runCutEnd = new BMechEndData();
            // The cutting profile is 0.0001 under the duct diameter, e.g. 11.9999 for a 12 duct.
            runCutEnd.Width = ductdiameter - .0001;
            runCutEnd.Depth = ductdiameter - .0001;
            runCutEnd.Shape = BMdEndShape.CIRCLE;

            // The contact point is the run port raised by half the run height, which lies in the
            // outline's plane. It is passed to SaveBodySet and to the cutting tool as its keep
            // point.
            DPoint3d runContactPoint = DPoint3d.FromXYZ(runPort.Location.x, runPort.Location.y, runheight / 2.0);
            vol.SaveBodySet(runContactPoint, 0);

            //create a tube to store as the cuttingtool for the takeoff
            vol.Cursor.Initialize();
            // The tube start is measured in run heights: 4 × runheight along -X, with length 8 ×
            // ductdiameter. Height 6 and duct 12 give a start at x = -24 and length 96.
            vol.Cursor.Location = DPoint3d.FromXYZ(-4 * runheight, 0.0, 0.0);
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
        }
        #endregion

    }//End of class
} // end of namespace
