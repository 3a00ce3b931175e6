/*
 * Builds an oval HVAC trouser fitting, where one main oval port at the origin splits into two run
 * ports at the far end, set at different heights. Setup reads the size and offset properties,
 * corrects them in setFittingDefaults and places the three ports. Create3DProfile then draws two
 * tee surfaces from the main end to each run end, using run1Port's location, so Setup must run
 * first. Create3DElements drives the whole sequence of body, optional insulation, end preps and
 * optional centerline, and returns whatever was built if an exception occurs. CreateInsulation
 * enlarges the size fields in place and redraws the body, so it has to come after the plain body.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.ECObjects;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class HvacOvalTrouser : HvacComponent
    {
        private double length;
        private double mainHeight;
        private double mainWidth;
        private double run1Height;
        private double run1Width;
        private double run2Height;
        private double run2Width;
        /// <summary>
        /// Vertical (Z) positions of the two run ports relative to the main port.
        /// setFittingDefaults keeps rise1Offset above rise2Offset by more than the two half heights
        /// plus twice the insulation.
        /// </summary>
        private double rise1Offset;
        private double rise2Offset;
        private double runOffset;
        /// <summary>
        /// Derived rather than read from a property: rise1Offset minus rise2Offset, used to drop
        /// the second tee below the first.
        /// </summary>
        private double runDistance;
        private OvalGasPort mainPort;
        private OvalGasPort run1Port;
        private OvalGasPort run2Port;

        /// <summary>
        /// Ports are created once with fixed IDs 1 to 3, and Setup finds them again by these IDs,
        /// so the IDs must stay unique.
        /// </summary>
        public HvacOvalTrouser()
        {
            mainPort = new OvalGasPort(); mainPort.ID = 1; mainPort.Name = "MAIN_PORT";
            run1Port = new OvalGasPort(); run1Port.ID = 2; run1Port.Name = "RUN1_PORT";
            run2Port = new OvalGasPort(); run2Port.ID = 3; run2Port.Name = "RUN2_PORT";
            _ports.Add(mainPort); _ports.Add(run1Port); _ports.Add(run2Port);
        }

        /// <summary>
        /// Reads every dimension from the component properties and corrects invalid combinations,
        /// writing each corrected value back so the stored properties match what is drawn.
        /// </summary>
        private void setFittingDefaults()
        {
            length = GetPropertyAsDouble("LENGTH", true);
            mainHeight = GetPropertyAsDouble("MAIN_HEIGHT", true);
            mainWidth = GetPropertyAsDouble("MAIN_WIDTH", true);
            run1Height = GetPropertyAsDouble("RUN1_HEIGHT", true);
            run1Width = GetPropertyAsDouble("RUN1_WIDTH", true);
            run2Height = GetPropertyAsDouble("RUN2_HEIGHT", true);
            run2Width = GetPropertyAsDouble("RUN2_WIDTH", true);
            rise1Offset = GetPropertyAsDouble("RISE1_OFFSET", true);
            rise2Offset = GetPropertyAsDouble("RISE2_OFFSET", true);
            runOffset = GetPropertyAsDouble("RUN_OFFSET", true);

            // An oval with equal height and width is pushed apart by raising the width 0.001 above
            // the height, e.g. 10 x 10 becomes 10 high by 10.001 wide.
            if (Math.Abs(mainHeight - mainWidth) < 0.001)
            {
                mainWidth = mainHeight + 0.001;
                SetPropertyAsDouble("MAIN_WIDTH", mainWidth, true);
            }
            if (Math.Abs(run1Height - run1Width) < 0.001)
            {
                run1Width = run1Height + 0.001;
                SetPropertyAsDouble("RUN1_WIDTH", run1Width, true);
            }
            if (Math.Abs(run2Height - run2Width) < 0.001)
            {
                run2Width = run2Height + 0.001;
                SetPropertyAsDouble("RUN2_WIDTH", run2Width, true);
            }

            // Both runs are forced to the main width by an exact comparison, which overrides the
            // earlier run width nudge: with main 12.001 wide and run1 10 wide, run1 becomes
            // 12.001.
            if (Math.Abs(mainWidth - run1Width) > 0.000)
            {
                run1Width = mainWidth;
                SetPropertyAsDouble("RUN1_WIDTH", this.run1Width, true);
            }
            if (Math.Abs(mainWidth - run2Width) > 0.000)
            {
                run2Width = mainWidth;
                SetPropertyAsDouble("RUN2_WIDTH", this.run2Width, true);
            }

            // A zero or negative length falls back to 30. The clamps below act only when
            // Math.Abs(offset) > length > 0, so their division is never by zero.
            if (length <= 0.001)
            {
                length = 30;
                SetPropertyAsDouble("LENGTH", this.length, true);
            }
            // Clamps the offset to plus or minus length while keeping its sign: with length 30,
            // -45 becomes -45 / 45 * 30 = -30.
            if (Math.Abs(rise1Offset) > length)
            {
                rise1Offset = rise1Offset / Math.Abs(rise1Offset) * length;
                SetPropertyAsDouble("RISE1_OFFSET", this.rise1Offset, true);
            }
            if (Math.Abs(rise2Offset) > length)
            {
                rise2Offset = rise2Offset / Math.Abs(rise2Offset) * length;
                SetPropertyAsDouble("RISE2_OFFSET", this.rise2Offset, true);
            }
            // Minimum vertical gap between run centres: half of each run height plus twice the
            // insulation. Example: run heights 8 and 6 with insulation 1 give 4 + 3 + 2 = 9, so
            // with rise1 10 and rise2 5 the gap of 5 is too small and rise2 becomes 10 - 9 - 0.01
            // = 0.99.
            double mindistance = run1Height * 0.5 + run2Height * 0.5 + _insulationThickness * 2;
            if (this.rise1Offset - this.rise2Offset <= mindistance)
            {
                rise2Offset = rise1Offset - mindistance - 0.01;
                SetPropertyAsDouble("RISE2_OFFSET", this.rise2Offset, true);
            }
            // After the adjustment above, runDistance is always greater than mindistance.
            runDistance = this.rise1Offset - this.rise2Offset;
        }

        #region Draw 3D graphic

        /// <summary>
        /// Gathers two tee surfaces, main end to run1 end and main end to run2 end, into one
        /// element and records its surface area. Any exception is swallowed, and the list built so
        /// far, possibly empty, is returned.
        /// </summary>
        private List<ElementHolder> Create3DProfile()
        {
            List<ElementHolder> elementList = new List<ElementHolder>();

            try
            {
                BMechEndData mainEndData = new BMechEndData();
                mainEndData.Width = this.mainWidth;
                mainEndData.Depth = this.mainHeight;
                mainEndData.Shape = BMdEndShape.Oval;
                mainEndData.Discipline = _discipline;

                // One end data object serves both runs, and its fields are overwritten before the
                // second surface.
                BMechEndData runEndData = new BMechEndData();
                runEndData.Width = this.run1Width;
                runEndData.Depth = this.run1Height;
                runEndData.Shape = BMdEndShape.Oval;
                runEndData.Discipline = _discipline;

                BMGatheredElement gElement = _app.CreateGatheredElement();
                gElement.isHVAC = true;

                gElement.Cursor.Initialize();
                gElement.Cursor.Location = DPoint3d.Zero;

                // run1Port's Z was set in Setup to rise1Offset, so this tee ends at run1's
                // position.
                DPoint3d pt = DPoint3d.FromXYZ(0.0, this.runOffset, run1Port.Location.Z);
                gElement.AddSurface(mainEndData, runEndData, pt, BMdGraphicsType.Outside_Diameter, BMdComponentType.Tee, length);
                // Saves the surface as a body set at a point shifted left of the cursor by half
                // the run width.
                gElement.SaveBodySet(gElement.Cursor.TranslatePointByDirection(gElement.Cursor.Location, BMdCursorDirection.Left, runEndData.Width / 2), 0);

                runEndData.Width = this.run2Width;
                runEndData.Depth = this.run2Height;
                runEndData.Shape = BMdEndShape.Oval;
                runEndData.Discipline = _discipline;

                // The cursor is reset so the second tee also starts from the main port at the
                // origin.
                gElement.Cursor.Initialize();
                gElement.Cursor.Location = DPoint3d.Zero;

                // run1 Z minus runDistance equals rise2Offset, so the second tee ends at run2's
                // height.
                pt = DPoint3d.FromXYZ(0.0, this.runOffset, run1Port.Location.Z - this.runDistance);
                gElement.AddSurface(mainEndData, runEndData, pt, BMdGraphicsType.Outside_Diameter, BMdComponentType.Tee, length);
                gElement.SaveBodySet(gElement.Cursor.TranslatePointByDirection(gElement.Cursor.Location, BMdCursorDirection.Left, runEndData.Width / 2), 0);

                elementList.Add(gElement.Create());

                CalculateOutsideSurfaceArea(gElement.SurfaceArea);
                SetTypeAndSymbology(ref elementList, BMdGraphicsType.Outside_Diameter);
            }
            catch (Exception)
            {
            }

            return elementList;
        }

        /// <summary>
        /// Draws one line between the first two ports only, main and run1; run2 gets no centerline.
        /// </summary>
        private List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> elist = new List<ElementHolder>();
            if (_ports.Count > 1) elist.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));
            if (elist != null) SetTypeAndSymbology(ref elist, BMdGraphicsType.Centerline);
            return elist;
        }

        #endregion

        /// <summary>
        /// Properties must be corrected before the ports copy their sizes and positions from the
        /// fields.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            setFittingDefaults();

            mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as OvalGasPort;
            run1Port = BMEndPrepHelper.GetPortByID(_ports, 2) as OvalGasPort;
            run2Port = BMEndPrepHelper.GetPortByID(_ports, 3) as OvalGasPort;

            // Main port sits at the origin facing -X. Both run ports sit at X = length facing +X,
            // shifted by runOffset in Y and by their rise offsets in Z.
            if (mainPort != null)
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Height = this.mainHeight;
                mainPort.Width = this.mainWidth;
            }

            if (run1Port != null)
            {
                run1Port.Location = DPoint3d.FromXYZ(this.length, this.runOffset, this.rise1Offset);
                run1Port.Orientation = DVector3d.FromXYZ(0, 0, 1);
                run1Port.Direction = DVector3d.FromXYZ(1, 0, 0);
                run1Port.Height = this.run1Height;
                run1Port.Width = this.run1Width;
            }

            if (run2Port != null)
            {
                run2Port.Location = DPoint3d.FromXYZ(this.length, this.runOffset, this.rise2Offset);
                run2Port.Orientation = DVector3d.FromXYZ(0, 0, 1);
                run2Port.Direction = DVector3d.FromXYZ(1, 0, 0);
                run2Port.Height = this.run2Height;
                run2Port.Width = this.run2Width;
            }

            // Each port also becomes a placement point flagged as a port.
            foreach (OvalGasPort gcp in _ports)
            {
                PlacementPoint p = new PlacementPoint(gcp);
                p.IsPort = true;
                this._placementPoints.Add(p);
            }
        }

        /// <summary>
        /// surfaceArea is zeroed before drawing. Setup rereads the properties, which also undoes
        /// any enlargement left in the fields by an earlier CreateInsulation.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0.0;
            _elements = new List<ElementHolder>();
            try
            {
                this.Setup();
                List<ElementHolder> gelements = Create3DProfile();
                if (gelements != null) _elements.AddRange(gelements);
                // Insulation is drawn only for a nonzero thickness, and only after the body, since
                // it grows the size fields in place.
                if (_insulationThickness != 0.0) _elements.AddRange(this.CreateInsulation());
                _elements.AddRange(this.CreateHvacEndPreps());
                if (_addcenterline) _elements.AddRange(this.CreateCenterLine());
            }
            catch (Exception)
            {
            }

            return _elements;
        }

        /// <summary>
        /// Adds twice the insulation thickness to every height and width, then redraws the body
        /// with those sizes. The fields stay enlarged until the next Setup, and port positions and
        /// runDistance are unchanged.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            mainHeight += 2 * _insulationThickness;
            mainWidth += 2 * _insulationThickness;
            run1Height += 2 * _insulationThickness;
            run1Width += 2 * _insulationThickness;
            run2Height += 2 * _insulationThickness;
            run2Width += 2 * _insulationThickness;

            elements.AddRange(this.Create3DProfile());
            if (elements != null) SetTypeAndSymbology(ref elements, BMdGraphicsType.Insulation);
            return elements;
        }
    }
}
