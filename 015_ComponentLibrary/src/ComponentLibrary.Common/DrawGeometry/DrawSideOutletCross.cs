/*
 * Extends the round cross with a side outlet. The cross body and centerlines come from
 * RoundCrossDraw.Create3DElements, and a cylinder for the side outlet is appended at the junction
 * along the side port's direction. CreateInsulation widens all four port diameters in place before
 * redrawing, so the insulation also covers the side outlet.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class DrawSideOutletCross : RoundCrossDraw
    {
        /// <summary>
        /// Holds a new FluidPort built from the constructor argument. Its Direction sets the outlet
        /// axis and its Diameter is widened by CreateInsulation.
        /// </summary>
        private FluidPort sideOutletPort;

        public DrawSideOutletCross() : base()
        {
        }

        /// <summary>
        /// The argument order differs from the base: the ports come first, then the lengths.
        /// </summary>
        public DrawSideOutletCross(FluidPort mainPort, FluidPort runPort, FluidPort branchPort, FluidPort sideOutletPort, double mainLength, double runLength, double branchLength)
            : base(mainLength, runLength, branchLength, mainPort, runPort, branchPort)
        {
            this.sideOutletPort = new FluidPort(sideOutletPort);
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();
            try
            {
                ehList.AddRange(base.Create3DElements());

                // The side outlet reuses branchLength for its length and starts at the junction X
                // = mainLength + mainOffsetLength, e.g. 12 for main 10 and offset 2.
                Cylindrical sideOutletCylinder = new Cylindrical(sideOutletPort.Diameter, sideOutletPort.Diameter, branchLength, 0, DPoint3d.FromXYZ(mainLength + mainOffsetLength, 0, 0), sideOutletPort.Direction);
                List<ElementHolder> sideOutletCylinderEhList = sideOutletCylinder.Create3DElements();
                if (sideOutletCylinderEhList != null)
                {
                    foreach (ElementHolder eh in sideOutletCylinderEhList)
                    {
                        eh.SetGraphicsType(BMdGraphicsType.Physical);
                    }
                    ehList.AddRange(sideOutletCylinderEhList);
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
            sideOutletPort.Diameter = sideOutletPort.Diameter + (2 * insulationThickness);

            // this.Create3DElements calls the cross's drawing method rather than its
            // CreateInsulation, so the diameters are widened only once per call here.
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
