using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// The Miter pipe class represents a single segmented pipe (miter) with round end section. The main direction is 
    /// in the same direction the element was placed. The main diameter is placed along the Z axis when the main 
    /// direction is lined up with the x-axis.
    /// The angle of the start and end cut is with respect to the suppy/return pipe diameter.
    /// </summary>
    public class MiterPipe : EquipmentGeometry
    {
        public double diameter;
        public double runDiameter;
        public double length;
        public DVector3d orientation;
        public Angle startCutAngle;
        public Angle endCutAngle;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="diameter"></param>
        /// <param name="length"></param>
        /// <param name="startCutAngle"></param>
        /// <param name="endCutAngle"></param>
        /// <param name="location"></param>
        /// <param name="direction"></param>
        /// <param name="orientation"></param>
        public MiterPipe(double diameter, double length, Angle startCutAngle, Angle endCutAngle, DPoint3d location, DVector3d direction, 
            DVector3d orientation)
        {
            this.diameter = diameter;
            // With this constructor both ends share one diameter.
            this.runDiameter = diameter;
            this.length = length;
            this.startCutAngle = startCutAngle;
            this.endCutAngle = endCutAngle;
            this.location = location;
            this.direction = direction;
            this.orientation = orientation;
            bmApp = new BMApplication();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="diameter"></param>
        /// <param name="runDiameter"></param>
        /// <param name="length"></param>
        /// <param name="startCutAngle"></param>
        /// <param name="endCutAngle"></param>
        /// <param name="location"></param>
        /// <param name="direction"></param>
        /// <param name="orientation"></param>
        public MiterPipe(double diameter, double runDiameter, double length, Angle startCutAngle, Angle endCutAngle, 
            DPoint3d location, DVector3d direction, DVector3d orientation)
        {
            this.diameter = diameter;
            this.runDiameter = runDiameter;
            this.length = length;
            this.startCutAngle = startCutAngle;
            this.endCutAngle = endCutAngle;
            this.location = location;
            this.direction = direction;
            this.orientation = orientation;
            bmApp = new BMApplication();
        }

        /// <summary>
        /// Create 3D geometry.
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> listHolders = new List<ElementHolder>();

            // This stays the zero matrix until the frame is built after the geometry.
            DMatrix3d rtMatrix = DMatrix3d.Zero; // gets comp's orientation
            try
            {
                BMGatheredElement gathered = bmApp.CreateGatheredElement();
                DVector3d vecDir;
                DPoint3d vGE1Location = DPoint3d.Zero;

                // The start point moves back along X by half the diameter times the tangent of the
                // start cut. Diameter 10 at 45 degrees shifts it by 5; at 0 degrees it does not
                // move.
                vGE1Location.x -= (diameter / 2.0 * startCutAngle.Tan);

                gathered.IsoLines = 10;    // set sufaces to render with smooth rounded end

                BMechEndData head = new BMechEndData();
                head.Width = diameter;
                head.Depth = head.Width;
                head.Shape = BMdEndShape.Round;

                BMechEndData tail = new BMechEndData();
                // The tail takes runDiameter, so the pipe can change size from head to tail.
                tail.Width = runDiameter;
                tail.Depth = runDiameter;
                tail.Shape = BMdEndShape.Round;

                gathered.Cursor.Initialize();
                gathered.Cursor.Location = vGE1Location;

                // Surface1
                gathered.AddSurface(head, tail, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.MechanicalModeling,
                                    BMdComponentType.Pipe, length, 0, startCutAngle.Degrees, endCutAngle.Degrees);

                // Create the elements
                listHolders.Add(gathered.Create());

                // Component's orientation is the inverse of the matrix formed:
                vecDir = direction.CrossProduct(ref orientation);
                // The columns are direction, direction x orientation, and orientation, in that
                // order. direction and orientation must not be parallel, or the middle column is
                // zero.
                rtMatrix.InitColumns(ref direction, ref vecDir, ref orientation);
            }
            catch (Exception)
            {
                throw;
            }

            // Placement uses the whole matrix, so the orientation vector sets the rotation about
            // the pipe axis as well as its direction.
            return bmApp.TranslateElement(listHolders, rtMatrix, location);
        }

    }
}
