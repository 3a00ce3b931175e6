/*
 * Draws a flap valve from the main port only, as a body cylinder along +X and a short disk
 * cylinder near the inlet. Create3DElements first refreshes mainOffset from the port's end prep,
 * and both shapes are placed from it. CreateInsulation widens the main diameter, sets
 * insulationThickness for one Create3DElements run, relabels the shapes as Insulation and resets
 * the thickness to 0.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using OPM = Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// Flap valve component draw geometry .
    /// </summary>
    public class FlapValveDraw : ValveDraw
    {
        /// <summary>
        /// Flap Valve draw – Contains draw3d elements and insulation
        /// </summary>
        /// <param name="mainPort">main fluid port</param>
        /// <param name="compLength">Length of the valve</param>
        public FlapValveDraw(FluidPort mainPort, double compLength) : base(mainPort, compLength) { }

        #region Overridden Methods, Create3DElements and CreateInsulation

        /// <summary>
        /// Create 3d elements based on the relevant structures
        /// </summary>
        /// <returns>Created element holders</returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementsList = new List<ElementHolder>();
            try
            {
                mainOffset = BMEndPrepHelper.GetEndPrepLength(mainPort);
                // The body is placed at twice the end-prep length and is mainLength plus that
                // length long; with mainOffset 5 and mainLength 50 it is placed at x = 10 and is
                // 55 long.
                DPoint3d center = DPoint3d.FromXYZ(mainOffset * 2, 0, 0);
                // The second size argument is the raw insulation thickness, not doubled as in
                // CheckValveDraw.
                Cylindrical flapvalue = new Cylindrical(mainPort.Diameter, insulationThickness, mainLength + mainOffset, DPoint3d.FromXYZ(0, 0, 0), center, new DVector3d(1, 0, 0));
                List<ElementHolder> flapvalueElements = flapvalue.Create3DElements();
                if (flapvalueElements != null)
                    elementsList.AddRange(flapvalueElements);

                // The disk uses the full main diameter for both sizes and its length equals
                // mainOffset; it is placed at mainOffset shifted by any insulation thickness, so
                // at x = 5 in the example when not insulating.
                DPoint3d Diskcenter = DPoint3d.FromXYZ(mainOffset + insulationThickness, 0, 0);
                Cylindrical disk = new Cylindrical(mainPort.Diameter, mainPort.Diameter, mainOffset, DPoint3d.FromXYZ(0, 0, 0), Diskcenter, new DVector3d(1, 0, 0));
                List<ElementHolder> diskElements = disk.Create3DElements();
                if (diskElements != null)
                    elementsList.AddRange(diskElements);

                foreach (ElementHolder elem in elementsList)
                    elem.SetGraphicsType(BMdGraphicsType.Fabrication);
            }
            catch (System.Exception)
            {
            }

            // Exceptions are swallowed, returning whatever shapes were built before the failure.
            return elementsList;
        }

        /// <summary>
        /// Create Rectangular Valve Insulation with Value Parameters
        /// </summary>
        /// <param name="insulationThickness">insulation thickness</param>
        /// <returns>Created Insulation Element</returns>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> elementsList = new List<ElementHolder>();
            mainPort.Diameter = mainPort.Diameter + 2 * insulationThickness;
            this.insulationThickness = insulationThickness;
            elementsList.AddRange(Create3DElements());
            if (elementsList != null)
            {
                foreach (ElementHolder elem in elementsList)
                    elem.SetGraphicsType(BMdGraphicsType.Insulation);
            }
            // Only the thickness is reset; mainPort keeps the widened diameter.
            this.insulationThickness = 0;
            return elementsList;
        }
        #endregion
    }
}
