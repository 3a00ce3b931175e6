/*
 * Sorts EC instances for an ORDER BY clause by comparing each listed property's string value in
 * turn, and the first property whose values differ decides the order. Each pair of values is
 * compared as invariant-culture doubles when both parse. Otherwise, depending on the naturalSort
 * flag, they are compared either as current-culture text or by a natural comparison that walks
 * both strings and compares runs of digits by their numeric value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Bentley.EC.Persistence.Query;
using Bentley.ECObjects.Instance;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Orders query results by the properties of an ORDER BY clause: numbers as numbers, text as text (with "natural"
    /// sorting, runs of digits inside text compare by their value), descending where the clause says so.
    /// </summary>
    internal class OrderByCriterionComparer : IComparer<IECInstance>
    {
        OrderByCriterion m_orderBy;
        object m_schemaContext;
        bool m_naturalSort;

        public OrderByCriterionComparer (OrderByCriterion orderBy, object schemaContext, bool naturalSort)
        {
            m_orderBy = orderBy;
            m_schemaContext = schemaContext;
            m_naturalSort = naturalSort;
        }

        public int Compare (IECInstance x, IECInstance y)
        {
            foreach (OrderByCriterion.OrderByProperty property in m_orderBy.Properties)
                {
                // All properties equal returns 0, so instances that tie on every criterion keep no
                // defined order.
                int result = CompareValues (x.GetAsString (property.PropertyAccessor), y.GetAsString (property.PropertyAccessor));
                if (0 != result)
                    return property.Ascending ? result : -result;
                }
            return 0;
        }

        int CompareValues (string x, string y)
        {
            // Null sorts before any value, and two nulls tie: a null x gives 0 - 1 = -1.
            if (null == x || null == y)
                return (null == x ? 0 : 1) - (null == y ? 0 : 1);

            double xNumber, yNumber;
            bool xIsNumber = double.TryParse (x, NumberStyles.Float, CultureInfo.InvariantCulture, out xNumber);
            bool yIsNumber = double.TryParse (y, NumberStyles.Float, CultureInfo.InvariantCulture, out yNumber);
            if (xIsNumber && yIsNumber)
                return xNumber.CompareTo (yNumber);
            // Without natural sort, a number sorts before text ("5" before "abc"); with natural
            // sort, mixed pairs go to CompareNatural instead.
            if (!m_naturalSort && xIsNumber != yIsNumber)
                return xIsNumber ? -1 : 1;

            return m_naturalSort ? CompareNatural (x, y) : string.Compare (x, y, StringComparison.CurrentCulture);
        }

        static int CompareNatural (string x, string y)
        {
            int i = 0, j = 0;
            // "item10" vs "item9": the letters tie, then the digit runs "10" and "9" decide, so
            // "item9" comes first.
            while (i < x.Length && j < y.Length)
                {
                if (char.IsDigit (x[i]) && char.IsDigit (y[j]))
                    {
                    int iEnd = i, jEnd = j;
                    while (iEnd < x.Length && char.IsDigit (x[iEnd])) iEnd++;
                    while (jEnd < y.Length && char.IsDigit (y[jEnd])) jEnd++;
                    int result = CompareDigitRuns (x, i, iEnd, y, j, jEnd);
                    if (0 != result)
                        return result;
                    i = iEnd;
                    j = jEnd;
                    continue;
                    }
                int charResult = string.Compare (x[i].ToString (), y[j].ToString (), StringComparison.CurrentCulture);
                if (0 != charResult)
                    return charResult;
                i++;
                j++;
                }
            // When one string is used up first, the shorter remainder sorts first, so "ab" comes
            // before "abc".
            return (x.Length - i).CompareTo (y.Length - j);
        }

        static int CompareDigitRuns (string x, int i, int iEnd, string y, int j, int jEnd)
        {
            while (i < iEnd && 0 == char.GetNumericValue (x[i])) i++;
            while (j < jEnd && 0 == char.GetNumericValue (y[j])) j++;
            // Leading zeros are skipped first, so a longer significant run is larger, and equal
            // lengths compare digit by digit; "007" and "7" tie.
            int result = (iEnd - i).CompareTo (jEnd - j);
            for (int k = 0; 0 == result && k < iEnd - i; k++)
                result = char.GetNumericValue (x[i + k]).CompareTo (char.GetNumericValue (y[j + k]));
            return result;
        }
    }
}
