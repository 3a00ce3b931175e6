/*
 * Draws a filler flange as one cylindrical shell at the origin, as thick as the flange and as wide
 * as the flange diameter, with its wall running in to the main port's diameter. CreateInsulation
 * grows the stored flange diameter and thickness, calls Create3DElements, and retags its output as
 * insulation. Any exception during shell creation is swallowed, and the list built so far is
 * returned, possibly empty.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    class DrawFillerFlange : BaseGeometry
        {
        protected double flangeThickness;
        protected double flangeDiameter;
        protected FluidPort mainPort;
        protected FluidPort runPort;

        public DrawFillerFlange(double diameter, double length, FluidPort mainPort, FluidPort runPort)
            {
            this.flangeDiameter = diameter;
            this.flangeThickness = length;
            // Stored as the caller's reference, unlike the draw classes that build a new FluidPort
            // from the argument.
            this.mainPort = mainPort;
            this.runPort = runPort;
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
                // Wall thickness from the flange rim to the port bore. A flange diameter of 10 and
                // a port of 6 give 2, which is passed negated to the shell.
                double offset = (this.flangeDiameter - this.mainPort.Diameter)/2.0d;
                DMatrix3d orient = new DMatrix3d (1,0,0);  
                CylindricalShell oCylShell = new CylindricalShell(DPoint3d.Zero, orient, 
                                this.flangeThickness, this.flangeDiameter, -1.0 * offset,true); 
                List<ElementHolder> oCylShellCol = oCylShell.Create3dElements();
                if (oCylShellCol != null)
                    {
                    foreach (ElementHolder aHolder in oCylShellCol)
                        aHolder.SetGraphicsType(BMdGraphicsType.Solid, false);
                    retElements.AddRange(oCylShellCol);
                    }
                }
            catch (Exception)
            { }
            return retElements;
            }
        /// <summary>
        /// Create 3D Insulation.
        /// </summary>
        /// <param name="insulationThickness"></param>
        /// <returns>List of Insulation element holders</returns>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            List<ElementHolder> retElements = new List<ElementHolder>();

            //update the common data accordingly
            this.insulationThickness = insulationThickness;
            // The diameter grows by twice the thickness and the flange thickness by one. The port
            // diameter is unchanged, so the wall computed in Create3DElements widens by the
            // insulation thickness: flange 10, port 6 and insulation 1 give a wall of 3.
            this.flangeDiameter = this.flangeDiameter + insulationThickness * 2.00;
            this.flangeThickness = this.flangeThickness + insulationThickness;
            // Create3DElements returns an empty list rather than null when it fails, so every
            // holder it produced is retagged below.
            retElements = Create3DElements();
            if (retElements != null)
                {
                foreach (ElementHolder aHolder in retElements)
                    {
                    aHolder.SetGraphicsType(BMdGraphicsType.Insulation, false);
                    }
                }

            return retElements;
            }
        #endregion
        }
    }
