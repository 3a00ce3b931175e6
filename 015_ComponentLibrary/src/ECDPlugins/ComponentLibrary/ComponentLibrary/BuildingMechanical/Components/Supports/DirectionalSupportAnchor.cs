/*
 * Builds a directional anchor for a related support member from two plates mirrored across x = 0
 * and hung below the member. Setup needs SetRelatedSupportInstance to succeed. It copies the
 * related SUPPORT_POINT_X/Y/Z values into this instance, measures pipeRadius from the related
 * transformation matrix to the support point, and reads LENGTH and FLANGE_WIDTH from the related
 * instance and BOX_* from its own. Create3DElements positions the plates at x = ±boxDistance/2
 * below parentBoxLength, records the support length, adds a point string and applies symbology.
 * Exceptions inside the try blocks are swallowed.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class DirectionalSupportAnchor : Supports
    {
        protected double boxHeight, boxWidth, parentBoxWidth, parentBoxLength, pipeRadius, boxDistance;
       public DirectionalSupportAnchor()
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
               DVector3d vec1x = DVector3d.FromXYZ(1, 0, 0);
               currentLocation = DPoint3d.FromXYZ(xVal, yVal, zVal);

               // Each plate sits half the box distance from the origin in x. Its z centre is half
               // a box height below the parent length, so it spans from -parentBoxLength down to
               // -(parentBoxLength + boxHeight). For example, LENGTH 200 and BOX_HEIGHT 40 give a
               // centre at -220.
               xVal = this.boxDistance/2;
               yVal = 0;
               zVal =  -parentBoxLength - (boxHeight/2);

               currentLocation = DPoint3d.FromXYZ(xVal, yVal, zVal);

               // The plate's breadth is the related member's flange width.
               Plate plateFront = new Plate(this.boxWidth, this.parentBoxWidth, this.boxHeight, 0, currentLocation, vec1x);
               elementList.AddRange(plateFront.Create3DElements());

               currentLocation = DPoint3d.FromXYZ(-xVal, yVal, zVal);
               DVector3d vec2x = DVector3d.FromXYZ(-1, 0, 0);
               // The back plate mirrors the front plate's position and direction, so both point
               // outward from the boxDistance gap between them.
               Plate plateBack = new Plate(this.boxWidth, this.parentBoxWidth, this.boxHeight, 0, currentLocation, vec2x);
               elementList.AddRange(plateBack.Create3DElements());


               // The support length matches the depth of the plates' lower edge below the origin.
               supportLength = boxHeight + parentBoxLength;

               SetSupportLength(supportLength);

               currentLocation = DPoint3d.FromXYZ(1, 0, 0);
               ElementHolder pointString = _app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1,0,0), DVector3d.FromXYZ(0,0,1));
               elementList.Add(pointString);
               SetTypeAndSymbology(ref elementList);
           }
           catch(Exception)
           {}
           return elementList;
       }
       public  override void Setup()
       {
           string instPropName = "";
           // This value is read before the try block, so an exception here is not swallowed like
           // those below.
           double activeUOR = ((BMECObject)_bmECObject).GetActiveUorPerSub();
           try
           {
               if (SetRelatedSupportInstance())
               {
                   IECPropertyValue supMemPropVal = relatedInst.GetPropertyValue("TRANSFORMATION_MATRIX");

                   // When the matrix property is missing, the support-point copy and pipeRadius
                   // are skipped, but the dimensions are still read.
                   if (supMemPropVal != null)
                   {
                       IECStructValue supMemStruct = (IECStructValue)supMemPropVal;
                       // The matrix entries M03, M07 and M11 are taken as the x, y and z of the
                       // related support point.
                       DPoint3d relatedSupportPointWRTWorldCoordinateOrigin = DPoint3d.FromXYZ(supMemStruct["M03"].DoubleValue , supMemStruct["M07"].DoubleValue , supMemStruct["M11"].DoubleValue);

                       IECPropertyValue supportPointXProp = relatedInst.GetPropertyValue("SUPPORT_POINT_X");
                        IECPropertyValue supportPointYProp = relatedInst.GetPropertyValue("SUPPORT_POINT_Y");
                        IECPropertyValue supportPointZProp = relatedInst.GetPropertyValue("SUPPORT_POINT_Z");
                       _bmECObject.Instance["SUPPORT_POINT_X"].StringValue = supportPointXProp.StringValue;

                       _bmECObject.Instance["SUPPORT_POINT_Y"].StringValue = supportPointYProp.StringValue;

                       _bmECObject.Instance["SUPPORT_POINT_Z"].StringValue = supportPointZProp.StringValue;

                       DPoint3d pointWRTSupportCoordinateSystem = DPoint3d.FromXYZ(supportPointXProp.DoubleValue * activeUOR, supportPointYProp.DoubleValue * activeUOR, supportPointZProp.DoubleValue * activeUOR);
                       // pipeRadius is the straight-line distance between the matrix point and the
                       // scaled support point.
                       pipeRadius = relatedSupportPointWRTWorldCoordinateOrigin.Distance(ref pointWRTSupportCoordinateSystem);
                   }

                   instPropName = "LENGTH";
                   parentBoxLength = relatedInst.GetPropertyValue(instPropName).DoubleValue;

                   instPropName = "FLANGE_WIDTH";
                   parentBoxWidth = relatedInst.GetPropertyValue(instPropName).DoubleValue;

                   instPropName = "BOX_DISTANCE";
                   boxDistance = _bmECObject.Instance.GetPropertyValue(instPropName).DoubleValue;

                   instPropName = "BOX_HEIGHT";
                   boxHeight = _bmECObject.Instance.GetPropertyValue(instPropName).DoubleValue;

                   instPropName = "BOX_WIDTH";
                   boxWidth = _bmECObject.Instance.GetPropertyValue(instPropName).DoubleValue;
               }
           }
           catch (Exception)
           {}
       }

    }
}
