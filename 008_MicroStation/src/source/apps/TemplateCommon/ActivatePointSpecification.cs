/*
 * Provides a drop-down editor panel for an active-point struct property, letting the user choose
 * an element, character or cell point and its value. The constructor copies the struct's Type and
 * Value members into the controls and into ActivePointType, PointCharacter and PointCellName.
 * After that, the type combo only toggles which inputs are enabled. OK writes the chosen type and
 * only the matching value back into those fields and closes the drop-down through the editor
 * service; Cancel closes it without touching them. Combo positions double as DRCActivePoint
 * values, so the item order must match that enumeration.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>Summary description for ActivePointSpecificationForm.</summary>
	public partial class ActivePointSpecificationForm : System.Windows.Forms.UserControl
	{
        #region Private and internal fields and properties
        /// <summary>
        /// Internal result fields: set from the property value in the constructor and rewritten
        /// only when OK is clicked, with the value that does not apply to the chosen type kept
        /// empty.
        /// </summary>
        internal int ActivePointType;
        internal string PointCharacter;
        internal string PointCellName;

        #region private fields
        private System.Windows.Forms.Panel MainPanel;
        private System.Windows.Forms.Label CellLabel;
        private System.Windows.Forms.Label CharacterLabel;
        private System.Windows.Forms.Label PointTypeLabel;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Button OKButton;
        internal System.Windows.Forms.ComboBox CellNameCombo;
        internal System.Windows.Forms.TextBox CharacterTextBox;
        internal System.Windows.Forms.ComboBox PointTypeCombo;
        private System.Windows.Forms.Design.IWindowsFormsEditorService m_edSvc;
        private IECPropertyValue m_propertyValue;
        private System.ComponentModel.Container components;
        #endregion 
        #endregion

        #region construction/disposal
        public ActivePointSpecificationForm(IWindowsFormsEditorService edSvc, IECPropertyValue propertyValue)
        {
            try
            {
                m_edSvc = edSvc;
                m_propertyValue = propertyValue;

                // Required for Windows Form Designer support
                InitializeComponent();

                // Use standard Control color for this UI's background as our UI is popped up as a combo box's dropdown, which is also using the Control color.
                // This matches the look of the first element where UI elements are directly added within a collapsed combo box.
                BackColor =  System.Drawing.SystemColors.Control;

                // Fills the cell combo before its text may be set from the stored value below.
                LoadCellNames();

                // Add point types to dialog
                object[] pointTypes = { TemplateExtensionManager.GetLocalizedString("LABEL_PointType_Element"),
                                      TemplateExtensionManager.GetLocalizedString("LABEL_PointType_Character"),
                                      TemplateExtensionManager.GetLocalizedString("LABEL_PointType_Cell")};
                // Items go in Element, Character, Cell order so that a combo index equals the
                // matching DRCActivePoint value, which the switches below and OnOkClicked rely on.
                PointTypeCombo.Items.AddRange(pointTypes);

                // The cast requires the edited property to be a struct with an integer Type member
                // and, for character or cell points, a string Value member; a type value matching
                // no case leaves the combo unselected and the inputs in their designer state.
                IECStructValue structValue = (IECStructValue)m_propertyValue;
                ActivePointType = structValue["Type"].IntValue;
                PointCharacter = string.Empty;
                PointCellName = string.Empty;
                switch (ActivePointType)
                {
                    case (int)DRCActivePoint.Element: // Element Point
                        {
                            CharacterLabel.Enabled = false;
                            CharacterTextBox.Enabled = false;
                            CellLabel.Enabled = false;
                            CellNameCombo.Enabled = false;
                            PointTypeCombo.SelectedIndex = (int)DRCActivePoint.Element;
                            CharacterTextBox.Text = string.Empty;
                            CellNameCombo.Text = string.Empty;
                            break;
                        }

                    case (int)DRCActivePoint.Character: // Character Point
                        {
                            CharacterLabel.Enabled = true;
                            CharacterTextBox.Enabled = true;
                            CellLabel.Enabled = false;
                            CellNameCombo.Enabled = false;
                            CellNameCombo.Text = string.Empty;
                            // MaxLength 1 limits typing only, so a longer stored value still
                            // appears in full here.
                            CharacterTextBox.Text = structValue["Value"].StringValue;
                            PointCharacter = CharacterTextBox.Text;
                            PointTypeCombo.SelectedIndex = (int)DRCActivePoint.Character;
                            break;
                        }

                    case (int)DRCActivePoint.Cell: // Cell Point
                        {
                            CharacterLabel.Enabled = false;
                            CharacterTextBox.Enabled = false;
                            CellLabel.Enabled = true;
                            CellNameCombo.Enabled = true;
                            CharacterTextBox.Text = string.Empty;
                            CellNameCombo.Text = structValue["Value"].StringValue;
                            PointCellName = CellNameCombo.Text;
                            PointTypeCombo.SelectedIndex = (int)DRCActivePoint.Cell;
                            break;
                        }
                }

                // Handlers are attached only after the initial selection is set, so the
                // SelectedIndex assignments above do not run ComboSelectionChanged.
                PointTypeCombo.SelectedIndexChanged += new EventHandler(ComboSelectionChanged);
                OKButton.Click += new EventHandler(OnOkClicked);
                CancelButton.Click += new EventHandler(OnCancelClicked);
            }
            catch
            {
                // If any setup step throws, the partly built control's resources are released
                // before the exception is rethrown.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>Releases the resources used by the control.</summary>
        protected override void Dispose(bool disposing)
        {
            // When disposing, owned components are released first and the finally block still lets
            // the base class clean up if that throws; the finalizer path skips the managed
            // components.
            if (disposing)
            {
                try
                {
                    DisposeResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
        #endregion

        #region private methods

        private void DisposeResources()
        {
            if (null != components)
                components.Dispose();
        }
        /// <summary>
        /// Only enables or disables inputs for the chosen type; it does not clear the other input,
        /// so its text survives until OK discards it.
        /// </summary>
        private void ComboSelectionChanged(object sender, System.EventArgs e)
        {
            switch (PointTypeCombo.SelectedIndex)
            {
                case (int) DRCActivePoint.Element: // Element Point
                {
                    CharacterLabel.Enabled = false;
                    CharacterTextBox.Enabled = false;
                    CellLabel.Enabled = false;
                    CellNameCombo.Enabled = false;
                    break;
                }

                case (int) DRCActivePoint.Character: // Character Point
                {
                    CharacterLabel.Enabled = true;
                    CharacterTextBox.Enabled = true;
                    CellLabel.Enabled = false;
                    CellNameCombo.Enabled = false;
                    break;
                }

                case (int) DRCActivePoint.Cell: // Cell Point
                {
                    CharacterLabel.Enabled = false;
                    CharacterTextBox.Enabled = false;
                    CellLabel.Enabled = true;
                    CellNameCombo.Enabled = true;
                    break;
                }
            }
        }
        #endregion

        #region Component Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivePointSpecificationForm));
            this.MainPanel = new System.Windows.Forms.Panel();
            this.PointTypeLabel = new System.Windows.Forms.Label();
            this.CharacterLabel = new System.Windows.Forms.Label();
            this.CellLabel = new System.Windows.Forms.Label();
            this.PointTypeCombo = new System.Windows.Forms.ComboBox();
            this.CharacterTextBox = new System.Windows.Forms.TextBox();
            this.CellNameCombo = new System.Windows.Forms.ComboBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.MainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.Controls.Add(this.CancelButton);
            this.MainPanel.Controls.Add(this.OKButton);
            this.MainPanel.Controls.Add(this.CellNameCombo);
            this.MainPanel.Controls.Add(this.CharacterTextBox);
            this.MainPanel.Controls.Add(this.PointTypeCombo);
            this.MainPanel.Controls.Add(this.CellLabel);
            this.MainPanel.Controls.Add(this.CharacterLabel);
            this.MainPanel.Controls.Add(this.PointTypeLabel);
            resources.ApplyResources(this.MainPanel, "MainPanel");
            this.MainPanel.Name = "MainPanel";
            // 
            // PointTypeLabel
            //
            resources.ApplyResources(this.PointTypeLabel, "PointTypeLabel");
            this.PointTypeLabel.Name = "PointTypeLabel";
            //
            //CharacterLabel
            //
            resources.ApplyResources(this.CharacterLabel, "CharacterLabel");
            this.CharacterLabel.Name = "CharacterLabel";
            //
            //CellLabel
            //
            resources.ApplyResources(this.CellLabel, "CellLabel");
            this.CellLabel.Name = "CellLabel";
            //
            //PointTypeCombo
            //
            resources.ApplyResources(this.PointTypeCombo, "PointTypeCombo");
            this.PointTypeCombo.FormattingEnabled = true;
            this.PointTypeCombo.Name = "PointTypeCombo";
            this.PointTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            //
            //CharacterTextBox
            //
            resources.ApplyResources(this.CharacterTextBox, "CharacterTextBox");
            this.CharacterTextBox.Name = "CharacterTextBox";
            this.CharacterTextBox.MaxLength = 1;
            //
            //CellNameCombo
            //
            resources.ApplyResources(this.CellNameCombo, "CellNameCombo");
            this.CellNameCombo.FormattingEnabled = true;
            this.CellNameCombo.Name = "CellNameCombo";
            //
            //OKButton
            //
            resources.ApplyResources(this.OKButton, "OKButton");
            this.OKButton.Name = "OKButton";
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // CancelButton
            // 
            resources.ApplyResources(this.CancelButton, "CancelButton");
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.UseVisualStyleBackColor = true;
            // 
            //Set up as global
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.MainPanel);
            this.Name = "ActivePointSpecificationForm";
            this.MainPanel.ResumeLayout(false);
            this.MainPanel.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Closing goes through the editor service, so the drop-down hosting this control is
        /// dismissed rather than the control closing itself.
        /// </summary>
        private void Close()
        {
            m_edSvc.CloseDropDown();
        }

        private void OnOkClicked(System.Object sender, System.EventArgs e)
        {
            // Both values are cleared first so the result holds at most one of them.
            PointCharacter = string.Empty;
            PointCellName = string.Empty;
            // The selected position is taken as the DRCActivePoint value; for example, index 2
            // yields a cell point and copies the cell combo's current text.
            ActivePointType = PointTypeCombo.SelectedIndex;
            switch (ActivePointType)
            {
                case (int)DRCActivePoint.Element: // Element Point
                    {
                        PointCellName = string.Empty;
                        PointCharacter = string.Empty;
                        break;
                    }

                case (int)DRCActivePoint.Character: // Character Point
                    {
                        PointCellName = string.Empty;
                        PointCharacter = CharacterTextBox.Text;
                        break;
                    }

                case (int)DRCActivePoint.Cell: // Cell Point
                    {
                        PointCellName = CellNameCombo.Text;
                        PointCharacter = string.Empty;
                        break;
                    }
            }

            Close();
        }

        /// <summary>
        /// Cancel leaves ActivePointType, PointCharacter and PointCellName as they were.
        /// </summary>
        private void OnCancelClicked(System.Object sender, System.EventArgs e)
        {
            Close();
        }
        #endregion
    }
}
