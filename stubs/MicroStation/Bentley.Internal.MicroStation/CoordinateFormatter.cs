// Stand-in for Bentley.Internal.MicroStation.CoordinateFormatter (MicroStation host API): formats distances given in
// units of resolution as text in the model's master unit (the stand-in's master unit is the meter) and reads them back.
using System;
using System.Globalization;

namespace Bentley.Internal.MicroStation
{
    public static class CoordinateFormatter
    {
        static readonly string[] axisLabels = { "X=", "Y=", "Z=" };

        public static string CoordinateToString(double uors, ModelReference modelRef, int axis) => CoordinateToString(uors, modelRef, axis, false);

        public static string CoordinateToString(double uors, ModelReference modelRef, int axis, bool showAxisLabel)
        {
            var text = (uors / (modelRef ?? ModelReference.Active).UORsPerMeter).ToString("0.####", CultureInfo.InvariantCulture);
            return showAxisLabel && axis >= 0 && axis < 3 ? axisLabels[axis] + text : text;
        }

        /// <summary>An angle in degrees as text.</summary>
        public static string AngleToString(double degrees, object format, ModelReference modelRef) => degrees.ToString("0.####", CultureInfo.InvariantCulture);

        public static double AngleFromString(string text, ModelReference modelRef) => double.Parse((text ?? "").Trim().TrimEnd('°'), NumberStyles.Float, CultureInfo.InvariantCulture);

        public static double CoordinateFromString(string text, ModelReference modelRef, int axis) => CoordinateFromString(text, modelRef, axis, false);

        /// <summary>The distance in units of resolution; text is in master units, optionally after its axis label.</summary>
        public static double CoordinateFromString(string text, ModelReference modelRef, int axis, bool hasAxisLabel)
        {
            text = (text ?? "").Trim();
            if (axis >= 0 && axis < 3 && text.StartsWith(axisLabels[axis], StringComparison.OrdinalIgnoreCase)) text = text.Substring(2);
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture) * (modelRef ?? ModelReference.Active).UORsPerMeter;
        }
    }
}
