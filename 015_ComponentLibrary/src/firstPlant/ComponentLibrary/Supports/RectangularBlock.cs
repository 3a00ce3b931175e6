/*
 * Builds two box-like support members from flat shape faces. RectangularBlock makes the six faces
 * of a length × breadth × height box. Channel makes the two end profiles of a channel section,
 * plus one quad between them for each profile edge. Each class groups its faces into a cell at the
 * origin with CreateMSCellElement, passing a rotation axis and angle, then places the cell with
 * TranslateElement using direction and location.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    /// <summary>
    /// The box runs along +X from 0 to length and is centred on the X axis in Y and Z.
    /// </summary>
    public class RectangularBlock:PipeSupportGeometry
    {
        public double length;
        public double breadth;
        public double height;
        /// <summary>
        /// rotAxis and rotAngle go to CreateMSCellElement when the faces are grouped, so the
        /// rotation applies about the origin before placement.
        /// </summary>
        public DVector3d rotAxis;
        public double rotAngle;


        public RectangularBlock(double length, double breadth, double height, DPoint3d location, DVector3d direction, DVector3d rotAxis, double rotAngle)
        {
            this.bmApp = new BMApplication();
            this.length = length;
            this.breadth = breadth;
            this.height = height;
            this.location = location;
            this.direction = direction;
            this.rotAxis = rotAxis;
            this.rotAngle = rotAngle;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elems = new List<ElementHolder>();
            // The same two arrays hold each pair of opposite faces in turn. Each pair's shapes are
            // created before the arrays are overwritten for the next pair.
            DPoint3d[] startVertices= new DPoint3d[4], endVertices= new DPoint3d[4];

            // First pair: the end faces at x = 0 and x = length, each a breadth × height rectangle
            // in YZ. For example, breadth 4 and height 2 give corners at y ±2, z ±1.
            startVertices[0].x = 0;
            startVertices[0].y = -breadth/2;
            startVertices[0].z = -height / 2;

            startVertices[1].x = 0;
            startVertices[1].y = -breadth / 2;
            startVertices[1].z = height / 2;

            startVertices[2].x = 0;
            startVertices[2].y = breadth / 2;
            startVertices[2].z = height / 2;

            startVertices[3].x = 0;
            startVertices[3].y = breadth / 2;
            startVertices[3].z = -height / 2;

            for (int i = 0; i < 4; i++)
            {
                endVertices[i].x = length;
                endVertices[i].y = startVertices[i].y;
                endVertices[i].z = startVertices[i].z;
            }

            ElementHolder c1 = bmApp.CreateShapeElement(endVertices, -1);
            ElementHolder c2 = bmApp.CreateShapeElement(startVertices, -1);
            elems.Add(c1);
            elems.Add(c2);



            // Second pair: the top face at z = height/2, which the loop below copies to the bottom
            // face at -height/2.
            startVertices[0].x = 0;
            startVertices[0].y = -breadth/2;
            startVertices[0].z = height/2;

            startVertices[1].x = length;
            startVertices[1].y = -breadth / 2;
            startVertices[1].z = height / 2;

            startVertices[2].x = length;
            startVertices[2].y = breadth / 2;
            startVertices[2].z = height / 2;

            startVertices[3].x = 0;
            startVertices[3].y = breadth / 2;
            startVertices[3].z = height / 2;

            for (int i = 0; i < 4; i++)
            {
                endVertices[i].x = startVertices[i].x;
                endVertices[i].y = startVertices[i].y;
                endVertices[i].z = -height / 2;
            }

            c1 = bmApp.CreateShapeElement(endVertices, -1);
            c2 = bmApp.CreateShapeElement(startVertices, -1);
            elems.Add(c1);
            elems.Add(c2);


            // Third pair: the side face at y = -breadth/2, which the loop below copies to y =
            // breadth/2.
            startVertices[0].x = 0;
            startVertices[0].y = -breadth/2;
            startVertices[0].z = -height/2;

            startVertices[1].x = length;
            startVertices[1].y = -breadth / 2;
            startVertices[1].z = -height / 2;

            startVertices[2].x = length;
            startVertices[2].y = -breadth / 2;
            startVertices[2].z = height / 2;

            startVertices[3].x = 0;
            startVertices[3].y = -breadth / 2;
            startVertices[3].z = height / 2;

            for (int i = 0; i < 4; i++)
            {
                endVertices[i].x = startVertices[i].x;
                endVertices[i].y = breadth / 2;
                endVertices[i].z = startVertices[i].z;
            }

            c1 = bmApp.CreateShapeElement(endVertices, -1);
            c2 = bmApp.CreateShapeElement(startVertices, -1);
            elems.Add(c1);
            elems.Add(c2);

            List<ElementHolder> gatheredList = new List<ElementHolder>();
            DPoint3d Vertex = new DPoint3d();
            Vertex.x=0; Vertex.y=0; Vertex.z=0;
            // All six faces go into one cell at the origin. rotAxis and rotAngle are applied here,
            // before TranslateElement moves the cell to location along direction.
            ElementHolder g1 = bmApp.CreateMSCellElement(elems, Vertex, 0, rotAxis, rotAngle);
            gatheredList.Add(g1);

            return bmApp.TranslateElement(gatheredList, direction, location);
        }
    }
    /// <summary>
    /// A U-shaped profile extruded along LengthDir. HeightDir gives the direction of the legs, and
    /// the cross product of the two gives the width direction.
    /// </summary>
    public class Channel : PipeSupportGeometry
    {
        public double Length;
        public double Breadth;
        public double Thickness;
        public double Height;
        /// <summary>
        /// LengthDir and HeightDir enter the vertex sums unnormalised, so only unit vectors give
        /// Length and Height their stated size. Orientation is normalised from them.
        /// </summary>
        public DVector3d LengthDir;
        public DVector3d HeightDir;
        public DVector3d RotAxis;
        public double RotAngle;

        public Channel(double Length, double Breadth, double Thickness, double Height, DPoint3d Location, DVector3d LengthDir, DVector3d HeightDir, DVector3d RotAxis, double RotAngle)
        {
            bmApp = new BMApplication();
            this.Length = Length;
            this.Breadth = Breadth;
            this.Thickness = Thickness;
            this.Height = Height;
            this.location = Location;
            this.LengthDir = LengthDir;
            this.HeightDir = HeightDir;
            this.RotAxis = RotAxis;
            this.RotAngle = RotAngle;
        }

        public override List<ElementHolder> Create3DElements()
        {
            
            DVector3d Orientation = DVector3d.Zero;
            DVector3d Offset = DVector3d.Zero;
            // Orientation = LengthDir × HeightDir, the width axis of the profile. For example,
            // LengthDir +X and HeightDir +Z give Orientation -Y.
            Orientation.CrossProduct(ref LengthDir, ref HeightDir);
            Orientation.Normalize(ref Orientation);
            Offset.CrossProduct(ref Orientation, ref LengthDir);
            Offset.Normalize(ref Offset);

            List<ElementHolder> gatheredList = new List<ElementHolder>();
            DPoint3d[] singleChanellPt1 = new DPoint3d[8];
            // Point 0 is the outer bottom corner: half a breadth back along Orientation and half a
            // thickness below along HeightDir. This centres the base on the origin.
            singleChanellPt1[0].x = -Orientation.x * Breadth * 0.5 - HeightDir.x * Thickness * 0.5;
            singleChanellPt1[0].y = -Orientation.y * Breadth * 0.5 - HeightDir.y * Thickness * 0.5;
            singleChanellPt1[0].z = -Orientation.z * Breadth * 0.5 - HeightDir.z * Thickness * 0.5;
            // The outline runs across the base (0→1), up the outer leg (1→2), across its top
            // (2→3), down to the top of the base (3→4), across the inner base (4→5), up the other
            // leg (5→6) and across its top (6→7). For example, Breadth 10, Thickness 1 and Height
            // 5 give an inner gap of 8 and inner legs of height 4.
            singleChanellPt1[1].x = singleChanellPt1[0].x + Orientation.x * Breadth;
            singleChanellPt1[1].y = singleChanellPt1[0].y + Orientation.y * Breadth;
            singleChanellPt1[1].z = singleChanellPt1[0].z + Orientation.z * Breadth;
            singleChanellPt1[2].x = singleChanellPt1[1].x + HeightDir.x * Height;
            singleChanellPt1[2].y = singleChanellPt1[1].y + HeightDir.y * Height;
            singleChanellPt1[2].z = singleChanellPt1[1].z + HeightDir.z * Height;
            singleChanellPt1[3].x = singleChanellPt1[2].x - Orientation.x * Thickness;
            singleChanellPt1[3].y = singleChanellPt1[2].y - Orientation.y * Thickness;
            singleChanellPt1[3].z = singleChanellPt1[2].z - Orientation.z * Thickness;
            singleChanellPt1[4].x = singleChanellPt1[3].x - HeightDir.x * (Height - Thickness);
            singleChanellPt1[4].y = singleChanellPt1[3].y - HeightDir.y * (Height - Thickness);
            singleChanellPt1[4].z = singleChanellPt1[3].z - HeightDir.z * (Height - Thickness);
            singleChanellPt1[5].x = singleChanellPt1[4].x - Orientation.x * (Breadth - Thickness * 2);
            singleChanellPt1[5].y = singleChanellPt1[4].y - Orientation.y * (Breadth - Thickness * 2);
            singleChanellPt1[5].z = singleChanellPt1[4].z - Orientation.z * (Breadth - Thickness * 2);
            singleChanellPt1[6].x = singleChanellPt1[5].x + HeightDir.x * (Height - Thickness);
            singleChanellPt1[6].y = singleChanellPt1[5].y + HeightDir.y * (Height- Thickness);
            singleChanellPt1[6].z = singleChanellPt1[5].z + HeightDir.z * (Height - Thickness);
            singleChanellPt1[7].x = singleChanellPt1[6].x - Orientation.x * Thickness;
            singleChanellPt1[7].y = singleChanellPt1[6].y - Orientation.y * Thickness;
            singleChanellPt1[7].z = singleChanellPt1[6].z - Orientation.z * Thickness;
            
            ElementHolder chanell1 = bmApp.CreateShapeElement(singleChanellPt1, -1);
            gatheredList.Add(chanell1);

            // A copy of the profile moved Length along LengthDir forms the far end.
            DPoint3d[] singleChanellPt2 = new DPoint3d[singleChanellPt1.Length];
            for(int i=0;i<singleChanellPt1.Length;i++)
            {
                singleChanellPt2[i].x = singleChanellPt1[i].x + LengthDir.x * Length;
                singleChanellPt2[i].y = singleChanellPt1[i].y + LengthDir.y * Length;
                singleChanellPt2[i].z = singleChanellPt1[i].z + LengthDir.z * Length;
            }
            ElementHolder chanell2 = bmApp.CreateShapeElement(singleChanellPt2, -1);
            gatheredList.Add(chanell2);

            DPoint3d[] singleChanellSide = new DPoint3d[4];
            // Each pass joins edge j→k on the near profile to the same edge on the far one. k
            // wraps to 0 on the last pass, so the 7→0 edge is included and there are eight side
            // quads.
            for (int i = 0; i < singleChanellPt1.Length; i++)
            {
                int j = i % singleChanellPt1.Length;
                int k = (i + 1) % singleChanellPt1.Length;
                singleChanellSide[0] = singleChanellPt1[j];
                singleChanellSide[1] = singleChanellPt1[k];
                singleChanellSide[2] = singleChanellPt2[k];
                singleChanellSide[3] = singleChanellPt2[j];
                ElementHolder chanellSide = bmApp.CreateShapeElement(singleChanellSide, -1);
                gatheredList.Add(chanellSide);
            }

            DPoint3d Vertex = new DPoint3d();
            Vertex.x = 0; Vertex.y = 0; Vertex.z = 0;
            
            // The ten faces (two ends and eight sides) are grouped into one cell at the origin
            // with RotAxis and RotAngle, then moved by direction and location.
            ElementHolder g1 = bmApp.CreateMSCellElement(gatheredList, Vertex, 0, RotAxis, RotAngle);

            List<ElementHolder> gatheredList1 = new List<ElementHolder>();
            gatheredList1.Add(g1);

            return bmApp.TranslateElement(gatheredList1, direction, location);
        }
    }
}
