/*
 * Builds a flange coupling as four cylindrical shells laid along X. Each shell is sized from the
 * main port's flange-end diameter, with a wall reaching in to the main port bore. A body shell
 * runs from -0.14 of the length to the displacement (length minus flange thickness). Two rings sit
 * behind it, and a slightly narrower pipe-end shell starts at -length. Each piece is tagged solid,
 * and an exception anywhere returns whatever was added before it.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    public class DrawVictaulicFlange : BaseGeometry
        {
        private FluidPort mainPort;
        private FluidPort runPort;
        private double length;
        private double mainDiameter;
        private double runDiameter;
        private double shellThickness;
        private double flangeDiameter;
        private double flange_thickness; 
        private double displacement;

        public DrawVictaulicFlange(FluidPort mainPort, FluidPort runPort, double length, double flg_thk)
            {
            this.mainPort = mainPort; 
            this.runPort = runPort;

            // The outer size of every shell comes from the main port's flange-end diameter.
            this.flangeDiameter= this.mainPort.DiameterFlangeEnd;
            this.mainDiameter = mainPort.Diameter;
            this.runDiameter = runPort.Diameter;
    
            this.shellThickness = (this.flangeDiameter - runPort.Diameter) / 2;
            this.length = length;
            this.flange_thickness = flg_thk;
            // displacement is where the body shell ends on +X: a length of 10 and a flange
            // thickness of 2 give 8.
            this.displacement = length - flange_thickness;

            }
        /// <summary>
        /// Return 3D element for the equipment.
        /// </summary>
        /// <returns>List of ElementHolders</returns>
        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> retElements = new List<ElementHolder>();

            try
                {
                // All four shells use this wall, half of the flange diameter minus the main bore,
                // passed negated.
                double offset = (this.flangeDiameter - this.mainPort.Diameter) / 2.0d;
                DMatrix3d orient = new DMatrix3d(1, 0, 0);

                // The body starts at -0.14 L and is 0.14 L + displacement long, so it ends at X =
                // displacement. With L = 10 and a flange thickness of 2 it spans -1.4 to 8.
                DPoint3d origin = new DPoint3d(-this.length * 0.14 , 0.0, 0.0);
                CylindricalShell oCylShell =
                    new CylindricalShell(origin, orient,
                    this.length * 0.14 + this.displacement, this.flangeDiameter,
                    -1.0 * offset, true);

                List<ElementHolder> oCylShellCol = oCylShell.Create3dElements();
                if (oCylShellCol != null)
                    {
                    foreach (ElementHolder aHolder in oCylShellCol)
                        {
                        // Body pieces are tagged solid before being added.
                        aHolder.SetGraphicsType(BMdGraphicsType.Solid, false);
                        }
                    retElements.AddRange(oCylShellCol);
                    }

                // First ring
                {
                // The first ring spans -0.27 L to -0.14 L (0.13 L long) and ends where the body
                // begins; for L = 10 that is -2.7 to -1.4.
                DPoint3d origin_Cyl = new DPoint3d( -0.27 * this.length ,
                                    0, 0);
                CylindricalShell oCylShell_Restrain =
                    new CylindricalShell(origin_Cyl, orient,
                    this.length * 0.13 , this.flangeDiameter,
                    -1.0 * offset, true);

                List<ElementHolder> oCylShellCol_Restrain = oCylShell_Restrain.Create3dElements();
                if (oCylShellCol != null)
                    {
                    foreach (ElementHolder aHolder in oCylShellCol_Restrain)
                        {
                        aHolder.SetGraphicsType(BMdGraphicsType.Solid, false);
                        }
                    retElements.AddRange(oCylShellCol_Restrain);
                    }
                }
                // Second ring
                {
                // The second ring spans -0.4 L to -0.27 L and ends at the first ring's start; for
                // L = 10 that is -4 to -2.7.
                DPoint3d origin_Cyl = new DPoint3d(-0.4*this.length,
                                    0, 0);
                CylindricalShell oCylShell_Restrain =
                    new CylindricalShell(origin_Cyl, orient,
                    this.length * 0.13 , this.flangeDiameter,
                    -1.0 * offset, true);

                List<ElementHolder> oCylShellCol_Restrain = oCylShell_Restrain.Create3dElements();
                if (oCylShellCol != null)
                    {
                    foreach (ElementHolder aHolder in oCylShellCol_Restrain)
                        {
                        aHolder.SetGraphicsType(BMdGraphicsType.Solid, false);
                        }
                    retElements.AddRange(oCylShellCol_Restrain);
                    }
                }
                // Pipe end
                {
                // The pipe end starts at -L and is 0.6 L long, ending at -0.4 L where the second
                // ring starts. Its outer size is 0.25 smaller than the flange diameter while the
                // wall offset stays the same.
                DPoint3d origin_Cyl = new DPoint3d(- this.length,
                                    0, 0); 
                CylindricalShell oCylShell_Restrain =
                    new CylindricalShell(origin_Cyl, orient,
                   this.length * 0.6, 
                    this.flangeDiameter - 0.25,
                    -1.0 * offset, true);

                List<ElementHolder> oCylShellCol_Restrain = oCylShell_Restrain.Create3dElements();
                if (oCylShellCol != null)
                    {
                    foreach (ElementHolder aHolder in oCylShellCol_Restrain)
                        {
                        aHolder.SetGraphicsType(BMdGraphicsType.Solid, false);
                        }
                    retElements.AddRange(oCylShellCol_Restrain);
                    }
                }
                }
            catch (Exception)
                { }
            return retElements;
            }

        } 
    }
