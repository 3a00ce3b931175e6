using System;
using System.Text;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;

using Bentley.Internal.MicroStation.Elements;
using Bentley.Internal.MicroStation.DgnAngles;

namespace Bentley.Properties
{
    /// <summary>
    /// The AngleFormatProvider class provides support for formatting angles, including the ability to create, modify, and apply angle format settings.  Angles that can be formatted include, for example, element heading angles, and the angles of construction lines.
    /// </summary>
    public class AngleFormatProvider : BaseFormatProvider
	{
		/// <summary>
		/// Built lazily, one class per mode. Other methods decide a controller's mode by comparing
		/// its ClassDefinition to these references, so each class must be built once and then
		/// reused.
		/// </summary>
		static IECClass s_dgnAngleClass;
		static IECClass s_dwgAngleClass;

		/// <summary>
		/// All members are static, so the type is never instantiated.
		/// </summary>
		private AngleFormatProvider()
		{}

		/// <summary>
		/// Builds a DGN-mode controller class without caching it; callers keep the result. Angles
		/// pass supportAllowNegative true and supportMode false, and directions pass the reverse.
		/// </summary>
		internal static IECClass CreateDGNFormatControllerClass(string className, bool supportAllowNegative, bool supportMode)
		{
			IECClass ecClass = new ECClass (className);
            BaseFormatProvider.AddStandardProperties (ecClass);
            
            // formatValues and formats are parallel arrays: the label at index i is shown for the
            // value at index i. Change both together when adding, removing or reordering entries.
            int[] formatValues = new int[]                
                {   (int)AngleSpec.ParensNone,
                    (int)AngleSpec.UseActiveSettings, 
                    (int)AngleSpec.DDdotDDDD, 
                    (int)AngleSpec.DegMinSec, 
                    (int)AngleSpec.DegMinutes, 
                    (int)AngleSpec.Gradians, 
                    (int)AngleSpec.Radians
                };

            string[] formats = new string[]                 
                {   PropertyManager.GetLocalizedString("ParensNone"),
                    PropertyManager.GetLocalizedString("UseActiveSettings"),
                    PropertyManager.GetLocalizedString("DD.DDDD"),
                    PropertyManager.GetLocalizedString("DDMMSS"),
                    PropertyManager.GetLocalizedString("DDMM"),
                    PropertyManager.GetLocalizedString("Gradians"),                    
                    PropertyManager.GetLocalizedString("Radians")};
            BaseFormatProvider.AddProperty(ecClass, "Format", "Format", ECObjects.ECObjects.IntegerType, FormatterSortPriority.ShowLabel, true, formats, formatValues);

            // Parallel with accuracies. -1 pairs with the active-settings label, and 0 to 6 pair
            // with a sample of that many decimals; for example, 3 pairs with "0.123".
            int[] precisions = new int[]                
                {   -1,
                    0, 
                    1,
                    2,
                    3,
                    4,
                    5, 
                    6
                };

            string[] accuracies = new string[]                 
                {   PropertyManager.GetLocalizedString("UseActiveSettings"),
                    "0",
                    "0.1",
                    "0.12",
                    "0.123",
                    "0.1234",
                    "0.12345", 
                    "0.123456"};
            BaseFormatProvider.AddProperty(ecClass, "Accuracy", "Accuracy", ECObjects.ECObjects.IntegerType, FormatterSortPriority.Accuracy, true, accuracies, precisions);

            if (supportAllowNegative)
                BaseFormatProvider.AddBooleanProperty(ecClass, "AllowNegative", "AllowNegative", null, null, false, FormatterSortPriority.AllowNegative);

            if (supportMode)
            {
                // Parallel with modes. Undefined pairs with the active-settings label.
                int[] modeValues = new int[]                
                {   (int)AngleMode.Undefined,
                    (int)AngleMode.Conventional, 
                    (int)AngleMode.Azimuth, 
                    (int)AngleMode.Bearing
                };

                string[] modes = new string[]                 
                {   PropertyManager.GetLocalizedString("UseActiveSettings"),
                    PropertyManager.GetLocalizedString("Conventional"),
                    PropertyManager.GetLocalizedString("Azimuth"),                    
                    PropertyManager.GetLocalizedString("Bearing")};

                BaseFormatProvider.AddProperty(ecClass, "Mode", "Mode", ECObjects.ECObjects.IntegerType, FormatterSortPriority.AngleMode, true, modes, modeValues);
            }

            // This loop runs before AddGeneralFormatProperties, so it puts only the properties
            // added above into the angle category.
            string categoryDescription = PropertyManager.GetLocalizedString ("AngleFormat");
            IECInstance category = ECPropertyPane.CreateCategory ("AngleFormatCategory", categoryDescription, categoryDescription, 500000, true);
            foreach (IECProperty prop in ecClass)
                ECPropertyPane.SetCategory (prop, category);
            
            BaseFormatProvider.AddGeneralFormatProperties(ecClass, false, false, false, false, false);

			return ecClass;
		}

		internal static IECClass GetDGNFormatControllerClass()
		{
			if (null != s_dgnAngleClass)
				return s_dgnAngleClass;

            s_dgnAngleClass = CreateDGNFormatControllerClass("AngleClass", true, false);

			return s_dgnAngleClass;
		}


        /// <summary>
        /// Unlike the DGN class, this offers SurveyorsUnits but not DegMinutes. Accuracy and
        /// AllowNegative exist but are NotDisplayed. DirectionFormatProvider reuses this same
        /// cached object.
        /// </summary>
        internal static IECClass GetDWGFormatControllerClass()
        {
            if (null != s_dwgAngleClass)
                return s_dwgAngleClass;

            IECClass ecClass = new ECClass ("DAng");
            BaseFormatProvider.AddStandardProperties (ecClass);
            
            int[] formatValues = new int[]                
                {   (int)AngleSpec.ParensNone,
                    (int)AngleSpec.UseActiveSettings, 
                    (int)AngleSpec.DDdotDDDD, 
                    (int)AngleSpec.DegMinSec, 
                    (int)AngleSpec.Gradians, 
                    (int)AngleSpec.Radians,
                    (int)AngleSpec.SurveyorsUnits};

            string[] formats = new string[]                 
                {   PropertyManager.GetLocalizedString("ParensNone"),
                    PropertyManager.GetLocalizedString("UseActiveSettings"),
                    PropertyManager.GetLocalizedString("DD.DDDD"),
                    PropertyManager.GetLocalizedString("DDMMSS"),                    
                    PropertyManager.GetLocalizedString("Gradians"),                    
                    PropertyManager.GetLocalizedString("Radians"),
                    PropertyManager.GetLocalizedString("SurveyorsUnits")};
            BaseFormatProvider.AddProperty(ecClass, "Format", "Format", ECObjects.ECObjects.IntegerType, FormatterSortPriority.ShowLabel, true, formats, formatValues);

            // The loop runs before Accuracy and AllowNegative are added, so those two are not
            // placed in the angle category.
            string categoryDescription = PropertyManager.GetLocalizedString ("AngleFormat");
            IECInstance category = ECPropertyPane.CreateCategory ("AngleFormatCategory", categoryDescription, categoryDescription, 500000, true);
            foreach (IECProperty prop in ecClass)
                ECPropertyPane.SetCategory (prop, category);
            
            BaseFormatProvider.AddProperty(ecClass, "Accuracy", "Accuracy", ECObjects.ECObjects.IntegerType, FormatterSortPriority.NotDisplayed);

            BaseFormatProvider.AddBooleanProperty(ecClass, "AllowNegative", "AllowNegative", null, null, false, FormatterSortPriority.NotDisplayed);
            BaseFormatProvider.AddGeneralFormatProperties(ecClass, false, false, false, false, false);

            // The cache is set only after the class is fully built.
            return s_dwgAngleClass = ecClass;
        }

        /// <summary>
        /// Any mode other than ModeDgn gets the DWG class.
        /// </summary>
        private static IECClass GetFormatControllerClassInternal(int mode)
        {
            if (ModeDgn == mode)
                return GetDGNFormatControllerClass();

            return GetDWGFormatControllerClass();
        }

        private static IECClass GetFormatControllerClass(int mode)
        {
            // PropertyFormatter is initialized before any class is looked up or built, which is
            // why creation goes through this method and not the Internal one.
            PropertyFormatter.Initialize();
            return GetFormatControllerClassInternal(mode);
        }

		/// <summary>
		/// Create an inititalized IECInstance that can be used in user interface editors. Properties without fixed extended data or system units data are set to null.
		/// </summary>
		/// <param name="mode">Specifies the mode in which the instance is to be created, whether DWG or DGN mode. Values are 0 (DGN) or 1 (DWG). </param>
		/// <param name="initializeAll">If true then every property will be set to a default value determined by the formatter system.  NOTE: MicroStation formatting system uses active file and active level settings to pick up current format settings. </param>
		/// <returns>The format controller instance.</returns>
        /// <remarks>This IECInstance is not cached and may be modified by editor controls.</remarks>
		public static IECInstance CreateFormatControllerInstance(int mode, bool initializeAll)
		{
            IECClass ecClass = GetFormatControllerClass(mode);
			IECInstance instance = ecClass.CreateInstance();
			BaseFormatProvider.InitializeAllInInstance(initializeAll, instance, true);
			return instance;
		}

        /// <summary>
        /// Convert a format controller to be compatible with a given mode
        /// </summary>
        /// <param name="mode">Specifies a DGN or DWG mode (0=DGN or 1=DWG). </param>
        /// <param name="formatControl">An angle format controller instance.</param>
        /// <returns>The original instance if it is already the correct type of format controller or a new format controller based on the original which is compatible with the given mode.</returns>
        public static IECInstance ConvertFormatControlToMode(int mode, IECInstance formatControl)
        {
            if (null == formatControl)
                return null;

            // This reads the cache field without building the class. Until the class for this mode
            // exists, the field is null, the comparison fails, and the conversion below builds it.
            IECClass targetClass = (mode == ModeDgn ? s_dgnAngleClass : s_dwgAngleClass);

            // Reference comparison. A controller that is already the target class is returned
            // itself, not a copy.
            if (formatControl.ClassDefinition == targetClass)
                return formatControl;

           
            IECInstance targetControl = AngleFormatProvider.CreateFormatControllerInstance(mode, false);
            
            // General properties are copied first. Format is then mapped separately for each mode.
            BaseFormatProvider.CopyGeneralFormatProperties(targetControl, formatControl, false, false, false, false);
       
            if (mode == ModeDgn)
            {
                // DWG AllowNegative is not carried over; a DGN result always starts at 0.
                BaseFormatProvider.SetIntPropertyValue(targetControl, "AllowNegative", 0);

                IECPropertyValue fmtProp = targetControl["Format"];
                IECPropertyValue src = formatControl["Format"];

                // If source angle format does not have a value, set to "use active settings"
                if (src.IsNull)
                {
                    fmtProp.IntValue = (int)AngleSpec.UseActiveSettings;
                    return targetControl;
                }

                int units = src.IntValue;
                // DegMinutes and SurveyorsUnits become UseActiveSettings. Every other value,
                // ParensNone included, is copied unchanged.
                switch (units)
                {
                    case (int)AngleSpec.DegMinutes:
                    case (int)AngleSpec.SurveyorsUnits:   
                        fmtProp.IntValue = (int)AngleSpec.UseActiveSettings;
                        break;

                    default:
                        fmtProp.IntValue = units;
                        break;
                }                
            }
            else
            {
                IECPropertyValue fmtProp = targetControl["Format"];
                IECPropertyValue src = formatControl["Format"];

                // If source units cannot be converted, set to "use active settings"
                if (src.IsNull)
                {
                    // On the DWG side, null Format means active settings: GetDWGFormatStringCommon
                    // writes "%au5" for null.
                    fmtProp.SetToNull();
                    return targetControl;
                }

                int units = src.IntValue;
                switch (units)
                {
                    // ParensNone becomes null, so it comes out as the active-settings code.
                    case (int)AngleSpec.ParensNone:    
                        fmtProp.SetToNull();
                        break;

                    case (int)AngleSpec.DDdotDDDD:    
                    case (int)AngleSpec.DegMinSec:    
                    case (int)AngleSpec.Gradians:    
                    case (int)AngleSpec.Radians: 
                    case (int)AngleSpec.UseActiveSettings:
                        fmtProp.IntValue = units;
                        break;

                    // The DWG choices have no DegMinutes, so it becomes DegMinSec.
                    case (int)AngleSpec.DegMinutes:   
                        fmtProp.IntValue = (int)AngleSpec.DegMinSec;
                        break;

                    // Any value not listed above becomes SurveyorsUnits.
                    default:   
                        fmtProp.IntValue = (int)AngleSpec.SurveyorsUnits;
                        break;
                }                
            }

            return targetControl;
        }

        /// <summary>
        /// Get the format string that can be used in a DWG.
        /// </summary>
        /// <param name="requiredVersionNumber">The output DWG version that is required by this format string.</param>
        /// <param name="maximumVersionNumber">The maximum version that is being supported by the clients requesting this DWG format string.</param>
        /// <param name="formatControl">A format control instance.</param>
        /// <returns>The DWG-convertible format string.</returns>
        internal static string GetDWGFormatStringCommon(out int requiredVersionNumber, int maximumVersionNumber, IECInstance formatControl)
        {
            // Starts at DWG_FORMAT_2005 and is passed by ref to
            // AppendGeneralPropertiesToDwgFormatString, which may change it.
            StringBuilder retstr = new StringBuilder();
            requiredVersionNumber = DWG_FORMAT_2005;

            // Converting to DWG guarantees Format holds DWG-mode values before they are mapped to
            // codes.
            formatControl = AngleFormatProvider.ConvertFormatControlToMode(ModeDwg, formatControl);

            string unitsChar;
            IECPropertyValue units = formatControl["Format"];
            if (!units.IsNull)
            {
                int val = units.IntValue;

                // Each DWG format value maps to its own code. A value not listed appends nothing,
                // so the string then begins with the general properties.
                switch (val)
                {
                    case (int)AngleSpec.DDdotDDDD:         unitsChar = "%au0";   break;
                    case (int)AngleSpec.DegMinSec:         unitsChar = "%au1";   break;
                    case (int)AngleSpec.Gradians:          unitsChar = "%au2";   break;
                    case (int)AngleSpec.Radians:           unitsChar = "%au3";   break;
                    case (int)AngleSpec.SurveyorsUnits:    unitsChar = "%au4";   break;
                    case (int)AngleSpec.UseActiveSettings: unitsChar = "%au5";   break;
                    default:                               unitsChar = "";       break;
                }                
                retstr.Append (unitsChar);
            }
            else
                retstr.Append ("%au5");

            BaseFormatProvider.AppendGeneralPropertiesToDwgFormatString(ref requiredVersionNumber, retstr, maximumVersionNumber, formatControl);

            return retstr.ToString ();
        }

        /// <summary>
        /// The common routine converts again. A controller already of the DWG class passes through
        /// unchanged, so the repeat costs only a class comparison.
        /// </summary>
        internal static string GetDWGFormatString(out int requiredVersionNumber, int maximumVersionNumber, IECInstance formatControl)
        {
            formatControl = AngleFormatProvider.ConvertFormatControlToMode(ModeDwg, formatControl);

            return AngleFormatProvider.GetDWGFormatStringCommon(out requiredVersionNumber, maximumVersionNumber, formatControl);
        }

        internal static string GetFormattedString(double value, IECInstance formatControl, Bentley.Internal.MicroStation.ModelReference modelRef)
        {
            // DWG formatting is used only when the class is exactly the cached DWG angle class. A
            // null controller, or any other class, is formatted in DGN mode.
            bool mode_dwg = false;
            if (null != formatControl)
                mode_dwg = ((formatControl.ClassDefinition == s_dwgAngleClass));

            string result = CoordinateFormatter.AngleToString(value, formatControl, mode_dwg, modelRef);
            // Prefix and suffix are added after the angle text is built, so they wrap the whole
            // result.
            result = BaseFormatProvider.ApplyPrefixSuffix (formatControl, result);

            return result;
        }

		internal static IECSchema Schema
		{
			get
			{
				return PropertyFormatter.Schema;
			}
		}
	}

	/// <summary>
	/// DirectionFormatProvider has been replaced by the more general AngleFormatProvider class.
	/// </summary>
	public class DirectionFormatProvider : BaseFormatProvider
	{
		/// <summary>
		/// s_dwgDirectionClass ends up as the same object as the angle DWG class. By class alone, a
		/// DWG direction controller cannot be told apart from a DWG angle controller.
		/// </summary>
		static IECClass s_dgnDirectionClass;
		static IECClass s_dwgDirectionClass;

		private DirectionFormatProvider ()
			{
			}

        internal static IECClass GetDGNFormatControllerClass ()
			{
			if (null != s_dgnDirectionClass)
				return s_dgnDirectionClass;

            // Unlike the angle class, this has a Mode property and no AllowNegative.
            s_dgnDirectionClass = AngleFormatProvider.CreateDGNFormatControllerClass("DirectionClass", false, true);

			return s_dgnDirectionClass;
			}

		private static IECClass GetFormatControllerClassInternal (int mode)
			{
			if (ModeDgn == mode)
				return GetDGNFormatControllerClass ();

			// Reuses the angle DWG class instead of building a direction-specific one.
			if (null == s_dwgDirectionClass)
				s_dwgDirectionClass = AngleFormatProvider.GetDWGFormatControllerClass ();

			return s_dwgDirectionClass;
			}

        private static IECClass GetFormatControllerClass(int mode)
        {
            PropertyFormatter.Initialize();
            return GetFormatControllerClassInternal(mode);
        }

		/// <summary>
		/// Creates an inititalized IECInstance containing a format controller for direction.  Properties without fixed extended data or system units data are set to null.
		/// </summary>
		/// <param name="mode">Specifies the mode in which the instance is to be created, whether DWG or DGN mode. Values are 0 (DGN) or 1 (DWG). </param>
		/// <param name="initializeAll">If true then every property will be set to a default value determined by the formatter system.  NOTE: MicroStation formatting system uses active file and active level settings to pick up current format settings. </param>
		/// <returns>The format controller instance.</returns>
		/// <remarks>This IECInstance is not cached and may be modified by editor controls.</remarks>
		public static IECInstance CreateFormatControllerInstance(int mode, bool initializeAll)
		{
			IECClass ecClass = GetFormatControllerClass(mode);
			IECInstance instance = ecClass.CreateInstance();
			BaseFormatProvider.InitializeAllInInstance(initializeAll, instance, true);
			return instance;
		}

        /// <summary>
        /// Convert a format controller to be compatible with a given mode
        /// </summary>
        /// <param name="mode">Specifies a DGN or DWG mode (0=DGN or 1=DWG). </param>
        /// <param name="formatControl">An angle format controller instance.</param>
        /// <returns>The original instance if it is already the correct type of format controller or a new format controller based on the original which is compatible with the given mode.</returns>
        public static IECInstance ConvertFormatControlToMode(int mode, IECInstance formatControl)
        {
            if (null == formatControl)
                return null;

            // The DWG target is fetched through GetDWGFormatControllerClass, which builds it if
            // needed. The DGN target is read straight from the cache field and is null until
            // built.
            IECClass targetClass = (mode == ModeDgn) ? s_dgnDirectionClass : AngleFormatProvider.GetDWGFormatControllerClass();

            if (formatControl.ClassDefinition == targetClass)
                return formatControl;

            IECInstance targetControl = DirectionFormatProvider.CreateFormatControllerInstance(mode, false);

            BaseFormatProvider.CopyGeneralFormatProperties(targetControl, formatControl, false, false, false, false);

            // Unlike the angle conversion, AllowNegative is not reset here; the DGN direction
            // class is built without that property.
            if (mode == ModeDgn)
            {               
                IECPropertyValue fmtProp = targetControl["Format"];
                IECPropertyValue src = formatControl["Format"];

                // If source direction format does not have a value, set to use active settings
                if (src.IsNull)
                {
                    fmtProp.IntValue = (int)AngleSpec.UseActiveSettings;
                    return targetControl;
                }

                int ParensStatus = src.IntValue;
                // The same mapping as for angles: DegMinutes and SurveyorsUnits become
                // UseActiveSettings, and everything else is copied.
                switch (ParensStatus)
                {
                    case (int)AngleSpec.DegMinutes: 
                    case (int)AngleSpec.SurveyorsUnits:   
                        fmtProp.IntValue = (int)AngleSpec.UseActiveSettings;
                        break;

                    default:
                        fmtProp.IntValue = ParensStatus;
                        break;
                }                
            }
            else
            {
                IECPropertyValue fmtProp = targetControl["Format"];
                IECPropertyValue src = formatControl["Format"];

                // If source direction cannot be converted, set to use active settings
                if (src.IsNull)
                {
                    fmtProp.SetToNull();
                    return targetControl;
                }

                int ParensStatus = src.IntValue;
                switch (ParensStatus)
                {                    
                    // ParensNone is kept here, whereas the angle conversion nulls it. The common
                    // DWG builder has no code for ParensNone, so it appends no units code.
                    case (int)AngleSpec.ParensNone:
                    case (int)AngleSpec.DDdotDDDD:    // DD.DDDD
                    case (int)AngleSpec.DegMinSec:    // DDMMSS
                    case (int)AngleSpec.Gradians:
                    case (int)AngleSpec.Radians:
                    case (int)AngleSpec.UseActiveSettings:
                        {
                        fmtProp.IntValue = ParensStatus;
                        break;
                        }

                    case (int)AngleSpec.DegMinutes:  
                        {
                        fmtProp.IntValue = (int)AngleSpec.DegMinSec;
                        break;
                        }

                    default:       
                        {
                        fmtProp.IntValue = (int)AngleSpec.SurveyorsUnits;
                        break;
                        }
                }
            }

            return targetControl;
        }

        internal static string GetDWGFormatString (out int requiredVersionNumber, int maximumVersionNumber, IECInstance formatControl)
        {
            formatControl = DirectionFormatProvider.ConvertFormatControlToMode (ModeDwg, formatControl);

            // The common routine's own angle conversion passes this control through, because both
            // providers share the DWG class.
            return AngleFormatProvider.GetDWGFormatStringCommon(out requiredVersionNumber, maximumVersionNumber, formatControl);
        }

        internal static string GetFormattedString (double value, IECInstance formatControl, Bentley.Internal.MicroStation.ModelReference modelRef)
        {
            bool mode_dwg = false;
            // s_dwgDirectionClass stays null until the DWG class has been requested through this
            // provider. Until then, no controller matches it.
            if (null != formatControl)
                mode_dwg = ((formatControl.ClassDefinition == s_dwgDirectionClass));

            string result = CoordinateFormatter.DirectionAngleToString (value, formatControl, mode_dwg, modelRef);
            result = BaseFormatProvider.ApplyPrefixSuffix (formatControl, result);

            return result;
        }

		internal static IECSchema Schema
		{
			get
			{
				return PropertyFormatter.Schema;
			}
		}
	}
}
