using System;
using System.Collections;
using System.Collections.Generic;

namespace Bentley.Plant.Utilities
{
    //**************************************************************************
    /// <summary>
    /// Compares two double datatypes
    /// </summary>
    public class DoubleComparer : System.Collections.IComparer
    {
        #region IComparer Members
        /// <summary>
        /// Interface implementation.  Compares two double datatypes.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>-1,0 or 1 indicating less than, equal to and greater than</returns>
        public int Compare(object x, object y)
        {
            try
            {
                double c1 = Convert.ToDouble(x);
                double c2 = Convert.ToDouble(y);
                // NaN fails both tests, so it compares equal to every value.
                if (c1 < c2)
                {
                    return (-1);
                }
                else if (c1 > c2)
                {
                    return (1);
                }
                else
                    return (0);
            }
            catch (FormatException er)
            {
                string s=er.Message;
            }
            // This is reached only when a string is not a number in the current culture, and the
            // pair then counts as equal.
            return 0;
        }
        #endregion
      }

    //**************************************************************************
    /// <summary>
    /// Compares two strings
    /// </summary>
      public class StringComparer : IComparer
      {
          public int Compare(object x, object y)
          {
              // Convert.ToString turns null into an empty string, so null sorts with empty
              // strings. CompareTo is culture-sensitive.
              string str1 = Convert.ToString(x);
              string str2 = Convert.ToString(y);
              return str1.CompareTo(str2);
          }

      }
}
