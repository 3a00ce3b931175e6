/*
 * Builds a transition piece from a circle of the given diameter at z = 0 to a regular polygon at z
 * = height. Both ends are sampled as 24 points so AddSurface can join them point for point. The
 * result is turned toward +Z first, then placed by direction and location.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class RoundToPrism : PipeSupportGeometry
    {
        public int nSides;
        public double edgeLength;
        public double diameter;
        public double height;

        public RoundToPrism(double diameter, int nSides, double lengthOfSide, double height,DPoint3d location, DVector3d direction)
        {
            this.bmApp = new BMApplication();
            this.diameter = diameter;
            this.height = height;
            this.nSides = nSides;
            edgeLength = lengthOfSide;
            this.location = location;
            this.direction = direction;
        }
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elems = new List<ElementHolder>();
            try
            {
                int precisePoints = 24 / nSides ; 
                Angle A = new Angle();
                // Half of one polygon step, so the circle samples and the polygon corners start at
                // the same angle. For example, 4 sides give PI/4.
                double angle = 2 * Math.PI / nSides / 2;
                A.Radians = angle;
                // 15 degrees; 24 steps of it cover the full circle.
                double detA = (15 * Math.PI / 180);
                DPoint3d[] points = new DPoint3d[24];
                for (int i = 0; i < 24; i++)
                {
                    // this loop is to generate the points around the circle 
                    points[i] = DPoint3d.FromCylindrical(diameter / 2, A, 0);
                    A.Radians = A.Radians + detA;
                }
                DPoint3d[] points_Q = new DPoint3d[nSides + 1];
                double roundTo = Math.PI / nSides;
                // Circumradius from the side length is edgeLength / (2 sin(PI/n)). For example, 4
                // sides of length 2 give about 1.414.
                double squarLength = edgeLength / (2 * Math.Sin(roundTo));
                detA = 2 * Math.PI / nSides;
                A.Radians = angle;
                for (int i = 0; i < nSides; i++)
                {
                    points_Q[i] = DPoint3d.FromCylindrical(squarLength, A, height);
                    A.Radians = A.Radians + detA;
                }
                // Repeating the first corner closes the polygon, so the interpolation below can
                // read points_Q[i + 1] on the last side.
                points_Q[nSides] = points_Q[0]; 

                DPoint3d[] Bodypoints = new DPoint3d[24];
                for (int mark = 0; mark < 24; mark++)
                {
                    // U maps each of the 24 samples onto the polygon: the integer part picks the
                    // side and the fraction gives the position along it. For example, with 4
                    // sides, mark 7 gives U ≈ 1.1667, which is 1/6 of the way along side 1.
                    double U = (double)mark * nSides / 24.0;
                    int i = (int)U;
                    DVector3d mid = DVector3d.FromXYZ(points_Q[i + 1].x - points_Q[i].x, points_Q[i + 1].y - points_Q[i].y, points_Q[i + 1].z - points_Q[i].z);
                    DVector3d mz = mid;
                    mz.ScaleInPlace(U - i);
                    DPoint3d Pt = points_Q[i];
                    Pt.AddInPlace(ref mz);
                    Bodypoints[mark] = Pt;
                }
                BMGatheredElement BMGE = bmApp.CreateGatheredElement();
                // Circle samples and polygon points pair by index, so circle point mark joins
                // Bodypoints[mark].
                BMGE.AddSurface(points,Bodypoints, BMdGraphicsType.FacetedLify, BMdComponentType.Support);
                ElementHolder c2 = BMGE.Create();
                elems.Add(c2);
            }
            catch (Exception err)
            {
            }

            // The inner TranslateElement aims the shape along +Z from the origin; the outer call
            // then applies direction and location.
            return bmApp.TranslateElement(bmApp.TranslateElement(elems, DVector3d.FromXYZ(0, 0, 1), DPoint3d.Zero), direction, location);
        }

    }
}
