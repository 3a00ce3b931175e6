/*
 * Draws a lap joint stub end as a cylinder from the main port diameter to the run port diameter,
 * plus a thin lap ring at the main-port end, both starting at X = mainOffset. The constructor
 * builds both ports through the FluidPort constructor and removes both end-prep lengths from the
 * length, so the cylinder spans the face-to-face distance. Create3DElements returns null for
 * lengths under 0.001 and swallows exceptions, returning what was built. CreateInsulation grows
 * both port diameters in place and retags the redrawn shapes as insulation.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    public class DrawLapJointStubEnd : BaseGeometry
        {
        protected FluidPort mainPort;
        protected FluidPort runPort;
        protected double length;
        protected double mainOffset;
        protected double runOffset;
        protected double stubThickness;
        protected double stubDiameter;

        public DrawLapJointStubEnd(FluidPort mainPort, FluidPort runPort, double length, double stubThickness, double stubDiameter)
            {
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            // End-prep lengths at each end. The main one also sets the start point of both shapes.
            this.mainOffset = BMEndPrepHelper.GetEndPrepLength(this.mainPort);
            this.runOffset = BMEndPrepHelper.GetEndPrepLength(this.runPort);
            // A length of 10 with end preps of 1 and 0.5 leaves a drawn length of 8.5.
            this.length = length - mainOffset - runOffset;
            this.stubDiameter = stubDiameter;
            this.stubThickness = stubThickness;
            }

        #region BaseGeometry implementation

        /// <summary>
        /// Return 3D element for the equipment.
        /// </summary>
        /// <returns>List of ElementHolders</returns>
        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> retElements = new List<ElementHolder>();

            try
                {
                // Reached when the end preps consume the whole length; null is returned rather
                // than an empty list.
                if (length < 0.001)
                    return null;

                //Create Shell
                DPoint3d operating_Point = DPoint3d.FromXYZ (this.mainOffset, 0.0, 0.0);
                //End offset is not required for the assembly as that has been taken into consideration while calculating the length so subtract 
                //the mainOffset(End Prep length) to get the Face to Face length related to assembly

                Cylindrical oCylinder = new Cylindrical(mainPort.Diameter, runPort.Diameter, length, DPoint3d.Zero, operating_Point, DVector3d.FromXYZ(1, 0, 0), 0.0);
                // The cylinder runs along +X from X = mainOffset, tapering from the main port
                // diameter to the run port diameter.
                List<ElementHolder> oCylinderCol = oCylinder.Create3DElements();
                if (oCylinderCol != null)
                    retElements.AddRange(oCylinderCol);
                //Stub
                double offset = (stubDiameter - mainPort.Diameter) / 2;

                // The ring wall runs from stubDiameter down to the main port bore, for example (8
                // - 5) / 2 = 1.5. The ring starts at the same point as the cylinder and is
                // stubThickness thick.
                CylindricalShell oCylShell = new CylindricalShell(operating_Point, DMatrix3d.Identity, stubThickness, stubDiameter, stubDiameter, -1.0 * offset, true);
                List<ElementHolder> oCylShellCol =oCylShell.Create3dElements();
                if (oCylShellCol != null)
                    retElements.AddRange(oCylShellCol);

                foreach (ElementHolder aHolder in retElements)
                     aHolder.SetGraphicsType(BMdGraphicsType.Solid, false);
                }
            catch (Exception )
                { }
            return retElements;
            }
        /// <summary>
        /// Return insulation 3D element for the equipment.
        /// </summary>
        /// <param name="insulationThickness"></param>
        /// <returns>List of ElementHolders</returns>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            List<ElementHolder> retElements = new List<ElementHolder>();

            //update the common data accordingly
            mainPort.Diameter = mainPort.Diameter + insulationThickness * 2.00;
            // Only the port diameters change. stubDiameter stays, so the ring wall shrinks by the
            // insulation thickness under insulation, and length is unchanged.
            runPort.Diameter = runPort.Diameter + insulationThickness * 2.00;
            // Runs the same drawing with the enlarged ports; a null result for short lengths
            // passes straight through.
            retElements = Create3DElements();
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
