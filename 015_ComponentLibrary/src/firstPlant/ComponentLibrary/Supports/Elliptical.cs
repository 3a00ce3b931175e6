/*
 * Builds a partial or full elliptical element for a pipe support. The sweep angle is stored in
 * radians, and placement defaults to the origin and unit X. Create3DElements draws the shape at
 * the origin with an identity matrix, then places it through TranslateElement using direction and
 * location.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class Elliptical: PipeSupportGeometry
    {
        public double radiusX;
        public double radiusY;
        public double radiusZ;
        public double angle;

        /// <summary>
        /// Defaulting to 360 degrees gives a full sweep, with all three radii equal to the one
        /// given.
        /// </summary>
        public Elliptical(double radius):this(radius, Angle.FromDegrees(360))
        {

        }
        public Elliptical(double radius, Angle angle):this(radius, radius, radius, angle)
        {

        }
        public Elliptical(double radiusX, double radiusY, double radiusZ, Angle angle) : this(radiusX, radiusY, radiusZ, angle, DPoint3d.Zero) { }
        public Elliptical(double radiusX, double radiusY, double radiusZ, Angle angle, DPoint3d location) : this(radiusX, radiusY, radiusZ, angle, location, DVector3d.UnitX) { }
        public Elliptical(double radiusX, double radiusY, double radiusZ, Angle angle, DPoint3d location, DVector3d direction)
        {
            bmApp = new BMApplication();
            this.radiusX = radiusX;
            this.radiusY = radiusY;
            this.radiusZ = radiusZ;
            // Stored in radians: for example, Angle.FromDegrees(90) becomes about 1.5708, and that
            // value is what CreateEllipticalElement receives.
            this.angle = angle.Radians;
            this.location = location;
            this.direction = direction;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> bodyCollection = new List<ElementHolder>();
            try
            {
                DMatrix3d matrix = new DMatrix3d();
                matrix.InitIdentity();

                // The shape is drawn at the origin with identity orientation, and all placement
                // happens in the TranslateElement call below. An exception here leaves an empty
                // list to translate.
                ElementHolder ellipse = bmApp.CreateEllipticalElement(DPoint3d.Zero, radiusX, radiusY,matrix, 1, angle);
                bodyCollection.Add(ellipse);
            }
            catch (Exception err)
            {
            }
            return bmApp.TranslateElement(bodyCollection, direction, location);
        }

        

    }
}
