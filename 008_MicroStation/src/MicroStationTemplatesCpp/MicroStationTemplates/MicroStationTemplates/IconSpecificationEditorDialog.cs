/*
 * Builds an icon reference in a modal picker with two views. The MDL application source shows a
 * tree of tool-box nodes built from TemplateExtensionManager.ToolBoxDataTree; images for a
 * container's children load only when it is expanded. The active file, the resource files listed
 * by MS_ICONRSCLIST and user-chosen .ico or .bmp files instead fill a flat list view backed by a
 * fresh 24x24 image list. SynchItems swaps the views and sets the name box, Browse and OK; it runs
 * at the end of the constructor and after every committed combo change. The chosen combo index is
 * kept in TemplateExtensionManager.ApplicationState, so the next dialog reopens on the same
 * source.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Permissions;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using static Bentley.MicroStation.Templates.Support.TemplateExtensionManager;

using Bentley.MicroStation.WinForms;

namespace Bentley.MicroStation.Templates.Support
{
    /*/////////////////////////////////////////////////////////////////////////////////////////////////////
    / NamedIconRef
    Contains a reference to an icon defined as part of a tool tree by P&FIconName attribute
    / NamedIconRef
    /////////////////////////////////////////////////////////////////////////////////////////////////////*/
    public class NamedIconRef
    {
        /// <summary>
        /// Plain holder with one public field. The dialog starts its m_NamedIconRef as null and
        /// returns that field through NamedIcon.
        /// </summary>
        public string Name;
    }

    /*/////////////////////////////////////////////////////////////////////////////////////////////////////
    / RscIconRef
    Contains reference to resource based icon. Currently assumes the resource file is currently
    loaded in MicroStation.
    / RscIconRef
    /////////////////////////////////////////////////////////////////////////////////////////////////////*/
    public class RscIconRef
    {
        /// <summary>
        /// Public fields with no validation. The dialog starts its m_RscIconRef as null and returns
        /// it through RscIcon.
        /// </summary>
        public int RscType;
        public int RscId;
        public string Owner;

        public int IconType;
        public int IconID;
        public string IconOwner;

        public int ItemArg;
    };

    /*/////////////////////////////////////////////////////////////////////////////////////////////////////
    / IconSpecificationEditorDialog
    This is a modal dialog used to define an icon reference. This dialog can reference icons from
    either ".rsc" format MicroStation resource files or from some sort of bitmap format (.ico or .bmp
    currently)
    MicroStation Resource files are self describing in that they define the list of icons that are
    defined in each resource. The icons are thus displayed in a list control in the form.
    For bitmap files, the user has select the bitmap file before any icons will be displayed in the
    list control.
    The icon is selected in the list view by the user double clicking on an icon or selecting it and
    clicking OK.
    User can also select icons that are defined in MicroStation command table resource files. In this
    case, tree control is loaded with the set of commands tables from the current resource file. A
    list view is also loaded with the icons from the current resource file.
    / IconSpecificationEditorDialog
    /////////////////////////////////////////////////////////////////////////////////////////////////////*/
    public partial class IconSpecificationEditorDialog : WinForms.Adapter
    {
        //========================================================================================
        // Dialog data
        private System.Windows.Forms.Panel TopPanel;
        private System.Windows.Forms.Panel BottomPanel;
        private System.Windows.Forms.Panel IconPanel;
        private System.Windows.Forms.TreeView IconTreeView;
        private System.Windows.Forms.ListView IconListView;
        private System.Windows.Forms.Label ComboLabel;
        private System.Windows.Forms.Label IconListLabel;
        private System.Windows.Forms.Button BrowseButton;
        private System.Windows.Forms.ComboBox ImageSourceComboBox;
        private System.Windows.Forms.Label NameLabel;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.TextBox IconNameTextBox;

        /// <summary>
        /// SynchItems overwrites m_iconSource on every combo change, but it resets m_iconFormat
        /// only when switching to MDL applications.
        /// </summary>
        private IconFormatType m_iconFormat;
        private IconSourceType m_iconSource;
        /// <summary>
        /// These back DgnLibIconName, RscIcon and NamedIcon. The constructor starts them as an
        /// empty string and two nulls.
        /// </summary>
        private string m_newIconName;
        RscIconRef m_RscIconRef;
        NamedIconRef m_NamedIconRef;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The order of steps matters. The controls exist only after InitializeComponent. The tree
        /// and combo are filled before the BeforeExpand, AfterSelect and SelectedIndexChanged
        /// handlers are attached, so loading never reaches those handlers. SynchItems runs last so
        /// that visibility and button state match the restored combo selection.
        /// </summary>
        public IconSpecificationEditorDialog()
            : base()
        {
            // These defaults match the tree view the dialog shows before the saved source is
            // restored.
            m_iconSource = IconSourceType.ICONSOURCE_Application;
            m_iconFormat = IconFormatType.ICONFORMAT_MdlResource;

            m_newIconName = string.Empty;

            m_RscIconRef = null;
            m_NamedIconRef = null;

            //
            // Required for Windows Form Designer support
            //

            SetStyle(ControlStyles.DoubleBuffer, true);
            InitializeComponent();

            // Create an Image list for the list view that will hold our icons
            IconListView.LargeImageList = new ImageList();
            // LoadIconsFromFile and LoadIconsFromFiles replace this list with a fresh one each
            // time they run.
            IconListView.LargeImageList.ImageSize = new Size(24, 24);
            IconListView.LargeImageList.ColorDepth = ColorDepth.Depth32Bit;

            // define the imagelist that the tool tree will use. User owns the tool tree in Customize dialog
            Size desiredSize = new Size(24,24);
            // LoadMdlApplicationIcons sets the image keys V8File and V8reference on root nodes,
            // and those keys are looked up in this list.
            IconTreeView.ImageList = ToolBoxEntryNode.CreateAndInitializeImageList(desiredSize);

            // Initially, sort the list view of icons
            IconListView.Sorting = SortOrder.Ascending;

            // Initially set focus to the tool tree (since we're displaying application tools
            IconListView.Visible = false;
            // Single selection is only the starting state; SynchItems later sets MultiSelect from
            // the source entry's AllowMultiSelect.
            IconListView.MultiSelect = false;
            IconListView.HideSelection = false;
            IconTreeView.Visible = true;

            // With CausesValidation false, Cancel can close the dialog without first validating
            // the focused control. OK starts disabled until a tool node or list item is selected,
            // and Browse until a user-file source is chosen.
            CancelButton.CausesValidation = false;
            CancelButton.DialogResult = DialogResult.Cancel;
            OkButton.CausesValidation = true;
            OkButton.DialogResult = DialogResult.OK;
            OkButton.Enabled = false;
            BrowseButton.Enabled = false;

            // Register for all events we're interested in
            BrowseButton.Click += new EventHandler(this.ChgIcon_Browse);
            // SelectionChangeCommitted fires only for user changes. Because of this, the
            // SelectedIndex the constructor restores does not overwrite the saved index, and the
            // constructor has to call SynchItems itself.
            ImageSourceComboBox.SelectionChangeCommitted += new EventHandler(this.ComboSelectionChanged);
            CancelButton.Click += new EventHandler(this.ChgIcon_CancelClicked);
            OkButton.Click += new EventHandler(this.ChgIcon_OkClicked);
            // Both double-click handlers accept the selection by calling the OK handler directly.
            IconListView.DoubleClick += new EventHandler(this.IconListView_DoubleClick);
            IconListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.IconListView_KeyDown);
            IconTreeView.DoubleClick += new EventHandler(this.IconTreeView_DoubleClick);

            // Load app related icons - MDL icons
            LoadMdlApplicationIcons(IconTreeView);
            // The saved IconSelectorComboIndex is restored against the entry order built here. An
            // index at or past the item count is ignored. An index of -1 clears the selection, and
            // SynchItems then falls back to the MDL application view.
            InitComboEntries();

            IconTreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.IconTreeViewBeforeExpand);
            IconTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.IconTreeViewAfterSelect);
            IconListView.SelectedIndexChanged += new EventHandler(this.ImageListSelectionIndexChanged);

            // load icon resource into form/dialog
            Size iconSize = new Size(16, 16);
            // Loads a 16x16 title-bar icon. When the wrapper is null, the form's default icon
            // stays.
            WinForms.Icon formIcon = new WinForms.Icon("MICROSTATION", IconType.PrimaryIconId, IconStyle.Standard, ColorIndex.Invalid, ref iconSize);
            if (null != formIcon)
            {
                base.Icon = formIcon.GetIcon();
                formIcon.Dispose();
            }

            //Restore the last used icon provider used in the create new icon form
            if (TemplateExtensionManager.ApplicationState.IconSelectorComboIndex < ImageSourceComboBox.Items.Count)
                ImageSourceComboBox.SelectedIndex = TemplateExtensionManager.ApplicationState.IconSelectorComboIndex;

            // Finalize the contents of the form
            this.SynchItems();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// This method is required for Windows Form Designer support.
        /// Do not change the contents of this with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IconSpecificationEditorDialog));
            this.TopPanel = new System.Windows.Forms.Panel();
            this.BottomPanel = new System.Windows.Forms.Panel();
            this.IconPanel = new System.Windows.Forms.Panel();
            this.IconListView = new System.Windows.Forms.ListView();
            this.IconTreeView = new System.Windows.Forms.TreeView();
            this.ComboLabel = new System.Windows.Forms.Label();
            this.ImageSourceComboBox = new System.Windows.Forms.ComboBox();
            this.BrowseButton = new System.Windows.Forms.Button();
            this.IconListLabel = new System.Windows.Forms.Label();
            this.NameLabel = new System.Windows.Forms.Label();
            this.IconNameTextBox = new System.Windows.Forms.TextBox();
            this.OkButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.TopPanel.SuspendLayout();
            this.BottomPanel.SuspendLayout();
            this.IconPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // TopPanel
            // 
            this.TopPanel.Controls.Add(this.IconListLabel);
            this.TopPanel.Controls.Add(this.BrowseButton);
            this.TopPanel.Controls.Add(this.ImageSourceComboBox);
            this.TopPanel.Controls.Add(this.ComboLabel);
            resources.ApplyResources(this.TopPanel, "TopPanel");
            this.TopPanel.Name = "TopPanel";
            // 
            // BottomPanel
            // 
            this.BottomPanel.Controls.Add(this.CancelButton);
            this.BottomPanel.Controls.Add(this.OkButton);
            this.BottomPanel.Controls.Add(this.IconNameTextBox);
            this.BottomPanel.Controls.Add(this.NameLabel);
            resources.ApplyResources(this.BottomPanel, "BottomPanel");
            this.BottomPanel.Name = "BottomPanel";
            // 
            // IconPanel
            // 
            this.IconPanel.Controls.Add(this.IconTreeView);
            this.IconPanel.Controls.Add(this.IconListView);
            resources.ApplyResources(this.IconPanel, "IconPanel");
            this.IconPanel.Name = "IconPanel";
            // 
            // IconListView
            // 
            resources.ApplyResources(this.IconListView, "IconListView");
            this.IconListView.Name = "IconListView";
            this.IconListView.UseCompatibleStateImageBehavior = false;
            // 
            // IconTreeView
            // 
            resources.ApplyResources(this.IconTreeView, "IconTreeView");
            this.IconTreeView.Name = "IconTreeView";
            // 
            // ComboLabel
            // 
            resources.ApplyResources(this.ComboLabel, "ComboLabel");
            this.ComboLabel.Name = "ComboLabel";
            // 
            // ImageSourceComboBox
            // 
            resources.ApplyResources(this.ImageSourceComboBox, "ImageSourceComboBox");
            this.ImageSourceComboBox.FormattingEnabled = true;
            this.ImageSourceComboBox.Name = "ImageSourceComboBox";
            this.ImageSourceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // BrowseButton
            // 
            resources.ApplyResources(this.BrowseButton, "BrowseButton");
            this.BrowseButton.Name = "BrowseButton";
            this.BrowseButton.UseVisualStyleBackColor = true;
            // 
            // IconListLabel
            // 
            resources.ApplyResources(this.IconListLabel, "IconListLabel");
            this.IconListLabel.Name = "IconListLabel";
            // 
            // NameLabel
            // 
            resources.ApplyResources(this.NameLabel, "NameLabel");
            this.NameLabel.Name = "NameLabel";
            // 
            // IconNameTextBox
            // 
            resources.ApplyResources(this.IconNameTextBox, "IconNameTextBox");
            this.IconNameTextBox.Name = "IconNameTextBox";
            // 
            // OkButton
            // 
            resources.ApplyResources(this.OkButton, "OkButton");
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Name = "OkButton";
            this.OkButton.UseVisualStyleBackColor = true;
            // 
            // CancelButton
            // 
            resources.ApplyResources(this.CancelButton, "CancelButton");
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.UseVisualStyleBackColor = true;
            // 
            // IconSpecificationEditorDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.IconPanel);
            this.Controls.Add(this.BottomPanel);
            this.Controls.Add(this.TopPanel);
            this.Name = "IconSpecificationEditorDialog";
            this.TopPanel.ResumeLayout(false);
            this.TopPanel.PerformLayout();
            this.BottomPanel.ResumeLayout(false);
            this.BottomPanel.PerformLayout();
            this.IconPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Strips one trailing _&lt;digits&gt;x&lt;digits&gt; suffix. "arrow_24x24" becomes
        /// "arrow". "arrow_24x24_dark" and "arrow_24" come back unchanged, because the pattern is
        /// anchored at the end and needs both numbers.
        /// </summary>
        private string RemoveSizeSpecFromName(string justName)
        {
            Regex sizeRegex = new Regex("_\\d+x\\d+$");
            Match sizeMatch = sizeRegex.Match(justName);
            if (sizeMatch.Success)
                justName = justName.Substring(0, sizeMatch.Index);
            return justName;
        }

        /// <summary>
        /// Uses the same 24x24, 32-bit settings as the lists built in the constructor and in the
        /// two loaders.
        /// </summary>
        private ImageList CreateLargeImageList()
        {
            ImageList imageList = new ImageList();
            imageList.ImageSize = new Size(24, 24);
            imageList.ColorDepth = ColorDepth.Depth32Bit;

            return imageList;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Replaces the list contents with icons from several files. The items are cleared, each
        /// file adds to one shared new image list, and that list is assigned after the loop.
        /// BeginUpdate and EndUpdate make the view redraw once, and a wait cursor shows during
        /// loading.
        /// </summary>
        void LoadIconsFromFiles(string[] fileNames, IconSourceType sourceType)
        {
            IconListView.BeginUpdate();

            IconListView.Items.Clear();

            ImageList imageList = new ImageList();
            imageList.ImageSize = new Size(24, 24);
            imageList.ColorDepth = ColorDepth.Depth32Bit;

            Cursor.Current = Cursors.WaitCursor;

            for (int i = 0; i < fileNames.Length; i++)
            {
                LoadImageListFromFile(fileNames[i], sourceType, imageList);
            }
            Cursor.Current = Cursors.Default;

            // The items added during loading already hold indices into this list, so it must
            // become the view's list before EndUpdate.
            IconListView.LargeImageList = imageList;

            IconListView.EndUpdate();
        }

        /// <summary>
        /// Single-file form of LoadIconsFromFiles. SynchItems calls it with the source entry's
        /// Name, or with null for user-file sources.
        /// </summary>
        void LoadIconsFromFile(string strFilename, IconSourceType sourceType)
        {
            IconListView.BeginUpdate();

            IconListView.Items.Clear();

            ImageList imageList = new ImageList();
            imageList.ImageSize = new Size(24, 24);
            imageList.ColorDepth = ColorDepth.Depth32Bit;

            Cursor.Current = Cursors.WaitCursor;

            LoadImageListFromFile(strFilename, sourceType, imageList);

            Cursor.Current = Cursors.Default;

            IconListView.LargeImageList = imageList;

            IconListView.EndUpdate();
        }
        /// <summary>
        /// Adds one bitmap file as a list item and returns 0, or returns 32768 when no bitmap
        /// results. For arrow_24x24.bmp holding a 24x24 image, the item text is "arrow [24x24]" and
        /// the tag's name is "arrow". The size shown is read from the bitmap's pixels, not from the
        /// file name.
        /// </summary>
        int ImportFromBmpFile(string bmpFile, int counter, ImageList imageList)
        {
            Bitmap bitmap = null;
            WinForms.Icon winIcon = new WinForms.Icon(bmpFile);
            if (null == winIcon)
                return 32768;

            // The bitmap is copied into a new Bitmap before the wrapper is disposed, so the image
            // list holds its own image.
            bitmap = new Bitmap(winIcon.GetBitmap());
            winIcon.Dispose();

            if (null != bitmap)
            {
                // fill the icon list view with this entry
                imageList.Images.Add(bitmap);

                string fileName = System.IO.Path.GetFileNameWithoutExtension(bmpFile);
                fileName = RemoveSizeSpecFromName(fileName);

                int height = bitmap.Height;
                int width = bitmap.Width;
                string iconName = string.Format("{0} [{1}x{2}]", fileName, width.ToString(), height.ToString());

                // Images.Count - 1 is the index of the image just added, which ties this item to
                // it. The counter argument is stored unchanged as rscId.
                ListViewItem item = IconListView.Items.Add(iconName, imageList.Images.Count - 1);
                IconListEntryData data = new IconListEntryData();
                data.name = fileName;
                data.file = bmpFile;
                data.iconFormat = IconFormatType.ICONFORMAT_BitMap;
                data.rscId = counter;
                item.Tag = data;

                return 0;
            }
            return 32768;
        }
        /// <summary>
        /// Requests a 24x24 image from the icon file, adds it to the list and returns 0, or returns
        /// 32768 when no icon results. Unlike the bitmap path, the item text is the bare file name,
        /// while the tag's name holds the full path and rscIntValue is set to 0.
        /// </summary>
        int ImportFromIcoFile(string icoFile, int counter, ImageList imageList)
        {
            Size desiredSize = new Size(24, 24);
            WinForms.Icon winIcon = new WinForms.Icon(icoFile, ref desiredSize);
            if (null == winIcon)
                return 32768;

            System.Drawing.Icon icon = winIcon.GetIcon();
            if (null != icon)
            {
                Image sizedImage = icon.ToBitmap();
                // Both the icon and its wrapper are disposed once ToBitmap has made a separate
                // image. The failure path below disposes the wrapper as well.
                icon.Dispose();
                winIcon.Dispose();

                // fill the icon list view with this entry
                imageList.Images.Add(sizedImage);

                string iconName = System.IO.Path.GetFileNameWithoutExtension(icoFile);

                ListViewItem item = IconListView.Items.Add(iconName, imageList.Images.Count - 1);
                IconListEntryData data = new IconListEntryData();
                data.name = icoFile;
                data.file = icoFile;
                data.iconFormat = IconFormatType.ICONFORMAT_Icon;
                data.rscId = counter;
                data.rscIntValue = 0;

                item.Tag = data;

                return 0;
            }
            winIcon.Dispose();
            return 32768;
        }

        /// <summary>
        /// Only NamedTool and ApplicationToolRef nodes are accepted, the same node kinds that
        /// IconTreeViewAfterSelect enables OK for. A double click on any other node does nothing
        /// here.
        /// </summary>
        void IconTreeView_DoubleClick(object sender, EventArgs e)
        {
            ToolBoxEntryNode tool = IconTreeView.SelectedNode as ToolBoxEntryNode;
            if(null != tool)
            {
                if (ToolBoxEntryNodeType.NamedTool == tool.NodeType || ToolBoxEntryNodeType.ApplicationToolRef == tool.NodeType)
                {
                    OkButton.DialogResult = DialogResult.OK;
                    ChgIcon_OkClicked(sender, e);
                }
            }
        }

        /// <summary>
        /// Accepts without checking whether an item is selected, passing the same sender and
        /// arguments on to the OK handler.
        /// </summary>
        void IconListView_DoubleClick(object sender, EventArgs e)
        {
            OkButton.DialogResult = DialogResult.OK;
            ChgIcon_OkClicked(sender, e);
        }

        void ChgIcon_CancelClicked(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Fills the name box only for user-file sources. For .ico sources it uses the item's
        /// display text. For .bmp sources it uses the tag's stripped name, and only when exactly
        /// one item is selected, since that source allows multi-select. Any selection enables OK
        /// and an empty selection disables it. Nothing changes when the combo has no
        /// IconSourceListEntry selected.
        /// </summary>
        void ImageListSelectionIndexChanged(object sender, EventArgs e)
        {
            IconSourceListEntry item = ImageSourceComboBox.SelectedItem as IconSourceListEntry;
            if(null != item)
            {
                if (IconListView.SelectedIndices.Count > 0)
                {
                    if (IconSourceType.ICONSOURCE_UnknownIco == item.SourceType)
                    {
                        if (IconListView.SelectedItems.Count > 0)
                        {
                            ListViewItem selectedItem = IconListView.SelectedItems[0];
                            IconNameTextBox.Text = selectedItem.Text;
                        }
                    }
                    else
                        if (IconSourceType.ICONSOURCE_UnknownBmp == item.SourceType && IconListView.SelectedItems.Count == 1)
                        {
                            IconListEntryData data = IconListView.SelectedItems[0].Tag as IconListEntryData;
                            if (null != data)
                                IconNameTextBox.Text = data.name;
                        }
                    OkButton.Enabled = true;
                }
                else
                    OkButton.Enabled = false;

            }
        }

        /// <summary>
        /// The next dialog's constructor reads this saved index. SynchItems then reloads the view
        /// for the new source.
        /// </summary>
        void ComboSelectionChanged(object sender, EventArgs e)
        {
            //Save the last selected provider index from combo box
            TemplateExtensionManager.ApplicationState.IconSelectorComboIndex = ImageSourceComboBox.SelectedIndex;
            SynchItems();
        }

        /// <summary>
        /// Loads images for a container's children only when it expands, so images are not built
        /// for the whole tree up front. BeginUpdate and EndUpdate batch the redraw.
        /// </summary>
        void IconTreeViewBeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
            ToolBoxEntryNode node = e.Node as ToolBoxEntryNode;
            if(null != node)
            {
                if(node.NodeType == ToolBoxEntryNodeType.ToolContainer)
                {
                    node.TreeView.BeginUpdate();
                    node.LoadImagesForChildTools(node.TreeView);
                    node.TreeView.EndUpdate();
                }
            }
        }

        /// <summary>
        /// OK is enabled only for NamedTool and ApplicationToolRef nodes. Selecting any other node,
        /// or a node that is not a ToolBoxEntryNode, disables it.
        /// </summary>
        void IconTreeViewAfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            ToolBoxEntryNode tool;
            bool okBtnEnabled = false;
            tool = e.Node as ToolBoxEntryNode;
            if (null != tool)
            {
                if (ToolBoxEntryNodeType.NamedTool == tool.NodeType || ToolBoxEntryNodeType.ApplicationToolRef == tool.NodeType)
                    okBtnEnabled = true;
            }
            OkButton.Enabled = okBtnEnabled;
        }

        /// <summary>
        /// Builds the combo in a fixed order: the active file, MDL applications, one entry per file
        /// from the MS_ICONRSCLIST configuration variable, then the user .ico and user .bmp
        /// entries. The saved combo index refers to this order, so a saved index can point at a
        /// different source if the resource list has changed since it was saved. Only the bitmap
        /// entry passes true as its last argument.
        /// </summary>
        void InitComboEntries()
        {
            IconSourceListEntry entry = new IconSourceListEntry(TemplateExtensionManager.Instance.GetActiveFileName(), IconSourceType.ICONSOURCE_CurrentFile, null, false);
            entry.Label = TemplateExtensionManager.GetLocalizedString("ICONSOURCE_CurrentFile");
            this.ImageSourceComboBox.Items.Add(entry);

            string mdlApplicationListEntryLbl = TemplateExtensionManager.GetLocalizedString("ICONSOURCE_MDLApplications");
            this.ImageSourceComboBox.Items.Add(new IconSourceListEntry(mdlApplicationListEntryLbl, IconSourceType.ICONSOURCE_Application, null, false));
            this.ImageSourceComboBox.Text = mdlApplicationListEntryLbl;

            Internal.MicroStation.FileNameList rscFileList = new Internal.MicroStation.FileNameList();
			rscFileList.LoadUsingCfgVariable("MS_ICONRSCLIST", true);
            foreach (Internal.MicroStation.FileName entryFile in rscFileList)
            {
                IconSourceListEntry listEntry = new IconSourceListEntry(entryFile.FullName, IconSourceType.ICONSOURCE_RSC, null, false);
                // The label shows the file name without its directory, while the full path is
                // passed as the entry's first constructor argument.
                listEntry.Label = System.IO.Path.GetFileName(entryFile.FullName);
                this.ImageSourceComboBox.Items.Add(listEntry);
            }

            string userDlgLabel = TemplateExtensionManager.GetLocalizedString("ICONSOURCE_UserSelectedIcon");
            this.ImageSourceComboBox.Items.Add(new IconSourceListEntry(userDlgLabel, IconSourceType.ICONSOURCE_UnknownIco,
                    "*.ico;*.exe;*.dll;*.dgnlib;*.rsc;*.m01;*.ma," + TemplateExtensionManager.GetLocalizedString("ICONFILTER_IcoDllExeDgnlib"), false));

            string custImgLabel = TemplateExtensionManager.GetLocalizedString("ICONSOURCE_UserSelectedBmp");
            this.ImageSourceComboBox.Items.Add(new IconSourceListEntry(custImgLabel, IconSourceType.ICONSOURCE_UnknownBmp,
                    "*.bmp," + TemplateExtensionManager.GetLocalizedString("ICONFILTER_Bmp"), true));
        }

        /// <summary>
        /// Sets the visible view, the name box, Browse, OK and MultiSelect to match the selected
        /// source. With no entry selected, it takes the MDL application branch. The views swap, and
        /// OK is forced off, only when the view needed is currently hidden.
        /// </summary>
        void SynchItems()
        {
            bool isMultiSelect = false;
            IconNameTextBox.Text = string.Empty;

            IconSourceListEntry selectedSourceEntry = ImageSourceComboBox.SelectedItem as IconSourceListEntry;
            if (null != selectedSourceEntry && IconSourceType.ICONSOURCE_Application != selectedSourceEntry.SourceType)
            {
                this.m_iconSource = selectedSourceEntry.SourceType;
                // isMultiSelect stays false on the MDL branch, so the MultiSelect set at the end
                // is true only for entries that allow it.
                isMultiSelect = selectedSourceEntry.AllowMultiSelect;

                // Set the view list to show the icons, and initially disable ok button for safety
                // onesy-twosy icons, to prevent list view empty click fowl-up
                if (!IconListView.Visible)
                {
                    IconTreeView.Hide();
                    IconListView.Show();

                    OkButton.Enabled = false;
                }

                // Load user provided bitmaps or icon files or resource files (which just have icons)
                if (IconSourceType.ICONSOURCE_UnknownBmp != selectedSourceEntry.SourceType && IconSourceType.ICONSOURCE_UnknownIco != selectedSourceEntry.SourceType)
                {
                    this.BrowseButton.Enabled = false;

                    // Current-file and resource-file sources load straight from the entry's Name
                    // and need no typed name.
                    LoadIconsFromFile(selectedSourceEntry.Name, selectedSourceEntry.SourceType);

                    // hide the name box
                    this.IconNameTextBox.Hide();
                    this.NameLabel.Hide();
                }
                else
                {
                    this.BrowseButton.Enabled = true;

                    // User-file sources start without a file. LoadIconsFromFile still clears the
                    // items and installs a fresh image list, and Browse is enabled so files can be
                    // chosen.
                    LoadIconsFromFile(null, selectedSourceEntry.SourceType);

                    // Show name box
                    this.IconNameTextBox.Show();
                    this.NameLabel.Show();
                }
            }
            else
            {
                // We're using the MDL application

                // remember application source type.
                this.m_iconSource = IconSourceType.ICONSOURCE_Application;
                this.m_iconFormat = IconFormatType.ICONFORMAT_MdlResource;

                // Set the view list to show the icons, and initially disable ok button for safety
                // onesy-twosy icons, to prevent list view empty click fowl-up
                if (!IconTreeView.Visible)
                {
                    IconListView.Hide();
                    IconTreeView.Show();
                    OkButton.Enabled = false;
                    this.BrowseButton.Enabled = false;
                }

                // Hide the name box and it's label
                this.IconNameTextBox.Hide();
                NameLabel.Hide();
            }

            // Set the ListView for MultiSelect
            IconListView.MultiSelect = isMultiSelect;
        }

        /// <summary>
        /// Mirrors the data tree depth-first. Each data node gets a ToolBoxEntryNode, and nodes
        /// that allow children are filled from their own child collection before being added to
        /// treeNodes.
        /// </summary>
        void LoadToolBoxEntryNodeFromDataTree(System.Windows.Forms.TreeNodeCollection treeNodes, ECXDataTreeNodeCollection dataNodes)
        {
            foreach (ECXDataTreeNode dataNode in dataNodes)
            {
                ToolBoxEntryNode toolBoxNode = null;
                if(dataNode.AllowChildren)
                {
                    toolBoxNode = new ToolBoxEntryNode(dataNode);
                    LoadToolBoxEntryNodeFromDataTree(toolBoxNode.Nodes, dataNode.Nodes);
                }
                else
                {
                    toolBoxNode = new ToolBoxEntryNode(dataNode);
                }
                treeNodes.Add(toolBoxNode);
            }
        }

        /// <summary>
        /// Adds one root per file entry that is both shown in the customize dialog and marked as
        /// application data. The active file gets the V8File image key and every other file gets
        /// V8reference. SelectedImageKey is set to the same key, so the image does not change when
        /// the node is selected.
        /// </summary>
        void LoadMdlApplicationIcons(System.Windows.Forms.TreeView mdlToolsTree)
        {
            foreach(DgnFileEntry fileEntry in TemplateExtensionManager.ToolBoxDataTree.FileList)
            {
                if(!fileEntry.DisplayInCustomizeDialog )
                    continue;

                if(fileEntry.IsApplicationData )
                {
                    ToolBoxEntryNode node = new ToolBoxEntryNode(fileEntry);
                    string imageKey;
                    if(fileEntry.IsActiveFile)
                        imageKey = "V8File";
                    else
                        imageKey = "V8reference";
                    node.ImageKey = imageKey;
                    node.SelectedImageKey = node.ImageKey;
                    LoadToolBoxEntryNodeFromDataTree(node.Nodes, fileEntry.Nodes);
                    mdlToolsTree.Nodes.Add(node);
                }
            }
        }

        /// <summary>
        /// Returns m_newIconName, which starts as an empty string.
        /// </summary>
        public string DgnLibIconName
        {
            get { return this.m_newIconName; }
        }

        public RscIconRef RscIcon
        {
            get { return this.m_RscIconRef; }
        }

        public NamedIconRef NamedIcon
        {
            get { return this.m_NamedIconRef; }
        }
    };
}
