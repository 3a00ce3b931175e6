// Stand-in for Bentley.Internal.MicroStation.Interop.MdlString (MicroStation host API, mdlString_*): angles written
// and read in the host's formats (degrees, degrees-minutes(-seconds), gradians, radians; directions as bearings).
using System;
using System.Globalization;

namespace Bentley.Internal.MicroStation.Interop
{
    public static class MdlString
    {
        static string Degrees(double degrees, AngleFormat format, int accuracy, bool leadingZero, bool trailingZeros, int sepStyle)
        {
            switch (format)
            {
                case AngleFormat.DegMin:
                {
                    double abs = System.Math.Abs(degrees);
                    int d = (int)abs;
                    return (degrees < 0 ? "-" : "") + d + "^" + NumberText.Format((abs - d) * 60, accuracy, leadingZero, trailingZeros, sepStyle, 0) + "'";
                }
                case AngleFormat.DegMinSec:
                {
                    double abs = System.Math.Abs(degrees);
                    int d = (int)abs;
                    int m = (int)((abs - d) * 60);
                    double s = ((abs - d) * 60 - m) * 60;
                    return (degrees < 0 ? "-" : "") + d + "^" + m + "'" + NumberText.Format(s, accuracy, leadingZero, trailingZeros, sepStyle, 0) + "\"";
                }
                case AngleFormat.Gradians:
                    return NumberText.Format(degrees * 400.0 / 360.0, accuracy, leadingZero, trailingZeros, sepStyle, 0) + "g";
                case AngleFormat.Radians:
                    return NumberText.Format(degrees * System.Math.PI / 180.0, accuracy, leadingZero, trailingZeros, sepStyle, 0) + "r";
                default:
                    return NumberText.Format(degrees, accuracy, leadingZero, trailingZeros, sepStyle, 0) + "°";
            }
        }

        /// <summary>An angle given in radians, written in the format (Active: decimal degrees).</summary>
        public static string FormatAngle(double radians, AngleFormat format, bool useActiveSettings, int accuracy, bool leadingZero,
            bool trailingZeros, int sepStyle, bool allowNegatives)
        {
            double degrees = radians * 180.0 / System.Math.PI;
            if (!allowNegatives && degrees < 0) degrees += 360.0;
            return Degrees(degrees, useActiveSettings ? AngleFormat.Active : format, accuracy, leadingZero, trailingZeros, sepStyle);
        }

        public static string FormatAngleForDwg(double radians, AngleFormat format, bool leadingZero, bool trailingZeros, int sepStyle) =>
            FormatAngle(radians, format, false, -1, leadingZero, trailingZeros, sepStyle, true);

        /// <summary>A direction (radians from east, counter-clockwise) in the mode: conventional, azimuth (from north,
        /// clockwise) or bearing (N 30^ E).</summary>
        public static string FormatDirectionAngle(double radians, AngleFormat format, bool useActiveSettings, bool clockwise, AngleMode mode,
            int accuracy, bool leadingZero, bool trailingZeros, int sepStyle)
        {
            double degrees = radians * 180.0 / System.Math.PI;
            if (clockwise) degrees = -degrees;
            var fmt = useActiveSettings ? AngleFormat.Active : format;
            switch (mode)
            {
                case AngleMode.Azimuth:
                    return Degrees(((90.0 - degrees) % 360.0 + 360.0) % 360.0, fmt, accuracy, leadingZero, trailingZeros, sepStyle);
                case AngleMode.Bearing:
                {
                    double a = ((degrees % 360.0) + 360.0) % 360.0;
                    string ns = a <= 180.0 ? "N" : "S", ew = (a <= 90.0 || a >= 270.0) ? "E" : "W";
                    double off = ns == "N" ? System.Math.Abs(90.0 - a) : System.Math.Abs(270.0 - a);
                    return ns + " " + Degrees(off, fmt, accuracy, leadingZero, trailingZeros, sepStyle) + " " + ew;
                }
                default:
                    return Degrees(degrees, fmt, accuracy, leadingZero, trailingZeros, sepStyle);
            }
        }

        /// <summary>0 when the text is an angle (degrees; "g" gradians, "r" radians, D^M'S"), with its value in radians.</summary>
        public static int ParseAngle(out double radians, string text)
        {
            radians = 0;
            if (string.IsNullOrWhiteSpace(text)) return 1;
            text = text.Trim();
            double value;
            if (text.EndsWith("r") && NumberText.TryParse(text, out value)) { radians = value; return 0; }
            if (text.EndsWith("g") && NumberText.TryParse(text, out value)) { radians = value * System.Math.PI / 200.0; return 0; }
            var parts = text.Split(new[] { '^', '\'', '"', '°', ':' }, StringSplitOptions.RemoveEmptyEntries);
            double degrees = 0, scale = 1;
            bool negative = text.StartsWith("-");
            foreach (var part in parts)
            {
                if (!NumberText.TryParse(part, out value)) return 1;
                degrees += System.Math.Abs(value) / scale;
                scale *= 60;
            }
            radians = (negative ? -degrees : degrees) * System.Math.PI / 180.0;
            return 0;
        }

        public static double ParseAngle(string text)
        {
            double radians;
            if (0 != ParseAngle(out radians, text)) throw new FormatException("not an angle: " + text);
            return radians;
        }

        public static int ParseDirectionAngle(out double radians, string text) => ParseAngle(out radians, text);
        public static double ParseDirectionAngle(string text) => ParseAngle(text);
    }
}
