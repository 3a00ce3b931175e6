/*
 * Holds the resource keys for the module's localized texts: command labels and details, a message
 * box heading and message, the details pane task, the display settings form and the reporter. Each
 * field's value, not its name, is the key. ECUISupportResourceManager.GetLocalizedString(field)
 * returns the text stored under that value, or XX-<value>-XX when no resource has it. The class
 * has only a private constructor, so the fields are reached statically.
 */
namespace Bentley.ECUISupport
{
    /// ----------------------------------------------------------------------------------------
    /// <summary>
    /// Contains constants to be used inside the module and not exposed to the public.
    /// </summary>
    /// ----------------------------------------------------------------------------------------
    public sealed class Constants
    {
        #region private methods

        /// ----------------------------------------------------------------------------------------
        /// <summary>
        /// Private constructor, just to make this class non-instantiable.
        /// </summary>
        /// ----------------------------------------------------------------------------------------
        private Constants()
        {
        }

        #endregion

        #region internal constants

        #region resources identifiers

        // ECB IDs
        internal static string LSID_ECUISupportDetailsFormLabel = "DetailsFormLabel";

        // ECCommand Ids
        internal static string LSID_ECUISupportCommandHighlightLabel = "CommandHighlightLabel";
        /// <summary>
        /// Each command has a Label key and a Details key whose values share the command prefix,
        /// for example CommandZoomLabel and CommandZoomDetails. Renaming a resource means changing
        /// the matching value here.
        /// </summary>
        internal static string LSID_ECUISupportCommandHighlightDetails = "CommandHighlightDetails";
        internal static string LSID_ECUISupportCommandZoomLabel = "CommandZoomLabel";
        internal static string LSID_ECUISupportCommandZoomDetails = "CommandZoomDetails";
        internal static string LSID_ECUISupportCommandTransparentLabel = "CommandTransparentLabel";
        internal static string LSID_ECUISupportCommandTransparentDetails = "CommandTransparentDetails";
        internal static string LSID_ECUISupportCommandIsolateLabel = "CommandIsolateLabel";
        internal static string LSID_ECUISupportCommandIsolateDetails = "CommandIsolateDetails";
        internal static string LSID_ECUISupportCommandSelectLabel = "CommandSelectLabel";
        internal static string LSID_ECUISupportCommandSelectDetails = "CommandSelectDetails";
        internal static string LSID_ECUISupportCommandDisplayOptionsLabel = "CommandDisplayOptionsLabel";
        internal static string LSID_ECUISupportCommandDisplayOptionsDetails = "CommandDisplayOptionsDetails";

        // message box headings
        internal static string LSID_ECUISupportMessageLabelInformation = "MessageLabelInformation";

        // messages
        internal static string LSID_ECUISupportMessageConnectionIsNotEditable = "MessageConnectionIsNotEditable";

        // Tasks
        internal static string LSID_ECUISupportCommandDetailsPaneOnOffLabel = "DetailsPaneOnOffCommandLabel";
        /// <summary>
        /// These task keys put Command after DetailsPaneOnOff, so the resource names differ in word
        /// order from the field names.
        /// </summary>
        internal static string LSID_ECUISupportCommandDetailsPaneOnOffDetails = "DetailsPaneOnOffCommandDetails";

        // DisplaySettingForm texts.
        internal static string LSID_DisplaySettingsFormButtonApplyText = "ButtonApplyText";
        /// <summary>
        /// The form keys carry no form prefix, for example ButtonApplyText or ErrorText. Every
        /// value in this class is looked up through the same resource manager, so they must stay
        /// distinct from one another.
        /// </summary>
        internal static string LSID_DisplaySettingsFormCheckBoxIncludeRelatedText = "CheckBoxIncludeRelatedText";
        internal static string LSID_DisplaySettingsFormCheckBoxAddClassChildElementsText = "CheckBoxAddClassChildElementsText";
        internal static string LSID_DisplaySettingsFormTextBoxSelectNestingDephText = "TextBoxSelectNestingDephText";
        internal static string LSID_DisplaySettingsFormRadioButtonNestingMaximumText = "RadioButtonNestingMaximumText";
        internal static string LSID_DisplaySettingsFormRadioButtonNestingUnlimitedText = "RadioButtonNestingUnlimitedText";
        internal static string LSID_DisplaySettingsFormLabelZoomFactorText = "LabelZoomFactorText";
        internal static string LSID_DisplaySettingsFormButtonCloseText = "ButtonCloseText";
        internal static string LSID_DisplaySettingsFormLabelIncludeRelatedText = "LabelIncludeRelatedText";
        /// <summary>
        /// This value drops the CheckBox and Form words of the field name: the resource is
        /// ApplyOnlyToSelectedViewText.
        /// </summary>
        internal static string LSID_DisplaySettingsFormCheckBoxApplyOnlyToSelectedView = "ApplyOnlyToSelectedViewText";
        internal static string LSID_DisplaySettingsFormDisplaySettingsFormText = "DisplaySettingsFormText";
        internal static string LSID_DisplaySettingsFormErrorText = "ErrorText";
        internal static string LSID_ECBStartError = "ECBStartError";


        // System Reporter 
        internal static string LSID_ECReportFromLabel = "ReportFormLabel";
        /// <summary>
        /// The reporter keys have no ECUISupport prefix. The field above says ReportFrom while its
        /// key is ReportFormLabel, and lookups use the key.
        /// </summary>
        internal static string LSID_ECReportLocationUndefined = "ReportLocationUndefined";
        internal static string LSID_ReportStartError = "ReportStartError";
        internal static string LSID_ECReportFormDocking = "ReportFormDocking";

        #endregion

        #endregion
    }
}
