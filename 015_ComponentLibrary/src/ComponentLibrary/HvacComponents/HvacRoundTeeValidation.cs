/*
 * Computes geometric limits for a round tee whose branch meets the main at an angle: minimum
 * branch length, minimum and maximum branch offset along the main, minimum main length and a valid
 * taper length. Each public calculation has a full-argument form and a one-argument overload. The
 * overload takes the other dimensions from fields set by a constructor or the properties, and
 * stores its result in _dValue. For angles strictly between 1 and 90 degrees, the limits come from
 * intersecting 2D lines with _app.PathIntersect. Any other angle takes a closed-form branch that
 * treats the tee as 90°.
 */
using System;
using Bentley.Geometry;
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Holds tee dimensions and derives limits from them. It draws temporary line elements through
    /// BMApplication only to intersect them.
    /// </summary>
    public class HvacRoundTeeValidation
    {
        protected BMApplication _app = new BMApplication();
        /// <summary>
        /// The last value returned by a one-argument overload.
        /// </summary>
        protected double _dValue;
        protected double _dPipeDia;
        protected double _dBranchDia;
        /// <summary>
        /// Defaults to 90 when the parameterless constructor is used. The three-argument
        /// constructor leaves branch length, length, taper and boot at 0.
        /// </summary>
        protected double _dAngle = 90;
        protected double _dBranchLen;
        protected double _dLength;
        protected double _dTaperLen;
        protected double _dBootLen;

        public HvacRoundTeeValidation()
        {
            _dValue = 0;
        }

        public HvacRoundTeeValidation(double dPipeDia, double dBranchDia, double dAngle)
        {
            _dPipeDia = dPipeDia;
            _dBranchDia = dBranchDia;
            _dAngle = dAngle;
        }

        public HvacRoundTeeValidation(double dPipeDia, double dBranchDia, double dAngle, double dBranchLen, double dLength)
        {
            _dPipeDia = dPipeDia;
            _dBranchDia = dBranchDia;
            _dAngle = dAngle;
            _dBranchLen = dBranchLen;
            _dLength = dLength;
        }

        /// <summary>
        /// For 1 &lt; angle &lt; 90, with a = 90 − angle: (branchDia/2 + t)·tan a + (pipeDia/2 +
        /// t)/cos a. Pipe 20, branch 10, angle 45 and t 0 give 5·1 + 10/0.707 ≈ 19.14. At 90 the
        /// result is 10.
        /// </summary>
        public double CalculateBranchLengthLowLimit(double dPipeDia, double dBranchDia, double dAngle, double dThicknessExtension)
        {
            if (dAngle < 90 && dAngle > 1)
            {
                double dXTmp = Math.Cos(Angle.DegreesToRadians(90 - dAngle));
                double dYTmp = Math.Tan(Angle.DegreesToRadians(90 - dAngle));
                return ((dBranchDia * 0.5 + dThicknessExtension) * dYTmp + (dPipeDia * 0.5 + dThicknessExtension) / dXTmp);
            }
            else
            {
                return (dPipeDia * 0.5 + dThicknessExtension);
            }
        }

        public double CalculateBranchLengthLowLimit(double dThicknessExtension)
        {
            _dValue = CalculateBranchLengthLowLimit(_dPipeDia, _dBranchDia, _dAngle, dThicknessExtension);
            return _dValue;
        }

        public double CalculateBranchOffsetLowLimit(double dPipeDia, double dBranchDia, double dAngle, double dBranchLen, double dTaperLen, double dBootLen, double dOffset)
        {
            double dMinOffSet;
            if (dAngle < 90 && dAngle > 1)
            {
                double dDistance = CalculateBranchMainDistance(dPipeDia, dBranchDia, dAngle, dBranchLen, dTaperLen, dBootLen, 0);
                dMinOffSet = dDistance + dOffset;
            }
            else
            {
                // Assume 90 degree
                double dTmpVal = 0;
                // A taper takes precedence over a boot. The taper share is taper·(1 −
                // pipeDia/(2·branchLen)). Taper 4, branchLen 20 and pipe 20 give 2, so the minimum
                // offset is 5 + 2 + dOffset for branch 10. The 0.001 check keeps the division away
                // from a zero branch length.
                if (dTaperLen > 0 && dBranchLen > 0.001)
                {
                    dTmpVal = dTaperLen - dTaperLen / dBranchLen * dPipeDia * 0.5;
                }
                else if (dBootLen > 0)
                {
                    dTmpVal = dBootLen;
                }
                dMinOffSet = dBranchDia * 0.5 + dTmpVal + dOffset;
            }
            return dMinOffSet;
        }

        public double CalculateBranchOffsetLowLimit(double dOffset)
        {
            _dValue = CalculateBranchOffsetLowLimit(_dPipeDia, _dBranchDia, _dAngle, _dBranchLen, _dTaperLen, _dBootLen, dOffset);
            return _dValue;
        }

        public double CalculateBranchOffsetUpperLimit(double dPipeDia, double dBranchDia, double dAngle, double dBranchLen, double dTaperLen, double dLength, double dOffset)
        {
            double dMaxOffSet;
            if (dAngle < 90 && dAngle > 1)
            {
                double dDistance = CalculateBranchRunDistance(dPipeDia, dBranchDia, dAngle, dBranchLen, dLength, dTaperLen, 0);
                dMaxOffSet = dDistance - dOffset;
            }
            else
            {
                // Assume 90 degree
                double dTmpVal = 0;
                // Only the taper reduces the room toward the run end. The boot length is not taken
                // into account on this side.
                if (dTaperLen > 0 && dBranchLen > 0.001)
                {
                    dTmpVal = dTaperLen - dTaperLen / dBranchLen * dPipeDia * 0.5;
                }
                dMaxOffSet = dLength - dBranchDia * 0.5 - dTmpVal - dOffset;
            }
            return dMaxOffSet;
        }

        public double CalculateBranchOffsetUpperLimit(double dOffset)
        {
            _dValue = CalculateBranchOffsetUpperLimit(_dPipeDia, _dBranchDia, _dAngle, _dBranchLen, _dTaperLen, _dLength, dOffset);
            return _dValue;
        }

        public double CalculateLengthLowLimit(double dPipeDia, double dBranchDia, double dAngle, double dBranchLen, double dTaperLen, double dBootLen, double dLenExtension)
        {
            double dMinLength;
            if (dAngle < 90 && dAngle > 1)
            {
                double dDistance = CalculateBranchSectionLength(dPipeDia, dBranchDia, dAngle, dBranchLen, dTaperLen);
                dMinLength = dDistance + dLenExtension;
            }
            else
            {
                // Assume 90 degree
                double dTmpVal = 0;
                // Twice the taper share used for the offset, because both sides of the branch need
                // room. The 90° minimum length is therefore the branch diameter plus the taper on
                // both sides and the extension.
                if (dTaperLen > 0 && dBranchLen > 0.001)
                {
                    dTmpVal = dTaperLen * 2 - dTaperLen / dBranchLen * dPipeDia;
                }
                else if (dBootLen > 0)
                {
                    dTmpVal = dBootLen;
                }
                dMinLength = dBranchDia + dTmpVal + dLenExtension;
            }
            return dMinLength;
        }

        public double CalculateLengthLowLimit(double dLenExtension)
        {
            _dValue = CalculateLengthLowLimit(_dPipeDia, _dBranchDia, _dAngle, _dBranchLen, _dTaperLen, _dBootLen, dLenExtension);
            return _dValue;
        }

        /**
         * Calculate the (minimum) offset distance (branch center to main) 
         */
        private double CalculateBranchMainDistance(double dPipeDia, double dBranchDia, double dAngle, double dBranchLen, double dTaperLen, double dBootLen, double dOffset)
        {
            double dAngleValue = (90 - dAngle) * Math.PI / 180;

            // A main line twice the sum of all dimensions is long enough for any branch edge to
            // cross it.
            double dTmpLen = (dPipeDia + dBranchDia + dBranchLen + dTaperLen + dBootLen) * 2;
            double dDistance = 0;
            DPoint3d vStartPoint = DPoint3d.FromXYZ(-(dPipeDia + dBootLen), 0, -dPipeDia * 0.5);
            DPoint3d vEndPoint = DPoint3d.FromXYZ(dTmpLen, 0, -dPipeDia * 0.5);
            double dTmpX = (dBranchDia * 0.5 + dTaperLen + dBootLen) * Math.Cos(dAngleValue);
            double dTmpZ = (dBranchDia * 0.5 + dTaperLen + dBootLen) * Math.Sin(dAngleValue);
            DPoint3d branchLowStart = DPoint3d.FromXYZ(-dTmpX, 0, -dTmpZ);
            dTmpX = dBranchLen * Math.Sin(dAngleValue) - dBranchDia * 0.5 * Math.Cos(dAngleValue);
            dTmpZ = -dBranchLen * Math.Cos(dAngleValue) - dBranchDia * 0.5 * Math.Sin(dAngleValue);
            DPoint3d branchLowEnd = DPoint3d.FromXYZ(dTmpX, 0, dTmpZ);
            ElementHolder[] eh = new ElementHolder[2];
            DPoint3d interPoint = DPoint3d.FromXYZ(0, 0, 0);

            eh[0] = _app.CreateLineElement(vStartPoint, vEndPoint);
            eh[1] = _app.CreateLineElement(branchLowStart, branchLowEnd);

            if (0 == _app.PathIntersect(ref interPoint, eh[0], eh[1], 5))
            {
                dDistance = dOffset - interPoint.X;
            }
            return dDistance;
        }

        /**
         * Calculate the (maximum) offset distance (branch center to run end)
         */
        private double CalculateBranchRunDistance(double dPipeDia, double dBranchDia, double dAngle, double dBranchLen, double dPipeLen, double dTaperLen, double dOffset)
        {
            double dAngleValue = (90 - dAngle) * Math.PI / 180;

            double dTmpLen = (dPipeDia + dBranchDia + dBranchLen + dTaperLen) * 2.0;
            double dDistance = 0;
            DPoint3d vStartPoint = DPoint3d.FromXYZ(-dPipeDia, 0, -dPipeDia * 0.5);
            DPoint3d vEndPoint = DPoint3d.FromXYZ(dTmpLen, 0, -dPipeDia * 0.5);

            double dTmpX = (dBranchDia * 0.5 + dTaperLen) * Math.Cos(dAngleValue);
            double dTmpZ = (dBranchDia * 0.5 + dTaperLen) * Math.Sin(dAngleValue);
            DPoint3d branchUpStart = DPoint3d.FromXYZ(dTmpX, 0, dTmpZ);
            dTmpX = dBranchLen * Math.Sin(dAngleValue) + dBranchDia * 0.5 * Math.Cos(dAngleValue);
            dTmpZ = -dBranchLen * Math.Cos(dAngleValue) + dBranchDia * 0.5 * Math.Sin(dAngleValue);
            DPoint3d branchUpEnd = DPoint3d.FromXYZ(dTmpX, 0, dTmpZ);
            ElementHolder[] eh = new ElementHolder[2];
            DPoint3d interPoint = DPoint3d.FromXYZ(0, 0, 0);

            eh[0] = _app.CreateLineElement(vStartPoint, vEndPoint);
            eh[1] = _app.CreateLineElement(branchUpStart, branchUpEnd);

            if (0 == _app.PathIntersect(ref interPoint, eh[0], eh[1], 5))
            {
                dDistance = dPipeLen - interPoint.X - dOffset;
            }
            return dDistance;
        }

        /**
         * Calculate the (max)section length of tee component
         */
        private double CalculateBranchSectionLength(double dPipeDia, double dBranchDia, double dAngle, double dBranchLen, double dTaperLen)
        {
            double dAngleValue = (90 - dAngle) * Math.PI / 180;

            double dTmpLen = (dPipeDia + dBranchDia + dBranchLen + dTaperLen) * 2.0;
            double dDistance = dPipeDia;
            DPoint3d vStartPoint = DPoint3d.FromXYZ(-dPipeDia, 0, -dPipeDia * 0.5);
            DPoint3d vEndPoint = DPoint3d.FromXYZ(dTmpLen, 0, -dPipeDia * 0.5);
            double dTmpX = (dBranchDia * 0.5 + dTaperLen) * Math.Cos(dAngleValue);
            double dTmpZ = (dBranchDia * 0.5 + dTaperLen) * Math.Sin(dAngleValue);
            DPoint3d branchLowStart = DPoint3d.FromXYZ(-dTmpX, 0, -dTmpZ);
            DPoint3d branchUpStart = DPoint3d.FromXYZ(dTmpX, 0, dTmpZ);
            dTmpX = dBranchLen * Math.Sin(dAngleValue) - dBranchDia * 0.5 * Math.Cos(dAngleValue);
            dTmpZ = -dBranchLen * Math.Cos(dAngleValue) - dBranchDia * 0.5 * Math.Sin(dAngleValue);
            DPoint3d branchLowEnd = DPoint3d.FromXYZ(dTmpX, 0, dTmpZ);
            dTmpX = dBranchLen * Math.Sin(dAngleValue) + dBranchDia * 0.5 * Math.Cos(dAngleValue);
            dTmpZ = -dBranchLen * Math.Cos(dAngleValue) + dBranchDia * 0.5 * Math.Sin(dAngleValue);
            DPoint3d branchUpEnd = DPoint3d.FromXYZ(dTmpX, 0, dTmpZ);
            ElementHolder[] eh = new ElementHolder[3];
            DPoint3d interPoint = DPoint3d.FromXYZ(0, 0, 0);

            eh[0] = _app.CreateLineElement(vStartPoint, vEndPoint);
            eh[1] = _app.CreateLineElement(branchLowStart, branchLowEnd);
            eh[2] = _app.CreateLineElement(branchUpStart, branchUpEnd);

            if (0 == _app.PathIntersect(ref interPoint, eh[0], eh[2], 5))
            {
                dDistance = interPoint.X;
                if (0 == _app.PathIntersect(ref interPoint, eh[0], eh[1], 5))
                {
                    dDistance -= interPoint.X;
                }
            }
            return dDistance;
        }

        /**
         * Calculate the valid taper length
         */
        private double CalculateValidTaperLength(double dPipeDia, double dBranchDia, double dAngle, double dBranchLen, double dPipeLen)
        {
            double dValidTaperLength = 0;
            double dTmpLenOne = -CalculateBranchMainDistance(dPipeDia, dBranchDia, dAngle, dBranchLen, 0, 0, 0);
            double dTmpLenTwo = CalculateBranchRunDistance(dPipeDia, dBranchDia, dAngle, dBranchLen, dPipeLen, 0, 0);
            if (dTmpLenOne > dTmpLenTwo)
            {
                dValidTaperLength = dTmpLenTwo;
            }
            else
            {
                dValidTaperLength = dTmpLenOne;
            }
            return dValidTaperLength;
        }

        /// <summary>
        /// Uses the stored dimensions. It takes the room on each side of the given branch offset,
        /// measured to the main-side and run-side intersections, and returns the smaller of the
        /// two.
        /// </summary>
        public double CalculateValidTaperLength(double dBranchOffset)
        {
            double dValidTaperLength = 0;
            double dTmpLenOne = dBranchOffset - CalculateBranchMainDistance(_dPipeDia, _dBranchDia, _dAngle, _dBranchLen, 0, 0, 0);
            double dTmpLenTwo = CalculateBranchRunDistance(_dPipeDia, _dBranchDia, _dAngle, _dBranchLen, _dLength, 0, 0) - dBranchOffset;
            if (dTmpLenOne > dTmpLenTwo)
            {
                dValidTaperLength = dTmpLenTwo;
            }
            else
            {
                dValidTaperLength = dTmpLenOne;
            }
            return dValidTaperLength;
        }

        /// <summary>
        /// These properties only store values. They feed the one-argument overloads and trigger no
        /// recalculation.
        /// </summary>
        public double PipeDia
        {
            set { _dPipeDia = value; }
            get { return _dPipeDia; }
        }

        public double BranchDia
        {
            set { _dBranchDia = value; }
            get { return _dBranchDia; }
        }

        public double BranchAngle
        {
            set { _dAngle = value; }
            get { return _dAngle; }
        }

        public double BranchLength
        {
            set { _dBranchLen = value; }
            get { return _dBranchLen; }
        }

        public double TeeLength
        {
            set { _dLength = value; }
            get { return _dLength; }
        }

        public double TaperLength
        {
            set { _dTaperLen = value; }
            get { return _dTaperLen; }
        }

        public double BootLength
        {
            set { _dBootLen = value; }
            get { return _dBootLen; }
        }
    }
}
