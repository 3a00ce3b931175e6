/*
 * Builds the solid for a blind hub along +X. An open cylinder fills the first 80% of the drawn
 * length, and a solid cylinder narrowing to half the diameter fills the last 20%. The constructor
 * subtracts the main port's end-prep length from the overall length, so the body starts at that
 * offset and still ends at the full length. CreateInsulation enlarges the stored length, diameter
 * and port diameter in place, then calls Create3DElements again and retags the result as
 * insulation.
 */
using System.Collections.Generic;

using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;


namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    public class DrawBlindHub : BaseGeometry
        {
        protected FluidPort mainPort;
        protected double length;
        protected double mainOffset;
        protected double diameter;

        public DrawBlindHub(FluidPort mainPort, double length, double diameter)
            {
            // Built through the FluidPort constructor from the caller's port rather than stored as
            // the same reference; CreateInsulation later changes its Diameter.
            this.mainPort = new FluidPort(mainPort);
            this.length = length;
            this.diameter = diameter;
            // End-prep length at the main port. The body is shifted by it and the drawn length
            // shortened by it: a length of 10 with an end prep of 1 draws 9 units, from X = 1 to X
            // = 10.
            this.mainOffset = BMEndPrepHelper.GetEndPrepLength(mainPort);
            this.length -= mainOffset;
            }
        /// <summary>
        /// Return 3D element for the equipment.
        /// </summary>
        /// <returns>List of ElementHolders</returns>
        public override List<ElementHolder> Create3DElements()
            {   
            List<ElementHolder> retElements = null;

            // The first segment starts at X = mainOffset and runs 0.8 of the drawn length along
            // +X.
            DPoint3d orientation = DPoint3d.FromXYZ (this.mainOffset, 0, 0);
            Cylindrical oCylinder = new Cylindrical(this.diameter, this.diameter, this.length * 0.8,
                        0.0, orientation, DVector3d.FromXYZ (1, 0, 0)); 
            List<ElementHolder> oCylinderCol = oCylinder.Create3DElements();
            
            // The second segment begins where the first ends. With mainOffset 1 and a drawn length
            // of 9 it starts at X = 8.2 and is 1.8 long, tapering from the full diameter to half
            // of it.
            orientation =DPoint3d.FromXYZ ( this.mainOffset + (this.length * 0.8), 0, 0);
            SolidCylinder oCylinder1 = new SolidCylinder(this.diameter, this.diameter * 0.50 , this.length * 0.20,
                        0.0, orientation, DVector3d.FromXYZ (1,0,0)); 
            oCylinderCol.AddRange(oCylinder1.Create3DElements());

            retElements = new List<ElementHolder>();

            if (oCylinderCol != null)
                {
                foreach (ElementHolder aHolder in oCylinderCol)
                    {
                    // Every piece is tagged solid here; CreateInsulation retags the same holders
                    // afterwards.
                    aHolder.SetGraphicsType(BMdGraphicsType.Solid, false);
                    }
                retElements.AddRange(oCylinderCol);
                }

            return retElements;

            }
        #region BaseGeometry implementation
        /// <summary>
        /// Create 3D Insulation.
        /// </summary>
        /// <param name="insulationThickness"></param>
        /// <returns>List of Insulation element holders</returns>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            List<ElementHolder> retElements = new List<ElementHolder>();

            // These fields change permanently, so each further call adds the thickness again.
            // Length grows by one thickness and diameters by two, one per side.
            this.length += insulationThickness;
            this.diameter += insulationThickness * 2.00;
            this.mainPort.Diameter += insulationThickness * 2.00;

            retElements = this.Create3DElements();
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
