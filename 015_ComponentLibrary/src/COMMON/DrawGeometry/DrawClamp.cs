/*
 * Builds the 3D body of a clamp as one cylinder, and builds its insulation as the same cylinder
 * from enlarged dimensions. Create3DElements tags every element it produces as equipment.
 * CreateInsulation grows diameter and length in the fields, calls Create3DElements, then retags
 * all results as insulation, so the insulation tag overwrites the equipment one.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    //! Class for drawing a Clamp, with insulation surrounding the body of the clamp
    public class DrawClamp : BaseGeometry
    {
        //!  Diameter of clamp
        protected double diameter;
        //!  Length of leg
        protected double length;

        public DrawClamp(double diameter, double length)
        {
            this.diameter = diameter; this.length = length;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> components = new List<ElementHolder>();
            try
            {
                // The clamp diameter is given for both diameter arguments, and the cylinder is
                // placed at minus half the length along X; the last argument is a fifth of the
                // diameter, negated, so a diameter of 100 gives -20.
                Cylindrical cylindrical = new Cylindrical(diameter, diameter, length,
                                                          DPoint3d.Zero,
                                                          DPoint3d.FromXYZ(-length / 2.0, 0, 0),
                                                          DVector3d.FromXYZ(1, 0, 0),
                                                          (-diameter) * 0.20);
                List<ElementHolder> cylinder = cylindrical.Create3DElements();
                
               if (cylinder != null)
               {
                    foreach (ElementHolder holder in cylinder)
                   {
                       holder.SetGraphicsType(BMdGraphicsType.BMdGraphicsTypeEquipment, false);
                   }
                   components.AddRange(cylinder);
                } 
            }
            catch (Exception ex)
            {
            }
            // If anything inside the try throws, the exception is discarded and whatever was added
            // so far, possibly nothing, is returned.
            return components;
        }

        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> components = new List<ElementHolder>();
            // The growth is written back to the fields, so every call enlarges further: diameter
            // 50 with thickness 10 becomes 70, then 90 on a second call.
            this.diameter += insulationThickness * 2;
            this.length += insulationThickness * 2;
            components = Create3DElements();
            if (components != null)
            {
                foreach (ElementHolder holder in components)
                {
                    holder.SetGraphicsType(BMdGraphicsType.BMdGraphicsTypeInsulation, false);
                }
            }
            return components;
        }
    }
}
