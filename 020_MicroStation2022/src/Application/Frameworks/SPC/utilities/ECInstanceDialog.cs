/*
 * Lists every property value of an EC instance in a two-column grid, with the name read-only and
 * the value editable as text. OK writes each row's text back into that same instance, looked up by
 * property name, and Cancel writes nothing. GetECInstance returns the instance only after OK.
 */
using System;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;

namespace Bentley.Plant.Utilities
{
    /// <summary>
    /// Shows the properties of an EC instance (a new one of the given plant class, or the given one) for editing.
    /// GetECInstance gives the instance with the edited values after OK, null after Cancel.
    /// </summary>
    public class ECInstanceDialog : Form
    {
        private IECInstance m_ECInstance;
        private bool m_Accepted = false;

        private DataGridView grd_Properties;
        private Button cmd_OK;
        private Button cmd_Cancel;

        /// <summary>
        /// The class name is looked up in the plant schema, and a new instance of it is created to
        /// be filled in.
        /// </summary>
        public ECInstanceDialog(string ecClass)
            : this(SchemaUtilities.PlantSchema.GetClass(ecClass).CreateInstance())
        {
        }

        public ECInstanceDialog(IECInstance ecInstance)
        {
            m_ECInstance = ecInstance;
            grd_Properties = new DataGridView();
            cmd_OK = new Button();
            cmd_Cancel = new Button();
            grd_Properties.SetBounds(5, 5, 380, 250);
            // With no extra rows allowed, every grid row matches a property that OK can look up by
            // name.
            grd_Properties.AllowUserToAddRows = false;
            grd_Properties.Columns.Add("Property", "Property");
            grd_Properties.Columns.Add("Value", "Value");
            grd_Properties.Columns[0].ReadOnly = true;
            foreach (IECPropertyValue propertyValue in ecInstance)
            {
                // Null values show as empty text so that OK can keep them null if left blank.
                grd_Properties.Rows.Add(propertyValue.Property.Name, propertyValue.IsNull ? "" : propertyValue.StringValue);
            }
            cmd_OK.SetBounds(225, 262, 75, 23);
            cmd_OK.Text = "OK";
            cmd_OK.Click += new EventHandler(cmd_OK_Click);
            cmd_Cancel.SetBounds(310, 262, 75, 23);
            cmd_Cancel.Text = "Cancel";
            cmd_Cancel.Click += new EventHandler(cmd_Cancel_Click);
            this.Controls.Add(grd_Properties);
            this.Controls.Add(cmd_OK);
            this.Controls.Add(cmd_Cancel);
            this.ClientSize = new System.Drawing.Size(390, 290);
            this.Text = ecInstance.ClassDefinition.DisplayLabel;
        }

        public IECInstance GetECInstance()
        {
            // m_Accepted stays false until OK, so Cancel or closing the window any other way gives
            // null.
            return m_Accepted ? m_ECInstance : null;
        }

        private void cmd_OK_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in grd_Properties.Rows)
            {
                // Convert.ToString turns a null cell value into an empty string.
                string value = Convert.ToString(row.Cells[1].Value);
                IECPropertyValue propertyValue = m_ECInstance[Convert.ToString(row.Cells[0].Value)];
                // Blank text on a null property is skipped so that it stays null; any other case
                // is written, so clearing a value such as "10" sets it to "".
                if (value != "" || !propertyValue.IsNull)
                {
                    propertyValue.StringValue = value;
                }
            }
            m_Accepted = true;
            this.Close();
        }

        private void cmd_Cancel_Click(object sender, EventArgs e)
        {
            m_Accepted = false;
            this.Close();
        }
    }
}
