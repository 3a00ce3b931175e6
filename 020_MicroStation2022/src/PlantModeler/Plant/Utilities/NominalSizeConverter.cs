using System;
using System.Windows.Forms;

namespace Bentley.Plant.Utilities

{
    //**************************************************************************
    /// <summary>
    ///   Class to convert between numbers and fractions, and vice versa.
    /// </summary>
    public static class NominalSizeConverter
    {
        //**************************************************************************
        /// <summary>
        ///  Static class to generate a string containing the conversion of a Decimal to a fraction based on 64 bits.
        ///  This routine expects a decimal number and outputs a string value representing that number in fraction format.
        /// </summary>
        public static string ToFraction(string Decimal)
        {
            string retValue = "";
            try
            {
                // Leading digits, '.' and ',' form the number, and the scan stops at the first
                // other character. The rest is kept as a suffix, so "1.5in" gives "1+1/2in".
                int index = 0;

                while (index < Decimal.Length)
                {
                    if (!(char.IsNumber(Decimal[index]) || Decimal[index] == '.' || Decimal[index] == ','))
                    {
                        break;
                    }
                    index++;
                }

                // The number is parsed in the current culture. Input with no leading number, such
                // as "abc", throws FormatException here, and the method returns an empty string.
                double doubleValue = Convert.ToDouble(Decimal.Substring(0, index));
                retValue = ToFraction(doubleValue);
                if (Decimal.Length - index > 0)
                {
                    retValue += Decimal.Substring(index, Decimal.Length - index);
                }
            }
            catch (FormatException){}
            return retValue;
        }

  //**************************************************************************
  /// <summary>
  ///  Static class to generate a string containing the conversion of a Decimal to a fraction based on 64 bit.
  ///  This routine expects a decimal number and outputs a string value representing that number in fraction format.
  /// </summary>
   public static string ToFraction(double Decimal)
   {
        int    iDenominator = 64;
        // The value is narrowed to float first, so results follow single precision.
        float  fDecimal     = Convert.ToSingle(Decimal);
        // IEEERemainder returns a value in [-0.5, 0.5]. Shifting negatives up by 1 gives the
        // fractional part in [0, 1), which matches Math.Floor below. For -1.25 the remainder -0.25
        // becomes 0.75, the floor is -2, and the result is "-2+3/4".
        double dRemainder   = Math.IEEERemainder(Convert.ToDouble(fDecimal), 1);

        if (Math.Sign(dRemainder) == -1)
            dRemainder = 1 + dRemainder;

        int iWholeNumber    = Convert.ToInt32(Math.Floor(fDecimal));
        double dStep        = Convert.ToDouble(1) / Convert.ToDouble(iDenominator);

        // This rounds to the nearest 1/64.
        int iNumerator      = Convert.ToInt32(Math.Round(dRemainder / dStep));
        string sFraction;
        string sFinalValue  = "";

        // A remainder that rounds up to 64/64 carries into the whole number. For 2.999, 0.999 * 64
        // = 63.94 rounds to 64, and the result is "3".
        if (iNumerator > 0 && iNumerator == iDenominator)
        {
            iWholeNumber += 1;
            sFraction = "";
        }
        else if (iNumerator == 0)
            sFraction = "";
        else
        {
            // The numerator here is 1 to 63 and the denominator a power of two, so halving stays
            // exact and stops at an odd numerator: 48/64 becomes 3/4.
            while (iNumerator % 2 == 0)
            {
                iNumerator = iNumerator / 2;
                iDenominator = iDenominator / 2;
            }
            sFraction = String.Format("{0}/{1}", iNumerator.ToString(), iDenominator.ToString());
        }
        // A whole part of 0 with a numerator that rounds to 0 yields an empty string, so 0 and
        // 0.001 both return "".
        if (iWholeNumber.ToString() != "0" && sFraction != "")
            sFinalValue = iWholeNumber.ToString() + "+" + sFraction;
        else if (iWholeNumber.ToString() == "0")
            sFinalValue = sFraction;
        else if (sFraction == "")
            sFinalValue = iWholeNumber.ToString();
        return sFinalValue;
   }
    //**************************************************************************
    /// <summary>
    /// This routine expects a string value representing a number to convert to a floating point value.
    /// </summary>
        public static double ToDouble(string inputString, ref string trailingString)
        {
            double retValue = 0;
            try
            {
                // Text after the last digit goes to trailingString unless the character before it
                // is '/'. For "1+1/2in" the trailing text is "in" and 1.5 is returned. Empty input
                // returns 0.
                int indexOfLastNumericChar = inputString.Length - 1;
                string stringWithoutTrailingText = inputString;

                trailingString = "";
                //reverse find first occurence of numeric char in sting.
                while ((indexOfLastNumericChar > 0) && (!Char.IsNumber(inputString[indexOfLastNumericChar])))
                    indexOfLastNumericChar--;
                indexOfLastNumericChar++;


                if (indexOfLastNumericChar >= 0 && indexOfLastNumericChar <= inputString.Length-1
                    && stringWithoutTrailingText[indexOfLastNumericChar-1] != '/')
                {
                    trailingString = inputString.Substring(indexOfLastNumericChar,
                        (inputString.Length - indexOfLastNumericChar));
                    stringWithoutTrailingText = inputString.Substring(0, indexOfLastNumericChar);
                }
                
                // if the input string contains a dot or a comma then it is not a fraction:
                if (stringWithoutTrailingText.Contains(".")||stringWithoutTrailingText.Contains(","))
                    return Double.Parse(stringWithoutTrailingText);
                
                // find first occurence of numeric char in string.
                int index = 0;
                while ((index < stringWithoutTrailingText.Length) && (Char.IsNumber(stringWithoutTrailingText[index])))
                    index++;

                // Only a '+' or '/' right after the leading digits selects fraction parsing, so
                // the whole part and the fraction must be joined with '+' as ToFraction writes
                // them. "1 1/2" yields 1.
                if (index < stringWithoutTrailingText.Length
                    && (stringWithoutTrailingText[index] == '+' || stringWithoutTrailingText[index] == '/'))
                {
                    if (stringWithoutTrailingText[index] == '+')
                    {
                        //get whole number portion of fraction
                        string str = stringWithoutTrailingText.Substring(0, index);
                        double tmpValue = Double.Parse(str);

                        str = stringWithoutTrailingText.Substring(index+1);
                        retValue = tmpValue + CalcFraction(str);
                    }
                    else			// don't have a whole number portion. just get numerator/denominator
                    {
                        retValue = CalcFraction(stringWithoutTrailingText);
                    }
                }
                else			// string doesn't contain / or +. just get first double value from string.
                {
                    // Input that starts with no digit returns 0.
                    if (index > 0)
                    {
                        string str = stringWithoutTrailingText.Substring(0, index);
                        retValue = Double.Parse(str);
                    }
                }
            }
            catch(FormatException ex)
            {
                ex.GetType();
            }
            // A FormatException anywhere above returns 0.
            return retValue;
        }

        // numerator and denominator are integers.
        // fraction returned is numerator/denominatior. denominator != 0. since 0 is a whole number
        private static double CalcFraction(string inputString)
        {
            double retValue =0;
            double numerator = 0;
            double denominator = 1;
            try
            {
                // Only the first '/' splits the text, so "1/2/3" fails to parse its denominator
                // and returns 0.
                int index = inputString.IndexOf('/');		// find index of '/' in input string. 

                // The '/' must have text on both sides; otherwise 0 is returned.
                if (index > 0 && index < inputString.Length - 1)		// make sure the index values are reasonable
                {
                    numerator = Double.Parse(inputString.Substring(0, index));		// get numerator value
                    denominator = Double.Parse(inputString.Substring(index + 1));	// get denominator value
                    // A zero denominator gives infinity, or NaN for "0/0", rather than an
                    // exception.
                    retValue = numerator / denominator;		// calc fractional value
                } 
            }
            catch(FormatException ex)
            {
                ex.GetType();
            }
            return retValue;		// return fractional value
        }

  }//********** end NominalSizeConverter
}
