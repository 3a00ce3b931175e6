/*
 * Builds a round-profile channel bend, runs the same steps as the horizontal bend class, and tags
 * the result as a channel bend. The constructor only stores arguments, converting the angle to
 * radians. Create3DElements adds one radius bend around the origin and saves it as a body set. It
 * creates the element and maps it through a frame made from direction and orientation before
 * moving it to location.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// A utility class for creating a channel bend
    /// </summary> 
    public class ChannelBendInside : EquipmentGeometry
    {
        /// <summary>
        /// primaryRadius sets the bend radius. secondaryRadius becomes the profile width unchanged
        /// and depth the profile depth. angle is held in radians.
        /// </summary>
        protected double primaryRadius;
        protected double secondaryRadius;
        protected double depth;
        protected double angle;
        /// <summary>
        /// The components of axis are reused as the bend-position point passed to AddRadiusBend.
        /// </summary>
        protected DVector3d axis;
        protected DVector3d orientation;


        public ChannelBendInside(double primaryRadius, double secondaryRadius,
                    double depth, Angle angle, DVector3d axis, DPoint3d location,
                    DVector3d direction, DVector3d orientation)
        {
            bmApp = new BMApplication();
            this.primaryRadius = primaryRadius;
            this.secondaryRadius = secondaryRadius;
            this.depth = depth;
            this.angle = angle.Radians;
            this.axis = axis;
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

                endData.Width = secondaryRadius;
                endData.Depth = depth;
                endData.Shape = BMdEndShape.Cylndrl;
                DPoint3d bendPosition = DPoint3d.FromXYZ(axis.x, axis.y, axis.z);

                element.Cursor.Initialize();
                element.Cursor.Location = DPoint3d.FromXYZ(0, 0, 0);

                // Columns are direction, orientation × direction and orientation. They are
                // orthonormal only when the two inputs are perpendicular unit vectors. If the
                // inputs are parallel, the middle column is zero.
                DVector3d Y = orientation.CrossProduct(ref direction);
                directionMatrix.InitColumns(ref direction, ref Y, ref orientation);

                // The radian angle is turned back into degrees here. For example, π/4 is passed as
                // 45.
                element.AddRadiusBend(endData, primaryRadius, Angle.RadiansToDegrees(angle),
                                        bendPosition, BMdComponentType.ChannelBend, BMdGraphicsType.NormalElement);

                element.SaveBodySet(element.Cursor.Location);
                elements.Add(element.Create());
                element = null;
            }
            catch (Exception)
            {
                throw;
            }

            // Any exception from the build steps is rethrown before this point, so placement runs
            // only on a successfully created element.
            return bmApp.TranslateElement(elements, directionMatrix, location);
        }
    }
}
