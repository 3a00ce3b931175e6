/*
 * Holds fixed lower and upper limits for take-off sizing: lengths converted through
 * HvacUtil.ConvertValue, and plain angle bounds of 15 and 165.
 */
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    #region TakeOff
    internal static class TakeOff
    {
        #region Minimum and Maximum Values

        public static double LowestLength = HvacUtil.ConvertValue(2.5);

        public static double LowestDistance = HvacUtil.ConvertValue(2.0);

        public static double LowestDimension = HvacUtil.ConvertValue(1.0);

        public static double LowestAngle = 15.0;

        public static double MaximumAngle = 165.0;

        #endregion

    }
    #endregion

}
