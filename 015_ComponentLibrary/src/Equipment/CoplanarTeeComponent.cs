/*
 * Builds a straight tee as one gathered element of circular surfaces laid out around the local
 * origin. The main section tapers to the largest of the three diameters and runs at that size to
 * the run end. The run then reduces to the run diameter, turned by angle1. The branch leaves the
 * main end at angle2, which defaults to -90 degrees. When a run centreline offset above 0.001 is
 * set, an eccentric cone and a short fixed-length surface replace the plain run reducer. The
 * finished list goes through bmApp.TranslateElement with the inherited direction and location.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
    {
    /// <summary>
    /// Creates a coplanar tee equipment object.
    /// </summary>
    public class CoplanarTeeComponent : CoplanarThreePortComponent
        {
        /// <summary>
        /// Offset of the run centreline along Z. It is set only by the constructor that takes
        /// runOffset; every other constructor leaves it at the default 0, which selects the plain
        /// run reducer in Create3DElements.
        /// </summary>
        protected double runCenterlineOffset;

        /// <summary>
        /// Creates a coplanar tee equipment object.
        /// </summary>
        /// <param name="mainDiameter">main diameter</param>
        /// <param name="runDiameter">run diameter</param>
        /// <param name="branchDiameter">branch diameter</param>
        /// <param name="mainLength">main length</param>
        /// <param name="runLength">run length</param>
        /// <param name="branchLength">branch length</param>
        public CoplanarTeeComponent (double mainDiameter, double runDiameter, double branchDiameter, double mainLength, double runLength, double branchLength)
            :
            base (mainDiameter, runDiameter, branchDiameter, mainLength, runLength, branchLength)
            {
            }

        /// <summary>
        /// Creates a coplanar tee equipment object.
        /// </summary>
        /// <param name="mainDiameter">main diameter</param>
        /// <param name="runDiameter">run diameter</param>
        /// <param name="branchDiameter">branch diameter</param>
        /// <param name="mainLength">main length</param>
        /// <param name="runLength">run length</param>
        /// <param name="branchLength">branch length</param>
        /// <param name="location">location point</param>
        public CoplanarTeeComponent (double mainDiameter, double runDiameter, double branchDiameter, double mainLength, double runLength, double branchLength, DPoint3d location)
            :
            base (mainDiameter, runDiameter, branchDiameter, mainLength, runLength, branchLength, location)
            {
            }

        /// <summary>
        /// Creates a coplanar tee equipment object.
        /// </summary>
        /// <param name="mainDiameter">main diameter</param>
        /// <param name="runDiameter">run diameter</param>
        /// <param name="branchDiameter">branch diameter</param>
        /// <param name="mainLength">main length</param>
        /// <param name="runLength">run length</param>
        /// <param name="branchLength">branch length</param>
        /// <param name="location">location point</param>
        public CoplanarTeeComponent (double mainDiameter, double runDiameter, double branchDiameter, double mainLength, double runLength, double branchLength, DPoint3d location,
            DVector3d direction)
            :
            base (mainDiameter, runDiameter, branchDiameter, mainLength, runLength, branchLength, location, direction)
            {
            }

        /// <summary>
        /// Creates a coplanar tee equipment object.
        /// </summary>
        /// <param name="mainDiameter">main diameter</param>
        /// <param name="runDiameter">run diameter</param>
        /// <param name="branchDiameter">branch diameter</param>
        /// <param name="mainLength">main length</param>
        /// <param name="runLength">run length</param>
        /// <param name="branchLength">branch length</param>
        /// <param name="location">location point</param>
        /// <param name="direction">assembly direction</param>
        public CoplanarTeeComponent (double mainDiameter, double runDiameter, double branchDiameter, double mainLength, double runLength, double branchLength, double runOffset, DPoint3d location,
            DVector3d direction)
            :
            base (mainDiameter, runDiameter, branchDiameter, mainLength, runLength, branchLength, location, direction)
            {
            // This overload chains to the eight-argument base, so angle1 and angle2 keep their
            // defaults of 0 and -90.
            runCenterlineOffset = runOffset;
            }

        /// <summary>
        /// Creates a coplanar tee equipment object.
        /// </summary>
        /// <param name="mainDiameter">main diameter</param>
        /// <param name="runDiameter">run diameter</param>
        /// <param name="branchDiameter">branch diameter</param>
        /// <param name="mainLength">main length</param>
        /// <param name="runLength">run length</param>
        /// <param name="branchLength">branch length</param>
        /// <param name="location">location point</param>
        /// <param name="direction">assembly direction</param>
        /// <param name="angle1">direction run angle</param>
        /// <param name="angle2">branch run angle</param>
        public CoplanarTeeComponent (double mainDiameter, double runDiameter, double branchDiameter, double mainLength, double runLength, double branchLength, DPoint3d location,
            DVector3d direction, double angle1, double angle2)
            :
            base (mainDiameter, runDiameter, branchDiameter, mainLength, runLength, branchLength, location, direction, angle1, angle2)
            {
            }

        /// <summary>
        /// Surfaces must be added in order main, middle, run, branch. The cursor is re-initialised
        /// and relocated before each one, because every AddSurface call takes the cursor's current
        /// location and rotation as its start.
        /// </summary>
        public override List<Bentley.Building.Mechanical.Components.ElementHolder> Create3DElements ()
            {
            List<Bentley.Building.Mechanical.Components.ElementHolder> elemList = new List<Bentley.Building.Mechanical.Components.ElementHolder> ();

            try
                {
                // maxDiameter is the largest diameter, so the middle body is wide enough for every
                // port; e.g. main 8, run 6, branch 10 gives 10.
                double maxDiameter = mainDiameter;

                if (runDiameter > maxDiameter)
                    maxDiameter = runDiameter;

                if (branchDiameter > maxDiameter)
                    maxDiameter = branchDiameter;

                // Half lengths split main and run around the middle body; e.g. mainLength 10 and
                // runLength 6 give mainMid (5,0,0), mainEnd (10,0,0) and runEnd (13,0,0).
                double smallMainLength = mainLength / 2;
                double smallRunLength = runLength / 2;

                DPoint3d mainMid = DPoint3d.FromXYZ (smallMainLength, 0, 0);
                DPoint3d mainEnd = DPoint3d.FromXYZ (mainLength, 0, 0);
                DPoint3d runEnd = DPoint3d.FromXYZ (mainLength + smallRunLength, 0, 0);
                // Same X as runEnd but lifted by the offset in Z, e.g. (13,0,2) for
                // runCenterlineOffset 2.
                DPoint3d runOffsetPt = DPoint3d.FromXYZ (mainLength + smallRunLength, 0, runCenterlineOffset);

                BMechEndData startData = new BMechEndData ();
                BMechEndData endData = new BMechEndData ();

                startData.Width = mainDiameter;
                startData.Depth = startData.Width;
                startData.Shape = BMdEndShape.BMdEndCircular;
                endData.Width = maxDiameter;
                endData.Depth = endData.Width;
                endData.Shape = BMdEndShape.BMdEndCircular;

                // All surfaces go into this one gathered element, and Create later returns it as a
                // single ElementHolder.
                BMGatheredElement gatherElement = bmApp.CreateGatheredElement ();

                gatherElement.Cursor.Initialize ();
                gatherElement.Cursor.Location = DPoint3d.Zero;
                // Main reducer from mainDiameter at the origin to maxDiameter, over half the main
                // length.
                gatherElement.AddSurface (startData, endData, DPoint3d.Zero, BMdGraphicsType.BMdGraphicsCore, BMdComponentType.BMdCompOther, smallMainLength);

                gatherElement.Cursor.Location = DPoint3d.Zero;
                // The point passed to SaveBodySet is moved left by half the main width from the
                // origin, not the origin itself.
                gatherElement.SaveBodySet (gatherElement.Cursor.TranslatePointByDirection (gatherElement.Cursor.Location, BMdCursorDirection.BMdCursorLeft, startData.Width / 2));

                gatherElement.Cursor.Initialize ();
                gatherElement.Cursor.Location = mainMid;
                // Constant maxDiameter body from mainMid to runEnd; its length, smallMainLength +
                // smallRunLength, equals runEnd.x - mainMid.x (13 - 5 = 8 in the example).
                gatherElement.AddSurface (endData, endData, DPoint3d.FromXYZ (0, 0, 0), BMdGraphicsType.BMdGraphicsCore, BMdComponentType.BMdCompOther, smallMainLength + smallRunLength);

                gatherElement.SaveBodySet (gatherElement.Cursor.Location);

                BMechEndData runEndData = new BMechEndData ();

                runEndData.Width = runDiameter;
                runEndData.Depth = runEndData.Width;
                runEndData.Shape = BMdEndShape.BMdEndCircular;

                gatherElement.Cursor.Initialize ();
                // The run is rotated by angle1 in degrees, converted to radians; the constructors
                // leave it at 0 unless the ten-argument overload is used.
                gatherElement.Cursor.Rotate (BMdCursorDirection.BMdCursorLeft, Angle.DegreesToRadians (angle1));

                // The 0.001 threshold treats tiny or negative offsets as none and sends them to
                // the concentric branch below.
                if (runCenterlineOffset > 0.001)
                    {
                    gatherElement.Cursor.Location = runOffsetPt;
                    // Eccentric cone from maxDiameter down to runDiameter, built at the raised
                    // point, with the offset negated in Z and the assembly direction passed in.
                    gatherElement.AddEccentricCone (maxDiameter, runDiameter, DPoint3d.FromXYZ (smallRunLength, 0, 0), DPoint3d.FromXYZ (0, 0, -runCenterlineOffset), direction, false,
                        BMdGraphicsType.BMdGraphicsCore, BMdComponentType.BMdCompOther);

                    gatherElement.SaveBodySet (gatherElement.Cursor.Location);

                    gatherElement.Cursor.Location = runEnd;
                    // The end surface here has a fixed length of 0.4 rather than smallRunLength.
                    gatherElement.AddSurface (endData, runEndData, DPoint3d.FromXYZ (0, 0, 0), BMdGraphicsType.BMdGraphicsCore, BMdComponentType.BMdCompOther, 0.4);

                    gatherElement.SaveBodySet (gatherElement.Cursor.Location);
                    }
                else
                    {
                    // No offset: a concentric reducer from maxDiameter to runDiameter at runEnd
                    // over half the run length.
                    gatherElement.Cursor.Location = runEnd;
                    gatherElement.AddSurface (endData, runEndData, DPoint3d.FromXYZ (0, 0, 0), BMdGraphicsType.BMdGraphicsCore, BMdComponentType.BMdCompOther, smallRunLength);

                    gatherElement.SaveBodySet (gatherElement.Cursor.Location);
                    }

                BMechEndData branchEndData = new BMechEndData ();

                branchEndData.Width = branchDiameter;
                branchEndData.Depth = branchEndData.Width;
                branchEndData.Shape = BMdEndShape.BMdEndCircular;
                // The branch keeps a constant branchDiameter from end to end.
                gatherElement.Cursor.Initialize ();
                // angle2 defaults to -90 degrees, which turns the branch away from the main axis.
                gatherElement.Cursor.Rotate (BMdCursorDirection.BMdCursorLeft, Angle.DegreesToRadians (angle2));
                gatherElement.Cursor.Location = mainEnd;

                // The branch starts at mainEnd, the full main length from the origin, e.g.
                // (10,0,0), and extends branchLength.
                gatherElement.AddSurface (branchEndData, branchEndData, DPoint3d.FromXYZ (0, 0, 0), BMdGraphicsType.BMdGraphicsCore, BMdComponentType.BMdCompOther, branchLength);

                gatherElement.SaveBodySet (gatherElement.Cursor.Location);

                // Create is called only after every surface and body set has been added.
                elemList.Add (gatherElement.Create ());
                }
            catch (Exception)
                {
                throw;
                }

            // Elements built around the origin are handed, with the stored direction and location,
            // to TranslateElement, whose result is returned.
            return bmApp.TranslateElement (elemList, direction, this.location);
            }
        }
    }
