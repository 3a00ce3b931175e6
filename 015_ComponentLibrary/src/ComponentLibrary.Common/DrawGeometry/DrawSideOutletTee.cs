/*
 * Draws a tee with an extra straight outlet. The base RoundTeeDraw geometry is drawn first, then a
 * cylinder for the branch-run port is appended at the junction along a direction the caller
 * supplies. CreateInsulation widens the four port diameters on the instance and then redraws
 * through Create3DElements, so the extra outlet gets the same insulation thickness.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    class DrawSideOutletTee : RoundTeeDraw
    {
        private FluidPort branchRunPort;
        /// <summary>
        /// The zero-vector initializer is always replaced, because the only constructor assigns the
        /// caller's direction.
        /// </summary>
        private DVector3d branchRunDirection = DVector3d.FromXYZ(0, 0, 0);

        public DrawSideOutletTee(FluidPort mainPort, FluidPort runPort, FluidPort branchPort, FluidPort branchRunPort, double mainLength, double runLength, double branchLength, DVector3d branchRunDirection) :
            base(mainLength, runLength, branchLength, mainPort, runPort, branchPort)
        {
            this.branchRunDirection = branchRunDirection;
            // Holds a new FluidPort built from the argument. Only its Diameter is read when
            // drawing; the outlet axis comes from branchRunDirection.
            this.branchRunPort = new FluidPort(branchRunPort);
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();
            try
            {
                ehList.AddRange(base.Create3DElements());

                // The outlet cylinder uses branchLength and starts on the axis at X = mainLength +
                // mainOffsetLength; e.g. main 10 and offset 2 put it at (12, 0, 0).
                Cylindrical branchRunCylinder = new Cylindrical(branchRunPort.Diameter, branchRunPort.Diameter, branchLength, 0, DPoint3d.FromXYZ(mainLength + mainOffsetLength, 0, 0), branchRunDirection);
                List<ElementHolder> branchRunCylinderEhList = branchRunCylinder.Create3DElements();
                if (branchRunCylinderEhList != null)
                {
                    foreach (ElementHolder eh in branchRunCylinderEhList)
                    {
                        eh.SetGraphicsType(BMdGraphicsType.Physical);
                    }
                    ehList.AddRange(branchRunCylinderEhList);
                }
            }
            catch (Exception e)
            {
            }
            return ehList;
        }

        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> ehList = new List<ElementHolder>();

            mainPort.Diameter = mainPort.Diameter + (2 * insulationThickness);
            runPort.Diameter = runPort.Diameter + (2 * insulationThickness);
            branchPort.Diameter = branchPort.Diameter + (2 * insulationThickness);
            // Widened like the other ports, e.g. 6 with thickness 0.5 becomes 7.
            branchRunPort.Diameter = branchRunPort.Diameter + (2 * insulationThickness);

            ehList.AddRange(this.Create3DElements());

            if (ehList != null)
            {
                foreach (ElementHolder eh in ehList)
                {
                    eh.SetGraphicsType(BMdGraphicsType.Insulation);
                }
            }

            return ehList;
        }
    }
}
