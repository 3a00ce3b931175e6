/*
 * Builds and caches two EC classes for distance formatting. The DGN class carries a label format,
 * master and secondary unit specs and an accuracy; the DWG class carries an LuFmt code; both also
 * get standard and general format properties. Formatting passes the value to CoordinateFormatter
 * on the DWG or the DGN path, chosen by whether the instance's class is the cached DWG class, then
 * applies prefix and suffix. Mode conversion creates a fresh instance of the target class, copies
 * general properties and translates storage format, accuracy and label mode. The DWG format string
 * comes from the LuFmt code plus general properties, and editor support hides properties on the
 * shared class according to LuFmt.
 */
using System;
using System.Text;
using Bentley.Internal.MicroStation.Interop;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;

namespace Bentley.Properties
    {
    /// <summary>
    /// Static-only provider with a private constructor; it keeps a separately cached controller
    /// class for each mode.
    /// </summary>
    public class DistanceFormatProvider : BaseFormatProvider
        {
        /// <summary>
        /// Class named "DistanceClass", used in DGN mode and built once.
        /// </summary>
        static IECClass s_dgnDistanceClass;
        /// <summary>
        /// Class named "DDist", used in DWG mode. GetFormattedString compares an instance's class
        /// against this exact object.
        /// </summary>
        static IECClass s_dwgDistanceClass;

        private DistanceFormatProvider()
            {
            }

        /**
        * Add the properties needed to do appropriate distance formatting for DGN.
        * Note this does not add general format properties.
        *
        * @param distanceClass
        */
        static internal void AddDGNDistanceProperties (IECClass distanceClass)
            {
            // These selector values and the localized descriptions below are parallel arrays: the
            // i-th description labels the i-th option, so both must change together.
            int[] labelSelectors = new int[]
            {
                (int) MSDistanceLabelOptions.UseActiveSetting,
                (int) MSDistanceLabelOptions.ShowMasterUnitsLabel,
                (int) MSDistanceLabelOptions.ShowMasterUnitsCustomLabel,
                (int) MSDistanceLabelOptions.ShowSubUnitLabel,
                (int) MSDistanceLabelOptions.ShowSubUnitCustomLabel,
                (int) MSDistanceLabelOptions.ShowMasterAndSubUnitLabel,
                (int) MSDistanceLabelOptions.ShowMasterCustomAndSubUnitCustomLabel
            };

            // Description for the dropdown that contains the labeling options
            string[] labelDescription = new string[]
                {
                    PropertyManager.GetLocalizedString ("UseActiveSettings"),
                    PropertyManager.GetLocalizedString ("MU"),
                    PropertyManager.GetLocalizedString ("MUlabel"),
                    PropertyManager.GetLocalizedString ("SU"),
                    PropertyManager.GetLocalizedString ("SUlabel"),
                    PropertyManager.GetLocalizedString ("MUSU"),
                    PropertyManager.GetLocalizedString ("MUlabelSUlabel")
                };

            IECProperty property;

            // The stored value is one of the MSDistanceLabelOptions values above, as
            // ConvertDistancePropertiesToMode writes, not a position in the list.
            property = AddProperty (distanceClass, "LabelFormat", "LabelFormat", ECObjects.ECObjects.IntegerType, FormatterSortPriority.ShowLabel,
                            true, labelDescription, labelSelectors);

            // Master and secondary unit specs come first; the Accuracy property is added after
            // them.
            AddUnitsInfo (distanceClass, "Master", "MasterUnits", true, false, FormatterSortPriority.MasterUnitsSpec);
            AddUnitsInfo (distanceClass, "Secondary", "SecondaryUnits", true, false, FormatterSortPriority.SecondaryUnitsSpec);
            AddAccuracyProperty (distanceClass);
            }

        /**
        * Add the properties needed to do a distance property for DWG.
        *
        * @param distanceClass
        */
        static internal void AddDWGDistanceProperties (IECClass distanceClass)
            {
            // The DWG class adds only LuFmt here; HideUnusedProperties later shows or hides other
            // properties according to its value.
            AddDwgLuFormat (distanceClass);
            }

        internal static IECClass GetDGNFormatControllerClass ()
        {
            // Later calls return the same class object, so changes made to it, such as hidden
            // flags, are seen by every instance.
            if (null != s_dgnDistanceClass)
                return s_dgnDistanceClass;

            IECClass distanceClass = new ECClass ("DistanceClass");
            AddStandardProperties (distanceClass);
            AddDGNDistanceProperties (distanceClass);

            // Add the distance properties to a category
            string category = PropertyManager.GetLocalizedString ("LinearUnitsFormat");
            // Only properties added before this point go into the category; the general properties
            // added after the loop are not touched by it.
            IECInstance distanceCategory = ECPropertyPane.CreateCategory ("LinearUnitsFormatCategory",
                                    category, category, 500000, true);

            foreach (IECProperty property in distanceClass)
                {
                ECPropertyPane.SetCategory (property, distanceCategory);
                }

            // Add the general properties
            AddGeneralFormatProperties (distanceClass, false, true, true, false, false);

            // The cached class also decides mode in ConvertFormatControlToMode, which compares by
            // its name.
            return s_dgnDistanceClass = distanceClass;
        }

        internal static IECClass GetDWGFormatControllerClass()
        {
            if (null != s_dwgDistanceClass)
                return s_dwgDistanceClass;

            // The name "DDist" must match the names tested in ConvertFormatControlToMode and
            // HideUnusedProperties.
            IECClass distanceClass = new ECClass ("DDist");
            AddStandardProperties (distanceClass);
            AddDWGDistanceProperties (distanceClass);

            // Add the distance properties to a category
            string category = PropertyManager.GetLocalizedString ("LinearUnitsFormat");
            IECInstance distanceCategory = ECPropertyPane.CreateCategory ("LinearUnitsFormatCategory",
                                    category, category, 500000, true);

            // As with the DGN class, only the standard and LuFmt properties are categorized here.
            foreach (IECProperty property in distanceClass)
                {
                ECPropertyPane.SetCategory (property, distanceCategory);
                }

            // Add the general properties
            AddGeneralFormatProperties (distanceClass, true, true, true, false, false);

            return s_dwgDistanceClass = distanceClass;
        }

        /// <summary>
        ///  Return an IECClass that is used to control how distance values are formatted for display and string values.
        /// Use this IECClass to create IECInstances that are used to control formatting of distance values.
        /// </summary>
        /// <param name="mode"> 0 = DGN and 1 = DWG</param>
        /// <returns>IECClass</returns>
        public static IECClass GetFormatControllerClassInternal (int mode)
            {
            // Any mode other than ModeDgn selects the DWG class.
            if (ModeDgn == mode)
                return GetDGNFormatControllerClass ();
            else
                return GetDWGFormatControllerClass ();
            }

        /// <summary>
        /// Return an IECClass that is used to control how distance values are formatted for display and string values.
        /// Use this IECClass to create IECInstances that are used to control formatting of distance values.
        /// </summary>
        /// <param name="mode">0 = DGN and 1 = DWG</param>
        /// <returns></returns>
        public static IECClass GetFormatControllerClass (int mode)
            {
            // Initializes PropertyFormatter before building; the Internal method skips this step.
            PropertyFormatter.Initialize ();
            return GetFormatControllerClassInternal (mode);
            }

        /// <summary>
        /// Create an IECInstance based on the Distance Format Controller class that can be used to control
        /// formatting of distance values.
        /// </summary>
        /// <param name="mode">0 = DGN and 1 = DWG</param>
        /// <param name="initializeAll"></param>
        /// <returns></returns>
        public static IECInstance CreateFormatControllerInstance (int mode, bool initializeAll)
            {
            IECClass formatControllerClass = GetFormatControllerClass (mode);
            IECInstance rvalue = formatControllerClass.CreateInstance ();
            InitializeAllInInstance (initializeAll, rvalue, true);

            return rvalue;
            }

        /// <summary>
        /// Return a formtted string for the value based on the given IECInstance.
        /// </summary>
        /// <param name="interpretAsDWG"></param>
        /// <param name="applyPrefixSuffix"></param>
        /// <param name="value"></param>
        /// <param name="formatControl"></param>
        /// <returns></returns>
        internal static string GetFormattedString (bool interpretAsDWG, bool applyPrefixSuffix, double value, IECInstance formatControl, ModelReference modelRef)
            {
            string rvalue;
            if (interpretAsDWG)
                {
                // The same -1 and false arguments are passed on both paths.
                rvalue = CoordinateFormatter.CoordinateToStringForDWG (value, modelRef, formatControl, -1, false);
                }
            else
                {
                rvalue = CoordinateFormatter.CoordinateToString (value, modelRef, formatControl, -1, false);
                }

            // Prefix and suffix are added after numeric formatting, so they wrap the whole
            // formatted number.
            if (applyPrefixSuffix)
                {
                rvalue = ApplyPrefixSuffix (formatControl, rvalue);
                }
            return rvalue;
            }

        /// <summary>
        /// Return a formtted string for the value based on the given IECInstance.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="formatControl"></param>
        /// <returns></returns>
        internal static string GetFormattedString (double value, IECInstance formatControl, ModelReference modelRef)
            {
            // A null controller is formatted on the DGN path. Otherwise DWG applies only when the
            // instance's class is the cached "DDist" object itself, so a separately created class
            // with the same name takes the DGN path.
            bool isDWG = false;
            if (null != formatControl)
                isDWG = formatControl.ClassDefinition == s_dwgDistanceClass;

            // This overload always applies prefix and suffix.
            return GetFormattedString (isDWG, true, value, formatControl, modelRef);
            }

        /// <summary>
        /// After the base conversion, properties are hidden according to LuFmt; the refresh flag is
        /// not needed here.
        /// </summary>
        internal static IECInstance ConvertToEditorPropertyValues (IECInstance inputInstance)
            {
            if (null == inputInstance)
                return null;

            inputInstance = BaseFormatProvider.ConvertToEditorPropertyValues (inputInstance);

            bool dummy;
            HideUnusedProperties (out dummy, inputInstance);
            return inputInstance;
            }

        internal static void ConvertDistancePropertiesToMode (int mode, IECInstance newFormatControl, IECInstance oldFormatControl)
            {
            // DWG to DGN: LuFmt picks the storage format, the accuracy source and the label mode,
            // and a non-negative old Accuracy overrides the accuracy. DGN to DWG: the DGN Accuracy
            // value is split into a storage format and a precision.
            if (mode == ModeDgn)
                {
                // convert to DGN
                IECPropertyValue value1 = oldFormatControl["LuFmt"];
                // Defaults used when LuFmt is null: decimal, accuracy 6 and the active label
                // setting, with 6 then converted by GetAccuracyIndex.
                int accuracy = 6;
                int dgnStorageFormat = (int) MSNumericOptions.Decimal;
                int lfMode = (int) MSDistanceLabelOptions.UseActiveSetting;

                if (!value1.IsNull)
                    {
                    IECPropertyValue value;
                    value = oldFormatControl["LuFmt"];
                    int dwgStorageFormat = value.IsNull ? (int) DgnLinearFormatOption.Active : value.IntValue;
                    // Values not listed keep the defaults. Engineering and Architectural map to
                    // labels showing master and sub units; the others map to the master label
                    // only.
                    switch (dwgStorageFormat)
                        {
                        case (int) DgnLinearFormatOption.Scientific:
                            dgnStorageFormat = (int) MSNumericOptions.Scientific;
                            accuracy = GetAccuracyForDwgToDgn ();
                            lfMode = (int) MSDistanceLabelOptions.ShowMasterUnitsLabel;
                            break;
                        case (int) DgnLinearFormatOption.Decimal:
                            dgnStorageFormat = (int) MSNumericOptions.Decimal;
                            accuracy = GetAccuracyForDwgToDgn ();
                            lfMode = (int) MSDistanceLabelOptions.ShowMasterUnitsLabel;
                            break;
                        case (int) DgnLinearFormatOption.Engineering:
                            dgnStorageFormat = (int) MSNumericOptions.Decimal;
                            accuracy = GetAccuracyForDwgToDgn ();
                            lfMode = (int) MSDistanceLabelOptions.ShowMasterCustomAndSubUnitCustomLabel;
                            break;
                        case (int) DWGLinearFormat.Architectural:
                            dgnStorageFormat = (int) MSNumericOptions.Fractional;
                            accuracy = GetAccuracyForDwgToDgn ();
                            lfMode = (int) MSDistanceLabelOptions.ShowMasterCustomAndSubUnitCustomLabel;
                            break;
                        case (int) DgnLinearFormatOption.Fractional:
                            dgnStorageFormat = (int) MSNumericOptions.Fractional;
                            accuracy = GetAccuracyForDwgToDgn ();
                            lfMode = (int) MSDistanceLabelOptions.ShowMasterUnitsLabel;
                            break;
                        // -1 means no explicit accuracy and skips the index conversion below,
                        // unless an old Accuracy overrides it.
                        case (int) DgnLinearFormatOption.Active:
                            dgnStorageFormat = (int) MSNumericOptions.Active;
                            accuracy = -1;
                            lfMode = (int) MSDistanceLabelOptions.UseActiveSetting;
                            break;
                        }
                    }

                // Check for old Accuracy property first
                value1 = oldFormatControl["Accuracy"];
                // A negative stored accuracy is ignored. With LuFmt Decimal and an old Accuracy of
                // 4, accuracy becomes 4 and is then converted by GetAccuracyIndex with the decimal
                // storage format.
                if (!value1.IsNull)
                    {
                    int accValue = value1.IntValue;
                    if (accValue >= 0)
                        accuracy = accValue;
                    }

                IECPropertyValue value2;
                value2 = newFormatControl["LabelFormat"];
                value2.IntValue = lfMode;

                // setup accuracy
                if (accuracy != -1)
                    {
                    // Get the DGN accuracy from the DWG accuracy
                    accuracy = GetAccuracyIndex (dgnStorageFormat, accuracy);
                    }

                // The DGN Accuracy holds either the index from GetAccuracyIndex or -1.
                value2 = newFormatControl["Accuracy"];
                value2.IntValue = accuracy;
                }
            else
                {
                // DGN to DWG. If the old Accuracy is null, neither Accuracy nor LuFmt is written,
                // and both keep the values they had when the instance was created.
                int accuracy = -1;
                int dwgStorageFormat = (int)DgnLinearFormatOption.Active;
                IECPropertyValue value1 = oldFormatControl["Accuracy"];
                if (!value1.IsNull)
                    {
                    // Get the special accuracy property from the DGN accuracy property
                    GetFormatAndPrecision (out dwgStorageFormat, out accuracy, value1.IntValue);
                    // Only decimal and fractional keep their kind; any other format from
                    // GetFormatAndPrecision becomes Scientific.
                    if ((int)MSNumericOptions.Decimal == dwgStorageFormat)
                        dwgStorageFormat = (int)DgnLinearFormatOption.Decimal;
                    else if ((int)MSNumericOptions.Fractional == dwgStorageFormat)
                        dwgStorageFormat = (int)DgnLinearFormatOption.Fractional;
                    else
                        dwgStorageFormat = (int)DgnLinearFormatOption.Scientific;

                    // A precision of -1 leaves the new Accuracy untouched, but LuFmt is still
                    // written.
                    if (-1 != accuracy)
                        {
                        value1 = newFormatControl["Accuracy"];
                        value1.IntValue = accuracy;
                        }

                    value1 = newFormatControl["LuFmt"];
                    value1.IntValue = dwgStorageFormat;
                    }
                }
            }

        /// <summary>
        /// Null gives null. When the class name already matches the target mode, the same instance
        /// is returned, not a copy. Otherwise a new instance is created without full
        /// initialization, general properties are copied, and then the distance properties are
        /// converted.
        /// </summary>
        internal static IECInstance ConvertFormatControlToMode (int mode, IECInstance oldFormatControl)
            {
            if (null == oldFormatControl)
                return null;

            // Holds the target class name for either mode, despite its name.
            string dwgName = "DistanceClass";
            if (mode != ModeDgn)
                dwgName = "DDist";

            string oldName = ((IECNamed) oldFormatControl.ClassDefinition).Name;
            if (oldName.Equals (dwgName))
                return oldFormatControl;

            IECInstance newFormatControl = DistanceFormatProvider.CreateFormatControllerInstance (mode, false);

            // Copy all of the general format properties to the new formatter
            BaseFormatProvider.CopyGeneralFormatProperties (newFormatControl, oldFormatControl, false, false, false, false);

            // Copy all of the area or distance format properties to the new formatter
            ConvertDistancePropertiesToMode (mode, newFormatControl, oldFormatControl);

            return newFormatControl;
            }

        /// <summary>
        /// Expects a DWG-mode instance. requiredVersionNumber starts at a base constant and is
        /// passed by ref to the general-property step, which may change it.
        /// </summary>
        internal static string GetDWGFormatStringFromDWGFormat (out int requiredVersionNumber, int maximumVersionNumber,
                                IECInstance formatControl)

            {
                StringBuilder builder = new StringBuilder ();
                requiredVersionNumber = DWG_FORMAT_2005;

                IECPropertyValue propValue = formatControl["LuFmt"];
                if (!propValue.IsNull)
                    {
                    string linfmt;
                    // LuFmt codes 1 to 6 map to fixed format strings; any other value appends
                    // nothing.
                    switch (propValue.IntValue)
                        {
                        case 1:
                            linfmt = "%lu1";
                            break;
                        case 2:
                            linfmt = "%lu2";
                            break;
                        case 3:
                            linfmt = "%lu3";
                            break;
                        case 4:
                            linfmt = "%lu4";
                            break;
                        case 5:
                            linfmt = "%lu5";
                            break;
                        case 6:
                            linfmt = "%.30q0";
                            break;
                        default:
                            linfmt = "";
                            break;
                        }
                    builder.Append (linfmt);
                    }
                else
                    {
                    // A null LuFmt gets the same string as code 6.
                    builder.Append ("%.30q0");
                    }

                AppendGeneralPropertiesToDwgFormatString (ref requiredVersionNumber, builder, maximumVersionNumber,
                                                                formatControl);
                return builder.ToString ();
            }

        internal static string GetDWGFormatString (out int requiredVersionNumber, int maximumVersionNumber,
                                IECInstance formatControl)

            {
                // Make sure this is a DWG mode IECInstance
                formatControl = ConvertFormatControlToMode (ModeDwg, formatControl);

                // formatControl may be the caller's own instance when it was already in DWG mode.
                return GetDWGFormatStringFromDWGFormat (out requiredVersionNumber, maximumVersionNumber, formatControl);
            }

        /// <summary>
        /// Sets hidden flags on the shared class rather than on the instance, so the result affects
        /// every instance of that class. It acts only on classes named "DDist" or "DCoord" and sets
        /// refresh to true for them; for any other class, refresh stays false and nothing changes.
        /// </summary>
        static IECInstance HideUnusedProperties (out bool refresh, IECInstance instance)
        {

            IECClass formatClass = instance.ClassDefinition;
            refresh = false;
            string formatClassName = ((IECNamed)formatClass).Name;
            bool isDWGDistanceOrCoordinateProvider = (formatClassName.Equals("DDist") || formatClassName.Equals ("DCoord") );

            if (isDWGDistanceOrCoordinateProvider)
                {
                // A missing LuFmt is read as the Null option.
                int luFmt = (int)GetOptionalPropertyValue (instance, "LuFmt", (int)DgnLinearFormatOption.Null);
                bool hideCF = false;
                bool hideZeroUnits = false;
                bool hideDecimalSeparator = false;
                bool hideCommaFormat = false;
                bool hideLeadingAndTrailingZeros = false;
                // Accuracy starts hidden and is shown only for the Decimal format.
                bool hideAccuracy = true;

                refresh = true;
                switch (luFmt)
                    {
                    case (int)DgnLinearFormatOption.Scientific:
                        hideZeroUnits = true;
                        break;
                    case (int)DgnLinearFormatOption.Decimal:
                        hideZeroUnits = true;
                        hideAccuracy = false;
                        break;
                    case (int)DWGLinearFormat.Architectural:
                        hideDecimalSeparator = true;
                        hideLeadingAndTrailingZeros = true;
                        break;
                    case (int)DgnLinearFormatOption.Fractional:
                        hideZeroUnits = true;
                        hideLeadingAndTrailingZeros = true;
                        hideDecimalSeparator = true;
                        break;
                    // With no format chosen, comma format, decimal separator, zero units and CF
                    // are hidden.
                    case (int)DgnLinearFormatOption.Null:
                        hideCF = true;
                        hideZeroUnits = true;
                        hideDecimalSeparator = true;
                        hideCommaFormat = true;
                        break;
                    case (int)DgnLinearFormatOption.Active:
                        hideZeroUnits = true;
                        hideLeadingAndTrailingZeros = true;
                        break;
                    // Any other value hides nothing but Accuracy.
                    default:
                        break;
                    }
                SetHidden (formatClass, "Accuracy", hideAccuracy);
                SetHidden (formatClass, "TS", hideCommaFormat);
                SetHidden (formatClass, "DecimalSeparator", hideDecimalSeparator);
                SetHidden (formatClass, "TrailingZeros", hideLeadingAndTrailingZeros);
                SetHidden (formatClass, "LeadingZero", hideLeadingAndTrailingZeros);
                SetHidden (formatClass, "ZMU", hideZeroUnits);
                SetHidden (formatClass, "ZSU", hideZeroUnits);
                SetHidden (formatClass, "CF", hideCF);
                }


            return instance;
            }

        /// <summary>
        /// Only an LuFmt change re-evaluates the hidden properties; refresh reports whether the
        /// pane should be redrawn.
        /// </summary>
        internal static void HandlePropertyValueChanged (out bool refresh, IECPropertyValue propValue)
            {
            string name = ((IECNamed) propValue.Property).Name;
            if (name.Equals("LuFmt"))
                {
                DistanceFormatProvider.HideUnusedProperties (out refresh, propValue.Instance);
                return;
                }
            refresh = false;
            }
            
        internal static IECSchema Schema
            {
            // Uses the schema owned by PropertyFormatter.
            get { return Properties.PropertyFormatter.Schema; }
            }
        }
    }
