/*
 * Builds a tee whose main and run are tapered and straight circular surfaces in one gathered
 * element, and whose branch is a separate Torus body. The main and run surfaces follow the same
 * steps as the base tee, but there is no run-offset case and no straight branch surface. The Torus
 * elements are appended after the gathered element has been created. The whole list is then passed
 * with the stored direction and location to bmApp.TranslateElement, which returns the result.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
    {
    /// <summary>
    /// Creates a coplanar tee component equipment object.
    /// </summary>
    public class CoplanarRadialTeeComponent : CoplanarTeeComponent
        {
        /// <summary>
        /// Torus bend radius, passed unchanged as the Torus's first argument.
        /// </summary>
        private double m_radius;
        /// <summary>
        /// Torus sweep in degrees; it is converted with Angle.FromDegrees when the Torus is built.
        /// </summary>
        private double sweepAngle;

        /// <summary>
        /// Chains to the eight-argument base constructor, so angle1 stays at its default of 0 and
        /// angle2 at -90; radius and angle are only stored here.
        /// </summary>
        public CoplanarRadialTeeComponent (double mainDiameter, double runDiameter, double branchDiameter, double mainLength, double runLength, double branchLength, Geometry.DPoint3d location
            , Geometry.DVector3d direction, double radius, double angle)
            :
            base (mainDiameter, runDiameter, branchDiameter, mainLength, runLength, branchLength, location, direction)
            {
            m_radius = radius;
            sweepAngle = angle;
            }

        public override List<ElementHolder> Create3DElements ()
            {
            List<ElementHolder> elemList = new List<ElementHolder> ();

            try
                {
                // Largest of the three diameters, found by two comparisons; e.g. main 8, run 6,
                // branch 10 gives 10.
                double maxDiameter = mainDiameter;

                if (runDiameter > maxDiameter)
                    maxDiameter = runDiameter;

                if (branchDiameter > maxDiameter)
                    maxDiameter = branchDiameter;

                // Half lengths place the points; e.g. mainLength 10 and runLength 6 give mainMid
                // (5,0,0) and runEnd (13,0,0).
                double smallMainLength = mainLength / 2;
                double smallRunLength = runLength / 2;

                Geometry.DPoint3d mainMid = Geometry.DPoint3d.FromXYZ (smallMainLength, 0, 0);
                Geometry.DPoint3d mainEnd = Geometry.DPoint3d.FromXYZ (mainLength, 0, 0);
                Geometry.DPoint3d runEnd = Geometry.DPoint3d.FromXYZ (mainLength + smallRunLength, 0, 0);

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
                gatherElement.Cursor.Location = Bentley.Geometry.DPoint3d.Zero;
                // First surface starts at the origin and grows from mainDiameter to maxDiameter
                // over half the main length.
                gatherElement.AddSurface (startData, endData, Geometry.DPoint3d.Zero, BMdGraphicsType.BMdGraphicsCore, BMdComponentType.BMdCompOther, smallMainLength);

                gatherElement.Cursor.Location = Geometry.DPoint3d.Zero;
                gatherElement.SaveBodySet (gatherElement.Cursor.TranslatePointByDirection (gatherElement.Cursor.Location, BMdCursorDirection.BMdCursorLeft, startData.Width / 2));

                gatherElement.Cursor.Initialize ();
                gatherElement.Cursor.Location = mainMid;
                // Constant maxDiameter section from mainMid, with length smallMainLength +
                // smallRunLength; 5 + 3 = 8 in the example, matching runEnd.x minus mainMid.x.
                gatherElement.AddSurface (endData, endData, Geometry.DPoint3d.FromXYZ (0, 0, 0), BMdGraphicsType.BMdGraphicsCore, BMdComponentType.BMdCompOther, smallMainLength + smallRunLength);

                gatherElement.SaveBodySet (gatherElement.Cursor.Location);

                BMechEndData runEndData = new BMechEndData ();

                runEndData.Width = runDiameter;
                runEndData.Depth = runEndData.Width;
                runEndData.Shape = BMdEndShape.BMdEndCircular;

                gatherElement.Cursor.Initialize ();
                // The run is turned by the base field angle1 (degrees), which this class's
                // constructor leaves at 0.
                gatherElement.Cursor.Rotate (BMdCursorDirection.BMdCursorLeft, Geometry.Angle.DegreesToRadians (angle1));
                gatherElement.Cursor.Location = runEnd;
                gatherElement.AddSurface (endData, runEndData, Geometry.DPoint3d.FromXYZ (0, 0, 0), BMdGraphicsType.BMdGraphicsCore, BMdComponentType.BMdCompOther, smallRunLength);

                gatherElement.SaveBodySet (gatherElement.Cursor.Location);

                // The gathered element is finished before the Torus is built, so the branch bend
                // is a separate entry in elemList.
                elemList.Add (gatherElement.Create ());

                BMechEndData branchEndData = new BMechEndData ();
                branchEndData.Width = branchDiameter;
                branchEndData.Depth = branchEndData.Width;
                branchEndData.Shape = BMdEndShape.BMdEndCircular;

                Bentley.Geometry.DVector3d Y = new Bentley.Geometry.DVector3d (0, 0, 1);

                // Tube radius is half the branch diameter; the Torus is built at the origin with
                // axis vectors (1,0,0) and (0,0,1), and the later translation places it together
                // with the gathered element.
                Torus semiCircleElbow = new Torus (this.m_radius, branchDiameter / 2, Bentley.Geometry.Angle.FromDegrees (this.sweepAngle), Bentley.Geometry.DPoint3d.Zero, new Bentley.Geometry.DVector3d (1, 0, 0), Y);

                List<ElementHolder> tempElemList = semiCircleElbow.Create3DElements ();

                // A null result from the Torus adds nothing, and the tee body is still returned.
                if (tempElemList != null)
                    elemList.AddRange (tempElemList);
                }
            catch (Exception)
                {
                throw;
                }

            // Elements are built around the local origin; this call applies the stored direction
            // and location to the whole list.
            return bmApp.TranslateElement (elemList, direction, this.location);
            }
        }
    }
