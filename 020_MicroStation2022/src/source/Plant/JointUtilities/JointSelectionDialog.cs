/*
 * Lists JointInfo items by name, with the first one preselected. OK stores the selected item in
 * m_JointSelected, and Cancel replaces it with a new, empty JointInfo. The caller reads
 * m_JointSelected after the dialog closes.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Bentley.Plant.Utilities
{
    /// <summary>
    /// Lets the user pick one of the joints defined between two end preparations.
    /// m_JointSelected keeps an empty name when the dialog is cancelled.
    /// </summary>
    public class JointSelectionDialog : Form
    {
        /// <summary>
        /// Starts as an empty JointInfo, so closing through the title bar leaves that value.
        /// </summary>
        public JointInfo m_JointSelected = new JointInfo();

        private ListBox lst_Joints;
        private Button cmd_OK;
        private Button cmd_Cancel;

        public JointSelectionDialog(string endPrep1, string endPrep2, ArrayList joints)
        {
            lst_Joints = new ListBox();
            cmd_OK = new Button();
            cmd_Cancel = new Button();
            lst_Joints.SetBounds(5, 5, 280, 120);
            // The list shows each item's Name member but keeps the JointInfo objects themselves,
            // so OK can return the chosen one directly.
            lst_Joints.DisplayMember = "Name";
            foreach (JointInfo joint in joints)
            {
                lst_Joints.Items.Add(joint);
            }
            // With no joints nothing is selected, and OK then leaves m_JointSelected unchanged.
            if (lst_Joints.Items.Count > 0)
            {
                lst_Joints.SelectedIndex = 0;
            }
            cmd_OK.SetBounds(125, 130, 75, 23);
            cmd_OK.Text = "OK";
            cmd_OK.Click += new EventHandler(cmd_OK_Click);
            cmd_Cancel.SetBounds(210, 130, 75, 23);
            cmd_Cancel.Text = "Cancel";
            cmd_Cancel.Click += new EventHandler(cmd_Cancel_Click);
            this.Controls.Add(lst_Joints);
            this.Controls.Add(cmd_OK);
            this.Controls.Add(cmd_Cancel);
            this.ClientSize = new System.Drawing.Size(290, 158);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            // Enter clicks OK and Esc clicks Cancel, so the keyboard goes through the same
            // handlers.
            this.AcceptButton = cmd_OK;
            this.CancelButton = cmd_Cancel;
            this.Text = endPrep1 + " - " + endPrep2;
        }

        private void cmd_OK_Click(object sender, EventArgs e)
        {
            if (lst_Joints.SelectedItem != null)
            {
                // The items are JointInfo objects, so the cast yields the chosen joint itself.
                m_JointSelected = lst_Joints.SelectedItem as JointInfo;
            }
            this.Close();
        }

        private void cmd_Cancel_Click(object sender, EventArgs e)
        {
            m_JointSelected = new JointInfo();
            this.Close();
        }
    }
}
