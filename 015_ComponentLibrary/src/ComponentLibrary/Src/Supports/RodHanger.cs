/*
 * Builds a rod hanger from a curved pad at the pipe, a vertical rod running down to a total
 * height, and a horizontal cross rod at the bottom. Setup takes the base diameter from the related
 * pipe's OUTSIDE_DIAMETER and derives the base thickness as 5 percent of that diameter. It reads
 * the width, rod diameter and total height from this component. Create3DElements records the top
 * of the pipe as the support point, then places the pad, the rod and the cross rod. Last, it
 * records the length and applies symbology.
 */
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using System;
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class RodHanger : Supports
    {
        protected double hangerBaseDiameter;
        protected double hangerBaseWidth;
        protected double rodDiameter;
        protected double rodLength;
        protected double hangerBaseThickness;
       
        public RodHanger()
        {
            _app = new BMApplication();
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> graphics = new List<ElementHolder>();
            try
            {
                this.Setup();
                _app.CreateGatheredElement();
                double x = 0.0, y = 0.0, z = 0.0;
                DVector3d nextDir = DVector3d.FromXYZ(0.0, 0.0, -1), padDir = DVector3d.FromXYZ(1, 0.0, 0.0);
                x = z = 0.0;
                y = hangerBaseDiameter * 0.5;
                // The arguments are (z, z, y), which gives (0, 0, D/2), the top of the pipe, as
                // the support point.
                currentLocation = DPoint3d.FromXYZ(z, z, y);
                SetSupportPoint(currentLocation);
                x = hangerBaseWidth / 4;
                y = 0.0;
                currentLocation = DPoint3d.FromXYZ(-x, y, z);
                // The pad is shifted back a quarter of its width, uses the pipe radius, and sweeps
                // a full 2π.
                PadPlate pad = new PadPlate(hangerBaseWidth, hangerBaseDiameter * 0.5, hangerBaseThickness, currentLocation, padDir, (2 * Math.PI));                
                graphics.AddRange(pad.Create3DElements());
                x = 0.0;
                // The rod starts below the pipe and the base; for example, D 100 and base
                // thickness 5 give z = 55.
                z = hangerBaseThickness + hangerBaseDiameter / 2;
                currentLocation = DPoint3d.FromXYZ(x, y, -z);
                
                // This raises TOTAL_HEIGHT to at least D/2 plus the base thickness, so the rod
                // length below is never negative and is zero at the minimum.
                if (hangerBaseDiameter / 2 + hangerBaseThickness > rodLength)
                {
                    rodLength = hangerBaseDiameter / 2 + hangerBaseThickness; 
                }
                // The rod runs down from -55 for rodLength - 55; with TOTAL_HEIGHT 300 that is
                // 245, ending at z = -300.
                Cylindrical cyl0 = new Cylindrical(rodDiameter, rodDiameter, rodLength - hangerBaseThickness - hangerBaseDiameter / 2, 0.0, currentLocation, nextDir);
               
                graphics.AddRange(cyl0.Create3DElements());
                x = hangerBaseDiameter / 2;
                // The cross rod is centred half a rod diameter below the rod's end; rod diameter
                // 10 gives z = -305, starting at x = -D/2 and running D along +x.
                z = rodLength + rodDiameter / 2;
                currentLocation = DPoint3d.FromXYZ(-x, y, -z);
                
                Cylindrical cyl1 = new Cylindrical(rodDiameter, rodDiameter, hangerBaseDiameter, 0.0, currentLocation, padDir);
                
                graphics.AddRange(cyl1.Create3DElements());
                // Set Symbology and Category
                currentLocation = DPoint3d.FromXYZ(0, 0, 0);
                ElementHolder pstring = _app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                graphics.Add(pstring);
                // Example: 300 + 10 = 310, which reaches the underside of the cross rod.
                supportLength = rodLength + rodDiameter;
                SetSupportLength(supportLength);
                SetTypeAndSymbology(ref graphics);              
            }
            catch (Exception ex)
            {
            }
            return graphics;
        }

        public override void Setup()
        {
            string prop = "";
            try
            {
                if (SetPipeDiameter())
                {
                    // The base thickness is 5 percent of the related pipe's OUTSIDE_DIAMETER; a
                    // diameter of 100 gives 5.
                    hangerBaseThickness = 0.05 * relatedInst.GetPropertyValue("OUTSIDE_DIAMETER").DoubleValue;
                    // Component's Diameter
                    prop = "HangerBase_Diameter";
                    // The diameter comes from the related instance's OUTSIDE_DIAMETER, not from
                    // the property named in prop.
                    hangerBaseDiameter = relatedInst.GetPropertyValue("OUTSIDE_DIAMETER").DoubleValue;
                    // Component's Width
                    prop = "HangerBase_Width";
                    hangerBaseWidth = (_bmECObject.Instance.GetPropertyValue(prop).DoubleValue);
                    // Component's Rod diameter
                    prop = "Rod_Diameter";
                    rodDiameter = (_bmECObject.Instance.GetPropertyValue(prop).DoubleValue);
                    // Total length
                    prop = "TOTAL_HEIGHT";
                    // TOTAL_HEIGHT is measured down from the origin; Create3DElements may enlarge
                    // rodLength, and the next Setup call reads it again.
                    rodLength = (_bmECObject.Instance.GetPropertyValue(prop).DoubleValue);
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
