/*
 * Builds a rectangular duct take-off whose main end is widened on one side by the tangent of a
 * take-off angle, which gives the body a slanted edge. Setup reads the sizes from the component's
 * EC properties and has ValidateProperties correct them and write the corrections back. It then
 * places the main and run ports and their placement points. Create3DElements calls Setup, draws a
 * four-sided outline between the two ports and projects it into a solid, then adds end
 * preparations, a centerline and insulation as the flags and thickness require. CreateInsulation
 * enlarges the cross-section fields and re-enters Create3DElements with creatingInsulation set, so
 * Setup is not rerun and the enlarged sizes are kept.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Two-port take-off: _ports holds the main port at index 0 and the run port at index 1, and
    /// Setup and Create3DElements rely on that order.
    /// </summary>
    public class RectangularAngledTakeoff : HvacComponent
    {
        bool _initialized;

        double ductheight;
        double ductwidth;
        double mainheight;
        double mainwidth;
        double runheight;
        double runwidth;
        double inlinelength;
        /// <summary>
        /// Read in degrees and clamped to 0..75 by ValidateProperties, then replaced with radians
        /// in Setup, so its unit depends on how far Setup has run.
        /// </summary>
        double angle;
        /// <summary>
        /// Extra width on the main side, equal to inlinelength * tan(angle); a length of 10 at 45
        /// degrees gives 10.
        /// </summary>
        double angleExtension;
        /// <summary>
        /// True only while CreateInsulation runs Create3DElements; it stops Setup from rereading
        /// the sizes and suppresses end preps, centerline and nested insulation.
        /// </summary>
        bool creatingInsulation;
        double runConnectionLength;
        /// <summary>
        /// Distance along Y from the main port to the start of the body: half the duct height when
        /// WIDTH_OFFSET is zero, otherwise half the duct width. It is not written back to the EC
        /// object.
        /// </summary>
        double mainPortOffset;
        double widthOffset;
        /// <summary>
        /// Shift of the run port and the body along Z, kept within plus or minus the port delta
        /// distance computed in ValidateProperties.
        /// </summary>
        double centerOffset;
        protected RectangularGasPort mainPort;
        protected RectangularGasPort runPort;

        /// <summary>
        /// Creates the two ports in a fixed order. Main gets ID 1 and a fixed plain end preparation
        /// of zero length and size, and run gets ID 2. Setup later takes them back out of _ports by
        /// index.
        /// </summary>
        public RectangularAngledTakeoff()
        {
            _discipline = 0;

            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0.0;
            mainPort.EndPreparationSize = 0.0;

            this.runPort = new RectangularGasPort();
            this.runPort.ID = 2;
            this.runPort.Name = "RUN_PORT";

            this._ports.Add(this.mainPort);
            this._ports.Add(this.runPort);
        }

        /// <summary>
        /// Corrects the raw property values in place and writes each corrected value back to the EC
        /// object. Negative sizes and length are made positive by negation, main sizes fall back to
        /// the duct sizes, the run connection length is floored at 0, and the angle is clamped to
        /// 0..75 degrees.
        /// </summary>
        public void ValidateProperties()
        {
            double portDeltaDistance    = 0;

            if  (ductheight <= 0.0)
                {
                ductheight = -ductheight;
                this._bmECObject.SetDoubleValue("DUCT_HEIGHT", ductheight);
                }

            if  (ductwidth <= 0.0)
                {
                ductwidth = -ductwidth;
                this._bmECObject.SetDoubleValue("DUCT_WIDTH", ductwidth);
                }

            // The main size defaults to the duct size, which relies on the duct values having been
            // corrected just above.
            if  (mainheight <= 0.0)
                {
                mainheight = ductheight;
                this._bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
                }

            if  (mainwidth <= 0.0)
                {
                mainwidth = ductwidth;
                this._bmECObject.SetDoubleValue("MAIN_WIDTH", mainwidth);
                }

            if  (runheight <= 0.0)
                {
                runheight = -runheight;
                this._bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
                }

            if  (runwidth <= 0.0)
                {
                runwidth = -runwidth;
                this._bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
                }

            if  (runConnectionLength < 0.0)
                {
                runConnectionLength = 0.0;
                this._bmECObject.SetDoubleValue("RUN_CONNECTION_LENGTH", runConnectionLength);
                }

            if  (inlinelength <= 0.0)
                {
                inlinelength = -inlinelength;
                this._bmECObject.SetDoubleValue("LENGTH", inlinelength);
                }

            if  (angle < 0.0)
                {
                angle = 0.0;
                this._bmECObject.SetDoubleValue("ANGLE", angle);
                }

            else if  (angle > 75.0)
                {
                angle = 75.0;
                this._bmECObject.SetDoubleValue("ANGLE", angle);
                }

            // WIDTH_OFFSET chooses which duct dimension lies across the take-off. With a zero
            // WIDTH_OFFSET, a duct width of 20 and a run height of 8 give a delta of 10 - 4 = 6.
            if  (0.0 == widthOffset)
                {
                mainPortOffset  = ductheight / 2.0;
                portDeltaDistance = (ductwidth / 2.0) -  (runheight / 2.0);
                }
            else
                {
                mainPortOffset  = ductwidth / 2.0;
                portDeltaDistance = (ductheight / 2.0) -  (runheight / 2.0);
                }

            // A run taller than the chosen duct side leaves no room to shift, so the allowed range
            // collapses to zero.
            if  (portDeltaDistance < 0.0)
                {
                portDeltaDistance = 0.0;
                }

            // Clamps centerOffset to [-delta, delta]; with a delta of 6, a value of 9 becomes 6
            // and a value of -9 becomes -6.
            if  (centerOffset < - portDeltaDistance)
                {
                centerOffset = -portDeltaDistance;
                this._bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
                }

            else if  (centerOffset >  portDeltaDistance)
                {
                centerOffset = portDeltaDistance;
                this._bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
                }
        }

        /// <summary>
        /// Must run before geometry is built. It fills every field from the EC object, validates,
        /// and then positions the ports. Each call adds one placement point per port to
        /// _placementPoints.
        /// </summary>
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }
            base.Setup();

            // Ports are taken from _ports by position: index 0 is main and index 1 is run, and the
            // run port is read only when a second port exists.
            mainPort = this._ports [0] as RectangularGasPort;
            if (this._ports.Count > 1)
                runPort = this._ports [1] as RectangularGasPort;

            ductheight       = this._bmECObject.GetDoubleValue("DUCT_HEIGHT");
            ductwidth        = this._bmECObject.GetDoubleValue("DUCT_WIDTH");

            mainheight       = this._bmECObject.GetDoubleValue("MAIN_HEIGHT");
            mainwidth        = this._bmECObject.GetDoubleValue("MAIN_WIDTH");
            runheight        = this._bmECObject.GetDoubleValue("RUN_HEIGHT");
            runwidth         = this._bmECObject.GetDoubleValue("RUN_WIDTH");
            inlinelength     = this._bmECObject.GetDoubleValue("LENGTH");
            angle            = this._bmECObject.GetDoubleValue("ANGLE");
            runConnectionLength          = this._bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH");
            widthOffset      = this._bmECObject.GetDoubleValue("WIDTH_OFFSET");
            centerOffset     = this._bmECObject.GetDoubleValue("CENTER_OFFSET");

            ValidateProperties();

            // From here on, angle is in radians. For an inlinelength of 10 at 30 degrees,
            // angleExtension is 10 * tan(30°) ≈ 5.77.
            angle                           = angle * Angle.PiOver180;
            angleExtension                  = inlinelength * Math.Tan(angle);
            creatingInsulation              = false;
            DVector3d orientation           = DVector3d.FromXYZ(0, 0, 1);

            if  (null != this.mainPort)
            {
                this.mainPort.Location      = DPoint3d.FromXYZ (0,0,0);
                this.mainPort.Orientation   = orientation;
                this.mainPort.Direction     = DVector3d.FromXYZ (0,-1,0);
                // The main port is wider than the run port by angleExtension, matching the wide
                // edge of the body outline in Create3DElements.
                this.mainPort.Width         = this.runwidth + angleExtension;
                this.mainPort.Height        = this.runheight;
                this.mainPort.isFixedEndprep = true;
                this.mainPort.EndPreparation = "HVAC_PLAIN_END";
            }

            if  (null != this.runPort)
            {
                // The run port sits inlinelength past the start of the body and is lifted in Z by
                // the clamped centerOffset.
                this.runPort.Location       = DPoint3d.FromXYZ (0, this.mainPortOffset + this.inlinelength, this.centerOffset);
                this.runPort.Orientation    = orientation;
                this.runPort.Direction      = DVector3d.FromXYZ (0,1,0);
                this.runPort.Width          = this.runwidth;
                this.runPort.Height         = this.runheight;
            }

            foreach  (RectangularGasPort element in this._ports)
            {
                PlacementPoint newPlacementPoint = new PlacementPoint(element);
                newPlacementPoint.IsPort = true;
                this._placementPoints.Add (newPlacementPoint);
            }
        }

        /// <summary>
        /// Draws a single straight line from the main port to the run port, typed as centerline;
        /// both ports must already have been placed by Setup.
        /// </summary>
        public List <ElementHolder> CreateCenterLine()
        {
            List <ElementHolder> centerLines = new List<ElementHolder>();
            centerLines.Add(this._app.CreateLineElement(this.mainPort.Location, this.runPort.Location));

            if (null != centerLines)
            {
                base.SetTypeAndSymbology(ref centerLines, BMdGraphicsType.Centerline);
            }
            return centerLines;
        }
        /// <summary>
        /// Adds twice _insulationThickness to each cross-section size, one layer per side, so a
        /// thickness of 1 turns a run width of 10 into 12. The grown sizes stay in the fields until
        /// the next Setup rereads them. The thickness is then reset to 0, so a later
        /// Create3DElements call adds no insulation unless the thickness is set again.
        /// </summary>
        public override List <ElementHolder> CreateInsulation()
        {

            List <ElementHolder> Insulations    = new List<ElementHolder>();

            this.mainheight   = this.mainheight   + (2.0 * _insulationThickness);
            this.mainwidth    = this.mainwidth    + (2.0 * _insulationThickness);
            this.runheight    = this.runheight    + (2.0 * _insulationThickness);
            this.runwidth     = this.runwidth     + (2.0 * _insulationThickness);

            // The flag keeps Create3DElements from calling Setup, which would replace the grown
            // sizes, and from recursing back into CreateInsulation.
            this.creatingInsulation = true;
            Insulations.AddRange (this.Create3DElements());
            this.creatingInsulation = false;

            if (null != Insulations)
            {
                base.SetTypeAndSymbology(ref Insulations, BMdGraphicsType.Insulation);
            }
            _insulationThickness = 0;
            return Insulations;
        }
        /// <summary>
        /// Builds the solid by projecting a closed four-sided outline. It adds end preps,
        /// centerline and insulation on the normal pass only.
        /// </summary>
        public override List <ElementHolder> Create3DElements()
        {
            surfaceArea                     = 0;
            List <ElementHolder> ductElements    = new List<ElementHolder>();
            List <ElementHolder> breaklines       = new List<ElementHolder>();

            if  (false == this.creatingInsulation)
            {
                this.Setup();
            }

            // The outline lies on the top face, at Z = runheight/2 + centerOffset, and is
            // projected down by runheight, so the body spans centerOffset ± runheight/2.
            double LocationZ                = runheight / 2 + centerOffset;
            List <DPoint3d> parallelogram   = new List <DPoint3d>();

            // Corners in order are main side left, main side right (widened by angleExtension),
            // run side right and run side left. The edge from corner 1 to corner 2 is the slanted
            // one.
            parallelogram.Add(DPoint3d.FromXYZ (-(runwidth / 2.0), mainPortOffset, LocationZ));
            parallelogram.Add(DPoint3d.FromXYZ (runwidth / 2.0 + angleExtension, mainPortOffset, LocationZ));
            parallelogram.Add(DPoint3d.FromXYZ (runwidth / 2.0, mainPortOffset + inlinelength, LocationZ));
            parallelogram.Add(DPoint3d.FromXYZ (-(runwidth / 2.0), mainPortOffset + inlinelength, LocationZ));

            breaklines.Add(this._app.CreateLineElement(parallelogram[0],parallelogram[1]));
            breaklines.Add(this._app.CreateLineElement(parallelogram[1],parallelogram[2]));
            breaklines.Add(this._app.CreateLineElement(parallelogram[2],parallelogram[3]));
            breaklines.Add(this._app.CreateLineElement(parallelogram[3],parallelogram[0]));


            ElementHolder complexShape      = this._app.CreateComplexShapeElement(breaklines.ToArray(), 0);
            BMGatheredElement gatheredElement = this._app.CreateGatheredElement ();
            gatheredElement.isHVAC          = true;

            // Port locations passed with the profile are used for face removal; the array holds
            // two entries, one per port, in _ports order.
            int counter     = 0;
            DPoint3d [] temp = new DPoint3d[2];

            foreach (RectangularGasPort ductPort in this._ports)
                {
                temp [counter++] = ductPort.Location;
                }

            gatheredElement.AddProjectedSurfaceWithFaceRemoval(complexShape, temp, BMdGraphicsType.Body, BMdComponentType.None, this.runheight, DPoint3d.FromXYZ (0,0,-1));
            ductElements.Add (gatheredElement.Create());

            // surfaceArea was reset at the start of this call, before the body's area is passed on
            // here.
            this.CalculateOutsideSurfaceArea(gatheredElement.SurfaceArea);
            base.SetTypeAndSymbology(ref ductElements, BMdGraphicsType.Body);

            if (false == this.creatingInsulation)
            {
                ductElements.AddRange(this.CreateHvacEndPreps());
            }

            if (false == this.creatingInsulation && this._addcenterline)
            {
                ductElements.AddRange(this.CreateCenterLine());
            }

            // Insulation is built last, after the body, from the same fields grown in place.
            if (false == this.creatingInsulation && this._insulationThickness != 0)
            {
                ductElements.AddRange(this.CreateInsulation());
            }
            return ductElements;
        }
    }
}
