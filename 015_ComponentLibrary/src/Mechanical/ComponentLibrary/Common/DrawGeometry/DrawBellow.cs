/*
 * Draws a bellows between a main and a run port as a row of arches along the X axis, followed by a
 * dashed centerline. The port constructors take each given length less that port's end preparation
 * length, and that gives the drawn span. Create3DElements splits the span into archCount arches of
 * two tapered cylinders each. CreateInsulation widens the held ports' diameters, redraws through
 * Create3DElements and retags every result, so the drawing follows the diameter at the moment of
 * the call.
 */
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System;
using System.Collections.Generic;

#region M_BUILDINGDESIGNMECHANICAL
namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    internal class DrawBellow : BaseGeometry
    {
        /// <summary>
        /// Ratio of an arch's crest diameter to the port diameter: with a port of 100, the crest
        /// value passed to Cylindrical is 150.
        /// </summary>
        public const double BELLOWS_DIA_FACTOR = 1.5;

        protected FluidPort mainPort;
        protected FluidPort runPort;
        protected double mainDiameter;
        protected double runDiameter;
        protected double mainLength;
        protected double runLength;
        protected double mainOffset;
        protected double runOffset;
        protected double mainEndPipeLength;
        protected double runEndPipeLength;
        /// <summary>
        /// Only the compLength constructor sets this; at zero the arch loop is skipped and only the
        /// centerline is drawn.
        /// </summary>
        protected int archCount;

        public DrawBellow(double diameter)
        {
            mainDiameter = diameter;
            runDiameter = diameter;
            mainEndPipeLength = 0.0;
            runEndPipeLength = 0.0;
        }
        /// <summary>
        /// Offsets come from the held ports' end preparation lengths and are taken off the given
        /// lengths, so the drawn body starts at mainOffset on X.
        /// </summary>
        public DrawBellow(FluidPort mainPort, FluidPort runPort, double mainLength, double runLength)
        {
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            mainOffset = BMEndPrepHelper.GetEndPrepLength(this.mainPort);
            runOffset = BMEndPrepHelper.GetEndPrepLength(this.runPort);
            mainEndPipeLength = 0.0;
            runEndPipeLength = 0.0;
            mainDiameter = this.mainPort.Diameter;
            this.runLength = this.runPort.Diameter;
            this.mainLength = mainLength - mainOffset;
            this.runLength = runLength - runOffset;
        }
        /// <summary>
        /// Splits compLength evenly between the two sides before the offsets come off: compLength
        /// 200 with end preps of 5 and 5 gives 95 and 95.
        /// </summary>
        public DrawBellow(FluidPort mainPort, FluidPort runPort, double compLength, int archCount)
            : this(mainPort, runPort, compLength / 2, compLength / 2)
        {
            this.archCount = archCount;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            try
            {
                bmApp.CreateGatheredElement();
                BMechEndData centerlineEnd = new BMechEndData();
                mainEndPipeLength = mainLength;
                runEndPipeLength = runLength;
                // Half the drawn span; each arch covers twice totalLength / archCount, so all
                // arches together cover mainLength + runLength. Lengths 100 and 100 with 4 arches
                // give totalLength 100 and segments of 25.
                double totalLength = (mainEndPipeLength + runEndPipeLength) / 2.0;
                DPoint3d startPoint;
                DPoint3d endPoint;
                DVector3d xDirection = new DVector3d(1, 0, 0);
                DVector3d zDirection = new DVector3d(0, 0, 1);

                for (int i = 0; i < archCount; i++)
                {
                    // First half of arch i starts at mainOffset + 2·segment·i and goes from the
                    // port diameter to the crest; with segments of 25, arch 3 starts 150 past
                    // mainOffset.
                    startPoint = new DPoint3d(mainOffset + totalLength / archCount * 2 * i, 0.0, 0.0);
                    Cylindrical cylinder = new Cylindrical(mainPort.Diameter, mainPort.Diameter * BELLOWS_DIA_FACTOR, totalLength / archCount, 0, startPoint, xDirection);
                    List<ElementHolder> cylinderElements;
                    cylinderElements = cylinder.Create3DElements();
                    if (cylinderElements != null)
                    {
                        foreach (ElementHolder element in cylinderElements)
                            element.SetGraphicsType(BMdGraphicsType.BMGT_COMPONENT, false);
                        elements.AddRange(cylinderElements);
                    }
                    // Second half starts one segment later and goes from the crest back to the
                    // port diameter, so consecutive arches meet at port size.
                    endPoint = DPoint3d.FromXYZ(mainOffset + totalLength / archCount * (2 * i + 1), 0.0, 0.0);
                    Cylindrical cylinder1 = new Cylindrical(mainPort.Diameter * BELLOWS_DIA_FACTOR, mainPort.Diameter, totalLength / archCount, 0, endPoint, xDirection);
                    List<ElementHolder> cylinderElements1;
                    cylinderElements1 = cylinder1.Create3DElements();
                    if (cylinderElements1 != null)
                    {
                        foreach (ElementHolder element in cylinderElements1)
                            element.SetGraphicsType(BMdGraphicsType.BMGT_COMPONENT, false);
                        elements.AddRange(cylinderElements1);
                    }

                }

                startPoint = new DPoint3d(mainOffset, 0.0, 0.0);
                // Centerline runs from mainOffset over the full drawn length, the same span the
                // arches cover.
                endPoint = new DPoint3d(mainOffset + mainEndPipeLength + runEndPipeLength, 0.0, 0.0);
                ElementHolder centerLineElement = bmApp.CreateLineElement(startPoint, endPoint);
                if (centerLineElement != null)
                {
                    centerLineElement.LineWeight = 1;
                    centerLineElement.LineStyle = 4;
                    centerLineElement.SetGraphicsType(BMdGraphicsType.BMGT_CENTERLINE, false);
                    elements.Add(centerLineElement);
                }
            }
            catch (Exception) { }
            // Any exception ends drawing silently and returns the elements gathered so far.
            return elements;
        }
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            // The flag is set only while the redraw below runs and is cleared afterwards.
            drawInsulationFlag = true;
            List<ElementHolder> elements = new List<ElementHolder>();
            // Diameters grow by twice the thickness, one layer per side, and the change stays on
            // these ports, so a second call widens them again.
            mainPort.Diameter += insulationThickness * 2;
            runPort.Diameter += insulationThickness * 2;
            elements = Create3DElements();
            if (elements != null)
            {
                foreach (ElementHolder element in elements)
                {
                    // Replaces the component and centerline tags, so every returned element,
                    // centerline included, is marked insulation.
                    element.SetGraphicsType(BMdGraphicsType.BMGT_INSULATION, false);
                }
            }
            drawInsulationFlag = false;
            return elements;
        }
    }
}
#endregion
