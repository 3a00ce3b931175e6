/*
 * A button that shows the current line style as its caption, opens a LineStyleDropDownForm when
 * clicked and closes it on the next click. The value flows from the button into the form when the
 * form opens. It flows back in the FormClosed handler, unless the form reports cancellation or
 * holds InvalidStyle. ModelRef and AllowCustomLineStyles are read only when a form is created, so
 * changing them affects the next opening.
 */
using System;
using System.Windows.Forms;
using Bentley.Internal.MicroStation;
using Bentley.UI.Controls.WinForms;

namespace Bentley.MicroStation.WinForms.Controls
    {
    public sealed class LineStylePickerPopup : MSIconPopup
        {
        private LineStyleDropDownForm m_popupForm;

        private int m_style;

        private ModelReference m_modelref;

        private bool m_allowCustomLineStyles;

        public event EventHandler SelectedValueChanged;

        public int SelectedValue
            {
            get { return m_style; }
            set
                {
                // The check stops repeated assignments of the same value from rebuilding the
                // caption or raising SelectedValueChanged.
                if (value != m_style)
                    {
                    m_style = value;
                    this.ButtonText = StyleCaption;
                    OnSelectedValueChanged (EventArgs.Empty);
                    }

                // This runs even when the stored value is unchanged, so an open form whose
                // selection differs is set back to the value.
                if ((null != m_popupForm) && (value != m_popupForm.SelectedValue))
                    {
                    m_popupForm.SelectedValue = value;
                    }
                }
            }

        public ModelReference ModelRef
            {
            set { m_modelref = value; }
            get { return m_modelref; }
            }

        public bool AllowCustomLineStyles
            {
            get { return m_allowCustomLineStyles; }
            set { m_allowCustomLineStyles = value; }
            }

        private string StyleCaption
            {
            get
                {
                // InvalidStyle shows "-" and StyleByCell shows "0" without any style lookup.
                if ((int)LineStyleID.InvalidStyle == m_style)
                    return "-";
                if ((int)LineStyleID.StyleByCell == m_style)
                    return "0";

                int styleValue = m_style;
                // StyleByLevel is resolved to the element style of the level named by
                // Settings.Level in the active model, so the caption shows that style and not the
                // by-level value.
                if ((int)LineStyleID.StyleByLevel == styleValue)
                    {
                    Level thisLevel = new Level (ModelReference.Active, (LevelID)Settings.GetLevelIdFromName (Settings.Level));

                    styleValue = thisLevel.ElementStyle;
                    }

                LineStyle thisStyle = new LineStyle (ModelReference.Active, (LineStyleID)styleValue);
                // The getter also sets ButtonTextAlignment: custom styles show their name
                // left-aligned, other styles show their number centred, e.g. style 3 shows "3".
                if (thisStyle.IsCustom)
                    {
                    this.ButtonTextAlignment = System.Drawing.StringAlignment.Near;
                    return thisStyle.Name;
                    }

                this.ButtonTextAlignment = System.Drawing.StringAlignment.Center;
                return styleValue.ToString();
                }
            }

        public LineStylePickerPopup ()
            {
            m_popupForm = null;
            m_style = (int)LineStyleID.InvalidStyle;
            m_modelref = null;
            m_allowCustomLineStyles = false;

            this.AutoSize = true;
            this.ButtonText = "0";
            this.ButtonTextAlignment = System.Drawing.StringAlignment.Center;
            // force button to size itself
            this.OnIconSizeChanged (EventArgs.Empty);

            // The width is fixed to what a three-character caption such as "999" needs, so
            // changing numeric captions do not resize the button.
            ControlUtilities.SetFixedWidth (this, ComputePreferredWidthBasedOnString ("999"));
            }

        protected override void OnClick (EventArgs args)
            {
            base.OnClick (args);

            // A disposed form counts as closed, so the click opens a new one; otherwise the click
            // closes the open form.
            if ((null == m_popupForm) || (m_popupForm.IsDisposed))
                {
                OpenPopupForm ();
                }
            else
                {
                ClosePopupForm ();
                }
            }

        protected override void OnIconSizeChanged (EventArgs args)
            {
            base.OnIconSizeChanged (args);
            this.SetButtonIconFromMSIconName ("LineStyle");
            }

        private void OnSelectedValueChanged (EventArgs args)
            {
            if (null != this.SelectedValueChanged)
                this.SelectedValueChanged (this, args);
            }

        private void OpenPopupForm ()
            {
            // M_popupForm_FormClosed clears this flag again with XOR, which toggles it off only
            // because it is set here.
            this.ToggleState |= PopupToggleState.AttachedPopupOpen;

            // We pass the line style combobox as owner, so even if the parent dialog
            // becomes inactive, this form will stay on top, which is the behavior we want
            // because the selection needs to be made on this form
            m_popupForm = new LineStyleDropDownForm (this, this.ModelRef, this.AllowCustomLineStyles, (LineStyleID)this.SelectedValue);
            m_popupForm.SelectedValue = this.SelectedValue;
            m_popupForm.FormClosed += new FormClosedEventHandler (M_popupForm_FormClosed);

            m_popupForm.Show ();
            }

        private void ClosePopupForm ()
            {
            if (null != m_popupForm)
                {
                if (!m_popupForm.IsDisposed)
                    m_popupForm.Close ();

                // The reference is cleared only after Close returns, so the FormClosed handler
                // raised during Close can still read the form.
                m_popupForm = null;
                }
            }

        void M_popupForm_FormClosed (object sender, System.Windows.Forms.FormClosedEventArgs args2)
            {
            // A cancelled popup leaves SelectedValue as it was and returns before the reference
            // and the toggle flag are reset.
            if (m_popupForm.WasPopupCancelled)
                {
                return;
                }

            // InvalidStyle is not copied back. Any other value goes through the SelectedValue
            // setter, which updates the caption and raises SelectedValueChanged if the value
            // changed.
            if ((int)LineStyleID.InvalidStyle != m_popupForm.SelectedValue)
                {
                SelectedValue = m_popupForm.SelectedValue;
                }
            m_popupForm = null;

            this.ToggleState ^= PopupToggleState.AttachedPopupOpen;
            }

        }
    }
