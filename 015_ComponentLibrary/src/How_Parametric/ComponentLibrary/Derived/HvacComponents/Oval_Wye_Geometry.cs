/*
 * Computes the profile points of an HVAC wye whose main section and two branches each have a width
 * and a height, and turns those points into drawable elements. A constructor stores the section
 * sizes. Set_Lindab_Wye or Set_Wye_Properties must then fill the branch angles, lengths, offsets
 * and crotch length, which otherwise stay 0. Calculate_Points writes points 0 to 20 into the
 * caller's array, with the main section at X = 0, run1 near Y = +run1_Offset and run2 near Y =
 * -run2_Offset. Create_Oval_Wye_Body reads that same array and returns flat top and bottom shapes,
 * chosen by which heights match and which branches have a flat segment, followed by one gathered
 * element of lofted curved sides.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    using System;
    using System.Collections.Generic;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Geometry;

    public class Oval_Wye_Geometry
    {
        /// <summary>
        /// Width is the long extent of each section and height the short one, so width minus height
        /// is the length of its flat segment; when width equals height that segment has zero length
        /// and the section is round.
        /// </summary>
        private double m_main_Height, m_main_Width, m_run1_Angle, m_run1_Height, m_run1_Width;
        /// <summary>
        /// Angles are in degrees, since Calculate_Points converts them with PI/180. Each offset
        /// places a branch centre along Y, each length places it along X, and the crotch length is
        /// the X of the point where the branches part.
        /// </summary>
        private double m_run1_Offset, m_run1_Length, m_run2_Angle, m_run2_Height, m_run2_Width, m_run2_Offset, m_run2_Length, m_crotch_Length;
        public double m_SurfaceArea;

        /// <summary>
        /// Null until Create_Oval_Wye_Body runs, which replaces it with a new BMApplication on
        /// every call.
        /// </summary>
        protected BMApplication _app;

        /// <summary>
        /// Round-branch form: each branch diameter becomes both its width and its height, so
        /// Create_Oval_Wye_Body's flat-segment tests treat the branches as round. Angles, lengths,
        /// offsets and crotch length keep the default 0 until a setter runs.
        /// </summary>
        public Oval_Wye_Geometry(double dMW, double dMH, double dR1D, double dR2D)
        {
            m_main_Height = dMH;
            m_main_Width = dMW;
            m_run1_Height = dR1D;
            m_run1_Width = dR1D;
            m_run2_Height = dR2D;
            m_run2_Width = dR2D;

            m_SurfaceArea = 0.0;
        }

        /// <summary>
        /// General form with separate width and height for the main section and for both branches;
        /// for each one the width argument comes before the height.
        /// </summary>
        public Oval_Wye_Geometry(double dMW, double dMH, double dR1W, double dR1H, double dR2W, double dR2H)
        {
            m_main_Height = dMH;
            m_main_Width = dMW;
            m_run1_Height = dR1H;
            m_run1_Width = dR1W;
            m_run2_Height = dR2H;
            m_run2_Width = dR2W;

            m_SurfaceArea = 0.0;
        }

        /// <summary>
        /// Derives angles, lengths, offsets and crotch length from fixed proportions of the stored
        /// sizes. A value of 0 selects the 45-degree short layout and any other value the 90-degree
        /// long layout. Call it after a constructor and before Calculate_Points.
        /// </summary>
        public void Set_Lindab_Wye(int iCase)
        {
            if (iCase == 0)
            {   // Short Wye
                m_run1_Angle = 45;
                m_run2_Angle = 45;
                // For main width 10, OffsetRadius is 2.0711 and lengthRadius times the width is
                // 3.5355, so suppLength is joinOffset + 5.6066.
                double OffsetRadius = 0.20711 * m_main_Width;
                double lengthRadius = Math.Sqrt(2.0) * 0.25;
                // The constant 2*sqrt(2) is passed through HvacUtil.ConvertValue before it is
                // added to the sizes, as the 6.0 values in the long layout are.
                double joinOffset = HvacUtil.ConvertValue(Math.Sqrt(2.0) * 2.0);
                double suppLength = joinOffset + lengthRadius * m_main_Width + OffsetRadius;
                // Subtracting OffsetRadius leaves each offset at joinOffset + 0.35355 times the
                // main width, while each length keeps the full suppLength; both branches get the
                // same values whatever their own sizes.
                m_run1_Offset = suppLength - OffsetRadius;
                m_run2_Offset = suppLength - OffsetRadius;
                m_run1_Length = suppLength;
                m_run2_Length = suppLength;

                double dDiameter = lengthRadius * 2.0;
                // dDiameter is sqrt(2)/2, so the crotch length is 0.20711W + 0.7071W, about 0.9142
                // times the main width; for width 10 it is 9.142.
                m_crotch_Length = OffsetRadius + (m_main_Width  * 0.5 / dDiameter);
            }
            else
            {   // Long Wye

                // Both branches leave at 90 degrees. Run2 is shifted by half the width difference,
                // so for run1 width 8 and run2 width 6 its length and its offset are each 1 larger
                // than run1's.
                m_run1_Angle = 90.0;
                m_run2_Angle = 90.0;
                m_run1_Length = 0.5 * m_run1_Width + HvacUtil.ConvertValue(6.0);
                m_run2_Length = m_run1_Length + (m_run1_Width - m_run2_Width) * 0.5;
                // Run1's offset clears half the main width plus the converted 6.0; for main width
                // 10 that is 5 plus the converted value. The crotch length then equals run1's
                // width, independent of the main size.
                m_run1_Offset = 0.5 * m_main_Width + HvacUtil.ConvertValue(6.0);
                m_run2_Offset = m_run1_Offset + (m_run1_Width - m_run2_Width) * 0.5;
                m_crotch_Length = m_run1_Width;
            }
        }

        /// <summary>
        /// Sets every layout value directly, as an alternative to Set_Lindab_Wye; angles are given
        /// in degrees because Calculate_Points converts them with PI/180.
        /// </summary>
        public void Set_Wye_Properties(double dA1, double dL1, double dO1, double dA2, double dL2, double dO2, double dCL)
        {
            m_run1_Angle = dA1;
            m_run1_Length = dL1;
            m_run1_Offset = dO1;
            m_run2_Angle = dA2;
            m_run2_Length = dL2;
            m_run2_Offset = dO2;
            m_crotch_Length = dCL;
        }

        /// <summary>
        /// Fills indices 0 to 20 of ptFORYCPts in place, so the array must already hold at least 21
        /// entries. iCase 1 places each branch section along X at a fixed Y, and any other value
        /// tilts it by the branch angle. dInsulation widens every section and moves the crotch
        /// point forward.
        /// </summary>
        public void Calculate_Points(ref DPoint3d[] ptFORYCPts, int iCase, double dInsulation)
        {
            // Main Outer points
            double dZ = (m_main_Width * 0.5) + dInsulation;
            // Half the flat segment of the main section. Insulation is added to the outer extent
            // and to the height but not here: for width 10, height 6 and insulation 1, the flat
            // ends sit at Y = ±2, the rounded extremes at Y = ±6 and the top and bottom at Z = ±4.
            double dHalfDiff = (m_main_Width - m_main_Height) * 0.5;
            double dH = (m_main_Height * 0.5) + dInsulation;

            // Main section at X = 0: points 0 and 5 are the rounded extremes at +Y and -Y, 1 and 2
            // are the top and bottom ends of the +Y flat segment, and 3 and 4 are those of the -Y
            // flat segment.
            ptFORYCPts[0] = DPoint3d.FromXYZ(0.0, dZ, 0.0); //  Main Outer
            ptFORYCPts[1] = DPoint3d.FromXYZ(0.0, dHalfDiff, dH); //  Main Inner 
            ptFORYCPts[2] = DPoint3d.FromXYZ(0.0, dHalfDiff, -dH);
            ptFORYCPts[3] = DPoint3d.FromXYZ(0.0, -dHalfDiff, dH);
            ptFORYCPts[4] = DPoint3d.FromXYZ(0.0, -dHalfDiff, -dH);
            ptFORYCPts[5] = DPoint3d.FromXYZ(0.0, -dZ, 0.0);

            double run1_Length, run2_Length;
            double run1_Offset, run2_Offset;
            double hold_crotch_length;
            // The branch angles are ignored here. The result matches the tilted layout at 90
            // degrees, where cos(0) = 1 and sin(0) = 0.
            if (iCase == 1)     // Straight Wye
            {
                run1_Length = m_run1_Length;
                run2_Length = m_run2_Length;
                run1_Offset = m_run1_Offset;
                run2_Offset = m_run2_Offset;
                hold_crotch_length = m_crotch_Length;

                // Run2's section lies in the plane Y = -run2_Offset, centred at X = run2_Length.
                // Points 6 and 11 are its low-X and high-X extremes; 7/8 and 9/10 are the
                // top/bottom ends of its flat segment on the low-X and high-X sides.
                dZ = run2_Length - (m_run2_Width * 0.5) - dInsulation;
                double run2Offset_Neg = -run2_Offset;
                ptFORYCPts[6] = DPoint3d.FromXYZ(dZ, run2Offset_Neg, 0.0); //  Main Outer
                dZ = run2_Length + (m_run2_Width * 0.5) + dInsulation;
                ptFORYCPts[11] = DPoint3d.FromXYZ(dZ, run2Offset_Neg, 0.0); //  Main Outer
                dH = (m_run2_Height * 0.5) + dInsulation;
                // The flat ends sit half the flat length either side of the branch centre, with no
                // insulation added, while their Z includes insulation; for width 8 and height 6
                // they are at run2_Length ∓ 1.
                dZ = run2_Length - (m_run2_Width - m_run2_Height) * 0.5;
                ptFORYCPts[7] = DPoint3d.FromXYZ(dZ, run2Offset_Neg, dH); //  Main Inner 
                ptFORYCPts[8] = DPoint3d.FromXYZ(dZ, run2Offset_Neg, -dH);
                dZ = run2_Length + (m_run2_Width - m_run2_Height) * 0.5;
                ptFORYCPts[9] = DPoint3d.FromXYZ(dZ, run2Offset_Neg, dH);
                ptFORYCPts[10] = DPoint3d.FromXYZ(dZ, run2Offset_Neg, -dH);

                dZ = run1_Length - (m_run1_Width * 0.5) - dInsulation;
                // Run1 mirrors run2 at Y = +run1_Offset with its indices in the other order: 18 is
                // the low-X extreme, 13 the high-X extreme, 16/17 the low-X flat ends and 14/15
                // the high-X flat ends.
                double run1Offset_Neg = run1_Offset;
                ptFORYCPts[18] = DPoint3d.FromXYZ(dZ, run1Offset_Neg, 0.0); //  Main Outer
                dZ = run1_Length + (m_run1_Width * 0.5) + dInsulation;
                ptFORYCPts[13] = DPoint3d.FromXYZ(dZ, run1Offset_Neg, 0.0); //  Main Outer
                dH = (m_run1_Height * 0.5) + dInsulation;
                dZ = run1_Length - (m_run1_Width - m_run1_Height) * 0.5;
                ptFORYCPts[16] = DPoint3d.FromXYZ(dZ, run1Offset_Neg, dH); //  Main Inner 
                ptFORYCPts[17] = DPoint3d.FromXYZ(dZ, run1Offset_Neg, -dH);
                dZ = run1_Length + (m_run1_Width - m_run1_Height) * 0.5;
                ptFORYCPts[14] = DPoint3d.FromXYZ(dZ, run1Offset_Neg, dH);
                ptFORYCPts[15] = DPoint3d.FromXYZ(dZ, run1Offset_Neg, -dH);

                // Factor applied to the insulation at the crotch. Without insulation it is
                // multiplied by 0, so this start value only matters when insulation is present and
                // the test below does not replace it.
                double tanValue = Math.Sqrt(2.0) * 0.5;
                if (dInsulation > 0.0)
                {
                    // dy1 and dy2 measure along X from the crotch length to each branch centre
                    // plus half that branch's height.
                    double dy1 = run1_Length + (m_run1_Height * 0.5) - hold_crotch_length;
                    double dy2 = run2_Length + (m_run2_Height * 0.5) - hold_crotch_length;
                    // Both measures must be more than 0.1 from zero; otherwise the factor is 1.0
                    // and point 12 moves forward by exactly the insulation.
                    if (Math.Abs(dy1) > 0.1 && Math.Abs(dy2) > 0.1)
                    {
                        // The branch with the smaller |dy| sets the angle, and the factor is
                        // 1/sin(atan2(offset, dy)). For offset 10 and dy 10 the angle is 45
                        // degrees and the factor is 1.4142, so insulation 1 moves point 12 forward
                        // by 1.4142.
                        if (Math.Abs(dy1) > Math.Abs(dy2))
                        {
                            double dyAngle = run2_Offset;
                            double dAngle = Math.Atan2(dyAngle, dy2);
                            tanValue = 1.0 / Math.Sin(dAngle);
                        }
                        else
                        {
                            double dyAngle = run1_Offset;
                            double dAngle = Math.Atan2(dyAngle, dy1);
                            tanValue = 1.0 / Math.Sin(dAngle);
                        }
                    }
                    else
                        tanValue = 1.0;
                }

                // Point 12 is the crotch tip on the main axis, moved along X by the scaled
                // insulation.
                dZ = hold_crotch_length + (dInsulation * tanValue);
                ptFORYCPts[12] = DPoint3d.FromXYZ(dZ, 0.0, 0.0);

                // Points 19 and 20 are the crotch top and bottom at the main height, a quarter of
                // run1's width behind the crotch length; for crotch 8 and run1 width 8 they sit at
                // X = 6.
                dZ = hold_crotch_length - (m_run1_Width * 0.25);
                dH = (m_main_Height * 0.5) + dInsulation;
                ptFORYCPts[19] = DPoint3d.FromXYZ(dZ, 0.0, dH);
                ptFORYCPts[20] = DPoint3d.FromXYZ(dZ, 0.0, -dH);
            }
            else
            {
                // Pseudo Coordinated Plane
                run1_Length = m_run1_Length;
                run2_Length = m_run2_Length;
                run1_Offset = m_run1_Offset;
                run2_Offset = m_run2_Offset;
                hold_crotch_length = m_crotch_Length;

                // These are the cosine and sine of 90 minus each angle, in radians. At 45 degrees
                // both are 0.7071; at 90 degrees the cosine is 1 and the sine 0, which gives the
                // straight layout's branch points.
                double cosVal = Math.Cos((90.0 - m_run1_Angle) * Math.PI / 180.0);
                double sinVal = Math.Sin((90.0 - m_run1_Angle) * Math.PI / 180.0);
                double angle2Val = Math.Cos((90.0 - m_run2_Angle) * Math.PI / 180.0);
                double angle2SinVal = Math.Sin((90.0 - m_run2_Angle) * Math.PI / 180.0);

                // Each run2 point moves away from the branch centre along (angle2Val,
                // angle2SinVal), either by half the width plus insulation or by half the flat
                // length. For width 8, no insulation and 45 degrees, point 6 is 2.83 lower in X
                // and 2.83 further toward -Y than the centre.
                dZ = run2_Length - ((m_run2_Width * 0.5) + dInsulation) * angle2Val;
                double dyZ = -run2_Offset - ((m_run2_Width * 0.5) + dInsulation) * angle2SinVal;
                ptFORYCPts[6] = DPoint3d.FromXYZ(dZ, dyZ, 0.0); //  Main Outer
                dZ = run2_Length + ((m_run2_Width * 0.5) + dInsulation) * angle2Val;
                dyZ = -run2_Offset + ((m_run2_Width * 0.5) + dInsulation) * angle2SinVal;
                ptFORYCPts[11] = DPoint3d.FromXYZ(dZ, dyZ, 0.0); //  Main Outer
                dH = (m_run2_Height * 0.5) + dInsulation;
                dZ = run2_Length - ((m_run2_Width - m_run2_Height) * 0.5) * angle2Val;
                dyZ = -run2_Offset - ((m_run2_Width - m_run2_Height) * 0.5) * angle2SinVal;
                ptFORYCPts[7] = DPoint3d.FromXYZ(dZ, dyZ, dH); //  Main Inner 
                ptFORYCPts[8] = DPoint3d.FromXYZ(dZ, dyZ, -dH);
                dZ = run2_Length + ((m_run2_Width - m_run2_Height) * 0.5) * angle2Val;
                dyZ = -run2_Offset + ((m_run2_Width - m_run2_Height) * 0.5) * angle2SinVal;
                ptFORYCPts[9] = DPoint3d.FromXYZ(dZ, dyZ, dH);
                ptFORYCPts[10] = DPoint3d.FromXYZ(dZ, dyZ, -dH);

                // Run1 uses the same offsets with the Y sign flipped, so its section tilts the
                // mirror way on the +Y side.
                dZ = run1_Length - ((m_run1_Width * 0.5) + dInsulation) * cosVal;
                dyZ = run1_Offset + ((m_run1_Width * 0.5) + dInsulation) * sinVal;
                ptFORYCPts[18] = DPoint3d.FromXYZ(dZ, dyZ, 0.0); //  Main Outer
                dZ = run1_Length + ((m_run1_Width * 0.5) + dInsulation) * cosVal;
                dyZ = run1_Offset - ((m_run1_Width * 0.5) + dInsulation) * sinVal;
                ptFORYCPts[13] = DPoint3d.FromXYZ(dZ, dyZ, 0.0); //  Main Outer
                dH = (m_run1_Height * 0.5) + dInsulation;
                dZ = run1_Length - ((m_run1_Width - m_run1_Height) * 0.5) * cosVal;
                dyZ = run1_Offset + ((m_run1_Width - m_run1_Height) * 0.5) * sinVal;
                ptFORYCPts[16] = DPoint3d.FromXYZ(dZ, dyZ, dH); //  Main Inner 
                ptFORYCPts[17] = DPoint3d.FromXYZ(dZ, dyZ, -dH);
                dZ = run1_Length + ((m_run1_Width - m_run1_Height) * 0.5) * cosVal;
                dyZ = run1_Offset - ((m_run1_Width - m_run1_Height) * 0.5) * sinVal;
                ptFORYCPts[14] = DPoint3d.FromXYZ(dZ, dyZ, dH);
                ptFORYCPts[15] = DPoint3d.FromXYZ(dZ, dyZ, -dH);

                // The crotch factor and point 12 follow the same rules as in the straight layout.
                double tanValue = Math.Sqrt(2.0) * 0.5;
                if (dInsulation > 0.0)
                {
                    double dy1 = run1_Length + (m_run1_Height * 0.5) - hold_crotch_length;
                    double dy2 = run2_Length + (m_run2_Height * 0.5) - hold_crotch_length;
                    if (Math.Abs(dy1) > 0.1 && Math.Abs(dy2) > 0.1)
                    {
                        if (Math.Abs(dy1) > Math.Abs(dy2))
                        {
                            double dyAngle = run2_Offset;
                            double dAngle = Math.Atan2(dyAngle, dy2);
                            tanValue = 1.0 / Math.Sin(dAngle);
                        }
                        else
                        {
                            double dyAngle = run1_Offset;
                            double dAngle = Math.Atan2(dyAngle, dy1);
                            tanValue = 1.0 / Math.Sin(dAngle);
                        }
                    }
                    else
                        tanValue = 1.0;
                }
                dZ = hold_crotch_length + (dInsulation * tanValue);
                ptFORYCPts[12] = DPoint3d.FromXYZ(dZ, 0.0, 0.0);

                // In this layout, points 19 and 20 depend only on the main section, not on the
                // crotch length or the run widths. For main width 10 and height 6, x is 2.0711 and
                // the flat term is 2 / 0.7071 = 2.828, so both sit at X = 4.899.
                double x = 0.20711 * m_main_Width;
                double ymid = Math.Cos(45.0 * Math.PI / 180.0);
                dZ = x + (m_main_Width - m_main_Height) * 0.5 / ymid;
                dH = (m_main_Height * 0.5) + dInsulation;
                ptFORYCPts[19] = DPoint3d.FromXYZ(dZ, 0.0, dH);
                ptFORYCPts[20] = DPoint3d.FromXYZ(dZ, 0.0, -dH);
            }
        }

        /// <summary>
        /// Builds the wye body from the points of Calculate_Points, so bodyPnts must hold indices 0
        /// to 20. Flat top and bottom faces go into the returned list as separate shape elements;
        /// the curved sides are lofted into one gathered element that is added last.
        /// </summary>
        public List<ElementHolder> Create_Oval_Wye_Body(ref DPoint3d[] bodyPnts)
        {
            List<ElementHolder> retList = new List<ElementHolder>();
            // A fresh BMApplication for each call is kept in _app and creates every element below.
            _app = new BMApplication();
            BMGatheredElement gatherElm = _app.CreateGatheredElement();
            gatherElm.isHVAC = true;

            ElementHolder[] startArcs = new ElementHolder[3];
            ElementHolder[] endArcs = new ElementHolder[3];
            ElementHolder elemTemp;

            gatherElm.Cursor.Initialize();

            // add the lines
            double dDiffMain = Math.Abs(bodyPnts[1].Z - bodyPnts[2].Z - (bodyPnts[16].Z - bodyPnts[17].Z));
            // dDiffMain compares the main height (Z1 - Z2) with run1's height (Z16 - Z17), and
            // dDiffRay1 compares the main height (Z3 - Z4) with run2's (Z7 - Z8). Insulation
            // appears on both sides and cancels, so below 0.01 a branch shares the main's top and
            // bottom levels.
            double dDiffRay1 = Math.Abs(bodyPnts[3].Z - bodyPnts[4].Z - (bodyPnts[7].Z - bodyPnts[8].Z));
            // dDiffRun1 is run1's width minus height times (cos + sin) of 90 minus its angle, or
            // just width minus height in the straight layout. Above 0.01 run1 has a flat segment
            // and points 14/16 and 15/17 are distinct; otherwise they coincide.
            double dDiffRun1 = Math.Abs(bodyPnts[14].X - bodyPnts[16].X + (bodyPnts[16].Y - bodyPnts[14].Y));
            // The same test for run2, using its flat ends 9 and 7.
            double dDiffRun2 = Math.Abs(bodyPnts[9].X - bodyPnts[7].X + (bodyPnts[9].Y - bodyPnts[7].Y));
            // There are three cases: both branches match the main height, exactly one does, or
            // neither does. A matching branch is merged into the main's top and bottom polygons,
            // while a non-matching one gets its own faces meeting the main at crotch points 19 and
            // 20.
            if (dDiffMain < 0.01 && dDiffRay1 < 0.01)
            {
                // When both branches have flat segments, closed 8-point outlines pass through
                // every flat end and the crotch point.
                if (dDiffRun1 > 0.01 && dDiffRun2 > 0.01)
                {
                    // The top outline runs from main flat end 1 to 3, through run2's flat ends 7
                    // and 9, the crotch top 19, run1's flat ends 14 and 16, and back to 1 to
                    // close.
                    DPoint3d[] rayLineR1 = new DPoint3d[8];
                    rayLineR1[0] = bodyPnts[1];
                    rayLineR1[1] = bodyPnts[3];
                    rayLineR1[2] = bodyPnts[7];
                    rayLineR1[3] = bodyPnts[9];
                    rayLineR1[4] = bodyPnts[19];
                    rayLineR1[5] = bodyPnts[14];
                    rayLineR1[6] = bodyPnts[16];
                    rayLineR1[7] = bodyPnts[1];
                    elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                    retList.Add(elemTemp);
                    // The same array is overwritten for the bottom once the top shape exists; it
                    // traces the matching lower points in reverse order.
                    rayLineR1[0] = bodyPnts[2];
                    rayLineR1[1] = bodyPnts[17];
                    rayLineR1[2] = bodyPnts[15];
                    rayLineR1[3] = bodyPnts[20];
                    rayLineR1[4] = bodyPnts[10];
                    rayLineR1[5] = bodyPnts[8];
                    rayLineR1[6] = bodyPnts[4];
                    rayLineR1[7] = bodyPnts[2];
                    elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                    retList.Add(elemTemp);
                }
                else if (dDiffRun1 > 0.01 || dDiffRun2 > 0.01)
                {
                    // Top Section
                    DPoint3d[] rayLineR1 = new DPoint3d[7];
                    rayLineR1[0] = bodyPnts[1];
                    rayLineR1[1] = bodyPnts[3];
                    rayLineR1[2] = bodyPnts[7];
                    // Exactly one branch has a flat segment, and the round branch's coincident
                    // ends are listed once. With run2 flat, the top skips 16, which equals 14;
                    // otherwise it skips 9, which equals 7.
                    if (dDiffRun2 > 0.01)
                    {
                        rayLineR1[3] = bodyPnts[9];
                        rayLineR1[4] = bodyPnts[19];
                        rayLineR1[5] = bodyPnts[14];
                        rayLineR1[6] = bodyPnts[1];
                    }
                    else
                    {
                        rayLineR1[3] = bodyPnts[19];
                        rayLineR1[4] = bodyPnts[14];
                        rayLineR1[5] = bodyPnts[16];
                        rayLineR1[6] = bodyPnts[1];
                    }
                    elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                    retList.Add(elemTemp);
                    // Bottom Section
                    rayLineR1[0] = bodyPnts[2];
                    rayLineR1[1] = bodyPnts[17];
                    // The bottom follows the same rule: with run1 flat it keeps 15 and skips 8;
                    // otherwise it keeps 8 and skips 15.
                    if (dDiffRun1 > 0.01)
                    {
                        rayLineR1[2] = bodyPnts[15];
                        rayLineR1[3] = bodyPnts[20];
                        rayLineR1[4] = bodyPnts[10];
                        rayLineR1[5] = bodyPnts[4];
                        rayLineR1[6] = bodyPnts[2];
                    }
                    else
                    {
                        rayLineR1[2] = bodyPnts[20];
                        rayLineR1[3] = bodyPnts[10];
                        rayLineR1[4] = bodyPnts[8];
                        rayLineR1[5] = bodyPnts[4];
                        rayLineR1[6] = bodyPnts[2];
                    }
                    elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                    retList.Add(elemTemp);
                }
                else
                {
                    // When both branches are round, each side needs only one flat end per branch,
                    // giving six points including the closing repeat.
                    DPoint3d[] rayLineR1 = new DPoint3d[6];

                    // The top
                    rayLineR1[0] = bodyPnts[1];
                    rayLineR1[1] = bodyPnts[3];
                    rayLineR1[2] = bodyPnts[7];
                    rayLineR1[3] = bodyPnts[19];
                    rayLineR1[4] = bodyPnts[16];
                    rayLineR1[5] = bodyPnts[1];
                    elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                    retList.Add(elemTemp);

                    // The bottom
                    rayLineR1[0] = bodyPnts[2];
                    rayLineR1[1] = bodyPnts[17];
                    rayLineR1[2] = bodyPnts[20];
                    rayLineR1[3] = bodyPnts[8];
                    rayLineR1[4] = bodyPnts[4];
                    rayLineR1[5] = bodyPnts[2];
                    elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                    retList.Add(elemTemp);
                }
            }
            else if (dDiffMain < 0.01 || dDiffRay1 < 0.01)
            {
                // Only run1 matches the main height, so run1 shares the main's polygons through
                // points 1/3 and 2/4. Run2 gets separate faces from 3/4 through its own ends to
                // the crotch points.
                if (dDiffMain < 0.01)
                {
                    if (dDiffRun1 > 0.01)
                    {
                        DPoint3d[] rayLineR1 = new DPoint3d[6];

                        // The top
                        rayLineR1[0] = bodyPnts[1];
                        rayLineR1[1] = bodyPnts[3];
                        rayLineR1[2] = bodyPnts[19];
                        rayLineR1[3] = bodyPnts[14];
                        rayLineR1[4] = bodyPnts[16];
                        rayLineR1[5] = bodyPnts[1];
                        elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                        retList.Add(elemTemp);

                        // The bottom
                        rayLineR1[0] = bodyPnts[2];
                        rayLineR1[1] = bodyPnts[17];
                        rayLineR1[2] = bodyPnts[15];
                        rayLineR1[3] = bodyPnts[20];
                        rayLineR1[4] = bodyPnts[4];
                        rayLineR1[5] = bodyPnts[2];
                        elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                        retList.Add(elemTemp);
                    }
                    else
                    {
                        // For a round run1, 14 stands in for the coincident 16 and 15 for 17.
                        DPoint3d[] rayLineR1 = new DPoint3d[5];

                        // The top
                        rayLineR1[0] = bodyPnts[1];
                        rayLineR1[1] = bodyPnts[3];
                        rayLineR1[2] = bodyPnts[19];
                        rayLineR1[3] = bodyPnts[14];
                        rayLineR1[4] = bodyPnts[1];
                        elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                        retList.Add(elemTemp);

                        // The bottom
                        rayLineR1[0] = bodyPnts[2];
                        rayLineR1[1] = bodyPnts[15];
                        rayLineR1[2] = bodyPnts[20];
                        rayLineR1[3] = bodyPnts[4];
                        rayLineR1[4] = bodyPnts[2];
                        elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                        retList.Add(elemTemp);
                    }

                    // Run2's separate faces use both 7 and 9 (or 8 and 10) when it has a flat
                    // segment, and 7 or 8 alone when it is round.
                    if (dDiffRun2 > 0.01)
                    {
                        DPoint3d[] rayLineR1 = new DPoint3d[5];

                        // The top
                        rayLineR1[0] = bodyPnts[3];
                        rayLineR1[1] = bodyPnts[7];
                        rayLineR1[2] = bodyPnts[9];
                        rayLineR1[3] = bodyPnts[19];
                        rayLineR1[4] = bodyPnts[3];
                        elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                        retList.Add(elemTemp);

                        // The bottom
                        rayLineR1[0] = bodyPnts[4];
                        rayLineR1[1] = bodyPnts[20];
                        rayLineR1[2] = bodyPnts[10];
                        rayLineR1[3] = bodyPnts[8];
                        rayLineR1[4] = bodyPnts[4];
                        elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                        retList.Add(elemTemp);
                    }
                    else
                    {
                        DPoint3d[] rayLineR1 = new DPoint3d[4];

                        // The top
                        rayLineR1[0] = bodyPnts[3];
                        rayLineR1[1] = bodyPnts[7];
                        rayLineR1[2] = bodyPnts[19];
                        rayLineR1[3] = bodyPnts[3];
                        elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                        retList.Add(elemTemp);

                        // The bottom
                        rayLineR1[0] = bodyPnts[4];
                        rayLineR1[1] = bodyPnts[20];
                        rayLineR1[2] = bodyPnts[8];
                        rayLineR1[3] = bodyPnts[4];
                        elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                        retList.Add(elemTemp);
                    }
                }
                else
                {
                    // Only run2 matches the main height, so run1 gets its own faces from 1/2
                    // through the crotch points, and run2 is merged into the main's polygons.
                    if (dDiffRun1 > 0.01)
                    {
                        DPoint3d[] rayLineR1 = new DPoint3d[5];

                        // The top
                        rayLineR1[0] = bodyPnts[1];
                        rayLineR1[1] = bodyPnts[19];
                        rayLineR1[2] = bodyPnts[14];
                        rayLineR1[3] = bodyPnts[16];
                        rayLineR1[4] = bodyPnts[1];
                        elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                        retList.Add(elemTemp);

                        // The bottom
                        rayLineR1[0] = bodyPnts[2];
                        rayLineR1[1] = bodyPnts[20];
                        rayLineR1[2] = bodyPnts[15];
                        rayLineR1[3] = bodyPnts[17];
                        rayLineR1[4] = bodyPnts[2];
                        elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                        retList.Add(elemTemp);
                    }
                    else
                    {
                        DPoint3d[] rayLineR1 = new DPoint3d[4];

                        // The top
                        rayLineR1[0] = bodyPnts[1];
                        rayLineR1[1] = bodyPnts[19];
                        rayLineR1[2] = bodyPnts[14];
                        rayLineR1[3] = bodyPnts[1];
                        elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                        retList.Add(elemTemp);

                        // The bottom
                        rayLineR1[0] = bodyPnts[2];
                        rayLineR1[1] = bodyPnts[20];
                        rayLineR1[2] = bodyPnts[15];
                        rayLineR1[3] = bodyPnts[2];
                        elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                        retList.Add(elemTemp);
                    }

                    // Merged run2 faces run from main point 1 (or 2) over 3/4 and run2's flat ends
                    // to the crotch point.
                    if (dDiffRun2 > 0.01)
                    {
                        DPoint3d[] rayLineR1 = new DPoint3d[6];

                        // The top
                        rayLineR1[0] = bodyPnts[1];
                        rayLineR1[1] = bodyPnts[3];
                        rayLineR1[2] = bodyPnts[7];
                        rayLineR1[3] = bodyPnts[9];
                        rayLineR1[4] = bodyPnts[19];
                        rayLineR1[5] = bodyPnts[1];
                        elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                        retList.Add(elemTemp);

                        // The bottom
                        rayLineR1[0] = bodyPnts[2];
                        rayLineR1[1] = bodyPnts[20];
                        rayLineR1[2] = bodyPnts[10];
                        rayLineR1[3] = bodyPnts[8];
                        rayLineR1[4] = bodyPnts[4];
                        rayLineR1[5] = bodyPnts[2];
                        elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                        retList.Add(elemTemp);
                    }
                    else
                    {
                        DPoint3d[] rayLineR1 = new DPoint3d[5];

                        // The top
                        rayLineR1[0] = bodyPnts[1];
                        rayLineR1[1] = bodyPnts[3];
                        rayLineR1[2] = bodyPnts[7];
                        rayLineR1[3] = bodyPnts[19];
                        rayLineR1[4] = bodyPnts[1];
                        elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                        retList.Add(elemTemp);

                        // The bottom
                        rayLineR1[0] = bodyPnts[2];
                        rayLineR1[1] = bodyPnts[20];
                        rayLineR1[2] = bodyPnts[8];
                        rayLineR1[3] = bodyPnts[4];
                        rayLineR1[4] = bodyPnts[2];
                        elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                        retList.Add(elemTemp);
                    }
                }
            }
            else
            {
                //          Split
                DPoint3d[] rayLineR1 = new DPoint3d[4];

                // The top
                rayLineR1[0] = bodyPnts[1];
                // Neither height matches, so the main section's own faces are the triangles 1, 3,
                // 19 and 2, 20, 4, and each branch is joined to them by separate faces.
                rayLineR1[1] = bodyPnts[3];
                rayLineR1[2] = bodyPnts[19];
                rayLineR1[3] = bodyPnts[1];
                elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                retList.Add(elemTemp);

                // The bottom
                rayLineR1[0] = bodyPnts[2];
                rayLineR1[1] = bodyPnts[20];
                rayLineR1[2] = bodyPnts[4];
                rayLineR1[3] = bodyPnts[2];
                elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                retList.Add(elemTemp);
                // rayLineR1 is reallocated because the branch faces need a different point count
                // than the 4-point main faces.
                if (dDiffRun1 > 0.01)
                {
                    rayLineR1 = new DPoint3d[5];

                    // The top
                    rayLineR1[0] = bodyPnts[1];
                    rayLineR1[1] = bodyPnts[19];
                    rayLineR1[2] = bodyPnts[14];
                    rayLineR1[3] = bodyPnts[16];
                    rayLineR1[4] = bodyPnts[1];
                    elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                    retList.Add(elemTemp);

                    // The bottom
                    rayLineR1[0] = bodyPnts[2];
                    rayLineR1[1] = bodyPnts[17];
                    rayLineR1[2] = bodyPnts[15];
                    rayLineR1[3] = bodyPnts[20];
                    rayLineR1[4] = bodyPnts[2];
                    elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                    retList.Add(elemTemp);
                }
                else
                {
                    rayLineR1 = new DPoint3d[4];

                    // The top
                    rayLineR1[0] = bodyPnts[1];
                    rayLineR1[1] = bodyPnts[19];
                    rayLineR1[2] = bodyPnts[16];
                    rayLineR1[3] = bodyPnts[1];
                    elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                    retList.Add(elemTemp);

                    // The bottom
                    rayLineR1[0] = bodyPnts[2];
                    rayLineR1[1] = bodyPnts[17];
                    rayLineR1[2] = bodyPnts[20];
                    rayLineR1[3] = bodyPnts[2];
                    elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                    retList.Add(elemTemp);
                }

                // Run2's faces here are the same as in the case where only run1 matches the main
                // height.
                if (dDiffRun2 > 0.01)
                {
                    rayLineR1 = new DPoint3d[5];

                    // The top
                    rayLineR1[0] = bodyPnts[3];
                    rayLineR1[1] = bodyPnts[7];
                    rayLineR1[2] = bodyPnts[9];
                    rayLineR1[3] = bodyPnts[19];
                    rayLineR1[4] = bodyPnts[3];
                    elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                    retList.Add(elemTemp);

                    // The bottom
                    rayLineR1[0] = bodyPnts[4];
                    rayLineR1[1] = bodyPnts[20];
                    rayLineR1[2] = bodyPnts[10];
                    rayLineR1[3] = bodyPnts[8];
                    rayLineR1[4] = bodyPnts[4];
                    elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                    retList.Add(elemTemp);
                }
                else
                {
                    rayLineR1 = new DPoint3d[4];

                    // The top
                    rayLineR1[0] = bodyPnts[3];
                    rayLineR1[1] = bodyPnts[7];
                    rayLineR1[2] = bodyPnts[19];
                    rayLineR1[3] = bodyPnts[3];
                    elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                    retList.Add(elemTemp);

                    // The bottom
                    rayLineR1[0] = bodyPnts[4];
                    rayLineR1[1] = bodyPnts[20];
                    rayLineR1[2] = bodyPnts[8];
                    rayLineR1[3] = bodyPnts[4];
                    elemTemp = _app.CreateShapeElement(rayLineR1, -1);
                    retList.Add(elemTemp);
                }
            }

#region Circular with Tangencies   
            // First Plane (Main circle with both Ray Circles
            startArcs[0] = _app.CreateArcElementByPoints(bodyPnts[1], bodyPnts[0], bodyPnts[2]);
            // The first loft joins the main's +Y rounded side (arc through 1, 0, 2) to run1's
            // low-X rounded side (arc through 16, 18, 17).
            endArcs[0] = _app.CreateArcElementByPoints(bodyPnts[16], bodyPnts[18], bodyPnts[17]);
            gatherElm.AddLoftingSurface(startArcs[0], endArcs[0], BMdGraphicsType.SurfaceOnly);

            // Main Circle to Run1
            double dX = bodyPnts[12].X - bodyPnts[19].X;
            // dX is how far crotch tip 12 lies ahead of crotch top 19 along X, and dY is half the
            // main height including insulation.
            double dY = (bodyPnts[19].Z - bodyPnts[20].Z) * 0.5;
            // A three-point arc through 20, 12, 19 is used only when dX and dY agree within 0.01,
            // that is, when 12 is as far from (X19, 0, 0) as 19 and 20 are. Otherwise the arc is
            // built from that centre with dX and dY as separate values. In the straight layout
            // with crotch 8, run1 width 8, main height 6 and no insulation, dX is 2 and dY is 3,
            // so this path runs.
            if (Math.Abs(dX - dY) > 0.01)
            {
                DMatrix3d rotMatrix = new DMatrix3d();
                DVector3d xVector = DVector3d.FromXYZ(1.0, 0.0, 0.0);

                DVector3d yVector = DVector3d.FromXYZ(0.0, 0.0, -1.0);
                DVector3d zVector = DVector3d.FromXYZ(0.0, 1.0, 0.0);

                // The rows (1,0,0), (0,0,-1) and (0,1,0) form the orientation that
                // CreateArcElement receives together with the angles -PI/2 and PI.
                rotMatrix.InitRows(ref xVector, ref yVector, ref zVector);

                // The arc centre is crotch top 19 moved to Z = 0.
                DPoint3d holdPnt = bodyPnts[19];
                holdPnt.Z = 0.0;

                startArcs[1] = _app.CreateArcElement(holdPnt, dX, dY, rotMatrix, -(Math.PI * 0.5), Math.PI);
            }
            else
                startArcs[1] = _app.CreateArcElementByPoints(bodyPnts[20], bodyPnts[12], bodyPnts[19]);
            // The second loft runs from the crotch profile to run1's high-X rounded side through
            // 15, 13, 14.
            endArcs[1] = _app.CreateArcElementByPoints(bodyPnts[15], bodyPnts[13], bodyPnts[14]);
            gatherElm.AddLoftingSurface(startArcs[1], endArcs[1], BMdGraphicsType.SurfaceOnly);

            //Second Plane (Split circle with both Ray Circles)
            startArcs[0] = _app.CreateArcElementByPoints(bodyPnts[3], bodyPnts[5], bodyPnts[4]);
            // The third loft repeats the first for the -Y side, from the main arc through 3, 5, 4
            // to run2's low-X arc through 7, 6, 8.
            endArcs[0] = _app.CreateArcElementByPoints(bodyPnts[7], bodyPnts[6], bodyPnts[8]);
            gatherElm.AddLoftingSurface(startArcs[0], endArcs[0], BMdGraphicsType.SurfaceOnly);

            // Main Circle to Run2
            if (Math.Abs(dX - dY) > 0.01)
            {
                // The crotch profile is built again with the same dX and dY test instead of
                // reusing startArcs[1] from the run1 loft.
                DMatrix3d rotMatrix = new DMatrix3d();
                DVector3d xVector = DVector3d.FromXYZ(1.0, 0.0, 0.0);

                DVector3d yVector = DVector3d.FromXYZ(0.0, 0.0, -1.0);
                DVector3d zVector = DVector3d.FromXYZ(0.0, 1.0, 0.0);

                rotMatrix.InitRows(ref xVector, ref yVector, ref zVector);

                DPoint3d holdPnt = bodyPnts[19];
                holdPnt.Z = 0.0;

                startArcs[1] = _app.CreateArcElement(holdPnt, dX, dY, rotMatrix, -(Math.PI * 0.5), Math.PI);
            }
            else
                startArcs[1] = _app.CreateArcElementByPoints(bodyPnts[20], bodyPnts[12], bodyPnts[19]);
            // The fourth loft joins the crotch profile to run2's high-X arc through 10, 11, 9.
            endArcs[1] = _app.CreateArcElementByPoints(bodyPnts[10], bodyPnts[11], bodyPnts[9]);
            gatherElm.AddLoftingSurface(startArcs[1], endArcs[1], BMdGraphicsType.SurfaceOnly);

#endregion //  circular with tangencies  

            // The gathered element holding the four lofted surfaces is created and appended after
            // all flat shapes, so it is always the last item in the list.
            retList.Add(gatherElm.Create());
            return retList;
        }
    }
}
