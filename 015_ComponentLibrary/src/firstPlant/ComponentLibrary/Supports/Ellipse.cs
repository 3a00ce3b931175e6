/*
 * Builds an ellipse element for a pipe support. The constructors store the two radii and the
 * placement, which defaults to the origin and unit X. Create3DElements draws the ellipse at the
 * origin and then moves the result through TranslateElement using the stored direction and
 * location.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class Ellipse:PipeSupportGeometry
    {
        protected double radiusX;
        protected double radiusY;
        /// <summary>
        /// A single radius sets both radii equal, so the result is a circle.
        /// </summary>
        public Ellipse(double radius) : this(radius, radius) { }
        public Ellipse(double radiusX, double radiusY) : this(radiusX, radiusY, DPoint3d.Zero) { }
        public Ellipse(double radiusX, double radiusY, DPoint3d location) : this(radiusX, radiusY, location, DVector3d.UnitX) { }
        public Ellipse(double radiusX, double radiusY, DPoint3d location, DVector3d direction)
        {
            bmApp = new BMApplication();
            this.radiusX = radiusX;
            this.radiusY = radiusY;
            this.location = location;
            this.direction = direction;
        }
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> bodyCollection = new List<ElementHolder>();
            try
            {
                DMatrix3d matrix3D = DMatrix3d.Identity;
                DVector3d ppat = new DVector3d();
                DVector3d pdir = new DVector3d();
                DVector3d psem = new DVector3d();
                // The rows become Z, X and Y in that order. This gives a fixed orientation that
                // ignores direction; direction only takes effect in the final TranslateElement
                // call.
                ppat.x = 0;
                ppat.y = 0;
                ppat.z = 1;
                pdir.x = 1;
                pdir.y = 0;
                pdir.z = 0;
                psem.x = 0;
                psem.y = 1;
                psem.z = 0;
                matrix3D.InitRows(ref ppat, ref pdir, ref psem);
                ElementHolder ellipse = bmApp.CreateEllipseElement(DPoint3d.Zero, radiusX, radiusY, matrix3D, -1);
                bodyCollection.Add(ellipse);
            }
            catch (Exception err)
            {
            }
            // If the ellipse call throws, the list stays empty and an empty list is passed to
            // TranslateElement.
            return bmApp.TranslateElement(bodyCollection, direction, location);
        }
    }
}
