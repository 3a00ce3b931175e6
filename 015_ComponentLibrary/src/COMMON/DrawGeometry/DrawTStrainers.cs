/*
 * Draws a tee strainer: a straight body along X from the origin, whose ends take the main and run
 * port diameters, with a branch leaving its midpoint. A strainer cylinder and a handle are stacked
 * along -Z under that same midpoint. The body and the branch go into one gathered element; the
 * strainer and the handle are separate solid cylinders. CreateInsulation reuses Create3DElements
 * with widened diameters and relabels the result as insulation, so body and insulation follow the
 * same placement rules.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class DrawTStrainer : BaseGeometry
    {   
        #region Variables
        private FluidPort mainPort;
        private FluidPort runPort;
        private double length;
        private double branchLength;
        private double strainerDiameter;
        /// <summary>
        /// Branch rotation in degrees about global Y. It is fixed, and no constructor sets it.
        /// </summary>
        private double angle = 90.0;
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mainPort"></param>
        /// <param name="runPort"></param>
        /// <param name="length"></param>
        public DrawTStrainer(FluidPort mainPort, FluidPort runPort, double length, double branchLength, double strainerDiameter)
        {
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            this.length = length;
            this.branchLength = branchLength;
            this.strainerDiameter = strainerDiameter;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Create 3D Elements
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> element = new List<ElementHolder>();

            try
            {
                // Midpoint of the body, where the branch starts; a length of 12 puts it at X = 6.
                DPoint3d location = DPoint3d.FromXYZ(length / 2.0, 0.0, 0.0);
                // create cylinder
                BMechEndData end1 = new BMechEndData();
                end1.Width = mainPort.Diameter;
                end1.Depth = end1.Width;
                end1.Shape = BMdEndShape.CylindricalEnd;

                BMechEndData end2 = new BMechEndData();
                end2.Width = runPort.Diameter;
                end2.Depth = end2.Width;
                end2.Shape = BMdEndShape.CylindricalEnd;

                BMGatheredElement gatheredElement = bmApp.CreateGatheredElement();
                // The cursor is reset so the body starts unrotated at the origin.
                gatheredElement.Cursor.Initialize();
                gatheredElement.Cursor.Location = DPoint3d.Zero;
                gatheredElement.AddSurface(end1, end2, DPoint3d.Zero, BMdGraphicsType.GraphicsBody, BMdComponentType.MechComponent,
                    length);
                gatheredElement.Cursor.Location = DPoint3d.Zero;
                // Stores the body surface in the element's body set before the cursor is turned
                // for the branch.
                gatheredElement.SaveBodySet(gatheredElement.Cursor.Location, 0);

                // Branch
                BMechEndData endData3 = new BMechEndData();
                endData3.Width = (strainerDiameter)*0.9;
                endData3.Depth = endData3.Width;
                endData3.Shape = BMdEndShape.CylindricalEnd;

                gatheredElement.Cursor.Initialize();
                // The cursor is reinitialised and then turned 90 degrees about global Y, so the
                // branch leaves the body axis; the strainer pieces below sit along -Z from the
                // same midpoint.
                gatheredElement.Cursor.Rotate(BMdCursorDirection.GlobalY, Angle.DegreesToRadians(angle));
                gatheredElement.Cursor.Location = location;
                                
                // The branch is 0.9 of the strainer diameter and 0.8 of branchLength; that length
                // matches the Z = -0.8 × branchLength where the strainer is placed.
                gatheredElement.AddSurface(endData3, endData3, DPoint3d.Zero, BMdGraphicsType.GraphicsBody, BMdComponentType.MechComponent,
                    branchLength * 0.8);
                gatheredElement.SaveBodySet(gatheredElement.Cursor.Location, 0);
                element.Add(gatheredElement.Create());

                // With branchLength 10, the strainer is placed at Z = -8 and the handle at Z = -9.
                // Each is 1 long along -Z, so they stack end to end.
                DPoint3d strainerstoppoint = DPoint3d.FromXYZ(length / 2.0, 0.0, -branchLength * 0.8);
                //create strainer
                SolidCylinder strainer = new SolidCylinder(strainerDiameter, strainerDiameter,
                    branchLength * 0.1, 0.0, strainerstoppoint, DVector3d.FromXYZ(0.0, 0, -1.0));

                element.AddRange(strainer.Create3DElements());

                //create handle
                strainerstoppoint = DPoint3d.FromXYZ(length / 2.0, 0.0, -branchLength * 0.9);
                // The handle reuses the strainer's diameter and length.
                strainer = new SolidCylinder(strainerDiameter, strainerDiameter,
                    branchLength * 0.1, 0.0, strainerstoppoint, DVector3d.FromXYZ(0.0, 0, -1.0));

                element.AddRange(strainer.Create3DElements());
            }
            catch (Exception)
            {
            }

            // If any step throws, the exception is discarded and the partial list is returned.
            return element;
        }
        /// <summary>
        /// Create Insulation for Tee Strainer
        /// </summary>
        /// <param name="insulationThickness">Insulation Thickness</param>
        /// <returns></returns>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> insulation = new List<ElementHolder>();

            // Each diameter grows by twice the thickness, one layer per side, so a thickness of 1
            // turns a main port of 4 into 6. The widened values stay in the fields after this
            // method returns.
            mainPort.Diameter += insulationThickness * 2.0;
            runPort.Diameter += insulationThickness * 2.0;
            strainerDiameter += insulationThickness * 2.0;
            // Create3DElements reads the widened fields, so this call must come after the
            // increments.
            insulation = Create3DElements();

            if (insulation != null)
            {
                foreach (ElementHolder holder in insulation)
                {
                    // Every returned element is relabelled from body to insulation graphics.
                    holder.SetGraphicsType(BMdGraphicsType.GraphicsInsulation, false);
                }
            }

            return insulation;
        }

        #endregion
    }
}
