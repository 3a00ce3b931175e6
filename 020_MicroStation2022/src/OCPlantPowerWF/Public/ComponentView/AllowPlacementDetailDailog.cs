/*
 * Shows why two components failed a compatibility check, listing each differing attribute with the
 * existing and new component values. It also records whether the user chose to place the component
 * anyway. Callers read m_AllowPlacement after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;



namespace Bentley.Plant.Utilities
{
    public partial class AllowPlacementDetailDailog : Form
    {
        /// <summary>
        /// Stays false unless the Allow Placement button was clicked, so closing the dialog any
        /// other way counts as cancel.
        /// </summary>
        public bool m_AllowPlacement = false;

        public AllowPlacementDetailDailog(Hashtable attributeValues, String exisitingComponent, String newComponent)
        {
            InitializeComponent();
            SetLocalizableStrings();
            #region Dialog Formatting
            System.Drawing.SizeF dpiSize = WorkspaceUtilities.UpdateDialogForDPI(this);
            // Scale factors are the DPI-adjusted size divided by the current size. For example, an
            // adjusted width twice the current width scales the form by 2 horizontally.
            this.Scale(new System.Drawing.SizeF(dpiSize.Width / this.Width, dpiSize.Height / this.Height));
            #endregion
            label1.Text = string.Format(LocalizableStrings.IncompatibleComps, newComponent, exisitingComponent);
            // These headers replace the localized column titles set by SetLocalizableStrings just
            // before, so the component names are what the user sees.
            lst_Attributes.Columns[1].Text = exisitingComponent;
            lst_Attributes.Columns[2].Text = newComponent;

            IEnumerator em = attributeValues.Keys.GetEnumerator();
            em.Reset();
            while (em.MoveNext())
            {
                String key = em.Current as String;
                String value = attributeValues[key] as String;

                // Each value holds the two components' values joined by '|'. For example, "10|12"
                // fills the second and third columns with 10 and 12. Values without a '|' are
                // skipped, and parts after the second are ignored.
                String[] split = value.Split(new char[] { '|' });
                if (split.Length >= 2)
                {
                    ListViewItem item = lst_Attributes.Items.Add(key);
                    item.SubItems.Add(split[0]);
                    item.SubItems.Add(split[1]);
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// Lets the caller leave cancel as the only choice.
        /// </summary>
        public void DisableAllowPlacementButton()
        {
            cmd_AllowPlacement.Enabled = false;
        }

        private void SetLocalizableStrings()
        {
            columnHeader2.Text = LocalizableStrings.Component1Properties;
            columnHeader3.Text = LocalizableStrings.Component2Properties;
            cmd_AllowPlacement.Text = LocalizableStrings.AllowPlacement;
            cmd_CancelButton.Text = LocalizableStrings.CancelPlacement;
            this.Text = LocalizableStrings.CompatibilityCheckFailed;
        }
        #endregion

        #region Event Handlers
        private void cmd_AllowPlacement_Click(object sender, EventArgs e)
        {
            m_AllowPlacement = true;
            this.Close();
        }

        private void cmd_CancelButton_Click(object sender, EventArgs e)
        {
            m_AllowPlacement = false;
            this.Close();
        }
        #endregion
    }
}
