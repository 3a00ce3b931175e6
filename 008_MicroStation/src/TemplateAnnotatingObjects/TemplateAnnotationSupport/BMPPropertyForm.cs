/*
 * A dialog in which the user browses for a .bmp or .png file and previews it, scaled, in 16, 24
 * and 32 pixel picture boxes. The destination combo box decides which of the three boxes a load
 * replaces. The constructor fills that combo with four localized choices, sets the browse icon and
 * wires the two handlers. HandleLoadImagesButtonClick writes each scaled image and its source path
 * into the chosen boxes. OK stays disabled until the name box holds text.
 */
#pragma warning disable 1591

namespace Bentley.MicroStation.Templates.Support
    {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using Bentley.Internal.MicroStation;
    using Bentley.Internal.MicroStation.Elements;
    using Bentley.MicroStation.WinForms;

    /// <summary>
    /// Import new BMP for use in composite text boxes dialog
    /// </summary>
    public partial class ImportBMP : Bentley.MicroStation.WinForms.Adapter
        {
        private System.Windows.Forms.PictureBox PictureBox24x24;
        private System.Windows.Forms.PictureBox PictureBox16x16;
        private System.Windows.Forms.Label GenerateLabel;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.PictureBox PictureBox32x32;
        private System.Windows.Forms.TextBox NameTextBox;
        private System.Windows.Forms.Label Namelabel;
        private System.Windows.Forms.ComboBox DestinationImageComboBox;
        private System.Windows.Forms.Button LoadImagesButton;
        private System.Windows.Forms.GroupBox BmpGroupBox;

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Import new BMP for use in composite text boxes dialog
        /// </summary>
        public ImportBMP()
            {
            // If any setup step throws, the partly built form is disposed and the exception
            // rethrown, so no half-initialized dialog is returned.
            try
                {
                InitializeComponent();

                // The load handler later stores the source file name in each box's Text, so an
                // empty Text marks a size with no image loaded yet.
                this.PictureBox16x16.Text = String.Empty;
                this.PictureBox24x24.Text = String.Empty;
                this.PictureBox32x32.Text = String.Empty;

                //Load drop down box with the localized icon size choices
                this.DestinationImageComboBox.Items.AddRange(new Object[]
                {
                this.GetString ("LABEL_AllIconSizes"),
                this.GetString ("LABEL_16x16"),
                this.GetString ("LABEL_24x24"),
                this.GetString ("LABEL_32x32")
                });
                // Item order matters: the load handler tests indexes 0 (all sizes), 1 (16x16), 2
                // (24x24) and 3 (32x32). Index 0 makes one browse fill all three previews.
                this.DestinationImageComboBox.SelectedIndex = 0;

                this.LoadImagesButton.Image = IconUtils.GetImageByNameAndSize("Browse", new System.Drawing.Size (16, 16), IconStyle.NormalColor);

                // OK starts disabled; HandleNameTextBoxTextChanged turns it on once the name box
                // has text.
                this.OKButton.Enabled = false;
                }
            catch
                {
                this.Dispose (true);

                throw;
                }

            // The handlers are attached only after setup has succeeded, outside the try block.
            this.LoadImagesButton.Click += new EventHandler (this.HandleLoadImagesButtonClick);
            this.NameTextBox.TextChanged += new EventHandler (this.HandleNameTextBoxTextChanged);
            }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support 
        /// </summary>
        private void InitializeComponent()
            {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportBMP));
            this.PictureBox24x24 = new System.Windows.Forms.PictureBox();
            this.PictureBox16x16 = new System.Windows.Forms.PictureBox();
            this.GenerateLabel = new System.Windows.Forms.Label();
            this.CancelButton = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.PictureBox32x32 = new System.Windows.Forms.PictureBox();
            this.NameTextBox = new System.Windows.Forms.TextBox();
            this.Namelabel = new System.Windows.Forms.Label();
            this.DestinationImageComboBox = new System.Windows.Forms.ComboBox();
            this.LoadImagesButton = new System.Windows.Forms.Button();
            this.BmpGroupBox = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox24x24)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox32x32)).BeginInit();
            this.BmpGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // PictureBox24x24
            // 
            this.PictureBox24x24.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.PictureBox24x24, "PictureBox24x24");
            this.PictureBox24x24.Name = "PictureBox24x24";
            this.PictureBox24x24.TabStop = false;
            // 
            // PictureBox16x16
            // 
            this.PictureBox16x16.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.PictureBox16x16, "PictureBox16x16");
            this.PictureBox16x16.Name = "PictureBox16x16";
            this.PictureBox16x16.TabStop = false;
            // 
            // GenerateLabel
            // 
            this.GenerateLabel.AutoEllipsis = true;
            resources.ApplyResources(this.GenerateLabel, "GenerateLabel");
            this.GenerateLabel.Name = "GenerateLabel";
            // 
            // CancelButton
            // 
            resources.ApplyResources(this.CancelButton, "CancelButton");
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.UseVisualStyleBackColor = true;
            // 
            // OKButton
            // 
            resources.ApplyResources(this.OKButton, "OKButton");
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Name = "OKButton";
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // PictureBox32x32
            // 
            this.PictureBox32x32.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.PictureBox32x32, "PictureBox32x32");
            this.PictureBox32x32.Name = "PictureBox32x32";
            this.PictureBox32x32.TabStop = false;
            // 
            // NameTextBox
            // 
            resources.ApplyResources(this.NameTextBox, "NameTextBox");
            this.NameTextBox.Name = "NameTextBox";
            // 
            // Namelabel
            // 
            this.Namelabel.AutoEllipsis = true;
            resources.ApplyResources(this.Namelabel, "Namelabel");
            this.Namelabel.Name = "Namelabel";
            // 
            // DestinationImageComboBox
            // 
            this.DestinationImageComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.DestinationImageComboBox, "DestinationImageComboBox");
            this.DestinationImageComboBox.Name = "DestinationImageComboBox";
            // 
            // LoadImagesButton
            // 
            resources.ApplyResources(this.LoadImagesButton, "LoadImagesButton");
            this.LoadImagesButton.FlatAppearance.BorderSize = 0;
            this.LoadImagesButton.Name = "LoadImagesButton";
            this.LoadImagesButton.UseVisualStyleBackColor = true;
            // 
            // BmpGroupBox
            // 
            this.BmpGroupBox.Controls.Add(this.NameTextBox);
            this.BmpGroupBox.Controls.Add(this.Namelabel);
            this.BmpGroupBox.Controls.Add(this.PictureBox32x32);
            this.BmpGroupBox.Controls.Add(this.DestinationImageComboBox);
            this.BmpGroupBox.Controls.Add(this.GenerateLabel);
            this.BmpGroupBox.Controls.Add(this.PictureBox24x24);
            this.BmpGroupBox.Controls.Add(this.LoadImagesButton);
            this.BmpGroupBox.Controls.Add(this.PictureBox16x16);
            resources.ApplyResources(this.BmpGroupBox, "BmpGroupBox");
            this.BmpGroupBox.Name = "BmpGroupBox";
            this.BmpGroupBox.TabStop = false;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.BmpGroupBox);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.OKButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportBMP";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox24x24)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox32x32)).EndInit();
            this.BmpGroupBox.ResumeLayout(false);
            this.BmpGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private void HandleLoadImagesButtonClick(object sender, EventArgs args)
            {
            MSDocumentOpenDialogParams imageOpenParams = new MSDocumentOpenDialogParams ();
            imageOpenParams.SetDialogTitle (this.GetString ("TITLE_SelectImageFile"));
            imageOpenParams.SetOpenCreate (FileListAttr.NOFILES | FileListAttr.CAD | FileListAttr.ALLFILES);
            imageOpenParams.SetFilterInfoString ("*.bmp;*.png," + this.GetString ("FILTER_BitMapFiles"));
            imageOpenParams.SetPreIncludeCADFileOpenFilters (false);
            imageOpenParams.SetPostIncludeCADFileOpenFilters (false);
            imageOpenParams.SetDefFileId (-326);

            // A null result means no document was chosen, and the previews are left unchanged.
            MSDocument iconDoc = MSDocumentManager.GetInstance ().OpenDocumentDialog (imageOpenParams, FileListAttr.NORMAL, MSDocumentOpenMode.READ_ONLY);
            if (null != iconDoc)
                {
                String fileName = iconDoc.GetFileName ();
                using (Bentley.MicroStation.WinForms.Icon icon = new Bentley.MicroStation.WinForms.Icon (fileName))
                    {
                    if (null != icon)
                        {
                        // Example: with "24x24" selected (index 2), only the second test passes,
                        // so only PictureBox24x24 is replaced. With index 0, all three tests pass.
                        if ((0 == this.DestinationImageComboBox.SelectedIndex) || (3 == this.DestinationImageComboBox.SelectedIndex))
                            {
                            Size sizeBox = this.PictureBox32x32.Size;

                            // The Bitmap(Image, Size) constructor scales the icon to the box's
                            // current size, so the preview follows whatever size the resources
                            // give the box.
                            this.PictureBox32x32.Image = new Bitmap (IconUtils.GetIconImage(icon), sizeBox);
                            this.PictureBox32x32.Text = fileName;
                            }

                        if ((0 == this.DestinationImageComboBox.SelectedIndex) || (2 == this.DestinationImageComboBox.SelectedIndex))
                            {
                            Size sizeBox = this.PictureBox24x24.Size;

                            this.PictureBox24x24.Image = new Bitmap (IconUtils.GetIconImage(icon), sizeBox);
                            this.PictureBox24x24.Text = fileName;
                            }

                        if ((0 == this.DestinationImageComboBox.SelectedIndex) || (1 == this.DestinationImageComboBox.SelectedIndex))
                            {
                            Size sizeBox = this.PictureBox16x16.Size;

                            this.PictureBox16x16.Image = new Bitmap (IconUtils.GetIconImage(icon), sizeBox);
                            this.PictureBox16x16.Text = fileName;
                            }
                        }
                    }

                // The document is released only after the icon built from its file name has been
                // disposed by the using block.
                iconDoc.Dispose ();
                }

            imageOpenParams.Dispose ();
            }

        private void HandleNameTextBoxTextChanged (Object sender, System.EventArgs args)
            {
            // Any non-empty text, including spaces only, enables OK.
            if (String.IsNullOrEmpty (this.NameTextBox.Text))
                this.OKButton.Enabled = false;
            else
                this.OKButton.Enabled = true;
            }

        // Get the requested string from the resource file
        private string GetString (string key)
            {
            return TemplateExtensionManager.GetLocalizedString (key);
            }

        /// <summary>
        /// The container's components are disposed only on an explicit dispose. The base cleanup
        /// sits in finally, so it runs even if the container's disposal throws.
        /// </summary>
        protected override void Dispose ([MarshalAs (UnmanagedType.U1)] bool disposing)
            {
            if (disposing)
                {
                try
                    {
                    if (components != null)
                        components.Dispose ();
                    }
                finally
                    {
                    base.Dispose (disposing);
                    }
                }
            else
                {
                base.Dispose (disposing);
                }
            }
        }
    }
