using System;
using System.Windows.Forms;
using System.Drawing;

using Bentley.UI.Controls.WinForms;
using Bentley.UI.Controls.WinForms.IconPopup;

namespace Bentley.MicroStation.WinForms.Controls
{
    /// <summary>
    /// Implementation of a transparency picker control.
    /// Shows a button-like control with an icon and a value.
    /// When the user clicks it, a popup window appears to choose the new value.
    /// </summary>
    public sealed class TransparencyPickerPopup : MSIconPopup
    {
        /// <summary>
        /// The popup form (when appearing). Null if currently not shown.
        /// </summary>
        private TransparencyDropDownForm m_popupForm;

        /// <summary>
        /// Occurs when the value of the control changes.
        /// </summary>
        public event EventHandler SelectedValueChanged;

        /// <summary>
        /// Gets or sets the transparency selected by the user.
        /// </summary>
        public int SelectedValue
        {
            // Throws if ButtonText is not an integer. The constructor and setter here write only
            // integer text.
            get {return Int32.Parse(this.ButtonText);}
            set
            {
                // Update our control.
                if (value != this.SelectedValue)
                {
                    this.ButtonText = value.ToString();
                    OnSelectedValueChanged(EventArgs.Empty);
                }

                // Update the popup form, if shown.
                if (null != m_popupForm &&
                    value != m_popupForm.SelectedValue)
                {
                    m_popupForm.SelectedValue = value;
                }
            }
        }

        /// <summary>
        /// Constructor of this class.
        /// </summary>
        public TransparencyPickerPopup()
        {
            m_popupForm = null;

            AutoSize = true;
            ButtonText = "0";
            ButtonTextAlignment = StringAlignment.Center;

            this.OnIconSizeChanged(EventArgs.Empty);

            // Make it look better; stops it from changing width as the value changes.
            ControlUtilities.SetFixedWidth(this, ComputePreferredWidthBasedOnString("999"));
        }

        protected override void OnClick(EventArgs args)
        {
            base.OnClick(args);

            // A form that has closed may still be referenced here after disposal, so a disposed
            // form is treated as closed.
            if (null == m_popupForm || m_popupForm.IsDisposed)
            {
                // Create a popup window and show the panel.
                OpenPopupForm();
            }
            else
            {
                // Close the existing popup window
                ClosePopupForm();
            }
        }

        protected override void OnIconSizeChanged(EventArgs args)
        {
            base.OnIconSizeChanged(args);

            SetButtonIconFromMSIconName(
                            "Transparency");
        }

        private void OnSelectedValueChanged(EventArgs args)
        {
            if (SelectedValueChanged != null)
                SelectedValueChanged(this, args);
        }

        private void OpenPopupForm()
        {
            // This flag is cleared by the XOR in m_popupForm_FormClosed.
            ToggleState = ToggleState | PopupToggleState.FormIsOpen;
            m_popupForm = new TransparencyDropDownForm(this);
            // Seeds the popup with the current value before it is shown.
            m_popupForm.SelectedValue = SelectedValue;
            m_popupForm.FormClosed +=new FormClosedEventHandler(m_popupForm_FormClosed);

            m_popupForm.Show();
            m_popupForm.Focus();
        }

        private void ClosePopupForm()
        {
            if (null != m_popupForm)
            {
                if (!m_popupForm.IsDisposed)
                    m_popupForm.Close();

                m_popupForm = null;
            }
        }

        private void m_popupForm_FormClosed(Object sender, FormClosedEventArgs args2)
        {
            if (m_popupForm.WasPopupCancelled)
                return;

            // m_popupForm is still set here, but it already holds this value, so the setter does
            // not write it back.
            SelectedValue = m_popupForm.SelectedValue;
            m_popupForm = null;
            // The XOR clears the FormIsOpen flag set in OpenPopupForm. It only clears it while the
            // flag is set.
            this.ToggleState = this.ToggleState ^ (PopupToggleState.FormIsOpen);
        }
    }
}
