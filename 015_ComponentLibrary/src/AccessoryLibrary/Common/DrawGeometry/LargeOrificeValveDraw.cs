/*
 * Draws a straight valve along +X from four coaxial pieces laid end to end after the port's
 * end-prep offset. An inlet shell at the port diameter covers the first 10% of the stored length,
 * a body 1.4 times the port diameter covers 10–60%, a compDiameter section 60–80%, and a second
 * 1.4× body 80–100%. Create3DElements tags the pieces physical. CreateInsulation widens the
 * diameters, redraws and retags them as insulation.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class LargeOrificeValveDraw : BaseGeometry
    {
        protected double valveLength;
        protected double compDiameter;
        protected FluidPort mainPort;
        protected double mainOffset;

        #region methods

        public LargeOrificeValveDraw(FluidPort mainPort, double valveLength, double compDiameter)
        {
            this.mainPort = new FluidPort(mainPort);
            this.compDiameter = compDiameter; 
            this.mainOffset = BMEndPrepHelper.GetEndPrepLength(mainPort);
            // The stored length excludes the end prep so that the pieces end at the caller's full
            // valveLength; e.g. 120 with a 20 end prep stores 100.
            this.valveLength = valveLength - this.mainOffset;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementHolders = new List<ElementHolder>();
            
            try
            {
                DPoint3d location = DPoint3d.FromXYZ(mainOffset, 0.0, 0.0);
                DVector3d direction = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                // With offset 20 and stored length 100, the four pieces span x=20–30, 30–80,
                // 80–100 and 100–120.
                Cylindrical cylindrical = new Cylindrical(mainPort.Diameter, mainPort.Diameter, valveLength * 0.1, 0.0, location, direction);
                elementHolders.AddRange(cylindrical.Create3DElements());

                location = DPoint3d.FromXYZ(mainOffset + valveLength * 0.1, 0.0, 0.0);
                SolidCylinder solidCylinder = new SolidCylinder(mainPort.Diameter * 1.4, mainPort.Diameter * 1.4, valveLength * 0.5, DPoint3d.FromXYZ(0.0, 0.0, 0.0), location, direction);
                elementHolders.AddRange(solidCylinder.Create3DElements());

                location = DPoint3d.FromXYZ(mainOffset + valveLength * 0.6, 0.0, 0.0);
                solidCylinder = new SolidCylinder(compDiameter,compDiameter,valveLength * 0.2,DPoint3d.FromXYZ(0.0, 0.0, 0.0),location,direction);
                elementHolders.AddRange(solidCylinder.Create3DElements());

                location = DPoint3d.FromXYZ(mainOffset + valveLength * 0.8, 0.0, 0.0);
                solidCylinder = new SolidCylinder(mainPort.Diameter * 1.4, mainPort.Diameter * 1.4, valveLength * 0.2, DPoint3d.FromXYZ(0.0, 0.0, 0.0), location, direction);
                elementHolders.AddRange(solidCylinder.Create3DElements());

                
                foreach (ElementHolder tmp in elementHolders)
                {
                    tmp.SetGraphicsType(BMdGraphicsType.Physical, false);
                }
            }
            catch (Exception ex)
            {
                String exceptionString = ex.Message;
            }
            return elementHolders;
        }

        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> elementHolders = new List<ElementHolder>();
            // Widening mainPort.Diameter also widens both 1.4× bodies: port 40 with thickness 5
            // gives 50, so each body is 70. Lengths are unchanged, and only insulationThickness is
            // reset afterward, so the diameters stay enlarged.
            this.mainPort.Diameter += (2.0 * insulationThickness);
            this.compDiameter += (2.0 * insulationThickness);
            this.insulationThickness = insulationThickness;

            elementHolders.AddRange(Create3DElements());

            if (elementHolders != null)
            {
                foreach (ElementHolder eh in elementHolders)
                {
                    eh.SetGraphicsType(BMdGraphicsType.Insulation, false);
                }
            }

            this.insulationThickness = 0;

            return elementHolders;
        }

        #endregion methods
    }
}
