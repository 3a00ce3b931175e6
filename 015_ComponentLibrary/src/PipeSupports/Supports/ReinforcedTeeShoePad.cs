/*
 * Builds a tee shoe under the pipe from a horizontal base plate, a vertical plate and a stiffener
 * profile extruded with ExtrusionSolid. Setup reads the plate sizes and turns
 * VERTICAL_PLATE_HEIGHT from a total height into the height above the base plate. It also
 * precomputes two z offsets that lift the stiffener's upper corners onto the pipe circle.
 * Create3DElements uses those fields to place the parts, the origin point string, the support
 * point and the support length; exceptions leave the elements built so far.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
    {
    public class ReinforcedTeeShoePad : Supports
        {
        protected double BasePlateLength;
        protected double BasePlateWidth;
        protected double VerticalPlateHeight;
        protected double PlateThickness;

        /// <summary>
        /// Two heights, measured from the top of the base plate, of profile corners at 0.7 × half
        /// and 0.7 × a quarter of the base width; filled by Setup.
        /// </summary>
        protected double[] ZPosForExtrusion;

        public ReinforcedTeeShoePad()
            {
            _app = new BMApplication();
            }

        /// <summary>
        /// Create3DElements implementation
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> elements = new List<ElementHolder>();

            try
                {
                Setup();

                _app.CreateGatheredElement ();

                // Set the Support Point.
                DPoint3d loc = DPoint3d.Zero;               
                DVector3d dir = DVector3d.Zero;

                // Support point at the bottom of the pipe.
                loc = DPoint3d.FromXYZ (0, 0, -pipeDiameter * 0.5);
                SetSupportPoint (loc);

                // The base plate location is half a plate thickness below the vertical plate: with
                // diameter 100, height 50 after Setup and thickness 10, its z is -105.
                loc = DPoint3d.FromXYZ (-BasePlateLength / 2, 0, -(pipeDiameter * 0.5 + VerticalPlateHeight + PlateThickness / 2));
                dir = DVector3d.FromXYZ (1, 0, 0);
                DVector3d yDir = DVector3d.Zero;
                yDir = DVector3d.FromXYZ (0, 1, 0);
                Plate[] p = new Plate[2];
                p[0] = new Plate (BasePlateLength, BasePlateWidth, PlateThickness, 0, loc, dir);
                elements.AddRange (p[0].Create3DElements());

                dir = DVector3d.FromXYZ (1, 0, 0);
                DVector3d zDir = DVector3d.FromXYZ (0, 0, 1);
                // The vertical plate location is midway between the pipe bottom and the base
                // plate: -(100 + 50)/2 = -75.
                loc = DPoint3d.FromXYZ (-BasePlateLength / 2, 0, -(pipeDiameter + VerticalPlateHeight) / 2);
                p[1] = new Plate (BasePlateLength, PlateThickness, VerticalPlateHeight, 0, loc, dir);
                elements.AddRange (p[1].Create3DElements());

                // Create a 3d extrusion between the corners
                DPoint3d[] pts = new DPoint3d[8];
                // The eight-point profile lies in the plane x = -PlateThickness/2, is symmetric in
                // y and uses 70 percent of the base width. With the numbers above, its bottom edge
                // is at z = -100 and y = ±35. The corners at y = ±35 and ±17.5 reach z = -35.71
                // and -46.84, which lie on the pipe circle of radius 50, and the middle edge sits
                // at z = -50.
                pts[0] = DPoint3d.FromXYZ (-PlateThickness / 2, -BasePlateWidth / 2 * 0.7, -(pipeDiameter * .5 + VerticalPlateHeight));
                pts[1] = DPoint3d.FromXYZ (pts[0].x, pts[0].y + BasePlateWidth * 0.7, pts[0].z);
                pts[2] = DPoint3d.FromXYZ (pts[1].x, pts[1].y, pts[1].z + ZPosForExtrusion[0]);
                pts[3] = DPoint3d.FromXYZ (pts[2].x, pts[2].y - BasePlateWidth * 0.25 * 0.7, pts[1].z + ZPosForExtrusion[1]);
                pts[4] = DPoint3d.FromXYZ (pts[3].x, pts[3].y, pts[1].z + VerticalPlateHeight);
                pts[5] = DPoint3d.FromXYZ (pts[4].x, pts[4].y - BasePlateWidth * 0.5 * 0.7, pts[4].z);
                pts[6] = DPoint3d.FromXYZ (pts[5].x, pts[5].y, pts[1].z + ZPosForExtrusion[1]);
                pts[7] = DPoint3d.FromXYZ (pts[6].x, pts[6].y - BasePlateWidth * 0.25 * 0.7, pts[1].z + ZPosForExtrusion[0]);

                dir = DVector3d.FromXYZ (1, 0, 0);
                // Extruded by PlateThickness along x from -PlateThickness/2, so the stiffener
                // straddles x = 0; rotation angle is 0.
                ExtrusionSolid Sur1 = new ExtrusionSolid (pts, PlateThickness, dir, dir, 0);
                elements.AddRange (Sur1.Create3DElements());

                loc = DPoint3d.FromXYZ (0, 0, 0);
                ElementHolder pointString = this._app.CreatePointStringElement (	loc,
                                                                                DVector3d.FromXYZ (-1, 0, 0),
                                                                                DVector3d.FromXYZ (0, 0, 1));
                elements.Add (pointString);

                // Radius plus the full plate height: 50 + 50 + 10 = 110.
                supportLength = pipeDiameter * 0.5 + VerticalPlateHeight + PlateThickness;
                SetSupportLength (supportLength);

                SetTypeAndSymbology (ref elements);
                }
            catch (System.Exception)
                {
                return elements;
                }

            return elements;
            }

        /// <summary>
        /// Fills Properties associated with this support from the component
        /// </summary>
        public override void Setup()
            {
            try
                {
                if (!SetPipeDiameter())
                    return;
                BasePlateLength = _bmECObject.Instance.GetPropertyValue ("TEESHOE_LENGTH").DoubleValue;
                BasePlateWidth = _bmECObject.Instance.GetPropertyValue ("FLANGE_WIDTH").DoubleValue;
                VerticalPlateHeight = _bmECObject.Instance.GetPropertyValue ("VERTICAL_PLATE_HEIGHT").DoubleValue;
                PlateThickness = _bmECObject.Instance.GetPropertyValue ("PLATE_THICKNESS").DoubleValue;
                // After this step VerticalPlateHeight excludes the base plate: a total of 60 with
                // thickness 10 leaves 50.
                VerticalPlateHeight -= PlateThickness; //Because total plate height. We need to subtract base plate from total height  

                ZPosForExtrusion = new double[2];
                // Each offset is VerticalPlateHeight + R - √(R² - w²), the rise from the base
                // plate top to the pipe circle at half-width w. With R = 50, w = 35 gives 50 + 50
                // - 35.71 = 64.29 and w = 17.5 gives 53.16. Math.Max clamps the root at zero when
                // w exceeds R, giving VerticalPlateHeight + R.
                ZPosForExtrusion[0] = VerticalPlateHeight + (pipeDiameter * .5) - Math.Sqrt(Math.Max(0.0, Math.Pow(pipeDiameter * .5, 2) - Math.Pow(((BasePlateWidth / 2) * .7), 2)));
                ZPosForExtrusion[1] = VerticalPlateHeight + (pipeDiameter * .5) - Math.Sqrt(Math.Max(0.0, Math.Pow(pipeDiameter * .5, 2) - Math.Pow(((BasePlateWidth * .25) * .7), 2)));
                }
            catch (System.Exception)
                {
                }
            }
        }
    }
