namespace Bentley.Properties
    {
    using Bentley.ECObjects.Schema;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.UI;

    using Bentley.MicroStation.WinForms.ECPropertyPane;
    using Bentley.MicroStation;

    /// <summary>
    /// Helper class providing format strings and values for general output.
    /// </summary>
    public class StringFormatProvider : BaseFormatProvider
        {
        /// <summary>
        /// Built on first request and cached for every later call.
        /// </summary>
        private static IECClass s_stringClass;
        private StringFormatProvider()
            {
            }
        
        public static IECClass GetFormatControllerClassInternal()
            {
            if (null != s_stringClass)
                return s_stringClass;
            IECClass stringClass = new ECClass ("StringClass");
            AddStandardProperties (stringClass);
            // Case is the only presentation property beyond the standard ones, which is why
            // IsAllDefault checks only case.
            AddCaseProperty (stringClass);
            //  Add category info
            string name = PropertyManager.GetLocalizedString ("StringFormat");
            IECInstance category = ECPropertyPane.CreateCategory (
                "StringFormatCategory", name, name, 500000, true);
            foreach (IECProperty prop in stringClass)
                {
                ECPropertyPane.SetCategory (prop, category);
                }

            return s_stringClass = stringClass;
            }

        /// <summary>
        /// Returns an IECInstance which is of an IECFormatController. 
        /// This has the same set of properties as the controller. 
        /// </summary>
        /// <returns></returns>
        public static IECClass GetFormatControllerClass()
            {
            PropertyFormatter.Initialize();

            return GetFormatControllerClassInternal();
            }

        /// <summary>
        /// Create an IECInstance which is an IECFormatController.
        /// </summary>
        public static IECInstance CreateFormatControllerInstance (int mode, bool initializeAll)
            {
            IECClass pChainClass = GetFormatControllerClass ();

            // The instance is returned as created; InitializeAllInInstance is not applied here.
            return pChainClass.CreateInstance ();
            }

        /// <summary>
        /// Convert a string to the desired presentation.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="formatControl"></param>
        /// <returns></returns>
        public static string GetFormattedString (
            string value,
            IECInstance formatControl)
            {
            // Only case conversion applies to strings.
            return ConvertCase (value, formatControl);
            }

        /// <summary>
        /// Tells whether the supplied format values 
        /// agree with the default as to presentation.
        /// </summary>
        public static bool IsAllDefault (IECInstance formatControl)
            {
            // Because case is the only presentation property, default case means the whole control
            // is default.
            return IsCaseDefault (formatControl);
            }

        internal static IECSchema Schema
            {
            get { return PropertyFormatter.Schema; }
            }
        }
    }
