/*
 * Draws a side outlet elbow: a main pipe along X meets a run pipe along Z and a branch pipe along
 * Y at one joint, with a sphere filling the joint. The constructor holds new port objects and
 * trims each given length by that port's end preparation length. CreateInsulation enlarges all
 * three port diameters, redraws through Create3DElements and retags the result as insulation.
 */
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System;
using System.Collections.Generic;

#region M_BUILDINGDESIGNMECHANICAL
namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class DrawSideOutletElbow : BaseGeometry
    {
        FluidPort mainPort;
        FluidPort runPort;
        FluidPort branchPort;
        double mainLength;
        double runLength;
        double branchLength;
        double mainOffset;
        double runOffset;
        double branchOffset;
        private Angle angle = new Angle();
        public DrawSideOutletElbow(FluidPort mainPort, FluidPort runPort, FluidPort branchPort, double mainLength, double runLength, double branchLength, double angle)
        {
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            this.branchPort = new FluidPort(branchPort);
            mainOffset = BMEndPrepHelper.GetEndPrepLength(this.mainPort);
            runOffset = BMEndPrepHelper.GetEndPrepLength(this.runPort);
            branchOffset = BMEndPrepHelper.GetEndPrepLength(this.branchPort);
            this.mainLength = mainLength - mainOffset;
            this.runLength = runLength - runOffset;
            this.branchLength = branchLength - branchOffset;
            this.angle = Angle.FromDegrees(angle);
        }
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            try
            {
                // The main pipe starts at the main port location. The run and branch pipes both
                // start at (mainLength,0,0) and go from the main diameter to their own port
                // diameters.
                Cylindrical mainPipe = new Cylindrical(mainPort.Diameter, mainPort.Diameter, mainLength, 0, mainPort.Location, DVector3d.FromXYZ(1, 0, 0));
                elements.AddRange(mainPipe.Create3DElements());
                Cylindrical runPipe = new Cylindrical(mainPort.Diameter, runPort.Diameter, runLength, 0, DPoint3d.FromXYZ(mainLength, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                elements.AddRange(runPipe.Create3DElements());
                Cylindrical branchPipe = new Cylindrical(mainPort.Diameter, branchPort.Diameter, branchLength, 0, DPoint3d.FromXYZ(mainLength, 0, 0), DVector3d.FromXYZ(0, 1, 0));
                elements.AddRange(branchPipe.Create3DElements());
                // A new BMApplication replaces the inherited bmApp before the sphere is made and
                // stays on this instance afterwards.
                bmApp = new BMApplication();
                // A sphere with the main radius at the joint covers the gap where the three pipes
                // meet.
                ElementHolder plrElement = bmApp.CreateSphereElement(DPoint3d.FromXYZ(mainLength, 0, 0), mainPort.Diameter / 2);
                elements.Add(plrElement);
                // The whole set, sphere included, is passed to TranslateElement with the X axis
                // and the point (mainOffset,0,0), and then every element is tagged as component.
                bmApp.TranslateElement(elements, DVector3d.FromXYZ(1, 0, 0), DPoint3d.FromXYZ(mainOffset, 0, 0));
                foreach (ElementHolder elmnt in elements)
                {
                    elmnt.SetGraphicsType(BMdGraphicsType.BMGT_COMPONENT, false);
                }
            }
            catch (Exception) { }
            // A failure anywhere above returns whatever was added before it.
            return elements;
        }
        /// <summary>
        /// This always returns null, so callers need a null check; this elbow draws no centerline.
        /// </summary>
        public List<ElementHolder> CreateCenterLineElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            try
            {
                elements = null;
            }
            catch (Exception) { }
            return elements;
        }
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            // The thickness is stored on the instance before the port diameters grow by twice its
            // value; the growth stays, so repeated calls keep widening.
            this.insulationThickness = insulationThickness;
            mainPort.Diameter += insulationThickness * 2;
            runPort.Diameter += insulationThickness * 2;
            branchPort.Diameter += insulationThickness * 2;
            elements = Create3DElements();
            if (elements != null)
            {
                foreach (ElementHolder element in elements)
                {
                    element.SetGraphicsType(BMdGraphicsType.BMGT_INSULATION, false);
                }
            }
            return elements;
        }
    }
}
#endregion
