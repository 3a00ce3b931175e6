/*
 * Builds a directional pipe guide as two plates standing on either side of the pipe.
 * Create3DElements calls Setup to read the pipe diameter and BOX_HEIGHT, BOX_THICKNESS and
 * BOX_WIDTH. It then sets the support point, adds the two plates mirrored across the x-z plane and
 * the origin point string, and records half the box height as the support length. Exceptions are
 * swallowed, so a failure returns the elements built up to that point.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;



namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
    {
    public class DirectionalPipeGuide : Supports
        {
        protected double boxHeight;
        protected double boxThickness;
        protected double boxWidth;

        public DirectionalPipeGuide()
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
                // Setup fills the pipe diameter and box dimensions used below; if it stops early
                // the fields keep their previous values.
                Setup();

                _app.CreateGatheredElement ();

                double x = 0;
                double y = 0;
                double z = 0;

                // Both plates are built with the z axis as their direction.
                DVector3d xDir = DVector3d.FromXYZ (0, 0, 1);

                // The support point is on the pipe surface at y = -pipeDiameter/2, level with the
                // axis; a diameter of 100 gives (0, -50, 0).
                y = pipeDiameter / 2;

                currentLocation.x = x;
                currentLocation.y = -y;
                currentLocation.z = -z;

                SetSupportPoint (currentLocation);

                // Left side plate

                y = pipeDiameter / 2 + boxThickness / 2;

                // Plate locations sit half a box thickness beyond the pipe radius and half the box
                // height below the axis: diameter 100, thickness 10 and height 80 give y = ±55 and
                // z = -40.
                z = boxHeight / 2;

                currentLocation.x = x;
                currentLocation.y = -y;
                currentLocation.z = -z;

                Plate LSidePlate = new Plate (boxHeight, boxThickness, boxWidth, 0, currentLocation, xDir);
                elements.AddRange (LSidePlate.Create3DElements());

                // Right side plate

                currentLocation.x = x;
                // Only the sign of y changes for the right plate; x and z are reused from the left
                // one.
                currentLocation.y = y;
                currentLocation.z = -z;

                Plate RSidePlate = new Plate (boxHeight, boxThickness, boxWidth, 0, currentLocation, xDir);
                elements.AddRange (RSidePlate.Create3DElements());

                currentLocation = DPoint3d.FromXYZ (0, 0, 0);

                ElementHolder pointString = this._app.CreatePointStringElement (currentLocation,
                                                                                DVector3d.FromXYZ (-1, 0, 0),
                                                                                DVector3d.FromXYZ (0, 0, 1));
                elements.Add (pointString);

                // Half the box height, so a height of 80 gives a support length of 40.
                supportLength = boxHeight / 2;

                SetSupportLength (supportLength);

                // Applied after every element is in the list.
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
            string propName = "";

            try
                {
                // Only a failed pipe diameter stops the reads. The three box values are read in
                // order, and an exception leaves any later ones unchanged.
                if (!SetPipeDiameter())
                    return;

                propName = "BOX_HEIGHT";
                boxHeight = _bmECObject.Instance.GetPropertyValue (propName).DoubleValue;

                propName = "BOX_THICKNESS";
                boxThickness = _bmECObject.Instance.GetPropertyValue (propName).DoubleValue;

                propName = "BOX_WIDTH";
                boxWidth = _bmECObject.Instance.GetPropertyValue (propName).DoubleValue;
                }
            catch (System.Exception)
                {
                }
            }
        }
    }
