/*
 * Base three-port equipment that keeps the dimensions, port angles, location and direction shared
 * by the tee classes. Its own Create3DElements draws a main surface along the local X axis from
 * the origin to mainEnd. It then draws a run surface turned by angle1 and a branch surface turned
 * by angle2, both starting at mainEnd. The constructors chain from fewer arguments down to the
 * eight-argument one, which creates bmApp. Subclasses reuse these public fields in their own
 * Create3DElements overrides.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
    {
    /// <summary>
    /// Creates a coplanar three port equipment object.
    /// </summary>
    public class CoplanarThreePortComponent : EquipmentGeometry
        {
        /// <summary>
        /// Port diameters; the base Create3DElements may overwrite runDiameter or branchDiameter.
        /// </summary>
        public double mainDiameter;
        public double runDiameter;
        public double branchDiameter;
        /// <summary>
        /// Lengths of the main, run and branch sections, measured along each section's own
        /// direction.
        /// </summary>
        public double mainLength;
        public double runLength;
        public double branchLength;
        /// <summary>
        /// Run angle in degrees, converted to radians before each cursor rotation; 0 unless the
        /// ten-argument constructor supplies it.
        /// </summary>
        public double angle1;
        /// <summary>
        /// Branch angle in degrees, -90 by default.
        /// </summary>
        public double angle2;

        /// <summary>
        /// Creates a coplanar three port equipment object.
        /// </summary>
        /// <param name="mainDiameter">main diameter</param>
        /// <param name="runDiameter">run diameter</param>
        /// <param name="branchDiameter">branch diameter</param>
        /// <param name="mainLength">main length</param>
        /// <param name="runLength">run length</param>
        /// <param name="branchLength">branch length</param>
        public CoplanarThreePortComponent (double mainDiameter, double runDiameter, double branchDiameter, double mainLength, double runLength, double branchLength)
            : this (mainDiameter, runDiameter, branchDiameter, mainLength, runLength, branchLength, DPoint3d.Zero)
            {
            // Default port angles: run straight on (0) and branch at -90 degrees.
            angle1 = 0;
            angle2 = -90;
            }

        /// <summary>
        /// Creates a coplanar three port equipment object.
        /// </summary>
        /// <param name="mainDiameter">main diameter</param>
        /// <param name="runDiameter">run diameter</param>
        /// <param name="branchDiameter">branch diameter</param>
        /// <param name="mainLength">main length</param>
        /// <param name="runLength">run length</param>
        /// <param name="branchLength">branch length</param>
        /// <param name="location">location point</param>
        public CoplanarThreePortComponent (double mainDiameter, double runDiameter, double branchDiameter, double mainLength, double runLength, double branchLength, DPoint3d location)
            : this (mainDiameter, runDiameter, branchDiameter, mainLength, runLength, branchLength, location, DVector3d.UnitX)
            {
            angle1 = 0;
            angle2 = -90;
            }

        /// <summary>
        /// Creates a coplanar three port equipment object.
        /// </summary>
        /// <param name="mainDiameter">main diameter</param>
        /// <param name="runDiameter">run diameter</param>
        /// <param name="branchDiameter">branch diameter</param>
        /// <param name="mainLength">main length</param>
        /// <param name="runLength">run length</param>
        /// <param name="branchLength">branch length</param>
        /// <param name="location">location point</param>
        /// <param name="direction">assembly direction</param>
        public CoplanarThreePortComponent (double mainDiameter, double runDiameter, double branchDiameter, double mainLength, double runLength, double branchLength, DPoint3d location
            , DVector3d direction)
            {
            // Each instance gets its own BMApplication, and every element-creation and translation
            // call goes through it.
            bmApp = new BMApplication ();

            this.mainDiameter = mainDiameter;
            this.runDiameter = runDiameter;
            this.branchDiameter = branchDiameter;
            this.mainLength = mainLength;
            this.runLength = runLength;
            this.branchLength = branchLength;

            // location and direction are inherited fields; they are used only in the final
            // TranslateElement call.
            this.location = location;
            this.direction = direction;

            angle1 = 0;
            angle2 = -90;
            }

        /// <summary>
        /// Creates a coplanar three port equipment object.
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
        public CoplanarThreePortComponent (double mainDiameter, double runDiameter, double branchDiameter, double mainLength, double runLength, double branchLength, DPoint3d location
            , DVector3d direction, double angle1, double angle2)
            {
            bmApp = new BMApplication ();

            this.mainDiameter = mainDiameter;
            this.runDiameter = runDiameter;
            this.branchDiameter = branchDiameter;
            this.mainLength = mainLength;
            this.runLength = runLength;
            this.branchLength = branchLength;

            this.location = location;
            this.direction = direction;

            // Only this constructor lets callers set the run and branch angles.
            this.angle1 = angle1;
            this.angle2 = angle2;
            }

        public override List<Bentley.Building.Mechanical.Components.ElementHolder> Create3DElements ()
            {
            List<Bentley.Building.Mechanical.Components.ElementHolder> elemList = new List<Bentley.Building.Mechanical.Components.ElementHolder> ();

            try
                {
                // maxDiameter keeps mainDiameter unless the run is smaller than the main.
                double maxDiameter = mainDiameter;

                // When run < main, run and branch are both set to the smaller of the two, and
                // maxDiameter takes that value; e.g. main 10, run 6, branch 8 gives 6 for all
                // three. These assignments write back to the fields, so later calls start from the
                // changed values.
                if (runDiameter < mainDiameter)
                    {
                    if (runDiameter < branchDiameter)
                        {
                        maxDiameter = runDiameter;
                        branchDiameter = runDiameter;
                        }
                    else
                        {
                        maxDiameter = branchDiameter;
                        runDiameter = branchDiameter;
                        }
                    }

                // Both the run and the branch start at the far end of the main section.
                DPoint3d mainEnd = DPoint3d.FromXYZ (mainLength, 0, 0);

                BMechEndData startData = new BMechEndData ();
                BMechEndData endData = new BMechEndData ();

                startData.Width = mainDiameter;
                startData.Depth = startData.Width;
                startData.Shape = BMdEndShape.BMdEndCircular;
                endData.Width = maxDiameter;
                endData.Depth = endData.Width;
                endData.Shape = BMdEndShape.BMdEndCircular;

                BMGatheredElement gatherElement = bmApp.CreateGatheredElement ();

                gatherElement.Cursor.Initialize ();
                gatherElement.Cursor.Location = DPoint3d.Zero;
                // Main surface changes from mainDiameter to the chosen end diameter over the full
                // mainLength.
                gatherElement.AddSurface (startData, endData, DPoint3d.Zero, BMdGraphicsType.BMdGraphicsCore, BMdComponentType.BMdCompOther, mainLength);

                gatherElement.Cursor.Location = DPoint3d.Zero;
                // The point passed to SaveBodySet is moved left by half the main width.
                gatherElement.SaveBodySet (gatherElement.Cursor.TranslatePointByDirection (gatherElement.Cursor.Location, BMdCursorDirection.BMdCursorLeft, startData.Width / 2));

                BMechEndData runEndData = new BMechEndData ();

                runEndData.Width = runDiameter;
                runEndData.Depth = runEndData.Width;
                runEndData.Shape = BMdEndShape.BMdEndCircular;

                gatherElement.Cursor.Initialize ();
                // Cursor rotation for the run uses angle1 converted from degrees to radians.
                gatherElement.Cursor.Rotate (BMdCursorDirection.BMdCursorLeft, Angle.DegreesToRadians (angle1));
                gatherElement.Cursor.Location = mainEnd;
                // The run keeps runDiameter (after any reduction above) from end to end over
                // runLength.
                gatherElement.AddSurface (runEndData, runEndData, DPoint3d.FromXYZ (0, 0, 0), BMdGraphicsType.BMdGraphicsCore, BMdComponentType.BMdCompOther, runLength);

                gatherElement.SaveBodySet (gatherElement.Cursor.Location);

                DPoint3d branchEnd = gatherElement.Cursor.Location;

                // startData is reused for the branch profile after the main surface has already
                // been added.
                startData.Width = branchDiameter;
                startData.Depth = startData.Width;
                startData.Shape = BMdEndShape.BMdEndCircular;
                gatherElement.Cursor.Initialize ();
                // Branch rotation uses angle2, by default -90 degrees.
                gatherElement.Cursor.Rotate (BMdCursorDirection.BMdCursorLeft, Angle.DegreesToRadians (angle2));
                gatherElement.Cursor.Location = mainEnd;

                // Constant branchDiameter surface of branchLength starting at mainEnd.
                gatherElement.AddSurface (startData, startData, DPoint3d.FromXYZ (0, 0, 0), BMdGraphicsType.BMdGraphicsCore, BMdComponentType.BMdCompOther, branchLength);

                gatherElement.SaveBodySet (gatherElement.Cursor.Location);

                DPoint3d branchEndEnd = gatherElement.Cursor.Location;

                // The three surfaces become one ElementHolder.
                elemList.Add (gatherElement.Create ());
                }
            catch (Exception)
                {
                throw;
                }

            // Local geometry is handed, with the stored direction and location, to
            // TranslateElement, whose list is returned.
            return bmApp.TranslateElement (elemList, direction, this.location);
            }
        }
    }
