/*
 * Draws a swing check valve as a short inlet cylinder, a thin flap rod running diagonally across
 * the body, a cone clip near the flap's far end and a short outlet cylinder, laid out in the XY
 * plane along +X. Create3DElements refreshes both end-prep offsets first and derives every other
 * size from the body length and port diameters. CreateInsulation widens both ports and reruns it,
 * relabelling the shapes as Insulation.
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
    /// Swing check valve draw geometry.
    /// </summary>
    public class SwingCheckValveDraw : ValveDraw
    {
        public SwingCheckValveDraw(FluidPort mainPort, FluidPort runPort, double compLength) : base(mainPort, runPort, compLength) { }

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

                // Body length between the end preps; inlet and outlet each take one eighth of it,
                // e.g. 20 of 160.
                double totalLength = mainLength + runLength - runOffset - mainOffset;

                double exactD = totalLength / 8;
                DPoint3d center = DPoint3d.FromXYZ(mainOffset, 0, 0);
                SolidCylinder mainBodyInlet = new SolidCylinder(mainPort.Diameter, mainPort.Diameter, exactD, 0, center, new DVector3d(1, 0, 0));
                elementsList.AddRange(mainBodyInlet.Create3DElements());

                double diaFlap = mainPort.Diameter / 12;   // choose the diameter non-dimensional
                // The flap starts at the inlet's end, just below the top of the main bore, offset
                // by half the flap diameter.
                center = DPoint3d.FromXYZ(mainOffset + exactD - diaFlap / 2, mainPort.Diameter / 2 - diaFlap / 2, 0);

                // Flap length is the diagonal spanning the middle six eighths horizontally and the
                // main diameter less the flap diameter vertically; totalLength 160 and diameter
                // 120 give spans 120 and 110, so about 162.8.
                double flapLength = System.Math.Sqrt((totalLength - exactD * 2) * (totalLength - exactD * 2) + (mainPort.Diameter - diaFlap) * (mainPort.Diameter - diaFlap));
                double clLength = System.Math.Sqrt((flapLength / 5) * (flapLength / 5) + (runPort.Diameter / 4) * (runPort.Diameter / 4)) - diaFlap / 2;
                // These are the vertical and horizontal components of that diagonal's unit
                // direction, about 0.676 and 0.737 in the example; the flap points along
                // (horizontal, -vertical), so it slopes downward.
                double flapLengthD = (mainPort.Diameter - diaFlap) / flapLength;
                double flapLengthN = (totalLength - exactD * 2) / flapLength;

                // Draw the Flap
                SolidCylinder mainBodyFlap = new SolidCylinder(diaFlap, diaFlap, flapLength - clLength / 2, 0, center, DVector3d.FromXYZ(flapLengthN, -flapLengthD, 0));
                elementsList.AddRange(mainBodyFlap.Create3DElements());

                // Draw the clip (cone)
                center = DPoint3d.FromXYZ(mainOffset + exactD + (flapLengthN * flapLength * 4 / 5), -(runPort.Diameter / 4 + diaFlap / 2), 0);

                // The cone clip is centred four fifths along the flap's horizontal span, below the
                // axis by a quarter of the run diameter plus half the flap diameter.
                double coneAngle;
                DrawCone mainBodyFlapClip;
                // The cone angle is the flap's tilt, taken from asin of its vertical component; if
                // that attempt throws, the tilt is taken from acos of the horizontal component
                // instead, which equals it for a unit direction with both components positive.
                try
                {
                    Angle angle = Angle.Asin(flapLengthD);
                    coneAngle = -angle.Degrees;
                    mainBodyFlapClip = new DrawCone(center, runPort.Diameter / 3, 0, clLength, coneAngle, BMdCursorDirection.Y);
                    elementsList.AddRange(mainBodyFlapClip.Create3DElements());
                }
                catch
                {
                    coneAngle = -Angle.Acos(flapLengthN).Degrees;
                    mainBodyFlapClip = new DrawCone(center, runPort.Diameter / 3, 0, clLength, coneAngle, BMdCursorDirection.Y);
                    elementsList.AddRange(mainBodyFlapClip.Create3DElements());
                }


                // The outlet cylinder uses the run diameter and ends at mainOffset + totalLength.
                center = DPoint3d.FromXYZ(mainOffset + totalLength - exactD, 0, 0);
                mainBodyInlet = new SolidCylinder(runPort.Diameter, runPort.Diameter,
                                                        exactD, 0, center, new DVector3d(1, 0, 0));
                elementsList.AddRange(mainBodyInlet.Create3DElements());

                foreach (ElementHolder elem in elementsList)
                    elem.SetGraphicsType(BMdGraphicsType.Fabrication);
            }
            catch (System.Exception)
            {
            }

            // Exceptions are swallowed and the shapes built so far are returned.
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
            // Create3DElements here does not read insulationThickness, so insulation follows only
            // from the widened diameters, which stay on the ports after the call.
            this.insulationThickness = 0;
            return elementsList;
        }
        #endregion
    }
}
