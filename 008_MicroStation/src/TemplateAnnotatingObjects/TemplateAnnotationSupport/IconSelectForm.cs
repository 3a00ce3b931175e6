/*
 * A dialog that lists the icons held in one file and lets the caller read which ones the user
 * selected. The constructor only stores the path. Loading waits for the form's Load event, where
 * the file's lowercase extension picks an IconUtils loader. Results show as 24x24, 32-bit large
 * icons. AllowImporting keeps its flag and the list's label editing in step. After the dialog
 * closes, callers read the chosen items through SelectedListViewItems.
 */
#pragma warning disable 1591

namespace Bentley.MicroStation.Templates.Support
    {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// ImportIcon is a form that allows import of icons from files such as symbology files
    /// </summary>
    public partial class ImportIcon : Bentley.MicroStation.WinForms.Adapter
        {
        private System.Windows.Forms.Panel ListViewPanel;
        private System.Windows.Forms.Panel ButtonPanel;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.ListView IconListView;

        private System.ComponentModel.Container components = null;

        private bool m_AllowImporting;
        private String m_FileName;

        /// <summary>
        /// ImportIcon is a form that allows import of icons from files such as symbology files
        /// </summary>
        /// <param name="dllFileName">The DLL can be a .dgn, .dgnlib, .ma, .m01, .r01, .p01, .dll, .exe or .rsc</param>
        public ImportIcon (String dllFileName)
            {
            try
                {
                // Only the path is kept here; the file is not read until HandleFromLoad runs.
                this.m_FileName = dllFileName;
                // True matches the LabelEdit = true that InitializeComponent sets on the list.
                this.m_AllowImporting = true;
                InitializeComponent ();
                this.Load += new EventHandler (this.HandleFromLoad);
                }
            catch
                {
                // On a setup failure the form is disposed before rethrowing, so no partly built
                // dialog escapes.
                this.Dispose (true);

                throw;
                }
            }

        private void HandleFromLoad(System.Object sender, EventArgs args)
            {
            // Lowercasing makes the extension test case-insensitive; for example, "Icons.DGNLIB"
            // ends with ".dgnlib" and goes to the DGN loader.
            String lowerFileName = this.m_FileName.ToLower ();

            // Redraw is suspended while the list is cleared and refilled; EndUpdate at the end
            // resumes it.
            this.IconListView.BeginUpdate ();
            this.IconListView.Items.Clear ();

            // Each loader adds its images to this list. It is attached as LargeImageList only
            // after loading has finished.
            ImageList list = new ImageList ();
            Size s = new Size (24, 24);

            list.ImageSize = s;
            list.ColorDepth = ColorDepth.Depth32Bit;

            Cursor.Current = Cursors.WaitCursor;

            // See what kind of file we are dealing with.
            if (lowerFileName.EndsWith (".dgn") || lowerFileName.EndsWith (".dgnlib"))
                IconUtils.LoadListViewWithDgnIcons (this.m_FileName, IconListView, list);
            else if (lowerFileName.EndsWith (".dll") || lowerFileName.EndsWith (".exe"))
                IconUtils.LoadIconsFromFile (this.m_FileName, IconListView, list);
            else if (lowerFileName.EndsWith (".rsc"))
                IconUtils.LoadIconsFromResourceFile (this.m_FileName, IconListView, list);
            else if (lowerFileName.EndsWith (".ma") || lowerFileName.EndsWith (".m01") || lowerFileName.EndsWith (".r01") || lowerFileName.EndsWith (".p01"))
                IconUtils.LoadMdlconsFromFile (this.m_FileName, IconListView, list);

            // An extension that matches no branch loads nothing, so the dialog opens with an empty
            // list.
            Cursor.Current = Cursors.Default;

            this.IconListView.LargeImageList = list;
            this.IconListView.EndUpdate ();
            }

        // Get the requested string from the resource file
        private string GetString (string key)
            {
            return TemplateExtensionManager.GetLocalizedString (key);
            }

        #region Windows Form Designer generated code

        private void InitializeComponent()
            {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportIcon));
            this.ListViewPanel = new System.Windows.Forms.Panel();
            this.IconListView = new System.Windows.Forms.ListView();
            this.ButtonPanel = new System.Windows.Forms.Panel();
            this.CancelButton = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.ListViewPanel.SuspendLayout();
            this.ButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // ListViewPanel
            // 
            this.ListViewPanel.Controls.Add(this.IconListView);
            resources.ApplyResources(this.ListViewPanel, "ListViewPanel");
            this.ListViewPanel.Name = "ListViewPanel";
            // 
            // IconListView
            // 
            resources.ApplyResources(this.IconListView, "IconListView");
            this.IconListView.LabelEdit = true;
            this.IconListView.Name = "IconListView";
            this.IconListView.UseCompatibleStateImageBehavior = false;
            this.IconListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            // 
            // ButtonPanel
            // 
            this.ButtonPanel.Controls.Add(this.CancelButton);
            this.ButtonPanel.Controls.Add(this.OKButton);
            resources.ApplyResources(this.ButtonPanel, "ButtonPanel");
            this.ButtonPanel.Name = "ButtonPanel";
            // 
            // CancelButton
            // 
            resources.ApplyResources(this.CancelButton, "CancelButton");
            this.CancelButton.AutoEllipsis = true;
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.UseVisualStyleBackColor = true;
            // 
            // OKButton
            // 
            resources.ApplyResources(this.OKButton, "OKButton");
            this.OKButton.AutoEllipsis = true;
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Name = "OKButton";
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // ImportIcon
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ListViewPanel);
            this.Controls.Add(this.ButtonPanel);
            this.Name = "ImportIcon";
            this.ListViewPanel.ResumeLayout(false);
            this.ButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            }
        #endregion

        /// <summary>
        /// Allow the icon to be imported to as a .bmp file
        /// </summary>
        public bool AllowImporting
            {
            // The setter updates both the flag and LabelEdit so the list's rename ability follows
            // the setting; the getter reads the flag only.
            [param: MarshalAs (UnmanagedType.U1)]
            set
                {
                this.m_AllowImporting = value;
                this.IconListView.LabelEdit = value;
                }
            [return: MarshalAs (UnmanagedType.U1)]
            get
                {
                return this.m_AllowImporting;
                }
            }

        /// <summary>
        /// Get the collection of icons selected
        /// </summary>
        public System.Windows.Forms.ListView.SelectedListViewItemCollection SelectedListViewItems
            {
            get
                {
                // This returns the list view's own SelectedItems collection, which callers read to
                // get the chosen icons.
                return this.IconListView.SelectedItems;
                }
            }

        /// <summary>
        /// Components are disposed only when disposing is true. The base cleanup runs in finally
        /// even if that disposal throws.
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
