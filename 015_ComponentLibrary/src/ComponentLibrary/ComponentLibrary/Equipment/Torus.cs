/*
 * Builds a torus segment as a radius bend, optionally cut by a tilted box. The constructors store
 * the radii and angles in radians and set the orientation vectors. The short overloads chain down
 * to the one taking a direction, then overwrite direction with X and orientation with Z.
 * Create3DElements sweeps a curved square profile through the angle. If the trim angle is
 * positive, it adds a box body set as a cutting tool. The element is then placed with a matrix
 * made from direction and orientation and moved to location.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// A utility class for creating a Torus
    /// </summary> 
    public class Torus : EquipmentGeometry
    {
        /// <summary>
        /// primaryRadius is the sweep radius. secondaryRadius is the tube radius, doubled to give
        /// the profile width. angle and trimAngle are stored in radians.
        /// </summary>
        protected double primaryRadius;
        protected double secondaryRadius;
        protected double angle;
        /// <summary>
        /// Only the seven-argument constructor sets this. Otherwise it stays 0 and no trim is made.
        /// </summary>
        protected double trimAngle;
        protected DVector3d orientation;

        /// <summary>
        /// Overloads without an angle pass Angle.Zero along the chain, so the sweep angle stays 0
        /// unless one is given.
        /// </summary>
        public Torus(double radius)
            : this(radius, radius)
        {
            direction = DVector3d.FromXYZ(1, 0, 0);
            orientation = DVector3d.FromXYZ(0, 0, 1);
        }

        public Torus(double primaryRadius, double secondaryRadius)
            : this(primaryRadius, secondaryRadius, DPoint3d.Zero)
        {
            direction = DVector3d.FromXYZ(1, 0, 0);
            orientation = DVector3d.FromXYZ(0, 0, 1);
        }

        public Torus(double primaryRadius, double secondaryRadius, DPoint3d location)
            : this(primaryRadius, secondaryRadius, Angle.Zero, location)
        {
            direction = DVector3d.FromXYZ(1, 0, 0);
            orientation = DVector3d.FromXYZ(0, 0, 1);
        }

        public Torus(double primaryRadius, double secondaryRadius, Angle angle)
            : this(primaryRadius, secondaryRadius, angle, DPoint3d.Zero)
        {
            direction = DVector3d.FromXYZ(1, 0, 0);
            orientation = DVector3d.FromXYZ(0, 0, 1);
        }

        /// <summary>
        /// The chained constructor receives UnitY, but this body replaces it with the X axis.
        /// </summary>
        public Torus(double primaryRadius, double secondaryRadius, Angle angle, DPoint3d location)
            : this(primaryRadius, secondaryRadius, angle, location, DVector3d.UnitY)
        {
            direction = DVector3d.FromXYZ(1, 0, 0);
            orientation = DVector3d.FromXYZ(0, 0, 1);
        }

        public Torus(double primaryRadius, double secondaryRadius, Angle angle,
                    DPoint3d location, DVector3d direction)
        {
            bmApp = new BMApplication();
            this.primaryRadius = primaryRadius;
            this.secondaryRadius = secondaryRadius;
            this.angle = angle.Radians;
            this.location = location;
            this.direction = direction;
            this.orientation = DVector3d.FromXYZ(0, 0, 1);
        }

        public Torus(double primaryRadius, double secondaryRadius, Angle angle, DPoint3d location,
                    DVector3d direction, DVector3d orientation)
        {
            bmApp = new BMApplication();
            this.primaryRadius = primaryRadius;
            this.secondaryRadius = secondaryRadius;
            this.angle = angle.Radians;
            this.location = location;
            this.direction = direction;
            this.orientation = orientation;
        }

        public Torus(double primaryRadius, double secondaryRadius, Angle angle, Angle trimAngle, DPoint3d location, DVector3d direction, DVector3d orientation)
        {
            bmApp = new BMApplication();
            this.primaryRadius = primaryRadius;
            this.secondaryRadius = secondaryRadius;
            this.angle = angle.Radians;
            this.trimAngle = trimAngle.Radians;
            this.location = location;
            this.direction = direction;
            this.orientation = orientation;

        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            DMatrix3d directionMatrix = DMatrix3d.Zero;
            try
            {
                BMechEndData endData = new BMechEndData();
                BMGatheredElement element = bmApp.CreateGatheredElement();
                // With secondaryRadius 3, the profile is a 6 by 6 square with curved corners.
                endData.Width = secondaryRadius * 2;
                endData.Depth = endData.Width;
                endData.Shape = BMdEndShape.RectWithCurves;
                DPoint3d bendPosition = DPoint3d.FromXYZ(0, -1, 0);
                element.Cursor.Initialize();
                element.Cursor.Location = DPoint3d.FromXYZ(0, 0, 0);

                // The columns are direction, direction × orientation and orientation.
                DVector3d Y = direction.CrossProduct(ref orientation);
                directionMatrix.InitColumns(ref direction, ref Y, ref orientation);
                // The sweep angle is converted back to degrees for the bend call.
                element.AddRadiusBend(endData, primaryRadius, Angle.RadiansToDegrees(angle),
                                        bendPosition, BMdComponentType.ChannelBend, BMdGraphicsType.NormalElement);
                element.SaveBodySet(element.Cursor.Location);
                if (trimAngle > 0.0)
                {
                    // Temporary bounding lengths which were determined by trial and error.
                    double bndlx = secondaryRadius * 5.0;
                    // With secondaryRadius 10 and a 30° trim, the box is 50 by 50 and 50·sin 30° =
                    // 25 long.
                    double bndly = bndlx;
                    double bndlz = bndlx * Math.Sin(trimAngle);
                    BMechEndData box = new BMechEndData();
                    box.Width = bndlx;
                    box.Depth = bndly;
                    box.Shape = BMdEndShape.Rect;
                    // The cursor is shifted by the tube radius along X and pitched by the negative
                    // trim angle before the box is added, so the box is tilted.
                    element.Cursor.Location = DPoint3d.FromXYZ(element.Cursor.Location.X + secondaryRadius, element.Cursor.Location.Y, element.Cursor.Location.Z);
                    element.Cursor.Rotate(Bentley.Building.Mechanical.Components.BMdCursorDirection.Pitch, -trimAngle);

                    element.AddSolid(box, box, DPoint3d.Zero, BMdGraphicsType.NormalElement, Bentley.Building.Mechanical.Components.BMdComponentType.MechanicalEquipment, bndlz);
                    element.SaveBodySet(element.Cursor.Location);
                    // Subset which lies somewhere inside the trim box.
                    DPoint3d keeppnt = DPoint3d.FromXYZ(secondaryRadius, -secondaryRadius, secondaryRadius);
                    element.SetCuttingToolSubsetKeepPoint(keeppnt);
                    // The trim box is saved as a cutting-tool set after its keep point is set,
                    // then applied when Create runs.
                    element.SaveCuttingToolSet(element.Cursor.Location);
                }
                ElementHolder ele = element.Create();
                // A null result is left out, so the returned list may be empty.
                if (ele != null)
                {
                    elements.Add(ele);
                }
                element = null;
            }
            catch (Exception)
            {
                throw;
            }

            return bmApp.TranslateElement(elements, directionMatrix, location);
        }

    }
}
