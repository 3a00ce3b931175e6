/*
 * Formats file sizes as bytes, kilobytes or megabytes, controlled by a cached class. That class
 * has a visible FormatIndex pick list (1–3) and a hidden Format string. A controller normally
 * holds one of the two: SetFormatString maps the three known DWG strings to indexes and stores any
 * other string raw, and GetDWGFormatString maps back. GetFormattedString derives the DWG string
 * and looks for its unit marker to choose the scale. For serialization, the index is folded into
 * the Format string on a clone, and after deserialization the string is turned back into an index.
 */
namespace Bentley.Properties
    {
    using System;

    using Bentley.ECObjects.Schema;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.UI;

/// <summary>
    /// Helper class providing format strings and values for general output.
    /// </summary>
    public class FilesizeFormatProvider : BaseFormatProvider
    {
        /// <summary>
        /// Built once by GetFormatControllerClassInternal and shared by every controller instance.
        /// </summary>
        static private IECClass s_filesizeClass;

        private FilesizeFormatProvider ()
            {
            }
        internal static IECClass GetFormatControllerClassInternal()
        {
            if (null != s_filesizeClass)
                return s_filesizeClass;
            IECClass filesizeClass = new ECClass ("FilesizeClass");
            AddStandardProperties (filesizeClass);

            int[] values;
            string[] options;

            // The values start at 1; the 0 that SetFormatString writes for empty input matches no
            // option here.
            values = new int[] { 1, 2, 3 };
            options = new string[] {
                PropertyManager.GetLocalizedString ("Bytes"),
                PropertyManager.GetLocalizedString ("Kilobytes"),
                PropertyManager.GetLocalizedString ("Megabytes")};
            AddProperty (filesizeClass, "FormatIndex", "Units",
                ECObjects.ECObjects.IntegerType,
                FormatterSortPriority.DisplayString,
                true, options, values);
            // NotDisplayed keeps the raw format string out of the visible property list; it holds
            // strings that match none of the three options.
            AddProperty (filesizeClass, "Format", "Format String",
                ECObjects.ECObjects.StringType,
                FormatterSortPriority.NotDisplayed);

            //  Add category info
            string name = PropertyManager.GetLocalizedString ("FileSizeFormat");
            IECInstance category = ECPropertyPane.CreateCategory (
                "FilesizeFormatCategory", name, name, 500000, true);
            foreach (IECProperty prop in filesizeClass)
                {
                ECPropertyPane.SetCategory (prop, category);
                }

            return s_filesizeClass = filesizeClass;
            }
        /// <summary>
        /// Returns an IECInstance which is of an IClass appropriate for this FormatController.
        /// This differs from the controller in that it has properties, but no values.
        /// </summary>
        /// <returns></returns>
        public static IECClass GetFormatControllerClass ()
            {
            PropertyFormatter.Initialize ();

            return GetFormatControllerClassInternal();
            }

        /// <summary>
        /// Create an IECInstance which is an IECFormatController, taking guidance from the
        /// mode and initializing the instance fields based on the initializeAll flag.
        /// </summary>
        public static IECInstance CreateFormatControllerInstance (int mode, bool initializeAll)
            {
            IECClass pChainClass = GetFormatControllerClass ();
            IECInstance pInstance = pChainClass.CreateInstance ();

            InitializeAllInInstance (initializeAll, pInstance, false);

            // Set the default property value to "bytes"
            IECPropertyValue indexVal = pInstance ["FormatIndex"];
            // Set after initialization, so bytes is the starting choice whatever
            // InitializeAllInInstance wrote.
            indexVal.IntValue = 1;

            return pInstance;
            }

        /// <summary>
        /// Sets a FormatControl based on a string.
        /// </summary>
        public static void SetFormatString (IECInstance formatControl, string inputString)
            {
            IECPropertyValue formatIndex = formatControl ["FormatIndex"];
            IECPropertyValue formatString = formatControl ["Format"];

            // Empty or null input stores index 0, which GetDWGFormatString's default case turns
            // into "%ld%by1".
            if (null == inputString || 0 == inputString.Length)
                {
                formatIndex.IntValue = 0;
                formatString.SetToNull ();
                return;
                }

            // Exact ordinal matches only; for example, "%.2f%by2" becomes index 2, while the same
            // text with extra spaces is kept as a raw string.
            if (inputString.Equals ("%ld%by1"))
                {
                formatIndex.IntValue = 1;
                formatString.SetToNull ();
                return;
                }

            if (inputString.Equals ("%.2f%by2"))
                {
                formatIndex.IntValue = 2;
                formatString.SetToNull ();
                return;
                }

            if (inputString.Equals ("%.2f%by3"))
                {
                formatIndex.IntValue = 3;
                formatString.SetToNull ();
                return;
                }

            // It's arbitrary and complicated
            // to get a better string from a complicated format string.
            formatString.StringValue = inputString;
            formatIndex.SetToNull ();
            }

        internal static string GetDWGFormatString (
            out int requiredVersionNumber,
            int maximumVersionNumber,
            IECInstance formatControl)
            {
            requiredVersionNumber = DWG_FORMAT_2005;
            if (null == formatControl)
                {
                return "%ld%by1";
                }

            // GetPropertyValue can return null, which this check handles. A set index takes
            // precedence over the Format string.
            IECPropertyValue optionIndex = formatControl.GetPropertyValue ("FormatIndex");
            if (null != optionIndex && !optionIndex.IsNull)
                {
                switch (optionIndex.IntValue)
                    {
                    case 1:
                        return "%ld%by1";
                    case 2:
                        return "%.2f%by2";
                    case 3:
                        return "%.2f%by3";
                    // 0 and out-of-range indexes fall back to bytes.
                    default:
                        return "%ld%by1";
                    }
                }

            IECPropertyValue origFormat = formatControl.GetPropertyValue ("Format");
            if (null != origFormat && !origFormat.IsNull)
                return origFormat.StringValue;

            // With neither an index nor a string set, the output is bytes.
            return "%ld%by1";
            }

        /// <summary>
        /// Create an IECInstance which is an IECFormatController, initializing the instance fields
        /// based on the properties of a FilesizeFormatController.
        /// </summary>
        public static IECInstance CreateFormatControllerInstance (string formatString, bool initializeAll)
            {
            IECClass pChainClass = GetFormatControllerClass ();
            IECInstance pInstance = pChainClass.CreateInstance ();

            IECPropertyValue formatProp = pInstance ["Format"];
            // SetFormatString below may null this value again when the string is one of the three
            // known formats.
            formatProp.StringValue = formatString;

            SetFormatString (pInstance, formatString);

            return pInstance;
            }

        /// <summary>
        /// Format a propertyvalue, which is a filesize.
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="formatControl"></param>
        /// <returns></returns>
        public static string GetFormattedString (
            IECPropertyValue propVal, IECInstance formatControl)
            {
            // The boxed native value must be a long; unboxing any other numeric type throws
            // InvalidCastException.
            long fileSize = (long) propVal.NativeValue;

            int ignoredUsed;
            int formatVersion = DWG_FORMAT_2005;
            // The required version reported by the call is not needed here.
            string sizeString = GetDWGFormatString (out ignoredUsed, formatVersion, formatControl);

            if (null == sizeString || 0 == sizeString.Length)
                {
                return fileSize.ToString ();
                }

            // The marker is searched anywhere in the string, so a raw custom string containing
            // "%by2" is also scaled. For example, 1536 bytes gives "1.50".
            if (-1 != sizeString.IndexOf ("%by2"))
                {
                double kB = fileSize / 1024.0;

                return kB.ToString ("f2"); // Always has 2 digits after decimal point
                }
            if (-1 != sizeString.IndexOf ("%by3"))
                {
                // For example, 3145728 bytes gives "3.00".
                double mB = fileSize / (1024.0 * 1024.0);

                return mB.ToString ("f2"); // Always has 2 digits after decimal point
                }

            // Bytes, and any string without a unit marker, print as a plain integer.
            return fileSize.ToString ();
            }

        internal static IECInstance PreprocessForSerialization (IECInstance formatControl)
            {
            if (null == formatControl)
                return null;

            // The controller is cloned so that the caller's instance keeps its index while the
            // serialized copy is changed.
            formatControl = (IECInstance) (formatControl as ICloneable).Clone ();

            IECPropertyValue optionIndex = formatControl.GetPropertyValue ("FormatIndex");
            IECPropertyValue storageFormat = formatControl ["Format"];

            int widthNotNeeded;
            int storageVersionNumber = DWG_FORMAT_2005;
            // The resolved DWG string is stored and the index cleared, so only the string form is
            // written out.
            storageFormat.StringValue =
                GetDWGFormatString (out widthNotNeeded, storageVersionNumber, formatControl);

            if (null != optionIndex)
                optionIndex.SetToNull ();

            return formatControl;
            }

        internal static void PostProcessDeserialized (IECInstance formatControl)
            {
            if (null == formatControl)
                return;

            IECPropertyValue storageFormat = formatControl ["Format"];
            IECPropertyValue optionIndex = formatControl ["FormatIndex"];

            // The index is cleared first, so a controller with no stored string ends with neither
            // value set and formats as bytes.
            optionIndex.SetToNull ();

            if (storageFormat.IsNull)
                return;

            string formatString = storageFormat.StringValue;
            // Restores the index when the stored string is one of the three known formats;
            // otherwise the string stays raw.
            SetFormatString (formatControl, formatString);
            }

        internal static IECSchema Schema
            {
            get { return PropertyFormatter.Schema; }
            }
        }
    }
