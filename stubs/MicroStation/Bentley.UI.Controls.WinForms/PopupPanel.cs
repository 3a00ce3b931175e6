// Stand-in for Bentley.UI.Controls.WinForms.PopupPanel (Bentley UI controls library): the content panel of a
// drop-down form; it raises SelectedValueChanged and ItemSelected for its subclass, and EnterPressed/EscapePressed
// from the keyboard.
using System;
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms
{
    public class PopupPanel : Panel
    {
        public event EventHandler SelectedValueChanged;
        public event EventHandler ItemSelected;
        public event EventHandler EnterPressed;
        public event EventHandler EscapePressed;

        /// <summary>The control that receives the focus when the panel is shown.</summary>
        protected virtual Control DefaultFocusControl => this;

        protected virtual void OnSelectedValueChanged(EventArgs args) => SelectedValueChanged?.Invoke(this, args);
        protected virtual void OnItemSelected(EventArgs args) => ItemSelected?.Invoke(this, args);

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && DefaultFocusControl != this) DefaultFocusControl.Focus();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return) { EnterPressed?.Invoke(this, EventArgs.Empty); return true; }
            if (keyData == Keys.Escape) { EscapePressed?.Invoke(this, EventArgs.Empty); return true; }
            return base.ProcessDialogKey(keyData);
        }
    }
}
