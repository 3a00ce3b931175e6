/*
 * Builds and caches one EC class that controls how a DateTime is shown. The class offers a list of
 * format choices, read from an XML file named by a configuration variable or else taken from a
 * built-in list, plus a free-text format string and a case option. The integer DateTimeFormat
 * value is an index into the shared static s_formats array, so the class must be built before any
 * index-based method runs. Formatting prefers a valid index, then the free-text string, then picks
 * strftime-style code translation or a .NET picture depending on whether a '%' is present.
 * Serialization swaps the index for its string, and deserialization swaps it back.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Bentley.Internal.MicroStation.Interop;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;

namespace Bentley.Properties
    {
    public class DateTimeFormatProvider : BaseFormatProvider
        {
        /// <summary>
        /// Cached controller class. It is assigned only at the end of
        /// GetFormatControllerClassInternal, so it stays null until the class is fully built.
        /// </summary>
        static IECClass s_dateTimeClass;
        /// <summary>
        /// Format strings behind the DateTimeFormat choices; a stored integer selector is an index
        /// into this array. The XML loader or the built-in list replaces it as a whole.
        /// </summary>
        static string[] s_formats;
        /// <summary>
        /// Parallel to s_formats: entry i describes s_formats[i]. A null or empty entry adds no
        /// suffix to the display name.
        /// </summary>
        static string[] s_descriptions;

        /// <summary>
        /// Private constructor: every member is static, so no instances are created.
        /// </summary>
        private DateTimeFormatProvider ()
            {
            }

        /// <summary>
        /// Fills the two caller-allocated arrays, which need at least s_formats.Length entries,
        /// with selector i and the sample formatted by s_formats[i]. For a time of 15:08, format
        /// "HH:mm" with description "Clock" gives "15:08 (Clock)"; an empty description gives just
        /// "15:08".
        /// </summary>
        static private void FillInStandardFormats (DateTime sampleDateTime, int[] selectors, string[] names)
            {
            for (int i = 0; i < s_formats.Length; i++)
                {
                string display = FormatTime (sampleDateTime, s_formats[i]);
                if (s_descriptions[i] != null && s_descriptions[i].Length > 0)
                    {
                    display = string.Format ("{0} ({1})", display, s_descriptions[i]);
                    }
                // The selector equals the array index, which GetFormattedString and
                // SetFormatString rely on when mapping between the stored integer and s_formats.
                selectors[i] = i;
                names[i] = display;
                }
            }

        /// <summary>
        /// Replace the enum values for date time format with example output using the given date.
        /// </summary>
        /// <param name="sampleDateTime"></param>
        public static void SetDateTimeDescriptions (System.DateTime sampleDateTime)
            {
            // The class is not built yet, so there is no property to update.
            if (null == s_dateTimeClass)
                return;

            int count = s_formats.Length;
            int[] selectors = new int[count];
            string[] names = new string[count];

            FillInStandardFormats (sampleDateTime, selectors, names);

            // Only the labels change. Selectors stay 0..n-1, so stored values keep pointing at the
            // same format strings.
            IECProperty property = s_dateTimeClass["DateTimeFormat"];
            ECPropertyPane.SetStandardIntValues (property, true, names, selectors);
            }

        /// <summary>
        /// Returns null on each failure (variable unset, file missing, no node list, any
        /// exception), which makes AddFormatChoicesProperty fall back to its built-in list. The
        /// file needs DateTimeFormats, then SupportedFormats, then Format elements; FormatString
        /// and Description are read from each Format element.
        /// </summary>
        public static IECProperty AddFormatChoicesPropertyFromXMLFile (IECClass dateTimeClass)
            {
            int count = 0;
            string path = MdlConfigVar.GetExpandedConfigVar ("MS_DATETIMEFORMATS");
            if (null == path)
                return null;
            if (!File.Exists (path))
                return null;

            XmlDocument document = new XmlDocument ();
            // With no resolver, loading does not fetch external resources that the file
            // references, such as a DTD.
            document.XmlResolver = null;
            XmlNodeList nodes = null;
            try
                {
                document.Load (path);
                nodes = document.SelectNodes ("DateTimeFormats/SupportedFormats/Format");
                if (nodes == null)
                    return null;

                // Fixed sample moment, used only to render example output in each choice label.
                DateTime now = new DateTime (2005, 9, 7, 15, 8, 2);
                int[] selectors = new int[nodes.Count];
                string[] strings = new string[nodes.Count];
                // The static arrays are replaced before parsing finishes. If an exception occurs
                // later, the fallback path in AddFormatChoicesProperty overwrites them again.
                s_formats = new string[nodes.Count];
                s_descriptions = new string[nodes.Count];
                // count keeps s_formats and s_descriptions aligned with node order, and node order
                // becomes selector order.
                foreach (XmlNode node in nodes)
                    {
                    s_formats[count] = GetAttribute (node, "FormatString");
                    s_descriptions[count] = GetAttribute (node, "Description");
                    count++;
                    }

                // Formatting every file string against the sample runs inside the try, so a format
                // string that throws here rejects the whole file.
                FillInStandardFormats (now, selectors, strings);
                return AddProperty (dateTimeClass, "DateTimeFormat", "DateTimeFormat",
                        ECObjects.ECObjects.IntegerType, FormatterSortPriority.FileNameRoot,
                        true, strings, selectors);
                }
            catch (Exception)
                {
                /*
                 * Any exception here means there is something wrong with the file setting up the choices from
                 * the xml file so let the default handle setting up the choices.
                 */
                return null;
                }
            }

        /// <summary>
        /// Adds the DateTimeFormat choice property, preferring the XML file. Either way s_formats
        /// and s_descriptions are set as a side effect, and every index-based method depends on
        /// them.
        /// </summary>
        public static IECProperty AddFormatChoicesProperty (IECClass dateTimeClass)
            {

            // See if we can add the property from the xml file first
            IECProperty rvalue = DateTimeFormatProvider.AddFormatChoicesPropertyFromXMLFile (dateTimeClass);
            if (null != rvalue)
                return rvalue;

            // Failed on the read so use the default
            DateTime now = new DateTime (2005, 9, 7, 15, 8, 2);
            // Entries containing '%' use the letter codes handled in
            // FormatWithDateTimeInstructions; the others are .NET pictures. An entry's position is
            // its stored selector, and when a string appears more than once SetFormatString picks
            // the lowest index.
            string[] formatStrings = new string[]
                {
                    "%c",
                    "%#c",
                    "%x",
                    "%#x",
                    "dddd, MMMM dd, yyyy",
                    "HH:mm:ss",
                    "HH:mm",
                    "h:mm:ss tt",
                    "h:mm tt",
                    "M/d/yyyy h:mm:ss tt",
                    "M/d/yyyy h:mm tt",
                    "MMM-yy",
                    "MMMM yy",
                    "yyyy-M-d",
                    "yyyy/MM/dd",
                    "dd/MM/yyyy",
                    "dd.MM.yyyy",
                    "d MMMM yyyy",
                    "MMM. d, yy",
                    "d-MMM-yy",
                    "yyyy-MM-dd",
                    "M/d/yy",
                    "MMMM d, yyyy",
                    "M/d/yyyy",
                    "M.d.yyyy",
                    "%c",
                    "%X"
                };
            s_formats = formatStrings;
            // Built-in choices have no descriptions; empty strings make the labels show example
            // output alone.
            s_descriptions = new string[s_formats.Length];
            for (int i = 0; i < s_descriptions.Length; i++)
                s_descriptions[i] = "";

            int[] selectors = new int[s_formats.Length];
            string[] strings = new string[s_formats.Length];
            FillInStandardFormats (now, selectors, strings);

            return AddProperty (dateTimeClass, "DateTimeFormat", "DateTimeFormat",
                      ECObjects.ECObjects.IntegerType, FormatterSortPriority.FileNameRoot,
                    true, strings, selectors);
            }

        /// <summary>
        /// Builds the class once. The choice property must be added before the category loop so
        /// that it is categorized, and s_dateTimeClass is set last.
        /// </summary>
        internal static IECClass GetFormatControllerClassInternal ()
        {
            if (null != s_dateTimeClass)
                return s_dateTimeClass;

            IECClass dateTimeClass = new ECClass ("DateTimeFormat");
            AddStandardProperties (dateTimeClass);

            AddFormatChoicesProperty (dateTimeClass);

            // Free-text format string, not displayed. It is used when the DateTimeFormat selector
            // is null or out of range.
            AddProperty (dateTimeClass, "DTFmtStr", "Format String", ECObjects.ECObjects.StringType, FormatterSortPriority.NotDisplayed);

            AddCaseProperty (dateTimeClass);

            // Add the date time properties to a category
            string category = PropertyManager.GetLocalizedString ("DateTimeFormat");
            IECInstance distanceCategory = ECPropertyPane.CreateCategory ("DateTimeFormatCategory",
                                    category, category, 500000, true);

            // Every property added so far, including the standard and case properties, goes into
            // this single category.
            foreach (IECProperty property in dateTimeClass)
                {
                ECPropertyPane.SetCategory (property, distanceCategory);
                }

            return (s_dateTimeClass = dateTimeClass);
            }

        /// <summary>
        /// Return an IECClass that is used to control how a Date Time is formatted for display and string values.
        /// This controller has special formatting for a time value.
        /// Use this IECClass to create IECInstances that are used to control formatting of a Date Time values.
        /// </summary>
        /// <returns></returns>
        public static IECClass GetFormatControllerClass ()
            {
            // Initializes PropertyFormatter first; the Internal variant skips this step.
            PropertyFormatter.Initialize ();
            return GetFormatControllerClassInternal ();
            }

        /// <summary>
        /// Create an IECInstance based on the Date Time Format Controller class that
        /// can be used to control formatting of a Date Time values.
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="initializeAll"></param>
        /// <returns></returns>
        public static IECInstance CreateFormatControllerInstance (int mode, bool initializeAll)
            {
            IECClass formatControllerClass = GetFormatControllerClass ();
            IECInstance rvalue = formatControllerClass.CreateInstance ();
            InitializeAllInInstance (initializeAll, rvalue, false);

            IECPropertyValue propValue;
            // DTFmtStr gets a fallback picture, but selector 0 is set below, so the first choice
            // still wins when formatting.
            if (initializeAll)
                {
                propValue = rvalue["DTFmtStr"];
                propValue.StringValue = "M/d/yyyy h:mm tt";
                }

            propValue = rvalue["DateTimeFormat"];
            // Selector 0 picks the first entry of s_formats; the mode argument plays no part.
            propValue.IntValue = 0;

            return rvalue;
            }

        /// <summary>
        /// Maps a format string to a selector by exact, case-sensitive comparison, and the lowest
        /// matching index wins. With no match the selector becomes null, so formatting uses
        /// DTFmtStr. s_formats must already be built.
        /// </summary>
        public static void SetFormatString (IECInstance formatControl, string formatString)
            {
            IECPropertyValue formatValue = formatControl["DateTimeFormat"];
            int length = s_formats.Length;
            for (int i = 0; i < length; i++)
                {
                if (formatString.Equals (s_formats[i]))
                    {
                    formatValue.IntValue = i;
                    return;
                    }
                }

             formatValue.SetToNull ();
            }

        /// <summary>
        /// Get the date time format string stored in the IECInstance as the format string.
        /// </summary>
        /// <param name="formatControl"></param>
        /// <returns></returns>
        public static string GetDateTimeFormatString (IECInstance formatControl)
            {
            // Same precedence as GetFormattedString: a valid selector wins, then DTFmtStr,
            // otherwise null. An out-of-range selector is treated like a null one.
            IECPropertyValue formatValue = formatControl.GetPropertyValue ("DateTimeFormat");
            if (null != formatValue && !formatValue.IsNull)
                {
                int selector = formatValue.IntValue;
                if ((0 <= selector) && selector < s_formats.Length)
                    {
                    return s_formats[selector];
                    }
                }
            IECPropertyValue DTFmtStr = formatControl.GetPropertyValue ("DTFmtStr");
            if (null != DTFmtStr && !DTFmtStr.IsNull)
                return DTFmtStr.StringValue;

            return null;
            }

        /// <summary>
        /// Create an IECInstance based on the Date Time Format Controller class that formats a
        /// string using the dateTimeFormat string.  The formatString is either a picture
        /// string or a set of /% placeholders.
        /// </summary>
        /// <param name="formatString"></param>
        /// <param name="initializeAll"></param>
        /// <returns></returns>
        public static IECInstance CreateFormatControllerInstance (string formatString, bool initializeAll)
            {
            IECClass formatControllerClass = GetFormatControllerClass ();
            IECInstance rvalue = formatControllerClass.CreateInstance ();

            // DTFmtStr keeps the exact string even when it also matches a choice, so the string
            // survives if the choice list differs later.
            IECPropertyValue formatValue = rvalue["DTFmtStr"];
            formatValue.StringValue = formatString;

            SetFormatString (rvalue, formatString);
            return rvalue;
            }

        /// <summary>
        /// Translates strftime-style codes into .NET formatting and copies other characters
        /// literally. "%#" asks for the variant without leading zeros, or the long form for c and x
        /// and the short time for X. For the 7th of September, "%#d/%m" gives "7/09".
        /// </summary>
        static private string FormatWithDateTimeInstructions (DateTime dateTime, string format)
        {
            int len = format.Length;
            StringBuilder builder = new StringBuilder ();

            for (int i = 0; i < len; i++)
                {
                char ch = format[i];
                if ('%' != ch)
					{
                    builder.Append(ch);
					continue;
					}
				
                // Reset for each code, so '#' affects only the code that follows it.
                bool usePound = false;
                
			    // A '%' as the last character has no code letter; the scan stops and keeps what
			    // was built.
			    if(++i >= len)
					break;

                ch = format[i];
                if ('#' == ch)
                    {
                        usePound = true;

						if(++i >= len)
							break;

                        ch = format[i];
                    }

                // A trailing "%#" also ends the scan above.
                switch (ch)
                    {
                    case 'a':
                        builder.Append(dateTime.ToString("ddd"));
                        break;
                    case 'b':
                        builder.Append(dateTime.ToString("MMM"));
                        break;
                    case 'c':
                        builder.Append(dateTime.ToString(usePound ? "F" : "G"));
                        break;
                    case 'd':
                        // Single-letter custom specifiers need the '%' prefix, or .NET would read
                        // "d" as the standard short date pattern.
                        builder.Append(dateTime.ToString(usePound ? "%d" : "dd"));
                        break;
                    case 'H':
                        builder.Append(dateTime.ToString(usePound ? "%H" : "HH"));
                        break;
                    case 'j':
                        int dayOfYear = dateTime.DayOfYear;
                        // Day of year padded to three digits: day 5 gives "005", or "5" with '#'.
                        builder.Append(dayOfYear.ToString (usePound ? "d" : "d3"));
                        break;
                    // Lowercase m is the month and uppercase M is minutes, so they map to "MM" and
                    // "mm" the other way round.
                    case 'm':
                        builder.Append(dateTime.ToString(usePound ? "%M" : "MM"));
                        break;
                    case 'M':
                        builder.Append(dateTime.ToString(usePound ? "%m" : "mm"));
                        break;
                    case 'p':
                        builder.Append(dateTime.ToString("tt"));
                        break;
                    case 'x':
                        builder.Append(dateTime.ToString(usePound ? "D" : "d"));
                        break;
                    case 'X':
                        builder.Append(dateTime.ToString(usePound ? "t" : "T"));
                        break;
                    case 'y':
                        builder.Append(dateTime.ToString(usePound ? "%y" : "yy"));
                        break;

                    // Not Mapped:
                    //%S	Seconds as a decimal number (00 - 59).
                    //%U	Week of year as decimal number, with Sunday as first day of week (00 - 53).
                    //%w	Weekday as decimal number (0 - 6; Sunday is 0).
                    //%W	Week of year as decimal number, with Monday as first day of week (00 - 53).
                    //%Z	Time-zone name or abbreviation; no characters if time zone is unknown.
                    default:
                        // Unmapped code letters, including those listed above, produce no output
                        // at all.
                        break;  

                    }
                }

            // If nothing was produced, for example from a format of just "%S", the default
            // ToString output is returned instead of an empty string.
            if (0 == builder.Length)
                return dateTime.ToString ();

            return builder.ToString ();
            }

        /// <summary>
        /// Passes the format to DateTime.ToString as a standard or custom pattern.
        /// </summary>
        static private string FormatWithDateTimePicture (DateTime dateTime, string format)
            {
            // This format may be a picture or a format string.
            // A single char is prefixed so it is not read as a standard format.
            if (1 == format.Length)
                format = "%" + format;

            // For example "M" becomes "%M" and yields the month number "9" rather than the
            // month-day pattern.
            return dateTime.ToString (format);
            }

        static private string FormatTime (DateTime dateTime, string format)
            {
            // Once any '%' is present, picture letters elsewhere are copied as literal text:
            // "%H:mm" gives "15:mm".
            if (format.IndexOf ('%') >= 0)
                return FormatWithDateTimeInstructions (dateTime, format);
            else
                return FormatWithDateTimePicture (dateTime, format);
            }

        /// <summary>
        /// Return a formtted string for the value based on the given IECInstance.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="formatControl"></param>
        /// <returns></returns>
        public static string GetFormattedString (DateTime dateTime, IECInstance formatControl)
            {
            // With no controller, the default ToString output is returned and no case conversion
            // is applied.
            if (null == formatControl)
                return dateTime.ToString();

            IECPropertyValue formatValue = formatControl.GetPropertyValue ("DateTimeFormat");

            // See if one of the choices is active
            int selector = -1;
            if (null != formatValue && !formatValue.IsNull)
                {
                    selector = formatValue.IntValue;
                }

            // Get the format string
            string formatString = null;
            // selector stays -1 when the value is missing or null, which fails this range check
            // and falls through to DTFmtStr.
            if ((0 <= selector) && selector < s_formats.Length)
                {
                formatString = s_formats[selector];
                }
            else
                {
                // get the option
                formatValue = formatControl.GetPropertyValue ("DTFmtStr");
                if (null != formatValue && !formatValue.IsNull)
                    {
                    formatString = formatValue.StringValue;
                    }
                }

            string rvalue;
            // A missing or empty format string falls back to the default ToString output.
            if (null != formatString && formatString.Length > 0)
                {
                rvalue = FormatTime (dateTime, formatString);
                }
            else
                rvalue = dateTime.ToString ();

            // Case conversion applies to every result once a controller is given.
            return ConvertCase (rvalue, formatControl);
            }

        /// <summary>
        /// Returns a clone in which a chosen selector is replaced by its format string in DTFmtStr
        /// and then nulled, so the stored form does not depend on the order of s_formats. The
        /// caller's instance is left unchanged, and an out-of-range selector is nulled without
        /// touching DTFmtStr.
        /// </summary>
        internal static IECInstance PreprocessForSerialization (IECInstance formatControl)
            {
                if (null == formatControl)
                    return null;

                formatControl = (IECInstance) formatControl.Clone ();
                IECPropertyValue dateTimeValue = formatControl.GetPropertyValue ("DateTimeFormat");
                IECPropertyValue formatStringValue = formatControl["DTFmtStr"];
                if (null != dateTimeValue && !dateTimeValue.IsNull)
                    {
                    int dateTimeIndex = dateTimeValue.IntValue;
                    if (dateTimeIndex >= 0 && dateTimeIndex < s_formats.Length)
                        {
                        formatStringValue.StringValue = s_formats[dateTimeIndex];
                        }
                    dateTimeValue.SetToNull ();
                    }
                return formatControl;
            }

        /// <summary>
        /// Reverses PreprocessForSerialization. The selector is always cleared, then recomputed
        /// from DTFmtStr against the current s_formats, and it stays null when DTFmtStr is null or
        /// matches no choice.
        /// </summary>
        internal static void PostProcessDeserialized (IECInstance formatControl)
            {
            if (null == formatControl)
                return;

            IECPropertyValue formatStringValue = formatControl["DTFmtStr"];
            IECPropertyValue dateTimeValue = formatControl["DateTimeFormat"];
            dateTimeValue.SetToNull ();
            if (formatStringValue.IsNull)
                return;

            string formatString = formatStringValue.StringValue;
            SetFormatString (formatControl, formatString);
            }

        internal static IECSchema Schema
            {
            // Uses the schema owned by PropertyFormatter.
            get { return Properties.PropertyFormatter.Schema; }
            }
        }
    }
