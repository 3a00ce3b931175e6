/*
 * Asks for a name in a modal form with a label, a text box and OK and Cancel buttons. The buttons
 * close the form through their DialogResult values. OK stays disabled until some text is typed,
 * and the caller reads the text through NewIconName afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using static Bentley.MicroStation.Templates.Support.TemplateExtensionManager;
using Bentley.MicroStation.WinForms;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Summary description for CreateIconModelForm.
    /// </summary>
    ///
    public class CreateIconModelForm : Adapter
    {
        private System.Windows.Forms.Label iconNameLabel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TextBox iconNameTextBox;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// InitializeComponent must run first because the lines after it use the controls it
        /// creates. AcceptButton and CancelButton make Enter and Esc act as OK and Cancel.
        /// </summary>
        public CreateIconModelForm() : base()
        {
            InitializeComponent();

            okButton.Enabled = false;

            base.AcceptButton = okButton;
            base.CancelButton = cancelButton;

            Size s = new Size(16, 16);
            // Loads a 16x16 icon for the title bar. When the wrapper comes back null, the form
            // keeps its default icon. The wrapper is disposed once GetIcon has produced the icon.
            WinForms.Icon formIcon = new WinForms.Icon("MICROSTATION", IconType.PrimaryIconId, IconStyle.Standard, ColorIndex.Invalid, ref s);
            if (null == formIcon)
                return;

            base.Icon = formIcon.GetIcon();
            formIcon.Dispose();
        }

        public string NewIconName
        {
            // Returns the raw text without trimming, so a name made only of spaces passes the
            // length check.
            get { return this.iconNameTextBox.Text; }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// This method is required for Windows Form Designer support.
        /// Do not change the contents of this with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateIconModelForm));
            this.iconNameLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.iconNameTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // iconNameLabel
            // 
            resources.ApplyResources(this.iconNameLabel, "iconNameLabel");
            this.iconNameLabel.Name = "iconNameLabel";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // iconNameTextBox
            // 
            resources.ApplyResources(this.iconNameTextBox, "iconNameTextBox");
            this.iconNameTextBox.Name = "iconNameTextBox";
            this.iconNameTextBox.TextChanged += new System.EventHandler(this.IconNameTextBox_TextChanged);
            // 
            // CreateIconModelForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.iconNameTextBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.iconNameLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateIconModelForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void IconNameTextBox_TextChanged(object sender, System.EventArgs e)
        {
            // Any length above zero enables OK, which Enter then triggers through AcceptButton.
            if (iconNameTextBox.Text.Length > 0)
            {
                okButton.Enabled = true;
            }
        }
    }
}
