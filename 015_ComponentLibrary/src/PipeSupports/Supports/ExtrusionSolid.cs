/*
 * Turns a closed planar profile into a prism made of shape elements. It builds the profile face, a
 * copy shifted by Thickness along direction, and one four-sided face for each profile edge. The
 * constructor copies the points into its own array, so later changes to the caller's array do not
 * alter the solid.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
    {
    public class ExtrusionSolid : PipeSupportGeometry
        {
        public DPoint3d[] Pts;
        public double Thickness;
        public DVector3d LengthDir;
        public DVector3d BreadthDir;
        public DVector3d RotAxis;
        public double RotAngle;
        public ExtrusionSolid(DPoint3d[] pts, double Thickness, DVector3d direction, DVector3d RotAxis, double RotAngle)
            {
            bmApp = new BMApplication();

            Pts = new DPoint3d[pts.Length];
            pts.CopyTo (Pts, 0);
            this.Thickness = Thickness;
            // Stored in direction, the vector along which Create3DElements offsets the second
            // face.
            this.direction = direction;
            this.RotAxis = RotAxis;
            this.RotAngle = RotAngle;
            }

        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> myElements = new List<ElementHolder>();

            DPoint3d[] pts2 = new DPoint3d[Pts.Length];
            ElementHolder myShape1 = bmApp.CreateShapeElement (Pts, -1);
            myElements.Add (myShape1);

            int i;
            for (i=0; i < Pts.Length; i++)
                {
                // Each far-face point is its profile point moved by direction × Thickness: with
                // direction (1,0,0) and Thickness 10, (0,2,3) becomes (10,2,3).
                pts2[i].x = Pts[i].x + direction.x * Thickness;
                pts2[i].y = Pts[i].y + direction.y * Thickness;
                pts2[i].z = Pts[i].z + direction.z * Thickness;
                }
            ElementHolder myShape2 = bmApp.CreateShapeElement (pts2, -1);
            myElements.Add (myShape2);

            // A single four-point buffer is refilled for every side face.
            DPoint3d[] pts = new DPoint3d[4];
            for (int j = 0; j < Pts.Length; j++)
                {
                int index0 = j % Pts.Length;
                // The modulo wraps the last edge back to point 0, closing the sides; an 8-point
                // profile yields 8 side faces and 10 shapes in all.
                int index1 = (j+1) % Pts.Length;
                // Corners run near start, near end, far end, far start, so each side face is
                // traversed around its boundary.
                pts[0] = Pts [index0];
                pts[1] = Pts [index1];
                pts[2] = pts2[index1];
                pts[3] = pts2[index0];
                ElementHolder myShape = bmApp.CreateShapeElement (pts, -1);
                myElements.Add (myShape);
                }

            return myElements;
            }

        }
    }
