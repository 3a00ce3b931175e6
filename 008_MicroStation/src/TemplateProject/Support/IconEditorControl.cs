/*
 * A WinForms user control that lists the icons stored in the active design file, shows the size
 * variants of the chosen icon, and lets the user import, create, delete and rename icons. The
 * constructor builds the layout, sets the initial enabled state of each command from whether the
 * active model is read-only, and wires the list, menu and toolbar events. Selecting in
 * IconListView updates which commands are available and reloads the summary list, and selecting a
 * summary row draws that variant into SelectedPictureBox. Each import handler runs a modal form
 * and calls RefreshListView only when the form reports a successful write. LoadListView fills the
 * list only while it is empty, so callers that need current data after outside changes call
 * RefreshListView, or ClearListView first.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using Bentley.MicroStation.WinForms;
using Bentley.Internal.MicroStation;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// This control is used to edit the user's icons.
    ///
    /// It is designed to work with 3 standard icon sizes (32x32, 24x24, and 16x16).  The user may choose to import icons from a
    /// variety of sources.
    /// </summary>

    public partial class IconEditorControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Owns the two context menu strips created in InitializeComponent; Dispose releases it,
        /// and with it those menus.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Add-in given to the constructor; each modal import or create form is attached to
        /// MicroStation through it before being shown.
        /// </summary>
        private AddIn m_addin;
        private System.Windows.Forms.Panel MainPanel;
        private System.Windows.Forms.Panel PropertiesPanel;
        private System.Windows.Forms.GroupBox PropertiesGroupBox;
        private System.Windows.Forms.Panel IconSummaryPanel;
        private System.Windows.Forms.Panel IconsPanel;
        private System.Windows.Forms.GroupBox IconGroupBox;
        private System.Windows.Forms.Panel IconListViewPanel;
        /// <summary>
        /// Main icon list; each item's Tag is read as IconListEntryData when a single item is
        /// selected.
        /// </summary>
        private System.Windows.Forms.ListView IconListView;
        private System.Windows.Forms.PictureBox PictureBox32x32;
        private System.Windows.Forms.PictureBox PictureBox24x24;
        private System.Windows.Forms.PictureBox PictureBox16x16;
        /// <summary>
        /// Shows the one variant picked in IconSummaryListView; its size is also the upper limit
        /// used when that variant is rendered.
        /// </summary>
        private System.Windows.Forms.PictureBox SelectedPictureBox;
        private System.Windows.Forms.Panel IconDisplayPanel;
        private System.Windows.Forms.ToolStrip IconToolStrip;
        private System.Windows.Forms.ToolStripSplitButton ImportToolStripSplitButton;
        private System.Windows.Forms.ToolStripMenuItem FromMDLResourcesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem FromBitMapsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem FromIcoFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem FromDLLEXEFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem FromDGNFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem CreateVectorIconToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton DeleteToolStripButton;
        private System.Windows.Forms.Panel IconInnerDetailsPanel;
        private System.Windows.Forms.ListView IconSummaryListView;
        private System.Windows.Forms.ColumnHeader NameHeader;
        private System.Windows.Forms.ColumnHeader WidthHeader;
        private System.Windows.Forms.ColumnHeader HeightHeader;
        private System.Windows.Forms.ColumnHeader IdHeader;
        private System.Windows.Forms.ColumnHeader ColorHeader;
        private System.Windows.Forms.ContextMenuStrip ImageContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem DeleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ExportBmpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ExportPngToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip ListViewContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem DeleteIconToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem RenameIconToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem EditVectorIconToolStripMenuItem;

        #region UserControlEvents
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="addin"></param>
        public IconEditorControl(AddIn addin)
        {
            // If any setup step throws, the partly built control is disposed and the exception
            // rethrown, so the caller never gets a half-wired control.
            try
            {
                // Stored before InitializeComponent so the add-in is available to every later
                // step.
                m_addin = addin;

                //
                // Required for Designer support.
                //
                InitializeComponent();

                //
                // Set various picture box properties.
                //
                this.PictureBox32x32.BorderStyle = System.Windows.Forms.BorderStyle.None;
                this.PictureBox24x24.BorderStyle = System.Windows.Forms.BorderStyle.None;
                this.PictureBox16x16.BorderStyle = System.Windows.Forms.BorderStyle.None;
                // InitializeComponent gives these boxes FixedSingle borders; clearing them here is
                // what makes them borderless at runtime, so these lines must stay after that call.
                this.SelectedPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.None;

                //
                //Set the ImportToolStripSplitButton to what it should be by default.
                //
                this.ImportToolStripSplitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                // The split button shows only a 16x16 image fetched by name, replacing whatever
                // image the resources applied.
                this.ImportToolStripSplitButton.Image = IconUtils.GetImageByNameAndSize("New", new System.Drawing.Size(16, 16), 0);
                
                // True exactly when the active model is writable; on a read-only model the whole
                // import menu is disabled, so no import or vector-icon command can be reached.
                bool activeModelInView = SessionSymbols.IsActiveModelReadOnly() == false ? true : false;
                this.ImportToolStripSplitButton.Enabled = activeModelInView;

                //
                // Set various image and panel properties.
                //
                System.Drawing.Image img = IconUtils.GetImageByNameAndSize("Delete", new System.Drawing.Size(16, 16), 0);
                // One image instance is shared by the toolbar Delete button and both Delete menu
                // items.
                this.DeleteToolStripButton.Image = img;
                this.DeleteIconToolStripMenuItem.Image = img;
                this.DeleteToolStripMenuItem.Image = img;
                // Nothing is selected yet, so delete, rename and vector edit start disabled;
                // IconListViewSelectedIndexChanged turns them on again once a selection exists.
                this.DeleteToolStripButton.Enabled = false;
                this.DeleteIconToolStripMenuItem.Enabled = false;
                this.EditVectorIconToolStripMenuItem.Enabled = false;
                this.RenameIconToolStripMenuItem.Enabled = false;

                //
                // Some initial icon list properties.
                //
                this.IconListView.View = System.Windows.Forms.View.LargeIcon;
                // Same ascending order the designer already set; items stay sorted by their text
                // as RefreshListView adds them.
                this.IconListView.Sorting = (System.Windows.Forms.SortOrder)Enum.Parse(typeof(SortOrder), "Ascending", true);
                // In-place label editing is how an icon is renamed; the edited text is handled in
                // IconListViewAfterLabelEdit.
                this.IconListView.LabelEdit = true;
                this.IconListView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(IconListViewAfterLabelEdit);

                // Both context menus share one renderer instance so they draw in the same style.
                this.ImageContextMenuStrip.Renderer = (System.Windows.Forms.ToolStripRenderer)BentleyToolStripProfessionalRenderer.SharedInstance;
                this.ListViewContextMenuStrip.Renderer = (System.Windows.Forms.ToolStripRenderer)BentleyToolStripProfessionalRenderer.SharedInstance;

                //
                // Add Icon Editor Events
                //
                this.DeleteToolStripMenuItem.Click += new System.EventHandler(this.ToolStripMenuItemClick);
                // All three image context items go to one handler, which has to tell them apart by
                // sender.
                this.ExportBmpToolStripMenuItem.Click += new System.EventHandler(this.ToolStripMenuItemClick);
                this.ExportPngToolStripMenuItem.Click += new System.EventHandler(this.ToolStripMenuItemClick);
                // The Delete key in IconListView also reaches this handler, through
                // IconListViewHandleKeyDown.
                this.DeleteToolStripButton.Click += new System.EventHandler(this.HandleDeleteToolStripButtonClick);

                // The icon list's context items share one handler in the same way and are told
                // apart by sender.
                this.DeleteIconToolStripMenuItem.Click += new System.EventHandler(this.IconToolStripMenuItemClick);
                this.RenameIconToolStripMenuItem.Click += new System.EventHandler(this.IconToolStripMenuItemClick);
                this.EditVectorIconToolStripMenuItem.Click += new System.EventHandler(this.IconToolStripMenuItemClick);

                // Selection here drives command state and the summary list; selection in the
                // summary list drives SelectedPictureBox.
                this.IconListView.SelectedIndexChanged += new System.EventHandler(this.IconListViewSelectedIndexChanged);
                this.IconListView.KeyDown += new KeyEventHandler(this.IconListViewHandleKeyDown);
                this.IconSummaryListView.SelectedIndexChanged += new System.EventHandler(this.IconSummaryListViewSelectedIndexChanged);
                // Each import choice has its own handler, and each of them refreshes the list only
                // after a successful write.
                this.FromDGNFileToolStripMenuItem.Click += new System.EventHandler(this.HandleImportIconsFromDgnMenuItemClick);
                this.FromIcoFileToolStripMenuItem.Click += new System.EventHandler(this.HandleImportIcoFilesMenuItemClick);
                this.FromDLLEXEFileToolStripMenuItem.Click += new System.EventHandler(this.HandleImportIconsFromDllExeMenuItemClick);
                this.FromBitMapsToolStripMenuItem.Click += new System.EventHandler(this.HandleCreateIconFromImageFilesMenuItemClick);
                this.FromMDLResourcesToolStripMenuItem.Click += new System.EventHandler(this.HandleImportIconsFromMdlIconMenuItemClick);
                this.CreateVectorIconToolStripMenuItem.Click += new System.EventHandler(this.HandleCreateVectorIconMenuItemClick);
            }
            catch
            {
                // Releases whatever InitializeComponent had already created before rethrowing.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        override protected void Dispose(bool disposing)
        {
            // The finally block makes sure base.Dispose still runs even if disposing the container
            // throws.
            if (disposing)
            {
                try
                {
                    // components is null only if InitializeComponent never ran.
                    if (components != null)
                        components.Dispose();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                // On the finalizer path only the base class cleanup runs; managed children are not
                // touched.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IconEditorControl));
            this.MainPanel = new System.Windows.Forms.Panel();
            this.IconsPanel = new System.Windows.Forms.Panel();
            this.IconGroupBox = new System.Windows.Forms.GroupBox();
            this.IconListViewPanel = new System.Windows.Forms.Panel();
            this.IconToolStrip = new Bentley.UI.Controls.WinForms.ToolBoxToolStrip();
            this.ImportToolStripSplitButton = new System.Windows.Forms.ToolStripSplitButton();
            this.FromMDLResourcesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FromBitMapsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FromIcoFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FromDLLEXEFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DeleteToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.IconListView = new System.Windows.Forms.ListView();
            this.PropertiesPanel = new System.Windows.Forms.Panel();
            this.PropertiesGroupBox = new System.Windows.Forms.GroupBox();
            this.IconInnerDetailsPanel = new System.Windows.Forms.Panel();
            this.IconSummaryPanel = new System.Windows.Forms.Panel();
            this.IconSummaryListView = new System.Windows.Forms.ListView();
            this.NameHeader = new System.Windows.Forms.ColumnHeader();
            this.WidthHeader = new System.Windows.Forms.ColumnHeader();
            this.HeightHeader = new System.Windows.Forms.ColumnHeader();
            this.ColorHeader = new System.Windows.Forms.ColumnHeader();
            this.ListViewContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.DeleteIconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RenameIconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EditVectorIconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ImageContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.DeleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ExportBmpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ExportPngToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.IconDisplayPanel = new System.Windows.Forms.Panel();
            this.SelectedPictureBox = new System.Windows.Forms.PictureBox();
            this.PictureBox32x32 = new System.Windows.Forms.PictureBox();
            this.PictureBox24x24 = new System.Windows.Forms.PictureBox();
            this.PictureBox16x16 = new System.Windows.Forms.PictureBox();
            this.FromDGNFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CreateVectorIconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.IdHeader = new System.Windows.Forms.ColumnHeader();
            this.MainPanel.SuspendLayout();
            this.IconsPanel.SuspendLayout();
            this.IconGroupBox.SuspendLayout();
            this.IconListViewPanel.SuspendLayout();
            this.IconToolStrip.SuspendLayout();
            this.PropertiesPanel.SuspendLayout();
            this.PropertiesGroupBox.SuspendLayout();
            this.IconInnerDetailsPanel.SuspendLayout();
            this.IconSummaryPanel.SuspendLayout();
            this.ImageContextMenuStrip.SuspendLayout();
            this.ListViewContextMenuStrip.SuspendLayout();
            this.IconDisplayPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SelectedPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox32x32)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox24x24)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox16x16)).BeginInit();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.Controls.Add(this.IconsPanel);
            this.MainPanel.Controls.Add(this.PropertiesPanel);
            resources.ApplyResources(this.MainPanel, "MainPanel");
            this.MainPanel.Name = "MainPanel";
            // 
            // IconsPanel
            // 
            this.IconsPanel.Controls.Add(this.IconGroupBox);
            resources.ApplyResources(this.IconsPanel, "IconsPanel");
            this.IconsPanel.Name = "IconsPanel";
            // 
            // IconGroupBox
            // 
            this.IconGroupBox.Controls.Add(this.IconListViewPanel);
            resources.ApplyResources(this.IconGroupBox, "IconGroupBox");
            this.IconGroupBox.Name = "IconGroupBox";
            this.IconGroupBox.TabStop = false;
            // 
            // IconListViewPanel
            // 
            this.IconListViewPanel.Controls.Add(this.IconListView);
            this.IconListViewPanel.Controls.Add(this.IconToolStrip);
            resources.ApplyResources(this.IconListViewPanel, "IconListViewPanel");
            this.IconListViewPanel.Name = "IconListViewPanel";
            // 
            // IconToolStrip
            // 
            this.IconToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ImportToolStripSplitButton,
            this.DeleteToolStripButton});
            resources.ApplyResources(this.IconToolStrip, "IconToolStrip");
            this.IconToolStrip.Name = "IconToolStrip";
            // 
            // ImportToolStripSplitButton
            // 
            this.ImportToolStripSplitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ImportToolStripSplitButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FromMDLResourcesToolStripMenuItem,
            this.FromBitMapsToolStripMenuItem,
            this.FromIcoFileToolStripMenuItem,
            this.FromDLLEXEFileToolStripMenuItem,
            this.FromDGNFileToolStripMenuItem});

            if (Bentley.PowerPlatform.FeatureAspects.IsAllowed(Bentley.PowerPlatform.AspectID.VectorIcons))
                this.ImportToolStripSplitButton.DropDownItems.Add(this.CreateVectorIconToolStripMenuItem);

            resources.ApplyResources(this.ImportToolStripSplitButton, "ImportToolStripSplitButton");
            this.ImportToolStripSplitButton.Name = "ImportToolStripSplitButton";
            // 
            // FromMDLResourcesToolStripMenuItem
            // 
            this.FromMDLResourcesToolStripMenuItem.Name = "FromMDLResourcesToolStripMenuItem";
            resources.ApplyResources(this.FromMDLResourcesToolStripMenuItem, "FromMDLResourcesToolStripMenuItem");
            // 
            // FromBitMapsToolStripMenuItem
            // 
            this.FromBitMapsToolStripMenuItem.Name = "FromBitMapsToolStripMenuItem";
            resources.ApplyResources(this.FromBitMapsToolStripMenuItem, "FromBitMapsToolStripMenuItem");
            // 
            // FromIcoFileToolStripMenuItem
            // 
            this.FromIcoFileToolStripMenuItem.Name = "FromIcoFileToolStripMenuItem";
            resources.ApplyResources(this.FromIcoFileToolStripMenuItem, "FromIcoFileToolStripMenuItem");
            // 
            // FromDLLEXEFileToolStripMenuItem
            // 
            this.FromDLLEXEFileToolStripMenuItem.Name = "FromDLLEXEFileToolStripMenuItem";
            resources.ApplyResources(this.FromDLLEXEFileToolStripMenuItem, "FromDLLEXEFileToolStripMenuItem");
            // 
            // DeleteToolStripButton
            // 
            this.DeleteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.DeleteToolStripButton, "DeleteToolStripButton");
            this.DeleteToolStripButton.Name = "DeleteToolStripButton";
            // 
            // FromDGNFileToolStripMenuItem
            // 
            this.FromDGNFileToolStripMenuItem.Name = "FromDGNFileToolStripMenuItem";
            resources.ApplyResources(this.FromDGNFileToolStripMenuItem, "FromDGNFileToolStripMenuItem");
            //
            // CreateVectorIconToolStripMenuItem
            //
            this.CreateVectorIconToolStripMenuItem.Name = "CreateVectorIconToolStripMenuItem";
            resources.ApplyResources(this.CreateVectorIconToolStripMenuItem, "CreateVectorIconToolStripMenuItem");
            // 
            // IconListView
            // 
            resources.ApplyResources(this.IconListView, "IconListView");
            this.IconListView.Name = "IconListView";
            this.IconListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.IconListView.UseCompatibleStateImageBehavior = false;
            this.IconListView.ContextMenuStrip = this.ListViewContextMenuStrip;
            // 
            // ListViewContextMenuStrip
            // 
            this.ListViewContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.DeleteIconToolStripMenuItem,
            new System.Windows.Forms.ToolStripSeparator(),
            this.RenameIconToolStripMenuItem,
            this.EditVectorIconToolStripMenuItem});
            this.ImageContextMenuStrip.Name = "ListViewContextMenuStrip";
            resources.ApplyResources(this.ImageContextMenuStrip, "ListViewContextMenuStrip");

            // 
            // DeleteIconToolStripMenuItem
            // 
            this.DeleteIconToolStripMenuItem.Name = "DeleteIconToolStripMenuItem";
            resources.ApplyResources(this.DeleteIconToolStripMenuItem, "DeleteIconToolStripMenuItem");
            // 
            // RenameIconToolStripMenuItem
            // 
            this.RenameIconToolStripMenuItem.Name = "RenameIconToolStripMenuItem";
            resources.ApplyResources(this.RenameIconToolStripMenuItem, "RenameIconToolStripMenuItem");
            // 
            // EditVectorIconToolStripMenuItem
            // 
            this.EditVectorIconToolStripMenuItem.Name = "EditVectorIconToolStripMenuItem";
            resources.ApplyResources(this.EditVectorIconToolStripMenuItem, "EditVectorIconToolStripMenuItem");
            // 
            // PropertiesPanel
            // 
            this.PropertiesPanel.Controls.Add(this.PropertiesGroupBox);
            resources.ApplyResources(this.PropertiesPanel, "PropertiesPanel");
            this.PropertiesPanel.Name = "PropertiesPanel";
            // 
            // PropertiesGroupBox
            // 
            this.PropertiesGroupBox.Controls.Add(this.IconInnerDetailsPanel);
            resources.ApplyResources(this.PropertiesGroupBox, "PropertiesGroupBox");
            this.PropertiesGroupBox.Name = "PropertiesGroupBox";
            this.PropertiesGroupBox.TabStop = false;
            // 
            // IconInnerDetailsPanel
            // 
            this.IconInnerDetailsPanel.Controls.Add(this.IconSummaryPanel);
            this.IconInnerDetailsPanel.Controls.Add(this.IconDisplayPanel);
            resources.ApplyResources(this.IconInnerDetailsPanel, "IconInnerDetailsPanel");
            this.IconInnerDetailsPanel.Name = "IconInnerDetailsPanel";
            // 
            // IconSummaryPanel
            // 
            this.IconSummaryPanel.Controls.Add(this.IconSummaryListView);
            resources.ApplyResources(this.IconSummaryPanel, "IconSummaryPanel");
            this.IconSummaryPanel.Name = "IconSummaryPanel";
            // 
            // IconSummaryListView
            // 
            this.IconSummaryListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.NameHeader,
            this.WidthHeader,
            this.HeightHeader,
            this.IdHeader,
            this.ColorHeader});

            this.IconSummaryListView.ContextMenuStrip = this.ImageContextMenuStrip;
            resources.ApplyResources(this.IconSummaryListView, "IconSummaryListView");
            this.IconSummaryListView.FullRowSelect = true;
            this.IconSummaryListView.Name = "IconSummaryListView";
            this.IconSummaryListView.UseCompatibleStateImageBehavior = false;
            this.IconSummaryListView.View = System.Windows.Forms.View.Details;
            // 
            // NameHeader
            // 
            resources.ApplyResources(this.NameHeader, "NameHeader");
            // 
            // WidthHeader
            // 
            resources.ApplyResources(this.WidthHeader, "WidthHeader");
            // 
            // HeightHeader
            // 
            resources.ApplyResources(this.HeightHeader, "HeightHeader");
            // 
            // ColorHeader
            //
            resources.ApplyResources(this.ColorHeader, "ColorHeader");
            // 
            // ImageContextMenuStrip
            // 
            this.ImageContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.DeleteToolStripMenuItem,
            this.ExportBmpToolStripMenuItem,
            this.ExportPngToolStripMenuItem});
            this.ImageContextMenuStrip.Name = "ImageContextMenuStrip";
            resources.ApplyResources(this.ImageContextMenuStrip, "ImageContextMenuStrip");
            // 
            // DeleteToolStripMenuItem
            // 
            this.DeleteToolStripMenuItem.Name = "DeleteToolStripMenuItem";
            resources.ApplyResources(this.DeleteToolStripMenuItem, "DeleteToolStripMenuItem");
            // 
            // ExportBmpToolStripMenuItem
            // 
            this.ExportBmpToolStripMenuItem.Name = "ExportBmpToolStripMenuItem";
            resources.ApplyResources(this.ExportBmpToolStripMenuItem, "ExportBmpToolStripMenuItem");
            // 
            // ExportPngToolStripMenuItem
            // 
            this.ExportPngToolStripMenuItem.Name = "ExportPngToolStripMenuItem";
            resources.ApplyResources(this.ExportPngToolStripMenuItem, "ExportPngToolStripMenuItem");
            // 
            // IconDisplayPanel
            //
            this.IconDisplayPanel.Controls.Add(this.SelectedPictureBox);
            this.IconDisplayPanel.Controls.Add(this.PictureBox32x32);
            this.IconDisplayPanel.Controls.Add(this.PictureBox24x24);
            this.IconDisplayPanel.Controls.Add(this.PictureBox16x16);
            resources.ApplyResources(this.IconDisplayPanel, "IconDisplayPanel");
            this.IconDisplayPanel.Name = "IconDisplayPanel";
            // 
            // SelectedPictureBox
            // 
            this.SelectedPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.SelectedPictureBox, "SelectedPictureBox");
            this.SelectedPictureBox.Name = "SelectedPictureBox";
            this.SelectedPictureBox.TabStop = false;
            // 
            // PictureBox32x32
            //
            this.PictureBox32x32.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.PictureBox32x32, "PictureBox32x32");
            this.PictureBox32x32.Name = "PictureBox32x32";
            this.PictureBox32x32.TabStop = false;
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
            // IdHeader
            // 
            resources.ApplyResources(this.IdHeader, "IdHeader");
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.MainPanel);
            this.Name = "IconEditorControl";
            this.MainPanel.ResumeLayout(false);
            this.IconsPanel.ResumeLayout(false);
            this.IconGroupBox.ResumeLayout(false);
            this.IconListViewPanel.ResumeLayout(false);
            this.IconListViewPanel.PerformLayout();
            this.IconToolStrip.ResumeLayout(false);
            this.IconToolStrip.PerformLayout();
            this.PropertiesPanel.ResumeLayout(false);
            this.PropertiesGroupBox.ResumeLayout(false);
            this.IconInnerDetailsPanel.ResumeLayout(false);
            this.IconSummaryPanel.ResumeLayout(false);
            this.ImageContextMenuStrip.ResumeLayout(false);
            this.ListViewContextMenuStrip.ResumeLayout(false);
            this.IconDisplayPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.SelectedPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox32x32)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox24x24)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox16x16)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region IconEditorEvents

        /// <summary>
        /// Handle changing of selected icon.  This will display the selected icon summary and will update 
        /// the picture boxes for display.
        /// </summary>
        private void IconListViewSelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Without a sender the handler leaves all state unchanged.
            if (null != sender)
            {
                if (IconListView.SelectedIndices.Count > 0) 
                {
                    // Delete, rename and edit are only offered when the active model can be
                    // written.
                    bool activeModelInView = SessionSymbols.IsActiveModelReadOnly() == false ? true : false;

                    this.DeleteToolStripButton.Enabled = activeModelInView;
                    this.DeleteIconToolStripMenuItem.Enabled = this.DeleteToolStripButton.Enabled;
                    // Rename needs exactly one selected item; for example, selecting two icons in
                    // a writable model enables Delete but disables both Rename and Edit Vector
                    // Icon.
                    this.RenameIconToolStripMenuItem.Enabled = ((IconListView.SelectedIndices.Count == 1) && (this.DeleteToolStripButton.Enabled)) ? true : false;
                    if ((IconListView.SelectedIndices.Count == 1) && (this.DeleteToolStripButton.Enabled))
                    {
                        // The vector-edit command is enabled only when the selected entry's
                        // hasMatchingModel flag is set.
                        IconListEntryData entry = IconListView.SelectedItems[0].Tag as IconListEntryData;
                        this.EditVectorIconToolStripMenuItem.Enabled = entry.hasMatchingModel;
                    }
                    else
                        this.EditVectorIconToolStripMenuItem.Enabled = false;
                }
                else
                {
                    this.DeleteToolStripButton.Enabled = false;
                    this.DeleteIconToolStripMenuItem.Enabled = false;
                    this.RenameIconToolStripMenuItem.Enabled = false;
                    this.EditVectorIconToolStripMenuItem.Enabled = false;
                }

                // Runs for every selection change, including when the selection becomes empty.
                LoadIconSummaryListView();
            }
        }

        /// <summary>
        /// Show the selected icon in the start row picture box.
        /// </summary>
        private void IconSummaryListViewSelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Only a single selected row is rendered; multiple or no selection leaves the current
            // image in place.
            if (IconSummaryListView.SelectedIndices.Count == 1)
            {
                ListViewItem item = this.IconSummaryListView.SelectedItems[0];

                // A row has to carry more than four sub-items, so that Name, Width, Height and Id
                // are all present at indexes 0 through 3.
                if (item.SubItems.Count > 4)
                {
                    ListViewItem.ListViewSubItem name = item.SubItems[0];
                    ListViewItem.ListViewSubItem width = item.SubItems[1];
                    ListViewItem.ListViewSubItem height = item.SubItems[2];
                    ListViewItem.ListViewSubItem id = item.SubItems[3];

                    // Width and height come back from the displayed text, so those cells must hold
                    // plain integers or int.Parse throws.
                    int w = int.Parse(width.Text);
                    int h = int.Parse(height.Text);

                    // The size is clamped to the picture box; for example, a 32x32 entry shown in
                    // a box 24 pixels wide and high is requested at 24x24.
                    if (w > SelectedPictureBox.Size.Width)
                        w = SelectedPictureBox.Size.Width;
                    if (h > SelectedPictureBox.Size.Height)
                        h = SelectedPictureBox.Size.Height;

                    System.Drawing.Size displaySize = new System.Drawing.Size(w, h);
                    // Loads the variant from the active file by name, clamped size and id, with
                    // the id text parsed as int and cast to short.
                    Bentley.MicroStation.WinForms.Icon icon = new Bentley.MicroStation.WinForms.Icon(TemplateExtensionManager.Instance.GetActiveFileName(), name.Text, ref displaySize, Bentley.MicroStation.WinForms.IcoSourceType.DGNIcon, (short)int.Parse(id.Text));
                    if (null != icon)
                    {
                        // The image is taken from the icon before the icon is disposed.
                        SelectedPictureBox.Image = IconUtils.GetIconImage(icon);
                        icon.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Handle keyboard events for Icon List View.  We will control delete event before the editing of the label and the intercept.
        /// </summary>
        private void IconListViewHandleKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Delete is consumed here so the list view does no default handling of the key, and it
            // is routed to the same handler as the toolbar Delete button, with the list as sender
            // and null event args.
            if (e.KeyCode == System.Windows.Forms.Keys.Delete)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                this.HandleDeleteToolStripButtonClick(this.IconListView, null);
            }
        }

        #region HandleCreateIconFromsImageMenuItemClicks

        /// <summary>
        /// Imports icons from another DGN or DGNLIB file: the user picks a source file, chooses
        /// icons in ImportIcon, and the chosen icons are written into the active file.
        /// </summary>
        private void HandleImportIconsFromDgnMenuItemClick(object sender, System.EventArgs e)
        {
            // Stays false unless the form is confirmed and its write succeeds, which is what gates
            // the refresh at the end.
            bool result = false;

            MSDocumentOpenDialogParams diagParams = new MSDocumentOpenDialogParams();
            if (null != diagParams)
            {
                diagParams.SetDialogTitle(GetString("TITLE_SelectFileToExtractIconsFrom"));
                diagParams.SetOpenCreate(FileListAttr.IsReadWrite |
                                         FileListAttr.IsLocal);
                // The part before the comma is the pattern list and the localized text after it is
                // the filter description.
                diagParams.SetFilterInfoString("*.dgnlib;*.dgn," + GetString("FILTER_DgnDgnlibFiles"));
                // Turning off the built-in CAD filters on both sides leaves only the patterns
                // given above in the dialog.
                diagParams.SetPreIncludeCADFileOpenFilters(false);
                diagParams.SetPostIncludeCADFileOpenFilters(false);
                diagParams.SetDefFileId(-325);

                // The source is opened read-only; a null result skips straight to releasing the
                // dialog parameters.
                MSDocument mssource = MSDocumentManager.GetInstance().OpenDocumentDialog(diagParams, FileListAttr.IsLocal, MSDocumentOpenMode.ReadOnly);
                if (null != mssource)
                {
                    // ImportIcon receives only the source file name and reads the icons from that
                    // file itself.
                    ImportIcon form = new ImportIcon(mssource.GetFileName());
                    if (null != form)
                    {
                        // The form is attached to MicroStation before ShowDialog and detached
                        // before Dispose, and every import handler keeps that order.
                        form.AttachAsTopLevelForm(m_addin, true, "Customize_ImportDll_Dialog");
                        form.ShowIcon = false;
                        form.MinimizeBox = false;
                        form.MaximizeBox = false;

                        // Icons are written only when the user confirms with OK; cancelling writes
                        // nothing.
                        if (DialogResult.OK == form.ShowDialog())
                            result = form.WriteDgnIconsToFile();

                        form.DetachFromMicroStation();
                        form.Dispose();
                    }
                    // The source document is released only after the form is finished with it.
                    mssource.Dispose();
                }
                diagParams.Dispose();

                // The list is rebuilt only when something was actually written to the active file.
                if (result)
                    RefreshListView();
            }
        }

        /// <summary>
        /// Same flow as the DGN import, but with a DLL/EXE filter and the DLL/EXE write method;
        /// only the pre-include CAD filter option is turned off here.
        /// </summary>
        private void HandleImportIconsFromDllExeMenuItemClick(object sender, System.EventArgs e)
        {
            bool result = false;

            MSDocumentOpenDialogParams diagParams = new MSDocumentOpenDialogParams();
            if (null != diagParams)
            {
                diagParams.SetDialogTitle(GetString("TITLE_SelectFileToExtractIconsFrom"));
                diagParams.SetOpenCreate(FileListAttr.IsReadWrite | FileListAttr.IsLocal);
                diagParams.SetFilterInfoString("*.dll;*.exe," + GetString("FILTER_DllExeFiles"));
                diagParams.SetPreIncludeCADFileOpenFilters(false);
                diagParams.SetDefFileId(-239);

                MSDocument mssource = MSDocumentManager.GetInstance().OpenDocumentDialog(diagParams, FileListAttr.IsLocal, MSDocumentOpenMode.ReadOnly);
                if (null != mssource)
                {
                    ImportIcon form = new ImportIcon(mssource.GetFileName());
                    if (null != form)
                    {
                        form.AttachAsTopLevelForm(m_addin, true, "Customize_ImportDll_Dialog");
                        form.ShowIcon = false;
                        form.MinimizeBox = false;
                        form.MaximizeBox = false;

                        if (DialogResult.OK == form.ShowDialog())
                            result = form.WriteDllExeIconsToFile();

                        form.DetachFromMicroStation();
                        form.Dispose();
                    }
                    mssource.Dispose();
                }
                diagParams.Dispose();

                if (result)
                    RefreshListView();
            }
        }

        /// <summary>
        /// Builds an icon from image files; there is no file dialog here because the ImportBMP form
        /// does its own file selection.
        /// </summary>
        private void HandleCreateIconFromImageFilesMenuItemClick(object sender, System.EventArgs e)
        {
            bool result = false;

            ImportBMP form = new ImportBMP();
            if (null != form)
            {
                form.AttachAsTopLevelForm(m_addin, true, "Customize_ImportBMP_Dialog");
                form.ShowIcon = false;
                form.MinimizeBox = false;
                form.MaximizeBox = false;

                // Nothing is written unless the dialog closes with OK.
                if (DialogResult.OK == form.ShowDialog())
                    result = form.WriteIconToFile();

                form.DetachFromMicroStation();
                form.Dispose();

                if (result)
                    RefreshListView();
            }
        }

        /// <summary>
        /// Same flow as the DGN import for MDL resource files, with ".rsc" chosen as the initial
        /// filter.
        /// </summary>
        private void HandleImportIconsFromMdlIconMenuItemClick(object sender, System.EventArgs e)
        {
            bool result = false;

            MSDocumentOpenDialogParams diagParams = new MSDocumentOpenDialogParams();
            if (null != diagParams)
            {
                diagParams.SetDialogTitle(GetString("TITLE_SelectFileToExtractIconsFrom"));
                diagParams.SetOpenCreate(FileListAttr.IsReadWrite | FileListAttr.IsLocal);
                diagParams.SetFilterInfoString("*.ma;*.rsc;*.m01;*.r01;*.p01," + GetString("FILTER_MDLRscFiles"));
                diagParams.SetPreIncludeCADFileOpenFilters(false);
                // The initial filter selection is set here; the other listed patterns stay
                // available in the dialog.
                diagParams.SetDefaultFilter(".rsc");
                diagParams.SetDefFileId(-125);

                MSDocument mssource = MSDocumentManager.GetInstance().OpenDocumentDialog(diagParams, FileListAttr.IsLocal, MSDocumentOpenMode.ReadOnly);
                if (null != mssource)
                {
                    ImportIcon form = new ImportIcon(mssource.GetFileName());
                    if (null != form)
                    {
                        form.AttachAsTopLevelForm(m_addin, true, "Customize_ImportDll_Dialog");
                        form.ShowIcon = false;
                        form.MinimizeBox = false;
                        form.MaximizeBox = false;

                        if (DialogResult.OK == form.ShowDialog())
                            result = form.WriteMDLResourceIconsToFile();

                        form.DetachFromMicroStation();
                        form.Dispose();
                    }
                    mssource.Dispose();
                }
                diagParams.Dispose();

                if (result)
                    RefreshListView();
            }
        }

        /// <summary>
        /// Creates a vector icon: makes a new icon model from a seed, then imports a placeholder
        /// icon under the same name so that it shows up in the list.
        /// </summary>
        private void HandleCreateVectorIconMenuItemClick(object sender, System.EventArgs e)
        {
            bool result = false;
            // Set only when the form is confirmed, and used again after the form has been
            // disposed.
            string newIconName = null;

            CreateIconModelForm form = new CreateIconModelForm();
            if (null != form)
            {
                form.AttachAsTopLevelForm(m_addin, true, "Customize_ImportDll_Dialog");
                form.ShowIcon = false;
                form.MinimizeBox = false;
                form.MaximizeBox = false;

                if (DialogResult.OK == form.ShowDialog())
                {
                    newIconName = form.NewIconName;
                    // A name that is already used by a model is rejected with an information
                    // message, and nothing is created.
                    if (VectorIconHelper.ModelExistsInActiveFile(newIconName))
                    {
                        string msg = string.Format(GetString("MSG_ModelAlreadyExistsFormat"), newIconName);
                        // The message text is passed as both arguments, and whether graphics are
                        // initialized is passed on to the message center.
                        Bentley.MicroStation.Application.MessageCenter.ShowInfoMessage(msg, msg, Session.Instance.IsGraphicsInitialized);   // show an error message to the user
                    }
                    else if (VectorIconHelper.GenerateIconModelFromSeed(newIconName) == 0)
                        result = true;
                }

                // Detach and dispose run whether the dialog was confirmed or cancelled.
                form.DetachFromMicroStation();
                form.Dispose();

                // Import the placeholder icon to the DGN if we created an Icon model.
                if ((result == true) && (VectorIconHelper.ImportPlaceHolderIcon(newIconName) == 0))
                {
                    // Drops any cached icon under the new name before the refresh, so the list is
                    // built from what is now in the file.
                    TemplateExtensionManager.RemoveCachedIcon(newIconName);
                    RefreshListView();
                }
            }
        }
        #endregion

        #endregion

        #region IconListViewEvents
        /// <summary>
        /// Display the ListView Data.  
        /// </summary>
        public void LoadListView()
        {
            // Only allow this to occur if we have not loaded the Icons already.
            if (0 == IconListView.Items.Count)
                RefreshListView();
        }

        /// <summary>
        /// Emptying the list makes the next LoadListView call reload it from the active file.
        /// </summary>
        public void ClearListView()
        {
            IconListView.Items.Clear();
        }

        /// <summary>
        /// Rebuilds the whole list from the active file, with a new image list each time.
        /// </summary>
        public void RefreshListView()
        {
            System.Windows.Forms.ImageList imageList = new System.Windows.Forms.ImageList();
            // All list images are 24x24 at 32-bit depth, whatever sizes the stored icons have.
            imageList.ImageSize = new System.Drawing.Size(24, 24);
            imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;

            // Old items are removed first, so icons deleted from the file do not linger in the
            // list.
            IconListView.Items.Clear();

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            // BeginUpdate holds off repainting while many items are added; EndUpdate below draws
            // the list once.
            IconListView.BeginUpdate();

            // Fills both the list items and the image list from the DGN icons in the active file.
            IconUtils.LoadListViewWithDgnIcons(TemplateExtensionManager.Instance.GetActiveFileName(), IconListView, imageList);

            // Set the LargeImageList for the ListView
            IconListView.LargeImageList = imageList;

            IconListView.EndUpdate();
            // The wait cursor is reset here, so it stays on while the list is being loaded.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
        #endregion

        /// <summary>
        /// Localized strings for titles, filters and messages all come through this single lookup.
        /// </summary>
        private string GetString(string key)
        {
            return TemplateExtensionManager.GetLocalizedString(key);
        }
    }
}
