/*
 * Draws a straight round body along the local X axis between two end preparations. Every
 * constructor that takes a length stores the diameters and offsets, then shortens that length by
 * the end-prep lengths at both ends. The body therefore starts at x = mainOffsetLength and spans
 * only the remainder. Create3DElements builds a Cylindrical body from the nominal and run
 * diameters, shifted by the negated eccentric offset, and adds a center line. CreateInsulation
 * widens both diameters by twice the thickness, reuses Create3DElements and retags its output as
 * insulation.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class RoundLinear : BaseGeometry
    {
        /// <summary>
        /// Set only by the port-based constructors; the drawing code does not read them.
        /// </summary>
        protected FluidPort mainPort;
        protected FluidPort runPort;
        /// <summary>
        /// Holds the body length after both end-prep lengths are subtracted, not the full component
        /// length.
        /// </summary>
        protected double compLength;
        protected double mainOffsetLength;
        protected double runOffsetLength;
        /// <summary>
        /// Zero unless a constructor takes it; Create3DElements uses its negation as the body and
        /// center line offset.
        /// </summary>
        protected double eccentricOffset;
        protected double nominalDiameter;
        protected double runDiameter;

        public RoundLinear()
        {

        }

        /// <summary>
        /// Same-diameter form, where runDiameter copies nominalDiameter. Length 300 with offsets 20
        /// and 30 leaves a 250 body starting at x = 20.
        /// </summary>
        public RoundLinear(double compLength, double nominalDiameter, double mainOffset, double runOffset)
        {
            this.compLength = compLength;
            this.nominalDiameter = nominalDiameter;
            this.runDiameter = nominalDiameter;
            this.eccentricOffset = 0;
            this.mainOffsetLength = mainOffset;
            this.runOffsetLength = runOffset;
            this.compLength = this.compLength - mainOffsetLength;
            this.compLength = this.compLength - runOffsetLength;
        }

        public RoundLinear(double compLength, double nominalDiameter, double runDiameter, double mainOffset, double runOffset)
        {
            this.compLength = compLength;
            this.nominalDiameter = nominalDiameter;
            this.runDiameter = runDiameter;
            this.eccentricOffset = 0;
            this.mainOffsetLength = mainOffset;
            this.runOffsetLength = runOffset;
            this.compLength = this.compLength - mainOffsetLength;
            this.compLength = this.compLength - runOffsetLength;
        }

        public RoundLinear(double compLength, double nominalDiameter, double runDiameter, double eccentricOffset, double mainOffset, double runOffset)
        {
            this.compLength = compLength;
            this.nominalDiameter = nominalDiameter;
            this.runDiameter = runDiameter;
            this.eccentricOffset = eccentricOffset;
            this.mainOffsetLength = mainOffset;
            this.runOffsetLength = runOffset;
            this.compLength = this.compLength - mainOffsetLength;
            this.compLength = this.compLength - runOffsetLength;
        }

        public RoundLinear(double compLength, double nominalDiameter, double runDiameter, FluidPort mainPort, FluidPort runPort)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.compLength = compLength;
            this.nominalDiameter = nominalDiameter;
            this.runDiameter = runDiameter;
            this.eccentricOffset = 0;
            // End-prep lengths come from the ports' preparations instead of being passed in.
            this.mainOffsetLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            this.runOffsetLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            this.compLength = this.compLength - mainOffsetLength;
            this.compLength = this.compLength - runOffsetLength;
        }

        public RoundLinear(double compLength, FluidPort mainPort, FluidPort runPort)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.compLength = compLength;
            this.eccentricOffset = 0;
            // Diameters come from the ports, so the two ends of the body differ whenever the port
            // diameters do.
            this.nominalDiameter = mainPort.Diameter;
            this.runDiameter = runPort.Diameter;
            this.mainOffsetLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            this.runOffsetLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            this.compLength = this.compLength - mainOffsetLength;
            this.compLength = this.compLength - runOffsetLength;
        }

        public RoundLinear(double compLength, FluidPort mainPort, FluidPort runPort, double eccentricOffset)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.compLength = compLength;
            this.eccentricOffset = eccentricOffset;
            this.nominalDiameter = mainPort.Diameter;
            this.runDiameter = runPort.Diameter;
            this.mainOffsetLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            this.runOffsetLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            this.compLength = this.compLength - mainOffsetLength;
            this.compLength = this.compLength - runOffsetLength;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> outputs = new List<ElementHolder>();

            // Any exception inside is swallowed, and elements added before it are still returned,
            // so the list can be partial or empty.
            try
            {
                DPoint3d mainStart = DPoint3d.FromXYZ(mainOffsetLength, 0, 0);
                double offset = -1 * eccentricOffset;
                // The body begins after the main end prep and runs along +X for the shortened
                // length, using both diameters and the negated eccentric offset.
                Cylindrical body = new Cylindrical(nominalDiameter, runDiameter, compLength, offset, mainStart, DVector3d.FromXYZ(1, 0, 0));
                List<ElementHolder> bodyEe = body.Create3DElements();
                if (bodyEe != null)
                {
                    foreach (ElementHolder e2 in bodyEe)
                    {
                        e2.SetGraphicsType(BMdGraphicsType.BMd_GT_Metal, false);
                    }
                    outputs.AddRange(bodyEe);
                }

                // The center line runs the same length, and its end z is shifted by the offset; an
                // eccentricity of 5 ends it at z = -5.
                ElementHolder e1 = bmApp.CreateLineElement(mainStart, DPoint3d.FromXYZ(mainStart.x + compLength, 0, mainStart.z + offset));
                if (e1 != null)
                {
                    e1.LineWeight = 1;
                    e1.LineStyle = 4;
                    e1.SetGraphicsType(BMdGraphicsType.BMd_GT_CenterLine, false);
                    outputs.Add(e1);
                }
            }
            catch (Exception)
            {

            }
            return outputs;

        }

        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> outputs = new List<ElementHolder>();
            this.insulationThickness = insulationThickness;
            // Both ends grow by twice the thickness before the normal drawing runs; 100 with
            // insulation 10 becomes 120.
            nominalDiameter = nominalDiameter + (insulationThickness * 2);
            runDiameter= runDiameter + (insulationThickness * 2);
            outputs = Create3DElements();
            if (outputs!=null)
            {
                // Every element, center line included, is retagged as insulation.
                foreach (ElementHolder e1 in outputs)
                {
                    e1.SetGraphicsType(BMdGraphicsType.BMd_GT_Insulation, false);
                }
            }
            return outputs;

        }

    }
}
