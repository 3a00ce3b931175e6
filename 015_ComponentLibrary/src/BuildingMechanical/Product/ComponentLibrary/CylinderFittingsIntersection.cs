/*
 * Builds a circular tube section, straight or tapered, together with circles that mark its two
 * ends. The constructor stores the sizes and immediately builds the section body in a gathered
 * element owned by the instance. Create3DElements later emits that body plus the end circles,
 * placed by the stored direction and location. AddBrace is separate: it builds a brace from four
 * points and returns it already placed.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    using System;
    using System.Collections.Generic;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Geometry;

    /// <summary>
    /// creates a cylindrical fitting with its end circles
    /// </summary>
    public class CylinderFittingsIntersection : HvacBaseGeometry
    {
        private double topDiameter;
        private double bottomDiameter;
        private double length;
        private DVector3d offsetVec;
        private double rotation;
        private double shellThickness;
        /// <summary>
        /// Receives the section in the constructor; Create3DElements turns it into the first
        /// returned element.
        /// </summary>
        BMGatheredElement gatheredElement;

        /// <summary>
        /// The body is built here, so the instance is complete once constructed. Sizes at or below
        /// 0.0001 leave the body empty through AddFitting's early return.
        /// </summary>
        public CylinderFittingsIntersection(double topDiameter, double bottomDiameter, double length, DVector3d offsetVec, double rotation, DPoint3d location, DVector3d direction, double shellThickness)
        {
            this.topDiameter = topDiameter;
            this.bottomDiameter = bottomDiameter;
            this.length = length;
            this.offsetVec = offsetVec;
            this.rotation = rotation;
            _location = location;
            _direction = direction;
            this.shellThickness = shellThickness;
            gatheredElement = _bmApp.CreateGatheredElement();
            createCylinder();
        }

        private void createCylinder()
        {

            AddFitting(topDiameter, bottomDiameter, length, offsetVec, rotation, _location, _direction, shellThickness);
        }

        /// <summary>
        /// Adds one section from a start circle of topDiameter to an end circle of bottomDiameter
        /// over length. It is skipped when both diameters, or the length, are at or below 0.0001.
        /// The axis chosen for rotation follows the first matching test: negative X, then nonzero
        /// Z, then nonzero Y.
        /// </summary>
        public void AddFitting(double topDiameter, double bottomDiameter, double length, DVector3d offsetVec, double rotation, DPoint3d location, DVector3d direction, double shellThickness)
        {
            if ((topDiameter <= 0.0001) && (bottomDiameter <= 0.0001) ||
                 (Math.Abs(length) <= 0.0001))
            {
                return;
            }


            BMechEndData startEndData = new BMechEndData();
            BMechEndData endEndData = new BMechEndData();
            startEndData.Width = topDiameter;
            startEndData.Depth = topDiameter;
            startEndData.Shape = BMdEndShape.Circular;
            startEndData.Discipline = _discipline;
            endEndData.Width = bottomDiameter;
            endEndData.Depth = bottomDiameter;
            endEndData.Shape = BMdEndShape.Circular;
            endEndData.Discipline = _discipline;

            gatheredElement.Cursor.Initialize();
            if (rotation != 0)
            {
                if (direction.X < 0)
                {
                    gatheredElement.Cursor.Rotate(BMdCursorDirection.cDirection_Down, rotation);
                }
                else if (direction.Z != 0)
                {
                    gatheredElement.Cursor.Rotate(BMdCursorDirection.cDirection_North, rotation);
                }
                else if (direction.Y != 0)
                {
                    gatheredElement.Cursor.Rotate(BMdCursorDirection.cDirection_West, rotation);
                }
            }
            gatheredElement.Cursor.Location = location;
            gatheredElement.AddSurface(startEndData, endEndData, offsetVec, BMdGraphicsType.cGraphics_Intermediate, BMdComponentType.cCType_Service, length, shellThickness);
            // The difference is added only for a narrowing section, where the end is smaller than
            // the start.
            if (bottomDiameter < topDiameter)
            {
                gatheredElement.AddDifference(startEndData, endEndData, DPoint3d.Zero, BMdComponentType.cCType_Service, BMdGraphicsType.cGraphics_Intermediate);
            }

            // Without rotation the body set is saved half the start diameter North of the cursor;
            // with rotation it is saved at the cursor.
            if (rotation != 0)
            {
                gatheredElement.SaveBodySet(gatheredElement.Cursor.Location, 0);
            }
            else
            {
                gatheredElement.SaveBodySet(gatheredElement.Cursor.TranslatePointByDirection(gatheredElement.Cursor.Location, BMdCursorDirection.cDirection_North, startEndData.Width / 2), 0);
            }
        }

        /// <summary>
        /// Makes a closed profile with three lines and one arc around the origin from ptsTop[0] to
        /// ptsTop[3], and projects it along X by length. It turns the result by rotMatrix about the
        /// origin and then places it by direction and location. An exception leaves the list empty.
        /// </summary>
        public List<ElementHolder> AddBrace(DPoint3d[] ptsTop, double length, DVector3d offsetVec, DPoint3d location, DVector3d direction, DMatrix3d rotMatrix)
        {
            List<ElementHolder> cylinderBrace = new List<ElementHolder>();
            try
            {
                DPoint3d temp = DPoint3d.Zero;
                ElementHolder[] points = new ElementHolder[4];
                points[0] = _bmApp.CreateLineElement(ptsTop[0], ptsTop[1]);
                points[1] = _bmApp.CreateLineElement(ptsTop[1], ptsTop[2]);
                // The arc runs from ptsTop[2] to ptsTop[3] around the origin, so both points
                // should be the same distance from it.
                points[2] = _bmApp.CreateArcElement(ptsTop[2], DPoint3d.Zero, ptsTop[3]);
                points[3] = _bmApp.CreateLineElement(ptsTop[3], ptsTop[0]);
                ElementHolder claddHoldernew = _bmApp.CreateComplexShapeElement(points, 0);

                BMGatheredElement bracegatheredElement = _bmApp.CreateGatheredElement();
                bracegatheredElement.Cursor.Initialize();
                bracegatheredElement.AddProjectedSurfaceWithFaceRemoval(claddHoldernew, null, BMdGraphicsType.cGraphics_Intermediate, BMdComponentType.cCType_Service, length, DPoint3d.FromXYZ(1, 0, 0));
                cylinderBrace.Add(bracegatheredElement.Create());
                _bmApp.TranslateElement(cylinderBrace, rotMatrix, DPoint3d.Zero);
            }
            catch (Exception)
            {
            }
            return _bmApp.TranslateElement(cylinderBrace, direction, location);
        }

        /// <summary>
        /// Returns the body, then the start circle at the origin, then the end circle at X =
        /// length, all placed together. For example, with top 10, bottom 6 and length 20, the
        /// circles have radius 5 at the origin and radius 3 at (20,0,0). If a step throws, only the
        /// elements added before it are returned.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> symbolElements = new List<ElementHolder>();
            try
            {
                symbolElements.Add(gatheredElement.Create());
                DMatrix3d concenMatrix = DMatrix3d.Identity;
                DVector3d temp = new DVector3d();
                temp.x = 0;
                temp.y = 0;
                temp.z = 1.0;
                DVector3d temptw = new DVector3d();
                temptw.x = 1.0;
                temptw.y = 0;
                temptw.z = 0;
                DVector3d temptw1 = new DVector3d();
                temptw1.x = 0;
                temptw1.y = 1;
                temptw1.z = 0;
                // Gives the end circles the same plane orientation that the brace and front-disc
                // code in this library use.
                concenMatrix.InitRows(ref temp, ref temptw, ref temptw1);
                DPoint3d startPoint = DPoint3d.Zero;
                ElementHolder newElementHolder = _bmApp.CreateEllipseElement(startPoint, topDiameter / 2, topDiameter / 2, concenMatrix, 0);
                symbolElements.Add(newElementHolder);

                startPoint.X = startPoint.X + length;
                newElementHolder = _bmApp.CreateEllipseElement(startPoint, bottomDiameter / 2, bottomDiameter / 2, concenMatrix, 0);
                symbolElements.Add(newElementHolder);
            }
            catch (Exception)
            {
            }
            return _bmApp.TranslateElement(symbolElements, _direction, _location);
        }
    }
}
