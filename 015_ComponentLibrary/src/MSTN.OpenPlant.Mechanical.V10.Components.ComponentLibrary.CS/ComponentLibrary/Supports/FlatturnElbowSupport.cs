/*
 * Builds an elbow support from an upright round stanchion topped by a rectangular base plate, with
 * the support point at the origin. Setup copies the pipe diameter and the five base and stanchion
 * dimensions from the instance. Create3DElements then places the stanchion along +z from the
 * origin, the plate above it, and a point symbol half a pipe diameter below the origin, before
 * recording the support length and symbology. No overlap with the pipe is computed, so the
 * stanchion starts exactly at the origin. Exceptions in both methods are swallowed.
 */
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;
using System;
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class FlatturnElbowSupport : Supports
    {
        /// <summary>
        /// These are the plate dimensions; baseLength also sets the plate's x position.
        /// </summary>
        protected double baseLength;
        protected double baseThickness;
        protected double baseWidth;
        /// <summary>
        /// These are the stanchion dimensions; the height also decides where the plate sits.
        /// </summary>
        protected double stanchionDiameter;
        protected double stanchionHeight;

        public FlatturnElbowSupport()
            : base()
        {
            _app = new BMApplication();
            _placementPoints = new List<PlacementPoint>();
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> comp = new List<ElementHolder>();
            try
            {
                Setup(); //To setup the ECProperty Values

                _app.CreateGatheredElement();

                DVector3d dirZ;
                DPoint3d ptOrg = new DPoint3d();

                dirZ = DVector3d.FromXYZ(0, 0, 1);

                ptOrg.x = 0;
                ptOrg.y = 0;
                ptOrg.z = 0;

                //Set current and support locations
                SetSupportPoint(ptOrg);

                // The stanchion starts at the origin, which is also the support point, and runs
                // along +z.
                SolidCylinder stanchion = new SolidCylinder(stanchionDiameter,
                                                                stanchionDiameter,
                                                                stanchionHeight,
                                                                0,
                                                                ptOrg,
                                                                dirZ);
                comp.AddRange(stanchion.Create3DElements());

                // x moves back by half the base length, and z is set to the stanchion top plus
                // half the thickness. With stanchionHeight 300 and baseThickness 20, z is 310; y
                // stays 0.
                ptOrg.x = -0.5 * baseLength;
                ptOrg.z = stanchionHeight + (baseThickness / 2);
                dirZ = DVector3d.FromXYZ(0, 0, 0);
                Plate baseplate = new Plate(baseLength,
                                                baseWidth,
                                                baseThickness,
                                                0,
                                                ptOrg,
                                                dirZ);
                comp.AddRange(baseplate.Create3DElements());

                // The point symbol sits at z = -pipeDiameter/2, for example -50 for a 100 pipe,
                // while the support point stays at the origin.
                ptOrg = DPoint3d.FromXYZ(0, 0,-(pipeDiameter/2));
                ElementHolder pointSymbol = _app.CreatePointStringElement(ptOrg, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                comp.Add(pointSymbol);

                // Stanchion plus plate, for example 300 + 20 = 320. The pipe diameter is not
                // included.
                supportLength = stanchionHeight + baseThickness;
                SetSupportLength(supportLength);
                SetTypeAndSymbology(ref comp);
            }
            catch (Exception ex)
            {
            }
            return comp;
        }

        /// <summary>
        /// To setup the ECProperty values from the instance after modification
        /// </summary>
        public override void Setup()
        {
            string aKey = "";
            try
            {
                // If SetPipeDiameter returns false, all five dimensions keep their previous
                // values.
                if (SetPipeDiameter())
                {
                    aKey = "BASE_LENGTH";
                    baseLength = _bmECObject.Instance.GetPropertyValue(aKey).DoubleValue;

                    aKey = "BASE_THICKNESS";
                    baseThickness = _bmECObject.Instance.GetPropertyValue(aKey).DoubleValue;

                    aKey = "BASE_WIDTH";
                    baseWidth = _bmECObject.Instance.GetPropertyValue(aKey).DoubleValue;

                    aKey = "STANCHION_DIAMETER";
                    stanchionDiameter = _bmECObject.Instance.GetPropertyValue(aKey).DoubleValue;

                    aKey = "STANCHION_HEIGHT";
                    stanchionHeight = _bmECObject.Instance.GetPropertyValue(aKey).DoubleValue;
                }
            }

            catch (Exception ex)
            {
            }
        }
    }
}
