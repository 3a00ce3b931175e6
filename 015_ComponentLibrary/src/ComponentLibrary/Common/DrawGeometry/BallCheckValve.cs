/*
 * Draws a ball check valve as a straight body cylinder along +X with a sphere near its outlet end,
 * reusing the ports and lengths held by CheckValveDraw. Create3DElements first refreshes the
 * shared mainOffset and runOffset fields from the end-prep lengths, and both shapes are placed
 * after the main end prep. CreateInsulation widens both port diameters, sets insulationThickness
 * for one Create3DElements run, relabels the shapes and then sets the thickness back to 0.
 */
using System;

using ElementHolder = Bentley.Building.Mechanical.Components.ElementHolder;
using FluidPort = Bentley.Building.Mechanical.Components.FluidPort;
using BMechEndData = Bentley.Building.Mechanical.Components.BMechEndData;
using Bentley.Building.Mechanical.Api;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using OPM = Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// ball check valve draw geometry.
    /// </summary>
    public class BallCheckValveDraw : CheckValveDraw
    {
        public BallCheckValveDraw(FluidPort mainPort, FluidPort runPort, double compLength) : base(mainPort, runPort, compLength) { }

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

                // Body length between the two end preps; with main and run lengths of 100 and both
                // offsets 10 it is 180.
                double totalLength = mainLength + runLength - runOffset - mainOffset;
                DPoint3d center = DPoint3d.FromXYZ(mainOffset, 0, 0);
                Cylindrical mainBodyInlet = new Cylindrical(mainPort.Diameter, insulationThickness * 2,
                    totalLength, DPoint3d.FromXYZ(0, 0, 0), center, new DVector3d(1, 0, 0));
                List<ElementHolder> mainBodyInletElements = mainBodyInlet.Create3DElements();
                if (mainBodyInletElements != null)
                    elementsList.AddRange(mainBodyInletElements);

                // The ball sits seven eighths along the body, pulled back by 0.4 of any insulation
                // thickness; in the 180 example it lands at x = 10 + 157.5 = 167.5 when the
                // thickness is 0.
                DPoint3d ballcenter = DPoint3d.FromXYZ(mainOffset + (totalLength * 7 /8) - (insulationThickness * 0.4), 0, 0);
                // Radius is a quarter of the main diameter plus 0.4 of the insulation thickness,
                // so a 40 diameter port gives a 10 radius ball.
                ElementHolder ballCheckElement = bmApp.CreateSphereElement(ballcenter, (mainPort.Diameter * 1 / 4) + (insulationThickness * 0.4));
                if (ballCheckElement != null)
                    elementsList.Add(ballCheckElement);

                // Shapes are marked Fabrication here; CreateInsulation overwrites this with
                // Insulation afterwards.
                foreach (ElementHolder elem in elementsList)
                    elem.SetGraphicsType(BMdGraphicsType.Fabrication);
            }

            catch (System.Exception)
            {
            }

            // Any exception ends drawing early and the shapes made so far are returned.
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
            // Only the thickness is reset; the widened port diameters stay on the ports.
            this.insulationThickness = 0;
            return elementsList;
        }
        #endregion
    }
}
