///*--------------------------------------------------------------------------------------+
//|
//|     $Source: ui/source/WinForms/LineWeightPickerPopup.cs $
//|
//+--------------------------------------------------------------------------------------*/
using System;
using System.Drawing;
using System.Windows.Forms;
using Bentley.MicroStation.WinForms;
using Bentley.MicroStation.WinForms.Controls;
using Bentley.Internal.MicroStation;
using Bentley.UI.Controls.WinForms;

namespace Bentley.MicroStation.WinForms.Controls
{
    /// <summary>
    /// This class displays a popup containing the LineWeightDropDownForm for
    /// the line weight.
    /// </summary>
    public sealed class LineWeightPickerPopup : MSIconPopup
    {
        /// <summary>
        /// Set while a drop-down is open, and reset to null by ClosePopupForm or by an accepted
        /// close.
        /// </summary>
        private LineWeightDropDownForm m_popupForm;
        private int                    m_weight;

        #region events

        /// <summary>
        /// Raised when the Value has been changed.
        /// </summary>
        public event EventHandler SelectedValueChanged;

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the value of selected weight.
        /// </summary>
        public int SelectedValue
        {
            get
            {
                return m_weight;
            }
            set
            {
                // Only a real change updates the button caption and raises SelectedValueChanged.
                if (value != m_weight)
                {
                    m_weight = value;
                    this.ButtonText = WeightCaption;
                    OnSelectedValueChanged (EventArgs.Empty);
                }

                // Runs even when the value is unchanged, so an open drop-down is kept in step. The
                // inequality check avoids writing the same value back into the form.
                if (null != m_popupForm)
                {
                    if (value != m_popupForm.SelectedValue)
                        m_popupForm.SelectedValue = value;
                }
            }
        }

        /// <summary>
        /// Maps the weight to button text: InvalidWeight gives "-", By Level gives the active
        /// level's weight (for example "3"), By Cell gives "0", and any other value gives its
        /// number.
        /// </summary>
        private string WeightCaption
        {
            get
            {
                if ((int)Weight.InvalidWeight == m_weight)
                    return "-";

                if ((int)Weight.WeightByLevel == m_weight)
                {
                    // The level is looked up each time the caption is built, so it reflects the
                    // active level at that moment.
                    Level activeLevel = new Level (ModelReference.Active, (LevelID) Settings.GetLevelIdFromName (Settings.Level));
                    UInt32 levelWeight = activeLevel.ElementWeight;
                    return levelWeight.ToString();
                }

                if ((int)Weight.WeightByCell == m_weight)
                    return "0";

                return m_weight.ToString();
            }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Constructs an instance of LineWeightPickerPopup.
        /// </summary>
        public LineWeightPickerPopup()
        {
            m_popupForm = null;
            m_weight = (int)Weight.InvalidWeight;
            this.AutoSize = true;
            // The button shows "0" until a value is assigned, although the caption for
            // InvalidWeight would be "-".
            this.ButtonText = "0";
            this.ButtonTextAlignment = StringAlignment.Center;
            // Sets the initial button icon through the override below.
            OnIconSizeChanged (EventArgs.Empty);
            // The width is fixed to fit the string "999", so any caption of up to three digits
            // fits without resizing the control.
            ControlUtilities.SetFixedWidth (this, ComputePreferredWidthBasedOnString ("999"));
        }

        #endregion

        #region overrides

        /// <summary>
        /// Raises the Click event.
        /// </summary>
        protected override void OnClick (EventArgs args)
        {
            base.OnClick (args);

            // Clicking toggles the drop-down. It opens when no form exists or the previous one is
            // disposed, and it closes otherwise.
            if ((null == m_popupForm) || (m_popupForm.IsDisposed))
                OpenPopupForm ();
            else
                ClosePopupForm ();
        }

        protected override void OnIconSizeChanged (EventArgs args)
        {
            base.OnIconSizeChanged (args);
            // Reloads the button icon whenever the icon size changes.
            SetButtonIconFromMSIconName ("LineWeight");
        }

        #endregion

        #region private methods

        /// <summary>
        /// Raises the SelectedValueChanged event.
        /// </summary>
        private void OnSelectedValueChanged(EventArgs args)
        {
            if (null != SelectedValueChanged)
                SelectedValueChanged (this, args);
        }

        private void OpenPopupForm ()
        {
            // Marks the button as active while its drop-down is shown.
            this.ToggleState |= PopupToggleState.DropDownActive;

            m_popupForm = new LineWeightDropDownForm (this);
            // The drop-down opens with the current weight selected.
            m_popupForm.SelectedValue = this.SelectedValue;
            m_popupForm.FormClosing += (sender, args2) =>
            {
                // A cancelled close, through Escape or a close while the mouse is outside the form
                // without Enter, leaves SelectedValue unchanged.
                if (m_popupForm.WasPopupCancelled)
                    return;

                // An InvalidWeight from the form is never copied back.
                if ((int)Weight.InvalidWeight != m_popupForm.SelectedValue)
                    this.SelectedValue = m_popupForm.SelectedValue;

                m_popupForm = null;
                // XOR clears the flag that OpenPopupForm set.
                this.ToggleState ^= PopupToggleState.DropDownActive;
            };

            // Show is non-modal and returns at once. The result arrives later through the
            // FormClosing handler.
            m_popupForm.Show();
        }

        private void ClosePopupForm()
        {
            if (null != m_popupForm)
            {
                // Close raises FormClosing, whose handler may already have set m_popupForm to
                // null, so the reference is cleared here in every case.
                if (!m_popupForm.IsDisposed)
                    m_popupForm.Close();
                m_popupForm = null;
            }
        }

        #endregion
    }
}
