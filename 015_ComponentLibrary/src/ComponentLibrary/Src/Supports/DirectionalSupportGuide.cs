/*
 * Builds the 3D graphics for a guide made of four plates placed around a parent support, sized
 * partly from this component's own properties and partly from a related support instance.
 * Create3DElements first calls Setup, which copies the related instance's support point into this
 * component and reads the parent's LENGTH and FLANGE_WIDTH along with this component's BOX_*
 * properties. It then places two upright plates mirrored across the parent's width and two cross
 * plates lower down. It records the combined length, adds a point-string element, and applies type
 * and symbology to the whole list.
 */
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using System;
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class DirectionalSupportGuide : Supports
    {
       protected double boxHeight;
       protected double boxThickness;
       protected double boxWidth;
       /// <summary>
       /// Taken from the related instance's LENGTH property rather than from this component; every
       /// vertical offset below is measured down from it.
       /// </summary>
       protected double parentBoxLength;
       protected double clearance;
       protected double boxLength;
       /// <summary>
       /// Filled from the related instance's FLANGE_WIDTH; the y offsets use half of it as the
       /// distance from the centre line to the parent's edge.
       /// </summary>
       protected double parentBoxBaseWidth;
       protected DPoint3d basePoint;
                
        public DirectionalSupportGuide()
        {
            _app = new BMApplication();
        }

         public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> graphics = new List<ElementHolder>();
            try
            {
                // Setup runs on every call, so sizes follow the current property values; if no
                // related instance is found, the fields keep what they held before, which is zero
                // on a new object.
                this.Setup();
                _app.CreateGatheredElement(); 

                double distX = 0;
                double distY = 0;
                double distZ = 0;
                DVector3d currentDir = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                // Example: flange width 100, thickness 10, clearance 5 gives distY = 50 + 5 + 5 =
                // 60; with LENGTH 200 and BOX_HEIGHT 50, distZ = 200 - 25 = 175.
                distY = parentBoxBaseWidth / 2 + boxThickness / 2 + clearance;
                distZ = parentBoxLength - boxHeight / 2;
                distX = boxLength / 2;
                currentLocation = DPoint3d.FromXYZ(-distX, -distY, -distZ);
                Plate plate = new Plate(boxLength, boxThickness, boxHeight, 0.0, currentLocation, currentDir);             
                graphics.AddRange(plate.Create3DElements());
                // Same plate as above, mirrored to +distY so that the pair sits symmetrically on
                // both sides of the parent.
                currentLocation = DPoint3d.FromXYZ(-distX, distY, -distZ);
                Plate plate1 = new Plate(boxLength, boxThickness, boxHeight, 0, currentLocation, currentDir);
                graphics.AddRange(plate1.Create3DElements());
                // Example with the numbers above and BOX_WIDTH 30: distY = 50 + 5 - 10 = 45, and
                // distZ = 200 - 50 + 5 = 155.
                distY = parentBoxBaseWidth / 2 + clearance - (boxWidth - boxThickness) / 2;
                distZ = parentBoxLength - boxHeight + boxThickness / 2;
                distX = boxLength / 2;
                currentLocation = DPoint3d.FromXYZ(-distX, distY, -distZ);
                Plate plate2 = new Plate(boxLength, boxWidth - boxThickness, boxThickness, 0.0, currentLocation, currentDir);
                graphics.AddRange(plate2.Create3DElements());
                currentLocation = DPoint3d.FromXYZ(-distX, -distY, -distZ);
                Plate plate3 = new Plate(boxLength, boxWidth - boxThickness, boxThickness, 0.0, currentLocation, currentDir);
                graphics.AddRange(plate3.Create3DElements());
                // With the example values, the recorded support length is 50 + 200 = 250.
                supportLength = boxHeight + parentBoxLength;
                SetSupportLength(supportLength);
                // Set Symbology and Category
                currentLocation = DPoint3d.FromXYZ(-1, 0, 0);
                ElementHolder pstring = _app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                graphics.Add(pstring);
                // Symbology is applied to every element in the list, including the point string
                // added just above.
                SetTypeAndSymbology(ref graphics);
             }
            catch (Exception ex)
            {

            }
            // If anything above throws, the exception is absorbed and whatever was added before
            // the failure is returned.
            return graphics;
        }

        public override void Setup()
        {
            string propName = "";
            try
            {
                // Nothing is read unless a related support instance is found; the rest of the
                // method depends on relatedInst being set.
                if (SetRelatedSupportInstance())
                {

                    IECPropertyValue supportPntX = relatedInst.GetPropertyValue("SUPPORT_POINT_X");
                    // The support point is copied as strings from the related instance into this
                    // component's own instance, so both report the same point.
                    _bmECObject.Instance["SUPPORT_POINT_X"].StringValue = supportPntX.StringValue;
                    IECPropertyValue supportPntY = relatedInst.GetPropertyValue("SUPPORT_POINT_Y");
                    _bmECObject.Instance["SUPPORT_POINT_Y"].StringValue = supportPntY.StringValue;
                    IECPropertyValue supportPntZ = relatedInst.GetPropertyValue("SUPPORT_POINT_Z");
                    _bmECObject.Instance["SUPPORT_POINT_Z"].StringValue = supportPntZ.StringValue;
                    // Parent Box Length 
                    propName = "LENGTH";
                    parentBoxLength = relatedInst.GetPropertyValue(propName).DoubleValue;
                    // BoxHeight
                    propName = "BOX_HEIGHT";
                    boxHeight = _bmECObject.Instance.GetPropertyValue(propName).DoubleValue;
                    //BoxThickness
                    propName = "BOX_THICKNESS";
                    boxThickness = _bmECObject.Instance.GetPropertyValue(propName).DoubleValue;
                    //Boxwidth
                    propName = "BOX_WIDTH";
                    boxWidth = _bmECObject.Instance.GetPropertyValue(propName).DoubleValue;
                    //Boxlength
                    propName = "BOX_LENGTH";
                    boxLength = _bmECObject.Instance.GetPropertyValue(propName).DoubleValue;
                    // Flange Width
                    propName = "FLANGE_WIDTH";                    
                    parentBoxBaseWidth = relatedInst.GetPropertyValue(propName).DoubleValue;
                    // Box clearance
                    propName = "BOX_CLEARANCE";
                    clearance = _bmECObject.Instance.GetPropertyValue(propName).DoubleValue;
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
