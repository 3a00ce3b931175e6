// Stand-in for Bentley.UI.Controls.WinForms.IconPopup.DropDownFormBase (Bentley UI controls library): a borderless
// form that drops down below its owner control and closes when it loses the focus.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms.IconPopup
{
    public class DropDownFormBase : Form
    {
        readonly Control owner;

        public DropDownFormBase(Control owner)
        {
            this.owner = owner;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            if (owner != null && owner.IsHandleCreated)
                Location = owner.PointToScreen(new Point(0, owner.Height));
        }

        public Control OwnerControl => owner;

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            if (!IsDisposed) Close();
        }
    }
}
