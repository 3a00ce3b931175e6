using System;
using System.Windows.Forms;

namespace Bentley.ECUISupport
{
    /// <summary>
    /// Commands of the EC browser's details form: it is created on the first ShowDetails; CloseDetails hides it.
    /// </summary>
    public sealed class KeyinCommands
    {
        private static Form s_detailsForm;

        private KeyinCommands()
        {
        }

        /// <summary>
        /// True while the details form exists (shown or hidden).
        /// </summary>
        public static bool IsFormVisible
        {
            get { return null != s_detailsForm && !s_detailsForm.IsDisposed; }
        }

        /// <summary>
        /// True while the details form is shown.
        /// </summary>
        public static bool IsDetailsFormVisible
        {
            get { return IsFormVisible && s_detailsForm.Visible; }
        }

        /// <summary>
        /// Shows the details form, creating it if needed.
        /// </summary>
        public static void ShowDetails(String unparsed)
        {
            if (!IsFormVisible)
            {
                s_detailsForm = new Form();
                s_detailsForm.Text = ECUISupportResourceManager.GetLocalizedString(Constants.LSID_ECUISupportDetailsFormLabel);
                s_detailsForm.ShowInTaskbar = false;
                s_detailsForm.FormClosing += delegate(object sender, FormClosingEventArgs e)
                {
                    if (CloseReason.UserClosing == e.CloseReason)
                    {
                        e.Cancel = true;
                        s_detailsForm.Hide();
                    }
                };
            }
            s_detailsForm.Show();
        }

        /// <summary>
        /// Hides the details form.
        /// </summary>
        public static void CloseDetails()
        {
            if (IsFormVisible)
                s_detailsForm.Hide();
        }

        /// <summary>
        /// Gives the details form the focus.
        /// </summary>
        public static void FocusDetails()
        {
            if (IsDetailsFormVisible)
                s_detailsForm.Activate();
        }
    }
}
