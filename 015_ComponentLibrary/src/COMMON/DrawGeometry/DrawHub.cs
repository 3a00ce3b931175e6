/*
 * Builds a hub as four coaxial cylinders laid end to end along -X, stepping back from the run
 * port's location toward the origin. They are a short reducer from the run port diameter to the
 * hub diameter, a straight hub section, a taper down to the main port diameter, and a straight
 * stub at the main port diameter. Every position is a fraction of the full length, which
 * Create3DElements recovers by adding the run end-prep length back. CreateInsulation widens the
 * hub and both port diameters in place and redraws the same shapes as insulation.
 */
using System.Collections.Generic;

using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    public class DrawHub : BaseGeometry
        {
        protected FluidPort mainPort;
        protected FluidPort runPort;
        protected double length;
        protected double runOffset;
        protected double diameter;

        public DrawHub(FluidPort mainPort, FluidPort runPort, double length, double diameter)
            {
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            this.runOffset = BMEndPrepHelper.GetEndPrepLength(this.runPort);
            // Stores the length without the run end prep. Create3DElements adds runOffset back, so
            // the fractions there use the full length passed in.
            this.length = length - runOffset;
            this.diameter = diameter;
            }
        /// <summary>
        /// Return 3D element for the equipment.
        /// </summary>
        /// <returns>List of ElementHolders</returns>
        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> retElements = null;
            // offset is the full length L passed to the constructor.
            double offset = this.length + runOffset;
            // The reducer length is L(1 - 1/2.2 - 1/2), about 0.045 L; for L = 22 this is 22 - 10
            // - 11 = 1.
            double runPipeLength = offset - (offset / 2.2) - (offset / 2);

            // add runPort reducer
            Cylindrical oCylinder = new Cylindrical(this.runPort.Diameter, this.diameter, runPipeLength,
                                0.0, this.runPort.Location, DVector3d.FromXYZ (-1.0, 0.0, 0.0));
            List<ElementHolder> oCylinderCol = oCylinder.Create3DElements();

            // add big end cylinder
                DPoint3d loc = DPoint3d.FromXYZ(offset - runPipeLength, 0.0, 0.0);

                // get the length of step
                runPipeLength = (offset / 4.0) - runPipeLength;

                // add cylinder
                Cylindrical oCylinder1 = new Cylindrical(this.diameter, this.diameter, runPipeLength,
                                                        0.0, loc, DVector3d.FromXYZ (-1.0, 0.0, 0.0));
                // With L = 22, the hub section starts at X = 21 and is 22/4 - 1 = 4.5 long, so it
                // spans X 21 to 16.5 going in -X.
                oCylinderCol.AddRange(oCylinder1.Create3DElements());

            // add the small end
                loc = DPoint3d.FromXYZ(offset - (offset / 4.0), 0.0, 0.0);

                // get the length of step
                runPipeLength = (offset / 4.0);

                // add cylinder
                Cylindrical oCylinder2 = new Cylindrical(this.diameter, this.mainPort.Diameter, runPipeLength,
                                                        0.0, loc, DVector3d.FromXYZ (-1.0, 0.0, 0.0));
            // The taper starts at X = L - L/4 (16.5 for L = 22) and runs L/4 (5.5) to X = 11,
            // narrowing from the hub diameter to the main port diameter.
            oCylinderCol.AddRange(oCylinder2.Create3DElements());

            // add the big end stub connection
                loc = DPoint3d.FromXYZ(offset - offset / 2.0, 0.0, 0.0);

                // get the length of step
                runPipeLength = (offset / 2.0) - runOffset;

                // add cylinder
                Cylindrical oCylinder3 = new Cylindrical(this.mainPort.Diameter, this.mainPort.Diameter, runPipeLength,
                                                        0.0, loc, DVector3d.FromXYZ (-1.0, 0.0, 0.0));
            // The stub starts at X = L/2 and is L/2 - runOffset long, so it ends at X = runOffset.
            // For L = 22 and runOffset 1 it spans 11 to 1.
            oCylinderCol.AddRange(oCylinder3.Create3DElements());

            retElements = new List<ElementHolder>();

            if (oCylinderCol != null)
                {
                foreach (ElementHolder aHolder in oCylinderCol)
                    {
                    // All four pieces are tagged solid; CreateInsulation retags them afterwards.
                    aHolder.SetGraphicsType(BMdGraphicsType.Solid, false);
                    }
                retElements.AddRange(oCylinderCol);
                }

            return retElements;

            }
        #region BaseGeometry implementation
        /// <summary>
        /// Create 3D Insulation.
        /// </summary>
        /// <param name="insulationThickness"></param>
        /// <returns>List of Insulation element holders</returns>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            List<ElementHolder> retElements = new List<ElementHolder>();

            // Both port diameters are enlarged as well because the reducer, taper and stub take
            // their ends from the ports. Length is unchanged, and repeated calls keep adding.
            this.diameter += insulationThickness * 2.00;
            this.mainPort.Diameter += insulationThickness * 2.00;
            this.runPort.Diameter += insulationThickness * 2.00;

            retElements = this.Create3DElements();
            if (retElements != null)
                {
                foreach (ElementHolder aHolder in retElements)
                    aHolder.SetGraphicsType(BMdGraphicsType.Insulation, false);
                }
            return retElements;
            }
        #endregion
        }
    }
