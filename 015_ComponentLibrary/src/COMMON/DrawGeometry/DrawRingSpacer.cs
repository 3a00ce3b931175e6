using System.Collections.Generic;

using Bentley.Building.Mechanical;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// Draws a ring spacer as one gathered cylindrical surface, outSideDiameter wide and length
    /// long, with the bore expressed as a negative offset.
    /// </summary>
    class DrawRingSpacer : BaseGeometry
        {
        protected double length;
        protected double outSideDiameter;
        protected double insideDiameter;

        public DrawRingSpacer(double length, double outSideDiameter, double insideDiameter)
            {
            this.length = length;
            this.outSideDiameter = outSideDiameter;
            this.insideDiameter = insideDiameter;
            }
        #region BaseGeometry implementation
        /// <summary>
        /// Return 3D element for the equipment.
        /// </summary>
        /// <returns>List of ElementHolders</returns>
        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> retElements = new List<ElementHolder>();
            BMechEndData compEndData = new BMechEndData();
            BMGatheredElement gathered = bmApp.CreateGatheredElement();

            // Re-init with override of dimension data.
            compEndData.Width = this.outSideDiameter;
            // Equal width and depth keep the section round.
            compEndData.Depth = compEndData.Width;
            compEndData.Shape = BMdEndShape.Cylinder;
            gathered.Cursor.Initialize();

            // Create the main item  
            gathered.Cursor.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            DMatrix3d orient = DMatrix3d.Identity;
            gathered.Cursor.Orientation = orient;

            double offset;
            // The real bore is only used when the inside diameter lies strictly between half and
            // all of the outside diameter. OD 10 with ID 8 gives -1. Any other ID uses -10 /
            // 2.001, about -4.9975.
            if ((this.insideDiameter < this.outSideDiameter) &&
                (this.insideDiameter > (this.outSideDiameter / 2)))
                offset = (this.insideDiameter - this.outSideDiameter) / 2; 
            else
                //For some reason, if a zero offset is given that does not work. 
                //In that case put in a small offset to run the
                //pipe passed the Spacer and make it a hole.
                 offset = -1.0 * this.outSideDiameter / 2.001;

            // The same end data is passed for both ends, so the surface does not taper.
            gathered.AddSurface(compEndData, compEndData,
                DPoint3d.FromXYZ(0.0, 0.0, 0.0), 
                BMdGraphicsType.Solid, default(BMdComponentType), length, offset);


            // Create the element
            ElementHolder elemHolder = gathered.Create();

            // If creation fails, an empty list is returned.
            if (elemHolder != null)    // Make sure we created the item
                {
                // By definition everything is solid
                elemHolder.SetGraphicsType(BMdGraphicsType.Solid, false);
                // Add it to the return collection
                retElements.Add(elemHolder);
                }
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

            // The old outside diameter becomes the bore, so the ring is as thick as the
            // insulation. OD 10 with 0.5 gives ID 10, OD 11 and offset -0.5. A thickness of zero
            // or less makes ID ≥ OD, which falls back to the near-full-radius hole.
            this.insideDiameter = this.outSideDiameter;
            this.outSideDiameter = this.outSideDiameter + insulationThickness * 2.00;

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
