using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
    {
    /// <summary>
    /// Creates an elliptical elbow object.
    /// </summary>
    public class Elliptical : EquipmentGeometry
        {
        public double radiusX;
        public double radiusY;
        public double radiusZ;
        /// <summary>
        /// Held in radians; the Angle constructors convert, so code assigning this public field
        /// directly must use radians too.
        /// </summary>
        public double angle;

        /// <summary>
        /// Creates an elliptical elbow object.
        /// </summary>
        /// <param name="radius">ellipse radius</param>
        public Elliptical (double radius)
            :
            this (radius, Angle.FromDegrees (360))
            {
            }

        /// <summary>
        /// Creates an elliptical elbow object.
        /// </summary>
        /// <param name="radius">ellipse radius</param>
        /// <param name="angle">arc angle</param>
        public Elliptical (double radius, Angle angle)
            :
            this (radius, radius, radius, angle)
            {
            }

        /// <summary>
        /// Creates an elliptical elbow object.
        /// </summary>
        /// <param name="radiusX">x radius</param>
        /// <param name="radiusY">y radius</param>
        /// <param name="radiusZ">z radius</param>
        /// <param name="angle">arc angle</param>
        public Elliptical (double radiusX, double radiusY, double radiusZ, Angle angle)
            :
            this (radiusX, radiusY, radiusZ, angle, new DPoint3d ())
            {
            }

        /// <summary>
        /// Creates an elliptical elbow object.
        /// </summary>
        /// <param name="radiusX">x radius</param>
        /// <param name="radiusY">y radius</param>
        /// <param name="radiusZ">z radius</param>
        /// <param name="angle">arc angle</param>
        /// <param name="location">location point</param>
        public Elliptical (double radiusX, double radiusY, double radiusZ, Angle angle, DPoint3d location)
            :
            this (radiusX, radiusY, radiusZ, angle, location, DVector3d.UnitX)
            {
            }

        /// <summary>
        /// Creates an elliptical elbow object.
        /// </summary>
        /// <param name="radiusX">x radius</param>
        /// <param name="radiusY">y radius</param>
        /// <param name="radiusZ">z radius</param>
        /// <param name="angle">arc angle</param>
        /// <param name="location">location point</param>
        /// <param name="direction">assembly direction</param>
        public Elliptical (double radiusX, double radiusY, double radiusZ, Angle angle, DPoint3d location, DVector3d direction)
            {
            // The single-radius constructors give equal x, y and z radii and a 360 degree sweep,
            // about 6.283 radians once stored.
            bmApp = new BMApplication ();

            this.radiusX = radiusX;
            this.radiusY = radiusY;
            this.radiusZ = radiusZ;
            this.angle = angle.Radians;

            this.location = location;
            this.direction = direction;
            }

        public override List<Bentley.Building.Mechanical.Components.ElementHolder> Create3DElements ()
            {
            List<Bentley.Building.Mechanical.Components.ElementHolder> elemList = new List<Bentley.Building.Mechanical.Components.ElementHolder> ();

            // A radius or sweep of 0.0001 or less gives an empty list with no translation. A
            // negative angle does too.
            if (radiusX <= 0.0001 || radiusY <= 0.0001 || angle <= 0.0001)
                return elemList;

            try
                {
                // InitIdentity must run before the matrix is passed on, so that the element is
                // created without rotation.
                Bentley.Geometry.DMatrix3d rotation = new Bentley.Geometry.DMatrix3d ();
                rotation.InitIdentity ();

                ElementHolder ellipticalElbowElem = bmApp.CreateEllipticalElement (Geometry.DPoint3d.Zero, radiusX, radiusY, rotation, 1, angle);

                elemList.Add (ellipticalElbowElem);
                }
            catch (Exception)
                {
                throw;
                }

            // Built at the origin, then placed by direction and location.
            return bmApp.TranslateElement (elemList, direction, this.location);
            }
        }
    }
