/*
 * Builds and caches the EC classes for area and volume format controllers in DGN and DWG modes,
 * and creates editable instances of them. It also converts controllers between the two modes and
 * produces display strings and DWG field-code format strings. A controller's kind is recognised by
 * reference equality between its ClassDefinition and the cached static classes, so those classes
 * have to be created, through CreateFormatControllerInstance or a Get...Class method, before such
 * comparisons can match. For DWG editing, ConvertToEditorPropertyValues prepares an instance and
 * calls HideUnusedProperties. HandlePropertyValueChanged calls it again when LuFmt changes and
 * resets CF and SX to match the new format.
 */
using System;
using System.Text;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;

namespace Bentley.Properties
{
    /// <summary>
    /// The AreaFormatProvider class provides support for formatting areas and volumes, including the ability to create, modify, and apply format settings.
    /// </summary>
    public class AreaFormatProvider : BaseFormatProvider
	{
		/// <summary>
		/// Each class is created on first request and then reused. GetFormattedString,
		/// ConvertFormatControlToMode and HideUnusedProperties tell controller kinds apart by
		/// comparing against these references. There is no DWG volume class: in DWG mode
		/// GetFormatControllerClassInternal returns the DWG area class whatever forArea is.
		/// </summary>
		static IECClass s_dgnAreaClass;
        static IECClass s_dgnVolumeClass;
        static IECClass s_dwgAreaClass;

        /// <summary>
        /// Values of the DWG "LuFmt" property as tested in the switch statements below;
        /// GetDWGFormatStringCommon maps them to "%lu1", "%lu2", "%lu5" or "%lu6" codes.
        /// </summary>
        private const int LuFmtScientific = 1;
        private const int LuFmtDecimal = 2;
        private const int LuFmtEngineering = 3;
        private const int LuFmtArchitectural = 4;
        private const int LuFmtFractional = 5;
        private const int LuFmtCurrentUnits = 6;

		private AreaFormatProvider()
		{}

		/// <summary>
		/// Create, if necessary, an format controller class that defines the properties supported by an area or volume format controller in dwg mode.
		/// </summary>
		/// <returns>The dwg area format controller.</returns>
        public static IECClass GetDWGFormatControllerClass()
        {
            // The field is assigned only after the class is fully built, so a later caller never
            // gets a partly built DWG class.
            if (null != s_dwgAreaClass)
                return s_dwgAreaClass;

            IECClass ecClass = new ECClass ("DArea");
			BaseFormatProvider.AddStandardProperties(ecClass);
			BaseFormatProvider.AddDwgLuFormat(ecClass);

            string categoryDescription = PropertyManager.GetLocalizedString("AreaFormat");
            IECInstance category = ECPropertyPane.CreateCategory("AreaFormatCategory", categoryDescription, categoryDescription, 500000, true);
            // Only the properties added so far (standard properties and LuFmt) are put in the area
            // category; properties added by AddGeneralFormatProperties afterwards are not passed
            // through this loop.
            foreach (IECProperty prop in ecClass)
                ECPropertyPane.SetCategory(prop, category);

            BaseFormatProvider.AddGeneralFormatProperties(ecClass, true, false, true, false, false);

            return s_dwgAreaClass = ecClass;
        }

		/// <summary>
		/// Create, if necessary, an format controller class that defines the properties supported by an area or volume format controller in dgn mode.
		/// </summary>
		/// <returns>The dgn area or volume format controller..</returns>
        public static IECClass GetDGNFormatControllerClass(bool forArea)
		{
            IECClass ecClass;
            string categoryDescription, categoryName;
            if (forArea)
            {
                if (null != s_dgnAreaClass)
                    return s_dgnAreaClass;

                // Unlike the DWG method, the cache field is assigned before any properties are
                // added, so the same object is returned from then on.
                ecClass = s_dgnAreaClass = new ECClass("AreaClass");
                categoryDescription = PropertyManager.GetLocalizedString("AreaFormat");
                categoryName = "AreaFormatCategory";
            }
            else
            {
                if (null != s_dgnVolumeClass)
                    return s_dgnVolumeClass;

                ecClass = s_dgnVolumeClass = new ECClass("Vol");
                categoryDescription = PropertyManager.GetLocalizedString("VolumeFormat");
                categoryName = "VolumeFormatCategory";
            }

            BaseFormatProvider.AddStandardProperties (ecClass); 
            BaseFormatProvider.AddBooleanProperty(ecClass, "ShowLabel", "ShowLabel", null, null, false, FormatterSortPriority.ShowLabel);
            BaseFormatProvider.AddUnitsInfo(ecClass, "", "Units", false, forArea, FormatterSortPriority.MasterUnitsSpec);

            String uorPerUnit = PropertyManager.GetLocalizedString("Unit2");
            String sqUorPerUnit = PropertyManager.GetLocalizedString("SqUnit");
            // The two localized labels are passed as the texts for the two states of the
            // UnitDecorator boolean.
            BaseFormatProvider.AddBooleanProperty(ecClass, "UnitDecorator", "UnitDecorator", uorPerUnit, sqUorPerUnit, false, FormatterSortPriority.UnitDecorator);

            BaseFormatProvider.AddAccuracyProperty(ecClass);

            IECInstance category = ECPropertyPane.CreateCategory(categoryName, categoryDescription, categoryDescription, 500000, true);
            foreach (IECProperty prop in ecClass)
                ECPropertyPane.SetCategory (prop, category);

            // The last argument differs from the DWG class's call (true here, false there), so DGN
            // area and volume classes get a different set of general properties.
            BaseFormatProvider.AddGeneralFormatProperties(ecClass, true, false, true, false, true);
            return ecClass;
		}

        /// <summary>
        /// Get the format controller class appropriate for the given mode type and area or volume format controller
        /// </summary>
        /// <param name="mode">Specifies a DGN or DWG mode (0=DGN or 1=DWG). </param>
        /// <param name="forArea">Values are true for an area format controller class, false for a volume format controller class.</param>
        /// <returns>The format controller class.</returns>
		private static IECClass GetFormatControllerClassInternal (int mode, bool forArea)
        {
			// Any mode other than ModeDgn is treated as DWG.
			if (ModeDgn == mode)
                return GetDGNFormatControllerClass (forArea);

            return GetDWGFormatControllerClass ();
        }

        /// <summary>
        /// Implementation of public methods.
        /// </summary>
        /// <param name="mode">Specifies a DGN or DWG mode (0=DGN or 1=DWG). </param>
        /// <param name="forArea">Values are true for an area format controller class, false for a volume format controller class.</param>
        /// <returns>The format controller class.</returns>
        private static IECClass GetFormatControllerClass(int mode, bool forArea)
        {
            // The formatter is initialized before any class lookup or creation, so each public
            // creation path goes through this step first.
            PropertyFormatter.Initialize ();
            return GetFormatControllerClassInternal (mode, forArea);
        }

		/// <summary>
		/// Create an inititalized IECInstance that can be used in user interface editors. Properties without fixed extended data or system units data are set to null.
		/// </summary>
		/// <param name="mode">Specifies the mode in which the instance is to be created, whether DWG or DGN mode. Values are 0 (DGN) or 1 (DWG). </param>
		/// <param name="forArea">Specifies whether the instance is to be for area or for volume format. Values are TRUE (for area format) and FALSE (for volume format).</param>
		/// <param name="initializeAll">If true then every property will be set to a default value determined by the formatter system.  NOTE: MicroStation formatting system uses active file and active level settings to pick up current format settings. </param>
		/// <returns>The new format controller instance.</returns>
        /// <remarks>This IECInstance is not cached and may be modified by editor controls.</remarks>
        public static IECInstance CreateFormatControllerInstance (int mode, bool forArea, bool initializeAll)
        {
            IECClass ecClass = GetFormatControllerClass (mode, forArea);

            IECInstance instance = ecClass.CreateInstance ();
            // Each call returns a new instance, while the class behind it is shared and cached.
            BaseFormatProvider.InitializeAllInInstance (initializeAll, instance, true);

            return instance;
        }

        internal static string GetFormattedString(double value, IECInstance formatControl, Bentley.Internal.MicroStation.ModelReference modelRef)
        {
            // A null controller leaves both flags false and is formatted as a DGN area. Any class
            // other than the cached DWG area or DGN volume class also goes to AreaToString.
            bool mode_dwg = false;
            bool mode_dgn_volume = false;
            IECClass cls;
            if (null != formatControl)
            {
                cls = formatControl.ClassDefinition;
                mode_dwg = (cls == s_dwgAreaClass);
                mode_dgn_volume = (cls == s_dgnVolumeClass);
            }

            string result;
            if (mode_dwg)
                result = CoordinateFormatter.AreaToStringForDwg(value, modelRef, formatControl);
            else if (mode_dgn_volume)
                result = CoordinateFormatter.VolumeToString (value, modelRef, formatControl, true);
            else
                result = CoordinateFormatter.AreaToString(value, modelRef, formatControl, true);

            // The prefix and suffix are applied after numeric formatting, whichever of the three
            // formatters ran.
            result = BaseFormatProvider.ApplyPrefixSuffix (formatControl, result);
            return result;
        }

        internal static IECInstance ConvertFormatControlToMode(int mode, IECInstance oldFormatControl)
        {
            if (null == oldFormatControl)
                return null;

            // A DGN volume controller is returned unchanged. Otherwise, a controller already of
            // the target class is returned as is, and anything else is rebuilt as a new area
            // controller for the target mode.
            IECClass oldClass = oldFormatControl.ClassDefinition;

            // Can't convert volumes to DGN or DWG, so return the same instance
            if (oldClass == s_dgnVolumeClass)
                return oldFormatControl;

            // If the target mode's class has not been built yet, this field is null, the
            // comparison fails, and a new controller is created, which builds the class.
            IECClass targetClass = (mode == ModeDgn ? s_dgnAreaClass : s_dwgAreaClass);

            // Already right mode, no need to convert
            if (targetClass == oldClass)
                return oldFormatControl;

            // The new controller is always an area controller, because volume controllers returned
            // earlier. General properties are copied across before the mode-specific fields are
            // set.
            IECInstance targetControl = AreaFormatProvider.CreateFormatControllerInstance(mode, true, false);
            BaseFormatProvider.CopyGeneralFormatProperties(targetControl, oldFormatControl, false, false, true, false);

            if (mode == ModeDgn) // convert to DGN
            {
                // These are the defaults when LuFmt is null or unrecognised: -2 is written to
                // Units unless LuFmt is Decimal, Engineering or Architectural (which give -1),
                // accuracy starts at 6, and zero suppression starts at 0.
                bool hideLabel = false;
                int dgnDecSep = -2;
                int dgnAccuracy = 6;
                int dgnZeroSupp = 0;

                IECPropertyValue dwgLuFmt = oldFormatControl["LuFmt"];

                if (!dwgLuFmt.IsNull)
                {
                    int luFmt = dwgLuFmt.IntValue;
                    switch (luFmt)
                    {
                        case LuFmtScientific:
                            dgnZeroSupp = 2;
                            // The accuracy from GetAccuracyForDwgToDgn is only a default; a
                            // non-negative DWG "Accuracy" value replaces it further down.
                            dgnAccuracy = BaseFormatProvider.GetAccuracyForDwgToDgn ();
                            break;
                        case LuFmtDecimal:
                            dgnZeroSupp = 0;
                            dgnAccuracy = BaseFormatProvider.GetAccuracyForDwgToDgn ();
                            dgnDecSep = -1;
                            break;
                        case LuFmtEngineering:
                        case LuFmtArchitectural:  
                            dgnZeroSupp = 1;
                            dgnAccuracy = BaseFormatProvider.GetAccuracyForDwgToDgn ();
                            dgnDecSep = -1;
                            break;

                        case LuFmtFractional:
                            dgnZeroSupp = 1;
                            dgnAccuracy = BaseFormatProvider.GetAccuracyForDwgToDgn ();
                            break;
                        case LuFmtCurrentUnits:
                            // Both values become -1. With a null or negative DWG accuracy,
                            // GetAccuracyIndex is then skipped and Accuracy is stored as -1. A
                            // non-negative DWG accuracy such as 2 instead leads to
                            // GetAccuracyIndex(-1, 2).
                            dgnAccuracy = -1;
                            dgnZeroSupp = -1;
                            break;
                        default:
                            {
                            break;
                            }
                    }
                }

                IECPropertyValue fmtProp;
                fmtProp = targetControl["Units"];
                // The separator choice is stored in the DGN "Units" property.
                fmtProp.IntValue = dgnDecSep;

                IECPropertyValue dwgAccuracy = oldFormatControl["Accuracy"];
                if (!dwgAccuracy.IsNull)
                {
                    int precision = dwgAccuracy.IntValue;
                    // A negative DWG accuracy is ignored, so the value chosen in the switch stays
                    // in effect.
                    if (precision >= 0)
                        dgnAccuracy = precision;
                }

                fmtProp = targetControl["ShowLabel"];
                // hideLabel is never changed, so ShowLabel is always written as 0.
                fmtProp.IntValue = (hideLabel ? 1 : 0);

                if (dgnAccuracy != -1)
                {
                    // Zero suppression and precision are packed into one accuracy index. For
                    // example, LuFmt Decimal with DWG accuracy 3 stores GetAccuracyIndex(0, 3).
                    dgnAccuracy = BaseFormatProvider.GetAccuracyIndex (dgnZeroSupp, dgnAccuracy);
                }

                fmtProp = targetControl["Accuracy"];
                fmtProp.IntValue = dgnAccuracy;
            }
            else // convert to DWG
            {
                // LuFmt is written only when the DGN Units value is -1; otherwise it keeps the
                // value the new instance was created with.
                int desiredUnits = LuFmtCurrentUnits;

                IECPropertyValue dwgLuFmt = targetControl["LuFmt"];

                IECPropertyValue units = oldFormatControl["Units"];
                IECPropertyValue oldAccuracy = oldFormatControl["Accuracy"];

                if (units.IntValue == -1)
                {
                    if (!oldAccuracy.IsNull)
                    {
                        int zeroSuppIndex, precisionIndex;
                        // This reverses the DWG-to-DGN packing: zero-suppression index 0 gives
                        // Decimal, 1 gives Fractional and any other value gives Scientific. A null
                        // Accuracy leaves LuFmtCurrentUnits.
                        BaseFormatProvider.GetFormatAndPrecision (out zeroSuppIndex, out precisionIndex, oldAccuracy.IntValue);

                        if (zeroSuppIndex == 0)
                        {
                            desiredUnits = LuFmtDecimal;
                        }
                        else if (zeroSuppIndex == 1)
                        {
                            desiredUnits = LuFmtFractional;
                        }
                        else
                        {
                            desiredUnits = LuFmtScientific;
                        }                        
                    }
                    dwgLuFmt.IntValue = desiredUnits;
                }
            }

            return targetControl;
        }

        internal static string GetDWGFormatStringCommon(out int requiredVersionNumber, int maximumVersionNumber, IECInstance formatControl)
        {
            // This is the starting minimum version; AppendGeneralPropertiesToDwgFormatString can
            // raise it through the ref argument.
            requiredVersionNumber = DWG_FORMAT_2005;
            string retstr = "";

            IECPropertyValue luFmt = formatControl["LuFmt"];
            StringBuilder builder = new StringBuilder ();
            // These hold a CF value that is nulled while it is encoded as a "%ct" code.
            // AppendGeneralPropertiesToDwgFormatString then sees no CF, and the value is put back
            // afterwards.
            IECPropertyValue clearedCF = null;
            double clearedCFValue = 0.0;

            if (!luFmt.IsNull)
            {
                int val = luFmt.IntValue;

                switch (val)
                {
                    case LuFmtScientific:
                        retstr = "%lu1";
                        break;
                    case LuFmtDecimal:
                        retstr = "%lu2";
                        break;
                    case LuFmtFractional:
                        retstr = "%lu5";
                        break;
                    case LuFmtEngineering:
                    case LuFmtArchitectural:
                    case LuFmtCurrentUnits:
                        {
                        StringBuilder retAppend = new StringBuilder ();
                        // Engineering and Architectural both emit "%lu2", and CurrentUnits emits
                        // "%lu6". Each is followed by an optional "%ct" code and then "%qf1".
                        retAppend.Append ((LuFmtCurrentUnits == val) ? "%lu6" : "%lu2");
                        IECPropertyValue cf = formatControl["CF"];
                        if (!cf.IsNull)
                        {
                            int ctVal = 0;
                            double cfVal = cf.DoubleValue;
                            // Only exact factors 12, 1/12 and 1/144 become ct codes 2, 3 and 4.
                            // For example, Engineering with CF 0.006944444444444444 yields the
                            // prefix "%lu2%ct4%qf1". A CF of 1.0 or any other value leaves ctVal
                            // at 0, so CF stays set for the general step.
                            if (1.0 != cfVal)
                            {
                                if (cfVal == 12.0)
                                    ctVal = 2;
                                else if (cfVal == 0.08333333333333333)
                                    ctVal = 3;
                                else if (cfVal == 0.006944444444444444)
                                    ctVal = 4;
                            }
                            if (ctVal != 0)
                            {
                                clearedCF = cf;
                                clearedCFValue = cfVal;
                                cf.SetToNull();
                                retAppend.Append ("%ct");
                                retAppend.Append (ctVal);
                            }
                        }
                        retAppend.Append ("%qf1");
                        retstr = retAppend.ToString ();
                        break;
                        }

                    default:
                        retstr = "";
                        break;
                }
            }

            BaseFormatProvider.AppendGeneralPropertiesToDwgFormatString(ref requiredVersionNumber, builder, maximumVersionNumber, formatControl);
            if (null != clearedCF)
                clearedCF.DoubleValue = clearedCFValue;
            // The unit code is inserted at the front after the general properties have been
            // appended, so it comes first in the result.
            builder.Insert (0, retstr);
            return builder.ToString ();
        }

        internal static string GetDWGFormatString (out int requiredVersionNumber, int maximumVersionNumber, IECInstance formatControl)
        {
            // The controller is converted to DWG mode first. A DGN volume controller comes back
            // unchanged from this conversion.
            formatControl = AreaFormatProvider.ConvertFormatControlToMode (ModeDwg, formatControl);

            return AreaFormatProvider.GetDWGFormatStringCommon (out requiredVersionNumber, maximumVersionNumber, formatControl);
        }

        private static IECInstance HideUnusedProperties(out bool refresh, IECInstance instance)
        {
            IECClass ecClass = instance.ClassDefinition;
            refresh = false;

            // Only instances of the cached DWG area class are changed; for any other class,
            // refresh stays false and nothing is hidden.
            bool isDwg = (ecClass == s_dwgAreaClass);
            if (isDwg)
            {
                // A missing value defaults to -1, which hides CF, the decimal separator and TS.
                // Scientific and unlisted values match no case, so only Accuracy is hidden.
                int luFmt = (int)BaseFormatProvider.GetOptionalPropertyValue(instance, "LuFmt", -1);
                bool HideCF = false;
                bool HideTlingOrLding = false;           
                bool HideTSorUnitsOrCF = false;
                bool HideDecimalSeparator = false;
                bool HideAccuracy = true;

                refresh = true;
                switch (luFmt)
                {
                    case LuFmtDecimal:
                    case LuFmtEngineering:
                    case LuFmtArchitectural:
                        {
                            HideAccuracy = false;
                            break;
                        }
                    case LuFmtFractional:
                        {
                            HideTlingOrLding = true;
                            HideDecimalSeparator = true;
                            break;
                        }
                    case LuFmtCurrentUnits:
                        {
                            HideTlingOrLding = true;
                            break;
                        }
                    case -1:
                        {
                            HideCF = true;
                            HideDecimalSeparator = true;
                            HideTSorUnitsOrCF = true;
                            break;
                        }
                }

                // Visibility is set on the shared class, not on the instance, so it applies to
                // every instance of the DWG area class until the next call changes it.
                BaseFormatProvider.SetHidden(ecClass, "Accuracy", HideAccuracy);
                BaseFormatProvider.SetHidden(ecClass, "TS", HideTSorUnitsOrCF);
                BaseFormatProvider.SetHidden(ecClass, "DecimalSeparator", HideDecimalSeparator);
                BaseFormatProvider.SetHidden(ecClass, "TrailingZeros", HideTlingOrLding);
                BaseFormatProvider.SetHidden(ecClass, "LeadingZero", HideTlingOrLding);
                BaseFormatProvider.SetHidden(ecClass, "CF", HideCF);
            }

            return instance;
        }

        internal static IECInstance ConvertToEditorPropertyValues(IECInstance inputInstance)
        {
            if (null == inputInstance)
                return null;

            // The base class conversion runs first, and the area-specific adjustments are applied
            // to the instance it returns.
            inputInstance = BaseFormatProvider.ConvertToEditorPropertyValues(inputInstance);

            IECPropertyValue cfVal = inputInstance["CF"];

            // A square-feet conversion factor on decimal units means engineering units; convert it back before editing.
            if (cfVal.DoubleValue == 0.006944444444444444)
            {
                IECPropertyValue luFmt = inputInstance["LuFmt"];
                if (!luFmt.IsNull && (luFmt.IntValue == LuFmtDecimal))
                    luFmt.IntValue = LuFmtEngineering;
            }

            bool refresh;
            // The refresh flag is not used here; the call is made to set property visibility for
            // the instance's current LuFmt.
            AreaFormatProvider.HideUnusedProperties(out refresh, inputInstance);

            return inputInstance;
        }
        internal static void HandlePropertyValueChanged(out bool refresh, IECPropertyValue propValue)
        {
            string name = propValue.Property.Name;
            if (name.Equals ("LuFmt"))
            {
                int luFmt = propValue.IntValue;

                double CFValue = 1.0;
                string Name = "";
                // Visibility is recomputed from the instance's LuFmt before CF and SX are
                // overwritten below.
                AreaFormatProvider.HideUnusedProperties(out refresh, propValue.Instance);

                // Engineering or Architectural sets CF to 1/144 and SX to the localized
                // "SquareFeet" text. Any other format resets CF to 1.0 and clears SX, replacing
                // whatever values were there before.
                if ((luFmt == LuFmtEngineering) || (luFmt == LuFmtArchitectural))
                {
                    CFValue = 0.006944444444444444;
                    Name = PropertyManager.GetLocalizedString("SquareFeet");
                }

                propValue = propValue.Instance["CF"];
                propValue.DoubleValue = CFValue;

                propValue = propValue.Instance["SX"];
                propValue.StringValue = Name;
            }
            else
            {
                // Only LuFmt changes affect other properties; other changes need no refresh.
                refresh = false;
            }
        }

		internal static IECSchema Schema
		{
			get
			{
				// Area controllers share their schema with PropertyFormatter rather than defining
				// one of their own.
				return PropertyFormatter.Schema;
			}
		}
	}
}
