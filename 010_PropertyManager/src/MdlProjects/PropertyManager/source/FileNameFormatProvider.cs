namespace Bentley.Properties
    {
    using System;
    using System.IO;
    using System.Text;

    using Bentley.ECObjects.Schema;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.UI;

/// <summary>
    /// Helper class providing format strings and values for general output.
    /// </summary>
    public class FileNameFormatProvider : BaseFormatProvider
    {
        /// <summary>
        /// Built on first request and cached for every later call.
        /// </summary>
        static private IECClass s_fileNameClass;

        private FileNameFormatProvider ()
            {
            }
        internal static IECClass GetFormatControllerClassInternal()
        {
            if (null != s_fileNameClass)
                return s_fileNameClass;
            IECClass fileNameClass = new ECClass ("FileNameClass");
            AddStandardProperties (fileNameClass);

            AddBooleanProperty (fileNameClass, "Path", "Path", null, null,
                false, FormatterSortPriority.FileNamePath);
            AddBooleanProperty (fileNameClass, "Root", "Root", null, null,
                false, FormatterSortPriority.FileNameRoot);
            AddBooleanProperty (fileNameClass, "Extension", "Extension", null, null,
                false, FormatterSortPriority.FileNameExtension);
            AddCaseProperty (fileNameClass);

            //  Add category info
            string name = PropertyManager.GetLocalizedString ("FileNameFormat");
            IECInstance category = ECPropertyPane.CreateCategory (
                "FileNameFormatCategory", name, name, 500000, true);
            foreach (IECProperty prop in fileNameClass)
                {
                ECPropertyPane.SetCategory (prop, category);
                }

            return s_fileNameClass = fileNameClass;
            }

        /// <summary>
        /// Returns an IECInstance which is of an IClass appropriate for this FormatController.
        /// This differs from the controller in that it has properties, but no values.
        /// </summary>
        /// <returns></returns>
        public static IECClass GetFormatControllerClass()
            {
            PropertyFormatter.Initialize();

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

            return pInstance;
            }

        /// <summary>
        /// Applies the format control information to a filename to produce
        /// a string for display.
        /// </summary>
        public static string GetFormattedString (
            string originalValue, IECInstance formatControl)
            {
            // If there is no format control, then simply return the value unaltered.
            if (null == formatControl)
                return originalValue;

            // Null or empty names come back unchanged, before any Path method sees them.
            if (String.IsNullOrEmpty (originalValue))
                return originalValue;

            // Each part is shown when its value is nonzero. A missing property uses
            // DefaultBoolean.
            bool prtPath    = 0 != (int) GetOptionalPropertyValue (
                formatControl, "Path", DefaultBoolean);

            bool prtRoot    = 0 != (int) GetOptionalPropertyValue (
                formatControl, "Root", DefaultBoolean);

            bool prtExt     = 0 != (int) GetOptionalPropertyValue (
                formatControl, "Extension", DefaultBoolean);

            // When all three parts are shown, the name is not split and rebuilt; only case
            // conversion applies.
            if (!prtPath || !prtRoot || !prtExt)
                {
                string dir = Path.GetDirectoryName (originalValue);
                string fil = Path.GetFileNameWithoutExtension (originalValue);
                string ext = Path.GetExtension (originalValue);
                StringBuilder sb = new StringBuilder ();

                // X:\Foo\Bar\Baz.DAT
                //   ----- ---       <- path mask

                if (prtPath)
                    {
                    sb.Append (dir);
                    sb.Append (Path.DirectorySeparatorChar);
                    }

                // X:\Foo\Bar\Baz.DAT
                //       --- ---    <- root mask

                if (prtRoot)
                    sb.Append (fil);

                // X:\Foo\Bar\Baz.DAT
                //            ---    <- extension mask

                if (prtExt)
                    sb.Append (ext);

                // For "X:\Foo\Bar\Baz.DAT", Root plus Extension gives "Baz.DAT", and Path alone
                // gives "X:\Foo\Bar\" followed by the separator.
                originalValue = sb.ToString ();
                }

            return ConvertCase (originalValue, formatControl);
            }

        internal static string GetDWGFormatString (
            out int requiredVersionNumber,
            int maximumVersionNumber,
            IECInstance formatControl)
            {
            StringBuilder formatString = new StringBuilder ();

            //  Ordinarily I would rely on the constants in the Format control class,
            //  but 0x04, 0x02, and 0x01 appear on both sides of the bit manipulation.
            int bitmask = 0x07;

            requiredVersionNumber = DWG_FORMAT_2005;
            string name;
            // formatControl is enumerated without a null check, so callers must pass an instance.
            // Bit 0 is Path, bit 1 is Root and bit 2 is Extension. Starting from 0x07 means a
            // property that is absent counts as shown.
            foreach (IECPropertyValue val in formatControl)
                {
                name = val.Property.Name;
                if (name.Equals ("Root"))
                    {
                    // This clears the Root bit and sets it from the value, which must be 0 or 1.
                    // For example, 7 with Root off becomes 5.
                    bitmask = (bitmask & 0x05) | (val.IntValue << 1);
                    }
                else if (name.Equals ("Path"))
                    {
                    bitmask = (bitmask & 0x06) | val.IntValue;
                    }
                else if (name.Equals ("Extension"))
                    {
                    bitmask = (bitmask & 0x03) | (val.IntValue << 2);
                    }
                }
            // With everything shown, the result starts "%fn7".
            formatString.Append ("%fn");
            formatString.Append (bitmask);

            //  Handle undisplayed properties.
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
