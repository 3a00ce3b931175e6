/*
 * Builds and caches the EC class describing the format options for enumerated values: the standard
 * properties, accuracy, prefix and suffix, all placed in one localized category. The class name
 * comes from PropertyFormatter.FORMATTER_DWG_ENUMERATED_CLASS rather than a literal.
 * GetFormatControllerClass runs PropertyFormatter.Initialize before returning the cached class,
 * and CreateFormatControllerInstance creates an instance of it and initializes that instance.
 */
using System;
using System.Globalization;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.Properties
    {
    /// <summary>
    /// Format provider for enumerated (integer list) values: accuracy (digits after the decimal separator), prefix and suffix.
    /// </summary>
    public class EnumeratedFormatProvider : BaseFormatProvider
        {
        private static IECClass s_class;
        private EnumeratedFormatProvider()
            {
            }

        public static IECClass GetFormatControllerClassInternal()
            {
            // Once built, the same class object is returned on every later call.
            if (null != s_class)
                return s_class;
            IECClass theClass = new ECClass (PropertyFormatter.FORMATTER_DWG_ENUMERATED_CLASS);
            AddStandardProperties (theClass);
            AddAccuracyProperty (theClass);
            AddProperty (theClass, PropertyFormatter.FORMATTER_PREFIX, "Prefix", ECObjects.ECObjects.StringType, FormatterSortPriority.Prefix);
            AddProperty (theClass, PropertyFormatter.FORMATTER_SUFFIX, "Suffix", ECObjects.ECObjects.StringType, FormatterSortPriority.Suffix);

            string name = PropertyManager.GetLocalizedString ("EnumeratedFormat");
            IECInstance category = ECPropertyPane.CreateCategory ("EnumeratedFormatCategory", name, name, 500000, true);
            // Each property added above is moved into the category just created, so the pane shows
            // them as one group.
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
            // The instance is created from the class returned after initialization, so the
            // formatters are registered before any instance exists.
            IECInstance pInstance = GetFormatControllerClass ().CreateInstance ();
            InitializeAllInInstance (initializeAll, pInstance, false);
            return pInstance;
            }
        }
    }
