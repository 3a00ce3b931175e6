using System;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// The limits of an oval tee's branch (OvalTee, OvalCross): those of the round tee, taken about the sizes of the oval
    /// on the axis the branch leaves the main by, plus the clearance a branch needs where its flat sides meet the round
    /// side of the main.
    /// </summary>
    public class HvacOvalTeeValidation : HvacRoundTeeValidation
    {
        public HvacOvalTeeValidation(double dMainHeight, double dBranchHeight, double dAngle)
            : base(dMainHeight, dBranchHeight, dAngle)
        {
        }

        /// <summary>The branch size along the main's axis.</summary>
        public double BranchHeight
        {
            set { _dBranchDia = value; }
            get { return _dBranchDia; }
        }

        /// <summary>
        /// How much further along the main the branch must sit when its flat sides meet the main's round side: the
        /// flat of the branch (the difference of its sizes) leaves the round of radius dMainHeight / 2 lower by the
        /// sagitta, which a branch at dAngle (degrees from the main's axis) carries along the main by sagitta / tan.
        /// </summary>
        public double CalculateBranchFlatToMainRoundDistance(double dMainHeight, double dBranchWidth, double dBranchHeight, double dAngle)
        {
            double dRadius = dMainHeight * 0.5;
            double dFlat = Math.Min(Math.Abs(dBranchWidth - dBranchHeight) * 0.5, dRadius);
            double dSagitta = dRadius - Math.Sqrt(dRadius * dRadius - dFlat * dFlat);
            if (dAngle >= 90 || dAngle <= 1)
            {
                return 0;
            }
            return dSagitta / Math.Tan(dAngle * Math.PI / 180);
        }
    }
}
