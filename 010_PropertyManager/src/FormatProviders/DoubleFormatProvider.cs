/*
 * Builds, once per process, the EC class describing how double values are formatted, and turns a
 * double into text under an instance of that class. GetFormatControllerClassInternal builds the
 * class and caches it in a static field. GetFormatControllerClass calls
 * PropertyFormatter.Initialize before returning it, and CreateFormatControllerInstance creates and
 * initializes an instance from it. Format reads the accuracy from a control instance, formats the
 * number in the current culture and adds the prefix and suffix.
 */
using System;
using System.Globalization;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.Properties
    {
    /// <summary>
    /// Format provider for double values: accuracy (digits after the decimal separator), prefix and suffix.
    /// </summary>
    public class DoubleFormatProvider : BaseFormatProvider
        {
        private static IECClass s_class;
        private DoubleFormatProvider()
            {
            }

        public static IECClass GetFormatControllerClassInternal()
            {
            // After the first build, every call returns the same class object.
            if (null != s_class)
                return s_class;
            IECClass theClass = new ECClass ("DoubleClass");
            AddStandardProperties (theClass);
            AddAccuracyProperty (theClass);
            AddProperty (theClass, PropertyFormatter.FORMATTER_PREFIX, "Prefix", ECObjects.ECObjects.StringType, FormatterSortPriority.Prefix);
            AddProperty (theClass, PropertyFormatter.FORMATTER_SUFFIX, "Suffix", ECObjects.ECObjects.StringType, FormatterSortPriority.Suffix);

            string name = PropertyManager.GetLocalizedString ("DoubleFormat");
            IECInstance category = ECPropertyPane.CreateCategory ("DoubleFormatCategory", name, name, 500000, true);
            // Every property added above, the standard ones included, goes into the one localized
            // category.
            foreach (IECProperty prop in theClass)
                {
                ECPropertyPane.SetCategory (prop, category);
                }

            // The class is stored in the cache only once it is complete.
            return s_class = theClass;
            }

        public static IECClass GetFormatControllerClass()
            {
            PropertyFormatter.Initialize();

            return GetFormatControllerClassInternal();
            }

        public static IECInstance CreateFormatControllerInstance (int mode, bool initializeAll)
            {
            IECInstance pInstance = GetFormatControllerClass ().CreateInstance ();
            InitializeAllInInstance (initializeAll, pInstance, false);
            return pInstance;
            }

        /// <summary>
        /// The value with the accuracy of the format control (0-8 digits; "use active settings" keeps every digit), then its prefix and suffix.
        /// </summary>
        public static string GetFormattedDouble (double value, IECInstance formatControl)
            {
            return Format (value, formatControl);
            }

        internal static string Format (double value, IECInstance formatControl)
            {
            // -1 means no accuracy is set. With a null control the general format is used, and
            // ApplyPrefixSuffix still receives the null control.
            int accuracy = -1;
            if (null != formatControl)
                accuracy = (int) GetOptionalPropertyValue (formatControl, PropertyFormatter.FORMATTER_ACCURACY, -1);

            // For example, 3.14159 with accuracy 2 gives "3.14" in an English culture, while
            // accuracy 9 or -1 falls back to the culture's general number format.
            string result = (accuracy >= 0 && accuracy <= 8) ? value.ToString ("F" + accuracy, CultureInfo.CurrentCulture) : value.ToString (CultureInfo.CurrentCulture);
            return ApplyPrefixSuffix (formatControl, result);
            }
        }
    }
