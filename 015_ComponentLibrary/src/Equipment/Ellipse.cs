using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
    {
    /// <summary>
    /// Creates an ellipse equipment object.
    /// </summary>
    public class Ellipse : EquipmentGeometry
        {
        /// <summary>
        /// Radii along local x and y; Create3DElements returns an empty list unless both exceed
        /// 0.0001.
        /// </summary>
        protected double radiusX;
        protected double radiusY;

        /// <summary>
        /// Creates an ellipse equipment object.
        /// </summary>
        /// <param name="radius">ellipse radius</param>
        public Ellipse (double radius)
            :
            this (radius, radius)
            {
            }

        /// <summary>
        /// Creates an ellipse equipment object.
        /// </summary>
        /// <param name="radiusX">x radius</param>
        /// <param name="radiusY">y radius</param>
        public Ellipse (double radiusX, double radiusY)
            :
            this (radiusX, radiusY, new DPoint3d ())
            {
            }

        /// <summary>
        /// Creates an ellipse equipment object.
        /// </summary>
        /// <param name="radiusX">x radius</param>
        /// <param name="radiusY">y radius</param>
        /// <param name="location">location point</param>
        public Ellipse (double radiusX, double radiusY, DPoint3d location)
            :
            this (radiusX, radiusY, location, DVector3d.UnitX)
            {
            }

        /// <summary>
        /// Creates an ellipse equipment object.
        /// </summary>
        /// <param name="radiusX">x radius</param>
        /// <param name="radiusY">y radius</param>
        /// <param name="location">location point</param>
        /// <param name="direction">assembly direction</param>
        public Ellipse (double radiusX, double radiusY, DPoint3d location, DVector3d direction)
            {
            bmApp = new BMApplication ();

            this.radiusX = radiusX;
            this.radiusY = radiusY;

            this.location = location;
            this.direction = direction;
            }

        public override List<Bentley.Building.Mechanical.Components.ElementHolder> Create3DElements ()
            {
            List<Bentley.Building.Mechanical.Components.ElementHolder> elemList = new List<Bentley.Building.Mechanical.Components.ElementHolder> ();

            // Degenerate radii give an empty list, and no translation is done.
            if (radiusX <= 0.0001 || radiusY <= 0.0001)
                return elemList;

            try
                {
                // Starts as the identity, but InitRows overwrites every entry.
                Bentley.Geometry.DMatrix3d rotation = Geometry.DMatrix3d.Identity;
                // The three rows are a cyclic permutation of the unit axes with determinant +1.
                // The matrix only reorders axes, with no scaling or mirroring.
                Bentley.Geometry.DVector3d X = new Geometry.DVector3d ();
                X.x = 0;
                X.y = 0;
                X.z = 1;
                Bentley.Geometry.DVector3d Y = new Geometry.DVector3d ();
                Y.x = 1;
                Y.y = 0;
                Y.z = 0;
                Bentley.Geometry.DVector3d Z = new Geometry.DVector3d ();
                Z.x = 0;
                Z.y = 1;
                Z.z = 0;
                rotation.InitRows (ref X, ref Y, ref Z);

                ElementHolder eccentricElem = bmApp.CreateEllipseElement (Bentley.Geometry.DPoint3d.Zero, radiusX, radiusY, rotation, -1);

                elemList.Add (eccentricElem);
                }
            catch (Exception)
                {
                throw;
                }

            // The ellipse is built at the origin, then placed by direction and location.
            return bmApp.TranslateElement (elemList, direction, this.location);
            }
        }
    }
