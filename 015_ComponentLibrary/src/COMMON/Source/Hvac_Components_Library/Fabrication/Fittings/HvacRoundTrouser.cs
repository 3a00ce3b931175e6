/*
 * Builds a round trouser fitting: one main duct at the origin splits into two round branches that
 * end side by side at x = length. Setup reads the stored sizes and offsets, clamps them in
 * setFittingDefaults (writing any corrected value back to its property), places the three ports by
 * ID and adds a placement point for each. Create3DElements runs Setup and then builds the body,
 * the insulation, the end preparations and an optional center line. The body reads run1Port's Z
 * location, so Setup must run before Create3DProfile. Insulation is drawn by enlarging the
 * diameter fields and rebuilding the same body.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;


namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class HvacRoundTrouser : HvacComponent
    {
        /// <summary>
        /// Working sizes are read from the component properties in setFittingDefaults. runDistance
        /// is derived there as rise1Offset minus rise2Offset, the Z gap between the branch ends.
        /// </summary>
        private double length;
        private double mainDiameter;
        private double run1Diameter;
        private double run2Diameter;
        private double rise1Offset;
        private double rise2Offset;
        private double runOffset;
        private double runDistance;

        private RoundGasPort mainPort;
        private RoundGasPort run1Port;
        private RoundGasPort run2Port;

        /// <summary>
        /// Initializes a new instance of the <see cref="HvacRoundTrouser"/> class.
        /// </summary>
        public HvacRoundTrouser()
        {
            // Ports are added in the order main, run 1, run 2. CreateCenterLine depends on this
            // order when it reads _ports[0] and _ports[1].
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            run1Port = new RoundGasPort();
            run1Port.ID = 2;
            run1Port.Name = "RUN1_PORT";

            run2Port = new RoundGasPort();
            run2Port.ID = 3;
            run2Port.Name = "RUN2_PORT";

            _ports.Add(mainPort);
            _ports.Add(run1Port);
            _ports.Add(run2Port);
        }

        private void setFittingDefaults()
        {
            // Floor values: any diameter below 1 becomes 1 and any length below 2 becomes 2, and
            // each clamped value is written back to its property.
            double minDiameter = 1;  
            double minLength = 2 ;     

            length = GetPropertyAsDouble("LENGTH", true);
            mainDiameter = GetPropertyAsDouble("MAIN_DIAMETER", true);
            run1Diameter = GetPropertyAsDouble("RUN1_DIAMETER", true);
            run2Diameter = GetPropertyAsDouble("RUN2_DIAMETER", true);
            rise1Offset = GetPropertyAsDouble("RISE1_OFFSET", true);
            rise2Offset = GetPropertyAsDouble("RISE2_OFFSET", true);
            runOffset = GetPropertyAsDouble("RUN_OFFSET", true);

            if (this.length < minLength)
            {
                length = minLength;
                SetPropertyAsDouble("LENGTH", length, true);
            }

            if (this.mainDiameter < minDiameter)
            {
                mainDiameter = minDiameter;
                SetPropertyAsDouble("MAIN_DIAMETER", mainDiameter, true);
            }

            if (this.run1Diameter < minDiameter)
            {
                run1Diameter = minDiameter;
                SetPropertyAsDouble("RUN1_DIAMETER", run1Diameter, true);
            }

            if (this.run2Diameter < minDiameter)
            {
                run2Diameter = minDiameter;
                SetPropertyAsDouble("RUN2_DIAMETER", run2Diameter, true);
            }

            // An offset larger than length in magnitude is cut to length and keeps its sign. For
            // example, length 10 and rise1Offset -14 give -14 / 14 * 10 = -10. A zero offset never
            // reaches the division, because length is at least 2.
            if (Math.Abs(this.rise1Offset) > this.length)
            {
                rise1Offset = (rise1Offset / Math.Abs(rise1Offset)) * length;
                SetPropertyAsDouble("RISE1_OFFSET", rise1Offset, true);
            }

            if (Math.Abs(this.rise2Offset) > this.length)
            {
                rise2Offset = (rise2Offset / Math.Abs(rise2Offset)) * length;
                SetPropertyAsDouble("RISE2_OFFSET", rise2Offset, true);
            }

            // keep the two branches from overlapping
            double checkMinDistance = run1Diameter * 0.5 + run2Diameter * 0.5 + this._insulationThickness * 2;
            // The required gap is both branch radii plus insulation on each side. If rise1Offset
            // is not far enough above rise2Offset, rise2Offset becomes rise1Offset -
            // checkMinDistance - 0.1. Example: two 4 branches with no insulation need 4; rise1 2
            // and rise2 0 give a gap of only 2, so rise2 becomes -(4 - 2 + 0.1) = -2.1 and the gap
            // becomes 4.1.
            if (rise1Offset - rise2Offset <= checkMinDistance)
            {
                // Recalculate it
                rise2Offset = -(checkMinDistance - rise1Offset + 0.1);
                // RISE2_OFFSET and is getting updated in ECObjects
                SetPropertyAsDouble("RISE2_OFFSET", rise2Offset, true);
            }
            // Because Setup puts run1Port at Z = rise1Offset, run1Port Z minus runDistance lands
            // exactly on rise2Offset in Create3DProfile.
            runDistance = rise1Offset - rise2Offset;
        }

        private List<ElementHolder> Create3DProfile()
        {
            List<ElementHolder> holderList = new List<ElementHolder>();

            try
            {
                // create cutting endData for the ducts w/ the main diameter of this fitting
                BMechEndData cutEndData = new BMechEndData();
                // mainDiameter is enlarged by CreateInsulation before it calls here, so the same
                // code draws both the duct and its insulation shell.
                cutEndData.Width = mainDiameter;
                cutEndData.Depth = mainDiameter;
                cutEndData.Shape = BMdEndShape.Round;
                cutEndData.Discipline = this._discipline;

                // Build the ducts for its branches, saving bodysets for cut = TRUE
                BMechEndData cutEndData1 = new BMechEndData();
                cutEndData1.Width = this.run1Diameter;
                cutEndData1.Depth = this.run1Diameter;
                cutEndData1.Shape = BMdEndShape.Round;
                cutEndData1.Discipline = this._discipline;

                // Set up for this bodyset, this is to keep the cutting tool surface from merging with any other surface
                BMGatheredElement bodyset = _app.CreateGatheredElement();
                bodyset.isHVAC = true;
                bodyset.Cursor.Initialize();

                // Build the first surface, go straight for the length of the fitting
                bodyset.Cursor.Location = DPoint3d.Zero;
                // Both branch surfaces start at the origin, where the main port sits. The end
                // point takes its Z from run1Port, so the ports must already be placed.
                DPoint3d endPoint = DPoint3d.FromXYZ(0, runOffset, run1Port.Location.Z);
                bodyset.AddSurface(cutEndData, cutEndData1, endPoint, BMdGraphicsType.Physical, BMdComponentType.Component, this.length);

                // Record the end of the 1st surface at this point
                bodyset.SaveBodySet(bodyset.Cursor.TranslatePointByDirection(bodyset.Cursor.Location, BMdCursorDirection.YMinus, cutEndData1.Width / 2), 0);

                // second branch duct diameter
                cutEndData1.Width = this.run2Diameter;
                cutEndData1.Depth = this.run2Diameter;
                cutEndData1.Shape = BMdEndShape.Round;
                cutEndData1.Discipline = this._discipline;

                // The cursor is reset so that the second branch starts again from the origin and
                // not from the end of the first branch.
                bodyset.Cursor.Initialize();

                // Build the 2nd surface towards the other branch
                bodyset.Cursor.Location = DPoint3d.Zero;
                endPoint = DPoint3d.FromXYZ(0, runOffset, run1Port.Location.Z - runDistance);
                bodyset.AddSurface(cutEndData, cutEndData1, endPoint, BMdGraphicsType.Physical, BMdComponentType.Component, this.length);

                // Record the end of the 2nd surface at this point
                bodyset.SaveBodySet(bodyset.Cursor.TranslatePointByDirection(bodyset.Cursor.Location, BMdCursorDirection.YMinus, cutEndData1.Width / 2), 0);

                // create the bodyset
                holderList.Add(bodyset.Create());
                CalculateOutsideSurfaceArea(bodyset.SurfaceArea);

                // set typeandsymbology... finally
                SetTypeAndSymbology(ref holderList, BMdGraphicsType.Physical);
            }
            catch (Exception)
            {
            }

            // Any exception during the build is swallowed. The returned list can then be empty or
            // hold only what was added before the failure.
            return holderList;
        }

        private List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> centerLineElements = new List<ElementHolder>();

            // The center line runs only from the main port to the first branch port, chosen by
            // list position.
            centerLineElements.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));

            // Set the symbology for this elementList (ehList), assuming that it's HVAC
            if (centerLineElements != null)
                SetTypeAndSymbology(ref centerLineElements, BMdGraphicsType.CenterLine);

            return centerLineElements;
        }

        /// <summary>
        /// base.Setup runs first, then the sizes are clamped before any port is placed, because
        /// port locations and diameters use the clamped values.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            //validate function call 
            setFittingDefaults();

            this.mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as RoundGasPort;
            this.run1Port = BMEndPrepHelper.GetPortByID(_ports, 2) as RoundGasPort;
            this.run2Port = BMEndPrepHelper.GetPortByID(_ports, 3) as RoundGasPort;
            

            #region port properties

            // Main port - the single inlet port
            if (this.mainPort != null)
            {
                this.mainPort.Location = DPoint3d.FromXYZ(0, 0, 0); // the one center port
                this.mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                this.mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0); // create flow to come into the port as opposed to outwards
                this.mainPort.Diameter = this.mainDiameter;
            }

            // Run 1 port - Branch port 1
            if (this.run1Port != null)
            {
                // Both branch ports sit at x = length with the shared runOffset in Y. They differ
                // only in Z and point along +X, away from the main port.
                this.run1Port.Location = DPoint3d.FromXYZ(this.length, runOffset, rise1Offset);
                this.run1Port.Orientation = DVector3d.FromXYZ(0, 0, 1);
                this.run1Port.Direction = DVector3d.FromXYZ(1, 0, 0);
                this.run1Port.Diameter = this.run1Diameter;
            }

            // Run 2 port - Branch port 2
            if (this.run2Port != null)
            {
                this.run2Port.Location = DPoint3d.FromXYZ(this.length, runOffset, rise2Offset);
                this.run2Port.Orientation = DVector3d.FromXYZ(0, 0, 1);
                this.run2Port.Direction = DVector3d.FromXYZ(1, 0, 0);
                this.run2Port.Diameter = this.run2Diameter;
            }

            #endregion

            // Add placement points
            foreach (RoundGasPort port in this._ports)
            {
                //Initialize the Placement point
                PlacementPoint placementpoint = new PlacementPoint(port);
                placementpoint.IsPort = true;

                this._placementPoints.Add(placementpoint);
            }
        }

        public override List<ElementHolder> Create3DElements()
        {
            // Each call rebuilds from scratch: it clears surfaceArea and _elements and reruns
            // Setup. An exception stops the sequence and returns whatever was built so far.
            this.surfaceArea = 0;
            _elements = new List<ElementHolder>();
            try
            {
                // Setup for the element creation
                Setup();

                List<ElementHolder> ehList = Create3DProfile();
                if (ehList != null)
                    _elements.AddRange(ehList);

                if (_insulationThickness != 0)
                    _elements.AddRange(CreateInsulation());

                _elements.AddRange(CreateHvacEndPreps());

                // any center lines 
                if (_addcenterline)
                    _elements.AddRange(CreateCenterLine());
            }

            catch (Exception)
            {
            }

            return _elements;
        }

        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();
            // The diameter fields grow by twice the insulation thickness and stay grown until the
            // next Setup rereads them. This is why Create3DElements builds insulation after the
            // body. Example: a 10 main duct with 1 of insulation is redrawn at 12.
            this.mainDiameter = this.mainDiameter + this._insulationThickness * 2;
            this.run1Diameter = this.run1Diameter + this._insulationThickness * 2;
            this.run2Diameter = this.run2Diameter + this._insulationThickness * 2;

            ehList.AddRange(Create3DProfile());

            // Create3DProfile already applied Physical symbology, so this call relabels the shell
            // as Insulation.
            if (ehList != null)
                SetTypeAndSymbology(ref ehList, BMdGraphicsType.Insulation);

            return ehList;
        }
    }
} // end of Bentley.Building.Mechanical.ComponentLibrary.HvacComponents namespace
