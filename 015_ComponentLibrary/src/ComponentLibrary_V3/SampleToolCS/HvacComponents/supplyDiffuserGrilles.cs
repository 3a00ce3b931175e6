/*
 * Builds the face of a supply diffuser, a top element followed by one of six vane or slot
 * patterns, returned together as a symbolized list of ElementHolder. The constructor only stores
 * sizes and the ECObject. CreateGrille picks an origin and outward direction from the connection
 * location and mounting type, then derives net pattern sizes from the grille or box outline. It
 * hands those sizes to GrilleCubeEnd and to one DrawRectCover class chosen by grille type.
 * Defaults filled in for spacing and bar thickness are written back into fields, so a later call
 * on the same object reuses them.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// This class creates grille geometry.
    /// </summary>
    public class SupplyDiffuserGrilles : HvacComponent
    {
        /// <summary>
        /// Passed by reference to the FOUR_WAY pattern only.
        /// </summary>
        private IBMECObject bmECObject;
        private double m_box_Depth;
        private double m_box_Height;
        private double m_box_Width;
        private string m_connection_Location;
        private double m_connection_Length;
        /// <summary>
        /// The constructor always replaces this initializer; only "FLOOR" and "WALL" are tested,
        /// and any other value is handled like a ceiling.
        /// </summary>
        private string m_type = "CEILING";

        //
        // grille
        //
        private string m_bar_Direction;
        /// <summary>
        /// Values under 1.0E-3 are replaced by a per-pattern default in CreateGrille, which is
        /// stored back here for every pattern except FOUR_WAY.
        /// </summary>
        private double m_bar_Thickness;
        private double m_grille_Depth;
        private double m_grille_Thickness;
        private double m_grille_Width;
        private string m_grille_Type;
        private double m_horizontal_Angle;
        private double m_vertical_Angle;
        /// <summary>
        /// For MESH, spacings under 1.0E-3 or larger than the net pattern size are replaced by a
        /// default and stored back.
        /// </summary>
        private double m_horizontal_Spacing;
        private double m_vertical_Spacing;
        private int m_number_Of_Horizontal_Bars;
        private int m_number_Of_Vertical_Bars;
        /// <summary>
        /// STAR uses the slot count to size x; the slot patterns pass it on.
        /// </summary>
        private int m_number_Of_Slots;
        private double m_throw_Distance;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bmECObject">for get appdata of the selected component</param>
        /// <param name="s_box_Depth">diffuser box outside depth</param>
        /// <param name="s_box_Height">diffuser box outside height without border size</param>
        /// <param name="s_box_Width">diffuser box outside width</param>
        /// <param name="s_connection_Length">connection length</param>
        /// <param name="s_connection_Location">connection location - TOP / SIDE</param>
        /// <param name="s_type">type - CEILING / FLOOR / WALL</param>
        /// <param name="s_grille_Type">MESH / BAR_SLOTS / FOUR_WAY / RECTANGULAR_SLOTS / ROUND_SLOTS / STAR</param>
        /// <param name="s_bar_Direction">HORIZONTAL / VERTICAL</param>
        /// <param name="s_bar_Thickness">bar thickness</param>
        /// <param name="s_grille_Depth">grille depth</param>
        /// <param name="s_grille_Thickness">grille thickness</param>
        /// <param name="s_grille_Width">grille width</param>
        /// <param name="s_horizontal_Angle">horizontal angle of grille vanes</param>
        /// <param name="s_vertical_Angle">vertical angle of grille vanes</param>
        /// <param name="s_horizontal_Spacing">horizontal spacing of vanes</param>
        /// <param name="s_vertical_Spacing">vertical spacing of vanes</param>
        /// <param name="s_throw_Distance">throw distance</param>
        /// <param name="s_number_Of_Horizontal_Bars">number of horizontal bars</param>
        /// <param name="s_number_Of_Vertical_Bars">number of vertical bars</param>
        /// <param name="s_number_Of_Slots">number of slots</param>
        public SupplyDiffuserGrilles(ref IBMECObject bmECObject, double s_box_Depth, double s_box_Height, double s_box_Width, double s_connection_Length, string s_connection_Location, string s_type, string s_grille_Type, string s_bar_Direction, double s_bar_Thickness, double s_grille_Depth, double s_grille_Thickness, double s_grille_Width, double s_horizontal_Angle, double s_vertical_Angle, double s_horizontal_Spacing, double s_vertical_Spacing, double s_throw_Distance, int s_number_Of_Horizontal_Bars, int s_number_Of_Vertical_Bars, int s_number_Of_Slots)
        {
            // Stores every argument as given; the ECObject reference is kept for the FOUR_WAY
            // pattern.
            this.bmECObject = bmECObject;
            m_box_Depth = s_box_Depth;
            m_box_Height = s_box_Height;
            m_box_Width = s_box_Width;
            m_connection_Length = s_connection_Length;
            m_connection_Location = s_connection_Location;
            m_type = s_type;
            
            //
            // grille
            //
            m_bar_Direction = s_bar_Direction;
            m_bar_Thickness = s_bar_Thickness;
            m_grille_Depth = s_grille_Depth;
            m_grille_Thickness = s_grille_Thickness;
            m_grille_Width = s_grille_Width;
            m_grille_Type = s_grille_Type;
            m_horizontal_Angle = s_horizontal_Angle;
            m_vertical_Angle = s_vertical_Angle;
            m_horizontal_Spacing = s_horizontal_Spacing;
            m_vertical_Spacing = s_vertical_Spacing;
            m_number_Of_Horizontal_Bars = s_number_Of_Horizontal_Bars;
            m_number_Of_Vertical_Bars = s_number_Of_Vertical_Bars;
            m_number_Of_Slots = s_number_Of_Slots;
            m_throw_Distance = s_throw_Distance;
        }
        
        /// <summary>
        /// method for creates grille geometry.
        /// </summary>
        /// <returns>"legacy" ElementHolder of gathered results</returns>
        public List<ElementHolder> CreateGrille()
        {
            List<ElementHolder> lst = new List<ElementHolder>();

            DVector3d direction;
            DPoint3d grille_Origin;
            // TOP with FLOOR faces +Z at box height, and WALL faces +X; anything else faces -Z at
            // minus box height. Every non-TOP location faces -Z from the SIDE box centre, e.g.
            // connection 100, width 400 and height 300 give (300, 0, -150).
            if (m_connection_Location == "TOP")
            {
                if (m_type == "FLOOR")
                {
                    grille_Origin = DPoint3d.FromXYZ(0, 0, m_box_Height);
                    direction = DVector3d.FromXYZ(0, 0, 1);
                }
                else if (m_type == "WALL")
                {
                    grille_Origin = DPoint3d.FromXYZ(m_box_Height, 0, 0);
                    direction = DVector3d.FromXYZ(1, 0, 0);
                }
                else
                {
                    grille_Origin = DPoint3d.FromXYZ(0, 0, -m_box_Height);
                    direction = DVector3d.FromXYZ(0, 0, -1);
                }
            }
            else
            {
                grille_Origin = DPoint3d.FromXYZ(m_connection_Length + 0.5 * m_box_Width, 0, -0.5 * m_box_Height);
                direction = DVector3d.FromXYZ(0, 0, -1);
            }

            // The net pattern area is inset on each side by 8% of the grille size; a 600 by 500
            // grille gives offsets 48 and 40 and a net 504 by 420.
            double grille_gap = 0.08;
            double grille_Offset_X = grille_gap * m_grille_Width;
            double grille_Offset_Y = grille_gap * m_grille_Depth;
            // With no lip and a grille wider than the box, the inset becomes half the overhang
            // while the gross size falls back to the box: grille 600 and box 500 give inset 50 and
            // a net width of 500 - 100 = 400.
            if ((m_box_Width < m_grille_Width) && (m_grille_Thickness < 1.0E-3))
            {
                grille_Offset_X = (m_grille_Width - m_box_Width) * 0.5; //@ test case with large grille vs. small box but no lip
            }

            if ((m_box_Depth < m_grille_Depth) && (m_grille_Thickness < 1.0E-3))
            {
                grille_Offset_Y = (m_grille_Depth - m_box_Depth) * 0.5; //@ test case with large grille vs. small box but no lip
            }

            double gross_Length = m_grille_Depth;
            double gross_Width = m_grille_Width;
            // With no lip, the pattern is sized from the box outline rather than the grille
            // outline.
            if (m_grille_Thickness < 1.0E-3)
            {
                gross_Length = m_box_Depth;
                gross_Width = m_box_Width;
            }

            //
            // draw top
            //
            double top_length = gross_Length - 2 * grille_Offset_Y;
            double top_width = gross_Width - 2 * grille_Offset_X;
            double top_thickness = m_grille_Thickness;
            // A positive thickness builds the top with that thickness and moves the origin outward
            // by it along the same axis, so the pattern starts past the top. A thickness between 0
            // and 1.0E-3 also takes this path, though the gross size already came from the box.
            if (m_grille_Thickness > 0.0)
            {
                GrilleCubeEnd objectGrilleCube = new GrilleCubeEnd(gross_Length, gross_Width, top_length, top_width, top_thickness, DVector3d.Zero, grille_Origin, direction, 0);
                lst.AddRange(objectGrilleCube.Create3DElements());

                if (m_connection_Location == "TOP")
                {
                    if (m_type == "FLOOR")
                    {
                        grille_Origin = DPoint3d.FromXYZ(0, 0, m_box_Height + m_grille_Thickness);
                    }
                    else if (m_type == "WALL")
                    {
                        grille_Origin = DPoint3d.FromXYZ(m_box_Height + m_grille_Thickness, 0, 0);
                    }
                    else
                    {
                        grille_Origin = DPoint3d.FromXYZ(0, 0, -m_box_Height - m_grille_Thickness);
                    }
                }
                else
                {
                    grille_Origin = DPoint3d.FromXYZ(m_connection_Length + 0.5 * m_box_Width, 0, -0.5 * m_box_Height - m_grille_Thickness);
                }
            }
            else
            {
                // With zero or negative thickness the top is built flat, and the pattern starts at
                // the original origin.
                GrilleCubeEnd objectGrilleCube = new GrilleCubeEnd(gross_Length, gross_Width, top_length, top_width, 0, DVector3d.Zero, grille_Origin, direction, 0);
                lst.AddRange(objectGrilleCube.Create3DElements());
            }

            //
            //draw grille part
            //
            double length = top_length;
            double width = top_width;
            if (m_grille_Type == "MESH")
            {
                // The default spacing is 10% of the smaller net side; a net 504 by 420 gives 42.
                double horizontalSpacing = 0.1 * length;
                if ((length) > (width))
                {
                    horizontalSpacing = 0.1 * width;
                }

                if ((m_horizontal_Spacing < 1.0E-3) || (m_horizontal_Spacing > length))
                {
                    m_horizontal_Spacing = horizontalSpacing;
                }

                // The vertical spacing falls back to that same default, checked against width
                // instead of length.
                if ((m_vertical_Spacing < 1.0E-3) || (m_vertical_Spacing > width))
                {
                    m_vertical_Spacing = horizontalSpacing;
                }

                DrawRectCoverMesh objectDrawRect = new DrawRectCoverMesh(length, width, m_horizontal_Spacing, m_vertical_Spacing, m_horizontal_Angle, m_vertical_Angle, grille_Origin, direction);
                lst.AddRange(objectDrawRect.Create3DElements());
            }
            else if (m_grille_Type == "BAR_SLOTS")
            {
                // The default bar thickness is 2% of length, whichever side is smaller.
                if (m_bar_Thickness < 1.0E-3)
                {
                    m_bar_Thickness = length * 0.02;
                }

                //
                // create geometry
                //
                DrawRectCoverBars objectDrawRect = new DrawRectCoverBars(gross_Length, gross_Width, length, width, m_number_Of_Slots, m_bar_Thickness, m_bar_Direction, grille_Origin, direction);
                lst.AddRange(objectDrawRect.Create3DElements());
            }
            else if (m_grille_Type == "STAR")
            {
                // minw is the smaller net side.
                double minw = length;
                if ((length) > (width))
                {
                    minw = width;
                }

                if (m_bar_Thickness < 1.0E-3)
                {
                    // The default bar thickness here is 3% of length.
                    m_bar_Thickness = length * 0.03;
                }

                // x starts at 20% of minw; with slots, it grows to at least bar thickness / tan(pi
                // / (slots + 2)), capped at half minw. For example, 10 slots give 15 degrees (tan
                // about 0.268), so a bar of 30 yields about 112, beating 0.2 * 400 = 80 and
                // staying under 200.
                double x = 0.2 * minw;
                if ((m_number_Of_Slots) > (0))
                {
                    double alpha = Math.PI / (m_number_Of_Slots + 2);
                    double y = m_bar_Thickness / Math.Tan(alpha);
                    if (x < y)
                    {
                        x = y;
                    }

                    if (x > 0.5 * minw)
                    {
                        x = 0.5 * minw; //@ hardcode maximum
                    }
                }

                //
                // create geometry
                //
                DrawRectCoverStar objectDrawRect = new DrawRectCoverStar(length, width, minw, x, m_number_Of_Slots, m_bar_Thickness, grille_Origin, direction);
                lst.AddRange(objectDrawRect.Create3DElements());
            }
            else if (m_grille_Type == "FOUR_WAY")
            {
                // A local copy leaves the stored bar thickness unchanged for this pattern.
                double bar_Thickness = m_bar_Thickness;
                // The crossing height is 5% of the smaller net side and doubles as the default bar
                // thickness.
                double crossingheight = 0.05 * length;
                if ((length) > (width))
                {
                    crossingheight = 0.05 * width;
                }

                if (bar_Thickness < 1.0E-3)
                {
                    bar_Thickness = crossingheight;
                }

                //
                // create geometry
                //
                DrawRectCoverFourWay objectDrawRect = new DrawRectCoverFourWay(ref this.bmECObject, gross_Length, gross_Width, length, width, m_number_Of_Horizontal_Bars, m_number_Of_Vertical_Bars, bar_Thickness, crossingheight, grille_Origin, direction);
                lst.AddRange(objectDrawRect.Create3DElements());
            }
            else if (m_grille_Type == "RECTANGULAR_SLOTS")
            {
                // Both slot patterns default the bar thickness from the smaller net side: 2% here
                // and 2.5% for round slots.
                double minl = length;
                if ((width) < (minl))
                {
                    minl = width;
                }

                if (m_bar_Thickness < 1.0E-3)
                {
                    m_bar_Thickness = minl * 0.02;
                }

                DrawRectCoverRectSlots objectDrawRect = new DrawRectCoverRectSlots(gross_Length, gross_Width, length, width, m_number_Of_Slots, m_bar_Thickness, grille_Origin, direction);
                lst.AddRange(objectDrawRect.Create3DElements());
            }
            else if (m_grille_Type == "ROUND_SLOTS")
            {
                double minl = length;
                if ((width) < (minl))
                {
                    minl = width;
                }

                if (m_bar_Thickness < 1.0E-3)
                {
                    m_bar_Thickness = minl * 0.025;
                }

                // Round slots receive the smaller side in place of separate net length and width.
                DrawRectCoverRoundSlots objectDrawRect = new DrawRectCoverRoundSlots(gross_Length, gross_Width, minl, m_number_Of_Slots, m_bar_Thickness, grille_Origin, direction);
                lst.AddRange(objectDrawRect.Create3DElements());
            }

            // Any other grille type adds no pattern, leaving only the top element.
            if (lst != null)
            {
                // Symbology is applied to the top element and the pattern together.
                this.SetTypeAndSymbology(ref lst, BMdGraphicsType.Normal);
            }
            return lst;
        }
    }

}
