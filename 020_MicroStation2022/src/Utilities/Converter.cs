using System;
using System.Text.RegularExpressions;

namespace Bentley.Plant.Utilities
{
    /// <summary>
    /// Stateless helpers that turn loose text into numbers or flags. The numeric ones return 0
    /// instead of throwing when the text is rejected.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Converts the string value to double, and in case of exception returns zero.
        /// </summary>
        /// <param name="sValue">Value string to be converted</param>
        /// <returns>Returns a double converted value</returns>
        public static double ToDouble(string sValue)
        {
            // 0 is the result for null, empty, filtered-out or unparsable input, so a real zero
            // cannot be told apart from a failure.
            double dReturn = 0;
            try
            {
                // The checks short-circuit, so IsNumeric never sees null. IsNumeric only filters
                // characters, so text like "1.2.3" or "+-" passes it and then fails in Convert,
                // which the catch below turns into 0. Parsing uses the current culture: under
                // en-US ',' is a group separator, so "1,234.5" gives 1234.5.
                if (sValue != null && sValue != "" && IsNumeric(sValue))
                    dReturn = Convert.ToDouble(sValue);
            }
            catch (FormatException)
            {
            }
            return dReturn;
        }

        /// <summary>
        /// Converts the string value to integer, and in case of exception returns zero.
        /// </summary>
        /// <param name="sValue">Value string to be converted</param>
        /// <returns>Returns a integer converted value</returns>
        public static int ToInt(string sValue)
        {
            int iReturn = 0;
            try
            {
                // Convert.ToInt32 takes only an optional sign and digits. "1.5" and "1,000" pass
                // the filter but throw FormatException and give 0. "3000000000" exceeds Int32 and
                // gives 0 through OverflowException.
                if (sValue != null && sValue != "" && IsNumeric(sValue))
                    iReturn = Convert.ToInt32(sValue);
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
            return iReturn;
        }

        /// <summary>
        /// Checks if sting is Numeric.
        /// </summary>
        /// <param name="str">String to be checked</param>
        /// <returns>Returns if string is Numeric</returns>
        public static bool IsNumeric(string str)
        {
            // An empty string returns true because the loop never runs. A null string throws
            // NullReferenceException here.
            foreach (char x in str)
            {
                // Char.IsDigit accepts any Unicode decimal digit, not only 0-9. Signs and
                // separators are allowed anywhere and any number of times.
                if (!Char.IsDigit(x) && !(x == '.') && !(x == ',') && !(x == '-') && !(x == '+'))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks if sting is Alpha Numeric.
        /// </summary>
        /// <param name="strToCheck">String to be checked</param>
        /// <returns>Returns if string is Alpha Numeric</returns>
        public static bool IsAlphaNumeric(string strToCheck)
        {
            // The class covers ASCII letters and digits only, so "é" or a space makes the result
            // false. An empty string gives true because nothing can match.
            Regex objAlphaNumericPattern = new Regex("[^a-zA-Z0-9]");
            return !objAlphaNumericPattern.IsMatch(strToCheck);
        }

        /// <summary>
        /// Gets the Alpha portion of the string.
        /// </summary>
        /// <param name="strToCheck">String to be checked</param>
        /// <returns>Returns the string after the numeric portion is cut</returns>
        public static string GetNumericPortion(string strToCheck)
        {
            string sTemp = "";
            int iNumericCount = 0;

            // This keeps exactly the characters IsNumeric rejects and drops the rest, so "DN150-A"
            // gives "DNA" and an empty string gives "".
            foreach (char x in strToCheck)
            {
                if (!Char.IsDigit(x) && !(x == '.') && !(x == ',') && !(x == '-') && !(x == '+'))
                {
                    sTemp += x;
                    ++iNumericCount;
                }
            }
            return sTemp;
        }

        public static bool ToBool(string str)
        {
            // ToLower makes the match case-insensitive, but nothing is trimmed. "TRUE" gives true,
            // " true" and "yes" give false, and null throws.
            if (str.ToLower() == "true")
                return true;
            else
                return false;
        }
    }
}
