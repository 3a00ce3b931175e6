using System.Collections.Generic;

using Bentley.Building.Mechanical;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    /// <summary>
    /// A ring spacer body with a rectangular handle plate added along +Y.
    /// </summary>
    class DrawSpacer : DrawRingSpacer
        {
        protected double centerToEnd;
        protected double handleWidth;
        protected double handleLocationOffset;

        public DrawSpacer(double length, double outSideDiameter, double insideDiameter, double centerToEnd, double handleWidth)
            :base(length, outSideDiameter, insideDiameter)
            {
            this.centerToEnd = centerToEnd;
            this.handleWidth = handleWidth;
            //Spacer handle should not overload the Spacer if major diameter is the inner diameter.
            this.handleLocationOffset = this.insideDiameter / 2;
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

            //Spacer major Diameter.
            //Spacer body.
            retElements = base.Create3DElements();

            //Spacer Handle.
            double plateLocation = this.centerToEnd - this.outSideDiameter / 2; //Move the plate closer to the Spacer body.
            // Handle length example: centerToEnd 20, OD 10 and ID 8 give 20 - 5 + 1 = 16.
            plateLocation+= (this.outSideDiameter - this.insideDiameter) / 2; //Use the same location as the main side.
            compEndData.Width = this.handleWidth;
            compEndData.Depth = this.length;
            compEndData.Shape = BMdEndShape.Rectangular;
            // The handle is centred on the spacer's length. Its Y start uses handleLocationOffset,
            // which is fixed from the inside diameter given at construction.
            DPoint3d handlePoint = DPoint3d.FromXYZ(this.length / 2, this.handleLocationOffset, 0);
            // The plate is as deep as the spacer is long, and handleWidth wide.
            Plate handle = new Plate(plateLocation, compEndData.Depth, compEndData.Width, 0, handlePoint, DVector3d.FromXYZ (0,1,0));
            retElements.AddRange(handle.Create3DElements());
                
            // Create the element
            ElementHolder elemHolder = gathered.Create();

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

            this.insideDiameter = this.outSideDiameter;
            this.outSideDiameter = this.outSideDiameter + insulationThickness * 2.00;

            // Only the ring body is drawn as insulation; no handle is added here.
            retElements = base.Create3DElements();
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
