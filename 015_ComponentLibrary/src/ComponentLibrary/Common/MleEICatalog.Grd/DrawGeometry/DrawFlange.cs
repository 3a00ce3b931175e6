/*
 * Builds solid geometry for flange-like pipe fittings: plain and expander flanges, companion and
 * slip-on variants that reshape the plain flange after its constructor runs, a blind flange disc
 * and a spectacle blind. Port-based constructors copy the ports, derive the diameters and subtract
 * each port's end-prep length from the overall length, so the drawn body starts at mainOffset
 * along X. Create3DElements turns the stored dimensions into ElementHolders tagged as body
 * graphics. CreateInsulation enlarges the stored dimensions in place, calls the same virtual
 * Create3DElements and retags the result as insulation.
 */
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System;
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    public class DrawFlange : BaseGeometry
        {
        /// <summary>
        /// Copies of the caller's ports, made in the port constructors; the diameter-only
        /// constructor leaves both null.
        /// </summary>
        protected FluidPort mainPort;
        protected FluidPort runPort;
        protected double length;
        protected double mainDiameter;
        protected double runDiameter;
        protected double shellThickness;
        /// <summary>
        /// End-prep lengths of the two ports. The body is shifted by mainOffset along X, and both
        /// lengths are removed from length; they stay 0 with the diameter-only constructor.
        /// </summary>
        protected double mainOffset;
        protected double runOffset;

        public DrawFlange (FluidPort mainPort, FluidPort runPort, double length)
            {
            this.mainPort = new FluidPort (mainPort);
            this.runPort = new FluidPort (runPort);
            this.shellThickness = 0;
            // The main end is drawn at the average of the port's diameter and its flange-end
            // diameter, e.g. 100 and 60 give 80.
            this.mainDiameter = ((this.mainPort.Diameter + this.mainPort.DiameterFlangeEnd) / 2);
            this.runDiameter = this.runPort.Diameter;
            this.mainOffset = BMEndPrepHelper.GetEndPrepLength (this.mainPort);
            this.runOffset = BMEndPrepHelper.GetEndPrepLength (this.runPort);
            // Only the part between the two end preps is drawn: a length of 50 with 5 of end prep
            // on each port gives 40.
            this.length = length - mainOffset - runOffset;
            }

        /// <summary>
        /// Takes the diameters directly, so there is no end-prep trim and the body starts at the
        /// origin.
        /// </summary>
        public DrawFlange (double mainDiameter, double runDiameter, double length)
            {
            this.length = length;
            this.mainDiameter = mainDiameter;
            this.runDiameter = runDiameter;
            this.shellThickness = 0.0;
            }
        /// <summary>
        /// Same as the three-argument port constructor, except that the shell thickness comes from
        /// the caller.
        /// </summary>
        public DrawFlange (FluidPort mainPort, FluidPort runPort, double length, double shellThickness)
            {
            this.mainPort = new FluidPort (mainPort);
            this.runPort = new FluidPort (runPort);
            this.shellThickness = shellThickness;
            this.mainDiameter = ((this.mainPort.Diameter + this.mainPort.DiameterFlangeEnd) / 2);
            this.runDiameter = this.runPort.Diameter;
            this.mainOffset = BMEndPrepHelper.GetEndPrepLength (this.mainPort);
            this.runOffset = BMEndPrepHelper.GetEndPrepLength (this.runPort);
            this.length = length - mainOffset - runOffset;
            }


        public override List<ElementHolder> Create3DElements ()
            {
            List<ElementHolder> elementList = new List<ElementHolder>();
            // If anything in the build throws, the exception is discarded and the elements
            // collected so far, possibly none, are returned.
            try
                {
                // Lengths under 0.001 produce no geometry; the null return also passes through
                // CreateInsulation unchanged.
                if (this.length < 0.001)
                    {
                    return null;
                    }
                var trans = DPoint3d.FromXYZ (mainOffset, 0, 0);
                // The shell thickness is passed negated, so a positive shellThickness reaches
                // Cylindrical as a negative value.
                Cylindrical flange = new Cylindrical (mainDiameter, runDiameter, this.length, DPoint3d.Zero, trans, DVector3d.FromXYZ (1, 0, 0), -shellThickness);
                List<ElementHolder> cylinderList = flange.Create3DElements ();
                if (cylinderList != null)
                    {
                    foreach (ElementHolder holder in cylinderList)
                        {
                        holder.SetGraphicsType (BMdGraphicsType.Body, false);
                        }
                    elementList.AddRange (cylinderList);
                    }
                }
            catch (Exception)
                {

                }
            return elementList;
            }
        public override List<ElementHolder> CreateInsulation (double insulationThickness)
            {
            List<ElementHolder> elementList = new List<ElementHolder>();
            // Both diameters grow by twice the thickness (80 with 10 of insulation becomes 100).
            // They are not restored, so any later call on this object sees the enlarged values.
            mainDiameter += insulationThickness * 2;
            runDiameter += insulationThickness * 2;
            // Create3DElements is virtual, so a subclass override such as the slip-on shell is
            // what receives the enlarged diameters.
            elementList = Create3DElements ();
            if (elementList != null)
                {
                foreach (ElementHolder holder in elementList)
                    {
                    holder.SetGraphicsType (BMdGraphicsType.Insulation, false);
                    }
                }

            return elementList;
            }
        }
    /// <summary>
    /// Same layout as DrawFlange, but the main end uses only the port diameter, and the shell
    /// thickness is always 0 because the only constructor sets it so.
    /// </summary>
    public class DrawExpanderFlange : BaseGeometry
        {
        protected FluidPort mainPort;
        protected FluidPort runPort;
        protected double length;
        protected double mainDiameter;
        protected double runDiameter;
        protected double shellThickness;
        protected double mainOffset;
        protected double runOffset;

        public DrawExpanderFlange (FluidPort mainPort, FluidPort runPort, double length)

            {
            this.mainPort = new FluidPort (mainPort);
            this.runPort = new FluidPort (runPort);
            this.shellThickness = 0;
            this.mainDiameter = this.mainPort.Diameter;
            this.runDiameter = this.runPort.Diameter;
            this.mainOffset = BMEndPrepHelper.GetEndPrepLength (this.mainPort);
            this.runOffset = BMEndPrepHelper.GetEndPrepLength (this.runPort);
            this.length = length - mainOffset - runOffset;
            }


        public override List<ElementHolder> Create3DElements ()
            {
            List<ElementHolder> elementList = new List<ElementHolder>();
            try
                {
                if (length < 0.001)
                    {
                    return null;
                    }

                var trans = DPoint3d.FromXYZ (mainOffset, 0, 0);
                // Shell thickness is passed unsigned here, unlike DrawFlange; with the
                // constructor's 0 the sign makes no difference.
                Cylindrical flange = new Cylindrical (mainDiameter, runDiameter, length, DPoint3d.Zero, trans, DVector3d.FromXYZ (1, 0, 0), shellThickness);
                List<ElementHolder> cylinderList = flange.Create3DElements ();
                if (cylinderList != null)
                    {
                    foreach (ElementHolder holder in cylinderList)
                        {
                        holder.SetGraphicsType (BMdGraphicsType.Body, false);
                        }
                    elementList.AddRange (cylinderList);
                    }
                }
            catch (Exception)
                {

                }
            return elementList;
            }
        public override List<ElementHolder> CreateInsulation (double insulationThickness)
            {
            List<ElementHolder> elementList = new List<ElementHolder>();
            // As in DrawFlange, the diameters are enlarged in place before the rebuild and stay
            // enlarged.
            mainDiameter += insulationThickness * 2;
            runDiameter += insulationThickness * 2;
            elementList = Create3DElements ();
            if (elementList != null)
                {
                foreach (ElementHolder holder in elementList)
                    {
                    holder.SetGraphicsType (BMdGraphicsType.Insulation, false);
                    }
                }

            return elementList;
            }
        }

    /// <summary>
    /// Reuses DrawFlange's port setup, then turns the body into a constant-diameter sleeve whose
    /// wall spans from the run pipe out to the averaged main diameter.
    /// </summary>
    public class DrawCompanionFlange : DrawFlange
        {
        public DrawCompanionFlange (FluidPort mainPort, FluidPort runPort, double length)
            : base (mainPort, runPort, length)
            {
            mainDiameter = mainDiameter;
            // Both ends take the averaged main diameter computed by the base constructor.
            runDiameter = mainDiameter;
            // Example: port diameter 100 and flange end 60 give mainDiameter 80; a run pipe of 50
            // gives a thickness of 15, which the inherited Create3DElements passes as -15.
            this.shellThickness = (this.mainDiameter - runPort.Diameter) / 2; //different between diameter and pipe outside diameter for this portion of the flange only for companion type
            }
        }
    /// <summary>
    /// Slip-on flange drawn as a hollow shell sized from the run pipe rather than from the main
    /// port.
    /// </summary>
    public class DrawSlipOnFlange : DrawFlange
        {
        public DrawSlipOnFlange (FluidPort mainPort, FluidPort runPort, double length)
            : base (mainPort, runPort, length)
            {
            // The outer size is fixed at 1.2 times the run pipe, so a 50 pipe gives 60 and a wall
            // thickness of 5 two lines below.
            mainDiameter = 1.2 * runPort.Diameter;
            runDiameter = mainDiameter;
            shellThickness = (mainDiameter - runPort.Diameter) / 2; //different between diameter and pipe outside diameter for this portion of the flange only for slipon type
            }
        /// <summary>
        /// Builds the shell from runDiameter and the negated wall thickness only; mainDiameter is
        /// not passed. The inherited CreateInsulation reaches this override through virtual
        /// dispatch, after enlarging runDiameter.
        /// </summary>
        public override List<ElementHolder> Create3DElements ()
            {
            List<ElementHolder> elementList = new List<ElementHolder>();
            try
                {
                if (length < 0.001)
                    {
                    return null;
                    }

                var trans = DPoint3d.FromXYZ (mainOffset, 0, 0);
                DMatrix3d matrix = DMatrix3d.Identity;
                CylindricalShell flange = new CylindricalShell (trans, matrix, this.length, this.runDiameter, -this.shellThickness, true);
                List<ElementHolder> cylinderList = flange.Create3dElements ();
                if (cylinderList != null)
                    {
                    foreach (ElementHolder holder in cylinderList)
                        {
                        holder.SetGraphicsType (BMdGraphicsType.Body, false);
                        }
                    elementList.AddRange (cylinderList);
                    }
                }
            catch (Exception)
                {

                }
            return elementList;
            }
        }

    /// <summary>
    /// Blind flange drawn as one solid cylinder of the stored diameter and length, running along X
    /// from the origin.
    /// </summary>
    class DrawBlindFlange : BaseGeometry
        {
        protected double length;
        protected double diameter;

        public DrawBlindFlange (double mainDiameter, double length)
            {
            this.length = length;
            this.diameter = mainDiameter;
            }


        public override List<ElementHolder> Create3DElements ()
            {
            List<ElementHolder> elementList = new List<ElementHolder>();

            // A gathered element from the base's application object collects the cylinder and is
            // created into a single holder.
            BMGatheredElement gatheredElement = bmApp.CreateGatheredElement();
            gatheredElement.AddCylinder (diameter, length, DPoint3d.FromXYZ (0, 0, 0), DVector3d.FromXYZ (1, 0, 0), true, BMdGraphicsType.Body, BMdComponentType.Unassigned);

            var holder = gatheredElement.Create();
            // A null holder is skipped, which leaves an empty list.
            if (holder != null)
                {
                holder.SetGraphicsType (BMdGraphicsType.Body, false);
                elementList.Add (holder);
                }

            return elementList;
            }
        public override List<ElementHolder> CreateInsulation (double insulationThickness)
            {
            List<ElementHolder> elementList = new List<ElementHolder>();
            // Stores the thickness in the base field before the dimensions are changed.
            this.insulationThickness = insulationThickness;

            // The diameter grows on both sides but the length by only one thickness, so 200 by 20
            // with 10 of insulation becomes 220 by 30. The fields stay enlarged afterwards.
            diameter += insulationThickness * 2;
            length += insulationThickness;
            elementList = Create3DElements ();
            if (elementList != null)
                {
                foreach (ElementHolder element in elementList)
                    {
                    element.SetGraphicsType (BMdGraphicsType.Insulation, false);
                    }
                }
            return elementList;
            }


        }

    /// <summary>
    /// Spectacle blind: an open ring at the origin, a solid disc centerToCenterLength away along Z,
    /// and a plate between them, all tagged as body. No insulation override is defined here.
    /// </summary>
    class DrawSpectacleBlind : BaseGeometry
        {
        protected double length;
        protected double diameter;
        protected double insideDiameter;
        protected double centerToCenterLength;


        public DrawSpectacleBlind (double outsideDiamter, double insideDiameter, double length, double centerToCenterLength)
            {
            this.length = length;
            this.diameter = outsideDiamter;
            this.insideDiameter = insideDiameter;
            this.centerToCenterLength = centerToCenterLength;
            }


        public override List<ElementHolder> Create3DElements ()
            {
            List<ElementHolder> elementList = null;

            BMGatheredElement gatheredElement = bmApp.CreateGatheredElement();

            DMatrix3d matrix = DMatrix3d.Identity;
            // Negative half of the wall: an outside diameter of 200 and an inside diameter of 120
            // give -40, which is passed to the shell together with the outside diameter.
            double shellThickness = ((-1) * (diameter - insideDiameter) / 2);
            CylindricalShell cylindricalShell = new CylindricalShell (DPoint3d.FromXYZ (0, 0, 0), matrix, this.length, this.diameter, shellThickness, true);
            List<ElementHolder> bodyElementList = cylindricalShell.Create3dElements ();
            elementList = new List<ElementHolder>();

            if (bodyElementList != null)
                {
                elementList.AddRange (bodyElementList);
                }

            // The second disc has the ring's outside diameter and length and is offset by
            // centerToCenterLength along Z.
            gatheredElement.AddCylinder (diameter, length, DPoint3d.FromXYZ (0, 0, centerToCenterLength), DVector3d.FromXYZ (1, 0, 0), true, BMdGraphicsType.Body, BMdComponentType.Unassigned);

            var holder = gatheredElement.Create();
            if (holder != null)
                {
                elementList.Add (holder);
                }
            // The plate is centred halfway between the two centres. It takes centerToCenterLength
            // minus insideDiameter as its third size and a fifth of the outside diameter as its
            // second.
            Plate plate = new Plate (this.length, (this.diameter / 5), this.centerToCenterLength - this.insideDiameter, 0, DPoint3d.FromXYZ (0, 0, this.centerToCenterLength / 2), DVector3d.FromXYZ (1, 0, 0));
            elementList.AddRange (plate.Create3DElements ());

            // Every piece, including the ring and the plate, is tagged as body in one pass.
            foreach (var element in elementList)
                {
                element.SetGraphicsType (BMdGraphicsType.Body, false);
                }
            return elementList;
            }


        }

    }
