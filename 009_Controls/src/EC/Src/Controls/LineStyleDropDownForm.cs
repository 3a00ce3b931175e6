/*
 * Hosts a LineStyleDropDownPanel in a fixed-size drop-down form and turns the panel's events into
 * closing the form, recording whether the choice counts as cancelled. Selection changes are passed
 * on through SelectedValueChanged. SelectedValue reads and writes the panel directly, so it
 * depends on CreateControls, which the constructor calls.
 */
using System;
using Bentley.Internal.MicroStation;
using Bentley.UI;
using Bentley.UI.Controls.WinForms;
using Bentley.UI.Controls.WinForms.IconPopup;
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.MicroStation.WinForms.Controls
    {
    internal sealed class LineStyleDropDownForm : DropDownFormBase
        {
        private LineStyleDropDownPanel m_panel;

        /// <summary>
        /// Set by Escape, or at closing when nothing was confirmed with Enter and the pointer is
        /// outside the form.
        /// </summary>
        private bool m_wasPopupCancelled;

        /// <summary>
        /// Set only by Enter; it stops OnFormClosing from treating a pointer outside the form as a
        /// cancellation.
        /// </summary>
        private bool m_wasValueConfirmed;

        public event EventHandler SelectedValueChanged;

        public int SelectedValue
            {
            get { return m_panel.SelectedValue; }
            set
                {
                this.m_panel.SelectedValue = value;
                }
            }

        public bool WasPopupCancelled
            {
            get { return this.m_wasPopupCancelled; }
            }

       public LineStyleDropDownForm (MSIconPopup owner, ModelReference modelref, bool allowCustomLineStyles, LineStyleID? initialSelection) : base (owner)
            {
            m_wasPopupCancelled = false;

            this.Size = new System.Drawing.Size (132, 276);

            CreateControls (modelref, allowCustomLineStyles, initialSelection);
            }

        protected override void OnFormClosing (FormClosingEventArgs args)
            {
            Rectangle areaRect = this.ClientRectangle;
            // The pointer position at the moment of closing decides the outcome: outside the
            // client area without Enter counts as cancelled, inside does not.
            if (!m_wasValueConfirmed && false == areaRect.Contains (this.PointToClient (Control.MousePosition)))
                {
                m_wasPopupCancelled = true;
                }

            base.OnFormClosing (args);
            }

        private void OnSelectedValueChanged (EventArgs args)
            {
            if (null != this.SelectedValueChanged)
                SelectedValueChanged (this, args);
            }

        private void CreateControls (ModelReference modelref, bool allowCustomLineStyles, LineStyleID? initialSelection)
            {
            m_panel = new LineStyleDropDownPanel (modelref, allowCustomLineStyles, initialSelection);

            m_panel.Left = 0;
            m_panel.Top = 0;
            m_panel.SelectedValueChanged += new EventHandler (M_panel_SelectedValueChanged);
            m_panel.ItemSelected += new EventHandler (M_panel_ItemSelected);
            m_panel.EnterPressed += new EventHandler (M_panel_EnterPressed);
            m_panel.EscapePressed += new EventHandler (M_panel_EscapePressed);

            this.Controls.Add (m_panel);
            }

        void M_panel_SelectedValueChanged (object sender, EventArgs args)
            {
            OnSelectedValueChanged (args);
            }

        /// <summary>
        /// Picking an item closes the form without marking it confirmed, so whether the result
        /// counts is left to the pointer test in OnFormClosing; Enter confirms and Escape cancels
        /// outright.
        /// </summary>
        void M_panel_ItemSelected (object sender, EventArgs args)
            {
            this.Close ();
            }

        void M_panel_EnterPressed (object sender, EventArgs args)
            {
            // The flag must be set before Close, because Close runs OnFormClosing, which reads it.
            m_wasValueConfirmed = true;
            this.Close ();
            }

        void M_panel_EscapePressed (object sender, EventArgs args)
            {
            m_wasPopupCancelled = true;
            this.Close ();
            }

        }
    }
