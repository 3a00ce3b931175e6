/*
 * Builds 3D solid geometry for three straight in-line parts (a dresser coupling, a dumbbell and a
 * linear tray) by laying simpler shapes end to end along the +X axis: Cylindrical, SolidCylinder
 * and Channel. Each class takes its sizes in a constructor, either as raw numbers or from ports,
 * and keeps them in fields. Create3DElements turns those fields into a list of ElementHolder
 * solids tagged Primary, plus one line tagged Centerline. CreateInsulation enlarges the stored
 * diameters or widths by twice the insulation thickness, rebuilds through Create3DElements and
 * retags the result as Insulation, so the enlarged sizes stay in the object afterwards.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    using System;
    using System.Collections.Generic;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
    using Bentley.Geometry;

    /// <summary>
    /// Models a coupling as a sleeve of seven stacked cylinders that tapers from nominalDiameter to
    /// runDiameter, with four thin rods along its outside.
    /// </summary>
    public class DresserCoupling : BaseGeometry
    {
        /// <summary>
        /// Length of the drawn body. Constructors that take offsets or ports store the given length
        /// minus mainOffsetLength and runOffsetLength, e.g. 10 with offsets 1 and 1.5 leaves 7.5.
        /// </summary>
        private double compLength;
        protected double nominalDiameter;
        private FluidPort mainPort;
        private FluidPort runPort;
        /// <summary>
        /// Distance from the origin to where the body starts along X. runOffsetLength is used only
        /// in the constructors' length subtraction, not for placement in Create3DElements.
        /// </summary>
        private double mainOffsetLength;
        private double runOffsetLength;
        /// <summary>
        /// Create3DElements negates this and spreads it linearly along the body in Z, so a positive
        /// value drops the run end below the main end.
        /// </summary>
        private double eccentricOffset;
        /// <summary>
        /// Passed to the end cylinders and used to size and place the outside rods; it is zero
        /// unless a constructor supplies it.
        /// </summary>
        protected double shellThickness;
        protected double runDiameter;

        public DresserCoupling()
        {
        }

        /// <summary>
        /// Both end offsets are zeroed here whatever values are passed, so compLength is kept whole
        /// and runDiameter equals nominalDiameter.
        /// </summary>
        public DresserCoupling(double compLength, double nominalDiameter, double mainOffset, double runOffset)
        {
            this.compLength = compLength;
            this.nominalDiameter = nominalDiameter;
            this.runDiameter = nominalDiameter;
            this.eccentricOffset = 0;
            this.shellThickness = 0;
            this.mainOffsetLength = 0;
            this.runOffsetLength = 0;
        }

		/// <summary>
        /// Creates a new instance of the DresserCoupling class, with the
        /// nominal and run diameter.
        /// </summary>
		public DresserCoupling(double compLength, double nominalDiameter, double runDiameter, double mainOffset, double runOffset)
        {
            this.compLength = compLength;
            this.nominalDiameter = nominalDiameter;
            this.runDiameter = runDiameter;
            this.eccentricOffset = 0;
            this.shellThickness = 0;
            this.mainOffsetLength = mainOffset;
            this.runOffsetLength = runOffset;
            this.compLength -= (this.mainOffsetLength + this.runOffsetLength);
        }

		/// <summary>
		/// This is the only numeric overload that sets eccentricOffset and shellThickness; the
		/// length trimming does not depend on the shell, so its order relative to that assignment
		/// has no effect.
		/// </summary>
		public DresserCoupling(double compLength, double nominalDiameter, double runDiameter, double eccentricOffset, double shellThickness, double mainOffset, double runOffset)
        {
            this.compLength = compLength;
            this.nominalDiameter = nominalDiameter;
            this.runDiameter = runDiameter;
            this.eccentricOffset = eccentricOffset;
            this.mainOffsetLength = mainOffset;
            this.runOffsetLength = runOffset;
            this.compLength -= (this.mainOffsetLength + this.runOffsetLength);
            this.shellThickness = shellThickness;
        }

        /// <summary>
        /// Creates a new instance of the DresserCoupling class, with the
        /// ports and nominal diameters.
        /// </summary>
		public DresserCoupling(double compLength, double nominalDiameter, double runDiameter, FluidPort mainPort, FluidPort runPort)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.compLength = compLength;
            this.nominalDiameter = nominalDiameter;
            this.runDiameter = runDiameter;
            this.eccentricOffset = 0;
            this.shellThickness = 0;
            // The offsets come from each port's end-prep length, so the drawn body fills only the
            // span between the two end preparations.
            this.mainOffsetLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            this.runOffsetLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            this.compLength -= (this.mainOffsetLength + this.runOffsetLength);
        }

        /// <summary>
        /// Creates a new instance of the DresserCoupling class, with the
        /// ports.
        /// </summary>
		public DresserCoupling(double compLength, FluidPort mainPort, FluidPort runPort)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.compLength = compLength;
            this.eccentricOffset = 0;
            this.shellThickness = 0;
            // Both diameters are read straight from the ports, so both ports must be non-null or
            // the constructor throws.
            nominalDiameter = mainPort.Diameter;
            runDiameter = runPort.Diameter;
            this.mainOffsetLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            this.runOffsetLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            this.compLength -= (this.mainOffsetLength + this.runOffsetLength);
        }

        /// <summary>
        /// Same as the previous port overload but also takes a shell thickness; eccentricOffset
        /// keeps its default of zero.
        /// </summary>
        public DresserCoupling(double compLength, FluidPort mainPort, FluidPort runPort, double shellThickness)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.compLength = compLength;
            this.shellThickness = shellThickness;
            nominalDiameter = mainPort.Diameter;
            runDiameter = runPort.Diameter;
            this.mainOffsetLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            this.runOffsetLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            this.compLength -= (this.mainOffsetLength + this.runOffsetLength);
        }

        /// <summary>
        /// Lays seven Cylindrical pieces end to end from inletEnd: three of compLength/12, a middle
        /// taper of compLength/2, then three more of compLength/12. Their starts at 0, 1/12, 1/6,
        /// 1/4, 3/4, 5/6 and 11/12 of the length tile it with no gap. Each start moves in Z by the
        /// same fraction of the negated eccentric offset; for example, compLength 12 with
        /// eccentricOffset 0.6 puts the taper at X = mainOffsetLength + 3, Z = -0.15.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> nets = new();

            // Any exception ends the build without a report, and the list collected so far is
            // returned, so a caller may get a partial or empty list but not null.
            try
            {
                DPoint3d inletEnd = DPoint3d.FromXYZ(mainOffsetLength, 0.0, 0.0);
                double offset = -1.0 * eccentricOffset;
                // The first, third, fifth and seventh pieces use the overload that also receives
                // shellThickness; the pieces between them use the overload with a scalar offset
                // instead.
                Cylindrical cylinder = new(nominalDiameter, nominalDiameter, compLength / 12, DPoint3d.FromXYZ(0, 0, offset / 12.0), inletEnd, DVector3d.FromXYZ(1, 0, 0), shellThickness);
                List<ElementHolder> newElements = cylinder.Create3DElements();

                if (newElements != null)
                    nets.AddRange(newElements);
                cylinder = new Cylindrical(nominalDiameter, nominalDiameter, compLength / 12, offset / 12.0, DPoint3d.FromXYZ(inletEnd.x + compLength / 12, 0, offset / 12), DVector3d.FromXYZ(1, 0, 0));
                newElements = cylinder.Create3DElements();
                if (newElements != null)
                    nets.AddRange(newElements);
                cylinder = new Cylindrical(nominalDiameter, nominalDiameter, compLength / 12, DPoint3d.FromXYZ(0, 0, offset / 12.0), DPoint3d.FromXYZ(inletEnd.x + compLength / 6, 0, offset / 6), DVector3d.FromXYZ(1, 0, 0), shellThickness);
                newElements = cylinder.Create3DElements();
                if (newElements != null)
                    nets.AddRange(newElements);
                // Only this middle piece changes diameter, so the whole change from main size to
                // run size happens over the central half of the body.
                cylinder = new Cylindrical(nominalDiameter, runDiameter, compLength / 2.0, offset / 2.0, DPoint3d.FromXYZ(inletEnd.x + compLength / 4, 0, offset / 4), DVector3d.FromXYZ(1, 0, 0));
                newElements = cylinder.Create3DElements();
                if (newElements != null)
                    nets.AddRange(newElements);
                cylinder = new Cylindrical(runDiameter, runDiameter, compLength / 12, DPoint3d.FromXYZ(0, 0, offset / 12), DPoint3d.FromXYZ(inletEnd.x + compLength * 3 / 4, 0, offset * 3 / 4), DVector3d.FromXYZ(1, 0, 0), shellThickness);
                newElements = cylinder.Create3DElements();
                if (newElements != null)
                    nets.AddRange(newElements);
                cylinder = new Cylindrical(runDiameter, runDiameter, compLength / 12, offset / 12, DPoint3d.FromXYZ(inletEnd.x + compLength * 5 / 6, 0, offset * 5 / 6), DVector3d.FromXYZ(1, 0, 0));
                newElements = cylinder.Create3DElements();
                if (newElements != null)
                    nets.AddRange(newElements);
                cylinder = new Cylindrical(runDiameter, runDiameter, compLength / 12, DPoint3d.FromXYZ(0, 0, offset / 12), DPoint3d.FromXYZ(inletEnd.x + compLength * 11 / 12, 0, offset * 11 / 12), DVector3d.FromXYZ(1, 0, 0), shellThickness);
                newElements = cylinder.Create3DElements();
                if (newElements != null)
                    nets.AddRange(newElements);
                // SolidCylinder can be assigned to the Cylindrical variable. The four rods have
                // size shellThickness/4 and length 1.2 × compLength and start compLength/10 before
                // the body, so they overhang each end by a tenth of the length. This rod sits on
                // top at Z = (nominalDiameter + shellThickness)/2, and with shellThickness zero
                // all the rods have zero size.
                cylinder = new SolidCylinder(shellThickness / 4.0, shellThickness / 4.0, compLength * 1.2, DPoint3d.FromXYZ(0, 0, offset * 1.2), DPoint3d.FromXYZ(inletEnd.x - compLength / 10, 0, (nominalDiameter + shellThickness) / 2.0), DVector3d.FromXYZ(1, 0, -(nominalDiameter - runDiameter) / 2.0));
                newElements = cylinder.Create3DElements();
                if (newElements != null)
                    nets.AddRange(newElements);
                // Bottom rod, mirrored in Z; both its start point and its direction take an extra
                // share of the offset and of the diameter difference.
                cylinder = new SolidCylinder(shellThickness / 4.0, shellThickness / 4.0, compLength * 1.2, DPoint3d.FromXYZ(0.0, 0.0, offset * 1.2), DPoint3d.FromXYZ(inletEnd.x - compLength / 10,
                    0, -(nominalDiameter + shellThickness) / 2.0 + ((offset / 10.0) * 2)), DVector3d.FromXYZ(1, 0, 2 * offset + ((nominalDiameter - runDiameter) / 2.0)));
                newElements = cylinder.Create3DElements();
                if (newElements != null)
                    nets.AddRange(newElements);
                // The last two rods sit at ±Y on either side, and their directions lean in Y by
                // the diameter difference and in Z by the offset.
                cylinder = new SolidCylinder(shellThickness / 4.0, shellThickness / 4.0, compLength * 1.2, DPoint3d.FromXYZ(0.0, 0.0, offset * 1.2), DPoint3d.FromXYZ(inletEnd.x - compLength / 10,
                    -(nominalDiameter + shellThickness) / 2.0, offset / 10.0), DVector3d.FromXYZ(1, (nominalDiameter - runDiameter) / 2.0, offset));
                newElements = cylinder.Create3DElements();
                if (newElements != null)
                    nets.AddRange(newElements);
                cylinder = new SolidCylinder(shellThickness / 4.0, shellThickness / 4.0, compLength * 1.2, DPoint3d.FromXYZ(0.0, 0.0, offset * 1.2), DPoint3d.FromXYZ(inletEnd.x - compLength / 10,
                    (nominalDiameter + shellThickness) / 2.0, offset / 10.0), DVector3d.FromXYZ(1, -(nominalDiameter - runDiameter) / 2.0, offset));
                newElements = cylinder.Create3DElements();
                if (newElements != null)
                    nets.AddRange(newElements);
                // Tagging runs before the centerline is added, so only the solids are marked
                // Primary.
                foreach (ElementHolder element in nets)
                {
                    element.SetGraphicsType(BMdGraphicsType.Primary, false);
                }
                // Centerline
                ElementHolder centerLine = bmApp.CreateLineElement(inletEnd, DPoint3d.FromXYZ(inletEnd.x + compLength, 0, inletEnd.z + offset));
                // A default (null) line element is skipped, so the list can hold solids without a
                // centerline.
                if (centerLine != default)
                {
                    centerLine.LineWeight = 1;
                    centerLine.LineStyle = 4;
                    centerLine.SetGraphicsType(BMdGraphicsType.Centerline, false);
                    nets.Add(centerLine);
                }
            }
            catch (Exception)
            {
            }

            return nets;
        }

        /// <summary>
        /// Grows both diameters by twice the thickness (e.g. 4 and 3 with 0.5 become 5 and 4), then
        /// rebuilds everything, including the rods and centerline, and retags it all as Insulation.
        /// The fields are not restored, so a later Create3DElements or a second CreateInsulation
        /// starts from the enlarged diameters.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> insElements = new();

            // shellThickness, the offsets and compLength are left unchanged, so the rod size and
            // body length match the bare part.
            this.insulationThickness = insulationThickness;
            nominalDiameter += insulationThickness * 2.0;
            runDiameter += insulationThickness * 2.0;
            insElements = Create3DElements();

            if (insElements != null)
            {
                foreach (ElementHolder element in insElements)
                {
                    element.SetGraphicsType(BMdGraphicsType.Insulation, false);
                }
            }
            return insElements;
        }
    }

    /// <summary>
    /// Builds a simpler body of three cylinders: a quarter-length end at main size, a half-length
    /// taper from nominalDiameter to runDiameter, and a quarter-length end at run size. Its fields
    /// and constructors behave like DresserCoupling's, including trimming compLength by the port
    /// offsets.
    /// </summary>
    public class Dumbbell : BaseGeometry
    {
        private double compLength;
        protected double nominalDiameter;
        private FluidPort mainPort;
        private FluidPort runPort;
        private double mainOffsetLength;
        private double runOffsetLength;
        private double eccentricOffset;
        protected double shellThickness;
        protected double runDiameter;

        public Dumbbell()
        {
        }

        /// <summary>
        /// As in the matching coupling constructor, the offsets are zeroed regardless of the
        /// arguments and runDiameter copies nominalDiameter.
        /// </summary>
        public Dumbbell(double compLength, double nominalDiameter, double mainOffset, double runOffset)
        {
            this.compLength = compLength;
            this.nominalDiameter = nominalDiameter;
            this.runDiameter = nominalDiameter;
            this.eccentricOffset = 0;
            this.shellThickness = 0;
            this.mainOffsetLength = 0;
            this.runOffsetLength = 0;
        }

        /// <summary>
        /// Creates an instance of a dumbbell with the given parameters.
        /// </summary>
        public Dumbbell(double compLength, double nominalDiameter, double runDiameter, double mainOffset, double runOffset)
        {
            this.compLength = compLength;
            this.nominalDiameter = nominalDiameter;
            this.runDiameter = runDiameter;
            this.eccentricOffset = 0;
            this.shellThickness = 0;
            this.mainOffsetLength = mainOffset;
            this.runOffsetLength = runOffset;
            this.compLength -= (this.mainOffsetLength + this.runOffsetLength);
        }

        /// <summary>
        /// Creates an instance of a dumbbell with the given parameters.
        /// </summary>
        public Dumbbell(double compLength, double nominalDiameter, double runDiameter, double eccentricOffset, double shellThickness, double mainOffset, double runOffset)
        {
            this.compLength = compLength;
            this.nominalDiameter = nominalDiameter;
            this.runDiameter = runDiameter;
            this.eccentricOffset = eccentricOffset;
            this.mainOffsetLength = mainOffset;
            this.runOffsetLength = runOffset;
            this.compLength -= (this.mainOffsetLength + this.runOffsetLength);
            this.shellThickness = shellThickness;
        }

        /// <summary>
        /// Creates an instance of a dumbbell with the given parameters.
        /// </summary>
        public Dumbbell(double compLength, double nominalDiameter, double runDiameter, FluidPort mainPort, FluidPort runPort)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.compLength = compLength;
            this.nominalDiameter = nominalDiameter;
            this.runDiameter = runDiameter;
            this.eccentricOffset = 0;
            this.shellThickness = 0;
            this.mainOffsetLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            this.runOffsetLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            this.compLength -= (this.mainOffsetLength + this.runOffsetLength);
        }

        /// <summary>
        /// Creates an instance of a dumbbell with the given parameters.
        /// </summary>
        public Dumbbell(double compLength, FluidPort mainPort, FluidPort runPort)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.compLength = compLength;
            this.eccentricOffset = 0;
            this.shellThickness = 0;
            // Requires non-null ports, because the diameters are read from them.
            nominalDiameter = mainPort.Diameter;
            runDiameter = runPort.Diameter;
            this.mainOffsetLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            this.runOffsetLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            this.compLength -= (this.mainOffsetLength + this.runOffsetLength);
        }

        /// <summary>
        /// Creates an instance of a dumbbell with the given parameters.
        /// </summary>
        public Dumbbell(double compLength, FluidPort mainPort, FluidPort runPort, double shellThickness)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.compLength = compLength;
            this.shellThickness = shellThickness;
            nominalDiameter = mainPort.Diameter;
            runDiameter = runPort.Diameter;
            this.mainOffsetLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            this.runOffsetLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            this.compLength -= (this.mainOffsetLength + this.runOffsetLength);
        }

        /// <summary>
        /// Pieces start at 0, 1/4 and 3/4 of compLength from inletEnd and cover it with no gap.
        /// Their Z starts move by the same fraction of the negated eccentric offset; for example,
        /// compLength 8 with eccentricOffset 0.4 starts the run end at X = mainOffsetLength + 6, Z
        /// = -0.3.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> nets = new();

            // Exceptions are swallowed and the pieces built up to that point are returned.
            try
            {
                DPoint3d inletEnd = DPoint3d.FromXYZ(mainOffsetLength, 0.0, 0.0);
                double offset = -1.0 * eccentricOffset;
                // Only the two end pieces receive shellThickness; the taper uses the scalar-offset
                // overload.
                Cylindrical cylinder = new(nominalDiameter, nominalDiameter, compLength / 4.0, DPoint3d.FromXYZ(0, 0, offset / 4.0), inletEnd, DVector3d.FromXYZ(1, 0, 0), shellThickness);
                List<ElementHolder> newElements = cylinder.Create3DElements();

                if (newElements != null)
                    nets.AddRange(newElements);
                cylinder = new Cylindrical(nominalDiameter, runDiameter, compLength / 2.0, offset / 2.0, DPoint3d.FromXYZ(inletEnd.x + compLength / 4, 0, offset / 4), DVector3d.FromXYZ(1, 0, 0));
                newElements = cylinder.Create3DElements();
                if (newElements != null)
                    nets.AddRange(newElements);
                cylinder = new Cylindrical(runDiameter, runDiameter, compLength / 4.0, DPoint3d.FromXYZ(0, 0, offset / 4),
                    DPoint3d.FromXYZ(inletEnd.x + compLength * 3 / 4, 0, offset * 3 / 4), DVector3d.FromXYZ(1, 0, 0), shellThickness);
                newElements = cylinder.Create3DElements();
                if (newElements != null)
                    nets.AddRange(newElements);
                foreach (ElementHolder element in nets)
                {
                    element.SetGraphicsType(BMdGraphicsType.Primary, false);
                }
                // Centerline
                ElementHolder centerLine = bmApp.CreateLineElement(inletEnd, DPoint3d.FromXYZ(inletEnd.x + compLength, 0, inletEnd.z + offset));
                if (centerLine != default)
                {
                    centerLine.LineWeight = 1;
                    centerLine.LineStyle = 4;
                    centerLine.SetGraphicsType(BMdGraphicsType.Centerline, false);
                    nets.Add(centerLine);
                }
            }
            catch (Exception)
            {
            }
            return nets;
        }

        /// <summary>
        /// Same rule as for the coupling: the enlarged diameters remain in the fields after the
        /// rebuild.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> insElements = new();

            this.insulationThickness = insulationThickness;
            nominalDiameter += insulationThickness * 2.0;
            runDiameter += insulationThickness * 2.0;
            insElements = Create3DElements();

            if (insElements != null)
            {
                foreach (ElementHolder element in insElements)
                {
                    element.SetGraphicsType(BMdGraphicsType.Insulation, false);
                }
            }
            return insElements;
        }
    }

    /// <summary>
    /// Builds a straight tray from up to three Channel pieces along +X: an optional main-width stub
    /// of mainOffsetLength, the main section, and an optional run-width stub of runOffsetLength.
    /// Unlike the cylinder classes, the constructors keep compLength as the full length and
    /// Create3DElements subtracts the offsets. The eccentric offset here shifts the run end in Y
    /// rather than Z.
    /// </summary>
    public class TrayLinear : BaseGeometry
    {
        protected TrayPort mainPort;
        protected TrayPort runPort;
        private double compLength;
        protected double nominalWidth;
        private double mainOffsetLength;
        private double runOffsetLength;
        private double eccentricOffset;
        protected double depth;
        protected double runWidth;

        /// <summary>
        /// runWidth is not set here and keeps the double default of zero.
        /// </summary>
        public TrayLinear()
        {
            compLength = 0;
            nominalWidth = 0;
            eccentricOffset = 0;
            mainOffsetLength = 0;
            runOffsetLength = 0;
            this.depth = 0;
        }

        /// <summary>
        /// The end offsets are zeroed and runWidth copies nominalWidth, so this builds one uniform
        /// channel of compLength.
        /// </summary>
        public TrayLinear(double compLength, double nominalWidth, double depth, double mainOffset, double runOffset)
        {
            this.compLength = compLength;
            this.nominalWidth = nominalWidth;
            this.runWidth = nominalWidth;
            this.depth = depth;
            this.eccentricOffset = 0;
            this.mainOffsetLength = 0;
            this.runOffsetLength = 0;
        }

        public TrayLinear(double compLength, double nominalWidth, double runWidth, double depth, double mainOffset, double runOffset)
        {
            this.compLength = compLength;
            this.nominalWidth = nominalWidth;
            this.runWidth = runWidth;
            this.depth = depth;
            this.eccentricOffset = 0;
            this.mainOffsetLength = mainOffset;
            this.runOffsetLength = runOffset;
        }

        /// <summary>
        /// Creates a new instance of the TrayLinear class, representing a straight Tray with a specified length, width, and offsets.
        /// </summary>
        /// <param name="compLength">- Design Length<br></br></param>
        /// <param name="nominalWidth">- Design Main Width<br></br></param>
        /// <param name="runWidth">- Design Run Width<br></br></param>
        /// <param name="depth">- Design Depth<br></br></param>
        /// <param name="eccentricOffset">- Design Eccentric Length</param>
        /// <param name="mainOffset">- Main Port Offset</param>
        /// <param name="runOffset">- Run Port Offset</param>
        public TrayLinear(double compLength, double nominalWidth, double runWidth, double depth, double eccentricOffset, double mainOffset, double runOffset)
        {
            this.compLength = compLength;
            this.nominalWidth = nominalWidth;
            this.runWidth = runWidth;
            this.depth = depth;
            this.eccentricOffset = eccentricOffset;
            this.mainOffsetLength = mainOffset;
            this.runOffsetLength = runOffset;
        }

        /// <summary>
        /// Depth comes only from the main port's height; the run port supplies just its width. Both
        /// ports must be non-null.
        /// </summary>
        public TrayLinear(double compLength, TrayPort mainPort, TrayPort runPort)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.compLength = compLength;
            this.eccentricOffset = 0;
            nominalWidth = mainPort.Width;
            runWidth = runPort.Width;
            depth = mainPort.Height;
            this.mainOffsetLength = 0;
            this.runOffsetLength = 0;
        }

        public TrayLinear(double compLength, TrayPort mainPort, TrayPort runPort, double eccentricOffset)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.compLength = compLength;
            this.eccentricOffset = eccentricOffset;
            nominalWidth = mainPort.Width;
            runWidth = runPort.Width;
            depth = mainPort.Height;
            this.mainOffsetLength = 0;
            this.runOffsetLength = 0;
        }

        /// <summary>
        /// Example: compLength 10 with mainOffsetLength 1 and runOffsetLength 2 gives a stub over X
        /// 0–1, the main section over 1–8 and a run stub over 8–10, with the centerline drawn from
        /// 0 to 10.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> nets = new();

            try
            {
                double length = compLength - mainOffsetLength;
                length -= runOffsetLength;
                // Channel placement points sit at half the depth in Z, while the centerline later
                // runs at Z = 0.
                DPoint3d mainEnd = DPoint3d.FromXYZ(0.0, 0.0, depth / 2.0);
                double eOffset = -1 * eccentricOffset;
                Channel c;
                List<ElementHolder> newElements;

                // A stub of 0.001 or less is skipped, and in that case the main section starts at
                // the origin.
                if (mainOffsetLength > .001)
                {
                    c = new Channel(nominalWidth, nominalWidth, depth, mainOffsetLength, 0, mainEnd, DVector3d.FromXYZ(1, 0, 0));
                    newElements = c.Create3DElements();

                    if (newElements != null)
                        nets.AddRange(newElements);
                    mainEnd = DPoint3d.FromXYZ(mainOffsetLength, 0.0, depth / 2.0);
                }

                // The main section tapers from nominalWidth to runWidth over length and receives
                // the negated eccentric offset; the run stub matches it by starting at Y =
                // eOffset.
                c = new Channel(nominalWidth, runWidth, depth, length, eOffset, mainEnd, DVector3d.FromXYZ(1, 0, 0));
                newElements = c.Create3DElements();

                if (newElements != null)
                    nets.AddRange(newElements);

                if (runOffsetLength > .001)
                {
                    mainEnd = DPoint3d.FromXYZ(mainOffsetLength + length, eOffset, depth / 2.0);
                    c = new Channel(runWidth, runWidth, depth, runOffsetLength, 0, mainEnd, DVector3d.FromXYZ(1, 0, 0));
                    newElements = c.Create3DElements();

                    if (newElements != null)
                        nets.AddRange(newElements);
                }

                foreach (ElementHolder element in nets)
                {
                    element.SetGraphicsType(BMdGraphicsType.Primary, false);
                }

                // Reset to the origin so the centerline starts where the tray starts, not at the
                // last channel's placement point.
                mainEnd = DPoint3d.FromXYZ(0, 0, 0);
                // Centerline
                ElementHolder centerLine = bmApp.CreateLineElement(mainEnd, DPoint3d.FromXYZ(mainOffsetLength + length + runOffsetLength, eOffset, 0));
                if (centerLine != default)
                {
                    centerLine.LineWeight = 1;
                    centerLine.LineStyle = 4;
                    centerLine.SetGraphicsType(BMdGraphicsType.Centerline, false);
                    nets.Add(centerLine);
                }

            }
            catch (Exception)
            {
            }
            return nets;
        }

        /// <summary>
        /// Only the widths grow by twice the thickness and the depth stays the same, so insulation
        /// widens the tray without deepening it. As in the other classes, the enlarged widths
        /// remain in the fields after the call.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> insElements = new();

            this.insulationThickness = insulationThickness;
            nominalWidth += insulationThickness * 2.0;
            runWidth += insulationThickness * 2.0;
            insElements = Create3DElements();

            if (insElements != null)
            {
                foreach (ElementHolder element in insElements)
                {
                    element.SetGraphicsType(BMdGraphicsType.Insulation, false);
                }
            }
            return insElements;
        }
    }
}
