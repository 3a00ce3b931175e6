/*
 * Builds the format-control schema for the property formatters and converts instances between an
 * editor form and a stored form. The Add methods put integer, double and string properties onto an
 * EC class, each with a sort priority, an optional pick list and, for the general settings, one
 * shared category. The editor form fills null displayed properties with the static Default values,
 * while the stored form keeps only non-null values that differ from them, so HasDefaultValue and
 * ChangeNullToDefaultValue rely on the same names and numbers. Units are stored as separate base,
 * system, numerator, denominator and label values and are turned back into a unit number after
 * loading. The helpers also apply case and prefix/suffix text to output strings, and they encode
 * the general settings as a DWG format string, raising the required DWG version when a code needs
 * the later format.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;

using Bentley.Internal.MicroStation;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.Properties
{
    public partial class BaseFormatProvider
    {
        internal const int  WORKMODE_DGN                        = 0;    // designfile database mode
        internal const int  WORKMODE_DWG                        = 1;    // Dwg database mode

        // Native UnitStandards in modeltable.h
        internal const int  LUNone                              = -1;
        internal const int  LU1Scientific                       = 1;
        internal const int  LU2Decimal                          = 2;
        internal const int  LU3Engineering                      = 3;
        internal const int  LU4Architectural                    = 4;
        internal const int  LU5Fractional                       = 5;
        internal const int  LU6Current                          = 6;

        /// <summary>
        /// These codes run from 0 to 5, while the LU codes above run from 1 to 6 with -1 for none;
        /// AU5Current and LU6Current are each the last value of their set.
        /// </summary>
        internal const int  AU0DecimalDegrees                   = 0;
        internal const int  AU1DegMinSec                        = 1;
        internal const int  AU2Grads                            = 2;
        internal const int  AU3Rads                             = 3;
        internal const int  AU4Surveyors                        = 4;
        internal const int  AU5Current                          = 5;

        /// <summary>
        /// Label selector codes run from -1, the default choice, up to 5.
        /// </summary>
        internal const int  UNIT_LABEL_DEFAULT                  = -1;
        internal const int  UNIT_LABEL_MU                       = 0;
        internal const int  UNIT_LABEL_MU_LABEL                 = 1;
        internal const int  UNIT_LABEL_SU                       = 2;
        internal const int  UNIT_LABEL_SU_LABEL                 = 3;
        internal const int  UNIT_LABEL_MU_SU                    = 4;
        internal const int  UNIT_LABEL_MU_SU_LABEL              = 5;

        internal const int  UNIT_FORMAT_MUSU                    = 0;
        internal const int  UNIT_FORMAT_MU                      = 1;
        internal const int  UNIT_FORMAT_MUSUPU                  = 2;
        internal const int  UNIT_FORMAT_SU                      = 3;

        /// <summary>
        /// GetAccuracyIndex and GetFormatAndPrecision use these modes to split one stored accuracy
        /// index into bands: decimal is 0 to 10, fractional is 11 to 20, and scientific is 21 and
        /// above.
        /// </summary>
        internal const int  ACCURACY_MODE_Decimal               = 0;
        internal const int  ACCURACY_MODE_Fractional            = 1;
        internal const int  ACCURACY_MODE_Scientific            = 2;

        /// <summary>
        /// AppendGeneralPropertiesToDwgFormatString starts from 15 and raises the required version
        /// to 16 whenever it writes a code that only the later format takes, which it does only
        /// when the caller's maximum is above 15.
        /// </summary>
        internal const int  DWG_FORMAT_2005                     = 15;
        internal const int  DWG_FORMAT_2006                     = 16;

        /// <summary>
        /// These are bit flags OR-ed into the number written after %zs. Each one is set when the
        /// matching show/hide property holds 0; for example, hiding both leading and trailing zeros
        /// gives 4 | 8 = 12.
        /// </summary>
        internal const int  ZERO_SUPPRESSION_LEADING            = 4;
        internal const int  ZERO_SUPPRESSION_TRAILING           = 8;
        internal const int  ZERO_SUPPRESSION_MASTER_UNITS       = 1;
        internal const int  ZERO_SUPPRESSION_SECONDARY_UNITS    = 2;

        /// <summary>
        /// Negative sentinel unit numbers share the Units pick list with real unit numbers. The
        /// serialization helpers leave the two active choices untouched and carry the acres choice
        /// as the label ACRES.
        /// </summary>
        internal const int  USE_ACTIVE_MASTER_UNITS             = -1;
        internal const int  USE_ACTIVE_SECONDARY_UNITS          = -2;
        internal const int  USE_ACRES                           = -3;

        /// <summary>
        /// Sentinel values for an AU format setting; they are negative, like the unit sentinels
        /// above.
        /// </summary>
        internal const int  USE_ACTIVE_AU_FORMAT                = -1;
        internal const int  USE_NO_AU_FORMAT                    = -2;

        /// <summary>
        /// GetCoordinateSelection tests these bit masks against the Coordinates property.
        /// </summary>
        internal const int  COORDINATE_MASK_X                   = 1;
        internal const int  COORDINATE_MASK_Y                   = 2;
        internal const int  COORDINATE_MASK_Z                   = 4;

        // IECInstance representing the 'General Format' category (will get created as needed.)
        private static IECInstance s_generalFormatCategory = null;

        /// <summary>
        /// HasDefaultValue, ChangeNullToDefaultValue and the unit serialization helpers all share
        /// these defaults. They are static fields rather than constants, so changing one shifts
        /// what counts as default everywhere at once. -1 is the UseActiveSettings entry of the
        /// Accuracy pick list.
        /// </summary>
        internal static int DefaultUseActiveSetings             = -1;
        /// <summary>
        /// 1 is the Show entry of the show/hide pick lists that AddBooleanProperty builds without a
        /// default entry, so a value of 1 counts as default for the zero-display properties.
        /// </summary>
        internal static int DefaultShowZero                     = 1;
        /// <summary>
        /// 1 is the true entry of the boolean pick lists.
        /// </summary>
        internal static int DefaultBoolean                      = 1;
        internal static int DefaultCase                         = 0;
        /// <summary>
        /// -2 matches the ParensNone entry at the head of the LuFmt pick list.
        /// </summary>
        internal static int DefaultLuFormat                     = -2;
        /// <summary>
        /// 0x2E is 46, the Period entry of the DecimalSeparator pick list; the DWG encoder also
        /// writes nothing for this value.
        /// </summary>
        internal static int DefaultDecimalSeparator             = 0x2E;
        /// <summary>
        /// 0 is the ParensNone entry of the TS pick list, meaning no thousands separator.
        /// </summary>
        internal static int DefaultThousandsSeparator           = 0;
        /// <summary>
        /// 0x2C is the Comma entry of the LS pick list.
        /// </summary>
        internal static int DefaultListSeparator                = 0x2C;
        /// <summary>
        /// These are the Base and System defaults. Unit components equal to them are stored as null
        /// and are read back through these same values.
        /// </summary>
        internal static int DefaultSystem                       = 1;
        internal static int DefaultBase                         = 1;
        /// <summary>
        /// A selector of 0 leaves the flags held by GetCoordinateSelection's caller unchanged.
        /// </summary>
        internal static int DefaultCoordinateSelector           = 0;
        internal static int DefaultBoolWord                     = 0;
        /// <summary>
        /// This is compared with the double CF value by exact equality.
        /// </summary>
        internal static int DefaultConversionFactor             = 1;
        /// <summary>
        /// The numerator and denominator defaults are compared with unit values by exact double
        /// equality. PreprocessUnitsForSerialization uses them when it nulls components, and
        /// PostProcessDeserializedUnits uses them when it fills components back in.
        /// </summary>
        internal static int DefaultNumerator                    = 0xfe;
        internal static int DefaultDenominator                  = 0x2710;

        /// <summary>
        /// Every member shown is static, so the constructor sets up no state.
        /// </summary>
        internal BaseFormatProvider()
        {
        }

        /// <summary>
        /// Seeds a fresh instance, and only when initializeAll is true: it writes Name as Defaults
        /// and, when asked, writes empty PX and SX strings. HasDefaultValue treats empty strings as
        /// default, so ConvertFromEditorPropertyValues later leaves those two out of the stored
        /// copy.
        /// </summary>
        internal static void InitializeAllInInstance(bool initializeAll, IECInstance instance, bool includePrefixSuffix)
        {
            if (!initializeAll)
                return;

            IECPropertyValue pv = instance["Name"];
            pv.StringValue = "Defaults";

            if (includePrefixSuffix)
            {
                pv = instance["PX"];
                pv.StringValue = "";
                pv = instance["SX"];
                pv.StringValue = "";
            }
        }

        /// <summary>
        /// Decides whether a non-null value equals the default that ChangeNullToDefaultValue would
        /// fill in, so that the stored copy can leave it out. A null value returns false. Every
        /// empty string returns true whatever its name. Any integer or double property whose name
        /// is not listed returns false. MasterUnits, SecondaryUnits and Units are not listed here,
        /// so their values, including -1, count as non-default and are kept.
        /// </summary>
        internal static bool HasDefaultValue(IECPropertyValue propValue)
        {
            if (propValue.IsNull)
                return false;

            String propName = propValue.Property.Name;

            IECType type = propValue.Property.Type;

            if (type == ECObjects.ECObjects.IntegerType)
            {
                int intVal = propValue.IntValue;

                // For example, Accuracy holding -1 (use active settings) is default and is dropped
                // on save, while Accuracy 3 is kept.
                if (propName.Equals("Accuracy") || propName.Equals("Format") || propName.Equals("LabelFormat"))
                    return intVal == DefaultUseActiveSetings;

                // For the zero-display properties, 1 is the Show choice.
                if (propName.Equals("LeadingZero") || propName.Equals("TrailingZeros") || propName.Equals("ZMU") || propName.Equals("ZSU"))
                    return intVal == DefaultShowZero;

                if (propName.Equals("AllowNegative") || propName.Equals("ShowLabel") || propName.Equals("Path") || propName.Equals("Root") || propName.Equals("Extension"))
                    return intVal == DefaultBoolean;

                if (propName.Equals("Case"))
                    return intVal == DefaultCase;

                if (propName.Equals("LuFmt"))
                    return intVal == DefaultLuFormat;

                if (propName.Equals("DecimalSeparator"))
                    return intVal == DefaultDecimalSeparator;

                if (propName.Equals("TS"))
                    return intVal == DefaultThousandsSeparator;

                if (propName.Equals("LS"))
                    return intVal == DefaultListSeparator;

                // This also covers the names AddUnitsInfo builds as a prefix plus Base or System,
                // here with the Master and Secondary prefixes.
                if (propName.Equals("Base") || propName.Equals("MasterBase") || propName.Equals("SecondaryBase"))
                    return intVal == DefaultBase;

                if (propName.Equals("System") || propName.Equals("MasterSystem") || propName.Equals("SecondarySystem"))
                    return intVal == DefaultSystem;

                if (propName.Equals("Coordinates"))
                    return intVal == DefaultCoordinateSelector;

                if (propName.Equals("BoolWord"))
                    return intVal == DefaultBoolWord;
            }
            else if (type == ECObjects.ECObjects.StringType)
            {
                // An empty string matches the default for every string property. This is how the
                // empty PX and SX written by InitializeAllInInstance drop out on save.
                return propValue.StringValue.Length == 0;
            }
            else if (type == ECObjects.ECObjects.DoubleType)
            {
                double dblVal = propValue.DoubleValue;

                // The comparison is exact: a CF of 1.0 is default, while 0.9999999 is kept.
                if (propName.Equals("CF"))
                    return dblVal == DefaultConversionFactor;
                // The plain, Master and Secondary component names share one numerator default and
                // one denominator default.
                if (propName.Equals("Denominator") || propName.Equals("MasterDenominator") || propName.Equals("SecondaryDenominator"))
                    return dblVal == DefaultDenominator;
                if (propName.Equals("Numerator") || propName.Equals("MasterNumerator") || propName.Equals("SecondaryNumerator"))
                    return dblVal == DefaultNumerator;
            }

            // Reached for unlisted names and for any type other than integer, string and double.
            return false;
        }

        /// <summary>
        /// Fills a null value with the same default that HasDefaultValue tests for, so the editor
        /// shows a concrete choice. Non-null values and unlisted names are left as they are. Unlike
        /// HasDefaultValue, the integer case also covers MasterUnits, SecondaryUnits and Units,
        /// which become -1, the same number as USE_ACTIVE_MASTER_UNITS.
        /// </summary>
        internal static void ChangeNullToDefaultValue(IECPropertyValue propValue)
        {
            if (!propValue.IsNull)
                return;

            String propName = propValue.Property.Name;

            IECType type = propValue.Property.Type;

            if (type == ECObjects.ECObjects.IntegerType)
            {
                if (propName.Equals("Accuracy") || propName.Equals("Format") || propName.Equals("LabelFormat") ||
                    propName.Equals("MasterUnits") || propName.Equals("SecondaryUnits") || propName.Equals("Units"))
                {
                    propValue.IntValue = DefaultUseActiveSetings;
                    return;
                }

                if (propName.Equals("LeadingZero") || propName.Equals("TrailingZeros") || propName.Equals("ZMU") || propName.Equals("ZSU"))
                {
                    propValue.IntValue = DefaultShowZero;
                    return;
                }

                if (propName.Equals("AllowNegative") || propName.Equals("ShowLabel") || propName.Equals("Path") || propName.Equals("Root") || propName.Equals("Extension"))
                {
                    propValue.IntValue = DefaultBoolean;
                    return;
                }

                if (propName.Equals("Case"))
                {
                    propValue.IntValue = DefaultCase;
                    return;
                }

                if (propName.Equals("LuFmt"))
                {
                    propValue.IntValue = DefaultLuFormat;
                    return;
                }

                if (propName.Equals("DecimalSeparator"))
                {
                    propValue.IntValue = DefaultDecimalSeparator;
                    return;
                }

                if (propName.Equals("LS"))
                {
                    propValue.IntValue = DefaultListSeparator;
                    return;
                }

                if (propName.Equals("TS"))
                {
                    propValue.IntValue = DefaultThousandsSeparator;
                    return;
                }

                if (propName.Equals("Base") || propName.Equals("MasterBase") || propName.Equals("SecondaryBase"))
                {
                    propValue.IntValue = DefaultBase;
                    return;
                }

                if (propName.Equals("System") || propName.Equals("MasterSystem") || propName.Equals("SecondarySystem"))
                {
                    propValue.IntValue = DefaultSystem;
                    return;
                }

                if (propName.Equals("Coordinates"))
                {
                    propValue.IntValue = DefaultCoordinateSelector;
                    return;
                }

                if (propName.Equals("BoolWord"))
                {
                    propValue.IntValue = DefaultBoolWord;
                    return;
                }
            }
            else if (type == ECObjects.ECObjects.StringType)
            {
                // Null strings stay null; they are not replaced by an empty string.
                return;
            }
            else if (type == ECObjects.ECObjects.DoubleType)
            {
                if (propName.Equals("CF"))
                {
                    propValue.DoubleValue = DefaultConversionFactor;
                    return;
                }

                if (propName.Equals("Denominator") || propName.Equals("MasterDenominator") || propName.Equals("SecondaryDenominator"))
                {
                    propValue.DoubleValue = DefaultDenominator;
                    return;
                }

                if (propName.Equals("Numerator") || propName.Equals("MasterNumerator") || propName.Equals("SecondaryNumerator"))
                {
                    propValue.DoubleValue = DefaultNumerator;
                    return;
                }
            }
        }

        /// <summary>
        /// copies the non-null values that differ from their defaults into a new instance for serialization
        /// </summary>
        internal static IECInstance ConvertFromEditorPropertyValues(IECInstance inputInstance)
        {
            // Builds the stored copy from the editor form. A null input gives null rather than an
            // empty instance.
            if (inputInstance == null)
                return null;

            // A new instance of the same class receives only the values worth storing; nothing is
            // written for the others.
            IECInstance ecInstance = inputInstance.ClassDefinition.CreateInstance();

            // loop over all properties in input instance

            foreach (IECPropertyValue propValue in inputInstance)
            {
                // For example, with DecimalSeparator 44 and LeadingZero 1, only the separator is
                // copied, because 1 is the LeadingZero default.
                if (!propValue.IsNull && !HasDefaultValue(propValue))
                {
                    IECPropertyValue pv = ecInstance[propValue.Property.Name];
                    // The native value is copied through one line, whether the property holds an
                    // integer, a double or a string.
                    pv.NativeValue = propValue.NativeValue;
                }
            }

            return ecInstance;
        }

        /// <summary>
        /// returns a copy in which null values of displayed properties are replaced by their defaults
        /// </summary>
        internal static IECInstance ConvertToEditorPropertyValues(IECInstance inputInstance)
        {
            // Builds the editor form from a stored instance. A null input gives null.
            if (inputInstance == null)
                return null;

            // Defaults are written into the result of Clone, not into inputInstance.
            IECInstance ecInstance = (IECInstance) inputInstance.Clone();
            IECClass dgnFormatControlClass = ecInstance.ClassDefinition;

            foreach (IECProperty ecProperty in dgnFormatControlClass)
            {
                // Only properties that carry a PropertyPriority custom attribute with a non-null,
                // non-zero Priority are filled. Properties without that attribute keep their
                // nulls.
                IECInstance priorityCustomAttribute = ecProperty.GetCustomAttributes("PropertyPriority");

                if (null != priorityCustomAttribute)
                {
                    IECPropertyValue priority = priorityCustomAttribute["Priority"];

                    if (!priority.IsNull && (0 != priority.IntValue))
                        ChangeNullToDefaultValue(ecInstance[ecProperty.Name]);
                }
            }

            return ecInstance;
        }

        /// <summary>
        /// Creates a property, sets its sort priority before adding it to the class, and hides it
        /// when the priority is NotDisplayed. It then replaces the display label with the localized
        /// string found under displayLabel as a resource key. A null displayLabel leaves the
        /// property's own label, which is how AddUnitsInfo adds its hidden component properties.
        /// </summary>
        internal static ECProperty AddProperty(IECClass theClass, String name, String displayLabel, IECType type, FormatterSortPriority priority)
        {
            ECProperty      property = new ECProperty(name, type);

            ECPropertyPane.SetPriority(property, (int)priority);

            theClass.Add(property);

            if (FormatterSortPriority.NotDisplayed == priority)
                ECPropertyPane.HideProperty(property);

            if (null != displayLabel)
            {
                string label = PropertyManager.GetLocalizedString(displayLabel);
                property.DisplayLabel = label;
            }

            return property;
        }

        /// <summary>
        /// Does the same as the basic overload, then attaches a pick list that shows
        /// displayStrings[i] for standardValues[i]. Every caller here builds the two arrays in
        /// matching order and passes mustBeFromList as true.
        /// </summary>
        internal static ECProperty AddProperty(IECClass theClass, String name, String displayLabel, IECType type, FormatterSortPriority priority, bool mustBeFromList, String[] displayStrings, int[] standardValues)
        {
            ECProperty      property = AddProperty(theClass, name, displayLabel, type, priority);

            ECPropertyPane.SetStandardIntValues(property, mustBeFromList, displayStrings, standardValues);

            return property;
        }

        /// <summary>
        /// Returns -1, the same number as DefaultUseActiveSetings.
        /// </summary>
        internal static int GetAccuracyForDwgToDgn()
        {
            return -1;
        }

        /// <summary>
        /// Packs a mode and a precision into one accuracy index. Decimal keeps the precision as it
        /// is, fractional adds 11, and any other type is treated as scientific and adds 21. For
        /// example, fractional precision 3 gives 14, and GetFormatAndPrecision turns 14 back into
        /// fractional 3.
        /// </summary>
        internal static int GetAccuracyIndex(int type, int precision)
        {
            if (ACCURACY_MODE_Decimal == type)
            {
                return precision;
            }
            else if (ACCURACY_MODE_Fractional == type)
            {
                return precision + 11;
            }
            else
            {
                return precision + 21;
            }
        }

        /// <summary>
        /// Hands the property straight to ECPropertyPane.GetDWGFormat.
        /// </summary>
        internal static String GetDWGFormatFromAttribute(IECProperty property)
        {
            return ECPropertyPane.GetDWGFormat(property);
        }

        /// <summary>
        /// Reverses GetAccuracyIndex by choosing the band from thresholds: below 11 is decimal, 11
        /// to 20 is fractional, and 21 and up is scientific. A negative index such as -1 falls in
        /// the decimal band with precision -1, so the use-active value is not singled out here. For
        /// example, 23 gives scientific precision 2.
        /// </summary>
        internal static void GetFormatAndPrecision(out int mode, out int precision, int accuracyAndPrecision)
        {
            if (accuracyAndPrecision < 11)
            {
                mode = ACCURACY_MODE_Decimal;
                precision = accuracyAndPrecision;
            }
            else if (accuracyAndPrecision < 21)
            {
                mode = ACCURACY_MODE_Fractional;
                precision = accuracyAndPrecision - 11;
            }
            else
            {
                mode = ACCURACY_MODE_Scientific;
                precision = accuracyAndPrecision - 21;
            }
        }

        /// <summary>
        /// Accuracy pick list: -1 is use active settings, 0 to 8 are decimal places, 11 to 16 are
        /// fractions, and 21 to 28 are scientific. These match the bands of GetAccuracyIndex, and
        /// the display strings show a sample result for each value in the same order. Entries 15
        /// and 16 are written through the DWG_FORMAT constants, which hold those same numbers.
        /// </summary>
        internal static void AddAccuracyProperty(IECClass theClass)
        {
            int[]      standardValues = {-1, 0, 1, 2, 3, 4, 5, 6, 7, 8, 11, 12, 13, 14, DWG_FORMAT_2005, DWG_FORMAT_2006, 21, 22, 23, 24, 25, 26, 27, 28};
            String[]   displayStrings = {
                                PropertyManager.GetLocalizedString("UseActiveSettings"),
                                "0", "0.1", "0.12", "0.123", "0.1234", "0.12345", "0.123456", "0.1234567", "0.12345678",
                                "1/2", "1/4", "1/8", "1/16", "1/32", "1/64",
                                "1.1E+01", "1.12E+01", "1.123E+01", "1.1234E+01", "1.12345E+01", "1.123456E+01", "1.1234567E+01", "1.12345678E+01"
                            };

            AddProperty(theClass, "Accuracy", "Accuracy", ECObjects.ECObjects.IntegerType, FormatterSortPriority.Accuracy, true, displayStrings, standardValues);
        }

        /// <summary>
        /// DWG variant of the property, under the same name Accuracy. Here 0 to 8 are plain
        /// precisions with no mode band, plus -1 for use active settings. The encoder writes a
        /// non-negative value after %pr exactly as stored.
        /// </summary>
        internal static void AddDWGPrecision(IECClass theClass)
        {
            int[]      standardValues = {-1, 0, 1, 2, 3, 4, 5, 6, 7, 8};
            String[]   displayStrings = {
                                PropertyManager.GetLocalizedString("UseActiveSettings"),
                                "0", "1", "2", "3", "4", "5", "6", "7", "8"
                            };

            AddProperty(theClass, "Accuracy", "Accuracy", ECObjects.ECObjects.IntegerType, FormatterSortPriority.Accuracy, true, displayStrings, standardValues);
        }

        /// <summary>
        /// Adds an integer property that acts as a boolean through a fixed pick list: 1 is
        /// trueString and 0 is falseString. When allowDefault is true, -1 comes first as the
        /// localized (Default) entry. Null strings fall back to the localized True and False.
        /// GetOptionalBooleanPropertyValue treats any non-zero value as true, so -1 reads as true
        /// there.
        /// </summary>
        internal static ECProperty AddBooleanProperty(IECClass theClass, String name, String displayLabel, String trueString, String falseString, bool allowDefault, FormatterSortPriority priority)
        {
            if (null == trueString)
                trueString = PropertyManager.GetLocalizedString("True");

            if (null == falseString)
                falseString = PropertyManager.GetLocalizedString("False");

            int[]      standardValuesWithDefault = {-1, 1, 0};
            String[]   displayStringsWithDefault = { PropertyManager.GetLocalizedString("ParensDefault"), trueString, falseString};

            int[]      standardValues = {1, 0};
            String[]   displayStrings = { trueString, falseString};

            if (allowDefault)
                return AddProperty(theClass, name, displayLabel, ECObjects.ECObjects.IntegerType, priority, true, displayStringsWithDefault, standardValuesWithDefault);
            else
                return AddProperty(theClass, name, displayLabel, ECObjects.ECObjects.IntegerType, priority, true, displayStrings, standardValues);
        }

        /// <summary>
        /// Adds Name, Description and CFormatString as string properties hidden through
        /// NotDisplayed; InitializeAllInInstance writes Name.
        /// </summary>
        internal static void AddStandardProperties(IECClass theClass)
        {
            AddProperty(theClass, "Name", "Name",                   ECObjects.ECObjects.StringType,   FormatterSortPriority.NotDisplayed);
            AddProperty(theClass, "Description", "Description",     ECObjects.ECObjects.StringType,   FormatterSortPriority.NotDisplayed);
            AddProperty(theClass, "CFormatString", "CFormatString", ECObjects.ECObjects.StringType,   FormatterSortPriority.NotDisplayed);
        }

        /// <summary>
        /// Case pick list with 0 as the (Default) entry. ConvertCase and IsCaseDefault read the
        /// stored integer as a CaseConversion, while the DWG encoder writes any non-zero value
        /// after %tc.
        /// </summary>
        internal static IECProperty AddCaseProperty(IECClass theClass)
        {
            int[]      standardValues = {0, 1, 2, 3, 4};
            String[]   displayStrings =
                       {
                                PropertyManager.GetLocalizedString("ParensDefault"),
                                PropertyManager.GetLocalizedString("Upper"),
                                PropertyManager.GetLocalizedString("Lower"),
                                PropertyManager.GetLocalizedString("FirstCapital"),
                                PropertyManager.GetLocalizedString("Title")
                       };

            return AddProperty(theClass, "Case", "Case", ECObjects.ECObjects.IntegerType, FormatterSortPriority.Case, true, displayStrings, standardValues);
        }

        // Returns the instance used to mark 'GeneralFormat' properties (creates it first if first call).
        private static IECInstance GeneralFormatCategory
        {
            get
            {
                if (null == s_generalFormatCategory)
                {
                    String      label = PropertyManager.GetLocalizedString("GeneralFormat");

                    // The category is created on first access and cached in the static field, so
                    // every class built by AddGeneralFormatProperties shares one category
                    // instance. The one localized text is passed for two of the arguments.
                    s_generalFormatCategory = ECPropertyPane.CreateCategory("GeneralFormatCategory", label, label, 400000, true);
                }

                return s_generalFormatCategory;
            }
        }

        /// <summary>
        /// Adds the DWG linear format pick list: -2 for none comes first, then the current setting
        /// and the five LU styles, followed by the DWG precision list. The property is named LuFmt
        /// but labelled Format, and HasDefaultValue treats -2 as its default.
        /// </summary>
        internal static void AddDwgLuFormat(IECClass theClass)
        {
            int[]      standardValues = {-2, LU6Current, LU1Scientific, LU2Decimal, LU3Engineering, LU4Architectural, LU5Fractional};
            String[]   displayStrings = {
                                PropertyManager.GetLocalizedString("ParensNone"),
                                PropertyManager.GetLocalizedString("UseActiveSettings"),
                                PropertyManager.GetLocalizedString("Scientific"),
                                PropertyManager.GetLocalizedString("Decimal"),
                                PropertyManager.GetLocalizedString("Engineering"),
                                PropertyManager.GetLocalizedString("Architectural"),
                                PropertyManager.GetLocalizedString("Fractional")
                            };

            AddProperty(theClass, "LuFmt", "Format", ECObjects.ECObjects.IntegerType, FormatterSortPriority.DisplayString, true, displayStrings, standardValues);
            AddDWGPrecision(theClass);
        }

        /// <summary>
        /// Adds the general formatting properties and places each one in the shared General Format
        /// category. The flags decide whether CF, the thousands and list separators, the ZMU and
        /// ZSU pair, and Case are included; PX, SX, DecimalSeparator, LeadingZero and TrailingZeros
        /// are added on every call. CopyGeneralFormatProperties takes the same flags apart from
        /// Case, so it should get the same values in order to name only properties that were added.
        /// </summary>
        internal static void AddGeneralFormatProperties(IECClass theClass, bool wantConversionFactor, bool want0FeetSuppression, bool wantThousandsSeparator, bool wantListSeparator, bool wantCase)
        {
            // Character codes offered for the decimal separator, shown as Period, Comma and Space
            // in that order.
            int[]       standardValues = {46, 44, 32};
            String[]    displayStrings = {PropertyManager.GetLocalizedString("Period"), PropertyManager.GetLocalizedString("Comma"), PropertyManager.GetLocalizedString ("Space")};

            IECInstance generalFormatCategory = GeneralFormatCategory;
            IECProperty property;

            if (wantConversionFactor)
            {
                property = AddProperty(theClass, "CF", "ConversionFactor", ECObjects.ECObjects.DoubleType, FormatterSortPriority.ConversionFactor);
                ECPropertyPane.SetCategory(property, generalFormatCategory);
            }
            property = AddProperty(theClass, "PX", "Prefix", ECObjects.ECObjects.StringType, FormatterSortPriority.Prefix);
            ECPropertyPane.SetCategory(property, generalFormatCategory);
            property = AddProperty(theClass, "SX", "Suffix", ECObjects.ECObjects.StringType, FormatterSortPriority.Suffix);
            ECPropertyPane.SetCategory(property, generalFormatCategory);

            // The category for this property is set below, by whichever SetCategory call runs next
            // while property still refers to it; which call that is depends on the separator
            // flags.
            property = AddProperty(theClass, "DecimalSeparator", "DecimalSeparator",ECObjects.ECObjects.IntegerType, FormatterSortPriority.DecimalSeparator, true, displayStrings, standardValues);

            if (wantThousandsSeparator)
            {
                int[]   theStandardValuesDefault = {0, 0x2E, 0x2C, 32};
                String[]   theDisplayStringsDefault = {PropertyManager.GetLocalizedString("ParensNone"), PropertyManager.GetLocalizedString("Period"), PropertyManager.GetLocalizedString ("Comma"), PropertyManager.GetLocalizedString ("Space")};

                // Sets the category of the property added just before, DecimalSeparator, before
                // property is reassigned to TS.
                ECPropertyPane.SetCategory(property, generalFormatCategory);
                property = AddProperty(theClass, "TS", "ThousandsSeparator", ECObjects.ECObjects.IntegerType, FormatterSortPriority.ThousandsSeparator, true, theDisplayStringsDefault, theStandardValuesDefault);
            }

            if (wantListSeparator)
            {
                int[]      theStandardValues = {0x2C, 0x2F, 0x3B};
                String[]   theDisplayStrings = {PropertyManager.GetLocalizedString("Comma"), PropertyManager.GetLocalizedString("Slash"), PropertyManager.GetLocalizedString("Semicolon")};

                // Sets the category of the previously added property, DecimalSeparator or TS,
                // before property moves on to LS.
                ECPropertyPane.SetCategory(property, generalFormatCategory);
                property = AddProperty(theClass, "LS", "ListSeparator", ECObjects.ECObjects.IntegerType, FormatterSortPriority.ListSeparator, true, theDisplayStrings, theStandardValues);
            }

            // Sets the category of the last separator added. Across every combination of the two
            // flags, each of DecimalSeparator, TS and LS ends up in the category exactly once.
            ECPropertyPane.SetCategory(property, generalFormatCategory);
            string hide = PropertyManager.GetLocalizedString("Hide");
            string show = PropertyManager.GetLocalizedString("Show");

            // Show is stored as 1 and Hide as 0; the DWG encoder turns a 0 into the matching
            // zero-suppression bit.
            property = AddBooleanProperty(theClass, "LeadingZero",  "LeadingZero",      show, hide, false, FormatterSortPriority.LeadingZero);
            ECPropertyPane.SetCategory(property, generalFormatCategory);
            property = AddBooleanProperty(theClass, "TrailingZeros","TrailingZeros",    show, hide, false, FormatterSortPriority.TrailingZeros);
            ECPropertyPane.SetCategory(property, generalFormatCategory);
            if (want0FeetSuppression)
            {
                property = AddBooleanProperty (theClass, "ZMU",  "ZeroMasterUnits", show, hide, false, FormatterSortPriority.ZeroFeet);
                ECPropertyPane.SetCategory(property, generalFormatCategory);

                // ZSU gets its category from the call after this block.
                property = AddBooleanProperty (theClass, "ZSU",  "ZeroSecondaryUnits", show, hide, false, FormatterSortPriority.ZeroInches);
            }
            // With want0FeetSuppression this sets the category of ZSU. Without it, property still
            // holds TrailingZeros, which simply gets the same category again.
            ECPropertyPane.SetCategory(property, generalFormatCategory);

            if (wantCase)
            {
                property    = AddCaseProperty(theClass);
                ECPropertyPane.SetCategory(property, generalFormatCategory);
            }
        }

        internal static void SetIntPropertyValue(IECInstance target, String name, int value)
        {
            IECPropertyValue targetValue = target[name];

            targetValue.IntValue = value;
        }

        /// <summary>
        /// Copies an integer value by name. When the source lacks the property or holds null, the
        /// target is set to null rather than keeping its old value.
        /// </summary>
        internal static void CopyIntProperty(IECInstance target, IECInstance source, String name)
        {
            IECPropertyValue sourceValue = source.GetPropertyValue(name);
            IECPropertyValue targetValue = target[name];

            if (null == sourceValue || sourceValue.IsNull)
            {
                targetValue.SetToNull();
            }
            else
            {
                targetValue.IntValue = sourceValue.IntValue;
            }
        }

        /// <summary>
        /// Handles nulls the same way as CopyIntProperty, but for double values.
        /// </summary>
        private static void CopyDoubleProperty(IECInstance target, IECInstance source, String name)
        {
            IECPropertyValue sourceValue = source.GetPropertyValue(name);
            IECPropertyValue targetValue = target[name];

            if (null == sourceValue || sourceValue.IsNull)
                targetValue.SetToNull();
            else
                targetValue.DoubleValue = sourceValue.DoubleValue;
        }

        /// <summary>
        /// Handles nulls the same way as CopyIntProperty, but for string values.
        /// </summary>
        internal static void CopyStringProperty(IECInstance target, IECInstance source, String name)
        {
            IECPropertyValue sourceValue = source.GetPropertyValue(name);
            IECPropertyValue targetValue = target[name];

            if (null == sourceValue || sourceValue.IsNull)
            {
                targetValue.SetToNull();
            }
            else
            {
                targetValue.StringValue = sourceValue.StringValue;
            }
        }

        /// <summary>
        /// Copies the properties that AddGeneralFormatProperties creates, guarded by the same
        /// flags. Case is not among them, so the target keeps whatever Case it already holds.
        /// </summary>
        internal static void CopyGeneralFormatProperties(IECInstance target, IECInstance source, bool wantConversionFactor, bool want0FeetSuppression, bool wantThousandsSeparator, bool wantListSeparator)
        {
            if (wantConversionFactor)
            {
                CopyDoubleProperty(target, source, "CF");
            }

            CopyStringProperty(target, source, "PX");
            CopyStringProperty(target, source, "SX");
            CopyIntProperty(target, source, "DecimalSeparator");
            if (wantThousandsSeparator)
                CopyIntProperty(target, source, "TS");
            if (wantListSeparator)
                CopyIntProperty(target, source, "LS");
            CopyIntProperty(target, source, "LeadingZero");
            CopyIntProperty(target, source, "TrailingZeros");
            if (want0FeetSuppression)
            {
                CopyIntProperty(target, source, "ZMU");
                CopyIntProperty(target, source, "ZSU");
            }
        }

        /// <summary>
        /// A missing property is skipped instead of causing a failure; PostProcessDeserializedUnits
        /// relies on this when it clears the unit components.
        /// </summary>
        private static void SetToNull(IECInstance ecInstance, String accessString)
        {
            IECPropertyValue propValue = ecInstance.GetPropertyValue(accessString);

            if (null != propValue)
                propValue.SetToNull();
        }

        /// <summary>
        /// Shows or hides a property already in the class, and ignores an unknown name. Showing a
        /// property works by removing its HideProperty custom attribute.
        /// </summary>
        internal static void SetHidden(IECClass ecClass, String propertyName, bool hide)
        {
            IECProperty property = ecClass[propertyName];

            if (null == property)
                return;

            if (hide)
            {
                ECPropertyPane.HideProperty(property);
            }
            else
            {
                property.RemoveCustomAttribute("HideProperty");
            }
        }

        /// <summary>
        /// Searches the master units in three passes, each less strict than the one before, and
        /// returns the first hit in the order Unit.GetAll gives. The first pass needs all five
        /// fields to match, the second needs numerator, denominator and label, and the third needs
        /// numerator and denominator only. Numbers are compared exactly, so a numerator that
        /// differs in its last digit matches nothing and null is returned.
        /// </summary>
        private static Unit FindClosestUnit(int baseFlag, int systemFlag, double numerator, double denominator, String label)
        {
            Unit[]      allUnits = Unit.GetAll(UnitKind.Master);

            // First: You must match all 5 properties... <probably will never happen>
            foreach (Unit u in allUnits)
            {
                if (u.Base == baseFlag && u.System == systemFlag && u.Numerator == numerator && u.Denominator == denominator && u.Label.Equals(label))
                    return u;
            }

            // Next: Try to match numerator + denominator + label
            foreach (Unit u in allUnits)
            {
                if (u.Numerator == numerator && u.Denominator == denominator && u.Label.Equals(label))
                    return u;
            }

            // Just match numerator and denominator
            foreach (Unit u in allUnits)
            {
                if (u.Numerator == numerator && u.Denominator == denominator)
                    return u;
            }

            return null;
        }

        /// <summary>
        /// converts the selected unit number into its base, system, numerator, denominator and label values
        /// </summary>
        internal static void PreprocessUnitsForSerialization(IECInstance ecInstance, string namePrefix)
        {
            // Before saving, replaces the selected unit number with component properties, so the
            // stored form describes the unit itself. Afterwards Units is null, and
            // PostProcessDeserializedUnits reverses the step on load. namePrefix must match the
            // one given to AddUnitsInfo, because all six names are built from it. Any exception
            // ends the method silently and leaves in place whatever was already written.
            String      namePrefixUnits         = namePrefix + "Units";
            String      namePrefixBase          = namePrefix + "Base";
            String      namePrefixSystem        = namePrefix + "System";
            String      namePrefixNumerator     = namePrefix + "Numerator";
            String      namePrefixDenominator   = namePrefix + "Denominator";
            String      namePrefixLabel         = namePrefix + "Label";

            try
            {
                // GetPropertyValue is used here, so a class without these unit properties makes
                // the method return without changes.
                IECPropertyValue    unitsProperty = ecInstance.GetPropertyValue(namePrefixUnits);

                if (null == unitsProperty)
                    return;

                Unit                unit = null;

                if (!unitsProperty.IsNull)
                {
                    // Active master or secondary units keep their sentinel number, and no
                    // components are written.
                    if (unitsProperty.IntValue == USE_ACTIVE_SECONDARY_UNITS || unitsProperty.IntValue == USE_ACTIVE_MASTER_UNITS)
                        return;

                    if (unitsProperty.IntValue == USE_ACRES)
                    {
                        // Acres are derived from the standard feet unit: its numerator is divided
                        // by the square root of 43560 and the result is labelled ACRES.
                        // PostProcessDeserializedUnits looks for that label to restore USE_ACRES.
                        unit = Unit.GetStandardFeet();
                        unit.Numerator /= Math.Sqrt(43560);
                        unit.Label = "ACRES";
                    }
                }

                if (null == unit)
                    unit = Unit.GetUnitFromNumber(unitsProperty.IntValue);

                // A number that matches no unit is replaced by USE_ACTIVE_MASTER_UNITS, and
                // nothing else is written.
                if (null == unit)
                {
                    unitsProperty.IntValue = USE_ACTIVE_MASTER_UNITS;
                    return;
                }

                IECPropertyValue    propValue;
                int                 intValue = unit.Base;

                propValue = ecInstance[namePrefixBase];

                // Each numeric component equal to its default is stored as null, and
                // GetOptionalPropertyValue brings the default back on load. For example, a unit
                // with Base 1 leaves the prefix plus Base value null.
                if (intValue == DefaultBase)
                    propValue.SetToNull();
                else
                    propValue.IntValue = intValue;

                propValue = ecInstance[namePrefixSystem];
                intValue = unit.System;

                if (intValue == DefaultSystem)
                    propValue.SetToNull();
                else
                    propValue.IntValue = intValue;

                propValue = ecInstance[namePrefixNumerator];
                double dblValue = unit.Numerator;

                if (dblValue == DefaultNumerator)
                    propValue.SetToNull();
                else
                    propValue.DoubleValue = dblValue;

                propValue = ecInstance[namePrefixDenominator];
                dblValue = unit.Denominator;

                if (dblValue == DefaultDenominator)
                    propValue.SetToNull();
                else
                    propValue.DoubleValue = dblValue;

                propValue = ecInstance[namePrefixLabel];
                // The label is written even when it is empty, because both the ACRES check and the
                // label passes of FindClosestUnit read it.
                propValue.StringValue = unit.Label;

                // Units is cleared only after every component has been written, so an exception
                // earlier on leaves the unit number set.
                unitsProperty.SetToNull();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Converts the serialized base, system, numerator, denominator and label values back into a unit number
        /// </summary>
        internal static void PostProcessDeserializedUnits(IECInstance ecInstance, string namePrefix)
        {
            // Restores the unit number from the component properties after loading. It does
            // nothing when Units already holds an active-units sentinel. Otherwise it reads each
            // component with its default, picks USE_ACRES for the ACRES label or the number of the
            // closest master unit, and falls back to USE_ACTIVE_MASTER_UNITS when nothing matches.
            // The components are then cleared, so only the number remains for the editor. Any
            // exception ends the method silently.
            String      namePrefixUnits         = namePrefix + "Units";
            String      namePrefixBase          = namePrefix + "Base";
            String      namePrefixSystem        = namePrefix + "System";
            String      namePrefixNumerator     = namePrefix + "Numerator";
            String      namePrefixDenominator   = namePrefix + "Denominator";
            String      namePrefixLabel         = namePrefix + "Label";

            try
            {
                IECPropertyValue    unitsProperty = ecInstance[namePrefixUnits];

                // If active units are used, do nothing...
                if (!unitsProperty.IsNull && (unitsProperty.IntValue == USE_ACTIVE_SECONDARY_UNITS || unitsProperty.IntValue == USE_ACTIVE_MASTER_UNITS))
                    return;

                // Components that PreprocessUnitsForSerialization stored as null come back here as
                // the shared defaults.
                int                 baseFlag = (int)GetOptionalPropertyValue(ecInstance, namePrefixBase, DefaultBase);
                int                 systemFlag = (int)GetOptionalPropertyValue(ecInstance, namePrefixSystem, DefaultSystem);
                double              numerator = Convert.ToDouble(GetOptionalPropertyValue(ecInstance, namePrefixNumerator, DefaultNumerator));
                double              denominator = Convert.ToDouble(GetOptionalPropertyValue(ecInstance, namePrefixDenominator, DefaultDenominator));
                // A missing label reads as empty. In the first two passes of FindClosestUnit it
                // then matches only units whose label is empty.
                String              label = (String) GetOptionalPropertyValue(ecInstance, namePrefixLabel, "");
                int                 closestUnit = USE_ACTIVE_MASTER_UNITS;

                if (label.Equals("ACRES"))
                {
                    closestUnit = USE_ACRES;
                }
                else
                {
                    Unit                closeUnit = FindClosestUnit(baseFlag, systemFlag, numerator, denominator, label);

                    if (null != closeUnit)
                        closestUnit = closeUnit.UnitNumber;
                }

                unitsProperty.IntValue = closestUnit;

                // Uses the helper SetToNull, which skips a missing component and still clears the
                // others.
                SetToNull(ecInstance, namePrefixBase);
                SetToNull(ecInstance, namePrefixSystem);
                SetToNull(ecInstance, namePrefixNumerator);
                SetToNull(ecInstance, namePrefixDenominator);
                SetToNull(ecInstance, namePrefixLabel);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds, for one prefix, the five hidden component properties and the visible Units pick
        /// list. The list starts with one use-active entry when onlyAddUseActive is true, or with
        /// the active master and secondary entries otherwise. After that come Acres, if asked for,
        /// then every master unit by its plural name and unit number. For example, with 10 master
        /// units, both sentinels and acres, the arrays hold 13 entries, index reaches 3, and the
        /// loop fills positions 3 to 12.
        /// </summary>
        internal static IECProperty AddUnitsInfo(IECClass theClass, String namePrefix, String displayLabel, bool onlyAddUseActive, bool addAcres, FormatterSortPriority priority)
        {
            Unit[]              allUnits = Unit.GetAll(UnitKind.Master);
            // unitCount first includes the header entries so the arrays have room for them. It is
            // reduced as each header entry is placed, so the loop below runs once per master unit.
            int                 unitCount = onlyAddUseActive ? allUnits.Length + 1 : allUnits.Length + 2;
            int                 index = 0;

            if (addAcres)
                unitCount += 1;

            int                 []theUnitNumbers = new int[unitCount];
            String              []strings = new String[unitCount];

            if (onlyAddUseActive)
            {
                theUnitNumbers[0] = USE_ACTIVE_MASTER_UNITS;
                strings[0] = PropertyManager.GetLocalizedString("UseActiveSettings");
                unitCount -= 1;
                index += 1;
            }
            else
            {
                theUnitNumbers[0] = USE_ACTIVE_MASTER_UNITS;
                strings[0] = PropertyManager.GetLocalizedString("UseActiveMasterUnits");
                theUnitNumbers[1] = USE_ACTIVE_SECONDARY_UNITS;
                strings[1] = PropertyManager.GetLocalizedString("UseActiveSecondaryUnits");
                unitCount -= 2;
                index += 2;
            }

            if (addAcres)
            {
                theUnitNumbers[index] = USE_ACRES;
                strings[index++] = PropertyManager.GetLocalizedString("Acres");
                unitCount -= 1;
            }

            int i;

            for (i = 0; i < unitCount; i++)
            {
                strings[i+index] = allUnits[i].Plural;
                theUnitNumbers[i+index] = allUnits[i].UnitNumber;
            }

            String              propName = namePrefix + "Base";

            // The components get no display label and are hidden; they carry the unit through
            // PreprocessUnitsForSerialization and PostProcessDeserializedUnits.
            AddProperty (theClass, propName, null, ECObjects.ECObjects.IntegerType, FormatterSortPriority.NotDisplayed);
            propName = namePrefix + "System";
            AddProperty(theClass, propName, null, ECObjects.ECObjects.IntegerType, FormatterSortPriority.NotDisplayed);
            propName = namePrefix + "Numerator";
            AddProperty(theClass, propName, null, ECObjects.ECObjects.DoubleType, FormatterSortPriority.NotDisplayed);
            propName = namePrefix + "Denominator";
            AddProperty(theClass, propName, null, ECObjects.ECObjects.DoubleType, FormatterSortPriority.NotDisplayed);
            propName = namePrefix + "Label";
            AddProperty(theClass, propName, null, ECObjects.ECObjects.StringType, FormatterSortPriority.NotDisplayed);
            propName = namePrefix + "Units";

            return AddProperty(theClass, propName, displayLabel, ECObjects.ECObjects.IntegerType, priority, true, strings, theUnitNumbers);
        }

        /// <summary>
        /// Applies culture title casing, after first lowering any string that has no lower-case
        /// letter. For example, THE QUICK becomes The Quick, and the quick becomes The Quick
        /// directly. A string without letters, such as 123, also goes through ToLower, which leaves
        /// it unchanged.
        /// </summary>
        internal static String ConvertToTitleCase(String input)
        {
            bool                allUpperCase = true;

            foreach (char c in input)
            {
                if (Char.IsLower(c))
                {
                    allUpperCase = false;
                    break;
                }
            }

            // ToTitleCase() will only work if at least one character is lower case, so if all capitals convert everything to lower...
            if (allUpperCase)
            {
                input = input.ToLower();
            }

            // The current culture's casing rules decide the result.
            TextInfo textInfo = CultureInfo.CurrentCulture.TextInfo;

            return textInfo.ToTitleCase(input);
        }

        /// <summary>
        /// Upper-cases the first character that is not whitespace, punctuation or a separator, and
        /// lower-cases everything after it; the skipped leading characters are left as they are.
        /// For example, '  hELLO World' becomes '  Hello world', and a leading digit counts as that
        /// first character, so 1ABC becomes 1abc. If no such character exists, i ends past the end,
        /// the second loop does nothing, and the input comes back unchanged.
        /// </summary>
        internal static String ConvertToFirstUpper(String input)
        {
            StringBuilder   builder = new StringBuilder(input);
            int             i = 0;

            for (; i< input.Length; i++)
            {
                char            c = builder[i];

                if (Char.IsWhiteSpace(c) || Char.IsPunctuation(c) || Char.IsSeparator(c))
                    continue;

                builder[i] = Char.ToUpper(c);

                break;
            }

            i++;

            for (; i < input.Length; i++)
            {
                char            c = builder[i];

                builder[i] = Char.ToLower(c);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Apply case conversion to passed string based on settings in the FormatControl instance.
        /// </summary>
        internal static String ConvertCase(String input, IECInstance formatControl)
        {
            // Reads the stored Case integer as a CaseConversion and uses None when the instance,
            // the property or its value is missing. Any value outside the handled cases returns
            // the input unchanged.
            CaseConversion      caseConversion = (CaseConversion) GetOptionalPropertyValue(formatControl, "Case", CaseConversion.None);

            switch (caseConversion)
            {
                case CaseConversion.None:
                    return input;

                case CaseConversion.Upper:
                    return input.ToUpper();

                case CaseConversion.Lower:
                    return input.ToLower();

                case CaseConversion.First:
                    return ConvertToFirstUpper(input);

                case CaseConversion.Title:
                    return ConvertToTitleCase(input);

                default:
                    return input;
            }
        }

        /// <summary>
        /// Returns true when Case is missing, null or None, using the same lookup as ConvertCase.
        /// </summary>
        internal static bool IsCaseDefault(IECInstance formatControl)
        {
            CaseConversion      caseConversion = (CaseConversion)GetOptionalPropertyValue(formatControl, "Case", CaseConversion.None);

            return caseConversion == CaseConversion.None;
        }

        /// <summary>
        /// Wraps currentString in the PX prefix and the SX suffix. A null format, or a property
        /// that is missing, null or empty, leaves that side unchanged. For example, PX '(' and SX '
        /// mm)' turn 12.5 into (12.5 mm).
        /// </summary>
        internal static String ApplyPrefixSuffix(IECInstance format, String currentString)
        {
            if (null == format)
                return currentString;

            IECPropertyValue pvPX = format.GetPropertyValue("PX");
            IECPropertyValue pvSX = format.GetPropertyValue("SX");

            if (null != pvPX && !pvPX.IsNull)
            {
                String s = pvPX.StringValue;
                if (s.Length > 0)
                    currentString = s + currentString;
            }

            if (null != pvSX && !pvSX.IsNull)
            {
                String s = pvSX.StringValue;
                if (s.Length > 0)
                    currentString += s;
            }

            return currentString;
        }

        internal static Object GetOptionalPropertyValue(IECInstance container, String accessString, Object defaultValue)
        {
            try
            {
                IECPropertyValue pv = container == null ? null : container.GetPropertyValue(accessString);

                if (null == pv)
                    return defaultValue;

                if (pv.IsNull)
                    return defaultValue;

                return pv.NativeValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Boolean form of the same lookup, over an integer property: any non-zero value is true
        /// and 0 is false. Every missing, null or failing case returns defaultValue. A stored -1
        /// from a (Default) entry reads as true.
        /// </summary>
        internal static bool GetOptionalBooleanPropertyValue(IECInstance container, String accessString, bool defaultValue)
        {
            try
            {
                IECPropertyValue pv = container == null ? null : container.GetPropertyValue(accessString);

                if (null == pv)
                    return defaultValue;

                if (pv.IsNull)
                    return defaultValue;

                return !(0 == pv.IntValue);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        internal static String GetAttribute(XmlNode node, String name)
        {
            try
            {
                if ('@' != name[0])
                    name = '@' + name;

                XmlAttribute attribute = node.SelectSingleNode(name) as XmlAttribute;

                if (null == attribute)
                    return null;

                return attribute.Value;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Encodes the non-null general properties of formatControl as DWG format codes appended to
        /// builder, in the order the instance enumerates them. Codes that only the later format
        /// takes are written only when maximumVersionNumber is above DWG_FORMAT_2005, and each one
        /// raises requiredVersionNumber to DWG_FORMAT_2006. Zero suppression is gathered across the
        /// loop and written once at the end. Prefix and suffix come last, because their form
        /// depends on the version reached. For example, with maximum 16, Accuracy 3 and TS 44,
        /// builder receives %pr3%ts, and the required version becomes 16.
        /// </summary>
        internal static void AppendGeneralPropertiesToDwgFormatString(ref int requiredVersionNumber, StringBuilder builder, int maximumVersionNumber, IECInstance formatControl)
        {
            String          prefix          = "";
            String          suffix          = "";
            int             zeroSuppression = 0;

            foreach (IECPropertyValue pv in formatControl)
            {
                if (pv.IsNull)
                    continue;

                String      propName = pv.Property.Name;

                if (propName.Equals("Accuracy"))
                {
                    // A negative Accuracy, the use-active value, writes nothing, and so does any
                    // accuracy when only the older format is allowed.
                    if (pv.IntValue >= 0 && (maximumVersionNumber > DWG_FORMAT_2005))
                    {
                        requiredVersionNumber = DWG_FORMAT_2006;

                        builder.Append("%pr");
                        builder.Append(pv.IntValue);
                    }
                    continue;
                }

                if (propName.Equals("Case"))
                {
                    int         caseControl = 0;

                    caseControl = pv.IntValue;

                    // 0 is the (Default) case and writes nothing; any other value is written as
                    // its integer.
                    if (0 != caseControl)
                    {
                        builder.Append("%tc");
                        builder.Append(caseControl);
                    }
                    continue;
                }

                if (propName.Equals("DecimalSeparator"))
                {
                    // Period and 0 write nothing; any other code is written as its character, for
                    // example 44 as a comma.
                    if ((pv.IntValue != 0x2E) && (pv.IntValue != 0))
                    {
                        builder.Append("%ds");
                        builder.Append(((char)pv.IntValue).ToString());
                    }
                    continue;
                }

                if (propName.Equals("TS"))
                {
                    // The required version rises whenever the later format is allowed, even when a
                    // value of 0 writes no code.
                    if (maximumVersionNumber > DWG_FORMAT_2005)
                    {
                        requiredVersionNumber = DWG_FORMAT_2006;

                        if (pv.IntValue != 0)
                        {
                            builder.Append("%ts");
                            builder.Append(((char)pv.IntValue).ToString());
                        }
                    }
                    continue;
                }

                if (propName.Equals("LS"))
                {
                    if (maximumVersionNumber > DWG_FORMAT_2005)
                    {
                        requiredVersionNumber = DWG_FORMAT_2006;

                        if (pv.IntValue != 0)
                        {
                            builder.Append("%ls");
                            builder.Append(((char)pv.IntValue).ToString());
                        }
                    }
                    continue;
                }

                if (propName.Equals("CF"))
                {
                    int         conversionControl = 0;   // DwgFormatter handles an actual conversion factor of 1, as if no conversion would take place at all
                    double      conversionFactor = pv.DoubleValue;

                    // The factors 12, 1/12 and 1/144, tested by exact double equality, have short
                    // %ct codes that do not raise the required version. Any other factor is
                    // written in brackets when the later format is allowed and is dropped
                    // otherwise.
                    if (1.0 != conversionFactor)
                    {
                        if (conversionFactor == 12.0)
                            conversionControl = 2;
                        else if (conversionFactor == 1.0/12.0)
                            conversionControl = 3;
                        else if (conversionFactor == 1.0/144.0)
                            conversionControl = 4;
                        else if (maximumVersionNumber > DWG_FORMAT_2005)
                        {
                            requiredVersionNumber = DWG_FORMAT_2006;

                            builder.Append("%ct8[");
                            builder.Append(conversionFactor.ToString());
                            builder.Append("]");
                        }
                    }

                    if (0 != conversionControl)
                    {
                        builder.Append("%ct");
                        builder.Append(conversionControl);
                    }
                    continue;
                }

                // A Hide value of 0 sets the leading-zero bit; Show leaves the mask unchanged.
                if (propName.Equals("LeadingZero"))
                {
                    if (pv.IntValue == 0)
                        zeroSuppression |= ZERO_SUPPRESSION_LEADING;
                    continue;
                }

                if (propName.Equals("TrailingZeros"))
                {
                    if (pv.IntValue == 0)
                        zeroSuppression |= ZERO_SUPPRESSION_TRAILING;
                    continue;
                }

                if (propName.Equals("ZMU"))
                {
                    if (pv.IntValue == 0)
                        zeroSuppression |= ZERO_SUPPRESSION_MASTER_UNITS;
                    continue;
                }

                if (propName.Equals("ZSU"))
                {
                    if (pv.IntValue == 0)
                        zeroSuppression |= ZERO_SUPPRESSION_SECONDARY_UNITS;
                    continue;
                }

                // Prefix and suffix are only collected here; they are written after the loop.
                if (propName.Equals("PX"))
                {
                    prefix = pv.StringValue;
                    continue;
                }

                if (propName.Equals("SX"))
                {
                    suffix = pv.StringValue;
                    continue;
                }
            }

            // For example, LeadingZero 0 and ZSU 0 give 4 | 2 = 6, written as %zs6, but only when
            // the later format is allowed.
            if (0 != zeroSuppression && maximumVersionNumber > DWG_FORMAT_2005)
            {
                requiredVersionNumber = DWG_FORMAT_2006;

                builder.Append("%zs");
                builder.Append(zeroSuppression);
            }

            if (suffix.Length > 0 || prefix.Length > 0)
            {
                // While no later-format code has been needed, the prefix and suffix are written as
                // plain text around everything in builder, including any text it held before this
                // call.
                if (requiredVersionNumber < DWG_FORMAT_2006)
                {
                    // Add any old prefix/suffix to use...
                    if (prefix.Length > 0)
                        builder.Insert(0, prefix);

                    if (suffix.Length > 0)
                        builder.Append(suffix);
                }
                else if (maximumVersionNumber > DWG_FORMAT_2005)
                {
                    // Once the required version is at or above DWG_FORMAT_2006, the prefix and
                    // suffix go into one %ps[prefix,suffix] code; an empty side stays empty inside
                    // the brackets.
                    requiredVersionNumber = DWG_FORMAT_2006;

                    builder.Append("%ps[");
                    builder.Append(prefix);
                    builder.Append(",");
                    builder.Append(suffix);
                    builder.Append("]");
                }
            }
        }

        /// <summary>
        /// Each encoding starts from an empty builder with requiredVersionNumber at
        /// DWG_FORMAT_2005, so the out value reports 16 only when some code needed the later
        /// format.
        /// </summary>
        internal static String GetDWGFormatStringForGeneralProperties(out int requiredVersionNumber, int maximumVersionNumber, IECProperty property, IECInstance formatControl)
        {
            StringBuilder   builder = new StringBuilder();

            requiredVersionNumber = DWG_FORMAT_2005;

            AppendGeneralPropertiesToDwgFormatString(ref requiredVersionNumber, builder, maximumVersionNumber, formatControl);

            return builder.ToString();
        }

        /// <summary>
        /// Sets the three flags from the bits of the Coordinates property. A null instance or a
        /// selector of 0 leaves whatever the caller passed in. For example, selector 5 sets useX
        /// and useZ to true and useY to false, overwriting all three flags.
        /// </summary>
        internal static void GetCoordinateSelection(ref bool useX, ref bool useY, ref bool useZ, IECInstance instance)
        {
            if (null == instance)
                return;

            int     selector = (int)GetOptionalPropertyValue(instance, "Coordinates", DefaultCoordinateSelector);

            if (0==selector)
                return;

            useX = (0 != (selector & COORDINATE_MASK_X));
            useY = (0 != (selector & COORDINATE_MASK_Y));
            useZ = (0 != (selector & COORDINATE_MASK_Z));
        }

    }
}
