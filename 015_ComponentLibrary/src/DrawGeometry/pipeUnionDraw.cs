/*
 * Draws a pipe union as an eight-sided prism at a given location plus the straight run geometry
 * from RoundLinear, with all elements set to by-level graphics.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
public class pipeUnionDraw : RoundLinear
    {
     
        /// <summary>
        /// Turned into the prism's size as flats / 2.414; e.g. 48 gives about 19.88.
        /// </summary>
        private double flats;
        private double thickness;
        DPoint3d location;

        /// <summary>
        /// Leaves flats, thickness and location at their default values.
        /// </summary>
        public pipeUnionDraw()
        { }
        public pipeUnionDraw( double length, FluidPort mainPort, FluidPort runPort,double flats, double thickness, DPoint3d location): base(length,mainPort,runPort)
        {
          
            this.flats = flats;
            this.thickness = thickness;
            this.location = location;
        
        
        }
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> listElements = new List<ElementHolder>();
            // There is no try block here, so an exception from the prism or the base drawing
            // reaches the caller.
            Prism Turnbuckle = new Prism(flats / 2.414, thickness, 8, true, location);
            List<ElementHolder> Turnb = Turnbuckle.Create3DElements();
            if (Turnb != null)
                listElements.AddRange(Turnb);

                // Base geometry is appended after the prism, so the prism's elements come first in
                // the list.
                List<ElementHolder> baseElements = base.Create3DElements();
                if (baseElements != null)
                    listElements.AddRange(baseElements);

            foreach (ElementHolder eholder in listElements)
            {
                eholder.SetGraphicsType(BMdGraphicsType.eByLevel,false);
            }
            return listElements;
        }
        public override System.Collections.Generic.List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> listElementHolder = new System.Collections.Generic.List<ElementHolder>();
            this.insulationThickness = insulationThickness;
            // All sizes change in place; thickness grows by 2t while location.X moves back by t,
            // e.g. t = 5 turns a thickness of 20 at X = 50 into 30 starting at X = 45.
            nominalDiameter = nominalDiameter + (insulationThickness * 2);
            runDiameter = runDiameter + (insulationThickness * 2);
            thickness = thickness + (insulationThickness * 2);
            flats = flats + (insulationThickness * 2);
            location.X = location.X - insulationThickness;
            listElementHolder = Create3DElements();
            if (listElementHolder != null)
            {
                foreach (ElementHolder eholder in listElementHolder)
                {
                    eholder.SetGraphicsType(BMdGraphicsType.eGap, false);
                }
            }
            return listElementHolder;
        }
    }
}
