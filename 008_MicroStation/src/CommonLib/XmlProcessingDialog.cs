/*
 * Shows a dialog in which the user picks one file and checks one or more data types for import or
 * export. Filter, DefaultExt, BrowseDialogTitle and IsImporting are read when Browse is clicked,
 * so they need to be set before the dialog is shown. The Browse button opens MicroStation's
 * open-document dialog when importing or its create-document dialog when exporting, and writes the
 * chosen name into the path-shortening FileNameTextBox. SynchOKButton and the ItemCheck handler
 * keep OK enabled only while a type is checked and, if CheckFileExists is set, the file exists. A
 * Document still held when the dialog is disposed is disposed with it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Bentley.MicroStation.WinForms;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// Accepts an ECX file for import or export and allows user to specify options.
    /// </summary>
    public class XmlProcessingDialog : Adapter
        {
        #region Construction, Initialization, & Destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        public XmlProcessingDialog () : base ()
            {
            // On any setup failure the partly built dialog is disposed, which also runs
            // ReleaseResources, before the exception is rethrown.
            try
                {
                // Double buffering reduces flicker while the dialog repaints.
                this.SetStyle (ControlStyles.DoubleBuffer, true);
                InitializeComponent ();
                ShowIcon = false;
                MinimizeBox = false;
                MaximizeBox = false;
                // Starts in export mode with no document; import mode needs IsImporting set before
                // Browse is clicked.
                IsImporting = false;
                Document = null;

                // Flat with no border.
                m_BrowseButton.FlatAppearance.BorderSize = 0;

                // Get ready to handle events.
                m_BrowseButton.Click += HandleBrowseButtonClick;
                // ItemCheck fires before the checked state changes, which is why
                // HandleDataTypesChecked reasons about CheckedItems as they were before the click.
                m_DataTypesCheckedListBox.ItemCheck += HandleDataTypesChecked;

                m_BrowseButton.Image = IconUtils.GetImageByNameAndSize ("Browse", new Size (16, 16), Bentley.MicroStation.WinForms.IconStyle.Default);
                // One click toggles a check box, so each click raises ItemCheck straight away
                // instead of first only selecting the row.
                m_DataTypesCheckedListBox.CheckOnClick = true;

                // Sync the OK button's enabled state.
                SynchOKButton ();
                }
            catch (Exception)
                {
                Dispose ();
                throw;
                }
            }

        /// <summary>
        /// Cleanup.
        /// </summary>
        private void ReleaseResources ()
            {
            // components stays null unless something assigns it, and InitializeComponent does not,
            // so this check keeps disposal from failing.
            if (null != components)
                {
                components.Dispose ();
                }

            // If we defined a document we load for import/export, it's our
            // responsibility to free it.
            if (null != Document)
                {
                // Clearing the reference after disposing keeps a second call from disposing the
                // same document again.
                Document.Dispose ();
                Document = null;
                }
            }

        #region Windows Form Designer generated code

        /// <summary>
        /// Browse for the file.
        /// </summary>
        void HandleBrowseButtonClick (object sender, EventArgs e)
            {
            // Import opens an existing file and keeps the resulting document; export only asks for
            // a new file name.
            if (m_IsImporting)
                {
                Bentley.Internal.MicroStation.MSDocumentOpenDialogParams mSDocumentOpenDialogParams =
                    new Bentley.Internal.MicroStation.MSDocumentOpenDialogParams ();

                // Title, filter, default extension and suggested name come from the public fields
                // and the current FileName.
                mSDocumentOpenDialogParams.SetDialogTitle (BrowseDialogTitle);
                mSDocumentOpenDialogParams.SetOpenCreate (
                    Bentley.Internal.MicroStation.FileListAttr.FILELISTATTR_OpenExisting |
                    Bentley.Internal.MicroStation.FileListAttr.FILELISTATTR_NewFiles |
                    Bentley.Internal.MicroStation.FileListAttr.FILELISTATTR_IncludeDesktopApps);
                mSDocumentOpenDialogParams.SetFilterInfoString (Filter);
                mSDocumentOpenDialogParams.SetPreIncludeCADFileOpenFilters (false);
                mSDocumentOpenDialogParams.SetDefaultFilter (DefaultExt);
                mSDocumentOpenDialogParams.SetSuggestedFileName (FileName);
                mSDocumentOpenDialogParams.SetDefFileId (-324);
                Bentley.Internal.MicroStation.MSDocument mSDocument =
                    Bentley.Internal.MicroStation.MSDocumentManager.GetInstance ().OpenDocumentDialog (
                    mSDocumentOpenDialogParams,
                    Bentley.Internal.MicroStation.FileListAttr.FILELISTATTR_IncludeExtraSelectorItems,
                    Bentley.Internal.MicroStation.MSDocumentOpenMode.MSDocumentOpenMode_WithDefaultDgnSettingsForImportExport);
                // The returned document, possibly null, replaces Document; ReleaseResources
                // disposes whatever Document holds when the dialog is disposed.
                this.Document = mSDocument;
                if (null != mSDocument)
                    {
                    // FileName's setter refreshes the tooltip and re-runs SynchOKButton, so
                    // picking an existing file can enable OK even with CheckFileExists set.
                    this.FileName = mSDocument.GetFileName ();
                    }
                // The parameters object is disposed only when it implements IDisposable.
                if (mSDocumentOpenDialogParams is IDisposable)
                    {
                    ((IDisposable)mSDocumentOpenDialogParams).Dispose ();
                    }
                }
            else
                {
                // Export uses the same settings as import plus the preview and seed-path options.
                Bentley.Internal.MicroStation.MSDocumentOpenDialogParams mSDocumentOpenDialogParams =
                    new Bentley.Internal.MicroStation.MSDocumentOpenDialogParams ();

                mSDocumentOpenDialogParams.SetDialogTitle (this.BrowseDialogTitle);
                mSDocumentOpenDialogParams.SetOpenCreate (
                    Bentley.Internal.MicroStation.FileListAttr.FILELISTATTR_OpenExisting |
                    Bentley.Internal.MicroStation.FileListAttr.FILELISTATTR_NewFiles |
                    Bentley.Internal.MicroStation.FileListAttr.FILELISTATTR_WithPreview |
                    Bentley.Internal.MicroStation.FileListAttr.FILELISTATTR_UseSeedPath |
                    Bentley.Internal.MicroStation.FileListAttr.FILELISTATTR_IncludeDesktopApps);
                mSDocumentOpenDialogParams.SetFilterInfoString (Filter);
                mSDocumentOpenDialogParams.SetPreIncludeCADFileOpenFilters (false);
                mSDocumentOpenDialogParams.SetDefaultFilter (DefaultExt);
                mSDocumentOpenDialogParams.SetSuggestedFileName (FileName);
                mSDocumentOpenDialogParams.SetDefFileId (-324);
                Bentley.Internal.MicroStation.MSDocument mSDocument = Bentley.Internal.MicroStation.MSDocumentManager.GetInstance ().CreateNewDocumentDialog (
                    mSDocumentOpenDialogParams,
                    Bentley.Internal.MicroStation.MSDocumentCreateOptions.MSDocumentCreateOption_WithAsk);

                if (null != mSDocument)
                    {
                    // Only the file name is kept; the document object is disposed at once, so
                    // Document is left as it was in export mode.
                    FileName = mSDocument.GetFileName ();
                    mSDocument.Dispose ();
                    }

                if (mSDocumentOpenDialogParams is IDisposable)
                    {
                    ((IDisposable)mSDocumentOpenDialogParams).Dispose ();
                    }
                }
            }

        private void InitializeComponent ()
            {
            // Resource lookups by control name supply layout, text and size for each control, so
            // those values live in the resource file.
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (XmlProcessingDialog));
            this.MainPanel = new System.Windows.Forms.Panel ();
            this.ButtonPanel = new System.Windows.Forms.Panel ();
            this.OKButton = new System.Windows.Forms.Button ();
            this.CancelButton = new System.Windows.Forms.Button ();
            this.m_DataTypesCheckedListBox = new System.Windows.Forms.CheckedListBox ();
            this.m_FileNameTextBox = new FileNameTextBox ();
            this.OutFileNameLabel = new System.Windows.Forms.Label ();
            this.m_BrowseButton = new System.Windows.Forms.Button ();
            this.DateTypesLabel = new System.Windows.Forms.Label ();
            // Layout is suspended while controls are added and configured, then resumed once at
            // the end.
            this.MainPanel.SuspendLayout ();
            this.ButtonPanel.SuspendLayout ();
            this.SuspendLayout ();
            // 
            // MainPanel
            // 
            this.MainPanel.Controls.Add (this.DateTypesLabel);
            this.MainPanel.Controls.Add (this.m_BrowseButton);
            this.MainPanel.Controls.Add (this.OutFileNameLabel);
            this.MainPanel.Controls.Add (this.m_FileNameTextBox);
            this.MainPanel.Controls.Add (this.m_DataTypesCheckedListBox);
            resources.ApplyResources (this.MainPanel, "MainPanel");
            this.MainPanel.Name = "MainPanel";
            // 
            // ButtonPanel
            // 
            this.ButtonPanel.Controls.Add (this.CancelButton);
            this.ButtonPanel.Controls.Add (this.OKButton);
            resources.ApplyResources (this.ButtonPanel, "ButtonPanel");
            this.ButtonPanel.Name = "ButtonPanel";
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources (this.OKButton, "OKButton");
            this.OKButton.Name = "OKButton";
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // CancelButton
            // 
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources (this.CancelButton, "CancelButton");
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.UseVisualStyleBackColor = true;
            // 
            // m_DataTypesCheckedListBox
            // 
            this.m_DataTypesCheckedListBox.FormattingEnabled = true;
            resources.ApplyResources (this.m_DataTypesCheckedListBox, "m_DataTypesCheckedListBox");
            this.m_DataTypesCheckedListBox.Name = "m_DataTypesCheckedListBox";
            // 
            // m_FileNameTextBox
            // 
            resources.ApplyResources (this.m_FileNameTextBox, "m_FileNameTextBox");
            this.m_FileNameTextBox.Name = "m_FileNameTextBox";
            // 
            // OutFileNameLabel
            // 
            resources.ApplyResources (this.OutFileNameLabel, "OutFileNameLabel");
            this.OutFileNameLabel.Name = "OutFileNameLabel";
            // 
            // m_BrowseButton
            // 
            resources.ApplyResources (this.m_BrowseButton, "m_BrowseButton");
            this.m_BrowseButton.Name = "m_BrowseButton";
            this.m_BrowseButton.UseVisualStyleBackColor = true;
            // 
            // DateTypesLabel
            // 
            resources.ApplyResources (this.DateTypesLabel, "DateTypesLabel");
            this.DateTypesLabel.Name = "DateTypesLabel";
            // 
            // XmlProcessingDialog
            // 
            resources.ApplyResources (this, "$this");
            // Scaling follows the font, so control sizes from the resources grow with larger
            // system fonts.
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add (this.ButtonPanel);
            this.Controls.Add (this.MainPanel);
            this.Name = "XmlProcessingDialog";
            // ResumeLayout(false) defers layout, so PerformLayout forces MainPanel to arrange its
            // children now.
            this.MainPanel.ResumeLayout (false);
            this.MainPanel.PerformLayout ();
            this.ButtonPanel.ResumeLayout (false);
            this.ResumeLayout (false);
            }
        #endregion

        /// <summary>
        /// Determine state of OK button when user checks or unchecks a data type in list.
        /// </summary>
        void HandleDataTypesChecked (object sender, ItemCheckEventArgs e)
            {
            // Counts here are from before the change, so a count of one while unchecking means the
            // last checked type is going away and OK must be disabled.
            if (e.NewValue == CheckState.Unchecked)
                {
                if (1 == m_DataTypesCheckedListBox.CheckedItems.Count)
                    {
                    OKButton.Enabled = false;
                    }
                // Items must be XmlProcessingData, as added by DataListToProcess; Selected is kept
                // in step with the check box so the caller's objects reflect the choice.
                XmlProcessingData processData = m_DataTypesCheckedListBox.Items[e.Index] as XmlProcessingData;
                processData.Selected = false;
                }
            else
                {
                // An indeterminate state skips the Selected update but still recomputes OK.
                if (e.NewValue == CheckState.Checked)
                    {
                    XmlProcessingData processData = m_DataTypesCheckedListBox.Items[e.Index] as XmlProcessingData;
                    processData.Selected = true;
                    }
                // Checking any type enables OK unless CheckFileExists is set and FileName does not
                // exist on disk.
                OKButton.Enabled = !(m_CheckFileExists && !File.Exists (FileName));
                }
            }

        /// <summary>
        /// Synch the state of the OK button with what's in the textbox and listbox.
        /// </summary>
        void SynchOKButton ()
            {
            // The file rule comes first: with CheckFileExists set, an empty or missing FileName
            // disables OK whatever types are checked.
            if ((m_CheckFileExists == true) && (!File.Exists (FileName)))
                {
                OKButton.Enabled = false;
                }

            // always make sure at least one data type selected
            else if (0 >= m_DataTypesCheckedListBox.CheckedItems.Count)
                {
                // This also runs in the constructor before any items exist, so the dialog starts
                // with OK disabled.
                OKButton.Enabled = false;
                }

            else
                {
                OKButton.Enabled = true;
                }
            }
        #endregion

        /// <summary>
        /// File types that can be displayed in dialog.
        /// </summary>
        public string Filter;

        /// <summary>
        /// File type displayed in dialog by default.
        /// </summary>
        public string DefaultExt;

        /// <summary>
        /// File dialog title.
        /// </summary>
        public string BrowseDialogTitle;

        /// <summary>
        /// Used when Importing or Exporting, nulled out in XmlProcessingDialog.ReleaseResources().
        /// </summary>
        public Bentley.Internal.MicroStation.MSDocument Document;

        /// <summary>
        /// Automatically add a default extension if none is specified.
        /// </summary>
        public bool AddExtension;

        public bool CheckPathExists;

        public bool ValidateNames;

        public bool OverwritePrompt;

        /// <summary>
        /// Backing field for CheckFileExists, read by both OK rules.
        /// </summary>
        bool m_CheckFileExists;

        /// <summary>
        /// Backing field for IsImporting, which chooses the open or the create dialog in
        /// HandleBrowseButtonClick.
        /// </summary>
        bool m_IsImporting;

        #region Designer generated Controls & member variable declarations
        private System.Windows.Forms.Panel MainPanel;
        private System.Windows.Forms.Label DateTypesLabel;
        private System.Windows.Forms.Button m_BrowseButton;
        private System.Windows.Forms.Label OutFileNameLabel;
        /// <summary>
        /// Holds the full path in PathText and shows a shortened version; FileName reads and writes
        /// through it.
        /// </summary>
        private FileNameTextBox m_FileNameTextBox;
        /// <summary>
        /// Each item is an XmlProcessingData, displayed by its Label through ToString.
        /// </summary>
        private System.Windows.Forms.CheckedListBox m_DataTypesCheckedListBox;
        private System.Windows.Forms.Panel ButtonPanel;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Button OKButton;
        private System.ComponentModel.Container components;
        #endregion
        #region public Properties

        public bool IsImporting
            {
            get
                {
                return m_IsImporting;
                }
            set
                {
                // Changing the mode does not resync OK; only CheckFileExists and FileName do.
                m_IsImporting = value;
                }
            }

        public bool CheckFileExists
            {
            get
                {
                return m_CheckFileExists;
                }
            set
                {
                // Setting the flag resyncs OK at once, so turning it on with no existing file
                // disables OK immediately.
                m_CheckFileExists = value;

                // Resync the OK button enabled.
                SynchOKButton ();
                }
            }

        public string Title
            {
            get
                {
                // Title is the window caption, the form's own Text.
                return this.Text;
                }
            set
                {
                this.Text = value;
                }
            }

        public string FileLabel
            {
            get
                {
                return OutFileNameLabel.Text;
                }
            set
                {
                // Sets the caption shown beside the file box.
                OutFileNameLabel.Text = value;
                }
            }

        public List<XmlProcessingData> DataListToProcess
            {
            get
                {
                // A new list of the checked items, in list order, is built on each read, so
                // changing it does not alter the dialog.
                List<XmlProcessingData> dataList = new List<XmlProcessingData> ();

                foreach (XmlProcessingData processData in m_DataTypesCheckedListBox.CheckedItems)
                    {
                    dataList.Add (processData);
                    }

                return dataList;
                }
            set
                {
                // Items are appended to any already listed, each starting checked when its
                // Selected is true.
                foreach (XmlProcessingData processData in value)
                    {
                    m_DataTypesCheckedListBox.Items.Add (processData, processData.Selected);
                    }
                }
            }

        public string FileName
            {
            get
                {
                // Returns the full path, not the shortened text drawn in the box.
                return m_FileNameTextBox.PathText;
                }
            set
                {
                m_FileNameTextBox.PathText = value;
                // The tooltip shows the full path, since the box may show only a shortened one.
                System.Windows.Forms.ToolTip toolTip = new System.Windows.Forms.ToolTip ();
                toolTip.SetToolTip (m_FileNameTextBox, m_FileNameTextBox.PathText);

                // Resync the OK button enabled.
                SynchOKButton ();
                }
            }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Cleek up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed.</param>
        protected override void Dispose (bool disposing)
            {
            try
                {
                // Managed resources, including Document, are released only on explicit disposal.
                if (disposing)
                    {
                    ReleaseResources ();
                    }
                }

            finally
                {
                // base.Dispose runs in finally so the form is torn down even if releasing the
                // document throws.
                base.Dispose (disposing);
                }
            }

        #endregion
        }
    }
