/*
 * Builds a valve body along +X from three solids: a short inlet cylinder at the port diameter, a
 * sphere of compDiameter, and an outlet cylinder of outletDiameter that runs to the end of the
 * valve. The constructor stores the sizes and shifts the start past the port's end-prep length.
 * Create3DElements lays the pieces end to end from that offset and tags them physical.
 * CreateInsulation widens every diameter, reruns Create3DElements and retags the result as
 * insulation.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class DoubleActingValveDraw : BaseGeometry
    {
        protected double valveLength;
        protected double compDiameter;
        protected double outletDiameter;
        protected FluidPort mainPort;
        protected double mainOffset;

        #region methods

        public DoubleActingValveDraw(FluidPort mainPort, double valveLength, double compDiameter, double outletDiameter)
        {
            this.mainPort = new FluidPort(mainPort);
            this.compDiameter = compDiameter; 
            this.outletDiameter = outletDiameter; 
            this.mainOffset = BMEndPrepHelper.GetEndPrepLength(mainPort);
            // The stored length excludes the end prep, and mainOffset is added back to every X
            // position, so the drawn run ends at the caller's full valveLength; e.g. 100 with a 10
            // end prep stores 90, drawn from x=10 to x=100.
            this.valveLength = valveLength - this.mainOffset;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementHolders = new List<ElementHolder>();

            try
            {
                DPoint3d location = DPoint3d.FromXYZ(mainOffset, 0.0, 0.0);
                DVector3d direction = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                SolidCylinder solidCylinder = new SolidCylinder(mainPort.Diameter, mainPort.Diameter, valveLength * 0.1, DPoint3d.FromXYZ(0.0, 0.0, 0.0), location, direction);
                elementHolders.AddRange(solidCylinder.Create3DElements());

                // The sphere centre sits one radius past the inlet's end so that the sphere
                // touches it; with offset 10, stored length 90 and compDiameter 20, the inlet
                // spans 10–19 and the sphere 19–39.
                location = DPoint3d.FromXYZ(mainOffset + valveLength * 0.1 + compDiameter / 2.0, 0.0, 0.0);
                ElementHolder elementHolder10 = bmApp.CreateSphereElement(location, compDiameter / 2.0);
                if (elementHolder10 != null)
                {
                    elementHolders.Add(elementHolder10);
                }

                location = DPoint3d.FromXYZ(mainOffset + valveLength * 0.1 + compDiameter, 0.0, 0.0);
                // The outlet starts at the sphere's far side and takes the rest of the stored
                // length; in the same example it spans 39–100 (length 61).
                solidCylinder = new SolidCylinder(outletDiameter, outletDiameter, (valveLength - (valveLength * 0.1 + compDiameter)), DPoint3d.FromXYZ(0.0, 0.0, 0.0), location, direction);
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
            // Each diameter grows by twice the thickness (50 with thickness 5 gives 60), while
            // lengths stay the same. Only insulationThickness is reset below, so the diameter
            // fields keep their enlarged values after this call.
            this.mainPort.Diameter += (2.0 * insulationThickness);
            this.compDiameter += (2.0 * insulationThickness);
            this.outletDiameter += (2.0 * insulationThickness);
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
