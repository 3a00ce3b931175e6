/*
 * Draws a round tee: main and run lie along X and the branch rises along Z from their junction,
 * built by a CoplanarTeeComponent plus three centerlines. The constructors trim each leg by its
 * end preparation length, but drop an offset to zero when the leg left over would be shorter than
 * half the crossing port's diameter. Create3DElements places the tee at mainOffsetLength on X.
 * CreateInsulation enlarges all three port diameters, redraws and retags everything as insulation.
 * RadialRoundTeeDraw reuses these fields and constructors.
 */
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System;
using System.Collections.Generic;

#region M_BUILDINGDESIGNMECHANICAL
namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class RoundTeeDraw : BaseGeometry
    {
        protected FluidPort mainPort;
        protected FluidPort runPort;
        protected FluidPort branchPort;
        protected double mainLength;
        protected double runLength;
        protected double branchLength;
        /// <summary>
        /// These are end preparation offsets, possibly zeroed by the constructors; mainOffsetLength
        /// also sets where drawing starts on X.
        /// </summary>
        protected double mainOffsetLength;
        protected double runOffsetLength;
        protected double branchOffsetLength;
        /// <summary>
        /// This is the Z shift of the run centerline at the junction; it stays zero unless the
        /// seven argument constructor is used.
        /// </summary>
        protected double runCenterlineOffset;
        /// <summary>
        /// Ports stay null, so Create3DElements would end in its catch block with an empty list.
        /// </summary>
        public RoundTeeDraw()
        {

        }

        public RoundTeeDraw(double mainLength, double runLength, double branchLength, FluidPort mainPort, FluidPort runPort, FluidPort branchPort)
        {
            // The offsets below are read from the argument ports, not from these new port objects.
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            this.branchPort = new FluidPort(branchPort);
            this.runLength = runLength;
            this.mainLength = mainLength;
            this.branchLength = branchLength;

            mainOffsetLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            runOffsetLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            branchOffsetLength = BMEndPrepHelper.GetEndPrepLength(branchPort);

            // The main offset is kept only while the main leg left after it is at least half the
            // branch diameter. Length 10, offset 3 and branch diameter 16 give 16 > 14, so the
            // offset drops to 0 and the leg stays 10.
            if (branchPort.Diameter > 2 * (mainLength - mainOffsetLength))
                mainOffsetLength = 0;

            // The run leg gets the same test against the branch diameter.
            if (branchPort.Diameter > 2 * (runLength - runOffsetLength))
                runOffsetLength = 0;

            // The branch leg is tested against the main diameter instead.
            if (mainPort.Diameter > 2 * (branchLength - branchOffsetLength))
                branchOffsetLength = 0;
            // Lengths are trimmed only after all three tests, using whichever offsets survived
            // them.
            this.runLength = runLength - runOffsetLength;
            this.branchLength = branchLength - branchOffsetLength;
            this.mainLength = mainLength - mainOffsetLength;
        }
        /// <summary>
        /// Same as the six argument constructor, plus the run centerline offset.
        /// </summary>
        public RoundTeeDraw(double mainLength, double runLength, double branchLength, double runCenterlineOffset, FluidPort mainPort, FluidPort runPort, FluidPort branchPort)
        {
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            this.branchPort = new FluidPort(branchPort);
            this.runLength = runLength;
            this.mainLength = mainLength;
            this.branchLength = branchLength;
            this.runCenterlineOffset = runCenterlineOffset;

            mainOffsetLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            runOffsetLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            branchOffsetLength = BMEndPrepHelper.GetEndPrepLength(branchPort);

            if (branchPort.Diameter > 2 * (mainLength - mainOffsetLength))
                mainOffsetLength = 0;

            if (branchPort.Diameter > 2 * (runLength - runOffsetLength))
                runOffsetLength = 0;

            if (mainPort.Diameter > 2 * (branchLength - branchOffsetLength))
                branchOffsetLength = 0;
            this.runLength = runLength - runOffsetLength;
            this.branchLength = branchLength - branchOffsetLength;
            this.mainLength = mainLength - mainOffsetLength;
        }
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            try
            {
                // This is the junction on the main axis and the base of the branch centerline.
                DPoint3d end = DPoint3d.FromXYZ(mainLength + mainOffsetLength, 0, 0);

                DPoint3d mainStartPoint = DPoint3d.FromXYZ(mainOffsetLength, 0, 0);

                // The run centerline starts at the junction, shifted by runCenterlineOffset on Z.
                DPoint3d runEnd = DPoint3d.FromXYZ((mainLength + mainOffsetLength), 0, runCenterlineOffset);

                // Tee solids start at mainStartPoint along +X and are tagged as component before
                // any centerline is added.
                CoplanarTeeComponent tee = new CoplanarTeeComponent(mainPort.Diameter, runPort.Diameter, branchPort.Diameter, mainLength, runLength, branchLength, runCenterlineOffset, mainStartPoint, DVector3d.FromXYZ(1, 0, 0));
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
                ptArray[1] = DPoint3d.FromXYZ(mainLength + mainOffsetLength, ptArray[0].Y, ptArray[0].Z);
                ElementHolder mainCenterLineElement = bmApp.CreateLineElement(ptArray[0], ptArray[1]);

                ptArray[0] = runEnd;
                ptArray[1] = DPoint3d.FromXYZ(runLength + mainLength + mainOffsetLength, ptArray[0].Y, ptArray[0].Z);
                ElementHolder runCenterLineElement = bmApp.CreateLineElement(ptArray[0], ptArray[1]);

                ptArray[0] = end;
                ptArray[1] = DPoint3d.FromXYZ(end.x, end.y, end.z + branchLength);
                ElementHolder branchCenterLineElement = bmApp.CreateLineElement(ptArray[0], ptArray[1]);

                // Each centerline is added only if it was created, after the tee solids, in main,
                // run, branch order.
                if (mainCenterLineElement != null)
                {
                    mainCenterLineElement.SetGraphicsType(BMdGraphicsType.BMGT_CENTERLINE, false);
                    elements.Add(mainCenterLineElement);
                }
                if (runCenterLineElement != null)
                {
                    runCenterLineElement.SetGraphicsType(BMdGraphicsType.BMGT_CENTERLINE, false);
                    elements.Add(runCenterLineElement);
                }
                if (branchCenterLineElement != null)
                {
                    branchCenterLineElement.SetGraphicsType(BMdGraphicsType.BMGT_CENTERLINE, false);
                    elements.Add(branchCenterLineElement);
                }
            }
            catch (Exception)
            {
            }
            // Exceptions are swallowed, so the list holds whatever was added before the failure.
            return elements;
        }
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            // Diameters grow by twice the thickness and stay enlarged on these ports, so repeated
            // calls keep widening.
            mainPort.Diameter += 2 * insulationThickness;
            runPort.Diameter += 2 * insulationThickness;
            branchPort.Diameter += 2 * insulationThickness;
            elements.AddRange(Create3DElements());
            if (elements != null)
            {
                foreach (ElementHolder element in elements)
                {
                    // Tee solids and centerlines alike are retagged as insulation.
                    element.SetGraphicsType(BMdGraphicsType.BMGT_INSULATION, false);
                }
            }
            return elements;
        }

    }
}
#endregion
