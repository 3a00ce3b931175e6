/*
 * Models a flow orifice plate as a single cylinder of the given length and outer diameter along +X
 * from the origin. Its wall offset comes from the difference between the plate diameter and the
 * main port diameter. Create3DElements returns null when the length is below 0.001, and an empty
 * or partial list if an exception occurs. CreateInsulation widens the stored diameter by twice the
 * insulation thickness and returns Create3DElements' output retagged as insulation.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    class DrawFlowOrificePlate : BaseGeometry
        {
        protected FluidPort mainPort;
        protected double length;
        protected double diameter;

        public DrawFlowOrificePlate(FluidPort mainPort, double length, double diameter)
            {
            this.mainPort = new FluidPort( mainPort);
            this.length = length;
            this.diameter = diameter;
            }
        #region BaseGeometry implementation
        /// <summary>
        /// Return 3D element for the equipment.
        /// </summary>
        /// <returns>List of ElementHolders</returns>
        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> retElements = new List<ElementHolder>();

            try
                {
                // Lengths under 0.001 yield null rather than an empty list, so callers must handle
                // null.
                if (length < 0.001)
                    return null;

                // Half the difference between the plate and port diameters; 8 and 6 give 1.
                double offset = (diameter - mainPort.Diameter) / 2;

                // Values under 0.001 become 0, including negative ones when the port is wider than
                // the plate.
                if (offset < 0.001) 
                    offset = 0;

                Cylindrical oCylinder = new Cylindrical(diameter, diameter, length,
                                                        DPoint3d.Zero, DPoint3d.Zero,
                                                        DVector3d.FromXYZ (1.0, 0.0, 0.0), offset);
                List<ElementHolder> oCylinderCol = oCylinder.Create3DElements();
                if (oCylinderCol != null)
                    retElements.AddRange(oCylinderCol);

                foreach (ElementHolder aHolder in retElements)
                    aHolder.SetGraphicsType(BMdGraphicsType.Solid, false);
                }
            catch (Exception)
                { }
            return retElements;
            }
        /// <summary>
        /// Return insulation 3D element for the equipment.
        /// </summary>
        /// <param name="insulationThickness"></param>
        /// <returns>List of ElementHolders</returns>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            List<ElementHolder> retElements = new List<ElementHolder>();
            
            // Only the diameter grows. Length and port diameter stay, so the offset computed in
            // Create3DElements rises by the insulation thickness.
            diameter = diameter + insulationThickness * 2.00;
            Cylindrical oCylinder = new Cylindrical(diameter, diameter, length,
                                DPoint3d.Zero, DPoint3d.Zero,
                                DVector3d.FromXYZ  (1.0, 0.0, 0.0), 0.0);
            List<ElementHolder> oCylinderCol = oCylinder.Create3DElements();
            if (oCylinderCol != null)
                retElements.AddRange(oCylinderCol);

            // retElements is reassigned to this result. With a length below 0.001 it is null and
            // is returned as is.
            retElements = Create3DElements();
            if (retElements != null)
                {
                foreach (ElementHolder aHolder in retElements)
                    aHolder.SetGraphicsType(BMdGraphicsType.Insulation, false);
                }
            return retElements;
            }
        #endregion
        }
    }
