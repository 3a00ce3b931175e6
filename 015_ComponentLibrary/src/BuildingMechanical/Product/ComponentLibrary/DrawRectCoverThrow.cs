/*
 * Draws the flat triangle arrows that show the throw directions of a rectangular supply box. All
 * arrows are built around the box centre at height box_Thickness. The constructor stores the box
 * size, triangle size, throw distance and throw type. Create3DElements and CreateSymbology both
 * map the throw type string to a set of box sides and call GetTriangleShape once per side. They
 * return the same triangles, but only CreateSymbology swallows exceptions; neither translates the
 * result.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    using System;
    using System.Collections.Generic;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Geometry;

    /// <summary>
    /// draw elements for a rectangular lattice air supply
    /// </summary>
    public class DrawRectCoverThrow : HvacBaseGeometry
    {
        /// <summary>
        /// Gap between the box edge and the base of each triangle.
        /// </summary>
        private double m_throw_Distance;
        /// <summary>
        /// Used as the Z height of every triangle.
        /// </summary>
        private double m_box_Thickness;
        /// <summary>
        /// These initial values are always replaced by the constructor.
        /// </summary>
        private double m_box_Width = 20;
        private double m_box_Depth = 24;
        private double m_triangle_Size = 6;
        /// <summary>
        /// Matched with case-sensitive equality against ONE_WAY, TWO_WAY, TWO_WAY_CORNER and
        /// THREE_WAY; any other value produces no triangles.
        /// </summary>
        private string m_throw_Type = "ONE_WAY";





        public DrawRectCoverThrow(double box_Width, double box_Depth, double triangle_Size, double throw_Distance, double box_Thickness, string throw_Type)
        {
            m_box_Width = box_Width;
            m_box_Depth = box_Depth;
            m_triangle_Size = triangle_Size;
            m_throw_Distance = throw_Distance;
            m_box_Thickness = box_Thickness;
            m_throw_Type = throw_Type;
        }

        /// <summary>
        /// method is create the type of cover throw for the box.
        /// </summary>
        /// <param name="width">double width of the rectangle</param>
        /// <param name="depth">double depth of the rectangle</param>
        /// <param name="size">double size is size of width and depth of the triangle</param>
        /// <param name="offset_Side">double offset_Side is throw distance.</param>
        /// <param name="offset_Z">double offset_Z is thickness</param>
        /// <param name="type">int type is representing the type of the throw</param>
        public ElementHolder GetTriangleShape(double width, double depth, double size, double offset_Side, double offset_Z, int type)
        {
            DPoint3d[] ptTopSurface = new DPoint3d[3];
            double halfOfTriangleSize = size * 0.5;
            // Half the triangle's diagonal, so a size of 6 gives about 4.24 from base to apex.
            double diagOfTriangleSize = size * Math.Sqrt(2.0) * 0.5;
            double tempOffset = offset_Side;
            if (type == 1)
            {
                // X sides are pushed out by half the width and Y sides by half the depth.
                tempOffset = tempOffset + (width * 0.5);
                ptTopSurface[0] = DPoint3d.FromXYZ(-(tempOffset), -(halfOfTriangleSize), offset_Z);
                ptTopSurface[1] = DPoint3d.FromXYZ(-(tempOffset), (halfOfTriangleSize), offset_Z);
                ptTopSurface[2] = DPoint3d.FromXYZ(-(diagOfTriangleSize + tempOffset), 0, offset_Z);
            }
            else if (type == 2)
            {
                tempOffset = tempOffset + (width * 0.5);
                ptTopSurface[0] = DPoint3d.FromXYZ((tempOffset), (halfOfTriangleSize), offset_Z);
                ptTopSurface[1] = DPoint3d.FromXYZ((tempOffset), -(halfOfTriangleSize), offset_Z);
                ptTopSurface[2] = DPoint3d.FromXYZ((diagOfTriangleSize + tempOffset), 0, offset_Z);
            }
            else if (type == 3)
            {
                tempOffset = tempOffset + (depth * 0.5);
                ptTopSurface[0] = DPoint3d.FromXYZ((halfOfTriangleSize), -(tempOffset), offset_Z);
                ptTopSurface[1] = DPoint3d.FromXYZ(-(halfOfTriangleSize), -(tempOffset), offset_Z);
                ptTopSurface[2] = DPoint3d.FromXYZ(0, -(diagOfTriangleSize + tempOffset), offset_Z);
            }
            else
            {
                tempOffset = tempOffset + (depth * 0.5);
                ptTopSurface[0] = DPoint3d.FromXYZ(-(halfOfTriangleSize), (tempOffset), offset_Z);
                ptTopSurface[1] = DPoint3d.FromXYZ((halfOfTriangleSize), (tempOffset), offset_Z);
                ptTopSurface[2] = DPoint3d.FromXYZ(0, (diagOfTriangleSize + tempOffset), offset_Z);
            }

            return _bmApp.CreateShapeElement(ptTopSurface, 1);
        }

        /// <summary>
        /// create the cover throw box
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> symbolElements = new List<ElementHolder>();
            ElementHolder newElementHolder = null;        
            // Every known type starts with the +Y arrow, so this check groups all four.
            if (m_throw_Type == "ONE_WAY" || m_throw_Type == "TWO_WAY" || m_throw_Type == "TWO_WAY_CORNER" || m_throw_Type == "THREE_WAY")
            {
                newElementHolder = this.GetTriangleShape(m_box_Width, m_box_Depth, m_triangle_Size, m_throw_Distance, m_box_Thickness, 0);
                if (newElementHolder != null)
                {
                    symbolElements.Add(newElementHolder);
                }
            }
            // The corner and three-way types add the -X arrow next to +Y.
            if (m_throw_Type == "TWO_WAY_CORNER" || m_throw_Type == "THREE_WAY")
            {
                newElementHolder = this.GetTriangleShape(m_box_Width, m_box_Depth, m_triangle_Size, m_throw_Distance, m_box_Thickness, 1);
                if (newElementHolder != null)
                {
                    symbolElements.Add(newElementHolder);
                }
            }

            if (m_throw_Type == "THREE_WAY")
            {
                newElementHolder = this.GetTriangleShape(m_box_Width, m_box_Depth, m_triangle_Size, m_throw_Distance, m_box_Thickness, 2);
                if (newElementHolder != null)
                {
                    symbolElements.Add(newElementHolder);
                }
            }

            // TWO_WAY pairs +Y with the opposite side, -Y.
            if (m_throw_Type == "TWO_WAY")
            {
                newElementHolder = this.GetTriangleShape(m_box_Width, m_box_Depth, m_triangle_Size, m_throw_Distance, m_box_Thickness, 3);
                if (newElementHolder != null)
                {
                    symbolElements.Add(newElementHolder);
                }
            }

            return symbolElements;
        }

        /// <summary>
        /// create the symbology for the rectangle cover throw.
        /// </summary>
        public List<ElementHolder> CreateSymbology()
        {
            List<ElementHolder> symbolElements = new List<ElementHolder>();
            try
            {
                ElementHolder newElementHolder = null;
                if (m_throw_Type == "ONE_WAY" || m_throw_Type == "TWO_WAY" || m_throw_Type == "TWO_WAY_CORNER" || m_throw_Type == "THREE_WAY")
                {
                    newElementHolder = this.GetTriangleShape(m_box_Width, m_box_Depth, m_triangle_Size, m_throw_Distance, m_box_Thickness, 0);
                    if (newElementHolder != null)
                    {
                        symbolElements.Add(newElementHolder);
                    }
                }

                if (m_throw_Type == "TWO_WAY_CORNER" || m_throw_Type == "THREE_WAY")
                {
                    newElementHolder = this.GetTriangleShape(m_box_Width, m_box_Depth, m_triangle_Size, m_throw_Distance, m_box_Thickness, 1);
                    if (newElementHolder != null)
                    {
                        symbolElements.Add(newElementHolder);
                    }
                }

                if (m_throw_Type == "THREE_WAY")
                {
                    newElementHolder = this.GetTriangleShape(m_box_Width, m_box_Depth, m_triangle_Size, m_throw_Distance, m_box_Thickness, 2);
                    if (newElementHolder != null)
                    {
                        symbolElements.Add(newElementHolder);
                    }
                }

                if (m_throw_Type == "TWO_WAY")
                {
                    newElementHolder = this.GetTriangleShape(m_box_Width, m_box_Depth, m_triangle_Size, m_throw_Distance, m_box_Thickness, 3);
                    if (newElementHolder != null)
                    {
                        symbolElements.Add(newElementHolder);
                    }
                }
            }
            catch (Exception)
            {
            }
            return symbolElements;
        }
    }
}
