using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// The base class for all 4-port components. The run side is on the port 1 end of the component's width. 
    /// The length of the component is at port 1. The diameter used for the main and run arms must be consistent with the Main diameter properties.
    /// Cutting planes are created along the main to remove extra material where the branches meet it.
    /// </summary>
    public class CoplanarFourPortComponent : CoplanarThreePortComponent
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mainDiameter"></param>
        /// <param name="runDiameter"></param>
        /// <param name="branchDiameter"></param>
        /// <param name="mainLength"></param>
        /// <param name="runLength"></param>
        /// <param name="branchLength"></param>
        public CoplanarFourPortComponent(double mainDiameter, double runDiameter, double branchDiameter, double mainLength, double runLength, double branchLength)
            : base(mainDiameter, runDiameter, branchDiameter, mainLength, runLength, branchLength, DPoint3d.Zero)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mainDiameter"></param>
        /// <param name="runDiameter"></param>
        /// <param name="branchDiameter"></param>
        /// <param name="mainLength"></param>
        /// <param name="runLength"></param>
        /// <param name="branchLength"></param>
        /// <param name="location"></param>
        public CoplanarFourPortComponent(double mainDiameter, double runDiameter, double branchDiameter, double mainLength, double runLength, double branchLength, DPoint3d location)
            : base(mainDiameter, runDiameter, branchDiameter, mainLength, runLength, branchLength, location, DVector3d.UnitX)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mainDiameter"></param>
        /// <param name="runDiameter"></param>
        /// <param name="branchDiameter"></param>
        /// <param name="mainLength"></param>
        /// <param name="runLength"></param>
        /// <param name="branchLength"></param>
        /// <param name="location"></param>
        /// <param name="direction"></param>
        public CoplanarFourPortComponent(double mainDiameter, double runDiameter, double branchDiameter, double mainLength, double runLength, double branchLength, DPoint3d location, DVector3d direction)
            : base(mainDiameter, runDiameter, branchDiameter, mainLength, runLength, branchLength, location, direction)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mainDiameter"></param>
        /// <param name="runDiameter"></param>
        /// <param name="branchDiameter"></param>
        /// <param name="mainLength"></param>
        /// <param name="runLength"></param>
        /// <param name="branchLength"></param>
        /// <param name="location"></param>
        /// <param name="direction"></param>
        /// <param name="angle1"></param>
        /// <param name="angle2"></param>
        public CoplanarFourPortComponent(double mainDiameter, double runDiameter, double branchDiameter, double mainLength, double runLength, double branchLength, DPoint3d location, DVector3d direction, double angle1, double angle2)
            : base(mainDiameter, runDiameter, branchDiameter, mainLength, runLength, branchLength, location, direction, angle1, angle2)
        {
        }

        /// <summary>
        /// Create the 3-d geometry.
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            // Each step below builds on one gathered element, which becomes the single entry in
            // this list.
            List<ElementHolder> listHolders = new List<ElementHolder>();
            try
            {
                // get point at end of run for branch
                DPoint3d ptBranch = DPoint3d.FromXYZ(mainLength, 0.0, 0.0);

                // run for main pipe, head
                BMechEndData end = new BMechEndData();
                end.Width = mainDiameter;
                end.Depth = end.Width;
                end.Shape = BMdEndShape.Round;
                // The main and run form one straight cylinder from the origin. With mainLength 10
                // and runLength 5 it is 15 long, and both branches start at x = 10, which is
                // ptBranch.
                double length = runLength + mainLength;

                // create gathered element for main and run
                BMGatheredElement gathered = bmApp.CreateGatheredElement();

                // draw the main and the run
                gathered.Cursor.Initialize();
                gathered.Cursor.Location = DPoint3d.Zero;

                // use same length for run as for component length
                gathered.AddSurface(end, end, DPoint3d.Zero, BMdGraphicsType.MechanicalModeling, BMdComponentType.Normal, length);
                // The main body set is saved at a point half the main diameter to the cursor's
                // right.
                gathered.SaveBodySet(gathered.Cursor.TranslatePointByDirection(gathered.Cursor.Location, BMdCursorDirection.Right, (end.Width / 2)), 0);

                // branch pipe, head
                end.Width = branchDiameter;
                end.Depth = end.Width;
                end.Shape = BMdEndShape.Round;

                // Reinitializing first means angle1 is applied to a fresh cursor rather than on
                // top of an earlier rotation.
                gathered.Cursor.Initialize();
                // rotate around z axis
                gathered.Cursor.Rotate(BMdCursorDirection.Right, Angle.DegreesToRadians(angle1));
                // Both branches start at ptBranch and differ only in their angle.
                gathered.Cursor.Location = ptBranch;
                // branch height is same as run height
                gathered.AddSurface(end, end, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.MechanicalModeling, BMdComponentType.Normal, branchLength);
                gathered.SaveBodySet(gathered.Cursor.Location, 0);

                // branch pipe 2, tail
                gathered.Cursor.Initialize();
                // rotate around z axis
                gathered.Cursor.Rotate(BMdCursorDirection.Right, Angle.DegreesToRadians(angle2));
                gathered.Cursor.Location = ptBranch;
                // end still holds the first branch's values here, so both branches have
                // branchDiameter.
                gathered.AddSurface(end, end, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.MechanicalModeling, BMdComponentType.Normal, branchLength);
                gathered.SaveBodySet(gathered.Cursor.Location, 0);


                // Cutting planes

                // Main pipe cutting plane head
                end.Width = mainDiameter - 0.001;
                // The tool end is slightly smaller than the main: with mainDiameter 8 it is 7.999
                // wide and 7.998 deep.
                end.Depth = end.Width - 0.001;
                end.Shape = BMdEndShape.Round;

                gathered.Cursor.Initialize();
                gathered.Cursor.Location = DPoint3d.Zero;
                gathered.AddSurface(end, end, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.MechanicalModeling, BMdComponentType.Coil, length);
                // The first tool is offset a quarter of the main diameter in Z. With mainDiameter
                // 8 that is z = 2.
                gathered.SaveCuttingToolSet(DPoint3d.FromXYZ(0.0, 0.0, (0.5 * mainDiameter) / 2.0), 0);

                gathered.Cursor.Initialize();
                gathered.Cursor.Location = DPoint3d.Zero;
                gathered.AddSurface(end, end, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.MechanicalModeling, BMdComponentType.Coil, length);
                // The second tool is offset three quarters of the main diameter. With mainDiameter
                // 8 that is z = 4 + 2 = 6.
                gathered.SaveCuttingToolSet(DPoint3d.FromXYZ(0.0, 0.0, ((mainDiameter / 2.0) + (0.5 * mainDiameter) / 2.0)), 0);

                // Keep point for point where pipes intersect
                DPoint3d ptKeep = DPoint3d.FromXYZ(ptBranch.X, ptBranch.Y - (0.5 * branchDiameter), ptBranch.Z);
                // The keep point lies half a branch diameter from ptBranch in -Y. With
                // branchDiameter 4 it is (mainLength, -2, 0).
                gathered.SetCuttingToolSubsetKeepPoint(ptKeep, 0);

                // Create the gathered 3-d element
                gathered.SaveBodySet(ptBranch, 0);
                // One element is created from every body set and cutting tool saved above.
                listHolders.Add(gathered.Create());
            }
            catch (Exception)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }

            // Geometry is built about the origin along X and is moved into place only here, by
            // direction and location.
            return bmApp.TranslateElement(listHolders, direction, location);
        }
    }
}
