/*
 * Draws a lap joint flange as two cylindrical shells sharing one bore. A flange ring flangeOD wide
 * and flangeThickness thick sits at the origin, and a thin collar of the same thickness starts at
 * X = flangeThickness. The collar's outside is taken as 1.2 times the bore. Create3DElements
 * returns null when length is under 0.001 and swallows exceptions. CreateInsulation moves the bore
 * out to the collar's outside, grows the flange and collar sizes, and returns the redrawn shapes
 * tagged as insulation.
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
    class DrawLapJointFlange : BaseGeometry
        {
        protected double length;
        protected double flangeThickness;
        protected double flangeOD;
        protected double innerDiameter;
        protected double outerDiameter;

        public DrawLapJointFlange(double length, double flangeThickness, double flangeOD, double outerDiameter)
            {
            this.length = length;
            this.flangeThickness = flangeThickness;
            this.flangeOD = flangeOD;
            // The constructor's outerDiameter argument becomes the bore, and the collar outside is
            // 20% larger: 10 gives a collar of 12.
            this.innerDiameter = outerDiameter;
            this.outerDiameter = outerDiameter * 1.2;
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
                // length only gates drawing here and sizes neither shell. Below 0.001 the method
                // returns null.
                if (length < 0.001)
                    return null;

                // Flange wall from rim to bore: flangeOD 20 and a bore of 10 give 5, negated for
                // the shell. Values under 0.001 become 0.
                double offset = (flangeOD - innerDiameter) / 2;
                if (offset < 0.001)
                    offset = 0;

                CylindricalShell oCylShell = new CylindricalShell(DPoint3d.Zero, DMatrix3d.Identity, 
                                flangeThickness, flangeOD, flangeOD, -1.0 * offset,true); 
                List<ElementHolder> oCylShellCol =oCylShell.Create3dElements();
                if (oCylShellCol != null)
                    retElements.AddRange(oCylShellCol);

                // Collar wall, for example (12 - 10) / 2 = 1. The collar starts at X =
                // flangeThickness, so it sits behind the flange ring.
                offset = (outerDiameter - innerDiameter) / 2;
                CylindricalShell oCylShell1 = new CylindricalShell(DPoint3d.FromXYZ(flangeThickness, 0, 0), DMatrix3d.Identity,
                                flangeThickness, outerDiameter, outerDiameter, -1.0 * offset, true);
                List<ElementHolder> oCylShellCol1 = oCylShell1.Create3dElements();
                if (oCylShellCol1 != null)
                    retElements.AddRange(oCylShellCol1);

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
            //Update insulation thickness to common data for the equipment
            flangeThickness = flangeThickness + insulationThickness;
            flangeOD = flangeOD + insulationThickness * 2.00;
            // The bore becomes the old collar outside, so the insulation shells wrap the collar.
            // Bore 10, collar 12 and thickness 1 give a bore of 12 and a collar of 14.
            innerDiameter = outerDiameter;
            outerDiameter = outerDiameter + insulationThickness * 2.00;

            List<ElementHolder> oCylShellCol1 = Create3DElements();
            if (oCylShellCol1 != null)
                retElements.AddRange(oCylShellCol1);

            // retElements is reassigned from this second call, and its result is what gets tagged
            // and returned.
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
