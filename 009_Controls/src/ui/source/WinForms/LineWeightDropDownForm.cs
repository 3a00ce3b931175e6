///*--------------------------------------------------------------------------------------+
//|
//|     $Source: ui/source/WinForms/LineWeightDropDownForm.cs $
//|
//+--------------------------------------------------------------------------------------*/

using Bentley.UI.Controls.WinForms;
using Bentley.MicroStation.WinForms.Controls;

namespace Bentley.MicroStation.WinForms.Controls
{
    /// <summary>
    /// A custom form that is inherited from DropDownFormBase and provides
    /// LineWeightDropDownPanel.
    /// </summary>
    internal sealed class LineWeightDropDownForm : Bentley.UI.Controls.WinForms.IconPopup.DropDownFormBase
    {
        #region fields

        private LineWeightDropDownPanel    m_panel;
        /// <summary>
        /// Set when the form closes by Escape or with the pointer outside it. The picker then
        /// ignores the selection.
        /// </summary>
        private bool                       m_wasPopupCancelled;
        private bool                       m_wasEnterPressed;

        #endregion

        #region events

        /// <summary>
        /// Raised when the selected value in the control is changed.
        /// </summary>
        public event System.EventHandler SelectedValueChanged;

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the selected weight of the panel.
        /// </summary>
        public int SelectedValue
        {
            get
            {
                return m_panel.SelectedValue;
            }
            set
            {
                // The panel raises SelectedValueChanged only when the value actually differs, so
                // assigning the current value raises nothing.
                m_panel.SelectedValue = value;
            }
        }

        /// <summary>
        /// Gets the value that indincates whether the popup was cancelled.
        /// </summary>
        public bool WasPopupCancelled
        {
            get
            {
                return m_wasPopupCancelled;
            }
        }

        #endregion

        #region constructors

        public LineWeightDropDownForm (MSIconPopup owner)
            :base (owner)
        {
            m_wasPopupCancelled = false;
            // Matches the panel's own 132 x 276 size.
            this.Size = new System.Drawing.Size (132, 276);
            CreateControls();
        }

        #endregion

        #region overrides

        /// <summary>
        /// Overriden to update the Wascancelled flag based on the position of the point.
        /// </summary>
        /// <param name="args"> Event args
        ///</param>
        protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs args)
        {
            // Closing with the pointer outside the client area counts as a cancel unless Enter
            // caused the close. A click on an item closes with the pointer inside, so it commits.
            if (!m_wasEnterPressed && !this.ClientRectangle.Contains (this.PointToClient (System.Windows.Forms.Control.MousePosition)))
                m_wasPopupCancelled = true;

            base.OnFormClosing(args);
        }

        /// <summary>
        /// Raises the SelectedValueChanged event
        /// </summary>
        /// <param name="args"> Event args
        ///</param>
        private void OnSelectedValueChanged(System.EventArgs args)
        {
            if (null != SelectedValueChanged)
                SelectedValueChanged (this, args);
        }

        #endregion

        #region event handlers

        private void OnPanel_selectedValueChanged (object sender, System.EventArgs args)
        {
            OnSelectedValueChanged (args);
        }

        /// <summary>
        /// A click closes the form. The clicked value has already reached the panel through its
        /// list's SelectedValueChanged.
        /// </summary>
        private void OnPanel_itemSelected (object sender, System.EventArgs args)
        {
            this.Close();
        }

        private void OnPanel_enterPressed (object sender, System.EventArgs args)
        {
            m_wasEnterPressed = true;
            this.Close();
        }

        private void OnPanel_escapePressed (object sender, System.EventArgs args2)
        {
            m_wasPopupCancelled = true;
            this.Close();
        }
        #endregion

        #region private methods

        private void CreateControls ()
        {
            m_panel = new LineWeightDropDownPanel();
            m_panel.Left = 0;
            m_panel.Top  = 0;
            m_panel.SelectedValueChanged += new System.EventHandler (this.OnPanel_selectedValueChanged);
            m_panel.ItemSelected += new System.EventHandler (this.OnPanel_itemSelected);
            m_panel.EnterPressed += new System.EventHandler (this.OnPanel_enterPressed);
            m_panel.EscapePressed += new System.EventHandler (this.OnPanel_escapePressed);
            base.Controls.Add (m_panel);
        }

        #endregion
    }
}
