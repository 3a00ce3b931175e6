/*
 * Builds the solid geometry of a supply diffuser box and, separately, of its insulation jacket,
 * each returned as a list of ElementHolder. The constructor fixes all box, duct, connection and
 * grille sizes, while setInsulation supplies the jacket thickness. If setInsulation is never
 * called, CreateBoxInsulation returns an empty list. Both creation methods drive one
 * BMGatheredElement cursor: they place and tilt it, sweep a surface from the top outline to the
 * outer outline, subtract the duct outline from the top outline, then add a duct stub, with the
 * TOP or SIDE connection choosing the layout. SIDE layouts also emit a flat top-opening rectangle
 * and register body and cutting-tool sets, and CreateBox adds a lip (grille outline minus box
 * outline) when the grille overhangs the box.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// This class creates the diffuser box geometry, including the grille lip when needed.
    /// </summary>
    public class SupplyDiffuserBox : HvacComponent
    {
        /// <summary>
        /// End shape code: 1 gives a rectangular duct end, 2 a round one, and any other value a
        /// regular polygon, in both creation methods.
        /// </summary>
        private int m_main_Type;
        private double m_box_Border;
        private double m_box_Depth;
        private double m_box_Height;
        private double m_box_Width;
        private double m_box_Top_Border;
        private double m_box_Top_Depth;
        private double m_box_Top_Width;
        private double m_main_Height;
        private double m_main_Width;
        /// <summary>
        /// Compared exactly against "TOP" and "SIDE"; any other string skips box and duct, so
        /// CreateBox yields only the optional lip and CreateBoxInsulation an empty list.
        /// </summary>
        private string m_connection_Location;
        private double m_connection_Length;
        /// <summary>
        /// Grille width and depth are compared with the box width and depth to decide whether
        /// CreateBox adds a lip.
        /// </summary>
        private double m_grille_Width;
        private double m_grille_Depth;
        private double m_grille_Thickness;
        /// <summary>
        /// Stays 0 until setInsulation is called, and 0 makes CreateBoxInsulation return an empty
        /// list.
        /// </summary>
        private double m_insulation;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="s_main_Type">end shape - 1 = RECTANGULAR / 2 = ROUND / 3 = AIRTERMINAL </param>
        /// <param name="s_box_Border">border size between duct end and box bottom</param>
        /// <param name="s_box_Depth">diffuser box outside depth</param>
        /// <param name="s_box_Height">diffuser box outside height without border size</param>
        /// <param name="s_box_Width">diffuser box outside width</param>
        /// <param name="s_box_Top_Border">border size between duct end and box top</param>
        /// <param name="s_box_Top_Depth">diffuser box inner depth</param>
        /// <param name="s_box_Top_Width">diffuser box inner width</param>
        /// <param name="s_main_Height">duct end depth</param>
        /// <param name="s_main_Width">duct end width</param>
        /// <param name="s_connection_Location">connection location - TOP / SIDE</param>
        /// <param name="s_connection_Length">connection length</param>
        /// <param name="s_grille_Width">grille width</param>
        /// <param name="s_grille_Depth">grille depth</param>
        /// <param name="s_grille_Thickness">grille thickness(include lip)</param>
        public SupplyDiffuserBox(int s_main_Type, double s_box_Border, double s_box_Depth, double s_box_Height, double s_box_Width, double s_box_Top_Border, double s_box_Top_Depth, double s_box_Top_Width, double s_main_Height, double s_main_Width, string s_connection_Location, double s_connection_Length, double s_grille_Width, double s_grille_Depth, double s_grille_Thickness)
        {
            // Values are stored as given with no range checks; insulation is not a constructor
            // argument and comes only from setInsulation.
            m_main_Type = s_main_Type;
            m_box_Border = s_box_Border;
            m_box_Depth = s_box_Depth;
            m_box_Height = s_box_Height;
            m_box_Width = s_box_Width;
            m_box_Top_Border = s_box_Top_Border;
            m_box_Top_Depth = s_box_Top_Depth;
            m_box_Top_Width = s_box_Top_Width;
            m_main_Height = s_main_Height;
            m_main_Width = s_main_Width;
            m_connection_Location = s_connection_Location;
            m_connection_Length = s_connection_Length;
            m_grille_Width = s_grille_Width;
            m_grille_Depth = s_grille_Depth;
            m_grille_Thickness = s_grille_Thickness;
        }
       
        /// <summary>
        /// inner insulation thickness
        /// </summary>
        /// <param name="s_insulation">thickness</param>
        public void setInsulation(double s_insulation)
        {
            // Values below 1.0E-5, negatives included, make CreateBoxInsulation produce nothing.
            m_insulation = s_insulation;
        }

        /// <summary>
        /// create part box geometry
        /// </summary>
        /// <returns>"legacy" ElementHolder of gathered results</returns>
        public List<ElementHolder> CreateBox()
        {
            // For SIDE connections the top-opening rectangle is added before the gathered solid,
            // so it comes first in the returned list.
            List<ElementHolder> lst = new List<ElementHolder>();
            
            BMGatheredElement gathered = this._app.CreateGatheredElement();
            BMechEndData tempEndTop = new BMechEndData();
            BMechEndData tempEnd = new BMechEndData();
            
            // Width is fed from the depth value and Depth from the width value; the box and grille
            // outlines in this file all follow the same crossing.
            tempEndTop.Width = m_box_Top_Depth;
            tempEndTop.Depth = m_box_Top_Width;
            tempEndTop.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.Rectangular;

            tempEnd.Width = m_box_Depth;
            tempEnd.Depth = m_box_Width;
            tempEnd.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.Rectangular;

            gathered.Cursor.Initialize();
            // Ox and Oz record where the box sits so the grille lip below can be placed; they stay
            // 0 when the location is neither TOP nor SIDE.
            double Ox = 0.0, Oz = 0.0;

            if (m_connection_Location == "TOP")
            {
                // TOP layout: the sweep starts one connection length below the origin and, after a
                // 90 degree tilt, runs over m_box_Height from the top outline to the outer
                // outline.
                gathered.Cursor.Location = DPoint3d.FromXYZ(Ox, 0, -m_connection_Length);
                gathered.Cursor.Rotate(BMdCursorDirection.Tilt, Angle.DegreesToRadians(90));

                gathered.AddSurface(tempEndTop, tempEnd, new DPoint3d(0, 0, 0), BMdGraphicsType.Normal, BMdComponentType.Hvac, m_box_Height);

                // The cursor goes back to the sweep's start so the difference below is placed at
                // the same spot.
                gathered.Cursor.Location = DPoint3d.FromXYZ(Ox, 0, -m_connection_Length);

                // tempEnd is reused for the duct outline from here on; the outer box outline is
                // rebuilt later if a lip is needed.
                tempEnd.Width = m_main_Width;
                tempEnd.Depth = m_main_Height;

                if (m_main_Type == 1)
                {
                    tempEnd.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.Rectangular;
                }
                else if (m_main_Type == 2)
                {
                    tempEnd.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.Round;
                }
                else
                {
                    tempEnd.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.RegularPolygon;
                }
                
                // Subtracts the duct outline from the top outline, leaving a plate with the duct
                // opening.
                gathered.AddDifference(tempEndTop, tempEnd, new DPoint3d(0, 0, 0), BMdComponentType.Hvac, BMdGraphicsType.Normal);
                // A zero or negative connection length adds no duct stub.
                if (m_connection_Length > 0.0)
                {
                    gathered.Cursor.Location = DPoint3d.Zero;
                    gathered.AddSurface(tempEnd, tempEnd, new DPoint3d(0, 0, 0), BMdGraphicsType.Normal, BMdComponentType.Hvac, m_connection_Length);
                }
                
                gathered.Cursor.Initialize();
                // Example: box height 300 and connection length 100 give Oz = 400, so the lip
                // below is placed at z = -400.
                Oz = m_box_Height + m_connection_Length;
            }
            else if (m_connection_Location == "SIDE")
            {
                // SIDE layout: the box centre sits one connection length plus half the box width
                // out along X, at half the box height; length 100, width 400 and height 300 give
                // Ox = 300 and Oz = 150.
                Ox = m_connection_Length + 0.5 * m_box_Width;
                Oz = 0.5 * m_box_Height;
                gathered.Cursor.Location = DPoint3d.FromXYZ(Ox, 0, Oz);
                gathered.Cursor.Rotate(BMdCursorDirection.Tilt, Angle.DegreesToRadians(90));

                // Tagged Main here, whereas the TOP layout tags its box Hvac.
                gathered.AddSurface(tempEndTop, tempEnd, new DPoint3d(0, 0, 0), BMdGraphicsType.Normal, BMdComponentType.Main, m_box_Height);
                
                // When the top is wider than the box, the body set is keyed half a top width
                // further along X; otherwise it is keyed at the box centre.
                if (m_box_Top_Width > m_box_Width)
                {
                    gathered.SaveBodySet(DPoint3d.FromXYZ(Ox + 0.5 * m_box_Top_Width, 0, Oz), 0);
                }
                else
                {
                    gathered.SaveBodySet(DPoint3d.FromXYZ(Ox, 0, Oz), 0);
                }

                // tempEndTop now holds the duct outline, so the sweeps below use the same section
                // at both ends.
                tempEndTop.Width = m_main_Width;
                tempEndTop.Depth = m_main_Height;

                if (m_main_Type == 1)
                {
                    tempEndTop.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.Rectangular;
                }
                else if (m_main_Type == 2)
                {
                    tempEndTop.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.Round;
                }
                else
                {
                    tempEndTop.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.RegularPolygon;
                }
                
                //
                // go back to origin don't want dialog transform to prevent diffuser moving on wall.
                //
                gathered.Cursor.Initialize();
                // A stub with length, or a box whose top and outer widths differ, is kept as a
                // Main body; only the case with no stub and equal widths becomes a Boundary body
                // with a cutting tool.
                if ((m_connection_Length > 0.0) || (Math.Abs(m_box_Width - m_box_Top_Width) > 0.0))
                {
                    // The stub runs from the origin for the connection length plus half the box
                    // width, reaching the box centre.
                    gathered.AddSurface(tempEndTop, tempEndTop, new DPoint3d(0, 0, 0), BMdGraphicsType.Normal, BMdComponentType.Main, m_connection_Length + 0.5 * m_box_Width);
                    gathered.Cursor.Location = DPoint3d.Zero;  //@ hoods use bottom body with more length to avoid diffuser box form invalid payoutside wall face
                    gathered.SaveBodySet(gathered.Cursor.Location, 0);
                }
                else
                {
                    // Same stub length, but tagged Boundary so it can serve as the cutting tool
                    // saved next.
                    gathered.AddSurface(tempEndTop, tempEndTop, new DPoint3d(0, 0, 0), BMdGraphicsType.Normal, BMdComponentType.Boundary, m_connection_Length + 0.5 * m_box_Width);
                    //
                    // cut hole in wall face
                    //
                    DPoint3d cuttingToolPt = DPoint3d.FromXYZ(m_box_Width + m_box_Border, 0, -m_box_Height * 0.5);
                    gathered.SaveCuttingToolSet(cuttingToolPt, 0);

                    // The keep point sits half a duct width off-axis at half the box height, and
                    // the body set is saved at that same point.
                    cuttingToolPt = DPoint3d.FromXYZ(m_box_Width * 0.5 + m_box_Border, -m_main_Width * 0.5, m_box_Height * 0.5);
                    gathered.SetCuttingToolSubsetKeepPoint(cuttingToolPt, 0);

                    // payout body at the end of diffuser and attached to the wall
                    gathered.SaveBodySet(cuttingToolPt, 0);
                }
                
                ElementHolder rect2;
                DPoint3d[] rect_Pnts2 = new DPoint3d[4];
                double Ox2, Oy2, Oz2;

                // The top-opening rectangle is centred on the box along X: width 400, top width
                // 300 and connection length 100 give Ox2 = 150, so it spans x 150 to 450 and y
                // ±0.5 top depth, at z = Oz.
                Ox2 = (m_box_Width - m_box_Top_Width) * 0.5 + m_connection_Length;
                Oy2 = 0;
                Oz2 = Oz;
                gathered.Cursor.Location = DPoint3d.Zero;

                rect_Pnts2[0] = DPoint3d.FromXYZ((Ox2), (Oy2) - 0.5 * m_box_Top_Depth, Oz2);
                rect_Pnts2[1] = DPoint3d.FromXYZ((Ox2) + m_box_Top_Width, (Oy2) - 0.5 * m_box_Top_Depth, Oz2);
                rect_Pnts2[2] = DPoint3d.FromXYZ((Ox2) + m_box_Top_Width, (Oy2) + 0.5 * m_box_Top_Depth, Oz2);
                rect_Pnts2[3] = DPoint3d.FromXYZ((Ox2), (Oy2) + 0.5 * m_box_Top_Depth, Oz2);
                
                rect2 = this._app.CreateShapeElement(rect_Pnts2, -1);

                gathered.Cursor.Initialize();  //@ clears, also sets back test transform origin
                lst.Add(rect2);
            }


            // The lip is added only when the grille overhangs the box in width or depth and its
            // thickness exceeds 0.001.
            if (m_grille_Width > m_box_Width || m_grille_Depth > m_box_Depth)
            {
                if (m_grille_Thickness > 0.001)
                {
                    gathered.Cursor.Initialize();
                    // Placed at (Ox, 0, -Oz): the TOP example above gives z = -400, and the SIDE
                    // example gives (300, 0, -150).
                    gathered.Cursor.Location = DPoint3d.FromXYZ(Ox, 0, -Oz);
                    gathered.Cursor.Rotate(BMdCursorDirection.Tilt, Angle.DegreesToRadians(90));

                    // The lip is the grille outline minus the outer box outline, using the same
                    // width/depth crossing as the box.
                    tempEndTop.Width = m_grille_Depth;
                    tempEndTop.Depth = m_grille_Width;
                    tempEndTop.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.Rectangular;

                    tempEnd.Width = m_box_Depth;
                    tempEnd.Depth = m_box_Width;
                    tempEnd.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.Rectangular;

                    gathered.AddDifference(tempEndTop, tempEnd, new DPoint3d(0, 0, 0), BMdComponentType.Hvac, BMdGraphicsType.Normal);
                }
            }

            // The gathered solid is created once, after every surface, difference and set has been
            // added.
            lst.Add(gathered.Create());
            
            // Symbology is applied to the whole list, including the SIDE rectangle.
            this.SetTypeAndSymbology(ref lst, BMdGraphicsType.Normal);
            return lst;
        }

        /// <summary>
        /// create part box insulation geometry
        /// </summary>
        /// <returns>"legacy" ElementHolder of gathered results</returns>
        public List<ElementHolder> CreateBoxInsulation()
        {
            // Returns an empty list for insulation under 1.0E-5, or for a location other than TOP
            // or SIDE.
            List<ElementHolder> lst = new List<ElementHolder>();

            if (m_insulation < 1.0E-5)
            {
                return lst;
            }

            BMGatheredElement gathered = this._app.CreateGatheredElement();
            // The side slope is the angle whose tangent is (top border - border) / box height;
            // borders 50 and 0 with height 50 give 45 degrees.
            double sideSlopeAngle = Math.Atan2(m_box_Top_Border - m_box_Border, m_box_Height);
            // Along the axis, the insulation thickness becomes insulation / cos(slope), and the
            // top edge shifts by insulation * tan(slope); at 45 degrees with insulation 10, these
            // are about 14.14 and 10.
            double shortenLegth = m_insulation / Math.Cos(sideSlopeAngle);
            double deltaOnTop = m_insulation * Math.Tan(sideSlopeAngle);
            BMechEndData tempEndTop = new BMechEndData();
            BMechEndData tempEnd = new BMechEndData();

            // The top outline grows by insulation minus that shift on each side, so in the 45
            // degree example it keeps its size while the outer outline grows by 2 * 10.
            tempEndTop.Width = m_box_Top_Depth + 2.0 * (m_insulation - deltaOnTop);
            tempEndTop.Depth = m_box_Top_Width + 2.0 * (m_insulation - deltaOnTop);
            tempEndTop.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.Rectangular;

            tempEnd.Width = m_box_Depth + 2.0 * m_insulation;
            tempEnd.Depth = m_box_Width + 2.0 * m_insulation;
            tempEnd.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.Rectangular;

            gathered.Cursor.Initialize();

            if (m_connection_Location == "TOP")
            {
                double Ox = 0.0;
                // TOP: the start is shifted by +insulation in z from the box's start, and the
                // sweep is one insulation thickness longer.
                gathered.Cursor.Location = DPoint3d.FromXYZ(Ox, 0, -m_connection_Length + m_insulation);
                gathered.Cursor.Rotate(BMdCursorDirection.Tilt, Angle.DegreesToRadians(90));

                gathered.AddSurface(tempEndTop, tempEnd, new DPoint3d(0, 0, 0), BMdGraphicsType.Normal, BMdComponentType.Hvac, m_box_Height + m_insulation);

                gathered.Cursor.Location = DPoint3d.FromXYZ(Ox, 0, -m_connection_Length + m_insulation);

                // The duct opening is enlarged by the insulation on each side.
                tempEnd.Width = m_main_Width + 2.0 * m_insulation;
                tempEnd.Depth = m_main_Height + 2.0 * m_insulation;

                if (m_main_Type == 1)
                {
                    tempEnd.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.Rectangular;
                }
                else if (m_main_Type == 2)
                {
                    tempEnd.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.Round;
                }
                else
                {
                    tempEnd.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.RegularPolygon;
                }

                gathered.AddDifference(tempEndTop, tempEnd, new DPoint3d(0, 0, 0), BMdComponentType.Hvac, BMdGraphicsType.Normal);

                // The stub is added only when the connection is longer than the insulation, and it
                // then spans the full connection length.
                if (m_connection_Length > m_insulation)
                {
                    gathered.Cursor.Location = DPoint3d.Zero;
                    gathered.AddSurface(tempEnd, tempEnd, new DPoint3d(0, 0, 0), BMdGraphicsType.Normal, BMdComponentType.Hvac, m_connection_Length);
                }

                gathered.Cursor.Initialize();
                // The TOP layout returns just the gathered insulation solid.
                lst.Add(gathered.Create());
            }
            else if (m_connection_Location == "SIDE")
            {
                // SIDE: the same centre as the box, raised by the insulation; connection 100,
                // width 400, height 300 and insulation 10 give (300, 0, 160).
                gathered.Cursor.Location = DPoint3d.FromXYZ(m_connection_Length + 0.5 * m_box_Width, 0, 0.5 * m_box_Height + m_insulation);
                gathered.Cursor.Rotate(BMdCursorDirection.Tilt, Angle.DegreesToRadians(90));

                gathered.AddSurface(tempEndTop, tempEnd, new DPoint3d(0, 0, 0), BMdGraphicsType.Normal, BMdComponentType.Main, m_box_Height + m_insulation);
                gathered.SaveBodySet(DPoint3d.FromXYZ(m_connection_Length + 0.5 * m_box_Width, 0, 0.5 * m_box_Height + m_insulation), 0);

                // The slope shift across the band between the duct edge plus insulation and the
                // box edge: box height 300, duct height 200, insulation 10 and 45 degrees give
                // (150 - 100 - 10) * 1 = 40.
                double deltaOnWall = (m_box_Height * 0.5 - m_main_Height * 0.5 - m_insulation) * Math.Tan(sideSlopeAngle);
                tempEndTop.Width = m_main_Width + 2.0 * m_insulation;
                tempEndTop.Depth = m_main_Height + 2.0 * m_insulation;

                if (m_main_Type == 1)
                {
                    tempEndTop.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.Rectangular;
                }
                else if (m_main_Type == 2)
                {
                    tempEndTop.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.Round;
                }
                else
                {
                    tempEndTop.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.RegularPolygon;
                }

                gathered.Cursor.Initialize();

                // Kept as a Main body when the stub is longer than the insulation and
                // m_box_Top_Border exceeds m_box_Border, or when that shift exceeds the
                // insulation; the example above gives 40 > 10, so it stays Main.
                if (((m_connection_Length > m_insulation) && (m_box_Top_Border > m_box_Border)) || (Math.Abs(deltaOnWall) > m_insulation))
                {
                    gathered.AddSurface(tempEndTop, tempEndTop, new DPoint3d(0, 0, 0), BMdGraphicsType.Normal, BMdComponentType.Main, m_connection_Length + 0.5 * m_box_Width);
                    gathered.Cursor.Location = DPoint3d.Zero;  //@ hoods use bottom body with more length to avoid diffuser box form invalid payoutside wall face
                    gathered.SaveBodySet(gathered.Cursor.Location, 0);
                }
                else
                {
                    // The Boundary stub starts shortenLegth plus 0.1 behind the origin along X.
                    gathered.Cursor.Location = DPoint3d.FromXYZ(-shortenLegth - .1, 0, 0);
                    gathered.AddSurface(tempEndTop, tempEndTop, new DPoint3d(0, 0, 0), BMdGraphicsType.Normal, BMdComponentType.Boundary, m_connection_Length + 0.5 * m_box_Width);

                    // The cutting-tool and keep points are those of CreateBox, pushed out by the
                    // insulation along the offset axes.
                    DPoint3d cuttingToolPt = DPoint3d.FromXYZ(m_box_Width + m_box_Border + m_insulation, 0, -0.5 * m_box_Height);
                    gathered.SaveCuttingToolSet(cuttingToolPt, 0);

                    cuttingToolPt = DPoint3d.FromXYZ(0.5 * m_box_Width + m_box_Border, -0.5 * m_main_Width - m_insulation, 0.5 * m_box_Height + m_insulation);
                    gathered.SetCuttingToolSubsetKeepPoint(cuttingToolPt, 0);

                    // payout body at the end of diffuser and attached to the wall
                    gathered.SaveBodySet(cuttingToolPt, 0);
                }

                // Here the gathered solid comes before the rectangle in the list, and no symbology
                // is set in this method.
                lst.Add(gathered.Create());

                ElementHolder rect2;
                DPoint3d[] rect_Pnts2 = new DPoint3d[4];
                double Ox2, Oy2, Oz2;

                // The top-opening rectangle grows by offset = insulation - deltaOnTop on every
                // side and sits at half the box height plus the insulation; in the 45 degree
                // example offset is 0.
                Ox2 = (m_box_Width - m_box_Top_Width) * 0.5 + m_connection_Length;
                Oy2 = 0;
                Oz2 = 0.5 * m_box_Height + m_insulation;
                double offset = m_insulation - deltaOnTop;
                gathered.Cursor.Location = DPoint3d.Zero;

                rect_Pnts2[0] = DPoint3d.FromXYZ((Ox2) - offset, (Oy2) - offset - 0.5 * m_box_Top_Depth, Oz2);
                rect_Pnts2[1] = DPoint3d.FromXYZ((Ox2) + offset + m_box_Top_Width, (Oy2) - offset - 0.5 * m_box_Top_Depth, Oz2);
                rect_Pnts2[2] = DPoint3d.FromXYZ((Ox2) + offset + m_box_Top_Width, (Oy2) + offset + 0.5 * m_box_Top_Depth, Oz2);
                rect_Pnts2[3] = DPoint3d.FromXYZ((Ox2) - offset, (Oy2) + offset + 0.5 * m_box_Top_Depth, Oz2);

                rect2 = this._app.CreateShapeElement(rect_Pnts2, -1);

                gathered.Cursor.Initialize();  //@ clears, also sets back test transform origin

                lst.Add(rect2);
            }
            return lst;
        }
    }
}
