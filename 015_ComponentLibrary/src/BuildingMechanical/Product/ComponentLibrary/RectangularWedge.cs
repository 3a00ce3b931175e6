/*
 * Builds a wedge-shaped solid of insulation type, with a rectangular base of length by width and a
 * sloped top. Its tall end, of height, is at X = 0, and its low end, of heightLow, is at X =
 * -length. The low height starts at three quarters of height; SetWedgeTo45 or SetWedgeTo90 can
 * change it, but only before Create3DElements. Create3DElements returns the two side faces and the
 * body between them, turned by rotMatrix about the origin and placed by direction and location.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    using System;
    using System.Collections.Generic;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Geometry;

    /// <summary>
    /// create a rectangular wedge geometry
    /// </summary>
    public class  RectangularWedge : HvacBaseGeometry
    {   
        private double   width;
        private double   height;
        private double   length;
        /// <summary>
        /// End height at X = -length; for example, a height of 8 gives 6 at construction.
        /// </summary>
        private double   heightLow;
        private DVector3d offsetVec;
        private DMatrix3d rotMatrix;

        public RectangularWedge(double width, double height, double length, DVector3d offsetVec, DPoint3d location, DVector3d direction, DMatrix3d rotMatrix)
        {
            this.width = width;
            this.height = height;
            this.length = length;
            this.offsetVec = offsetVec;
            _location = location;
            _direction = direction;
            this.rotMatrix = rotMatrix;
            heightLow = height * 0.75;
        }

        /// <summary>
        /// set the wedge to 45
        /// </summary>
        public void SetWedgeTo45()
        {
            // Lowers the far end by length so the top drops one unit per unit of run. For example,
            // height 10 and length 4 give 6. When length is at least height the current value is
            // kept, because the drop would reach zero or below.
            if (length < height)
            {
                heightLow = height - length;
            }
        }

        /// <summary>
        /// Makes both ends equally high, so the top is level and the wedge becomes a plain box.
        /// </summary>
        public void SetWedgeTo90()
        {
            heightLow = height;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> symbolElements = new List<ElementHolder>();
            // Any dimension at or below 0.0001 returns an empty list without building anything.
            if ((width <= 0.0001) || (height <= 0.0001) ||
     (length <= 0.0001))
            {
                return symbolElements;
            }

            try
            {
                DPoint3d temp = DPoint3d.Zero;
                BMGatheredElement gatheredElement = _bmApp.CreateGatheredElement();
                // Both faces run (0,0) → (-length,0) → (-length,heightLow) → (0,height) in X and
                // Z; the bottom set lies at Y = 0 and the top set at Y = width.
                DPoint3d[] ptsBottom = new DPoint3d[4];
                DPoint3d[] ptsTop = new DPoint3d[4];
                ptsBottom[0] = DPoint3d.Zero;
                ptsBottom[1] = DPoint3d.FromXYZ(-length, 0, 0);
                ptsBottom[2] = DPoint3d.FromXYZ(-length, 0, heightLow);
                ptsBottom[3] = DPoint3d.FromXYZ(0, 0, height);
                ptsTop[0] = DPoint3d.FromXYZ(0, width, 0);
                ptsTop[1] = DPoint3d.FromXYZ(-length, width, 0);
                ptsTop[2] = DPoint3d.FromXYZ(-length, width, heightLow);
                ptsTop[3] = DPoint3d.FromXYZ(0, width, height);

                ElementHolder ret = _bmApp.CreateShapeElement(ptsTop, -1);
                ElementHolder ret1 = _bmApp.CreateShapeElement(ptsBottom, -1);
                gatheredElement.Cursor.Initialize();
                // Joins the two faces in matching point order to form the sides, top and bottom of
                // the wedge.
                gatheredElement.AddSurface(ptsBottom, ptsTop, BMdGraphicsType.cGraphics_Intermediate, BMdComponentType.cCType_Insulation);
                symbolElements.Add(ret);
                symbolElements.Add(ret1);
                symbolElements.Add(gatheredElement.Create());
                // Orients all three elements about the origin by rotMatrix before the final
                // placement. If anything throws, the elements added so far are still placed and
                // returned.
                _bmApp.TranslateElement(symbolElements, rotMatrix, DPoint3d.Zero);
            }
            catch (Exception)
            {
            }
            return _bmApp.TranslateElement(symbolElements, _direction, _location);
        }
    }
}
