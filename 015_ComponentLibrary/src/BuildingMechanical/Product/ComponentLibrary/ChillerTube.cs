/*
 * Builds chiller-tube geometry as solids that are first built around the origin and then placed
 * with TranslateElement. AddFitting (and CreateTube, which just forwards to it) adds circular tube
 * sections to one shared gathered element made in the constructor. Create3DElements then turns
 * that element into a single solid and places it by the constructor's location and direction.
 * AddBrace and AddFrontSide do not touch the shared element: each builds its own gathered element
 * from a profile and returns it already placed. AddFitting calls must therefore come before
 * Create3DElements to be part of its result.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    using System;
    using System.Collections.Generic;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Geometry;

    /// <summary>
    /// creates a chiller tube.
    /// </summary>
    public class ChillerTube : HvacBaseGeometry
    {
        /// <summary>
        /// Holds every section added by AddFitting; Create3DElements emits them together as one
        /// element.
        /// </summary>
        BMGatheredElement gatheredElement;
        /// <summary>
        /// Only stores the final placement and opens the shared gathered element; no geometry
        /// exists until AddFitting is called.
        /// </summary>
        public ChillerTube(DPoint3d location, DVector3d direction)
        {
            _location = location;
            _direction = direction;
            gatheredElement = _bmApp.CreateGatheredElement();
        }

        /// <summary>
        /// Same result as AddFitting; each call adds another section to the shared element.
        /// </summary>
        public void CreateTube(double topDiameter, double bottomDiameter, double length, DVector3d offsetVec, double rotation, DPoint3d location, DVector3d direction, double shellThickness)
        {
            AddFitting(topDiameter, bottomDiameter, length, offsetVec, rotation, location, direction, shellThickness);
        }

        /// <summary>
        /// Adds one section whose start circle has topDiameter and end circle has bottomDiameter,
        /// extended over length along the cursor. The cursor is reset on each call, so a rotation
        /// from an earlier call does not carry over. The sections themselves still add up in the
        /// shared element.
        /// </summary>
        public void AddFitting(double topDiameter, double bottomDiameter, double length, DVector3d offsetVec, double rotation, DPoint3d location, DVector3d direction, double shellThickness)
        {
            // && binds tighter than ||, so the call is skipped when both diameters are at or below
            // 0.0001, or when the length is. For example, top 0, bottom 10 and length 50 still
            // builds a cone-like section.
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

            // Clears the rotation and location left by any earlier section before this one is
            // oriented.
            gatheredElement.Cursor.Initialize();
            // The rotation axis follows the first test that matches. Negative X uses Down, then
            // any nonzero Z uses North, then any nonzero Y uses West. A direction of (1,0,0)
            // matches none, so a nonzero rotation applies no turn, yet it still selects the
            // unshifted save point below.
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
            // Adds a difference only when the section narrows from start to end, for example 12
            // down to 8, and not for a straight or widening one.
            if (bottomDiameter < topDiameter)
            {
                gatheredElement.AddDifference(startEndData, endEndData, DPoint3d.Zero, BMdComponentType.cCType_Service, BMdGraphicsType.cGraphics_Intermediate);
            }

            // Without rotation the body set is saved at a point moved North by half the start
            // diameter, so 5 for a 10 diameter. With rotation it is saved at the cursor location
            // itself.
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
        /// Builds a flat outline from 30 points (pts[0] to pts[29]), cuts two round holes in it and
        /// projects it along X by length. The result is rotated by rotMatrix about the origin and
        /// placed by direction and location. pts[3], pts[9], pts[16] and pts[22] serve only as arc
        /// centres, and the last edge returns to pts[0] to close the loop. Any exception is
        /// swallowed, so the caller gets whatever the list held, which may be nothing.
        /// </summary>
        public List<ElementHolder> AddBrace(DPoint3d[] pts, double length, DVector3d offsetVec, DPoint3d location, DVector3d direction, DMatrix3d rotMatrix)
        {
            List<ElementHolder> cylinderEdit = new List<ElementHolder>();
            try
            {
                // Holds the 26 edges in loop order; each edge must start where the previous one
                // ended for the complex shape to close.
                ElementHolder[] points = new ElementHolder[26];
                points[0] = _bmApp.CreateLineElement(pts[0], pts[1]);
                points[1] = _bmApp.CreateLineElement(pts[1], pts[2]);
                points[2] = _bmApp.CreateArcElement(pts[2], pts[3], pts[4]);
                points[3] = _bmApp.CreateArcElement(pts[4], pts[3], pts[5]);
                points[4] = _bmApp.CreateArcElement(pts[5], pts[3], pts[6]);
                points[5] = _bmApp.CreateLineElement(pts[6], pts[7]);
                points[6] = _bmApp.CreateLineElement(pts[7], pts[8]);
                points[7] = _bmApp.CreateArcElement(pts[8], pts[9], pts[10]);
                points[8] = _bmApp.CreateLineElement(pts[10], pts[11]);
                points[9] = _bmApp.CreateLineElement(pts[11], pts[12]);
                points[10] = _bmApp.CreateLineElement(pts[12], pts[13]);
                points[11] = _bmApp.CreateLineElement(pts[13], pts[14]);
                points[12] = _bmApp.CreateLineElement(pts[14], pts[15]);
                points[13] = _bmApp.CreateArcElement(pts[15], pts[16], pts[17]);
                points[14] = _bmApp.CreateLineElement(pts[17], pts[18]);
                points[15] = _bmApp.CreateLineElement(pts[18], pts[19]);
                points[16] = _bmApp.CreateArcElement(pts[19], pts[22], pts[20]);
                points[17] = _bmApp.CreateArcElement(pts[20], pts[22], pts[21]);
                points[18] = _bmApp.CreateArcElement(pts[21], pts[22], pts[23]);
                points[19] = _bmApp.CreateLineElement(pts[23], pts[24]);
                points[20] = _bmApp.CreateLineElement(pts[24], pts[25]);
                points[21] = _bmApp.CreateLineElement(pts[25], pts[26]);
                points[22] = _bmApp.CreateLineElement(pts[26], pts[27]);
                points[23] = _bmApp.CreateLineElement(pts[27], pts[28]);
                points[24] = _bmApp.CreateLineElement(pts[28], pts[29]);
                points[25] = _bmApp.CreateLineElement(pts[29], pts[0]);
                ElementHolder claddHoldernew = _bmApp.CreateComplexShapeElement(points, 0);

                ElementHolder[] edgingholes = new ElementHolder[2];
                // Its rows are a permutation of the identity and set the plane of both hole
                // circles; AddFrontSide and CylinderFittingsIntersection build the same matrix.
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
                concenMatrix.InitRows(ref temp, ref temptw, ref temptw1);
                // Each hole has radius ConvertValue(2.5) and sits
                // ConvertValue(2.5)+ConvertValue(1.5) away from its arc centre in Y and in Z. If
                // ConvertValue returned its input, each hole would be 4 off in both axes: the
                // first below and toward -Y of pts[9], the second below and toward +Y of pts[16].
                double radi = HvacUtil.ConvertValue(2.5);
                DPoint3d cenPoint = pts[9];
                cenPoint.Y -= radi + HvacUtil.ConvertValue(1.5);
                cenPoint.Z -= radi + HvacUtil.ConvertValue(1.5);
                edgingholes[0] = _bmApp.CreateEllipseElement(cenPoint, radi, radi, concenMatrix, 0);
                cenPoint = pts[16];
                cenPoint.Y += radi + HvacUtil.ConvertValue(1.5);
                cenPoint.Z -= radi + HvacUtil.ConvertValue(1.5);
                edgingholes[1] = _bmApp.CreateEllipseElement(cenPoint, radi, radi, concenMatrix, 0);
                ElementHolder claddHolder = _bmApp.CreateShapeWithHoles(claddHoldernew, edgingholes);
                BMGatheredElement editBracegatheredElement = _bmApp.CreateGatheredElement();
                editBracegatheredElement.Cursor.Initialize();
                editBracegatheredElement.AddProjectedSurfaceWithFaceRemoval(claddHolder, null, BMdGraphicsType.cGraphics_Intermediate, BMdComponentType.cCType_Service, length, DPoint3d.FromXYZ(1, 0, 0));
                cylinderEdit.Add(editBracegatheredElement.Create());
                // Turns the brace about the origin by rotMatrix before the direction and location
                // placement in the return.
                _bmApp.TranslateElement(cylinderEdit, rotMatrix, DPoint3d.Zero);
            }
            catch (Exception)
            {
            }
            return _bmApp.TranslateElement(cylinderEdit, direction, location);
        }

        /// <summary>
        /// Builds a disc of topDiameter that is ConvertValue(0.1) thick, followed by a straight
        /// tube of the same diameter over length. Both are built at the origin and placed by
        /// direction and location. Any exception is swallowed and the placed list may be empty.
        /// </summary>
        public List<ElementHolder> AddFrontSide(double topDiameter, double bottomDiameter, double length, DVector3d offsetVec, double rotation, DPoint3d location, DVector3d direction, double shellThickness)
        {
            List<ElementHolder> cylinderFrontSide = new List<ElementHolder>();
            try
            {
                BMechEndData startEndData = new BMechEndData();
                BMechEndData endEndData = new BMechEndData();
                startEndData.Width = topDiameter;
                startEndData.Depth = topDiameter;
                startEndData.Shape = BMdEndShape.Circular;
                startEndData.Discipline = _discipline;
                endEndData.Width = startEndData.Width;
                endEndData.Depth = startEndData.Depth;
                endEndData.Shape = BMdEndShape.Circular;
                endEndData.Discipline = _discipline;
                DMatrix3d frontMatrix = DMatrix3d.Identity;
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
                frontMatrix.InitRows(ref temp, ref temptw, ref temptw1);
                ElementHolder claddHolder = _bmApp.CreateEllipseElement(DPoint3d.Zero, topDiameter / 2, topDiameter / 2, frontMatrix, 0);
                BMGatheredElement frongatheredElement = _bmApp.CreateGatheredElement();
                frongatheredElement.Cursor.Initialize();
                // Any nonzero X in direction rotates about Down; when X is 0 no rotation is
                // applied whatever the value.
                if (rotation != 0)
                {
                    if (direction.X < 0)
                    {
                        frongatheredElement.Cursor.Rotate(BMdCursorDirection.cDirection_Down, rotation);
                    }
                    else if (direction.X > 0)
                    {
                        frongatheredElement.Cursor.Rotate(BMdCursorDirection.cDirection_Down, rotation);
                    }
                }

                // Kept at the origin because placement happens in the TranslateElement call of the
                // return.
                frongatheredElement.Cursor.Location = DPoint3d.Zero;
                frongatheredElement.AddProjectedSurfaceWithFaceRemoval(claddHolder, null, BMdGraphicsType.cGraphics_Intermediate, BMdComponentType.cCType_Service, HvacUtil.ConvertValue(0.1), DPoint3d.FromXYZ(1, 0, 0));
                frongatheredElement.AddSurface(startEndData, endEndData, offsetVec, BMdGraphicsType.cGraphics_Intermediate, BMdComponentType.cCType_Service, length, shellThickness);
                cylinderFrontSide.Add(frongatheredElement.Create());
            }
            catch (Exception)
            {
            }
            return _bmApp.TranslateElement(cylinderFrontSide, direction, location);
        }

        /// <summary>
        /// Emits the accumulated AddFitting sections as one element placed by the constructor's
        /// direction and location. If Create throws, the list is returned empty.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> symbolElements = new List<ElementHolder>();
            try
            {

               symbolElements.Add(gatheredElement.Create());
            }
            catch (Exception)
            {
            }
            return _bmApp.TranslateElement(symbolElements, _direction, _location);
        }
    }
}
