/*
 * Builds a saddle pad for an insulated pipe. Setup reads SUPPORT_LENGTH and DISTANCE and widens
 * the pipe diameter by twice any INSULATION_THICKNESS on the related instance. It derives the pad
 * thickness as DISTANCE minus the insulated radius, and writes a corrected DISTANCE back when that
 * result is not positive. Create3DElements then adds the origin point string and a pad plate, sets
 * the support point and length from the insulated diameter, and swallows any exception.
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
    public class PipeInsulationSaddle : Supports
        {
        protected double padLength;
        protected double padDistance;
        /// <summary>
        /// Kept after Setup; it has already been folded into pipeDiameter.
        /// </summary>
        double insulationThickness;
        protected double padThickness; //Length of the pad. This is not the thickness of the plate, geometrically

        public PipeInsulationSaddle()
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
                Setup();

                _app.CreateGatheredElement ();

                currentLocation = DPoint3d.FromXYZ (0, 0, 0);

                ElementHolder pointString = _app.CreatePointStringElement (currentLocation,
                                                                                DVector3d.FromXYZ (-1, 0, 0),
                                                                                DVector3d.FromXYZ (0, 0, 1));
                elements.Add (pointString);

                // The pad starts a quarter of padLength back along x and wraps half the insulated
                // diameter, rotated 90 degrees.
                currentLocation.x = -padLength/4;
                currentLocation.y = 0;
                currentLocation.z = 0;

                currentDir = DVector3d.FromXYZ (1, 0, 0);
                PadPlate basePad = new PadPlate (padLength, pipeDiameter * .5, padThickness, currentLocation, currentDir, Math.PI * 0.5);
                elements.AddRange (basePad.Create3DElements()); 

                // The support point lies on the insulated surface halfway between -y and -z: with
                // diameter 150, both coordinates are -75/√2 ≈ -53.03, which is 75 from the axis.
                currentLocation.z = currentLocation.y = -(pipeDiameter * 0.5) / (Math.Sqrt (2));
                currentLocation.x = 0;
                SetSupportPoint (currentLocation);
                // Radius plus pad thickness: diameter 150 and pad 15 give 90.
                supportLength = pipeDiameter * 0.5 + padThickness;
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
                if (!SetPipeDiameter())
                    return;

                // padLength
                propName = "SUPPORT_LENGTH";
                padLength = _bmECObject.Instance.GetPropertyValue (propName).DoubleValue;

                // padDistance
                propName = "DISTANCE";
                padDistance = _bmECObject.Instance.GetPropertyValue (propName).DoubleValue;

                // For a single branch : add the corresponding insulation thickness to the pipe diameter
                IECPropertyValue propVal;
                // When the related instance has no such property, the diameter stays uninsulated.
                if (null != (propVal = relatedInst.FindPropertyValue ("INSULATION_THICKNESS", true, false, false)))
                    {
                    insulationThickness = propVal.DoubleValue;
                    // pipeDiameter is changed in place, so Create3DElements sees the insulated
                    // size: a diameter of 100 with insulation 25 becomes 150.
                    pipeDiameter += insulationThickness * 2;
                    }

                //  radius including insulatation thickness to be subtracted to arrive at the pad thickness.
                padThickness = padDistance - pipeDiameter * .5;

                // A non-positive result means DISTANCE does not clear the insulated pipe, so the
                // pad gets a tenth of the diameter and DISTANCE is written back to match. For
                // example, diameter 150 with DISTANCE 60 gives 60 - 75 = -15, so padThickness = 15
                // and DISTANCE becomes 90.
                if (padThickness <= 0)
                    {
                    padThickness = pipeDiameter / 10;
                    IECPropertyValue distPropVal = _bmECObject.Instance.GetPropertyValue ("DISTANCE");
                    distPropVal.DoubleValue = pipeDiameter / 2 + padThickness;
                    }
                }
            catch (System.Exception)
                {
                }
            }
        }
    }
