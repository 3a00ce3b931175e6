/*
 * Models a rectangular flat-panel access door as an HVAC component. Setup re-reads the duct and
 * door sizes from the EC object. ValidateProperties replaces non-positive sizes with 1 and clamps
 * the center offset, writing corrected values back. The one rectangular port is placed at the
 * origin, facing -Y. Create3DElements calls Setup first, traces a mainwidth by mainheight
 * rectangle, projects it by the door thickness into one solid, and then adds the end-prep
 * elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bentley.MicroStation;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class RectangularFlatPanelAccessDoor : HvacComponent
    {
        bool _initialized;

        /// <summary>
        /// Working copies of the EC properties. They are refreshed on every Setup call and may be
        /// corrected by ValidateProperties.
        /// </summary>
        double ductheight;
        double ductwidth;
        double mainheight;
        double mainwidth;
        double doorthickness;
        double widthoffset;
        double centeroffset;
        /// <summary>
        /// Set only by ValidateProperties to half of the duct height or width. It fixes where the
        /// door face lies along Y.
        /// </summary>
        double mainPortOffset;

        protected RectangularGasPort mainPort;

        /// <summary>
        /// Creates the single port with a fixed plain end preparation as the first entry of _ports.
        /// Setup reads that entry back as index 0.
        /// </summary>
        public RectangularFlatPanelAccessDoor()
        {
            _discipline = 0;        // duct only
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;
            _ports.Add(this.mainPort);
        }

        /// <summary>
        /// Runs after the fields are loaded. Non-positive sizes become 1 and are stored back so the
        /// EC object agrees with the built geometry.
        /// </summary>
        public void ValidateProperties()
        {
            Double maxOffset = 0;

            if (doorthickness <= 0)
            {
                doorthickness = 1;
                _bmECObject.SetDoubleValue("LENGTH", doorthickness);
            }

            if (ductheight <= 0)
            {
                ductheight = 1;
                _bmECObject.SetDoubleValue("DUCT_HEIGHT", ductheight);
            }

            if (ductwidth <= 0)
            {
                ductwidth = 1;
                _bmECObject.SetDoubleValue("DUCT_WIDTH", ductwidth);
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

            // WIDTH_OFFSET exactly 0 limits the offset by the duct width and places the door half
            // the duct height out. Any other value swaps those two duct sizes.
            if (0.0 == widthoffset)
            {
                maxOffset = (ductwidth / 2.0) - (mainheight / 2.0);
                mainPortOffset = ductheight / 2.0;
            }
            else
            {
                maxOffset = (ductheight / 2.0) - (mainheight / 2.0);
                mainPortOffset = ductwidth / 2.0;
            }

            // If the door is taller than the duct, the limit would be negative. Flooring it at 0
            // pins the center offset to 0.
            if (maxOffset < 0)
                maxOffset = 0;

            // Example: duct height 20, main height 12 and a non-zero WIDTH_OFFSET give a limit of
            // 4. An offset of -6 is raised to -4 and written back as CENTER_OFFSET.
            if (centeroffset < -maxOffset)
            {
                centeroffset = -maxOffset;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centeroffset);
            }
            else if (centeroffset > maxOffset)
            {
                centeroffset = maxOffset;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centeroffset);
            }
        }

        /// <summary>
        /// Calls base.Setup, loads and validates the properties, then sizes the port. The null
        /// check covers an entry 0 that is not a RectangularGasPort.
        /// </summary>
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();


            this.mainPort = _ports[0] as RectangularGasPort;
            this.ductheight = this._bmECObject.GetDoubleValue("DUCT_HEIGHT");
            this.ductwidth = this._bmECObject.GetDoubleValue("DUCT_WIDTH");
            this.mainheight = this._bmECObject.GetDoubleValue("MAIN_HEIGHT");
            this.mainwidth = this._bmECObject.GetDoubleValue("MAIN_WIDTH");
            this.doorthickness = this._bmECObject.GetDoubleValue("LENGTH");
            this.widthoffset = this._bmECObject.GetDoubleValue("WIDTH_OFFSET");
            this.centeroffset = this._bmECObject.GetDoubleValue("CENTER_OFFSET");

            ValidateProperties();

            // The port faces -Y, the same direction the door body is projected in, with its up
            // vector along +Z.
            DVector3d pointingUp = DVector3d.FromXYZ(0, 0, 1);

            if (this.mainPort != null)
            {
                this.mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);                
                this.mainPort.Orientation = pointingUp;
                this.mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                this.mainPort.Width = mainwidth;
                this.mainPort.Height = mainheight;
                this.mainPort.isFixedEndprep = true;
            }

            // Every Setup call, including the one made by Create3DElements, appends one more
            // placement point on the main port.
            PlacementPoint pp = new PlacementPoint(this.mainPort);
            pp.IsPort = true;
            _placementPoints.Add(pp);
        }

        /// <summary>
        /// Calls Setup before building the geometry, so every dimension below has already been
        /// validated.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0;
            List<ElementHolder> holders = new List<ElementHolder>();
            ElementHolder[] elms = new ElementHolder[4];

            Setup();

            DPoint3d[] pts = new DPoint3d[4];

            // The outline sits at y = mainPortOffset + doorthickness and is then projected
            // doorthickness along -Y.
            double mainLocation = this.mainPortOffset + this.doorthickness;

            // The rectangle is centered on x = 0 and shifted in Z by the center offset. Example:
            // width 16, height 8 and offset 2 give corners at x = ±8, z = 6 and z = -2.
            pts[0] = DPoint3d.FromXYZ(-(this.mainwidth / 2), mainLocation, (this.mainheight / 2) + this.centeroffset);
            pts[1] = DPoint3d.FromXYZ((this.mainwidth / 2), mainLocation, (this.mainheight / 2) + this.centeroffset);
            pts[2] = DPoint3d.FromXYZ((this.mainwidth / 2), mainLocation, -(this.mainheight / 2) + this.centeroffset);
            pts[3] = DPoint3d.FromXYZ(-(this.mainwidth / 2), mainLocation, -(this.mainheight / 2) + this.centeroffset);

            // The four edges go around the rectangle in order, closing back at pts[0], so the
            // complex shape is a closed loop.
            elms[0] = this._app.CreateLineElement(pts[0], pts[1]);
            elms[1] = this._app.CreateLineElement(pts[1], pts[2]);
            elms[2] = this._app.CreateLineElement(pts[2], pts[3]);
            elms[3] = this._app.CreateLineElement(pts[3], pts[0]);

            ElementHolder complexHolder = this._app.CreateComplexShapeElement(elms, 0);

            BMGatheredElement part1 = this._app.CreateGatheredElement();

            part1.isHVAC = true;
            // The outline is extruded by doorthickness along -Y as mass parts with pattern
            // graphics.
            part1.AddProjectedSurfaceWithFaceRemoval(complexHolder, null, BMdGraphicsType.Pattern, BMdComponentType.MassParts, this.doorthickness, DPoint3d.FromXYZ(0, -1, 0));

            holders.Add(part1.Create());

            CalculateOutsideSurfaceArea(part1.SurfaceArea);            

            // At this point holders contains only the door body, so symbology is set before the
            // end-prep elements are added.
            SetTypeAndSymbology(ref holders, BMdGraphicsType.Pattern);

            holders.AddRange(CreateHvacEndPreps());

            return holders;
        }
    }
}
