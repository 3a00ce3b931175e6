/*
 * Draws a plain check valve as one cylinder along +X between the two end preps, and serves as the
 * base of BallCheckValveDraw. Create3DElements refreshes mainOffset and runOffset from the ports
 * before sizing the cylinder. CreateInsulation widens both port diameters, sets
 * insulationThickness for one Create3DElements run, relabels the shapes as Insulation and sets the
 * thickness back to 0.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;
using OPM = Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// check valve draw geometry.
    /// </summary>
    public class CheckValveDraw : ValveDraw
    {
        public CheckValveDraw(FluidPort mainPort, FluidPort runPort, double compLength) : base(mainPort, runPort, compLength) { }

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
                runOffset = BMEndPrepHelper.GetEndPrepLength(runPort);

                DPoint3d center = DPoint3d.FromXYZ(mainOffset, 0, 0);
                // Length is mainLength + runLength less both offsets, e.g. 100 + 100 - 10 - 15 =
                // 175 placed at x = 10; the second size is twice the insulation thickness, 0 when
                // not insulating.
                Cylindrical checkvalue = new Cylindrical(mainPort.Diameter, insulationThickness * 2,
                    mainLength + runLength - runOffset - mainOffset, DPoint3d.FromXYZ(0, 0, 0), center, new DVector3d(1, 0, 0));
                List<ElementHolder> checkvalueElements = checkvalue.Create3DElements();
                if (checkvalueElements != null)
                    elementsList.AddRange(checkvalueElements);

                // Fabrication is the default label; CreateInsulation overwrites it.
                foreach (ElementHolder elem in elementsList)
                    elem.SetGraphicsType(BMdGraphicsType.Fabrication);
            }
            catch (System.Exception)
            {
            }

            // Exceptions are swallowed, so an empty list can also mean drawing failed.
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
            runPort.Diameter = runPort.Diameter + 2 * insulationThickness;
            this.insulationThickness = insulationThickness;
            elementsList.AddRange(Create3DElements());
            if (elementsList != null)
            {
                foreach (ElementHolder elem in elementsList)
                    elem.SetGraphicsType(BMdGraphicsType.Insulation);
            }
            // The widened diameters stay on the ports after the call.
            this.insulationThickness = 0;
            return elementsList;
        }
        #endregion
    }
}
