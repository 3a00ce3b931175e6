/*
 * Builds a directional anchor from two parallel plates under a pipe, spaced BOX_DISTANCE apart.
 * Setup reads the box dimensions from the instance and requires a related instance. If half the
 * box distance exceeds the pipe radius, Setup writes the related NOMINAL_DIAMETER into
 * BOX_DISTANCE and uses half of it. Create3DElements then finds the depth at which a chord of that
 * width cuts the pipe circle, sets the support point there and hangs the two plates below that
 * depth. Finally it adds a point string, records the support length and applies symbology.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.ECObjects.Instance;
namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class DirectionalPipeAnchor:Supports
    {
       protected double boxHeight, boxThickness, boxWidth, pipeRadius, boxDistance;
       public DirectionalPipeAnchor()
       {
          _app = new BMApplication();
       }
       public override List<ElementHolder> Create3DElements()
       {
           List<ElementHolder> elementList = new List<ElementHolder>();
           try
           {
               Setup();
               _app.CreateGatheredElement();
               double xVal = 0.0, yVal = 0.0, zVal = 0.0;
               DVector3d vec1x = DVector3d.FromXYZ(0, 0, 1);
               currentLocation = DPoint3d.FromXYZ(xVal, yVal, zVal);
               // Pythagoras gives the distance from the pipe axis to a chord of length
               // boxDistance. For example, radius 50 and boxDistance 60 give sqrt(2500 - 900) =
               // 40. Setup replaces boxDistance in the case where the term under the root would be
               // negative.
               double radiusSquare = this.pipeRadius*this.pipeRadius;
               double boxDistanceSqaure = this.boxDistance* this.boxDistance/4;
               double boxPlacementY = Math.Sqrt(radiusSquare - boxDistanceSqaure);

               yVal= this.boxDistance/2;
               zVal = boxPlacementY;
               // (boxDistance/2)² + boxPlacementY² equals radius², so this support point lies on
               // the pipe circle.
               currentLocation = DPoint3d.FromXYZ(xVal, -yVal,-zVal);
               SetSupportPoint(currentLocation);

               // Offsetting by half the plate thickness puts each plate's inner face at y =
               // ±boxDistance/2. Starting boxHeight below -boxPlacementY, a plate of length
               // boxHeight along +Z reaches the chord level.
               yVal= (this.boxDistance/2) + (this.boxThickness/2);
               zVal =  -this.boxHeight  - boxPlacementY;
               currentLocation = DPoint3d.FromXYZ(xVal, -yVal, zVal);
               Plate plateLeft = new Plate(this.boxHeight, this.boxThickness, this.boxWidth, 0, currentLocation, vec1x);
               elementList.AddRange(plateLeft.Create3DElements());


               // The right plate reuses the positive yVal and the same zVal, mirroring the left
               // plate across y = 0.
               currentLocation = DPoint3d.FromXYZ(xVal, yVal, zVal);
               Plate plateRight = new Plate (this.boxHeight, this.boxThickness, this.boxWidth, 0, currentLocation, vec1x);
               elementList.AddRange(plateRight.Create3DElements());

               currentLocation = DPoint3d.FromXYZ(0, 0, 0);
               ElementHolder pointString = _app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1,0,0), DVector3d.FromXYZ(0,0,1));
               elementList.Add(pointString);

               // The support length runs from the pipe axis down to the lower end of the plates.
               supportLength = boxPlacementY+ this.boxHeight;
               SetSupportLength(supportLength);
               SetTypeAndSymbology(ref elementList);
           }
           catch(Exception)
           {}
           return elementList;
       }
       public override void Setup()
       {
           // instPropName holds the name of the property currently being read.
           string instPropName = "";
           try
           {
               if (SetPipeDiameter() && relatedInst != null)
               {
                   pipeRadius = pipeDiameter/2;

                   instPropName = "BOX_DISTANCE";
                   boxDistance = _bmECObject.Instance.GetPropertyValue(instPropName).DoubleValue;

                   if (boxDistance/2 > pipeRadius)
                   {
                       // The corrected distance is written back into the instance's BOX_DISTANCE
                       // property. The field then takes half of the written value.
                       IECPropertyValue prop = _bmECObject.Instance.FindPropertyValue(instPropName, true, false, false);
                       prop.DoubleValue = relatedInst.GetPropertyValue("NOMINAL_DIAMETER").DoubleValue;
                       boxDistance = prop.DoubleValue/ 2;
                   }

                   instPropName = "BOX_HEIGHT";
                   boxHeight = _bmECObject.Instance.GetPropertyValue(instPropName).DoubleValue;

                   instPropName = "BOX_THICKNESS";
                   boxThickness = _bmECObject.Instance.GetPropertyValue(instPropName).DoubleValue;

                   instPropName = "BOX_WIDTH";
                   boxWidth = _bmECObject.Instance.GetPropertyValue(instPropName).DoubleValue;
               }
           }
           catch (Exception)
           {}
       }
    }
}
