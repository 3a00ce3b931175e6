/*
 * Draws a radial round tee: main and run lie in one line along X, and the branch turns off through
 * a quarter arc built by a CoplanarRadialTeeComponent. It reuses RoundTeeDraw's constructor, so
 * lengths arrive already trimmed by end preparation offsets, and it only replaces the drawing and
 * insulation methods. The output is the tee solids, then one straight centerline for main plus run
 * and an arc centerline for the branch.
 */
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System;
using System.Collections.Generic;

#region M_BUILDINGDESIGNMECHANICAL
namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class RadialRoundTeeDraw : RoundTeeDraw
    {
        /// <summary>
        /// This is the branch turn angle passed to the tee component; the arc centerline uses half
        /// of it, 45 degrees, for its middle point.
        /// </summary>
        const double RADIAL_TEE_ANGLE = 90.0;
        /// <summary>
        /// Ports stay null, so Create3DElements would stop in its catch block and return an empty
        /// list.
        /// </summary>
        public RadialRoundTeeDraw()
        {

        }

        public RadialRoundTeeDraw(double mainLength, double runLength, double branchLength, FluidPort mainPort, FluidPort runPort, FluidPort branchPort)
            : base(mainLength, runLength, branchLength, mainPort, runPort, branchPort)
        {

        }
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            try
            {
                DPoint3d end = DPoint3d.FromXYZ(mainLength + mainOffsetLength, 0, 0);

                DPoint3d mainStartPoint = DPoint3d.FromXYZ(mainOffsetLength, 0, 0);

                // Since tan 45° is 1, the branch radius equals branchLength.
                double hBranchOffset = branchLength / Math.Tan(Angle.DegreesToRadians(45));
                CoplanarRadialTeeComponent tee = new CoplanarRadialTeeComponent(mainPort.Diameter, runPort.Diameter,
                                                                                branchPort.Diameter, mainLength,
                                                                                runLength, branchLength, mainStartPoint,
                                                                                DVector3d.FromXYZ(1, 0, 0),
                                                                                hBranchOffset, RADIAL_TEE_ANGLE);
                List<ElementHolder> teeElements;
                teeElements = tee.Create3DElements();
                if (teeElements != null)
                {
                    foreach (ElementHolder element in teeElements)
                        element.SetGraphicsType(BMdGraphicsType.BMGT_COMPONENT, false);
                    elements.AddRange(teeElements);
                }
                //For the centerline
                DPoint3d[] ptArray = new DPoint3d[2];
                ptArray[0] = mainStartPoint;
                // A single straight centerline covers main and run together, from mainStartPoint
                // to mainOffsetLength + mainLength + runLength.
                ptArray[1] = DPoint3d.FromXYZ(runLength + mainLength + mainOffsetLength, ptArray[0].Y, ptArray[0].Z);
                ElementHolder mainCenterLineElement = bmApp.CreateLineElement(ptArray[0], ptArray[1]);

                if (mainCenterLineElement != null)
                {
                    mainCenterLineElement.SetGraphicsType(BMdGraphicsType.BMGT_CENTERLINE, false);
                    elements.Add(mainCenterLineElement);
                }

                DPoint3d tmpTertiaryPoint = mainStartPoint;
                // The middle arc point lies 45° along a circle of radius hBranchOffset centered
                // hBranchOffset above mainStartPoint. With radius 10 it is 7.07 further on X and
                // 2.93 up on Z.
                tmpTertiaryPoint.X += hBranchOffset * Math.Sin(Angle.DegreesToRadians(RADIAL_TEE_ANGLE / 2.0));
                tmpTertiaryPoint.Z = hBranchOffset - hBranchOffset * Math.Cos(Angle.DegreesToRadians(RADIAL_TEE_ANGLE / 2.0));
                // A three point arc runs from the main start through that point to the branch port
                // location.
                ElementHolder arcCenterLineElement = bmApp.CreateArcElementByPoints(mainStartPoint, tmpTertiaryPoint, branchPort.Location);

                if (arcCenterLineElement != null)
                {
                    arcCenterLineElement.SetGraphicsType(BMdGraphicsType.BMGT_CENTERLINE, false);
                    elements.Add(arcCenterLineElement);
                }
            }
            catch (Exception)
            {
            }
            return elements;
        }
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            // Diameters grow by twice the thickness and stay enlarged on this instance, so
            // repeated calls keep widening.
            mainPort.Diameter += 2 * insulationThickness;
            runPort.Diameter += 2 * insulationThickness;
            branchPort.Diameter += 2 * insulationThickness;
            elements.AddRange(Create3DElements());
            if (elements != null)
            {
                foreach (ElementHolder element in elements)
                {
                    // Tee solids and both centerlines alike are retagged as insulation.
                    element.SetGraphicsType(BMdGraphicsType.BMGT_INSULATION, false);
                }
            }
            return elements;
        }

    }
}
#endregion
