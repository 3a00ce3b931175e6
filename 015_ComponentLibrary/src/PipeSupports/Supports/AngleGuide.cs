/*
 * Builds the 3D geometry of an angle guide around a pipe. Create3DElements first calls Setup,
 * which reads the angle plate length, thickness and width from the component instance, along with
 * the main and run port locations. It then places four rectangular blocks mirrored across y, a
 * point string at the origin, the support point and the support length. The two port points set
 * the blocks' y direction. Any exception in either method is swallowed, and Create3DElements then
 * returns whatever elements it had built.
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
    public class AngleGuide : Supports
        {
        /// <summary>
        /// Filled by Setup from ANGLE_PLATE_LENGTH and passed as the length of each of the four
        /// blocks.
        /// </summary>
        protected double angleLength;
        protected double angleThickness;
        protected double angleWidth;
        /// <summary>
        /// Half of pipeDiameter, set in Setup; every offset in Create3DElements is scaled from it.
        /// </summary>
        protected double pipeRadius;

        /// <summary>
        /// Port locations read in Setup; their normalized difference becomes the y direction of all
        /// four blocks.
        /// </summary>
        protected DPoint3d mainPt;
        protected DPoint3d runPt;

        public AngleGuide()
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
                // Setup must run first because every dimension and both port points used below
                // come from it. If it returns early or throws, the fields keep their earlier
                // values, which are zero on a new instance.
                Setup();

                _app.CreateGatheredElement ();

                double x = 0;
                double y = 0;
                double z = 0;
                double width = 0;

                DVector3d xDir = DVector3d.FromXYZ (1, 0, 0);

                // y = z = pipe_radius*sin(45)
                double sin_alpha = pipeRadius * Math.Sin (Math.PI * 0.25);

                // The support point lies on the pipe surface 45 degrees off both axes: with
                // pipeRadius 50, y = 35.36 and z = -35.36, which is 50 from the axis.
                y = z = sin_alpha;
                currentLocation.x = 0;
                currentLocation.y = y;
                currentLocation.z = -z;

                SetSupportPoint (currentLocation);

                // Reused to place the blocks: the radius grows by half the angle thickness and a
                // fixed 0.125/√2 is added. With pipeRadius 50 and thickness 10 this gives 55 ×
                // 0.7071 + 0.0884 ≈ 38.98.
                sin_alpha = (pipeRadius + angleThickness / 2) * Math.Sin (Math.PI * 0.25) + 0.125 / Math.Sqrt (2);

                width = angleWidth;

                // gamma and delta push the base blocks outward in y and downward in z from the arm
                // points. With width 50 and thickness 10, gamma = 20 × 1.4142 + 5/1.4142 ≈ 31.82
                // and delta ≈ 3.54.
                double gamma = (width / 2 - angleThickness / 2) * Math.Sqrt (2) + angleThickness / 2 / Math.Sqrt (2);
                double delta = angleThickness / 2 / Math.Sqrt (2);

                // construct the support
                x = angleWidth;
                y = z = sin_alpha;
                currentLocation = DPoint3d.FromXYZ (-x, y, -z);
                DVector3d yDir = DVector3d.FromXYZ (1, 0, 0);
                // The (1,0,0) start value is replaced here by the normalized difference of mainPt
                // and runPt, so the blocks' orientation depends on the two port locations.
                yDir.NormalizedDifferenceOf (ref mainPt, ref runPt);

                // Both arms start at x = -angleWidth and sit at mirrored y (±sin_alpha), with
                // rotations of +45 and -45 degrees.
                RectangularBlock bArm1 = new RectangularBlock (angleLength, width, angleThickness,
                                                               currentLocation, xDir, yDir, Math.PI * 0.25);
                elements.AddRange (bArm1.Create3DElements());

                currentLocation = DPoint3d.FromXYZ (-x, -y, -z);
                RectangularBlock bArm2 = new RectangularBlock (angleLength, width, angleThickness,
                                                               currentLocation, xDir, yDir, -Math.PI * 0.25);
                elements.AddRange (bArm2.Create3DElements());

                y = sin_alpha + gamma;
                z = sin_alpha + delta;
                currentLocation = DPoint3d.FromXYZ (-x, y, -z);
                // The base blocks are narrowed by one thickness and placed at (-x, ±(sin_alpha +
                // gamma), -(sin_alpha + delta)). With the numbers above that is y = ±70.80 and z =
                // -42.52, rotated 135 and 45 degrees.
                RectangularBlock bBase2 = new RectangularBlock (	angleLength, width - angleThickness, angleThickness,
                                                                currentLocation, xDir, yDir, Math.PI * 0.75);
                elements.AddRange (bBase2.Create3DElements());

                currentLocation = DPoint3d.FromXYZ (-x, -y, -z);
                RectangularBlock bBase1 = new RectangularBlock (	angleLength, width - angleThickness, angleThickness,
                                                                currentLocation, xDir, yDir, Math.PI * 0.25);
                elements.AddRange (bBase1.Create3DElements());

                currentLocation = DPoint3d.FromXYZ (0, 0, 0);

                // The same origin point string, with directions (-1,0,0) and (0,0,1), is added by
                // the other support classes as well.
                ElementHolder pointString = this._app.CreatePointStringElement (currentLocation,
                                                                                DVector3d.FromXYZ (-1, 0, 0),
                                                                                DVector3d.FromXYZ (0, 0, 1));
                elements.Add (pointString);

                // Support length = sin_alpha + (width/2 + thickness/2) × sin 45; with the numbers
                // above that is 38.98 + 30 × 0.7071 ≈ 60.19.
                supportLength = sin_alpha + (width / 2 + angleThickness / 2) * Math.Sin (Math.PI * 0.25);

                SetSupportLength (supportLength);

                // Runs last so it sees every element added above; the list is passed by ref.
                SetTypeAndSymbology (ref elements);
                }
            catch (System.Exception)
                {
                // A failure anywhere above returns only the elements added before it.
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
                // Returns before reading anything when the pipe diameter cannot be set or
                // relatedInst is null, leaving every dimension and port field as it was.
                if (!SetPipeDiameter() || relatedInst == null)
                    return;

                pipeRadius = pipeDiameter * .5;
                // Each read stores into its field at once, so an exception on a later property
                // leaves the earlier fields updated and the rest unchanged.
                propName = "ANGLE_PLATE_LENGTH";
                angleLength = _bmECObject.Instance.GetPropertyValue (propName).DoubleValue;

                propName = "ANGLE_PLATE_THICKNESS";
                angleThickness = _bmECObject.Instance.GetPropertyValue (propName).DoubleValue;

                propName = "ANGLE_PLATE_WIDTH";
                angleWidth = _bmECObject.Instance.GetPropertyValue (propName).DoubleValue;

                BMECObject bmSuppECObject = new BMECObject (relatedInst);

                // Port coordinates come from the LOCATION_X, LOCATION_Y and LOCATION_Z values of
                // the main and run port instances.
                mainPt = DPoint3d.FromXYZ (mainPortInstance["LOCATION_X"].DoubleValue,
                                           mainPortInstance["LOCATION_Y"].DoubleValue,
                                           mainPortInstance["LOCATION_Z"].DoubleValue);

                runPt = DPoint3d.FromXYZ (runPortInstance["LOCATION_X"].DoubleValue,
                                          runPortInstance["LOCATION_Y"].DoubleValue,
                                          runPortInstance["LOCATION_Z"].DoubleValue);
                }
            catch (System.Exception)
                {
                }
            }
        }
    }
