/*
 * Builds a hexagonal nut along +X from the origin, then moves it to the stored location and
 * direction. Create3DElements first widens nutDiameter if it is too small for either pipe. It then
 * adds a bore whose first half uses mainDiameter and second half runDiameter, and projects a
 * hexagon over nutLength to form the body. Finally it makes a flat hex face with a round hole at
 * each end. The two faces and then the gathered body are returned in that order.
 */
using System;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System.Collections.Generic;
    
namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// Create a hexagonal nut.
    /// </summary>
    public class NutHexagonal : EquipmentGeometry
    {
        /// <summary>
        /// Across-corners width of the hexagon; Create3DElements may overwrite it, and the enlarged
        /// value stays for later calls.
        /// </summary>
        public double nutDiameter;
        public double nutLength;
        /// <summary>
        /// Bore diameter at the x = 0 end of the nut.
        /// </summary>
        public double mainDiameter;
        /// <summary>
        /// Bore diameter at the x = nutLength end.
        /// </summary>
        public double runDiameter;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="nutDia"></param>
        /// <param name="nutLen"></param>
        /// <param name="mainDia"></param>
        /// <param name="runDia"></param>
        /// <param name="location"></param>
        /// <param name="direction"></param>
        public NutHexagonal(double nutDia, double nutLen, double mainDia, double runDia, DPoint3d location, DVector3d direction)
        {
            bmApp = new BMApplication();
            nutDiameter = nutDia;
            nutLength = nutLen;
            mainDiameter = mainDia;
            runDiameter = runDia;
            this.location = location;
            this.direction = direction;
        }

        /// <summary>
        /// Create 3D elements.
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> listHolders = new List<ElementHolder>();

            try
            {
                BMGatheredElement gathered = bmApp.CreateGatheredElement();

                // If the nut falls short of 1.3 times either pipe diameter, it is reset to 1.3
                // times the larger one; with main 2, run 3 and nut 3.5, 3.5 < 3.9, so the nut
                // becomes 3.9.
                if (nutDiameter < mainDiameter * 1.3 || nutDiameter < runDiameter * 1.3)
                {
                    if (runDiameter < mainDiameter)
                    {
                        nutDiameter = mainDiameter * 1.3;
                    }
                    else
                    {
                        nutDiameter = runDiameter * 1.3;
                    }
                }

                // Checked after the widening, so a zero nutDiameter gets through only when it is
                // not below 1.3 times either pipe diameter, for example when both are zero; the
                // method then returns null, not an empty list, and skips the translation.
                if (nutLength == 0 || nutDiameter == 0)
                {
                    // break out if length or diameter are undefined
                    return null;
                }

                // Main Hex
                // head surface
                gathered.Cursor.Initialize();
                gathered.Cursor.Location = DPoint3d.Zero;

                // run for both main and branch as well as entire length
                BMechEndData head = new BMechEndData();
                head.Width = mainDiameter;
                head.Depth = head.Width;
                head.Shape = BMdEndShape.Round;
                
                BMechEndData tail = new BMechEndData();
                tail.Width = runDiameter;
                tail.Depth = tail.Width;
                tail.Shape = BMdEndShape.Round;

                // Bore: half the length at mainDiameter, a zero-length step from mainDiameter to
                // runDiameter, then half at runDiameter.
                gathered.AddSurface(head, head, DPoint3d.Zero, BMdGraphicsType.MechanicalModeling, BMdComponentType.Normal, nutLength / 2);
                gathered.AddSurface(head, tail, DPoint3d.Zero, BMdGraphicsType.MechanicalModeling, BMdComponentType.Normal, 0);
                gathered.AddSurface(tail, tail, DPoint3d.Zero, BMdGraphicsType.MechanicalModeling, BMdComponentType.Normal, nutLength / 2);

                DPoint3d[] points = new DPoint3d[7];
                // Corners lie on a circle of radius nutDiameter/2 in the x = 0 plane, 60 degrees
                // apart starting on +Y; with nutDiameter 4, points[1] is (0, 1, 1.732), and
                // points[6] repeats points[0] to close the shape.
                points[0] = DPoint3d.FromXYZ(0.0, nutDiameter / 2, 0.0);                            // 0, nutDiameter/2, 0
                points[1] = DPoint3d.FromXYZ(0.0, Math.Sin((30.0 * Math.PI) / 180) * nutDiameter / 2, Math.Cos((30.0 * Math.PI) / 180) * nutDiameter / 2);   // 0, Diameter*sin(30deg)/2, Diameter*cos(30deg)/2
                points[2] = DPoint3d.FromXYZ(0.0, -points[1].Y, points[1].Z);                           // 0, -Diameter*sin(30deg)/2, Diameter*cos(30deg)/2
                points[3] = DPoint3d.FromXYZ(0.0, -nutDiameter / 2, 0.0);                           // 0, -nutDiameter/2, 0
                points[4] = DPoint3d.FromXYZ(0.0, points[2].Y, -points[2].Z);                           // 0, -Diameter*sin(30deg)/2, -Diameter*cos(30deg)/2
                points[5] = DPoint3d.FromXYZ(0.0, points[1].Y, points[4].Z);                            // 0, Diameter*sin(30deg)/2, -Diameter*cos(30deg)/2
                points[6] = points[0];
                ElementHolder hex = bmApp.CreateShapeElement(points, 0);

                gathered.Cursor.Initialize();
                gathered.Cursor.Location = DPoint3d.Zero;
                // The plain hexagon, before any hole is cut, is projected from x = 0 to x =
                // nutLength to form the solid body.
                gathered.AddProjectedSurfaceWithFaceRemoval(hex, new DPoint3d[] { DPoint3d.FromXYZ(0.0, 0.0, 0.0), DPoint3d.FromXYZ(nutLength, 0.0, 0.0) },
                    BMdGraphicsType.MechanicalModeling, BMdComponentType.Normal, nutLength, DPoint3d.FromXYZ(1.0, 0.0, 0.0));

                DMatrix3d matrix;
                matrix = new DMatrix3d();
                // A 90 degree rotation about axis index 1 turns the circle into the same x =
                // constant plane as the hexagon; the same matrix is reused for the run-end hole.
                matrix.InitRotation(1, Angle.FromRadians((Angle.DegreesToRadians(90.0))));
                ElementHolder[] holes = { bmApp.CreateEllipseElement(DPoint3d.FromXYZ(0.0, 0.0, 0.0), mainDiameter / 2.0,
                                        mainDiameter / 2.0, matrix, 0) };

                // Remove the hole from the hex nut
                hex = bmApp.CreateShapeWithHoles(hex, holes);

                // Add nuts to list of 3-d geometry
                listHolders.Add(hex);

                // Run nut Hex
                points = new DPoint3d[7];
                // Same hexagon shifted to x = nutLength for the far face, whose hole uses
                // runDiameter.
                points[0] = DPoint3d.FromXYZ(nutLength, nutDiameter / 2, 0.0);                              // nutLength, nutDiameter/2, 0
                points[1] = DPoint3d.FromXYZ(nutLength, Math.Sin((30.0 * Math.PI) / 180) * nutDiameter / 2, Math.Cos((30.0 * Math.PI) / 180) * nutDiameter / 2);       // nutLength, Diameter*sin(30deg)/2, Diameter*cos(30deg)/2
                points[2] = DPoint3d.FromXYZ(nutLength, -points[1].Y, points[1].Z);                         // nutLength, -Diameter*sin(30deg)/2, Diameter*cos(30deg)/2
                points[3] = DPoint3d.FromXYZ(nutLength, -nutDiameter / 2, 0.0);                             // nutLength, -nutDiameter/2, 0
                points[4] = DPoint3d.FromXYZ(nutLength, points[2].Y, -points[2].Z);                         // nutLength, -Diameter*sin(30deg)/2, -Diameter*cos(30deg)/2
                points[5] = DPoint3d.FromXYZ(nutLength, points[1].Y, points[4].Z);                          // nutLength, Diameter*sin(30deg)/2, -Diameter*cos(30deg)/2
                points[6] = points[0];
                hex = bmApp.CreateShapeElement(points, 0);

                holes = new ElementHolder[] { bmApp.CreateEllipseElement(DPoint3d.FromXYZ(nutLength, 0.0, 0.0), runDiameter / 2.0,
                                        runDiameter / 2.0, matrix, 0) };

                // Remove the hole from the hex nut
                hex = bmApp.CreateShapeWithHoles(hex, holes);

                // Add nuts to list of 3-d geometry
                listHolders.Add(hex);

                //  ************** Final Write to Design File ********
                ElementHolder finalHolder = gathered.Create();
                listHolders.Add(finalHolder);
            }
            catch (Exception)
            {
            }

            // An exception inside the try is swallowed, so any holders added before it are still
            // moved and returned.
            return bmApp.TranslateElement(listHolders, direction, location);
        }
    }
}
