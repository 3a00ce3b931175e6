// Stand-in helper of the MicroStation host's number formatting (mdlString_format*): a number written with a given
// accuracy, decimal separator, thousands separator and leading/trailing zero rules; and read back.
using System;
using System.Globalization;
using System.Text;

namespace Bentley.Internal.MicroStation
{
    public static class NumberText
    {
        /// <summary>accuracy: digits after the separator (negative: 4); sep/thousands: characters (0: none).</summary>
        public static string Format(double value, int accuracy, bool leadingZero, bool trailingZeros, int sep, int thousands)
        {
            if (accuracy < 0 || accuracy > 12) accuracy = 4;
            var text = System.Math.Abs(value).ToString("F" + accuracy, CultureInfo.InvariantCulture);
            string whole = text, fraction = "";
            int dot = text.IndexOf('.');
            if (dot >= 0) { whole = text.Substring(0, dot); fraction = text.Substring(dot + 1); }
            if (!trailingZeros) fraction = fraction.TrimEnd('0');
            if (thousands > 0)
            {
                var grouped = new StringBuilder();
                for (int i = 0; i < whole.Length; i++)
                {
                    if (i > 0 && (whole.Length - i) % 3 == 0) grouped.Append((char)thousands);
                    grouped.Append(whole[i]);
                }
                whole = grouped.ToString();
            }
            if (!leadingZero && whole == "0" && fraction.Length > 0) whole = "";
            var result = fraction.Length > 0 ? whole + (char)(sep > 0 ? sep : '.') + fraction : whole;
            return (value < 0 && result.Trim('0', '.', ',') != "" ? "-" : "") + result;
        }

        /// <summary>The first number in the text (either separator), or false.</summary>
        public static bool TryParse(string text, out double value)
        {
            value = 0;
            if (text == null) return false;
            var number = new StringBuilder();
            foreach (var c in text.Trim())
            {
                if (char.IsDigit(c) || c == '-' || c == '+' || c == 'e' || c == 'E') number.Append(c);
                else if (c == '.' || c == ',') number.Append('.');
                else if (c == ' ' && number.Length == 0) continue;
                else break;
            }
            return double.TryParse(number.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
