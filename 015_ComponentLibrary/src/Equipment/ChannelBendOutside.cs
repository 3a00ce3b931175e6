/*
 * Builds one channel-profile radius bend as 3D geometry and places it in the model. The
 * constructor only stores the bend size, axis and placement frame. Create3DElements then draws the
 * bend at the origin in local coordinates, builds a rotation from the direction and orientation
 * vectors, and has the application rotate and move the result to location.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
    {
    public class ChannelBendOutside : EquipmentGeometry
        {
        protected double primaryRadius;
        protected double secondaryRadius;
        protected double depth;
        protected double angle;

        protected Bentley.Geometry.DVector3d axis;
        protected Bentley.Geometry.DVector3d orientation;

        public ChannelBendOutside (double primaryRadius, double secondaryRadius, double depth, Bentley.Geometry.Angle angle, DVector3d axis, Bentley.Geometry.DPoint3d location, Bentley.Geometry.DVector3d direction, Bentley.Geometry.DVector3d orientation)
            {
            bmApp = new BMApplication ();

            this.primaryRadius = primaryRadius;
            this.secondaryRadius = secondaryRadius;
            this.depth = depth;
            // Held in radians and converted back to degrees for AddRadiusBend, so a 90 degree bend
            // is stored as about 1.5708.
            this.angle = angle.Radians;

            this.axis = axis;
            this.location = location;
            this.direction = direction;
            this.orientation = orientation;
            }

        public override List<Bentley.Building.Mechanical.Components.ElementHolder> Create3DElements ()
            {
            List<Bentley.Building.Mechanical.Components.ElementHolder> elemList = new List<Bentley.Building.Mechanical.Components.ElementHolder> ();

            Bentley.Geometry.DMatrix3d elmMat = DMatrix3d.Zero;
            try
                {
                BMechEndData endData = new BMechEndData ();

                BMGatheredElement gatherElement = bmApp.CreateGatheredElement ();

                // The channel end profile takes its width from the secondary radius and its depth
                // from depth.
                endData.Width = secondaryRadius;
                endData.Depth = depth;
                endData.Shape = BMdEndShape.BMdEndChannel;

                Bentley.Geometry.DPoint3d pt;
                // The axis vector is passed to AddRadiusBend as a point.
                pt = DPoint3d.FromXYZ (axis.x, axis.y, axis.z);

                gatherElement.Cursor.Initialize ();
                // Drawing at the origin keeps the geometry local until the final translation
                // places it.
                gatherElement.Cursor.Location = DPoint3d.FromXYZ (0, 0, 0);

                // Y completes a frame with direction as X and orientation as Z, and it is a pure
                // rotation only when those two are perpendicular unit vectors.
                Bentley.Geometry.DVector3d Y = orientation.CrossProduct (ref direction);
                elmMat.InitColumns (ref direction, ref Y, ref orientation);
                gatherElement.AddRadiusBend (endData, primaryRadius, Angle.RadiansToDegrees (angle), pt, BMdComponentType.BMdCompOther, BMdGraphicsType.BMdGraphicsCore);
                gatherElement.SaveBodySet (gatherElement.Cursor.Location);

                elemList.Add (gatherElement.Create ());

                gatherElement = null;
                }
            catch (Exception)
                {
                throw;
                }

            // Rotates the created element by elmMat and moves it to location.
            return bmApp.TranslateElement (elemList, elmMat, this.location);
            }
        }
    }
