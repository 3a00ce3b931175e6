/*
 * Builds a cached controller class for boolean display, with a word-style pick list, a case
 * setting and one shared category. It then uses an instance of that class to turn a bool into
 * display text or into a DWG format string. The class is built once into a static field, so every
 * later call returns the same object, and the public getter runs PropertyFormatter.Initialize
 * before handing it out. GetFormattedString reads the chosen word style and picks a word pair. It
 * localizes the word unless a supplied translation instance was used, then applies the case
 * setting.
 */
namespace Bentley.Properties
    {
    using Bentley.ECObjects.Schema;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.UI;

    using Bentley.MicroStation.WinForms.ECPropertyPane;
    using Bentley.MicroStation;
    using System.Text;

    /// <summary>
    /// Helper class providing format strings and values for general output.
    /// </summary>
    public class BooleanFormatProvider : BaseFormatProvider
        {
        /// <summary>
        /// Filled on the first call to GetFormatControllerClassInternal and returned unchanged
        /// afterwards, so all controller instances share one class definition.
        /// </summary>
        private static IECClass s_booleanClass;
        /// <summary>
        /// Every member is static; the private constructor keeps the type from being instantiated.
        /// </summary>
        private BooleanFormatProvider()
            {
            }
        
        public static IECClass GetFormatControllerClassInternal()
            {
            if (null != s_booleanClass)
                return s_booleanClass;
            // Standard properties go in first, before the provider-specific ones added below.
            IECClass booleanClass = new ECClass ("BooleanClass");
            AddStandardProperties (booleanClass);

            // The values below are referenced in DWG format, so they're not mergeable.
            int[] values = new int[] { 0, 1, 2, 3, 4 };
            // Parallel to values by position: ParensDefault pairs with 0, TrueFalse with 1, YesNo
            // with 2, OnOff with 3 and EnabledDisabled with 4, and the switch in
            // GetFormattedString uses the same numbers.
            string[] options = new string[] {
                PropertyManager.GetLocalizedString ("ParensDefault"),
                PropertyManager.GetLocalizedString ("TrueFalse"),
                PropertyManager.GetLocalizedString ("YesNo"),
                PropertyManager.GetLocalizedString ("OnOff"),
                PropertyManager.GetLocalizedString ("EnabledDisabled")
                };
            // BoolWord stores the chosen integer and is shown as a pick list of the localized
            // options.
            AddProperty (booleanClass, "BoolWord", "DisplayAs",
                ECObjects.ECObjects.IntegerType,
                FormatterSortPriority.BooleanWord,
                true, options, values);

            AddCaseProperty (booleanClass);

            //  Add category info
            string name = PropertyManager.GetLocalizedString ("BooleanFormat");
            IECInstance category = ECPropertyPane.CreateCategory (
                "BooleanFormatCategory", name, name, 500000, true);
            // Only the properties present at this point get the boolean category.
            foreach (IECProperty prop in booleanClass)
                {
                ECPropertyPane.SetCategory (prop, category);
                }

            return s_booleanClass = booleanClass;
            }

        /// <summary>
        /// Returns an IECInstance which is of an IClass appropriate for this FormatController.
        /// This differs from the controller in that it has properties, but no values.
        /// </summary>
        public static IECClass GetFormatControllerClass()
            {
            PropertyFormatter.Initialize();

            return GetFormatControllerClassInternal();
            }

        /// <summary>
        /// Create an IECInstance which is an IECFormatController. Default intepretation
        /// of "initialize all" is "on".
        /// </summary>
        public static IECInstance CreateFormatControllerInstance (int mode, bool initializeAll)
            {
            IECClass pChainClass = GetFormatControllerClass ();
            IECInstance pInstance = pChainClass.CreateInstance ();

            // The false third argument differs from the coordinate provider, which passes true.
            InitializeAllInInstance (initializeAll, pInstance, false);

            return pInstance;
            }

        /// <summary>
        /// Produce a translated string, falling back to language-neutral bool words.
        /// </summary>
        public static string GetFormattedString (bool value, IECInstance formatControl,
            IECInstance defaultTranslation)
            {
            // When the controller or its BoolWord value is absent, DefaultBoolWord is used; the
            // result is cast to int for the switch.
            int boolWord = (int) GetOptionalPropertyValue (formatControl,
                "BoolWord", DefaultBoolWord);

            bool translated = false;
            string boolString;
            // Example: boolWord 3 with value false gives "Off", which is then localized and
            // case-converted.
            switch (boolWord)
                {
                case 1:
                    boolString = value ? "True" : "False";
                    break;
                case 2:
                    boolString = value ? "Yes" : "No";
                    break;
                case 3:
                    boolString = value ? "On" : "Off";
                    break;
                case 4:
                    boolString = value ? "Enabled" : "Disabled";
                    break;
                // Covers 0 and any number outside 1–4.
                default:
                    {
                    // DEFAULT: TRUE / FALSE  translate if possible
                    string trueString = "True";
                    string falseString = "False";
                    // When a translation instance is supplied, its TrueString and FalseString are
                    // used as-is, and the translated flag skips the localization lookup below.
                    if (null != defaultTranslation)
                        {
                        trueString = defaultTranslation ["TrueString"].StringValue;
                        falseString = defaultTranslation ["FalseString"].StringValue;
                        translated = true;
                        }
                    boolString = value ? trueString : falseString;
                    }
                    break;
                }

            // The English words serve as keys into the localized strings.
            if (!translated)
                boolString = PropertyManager.GetLocalizedString (boolString);

            return ConvertCase (boolString, formatControl);
            }

        internal static string GetDWGFormatString (
            out int requiredVersionNumber,
            int maximumVersionNumber,
            IECProperty property,
            IECInstance formatControl)
            {
            StringBuilder formatString = new StringBuilder ();

            // "BoolWords30F2;%Ld" is the string in MicroStation.rsc for True/False
            string fromAttribute = GetDWGFormatFromAttribute (property);
            // Sets a baseline that AppendGeneralPropertiesToDwgFormatString may raise through its
            // ref parameter.
            requiredVersionNumber = DWG_FORMAT_2005;
            // A format given as an attribute on the property takes precedence over the
            // controller's BoolWord setting.
            if (null != fromAttribute)
                formatString.Append (fromAttribute);
            else if (null != formatControl)
                {
                IECPropertyValue formatIndex = null;
                formatIndex = formatControl ["BoolWord"];
                if (!formatIndex.IsNull)
                    {
                    // The BoolWord number is appended as text; for example, 2 becomes "2".
                    formatString.Append (formatIndex.StringValue);
                    }
                }

            //  Process non-displayed attributes
            AppendGeneralPropertiesToDwgFormatString (
                ref requiredVersionNumber,
                formatString,
                maximumVersionNumber,
                formatControl);

            return formatString.ToString ();
            }
        internal static IECSchema Schema
            {
            get { return PropertyFormatter.Schema; }
            }
        }
    }
