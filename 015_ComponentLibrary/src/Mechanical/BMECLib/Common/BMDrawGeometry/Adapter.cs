/////////////////////////////////////////////////////////////////////////////////////////////+
// BMECLib
// Common
// BMDrawGeometry
// Adapter.cs
// $Revision: 7.12$
/////////////////////////////////////////////////////////////////////////////////////////////+


using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.MicroStation;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;

#pragma warning disable 1591

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// Builds the 3D body of an adapter laid along +X, where a Cylindrical runs from the main
    /// diameter to the run diameter and can be shifted by an eccentric offset. Compression-end
    /// rings and rods are added for ports marked that way, along with a centerline. Every
    /// constructor leaves compLength holding only the body length between the two end preps.
    /// </summary>
    public class Adapter : BaseGeometry
    {
        /// <summary>
        /// Set only by the constructors that take ports, and null otherwise. CreateCompressionEnd
        /// checks for null before reading EndPreparation, so adapters built from plain numbers get
        /// no compression details.
        /// </summary>
        private FluidPort mainPort;
        private FluidPort runPort;
        /// <summary>
        /// After construction this is the total length minus both end-prep offsets. For example, 10
        /// with offsets 1 and 1.5 leaves 7.5.
        /// </summary>
        private double compLength;
        /// <summary>
        /// X coordinate where the body starts. The main end prep takes the span from 0 up to this
        /// value.
        /// </summary>
        private double mainOffsetLength;
        private double runOffsetLength;
        /// <summary>
        /// Negated before use, so a positive value shifts the run end toward -Z.
        /// </summary>
        private double eccentricOffset;
        /// <summary>
        /// Protected and changed in place by CreateInsulation. Any drawing after that call uses the
        /// enlarged value.
        /// </summary>
        protected double nominalDiameter;
        protected double runDiameter;
        /// <summary>
        /// Set only by the last constructor. Elsewhere it keeps the default 0, which gives the
        /// compression rods a radius of shellThickness / 4 = 0.
        /// </summary>
        protected double shellThickness;

        //--------------------
        //   Constructors
        //---------------------

        public Adapter()
        {
        }

        /// <summary>
        /// Concentric, straight adapter: the run diameter is copied from the nominal diameter and
        /// the end offsets are passed in directly.
        /// </summary>
        public Adapter(double compLength, double nominalDiameter, double mainOffset, double runOffset)
        {
            this.compLength = compLength;
            this.nominalDiameter = nominalDiameter;
            this.runDiameter = nominalDiameter;
            this.eccentricOffset = 0;
            this.mainOffsetLength = mainOffset;
            this.runOffsetLength = runOffset;
            // Both offsets are taken off so the body fits between the end preps. The run end then
            // lands at mainOffset + compLength, which equals the passed total minus runOffset.
            this.compLength -= this.mainOffsetLength;
            this.compLength -= this.runOffsetLength;
        }

        /// <summary>
        /// Same as the previous constructor, but the run end can have its own diameter, which makes
        /// a concentric reducer.
        /// </summary>
        public Adapter(double compLength, double nominalDiameter, double runDiameter, double mainOffset, double runOffset)
        {
            this.compLength = compLength;
            this.nominalDiameter = nominalDiameter;
            this.runDiameter = runDiameter;
            this.eccentricOffset = 0;
            this.mainOffsetLength = mainOffset;
            this.runOffsetLength = runOffset;

            this.compLength -= this.mainOffsetLength;
            this.compLength -= this.runOffsetLength;
        }

        /// <summary>
        /// Adds an eccentric offset to the given diameters and explicit end offsets.
        /// </summary>
        public Adapter(double compLength, double nominalDiameter, double runDiameter, double eccentricOffset, double mainOffset, double runOffset)
        {
            this.compLength = compLength;
            this.nominalDiameter = nominalDiameter;
            this.runDiameter = runDiameter;
            this.eccentricOffset = eccentricOffset;
            this.mainOffsetLength = mainOffset;
            this.runOffsetLength = runOffset;
            this.compLength -= this.mainOffsetLength;
            this.compLength -= this.runOffsetLength;
        }

        /// <summary>
        /// The offsets come from each port's end-prep script through
        /// BMEndPrepHelper.GetEndPrepLength, which gives 0 when a port has no script. The ports are
        /// kept so compression ends can be detected.
        /// </summary>
        public Adapter(double compLength, double nominalDiameter, double runDiameter, FluidPort mainPort, FluidPort runPort)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.compLength = compLength;
            this.nominalDiameter = nominalDiameter;
            this.runDiameter = runDiameter;
            this.eccentricOffset = 0;
            this.mainOffsetLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            this.runOffsetLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            this.compLength -= this.mainOffsetLength;
            this.compLength -= this.runOffsetLength;
        }

        /// <summary>
        /// Diameters are read from the ports, so a null port throws NullReferenceException here.
        /// Eccentricity is zero.
        /// </summary>
        public Adapter(double compLength, FluidPort mainPort, FluidPort runPort)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.compLength = compLength;
            this.eccentricOffset = 0;
            this.nominalDiameter = mainPort.Diameter;
            this.runDiameter = runPort.Diameter;
            this.mainOffsetLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            this.runOffsetLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            this.compLength -= this.mainOffsetLength;
            this.compLength -= this.runOffsetLength;
        }

        /// <summary>
        /// Same as the previous constructor, with an explicit eccentric offset.
        /// </summary>
        public Adapter(double compLength, FluidPort mainPort, FluidPort runPort, double eccentricOffset)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.compLength = compLength;
            this.eccentricOffset = eccentricOffset;
            this.nominalDiameter = mainPort.Diameter;
            this.runDiameter = runPort.Diameter;
            this.mainOffsetLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            this.runOffsetLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            this.compLength -= this.mainOffsetLength;
            this.compLength -= this.runOffsetLength;
        }

        /// <summary>
        /// The only constructor that sets shellThickness, which CreateCompressionEnd needs to give
        /// its rings and rods a real size.
        /// </summary>
        public Adapter(double compLength, FluidPort mainPort, FluidPort runPort, double eccentricOffset, double shellThickness)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.compLength = compLength;
            this.eccentricOffset = eccentricOffset;
            this.nominalDiameter = mainPort.Diameter;
            this.runDiameter = runPort.Diameter;
            this.mainOffsetLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            this.runOffsetLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            this.compLength -= this.mainOffsetLength;
            this.compLength -= this.runOffsetLength;
            this.shellThickness = shellThickness;
        }

        /// <summary>
        /// Adds the body, then any compression-end pieces, and tags all of them Default. A
        /// centerline tagged Minimum is added last. Any exception is swallowed, and whatever was
        /// collected up to that point is returned.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> holders = new List<ElementHolder>();
            try
            {
                // The body starts after the main end prep, at x = mainOffsetLength, y = z = 0.
                DPoint3d startLoc = DPoint3d.FromXYZ(this.mainOffsetLength, 0, 0);
                double eccOff = -1 * this.eccentricOffset;
                Cylindrical newCyl = new Cylindrical(this.nominalDiameter, this.runDiameter, this.compLength, eccOff, startLoc, DVector3d.FromXYZ(1, 0, 0));
                List<ElementHolder> endHolders = newCyl.Create3DElements();
                if (endHolders != null)
                    holders.AddRange(endHolders);
                // The compression pieces are added before the tagging loop so they are also marked
                // Default. The centerline is added after the loop so it keeps its own Minimum tag.
                holders.AddRange(CreateCompressionEnd());
                foreach (ElementHolder holder in holders)
                {
                    holder.SetGraphicsType(BMdGraphicsType.Default, false);
                }
                // The centerline follows the body axis including its eccentric drop. With
                // mainOffset 1, compLength 7.5 and eccentricOffset 0.5, it runs from (1,0,0) to
                // (8.5,0,-0.5).
                ElementHolder line = bmApp.CreateLineElement(startLoc, DPoint3d.FromXYZ(startLoc.x + this.compLength, 0, startLoc.z + eccOff));
                if (line != null)
                {
                    // Weight and style are set only on the centerline, which is then tagged
                    // Minimum, unlike the body pieces.
                    line.LineWeight = 1;
                    line.LineStyle = 4;
                    line.SetGraphicsType(BMdGraphicsType.Minimum, false);
                    holders.Add(line);
                }
            }
            catch (Exception)
            { }
            // May be empty or partial if any step above threw.
            return holders;
        }

        /// <summary>
        /// For each port whose EndPreparation is exactly "COMPRESSION_END", adds two short rings
        /// and four rods. Their positions are fractions of compLength measured from the body start.
        /// Exceptions are swallowed, and the pieces built so far are returned.
        /// </summary>
        public List<ElementHolder> CreateCompressionEnd()
        {
            List<ElementHolder> holders = new List<ElementHolder>();
            try
            {
                DPoint3d startLoc = DPoint3d.FromXYZ(this.mainOffsetLength, 0, 0);
                double eccOff = -1 * this.eccentricOffset;

                Cylindrical newCyl;
                List<ElementHolder> endHolders;
                // Main end: two rings, each compLength/12 long, placed at the body start and at
                // compLength/6. With start x 1 and compLength 12, they cover x 1–2 and 3–4.
                if (this.mainPort != null && "COMPRESSION_END" == this.mainPort.EndPreparation)
                {
                    newCyl = new Cylindrical(this.nominalDiameter, this.nominalDiameter, this.compLength / 12, DPoint3d.FromXYZ(0, 0, eccOff / 12), startLoc, DVector3d.FromXYZ(1, 0, 0), this.shellThickness);
                    endHolders = newCyl.Create3DElements();
                    if (endHolders != null)
                        holders.AddRange(endHolders);
                    newCyl = new Cylindrical(this.nominalDiameter, this.nominalDiameter, this.compLength / 12, DPoint3d.FromXYZ(0, 0, eccOff / 12), DPoint3d.FromXYZ(startLoc.x + compLength / 6, 0, eccOff / 6), DVector3d.FromXYZ(1, 0, 0), this.shellThickness);
                    endHolders = newCyl.Create3DElements();
                    if (endHolders != null)
                        holders.AddRange(endHolders);
                    // Four rods of radius shellThickness/4 and length 0.45·compLength, starting
                    // compLength/10 before the body start. They sit at +Z, -Z, -Y and +Y, at
                    // distance (nominal + shell)/2 from the axis. For example, nominal 4 and shell
                    // 0.2 give 2.1.
                    newCyl = new SolidCylinder(this.shellThickness / 4, this.shellThickness / 4, this.compLength * .45, DPoint3d.FromXYZ(0, 0, 0), DPoint3d.FromXYZ(startLoc.x - this.compLength / 10, 0, (this.nominalDiameter + this.shellThickness) / 2), DVector3d.FromXYZ(1, 0, -(this.nominalDiameter - this.runDiameter) / 2));
                    endHolders = newCyl.Create3DElements();
                    if (endHolders != null)
                        holders.AddRange(endHolders);
                    newCyl = new SolidCylinder(this.shellThickness / 4, this.shellThickness / 4, this.compLength * .45, DPoint3d.FromXYZ(0, 0, eccOff * 1.2 * 2), DPoint3d.FromXYZ(startLoc.x - this.compLength / 10, 0, -(this.nominalDiameter + this.shellThickness) / 2 + eccOff / 10 * 2), DVector3d.FromXYZ(1, 0, 2 * eccOff + (this.nominalDiameter - this.runDiameter) / 2));
                    endHolders = newCyl.Create3DElements();
                    if (endHolders != null)
                        holders.AddRange(endHolders);
                    newCyl = new SolidCylinder(this.shellThickness / 4, this.shellThickness / 4, this.compLength * .45, DPoint3d.FromXYZ(0, 0, eccOff * 1.2), DPoint3d.FromXYZ(startLoc.x - this.compLength / 10, -(this.nominalDiameter + this.shellThickness) / 2, eccOff / 10), DVector3d.FromXYZ(1, (this.nominalDiameter - this.runDiameter) / 2, eccOff));
                    endHolders = newCyl.Create3DElements();
                    if (endHolders != null)
                        holders.AddRange(endHolders);
                    newCyl = new SolidCylinder(this.shellThickness / 4, this.shellThickness / 4, this.compLength * .45, DPoint3d.FromXYZ(0, 0, eccOff * 1.2), DPoint3d.FromXYZ(startLoc.x - this.compLength / 10, (this.nominalDiameter + this.shellThickness) / 2, eccOff / 10), DVector3d.FromXYZ(1, -(this.nominalDiameter - this.runDiameter) / 2, eccOff));
                    endHolders = newCyl.Create3DElements();
                    if (endHolders != null)
                        holders.AddRange(endHolders);
                }

                // Run end: the rings use the run diameter and sit at 3/4 and 11/12 of compLength.
                // With start 1 and compLength 12, the second ring covers x 12–13 and so ends at
                // the body end.
                if (this.runPort != null && "COMPRESSION_END" == this.runPort.EndPreparation)
                {
                    newCyl = new Cylindrical(this.runDiameter, this.runDiameter, this.compLength / 12, DPoint3d.FromXYZ(0, 0, eccOff / 12), DPoint3d.FromXYZ(startLoc.x + compLength * 3 / 4, 0, eccOff * 3 / 4), DVector3d.FromXYZ(1, 0, 0), this.shellThickness);
                    endHolders = newCyl.Create3DElements();
                    if (endHolders != null)
                        holders.AddRange(endHolders);
                    newCyl = new Cylindrical(this.runDiameter, this.runDiameter, this.compLength / 12, DPoint3d.FromXYZ(0, 0, eccOff / 12), DPoint3d.FromXYZ(startLoc.x + compLength * 11 / 12, 0, eccOff * 11 / 12), DVector3d.FromXYZ(1, 0, 0), this.shellThickness);
                    endHolders = newCyl.Create3DElements();
                    if (endHolders != null)
                        holders.AddRange(endHolders);
                    // The run-end rods start at 0.65·compLength from the body start, at the same
                    // four radial positions as the main-end rods.
                    newCyl = new SolidCylinder(this.shellThickness / 4, this.shellThickness / 4, this.compLength * .45, DPoint3d.FromXYZ(0, 0, eccOff * 1.2), DPoint3d.FromXYZ(startLoc.x + compLength * .65, 0, (this.nominalDiameter + this.shellThickness) / 2 + eccOff / 10), DVector3d.FromXYZ(1, 0, -(this.nominalDiameter - this.runDiameter) / 2));
                    endHolders = newCyl.Create3DElements();
                    if (endHolders != null)
                        holders.AddRange(endHolders);
                    newCyl = new SolidCylinder(this.shellThickness / 4, this.shellThickness / 4, this.compLength * .45, DPoint3d.FromXYZ(0, 0, eccOff * 1.2), DPoint3d.FromXYZ(startLoc.x + compLength * .65, 0, -(this.nominalDiameter + this.shellThickness) / 2 + eccOff / 10), DVector3d.FromXYZ(1, 0, 2 * eccOff + (this.nominalDiameter - this.runDiameter) / 2));
                    endHolders = newCyl.Create3DElements();
                    if (endHolders != null)
                        holders.AddRange(endHolders);
                    newCyl = new SolidCylinder(this.shellThickness / 4, this.shellThickness / 4, this.compLength * .45, DPoint3d.FromXYZ(0, 0, eccOff * 1.2), DPoint3d.FromXYZ(startLoc.x + compLength * .65, -(this.nominalDiameter + this.shellThickness) / 2, eccOff / 10), DVector3d.FromXYZ(1, (this.nominalDiameter - this.runDiameter) / 2, eccOff));
                    endHolders = newCyl.Create3DElements();
                    if (endHolders != null)
                        holders.AddRange(endHolders);
                    newCyl = new SolidCylinder(this.shellThickness / 4, this.shellThickness / 4, this.compLength * .45, DPoint3d.FromXYZ(0, 0, eccOff * 1.2), DPoint3d.FromXYZ(startLoc.x + compLength * .65, (this.nominalDiameter + this.shellThickness) / 2, eccOff / 10), DVector3d.FromXYZ(1, -(this.nominalDiameter - this.runDiameter) / 2, eccOff));
                    endHolders = newCyl.Create3DElements();
                    if (endHolders != null)
                        holders.AddRange(endHolders);
                }
            }
            catch (Exception)
            { }
            // Empty when neither port is a compression end.
            return holders;
        }

        /// <summary>
        /// Grows both diameters by twice the thickness, redraws everything through
        /// Create3DElements, and retags every returned piece, including the centerline, as
        /// Insulation. For example, nominal 4 with insulation 0.5 becomes 5. The fields stay
        /// enlarged after the call returns.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> insulationHolders = new List<ElementHolder>();
            // Stored in the field inherited from BaseGeometry.
            this.insulationThickness = insulationThickness;
            this.nominalDiameter += insulationThickness * 2;
            this.runDiameter += insulationThickness * 2;
            insulationHolders = Create3DElements();
            if (insulationHolders != null)
            {
                foreach (ElementHolder holder in insulationHolders)
                {
                    holder.SetGraphicsType(BMdGraphicsType.Insulation, false); ;
                }
            }
            return insulationHolders;

        }
    }
}
