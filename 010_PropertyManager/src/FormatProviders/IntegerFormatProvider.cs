/*
 * Builds and caches the EC class describing integer format options (standard properties, accuracy,
 * prefix, suffix) and formats a long under an instance of it. GetFormatControllerClassInternal
 * fills and categorizes the class once. GetFormatControllerClass calls
 * PropertyFormatter.Initialize first, and CreateFormatControllerInstance makes and initializes an
 * instance from that class. GetFormattedInteger writes the number in the current culture and wraps
 * it in the control's prefix and suffix.
 */
using System;
using System.Globalization;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.Properties
    {
    /// <summary>
    /// Format provider for integer values: accuracy (digits after the decimal separator), prefix and suffix.
    /// </summary>
    public class IntegerFormatProvider : BaseFormatProvider
        {
        private static IECClass s_class;
        private IntegerFormatProvider()
            {
            }

        public static IECClass GetFormatControllerClassInternal()
            {
            // After the first build, each call returns the same class object.
            if (null != s_class)
                return s_class;
            IECClass theClass = new ECClass ("IntegerClass");
            AddStandardProperties (theClass);
            AddAccuracyProperty (theClass);
            AddProperty (theClass, PropertyFormatter.FORMATTER_PREFIX, "Prefix", ECObjects.ECObjects.StringType, FormatterSortPriority.Prefix);
            AddProperty (theClass, PropertyFormatter.FORMATTER_SUFFIX, "Suffix", ECObjects.ECObjects.StringType, FormatterSortPriority.Suffix);

            string name = PropertyManager.GetLocalizedString ("IntegerFormat");
            IECInstance category = ECPropertyPane.CreateCategory ("IntegerFormatCategory", name, name, 500000, true);
            // All properties of the class, the standard ones included, are placed in the one
            // localized category.
            foreach (IECProperty prop in theClass)
                {
                ECPropertyPane.SetCategory (prop, category);
                }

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
        /// The value with the prefix and suffix of the format control.
        /// </summary>
        public static string GetFormattedInteger (long value, IECInstance formatControl)
            {
            // The accuracy property is not read here. A value of 1234 is written as its plain
            // digits in the current culture, with no group separators, and only then gets the
            // prefix and suffix.
            return ApplyPrefixSuffix (formatControl, value.ToString (CultureInfo.CurrentCulture));
            }
        }
    }
