/*
 * Builds a tee shoe like TeeShoe but with a curved pad between the pipe and the web. Setup reads
 * the same five properties. Create3DElements sets the support point at the pipe bottom and adds a
 * pad plate whose thickness is the web thickness. It then adds a web plate and a flange plate
 * pushed down by that pad thickness, followed by the origin point string and the support length.
 * Exceptions are swallowed and the elements built so far are returned.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
    {
    public class TeeShoePad : Supports
        {
        protected double teeShoeBaseLength;
        protected double teeShoeBaseThickness;
        protected double teeShoeBaseWidth;
        protected double teeShoeHeight;
        protected double teeShoeWebThickness;

        public TeeShoePad()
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
                // Fills the dimensions used below; on an early return or failure they keep their
                // previous values.
                Setup();

                DVector3d xDir = DVector3d.FromXYZ (1, 0, 0);
                DVector3d zDir = DVector3d.FromXYZ (0, 0, 1);

                currentLocation.x = 0;
                currentLocation.y = 0;
                // Support point at the pipe bottom: z = -50 for a diameter of 100.
                currentLocation.z = -pipeDiameter * 0.5;

                SetSupportPoint (currentLocation);

                currentLocation.x = -teeShoeBaseLength / 4;
                currentLocation.y = 0;
                currentLocation.z = 0;
                // The pad starts a quarter of the shoe length back along x, wraps the pipe radius
                // and is rotated by π; its thickness shifts both plates below it.
                PadPlate padBase = new PadPlate (teeShoeBaseLength, pipeDiameter * .5, teeShoeWebThickness, currentLocation, xDir, Math.PI);
                elements.AddRange (padBase.Create3DElements());

                currentLocation.x = -teeShoeBaseLength / 2;
                currentLocation.y = 0;
                // The web z is half the web height below the pipe bottom plus pad: with diameter
                // 100, pad 8, height 80 and flange 10, that is -50 - 8 - 35 = -93.
                currentLocation.z = -(pipeDiameter * 0.5) - teeShoeWebThickness - ((teeShoeHeight - teeShoeBaseThickness) * 0.5);

                Plate baseSur1 = new Plate (teeShoeBaseLength, teeShoeBaseThickness, teeShoeHeight - teeShoeBaseThickness, 0, currentLocation, xDir);
                elements.AddRange (baseSur1.Create3DElements());

                // The flange z follows the full web height plus half the flange thickness: -50 - 8
                // - 70 - 5 = -133.
                currentLocation.z = -(pipeDiameter * 0.5) - teeShoeWebThickness - (teeShoeHeight - teeShoeBaseThickness) - (teeShoeBaseThickness / 2);
                Plate baseFlo = new Plate (teeShoeBaseLength, teeShoeBaseWidth, teeShoeBaseThickness, 0, currentLocation, xDir);
                elements.AddRange (baseFlo.Create3DElements());

                currentLocation = DPoint3d.FromXYZ (0, 0, 0);

                ElementHolder pointString = this._app.CreatePointStringElement (currentLocation,
                                                                                DVector3d.FromXYZ (-1, 0, 0),
                                                                                DVector3d.FromXYZ (0, 0, 1));
                elements.Add (pointString);

                // Radius, pad and total height: 50 + 8 + 80 = 138.
                supportLength = pipeDiameter * 0.5 + teeShoeWebThickness + teeShoeHeight;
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
            string propName = "";
            try
                {
                // Stops before any reads when the pipe diameter cannot be set; an exception
                // partway through leaves the later fields unchanged.
                if (!SetPipeDiameter())
                    return;

                propName = "TEESHOE_LENGTH";
                teeShoeBaseLength = _bmECObject.Instance.GetPropertyValue (propName).DoubleValue;

                propName = "FLANGE_THICKNESS";
                teeShoeBaseThickness = _bmECObject.Instance.GetPropertyValue (propName).DoubleValue;

                propName = "FLANGE_WIDTH";
                teeShoeBaseWidth = _bmECObject.Instance.GetPropertyValue (propName).DoubleValue;

                propName = "TOTAL_HEIGHT";
                teeShoeHeight = _bmECObject.Instance.GetPropertyValue (propName).DoubleValue;

                propName = "WEB_THICKNESS";
                teeShoeWebThickness = _bmECObject.Instance.GetPropertyValue (propName).DoubleValue;
                }
            catch (System.Exception)
                {
                }
            }
        }
    }
