using System;
using System.Collections.Generic;
using System.Globalization;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.Components
    {
    /// <summary>
    /// How two element paths are intersected (BMApplication.PathIntersect).
    /// </summary>
    public enum IsectMethod
        {
        /// <summary>Where they cross in space.</summary>
        IsectMethodSpace = 0,
        /// <summary>Where they cross seen from the top (their projections on the XY plane); the point lies on the first.</summary>
        IsectMethodProjected = 1,
        }

    public partial class BMApplication
        {
        #region Public Functions
        /// <summary>
        /// Where the paths of the two elements cross by the method; 0 when found.
        /// </summary>
        public int PathIntersect(ref DPoint3d intersection, ElementHolder element1, ElementHolder element2, IsectMethod method)
            {
            if (IsectMethod.IsectMethodProjected != method)
                return PathIntersect(ref intersection, element1, element2, 0);
            List<double[]> path1 = element1.Points, path2 = element2.Points;
            for (int i = 0; i + 1 < path1.Count; i++)
                for (int j = 0; j + 1 < path2.Count; j++)
                    {
                    double[] p = path1[i], p1 = path1[i + 1], q = path2[j], q1 = path2[j + 1];
                    double ux = p1[0] - p[0], uy = p1[1] - p[1], vx = q1[0] - q[0], vy = q1[1] - q[1];
                    double denominator = ux * vy - uy * vx;
                    if (0.0 == denominator)
                        continue;
                    double wx = q[0] - p[0], wy = q[1] - p[1];
                    double s = (wx * vy - wy * vx) / denominator, t = (wx * uy - wy * ux) / denominator;
                    if (s >= 0.0 && s <= 1.0 && t >= 0.0 && t <= 1.0)
                        {
                        intersection = DPoint3d.FromXYZ(p[0] + ux * s, p[1] + uy * s, p[2] + (p1[2] - p[2]) * s);
                        return 0;
                        }
                    }
            return 32768;
            }
        /// <summary>
        /// Drops the perpendicular from point to the element's path by the intersection method (see the int overload).
        /// </summary>
        public int ProjectPerpendicular(ref DPoint3d footPoint, ref DPoint3d intersection, ref DPoint3d tangent, ElementHolder element, ref DPoint3d point, IsectMethod method)
            {
            return ProjectPerpendicular(ref footPoint, ref intersection, ref tangent, element, ref point, (int)method);
            }
        /// <summary>
        /// The cell of the cell library drawn on a face of the box of length (X), width (Y) and height (Z) whose axis
        /// runs along X from the origin: view 1 top (z = +height / 2), 2 bottom, 3 left (x = 0), 4 right (x = length),
        /// 5 front (y = -width / 2), 6 back; the cell is fitted to the face times scale, centred on it, then turned by
        /// the rotation and moved to the origin. The cell library is a design file whose models are the cells, found
        /// as given or in the folders of MS_CELL; null (with a message) when the library or the cell is missing.
        /// </summary>
        public unsafe ElementHolder DisplayCellByView(string cellLibrary, string cellName, double width, double height, double length, int view, DMatrix3d rotation, DPoint3d origin, double scale)
            {
            msElementDescr* pCell = Mdl.mdlCell_getElmDscr(cellName, cellLibrary);
            if (null == pCell)
                {
                Mdl.mdlOutput_messageCenter(1, "Cell " + cellName + " not found in cell library " + cellLibrary, null, 0);
                return null;
                }
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (IntPtr d in Mdl.Chain(pCell))
                foreach (double[] point in Mdl.mdlElmdscr_getPoints((msElementDescr*)d))
                    {
                    minX = Math.Min(minX, point[0]); maxX = Math.Max(maxX, point[0]);
                    minY = Math.Min(minY, point[1]); maxY = Math.Max(maxY, point[1]);
                    }
            // the face: its centre, its two directions and its two sizes
            DPoint3d center;
            DVector3d across, up;
            double faceWidth, faceHeight;
            switch (view)
                {
                case 2: center = DPoint3d.FromXYZ(length / 2.0, 0, -height / 2.0); across = DVector3d.UnitX; up = -DVector3d.UnitY; faceWidth = length; faceHeight = width; break;
                case 3: center = DPoint3d.FromXYZ(0, 0, 0); across = -DVector3d.UnitY; up = DVector3d.UnitZ; faceWidth = width; faceHeight = height; break;
                case 4: center = DPoint3d.FromXYZ(length, 0, 0); across = DVector3d.UnitY; up = DVector3d.UnitZ; faceWidth = width; faceHeight = height; break;
                case 5: center = DPoint3d.FromXYZ(length / 2.0, -width / 2.0, 0); across = DVector3d.UnitX; up = DVector3d.UnitZ; faceWidth = length; faceHeight = height; break;
                case 6: center = DPoint3d.FromXYZ(length / 2.0, width / 2.0, 0); across = -DVector3d.UnitX; up = DVector3d.UnitZ; faceWidth = length; faceHeight = height; break;
                default: center = DPoint3d.FromXYZ(length / 2.0, 0, height / 2.0); across = DVector3d.UnitX; up = DVector3d.UnitY; faceWidth = length; faceHeight = width; break;
                }
            double cellWidth = maxX - minX, cellHeight = maxY - minY;
            double scaleX = (cellWidth > 0.0) ? faceWidth * scale / cellWidth : scale;
            double scaleY = (cellHeight > 0.0) ? faceHeight * scale / cellHeight : scale;
            foreach (IntPtr d in Mdl.Chain(pCell))
                {
                IDictionary<string, string> properties = Mdl.mdlElmdscr_getProperties((msElementDescr*)d);
                properties["cell"] = cellName;
                properties["view"] = view.ToString(CultureInfo.InvariantCulture);
                foreach (double[] point in Mdl.mdlElmdscr_getPoints((msElementDescr*)d))
                    {
                    DVector3d onFace = across * ((point[0] - (minX + maxX) / 2.0) * scaleX) + up * ((point[1] - (minY + maxY) / 2.0) * scaleY);
                    DVector3d placed = DVector3d.FromXYZ(center.X, center.Y, center.Z) + onFace;
                    rotation.MultiplyInPlace(ref placed);
                    point[0] = origin.X + placed.X;
                    point[1] = origin.Y + placed.Y;
                    point[2] = origin.Z + placed.Z;
                    }
                }
            return new ElementHolder(pCell);
            }
        #endregion

        }
    }
