/*
 * Builds a round takeoff: a branch body that leaves a main duct along +Y, optionally tilted, and
 * ends at a branch port, with a duct-sized cylinder used as the cutting tool where the branch
 * meets the duct. Setup reads the properties, corrects them in ValidateProperties, derives the
 * port offset and the angle extension, and places both ports. Create3DElements then builds the
 * geometry, end preps, centerline and insulation. Insulation comes from re-entering
 * Create3DElements with creatingInsulation set, which skips Setup so the enlarged diameters
 * survive and stops end preps, centerline and further insulation from being built again.
 */
using System;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using Bentley.MicroStation;
using Bentley.ComponentView;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    ///  Round Takeoff class
    /// </summary>
    public class RoundTakeoff : HvacComponent
    {
        #region Private variables
        private bool _initialized;
        private double ductdiameter;
        private double maindiameter;
        private double rundiameter;
        private double inlinelength;
        private double angle;
        private double angleExtension;
        /// <summary>
        /// True only while CreateInsulation re-enters Create3DElements; that call then reuses the
        /// fields from the last Setup and builds only the body.
        /// </summary>
        private bool creatingInsulation;
        private double runConnectionLength;

        // single values
        private double mainPortOffset;

        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;
        #endregion

        public RoundTakeoff()
        {
            _discipline = (ushort)BMdDiscipline.Hvac;
            // need two own ports
            mainPort = new RoundGasPort(); mainPort.ID = 1; mainPort.Name = "MAIN_PORT";
            // hide plain end on main port
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;
            runPort = new RoundGasPort(); runPort.ID = 2; runPort.Name = "BRANCH_PORT";
            // Ports are added main first, branch second, and Setup reads them back by index.
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        /// <summary>
        ///  setup defaults
        /// </summary>
        public void ValidateProperties()
        {
            // Negative dimensions are made positive, while a zero duct or run diameter stays zero;
            // the corrections run in this order and each one is written back to the EC object.
            if (ductdiameter <= 0)
            {
                ductdiameter = -(ductdiameter);
                _bmECObject.SetDoubleValue("DUCT_DIAMETER", ductdiameter);
            }
            if (maindiameter <= 0)
            {
                maindiameter = ductdiameter;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", maindiameter);
            }
            if (rundiameter <= 0)
            {
                rundiameter = -(rundiameter);
                _bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }
            if (runConnectionLength < 0)
            {
                runConnectionLength = 0;
                _bmECObject.SetDoubleValue("RUN_CONNECTION_LENGTH", runConnectionLength);
            }
            if (inlinelength < 0)
            {
                inlinelength = -(inlinelength);
                _bmECObject.SetDoubleValue("LENGTH", inlinelength);
            }
            if (angle < 0)
            {
                angle = 0;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }
            // These clamps enforce run <= main <= duct. Example: duct -12, main 0 and run 14 end
            // as duct 12, main 12 and run 12; duct 12, main 10 and run 11 leave run at 10.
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
        }

        /// <summary>
        ///  obtains all necessary parameters to create the new hvac takeoff
        /// </summary>
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();

            mainPort = _ports[0] as RoundGasPort;
            // With only one port present, runPort keeps the object it already held.
            if (_ports.Count > 1)
                runPort = _ports[1] as RoundGasPort;

            ductdiameter = _bmECObject.GetDoubleValue("DUCT_DIAMETER");
            maindiameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            rundiameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            inlinelength = _bmECObject.GetDoubleValue("LENGTH");
            angle = _bmECObject.GetDoubleValue("ANGLE");
            runConnectionLength = _bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH");

            ValidateProperties();

            mainPortOffset = ductdiameter / 2;
            // ANGLE is stored in degrees and converted to radians here.
            angle = angle * (Math.PI / 180.0);
            // Exactly 0 or 90 degrees give no extension. Example: duct 20, length 5 and angle 45
            // give offset 10 and extension 15 × tan 45°, about 15.
            if (angle == (Math.PI / 2) || angle == 0)
                angleExtension = 0;
            else
                angleExtension = (inlinelength + mainPortOffset) * Math.Tan(angle);

            // Cleared so that every Setup call leaves the component in normal, non-insulation
            // mode.
            creatingInsulation = false;

            DVector3d dir = DVector3d.FromXYZ(0, 0, 1);
            if (mainPort != null)
            {
                // The main port sits at the origin facing -Y with the full duct diameter.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = dir;
                mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                mainPort.Diameter = ductdiameter;
                mainPort.isFixedEndprep = true;
            }

            if (runPort != null)
            {
                // The branch port sits at y = mainPortOffset + inlinelength facing +Y, so duct 20
                // and length 5 place it at y = 15.
                runPort.Location = DPoint3d.FromXYZ(0, mainPortOffset + inlinelength, 0);
                runPort.Orientation = dir;
                runPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                runPort.Diameter = rundiameter;
            }

            // Every entry in _ports must be a RoundGasPort, or the foreach cast throws.
            foreach (RoundGasPort port in _ports)
            {
                PlacementPoint newPP = new PlacementPoint(port);
                newPP.IsPort = true;
                _placementPoints.Add(newPP);
            }
        }

        /// <summary>
        /// create the centerline for an element
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> line = new List<ElementHolder>();
            // Both mainPort and runPort must be non-null here.
            line.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));
            if (line != null) SetTypeAndSymbology(ref line, BMdGraphicsType.CenterLine);
            return line;
        }

        /// <summary>
        ///  create the insulation
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> holder = new List<ElementHolder>();

            // change input
            maindiameter += (2 * _insulationThickness);
            rundiameter += (2 * _insulationThickness);

            // flag will be respected in the regeneration of geometry
            creatingInsulation = true;
            // With the flag set, this nested call skips Setup, end preps, centerline and
            // insulation, so it cannot recurse.
            holder.AddRange(Create3DElements());
            creatingInsulation = false;

            if (holder != null)
                SetTypeAndSymbology(ref holder, BMdGraphicsType.Insulation);

            // After this, later Create3DElements calls on this instance skip insulation unless the
            // thickness is set again.
            _insulationThickness = 0;
            return holder;
        }

        /// <summary>
        /// Create3dGeometry
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0;
            List<ElementHolder> holder = new List<ElementHolder>();
            // Skipped during the insulation pass, since reloading the properties would undo the
            // enlarged diameters.
            if (!creatingInsulation)
            {
                Setup();
            }

            //**takeoffelement**
            BMechEndData mainEnd = new BMechEndData();
            BMechEndData takeEnd = new BMechEndData();
            // A nonzero extension makes the duct-side end an ellipse stretched by the extension
            // while the branch end stays run-sized. Example: run 8 and extension 15 give a 23 × 8
            // end against an 8 × 8 one.
            if (angleExtension != 0)
            {
                mainEnd.Width = rundiameter + angleExtension;
                mainEnd.Depth = rundiameter;
                mainEnd.Shape = BMdEndShape.Ellipse;
                takeEnd.Width = rundiameter;
                takeEnd.Depth = rundiameter;
                takeEnd.Shape = BMdEndShape.Ellipse;
            }
            else
            {
                mainEnd.Width = rundiameter;
                mainEnd.Depth = rundiameter;
                mainEnd.Shape = BMdEndShape.Round;
                takeEnd.Width = rundiameter;
                takeEnd.Depth = rundiameter;
                takeEnd.Shape = BMdEndShape.Round;
            }

            BMechEndData mainduct = new BMechEndData();
            mainduct.Width = ductdiameter - 0.0001;
            mainduct.Depth = ductdiameter - 0.0001;
            mainduct.Shape = BMdEndShape.Round;

            BMGatheredElement gatheredElement = _app.CreateGatheredElement();
            gatheredElement.isHVAC = true;
            gatheredElement.Cursor.Initialize();
            // The start is shifted from _centerOffset by half the extension, and the body spans
            // mainPortOffset + inlinelength, the branch port's distance from the origin.
            gatheredElement.Cursor.Location = DPoint3d.FromXYZ(_centerOffset.X + (angleExtension / 2), _centerOffset.Y, _centerOffset.Z);
            gatheredElement.Cursor.Rotate(BMdCursorDirection.Left, Angle.DegreesToRadians(90));
            gatheredElement.AddSurface(mainEnd, takeEnd, DPoint3d.FromXYZ(0.0, angleExtension / 2, 0.0), BMdGraphicsType.Primary,
                BMdComponentType.Attachment, mainPortOffset + inlinelength);

            DPoint3d cursorVertex;
            cursorVertex = new DPoint3d();
            // This point, at the branch port's x and y and lifted by half the run diameter in z,
            // is both the body-set point and the keep point for the cut below.
            cursorVertex = DPoint3d.FromXYZ(runPort.Location.x, runPort.Location.y, rundiameter / 2);
            gatheredElement.SaveBodySet(cursorVertex);

            // cut take-off tool
            // create another cutting tool
            gatheredElement.Cursor.Initialize();
            // The cutting cylinder starts four run diameters back and is eight duct diameters
            // long; with run 8 and duct 20 it starts at x = -32 and is 160 long, well beyond the
            // branch.
            gatheredElement.Cursor.Location = DPoint3d.FromXYZ(-4 * rundiameter, 0, 0);
            gatheredElement.AddSurface(mainduct, mainduct, DPoint3d.Zero, BMdGraphicsType.Primary, BMdComponentType.Misc, 8 * ductdiameter);

            // due to angle of tool, need to use alternate method for input to cut tool ****
            gatheredElement.SetCuttingToolSubsetKeepPoint(cursorVertex);
            gatheredElement.SaveCuttingToolSet(gatheredElement.Cursor.Location);

            holder.Add(gatheredElement.Create());
            CalculateOutsideSurfaceArea(gatheredElement.SurfaceArea);

            // for visualization adapt the position of component
            NegateOffset(holder);
            SetTypeAndSymbology(ref holder, BMdGraphicsType.Primary);

            // End preps and the centerline belong to the primary body only, so the insulation pass
            // leaves them out.
            if (!creatingInsulation)
            {
                // add hvac end preps
                holder.AddRange(CreateHvacEndPreps());
            }

            if (!creatingInsulation)
            {
                // centerline
                holder.AddRange(CreateCenterLine());
            }

            // Insulation comes last, so its nested call sees fields that Setup has already
            // prepared above.
            if (!creatingInsulation && _insulationThickness != 0)
            {
                // create insulation
                holder.AddRange(CreateInsulation());
            }

            return holder;
        }
    }
}
