/*
 * Builds a rectangular duct fitting that splits one main port into two run ports at different
 * heights, with each leg built as a surface from the main end shape to its run end shape over the
 * fitting length. Setup reads the dimensions from the EC object, corrects them in
 * ValidateProperties and places the three ports. Create3DElements then builds both legs, end
 * preps, centre lines and insulation from those fields. Insulation reuses Create3DElements with
 * the creatingInsulation flag set. That skips Setup, so the widened fields survive, and it keeps
 * the nested pass from adding end preps, centre lines or more insulation.
 */
using System.Collections.Generic;
using Bentley.MicroStation;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using ECObjects = Bentley.ECObjects.Instance;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Keeps the corrected dimensions in fields shared by Setup, Create3DElements and
    /// CreateInsulation; creatingInsulation tells Create3DElements which pass it is in.
    /// </summary>
    public class RectangularTrouser : HvacComponent
    {
        bool _initialized = false;
        private double length;
        private double rise1offset;
        private double rise2offset;
        private double runoffset;
        private double mainheight;
        private double mainwidth;
        private double run1height;
        private double run1width;
        private double run2height;
        private double run2width;
        /// <summary>
        /// True only while CreateInsulation runs its nested Create3DElements call.
        /// </summary>
        bool creatingInsulation = false;
        private string endtype;

        protected RectangularGasPort mainPort;
        protected RectangularGasPort run1Port;
        protected RectangularGasPort run2Port;

        /// <summary>
        /// Ports are created here with fixed IDs 1 to 3 and their names; Setup later reassigns the
        /// port fields from whatever objects _ports holds.
        /// </summary>
        public RectangularTrouser()
        {
            _discipline = (ushort)BMdDiscipline.BMD_DISCIPLINE_HVAC;
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            run1Port = new RectangularGasPort();
            run1Port.ID = 2;
            run1Port.Name = "RUN1_PORT";
            run2Port = new RectangularGasPort();
            run2Port.ID = 3;
            run2Port.Name = "RUN2_PORT";

            _ports.Add(mainPort);
            _ports.Add(run1Port);
            _ports.Add(run2Port);
        }

        /// <summary>
        /// Replaces any zero or negative size with 1 and writes it back to the EC object, then
        /// forces run 2 far enough below run 1.
        /// </summary>
        public void ValidateProperties()
        {
            if (length <= 0)
            {
                length = 1;
                _bmECObject.SetDoubleValue("LENGTH", length);
            }
            if (mainheight <= 0)
            {
                mainheight = 1;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
            }
            if (mainwidth <= 0)
            {
                mainwidth = 1;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", mainwidth);
            }
            if (run1height <= 0)
            {
                run1height = 1;
                _bmECObject.SetDoubleValue("RUN1_HEIGHT", run1height);
            }
            if (run1width <= 0)
            {
                run1width = 1;
                _bmECObject.SetDoubleValue("RUN1_WIDTH", run1width);
            }
            if (run2height <= 0)
            {
                run2height = 1;
                _bmECObject.SetDoubleValue("RUN2_HEIGHT", run2height);
            }
            if (run2width <= 0)
            {
                run2width = 1;
                _bmECObject.SetDoubleValue("RUN2_WIDTH", run2width);
            }
            // Minimum vertical gap between the run centres: half of each run height plus the
            // insulation on both. Example: heights 10 and 6 with thickness 1 give 10. With rise1
            // 20 and rise2 15 the gap of 5 is too small, so rise2 becomes 20 - 10 - 0.01 = 9.99.
            double spacing = run1height * 0.5 + run2height * 0.5 + (_insulationThickness * 2);
            if ((rise1offset - rise2offset) <= spacing)
            {
                rise2offset = (rise1offset - spacing) - 0.01;
                _bmECObject.SetDoubleValue("RISE2_OFFSET", rise2offset);
            }
        }

        /// <summary>
        /// Must run before any geometry is built. It refreshes every field from the EC object,
        /// which also discards the widening left by an earlier insulation pass.
        /// </summary>
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();
            // Port fields are re-read from _ports, and the run ports only when exactly three ports
            // exist.
            mainPort = _ports[0] as RectangularGasPort;
            if (_ports.Count == 3)
            {
                run1Port = _ports[1] as RectangularGasPort;
                run2Port = _ports[2] as RectangularGasPort;
            }
            //get input properties
            length = _bmECObject.GetDoubleValue("LENGTH");
            rise1offset = _bmECObject.GetDoubleValue("RISE1_OFFSET");
            rise2offset = _bmECObject.GetDoubleValue("RISE2_OFFSET");
            runoffset = _bmECObject.GetDoubleValue("RUN_OFFSET");
            mainheight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            mainwidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            run1height = _bmECObject.GetDoubleValue("RUN1_HEIGHT");
            run1width = _bmECObject.GetDoubleValue("RUN1_WIDTH");
            run2height = _bmECObject.GetDoubleValue("RUN2_HEIGHT");
            run2width = _bmECObject.GetDoubleValue("RUN2_WIDTH");
            endtype = _bmECObject.GetStringValue("END_TYPE");

            ValidateProperties();
            creatingInsulation = false;
            DVector3d up = DVector3d.FromXYZ(0.0, 0.0, 1.0);

            if (mainPort != null)
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = up;
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Width = mainwidth;
                mainPort.Height = mainheight;
            }

            if (run1Port != null)
            {
                // Run 1 sits at the far end at y = runoffset - mainwidth/2 + run1width/2, so its
                // -Y edge lines up with the main -Y edge shifted by runoffset; its Z is
                // rise1offset.
                run1Port.Location = DPoint3d.FromXYZ(length, runoffset - (mainwidth / 2 - run1width / 2), rise1offset);
                run1Port.Orientation = up;
                run1Port.Direction = DVector3d.FromXYZ(1, 0, 0);
                run1Port.Width = run1width;
                run1Port.Height = run1height;
            }

            if (run2Port != null)
            {
                // The extra run1width/2 - run2width/2 cancels run 2's own width, so run 2 ends up
                // at the same Y as run 1. Example: main width 20, run widths 10 and 6, offset 0
                // give run 1 y = -(10 - 5) = -5 and run 2 y = -(10 - 3) + (5 - 3) = -5.
                run2Port.Location = DPoint3d.FromXYZ(length, runoffset - (mainwidth / 2 - run2width / 2) + (run1width / 2 - run2width / 2) , rise2offset);
                run2Port.Orientation = up;
                run2Port.Direction = DVector3d.FromXYZ(1, 0, 0);
                run2Port.Width = run2width;
                run2Port.Height = run2height;
            }

            // Adds one placement point per port on each Setup call.
            foreach (RectangularGasPort port in _ports)
            {
                PlacementPoint pp = new PlacementPoint(port);
                pp.IsPort = true;
                _placementPoints.Add(pp);
            }
        }

        /// <summary>
        /// Draws one line from the main port to each run port, using port locations that Setup must
        /// already have set.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            elements.Add(_app.CreateLineElement(mainPort.Location, run1Port.Location));
            elements.Add(_app.CreateLineElement(mainPort.Location, run2Port.Location));
            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, BMdGraphicsType.BMD_GRAPHICS_SECONDARY);
            }
            return elements;
        }

        /// <summary>
        /// Widens every size by twice the thickness and rebuilds the body through Create3DElements
        /// with creatingInsulation set, so Setup is skipped and the widened fields are used. The
        /// leg centres do not move: Z comes from the unchanged ports, and widening main and run
        /// widths by the same amount leaves -mainwidth/2 + run1width/2 the same. The result is
        /// restyled as insulation, and _insulationThickness is left at zero.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            mainheight += 2 * _insulationThickness;
            mainwidth += 2 * _insulationThickness;
            run1height += 2 * _insulationThickness;
            run1width += 2 * _insulationThickness;
            run2height += 2 * _insulationThickness;
            run2width += 2 * _insulationThickness;
            
            creatingInsulation = true;
            elements.AddRange(Create3DElements());
            creatingInsulation = false;

            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, BMdGraphicsType.BMD_GRAPHICS_INSULATION);
            }
            _insulationThickness = 0;

            return elements;
        }
        /// <summary>
        /// Outside an insulation pass, it runs Setup first and afterwards appends end preps, the
        /// centre lines if requested, and insulation if a thickness is set. Inside one, it builds
        /// only the two legs.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0.0;
            List<ElementHolder> elements = new List<ElementHolder>();
            
            if (!creatingInsulation)
            {
                Setup();
            }

            // The main end shape is shared by both legs; each leg takes its own run end.
            BMechEndData mainEnd = new BMechEndData();
            mainEnd.Width = mainwidth;
            mainEnd.Depth = mainheight;
            mainEnd.Shape = BMdEndShape.BMD_END_OFF_OBROUND;
            mainEnd.Discipline = _discipline;

            BMechEndData runEnd = new BMechEndData();
            runEnd.Width = run1width;
            runEnd.Depth = run1height;
            runEnd.Shape = BMdEndShape.BMD_END_OFF_OBROUND;
            runEnd.Discipline = _discipline;

            BMGatheredElement gatheredElement = _app.CreateGatheredElement();
            gatheredElement.isHVAC = true;

            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Location = DPoint3d.Zero;

            // Recomputes the run 1 port's Y, so this leg meets the port that Setup placed; Z is
            // taken straight from the port.
            double runoffset = this.runoffset - (mainwidth / 2 - run1width / 2);
            DPoint3d centeroffset = DPoint3d.FromXYZ(0, runoffset, run1Port.Location.Z);

            gatheredElement.AddSurface(mainEnd, runEnd, centeroffset, BMdGraphicsType.BMD_GRAPHICS_PRIMARY, BMdComponentType.BMD_COMPONENT_BODY, length);
            gatheredElement.SaveBodySet(gatheredElement.Cursor.TranslatePointByDirection(gatheredElement.Cursor.Location, BMdCursorDirection.BMD_DIRECTION_YAW, runEnd.Width / 2), 0);

            // The same runEnd object is reused for run 2, and its sizes are overwritten only after
            // the first leg has been added.
            runEnd.Width = run2width;
            runEnd.Depth = run2height;
            runEnd.Shape = BMdEndShape.BMD_END_OFF_OBROUND;
            runEnd.Discipline = _discipline;

            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Location = DPoint3d.Zero;

            runoffset = this.runoffset - (mainwidth / 2 - run2width / 2) + (run1width / 2 - run2width / 2);
            centeroffset = DPoint3d.FromXYZ(0, runoffset, run2Port.Location.Z);

            gatheredElement.AddSurface(mainEnd, runEnd, centeroffset, BMdGraphicsType.BMD_GRAPHICS_PRIMARY, BMdComponentType.BMD_COMPONENT_BODY, length);
            gatheredElement.SaveBodySet(gatheredElement.Cursor.TranslatePointByDirection(gatheredElement.Cursor.Location, BMdCursorDirection.BMD_DIRECTION_YAW, runEnd.Width / 2), 0);

            // Both legs go into one gathered element, which yields a single element and one
            // surface area figure.
            elements.Add(gatheredElement.Create());
            CalculateOutsideSurfaceArea(gatheredElement.SurfaceArea);

            SetTypeAndSymbology(ref elements, BMdGraphicsType.BMD_GRAPHICS_PRIMARY);
            if (!creatingInsulation)
            {
                elements.AddRange(CreateHvacEndPreps());
            }
            if (!creatingInsulation && _addcenterline)
            {
                elements.AddRange(CreateCenterLine());
            }
            // Insulation is added last, after the primary body and end preps, and never from the
            // nested pass, which would otherwise call CreateInsulation again without end.
            if (!creatingInsulation && (_insulationThickness != 0))
            {
                elements.AddRange(CreateInsulation());
            }

            return elements;
        }
    }
}
