/*
 * Hosts a DisplayPriorityDropDownPanel in a drop-down form owned by an MSIconPopup, and passes the
 * panel's value and SelectedValueChanged event through to callers. Panel events close the form. A
 * chosen item or Enter closes it as accepted, while Escape, or a close with the pointer outside
 * the form, marks it cancelled for the owner to read through WasPopupCancelled.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Bentley.UI.Controls.WinForms;
using Bentley.UI.Controls.WinForms.IconPopup;

namespace Bentley.MicroStation.WinForms.Controls
{
    internal sealed class DisplayPriorityDropDownForm : DropDownFormBase
    {
        private DisplayPriorityDropDownPanel m_panel;
        private bool m_wasPopupCancelled;
        private bool m_wasEnterPressed;

        public event EventHandler SelectedValueChanged;

        public int SelectedValue
        {
            get {return m_panel.SelectedValue;}
            set {m_panel.SelectedValue = value;}
        }

        public Boolean WasPopupCancelled
        {
            get {return m_wasPopupCancelled;}
        }

        public DisplayPriorityDropDownForm(MSIconPopup owner) : base(owner)
        {
            m_wasPopupCancelled = false;
            Size = new Size(186, 238);

            CreateControls();

            // Read after CreateControls has built the panel, so keyboard input starts in the
            // panel's text box.
            ActiveControl = m_panel.DesiredActiveControl;
        }

        protected override void OnFormClosing(FormClosingEventArgs args)
        {
            Rectangle formRect = ClientRectangle;
            // A close not caused by Enter counts as cancelled when the pointer is outside the
            // client area, as with a click elsewhere on screen. A click on a list item leaves the
            // pointer inside, so that choice stands.
            if (!m_wasEnterPressed && !formRect.Contains(this.PointToClient(Control.MousePosition)))
                m_wasPopupCancelled = true;

            base.OnFormClosing(args);
        }

        private void OnSelectedValueChanged(EventArgs args)
        {
            if (null != SelectedValueChanged)
                SelectedValueChanged(this, args);
        }

        private void CreateControls()
        {
            m_panel = new DisplayPriorityDropDownPanel();

            m_panel.Left = 0;
            m_panel.Top = 0;
            m_panel.SelectedValueChanged +=new EventHandler(m_panel_SelectedValueChanged);
            m_panel.ItemSelected +=new EventHandler(m_panel_ItemSelected);
            m_panel.EnterPressed +=new EventHandler(m_panel_EnterPressed);
            m_panel.EscapePressed +=new EventHandler(m_panel_EscapePressed);

            Controls.Add(m_panel);
        }

        private void m_panel_SelectedValueChanged(Object sender, EventArgs args)
        {
            OnSelectedValueChanged(args);
        }

        private void m_panel_ItemSelected(Object sender, EventArgs args)
        {
            Close();
        }

        private void m_panel_EnterPressed(Object sender, EventArgs args)
        {
            // Set before Close so OnFormClosing does not treat this close as cancelled, even if
            // the pointer is outside the form.
            m_wasEnterPressed = true;
            Close();
        }

        private void m_panel_EscapePressed(Object sender, EventArgs args)
        {
            m_wasPopupCancelled = true;
            Close();
        }
    }
}
