/*
 * Shows a fixed-size dialog filled from the settings loaded when it is constructed, and lets the
 * user change the zoom factor, the inclusion of related and class child elements, the nesting
 * depth and whether the commands apply only to the selected view. Apply checks the depth, writes
 * every control's value back into that same loaded settings object and saves it. The Apply button
 * closes the dialog with OK only after a successful Apply, and Close cancels it.
 */
using System;
using System.Windows.Forms;

namespace Bentley.ECUISupport
{
    /// <summary>
    /// Dialog editing the display settings (zoom factor, related and class child elements, nesting depth); Apply saves
    /// them through DisplaySettingsManager and closes the dialog with DialogResult.OK.
    /// </summary>
    public class DisplaySettingsForm : Form
    {
        private NumericUpDown m_zoomFactor = new NumericUpDown();
        private CheckBox m_includeRelated = new CheckBox();
        private CheckBox m_addClassChildElements = new CheckBox();
        private RadioButton m_nestingMaximum = new RadioButton();
        private RadioButton m_nestingUnlimited = new RadioButton();
        private TextBox m_nestingDeph = new TextBox();
        private CheckBox m_applyOnlyToSelectedView = new CheckBox();
        private Label m_error = new Label();
        /// <summary>
        /// Loaded once, in the constructor. Apply changes and saves this same object, so any
        /// setting the dialog does not show is saved as it was loaded.
        /// </summary>
        private DisplaySettingsData m_data;

        public DisplaySettingsForm()
        {
            m_data = DisplaySettingsManager.LoadSettings();

            Text = ECUISupportResourceManager.GetLocalizedString(Constants.LSID_DisplaySettingsFormDisplaySettingsFormText);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new System.Drawing.Size(300, 250);

            Label zoomLabel = new Label();
            zoomLabel.Text = ECUISupportResourceManager.GetLocalizedString(Constants.LSID_DisplaySettingsFormLabelZoomFactorText);
            zoomLabel.SetBounds(10, 10, 150, 20);
            // One decimal place, a step of 0.1 and the range 1 to 10 allow the values 1.0, 1.1,
            // and so on up to 10.0.
            m_zoomFactor.DecimalPlaces = 1;
            m_zoomFactor.Increment = 0.1m;
            m_zoomFactor.Minimum = 1;
            m_zoomFactor.Maximum = 10;
            // Clamps the stored factor into the range set just above; a stored 0.5 shows as 1 and
            // a stored 12 shows as 10, because NumericUpDown throws when Value is set outside
            // Minimum and Maximum.
            m_zoomFactor.Value = Math.Min(m_zoomFactor.Maximum, Math.Max(m_zoomFactor.Minimum, m_data.ZoomFactor));
            m_zoomFactor.SetBounds(170, 10, 60, 20);

            Label relatedLabel = new Label();
            relatedLabel.Text = ECUISupportResourceManager.GetLocalizedString(Constants.LSID_DisplaySettingsFormLabelIncludeRelatedText);
            relatedLabel.SetBounds(10, 40, 280, 20);
            m_includeRelated.Text = ECUISupportResourceManager.GetLocalizedString(Constants.LSID_DisplaySettingsFormCheckBoxIncludeRelatedText);
            m_includeRelated.Checked = m_data.AddRelatedChildElements;
            m_includeRelated.SetBounds(10, 60, 280, 20);
            m_addClassChildElements.Text = ECUISupportResourceManager.GetLocalizedString(Constants.LSID_DisplaySettingsFormCheckBoxAddClassChildElementsText);
            m_addClassChildElements.Checked = m_data.AddClassChildElements;
            m_addClassChildElements.SetBounds(10, 80, 280, 20);

            Label nestingLabel = new Label();
            nestingLabel.Text = ECUISupportResourceManager.GetLocalizedString(Constants.LSID_DisplaySettingsFormTextBoxSelectNestingDephText);
            nestingLabel.SetBounds(10, 105, 280, 20);
            m_nestingMaximum.Text = ECUISupportResourceManager.GetLocalizedString(Constants.LSID_DisplaySettingsFormRadioButtonNestingMaximumText);
            m_nestingMaximum.SetBounds(10, 125, 150, 20);
            // The depth text is filled in even when the depth is unlimited, so choosing Maximum
            // shows the last saved number.
            m_nestingDeph.Text = m_data.NestingDeph.ToString();
            m_nestingDeph.SetBounds(170, 125, 60, 20);
            m_nestingUnlimited.Text = ECUISupportResourceManager.GetLocalizedString(Constants.LSID_DisplaySettingsFormRadioButtonNestingUnlimitedText);
            m_nestingUnlimited.SetBounds(10, 145, 150, 20);
            m_nestingUnlimited.Checked = m_data.UnlimitedNestingDeph;
            // Both radio buttons are set from the same flag, so exactly one of them starts
            // checked.
            m_nestingMaximum.Checked = !m_data.UnlimitedNestingDeph;

            m_applyOnlyToSelectedView.Text = ECUISupportResourceManager.GetLocalizedString(Constants.LSID_DisplaySettingsFormCheckBoxApplyOnlyToSelectedView);
            m_applyOnlyToSelectedView.Checked = m_data.ApplyOnlyToSelectedView;
            m_applyOnlyToSelectedView.SetBounds(10, 170, 280, 20);
            // Stays empty until Apply rejects the depth.
            m_error.SetBounds(10, 193, 280, 20);
            m_error.ForeColor = System.Drawing.Color.Red;

            Button apply = new Button();
            apply.Text = ECUISupportResourceManager.GetLocalizedString(Constants.LSID_DisplaySettingsFormButtonApplyText);
            apply.SetBounds(130, 215, 75, 25);
            // The Apply button has no DialogResult of its own, so a failed Apply leaves the dialog
            // open with the error shown; setting the form's DialogResult closes it.
            apply.Click += delegate { if (Apply()) DialogResult = DialogResult.OK; };
            Button close = new Button();
            close.Text = ECUISupportResourceManager.GetLocalizedString(Constants.LSID_DisplaySettingsFormButtonCloseText);
            close.SetBounds(215, 215, 75, 25);
            close.DialogResult = DialogResult.Cancel;
            // Enter runs Apply and Escape acts as Close.
            AcceptButton = apply;
            CancelButton = close;

            Controls.AddRange(new Control[] { zoomLabel, m_zoomFactor, relatedLabel, m_includeRelated, m_addClassChildElements, nestingLabel,
                m_nestingMaximum, m_nestingDeph, m_nestingUnlimited, m_applyOnlyToSelectedView, m_error, apply, close });
        }

        /// <summary>
        /// Saves the settings the dialog shows; false (and the error text shown) when the nesting depth is not a
        /// positive number.
        /// </summary>
        public bool Apply()
        {
            int nestingDeph;
            // The depth is checked only when Maximum is chosen: "0", "-3" and "abc" are rejected
            // and "5" is accepted. With Unlimited chosen, any text in the box is allowed.
            if (!m_nestingUnlimited.Checked && (!int.TryParse(m_nestingDeph.Text, out nestingDeph) || nestingDeph < 1))
            {
                m_error.Text = ECUISupportResourceManager.GetLocalizedString(Constants.LSID_DisplaySettingsFormErrorText);
                return false;
            }
            // Clears the error left by an earlier failed attempt.
            m_error.Text = String.Empty;
            m_data.ZoomFactor = m_zoomFactor.Value;
            m_data.AddRelatedChildElements = m_includeRelated.Checked;
            m_data.AddClassChildElements = m_addClassChildElements.Checked;
            m_data.UnlimitedNestingDeph = m_nestingUnlimited.Checked;
            if (!m_nestingUnlimited.Checked)
                m_data.NestingDeph = int.Parse(m_nestingDeph.Text);
            m_data.ApplyOnlyToSelectedView = m_applyOnlyToSelectedView.Checked;
            DisplaySettingsManager.SaveSettings(m_data);
            return true;
        }
    }
}
