/*
 * A WinForms control for choosing a material from a palette, with previews in a list view that can
 * show large icons or a list. Every constructor stores the initial material, palette, owner
 * callback and option flags, then calls GetDimensions, InitializeComponent, CreatePaletteList and
 * SelectInitialSelection in that order. If any of these throws, the finally block disposes the
 * partly built control. Picking a preview, removing, or pressing an override button sets
 * MaterialName, PaletteName, Override or OverrideButtonClicked and then calls
 * IMaterialControlUser.Finished, so the owner reads the result in that callback. The chosen view
 * mode is saved through MaterialControlState.
 */
using System;
using System.Text;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Bentley.UI.Controls.WinForms;
using Bentley.MicroStation.WinForms;
using Bentley.MicroStation.MaterialControl;

namespace Bentley.MicroStation.MaterialControl
{
    /// <summary>
    /// Summary description for MaterialForm.
    /// </summary>
    public partial class MaterialSpecificationControl : System.Windows.Forms.UserControl
    {
        #region WIN32 API DECLARATIONS
        
        // user32's GetSystemMetrics, forwarded to the host
        static int GetSystemMetrics (int nIndex) { return Mdl.GetSystemMetrics (nIndex); }

        const int SM_CXVSCROLL  = 2;	// width of vertical scroll bar
        const int SM_CXICONSPACING = 38;	// spacing for icons
        const int SM_CXSMICON   = 49;	// width of small icon

        #endregion

        /// <summary>
        /// The most flexible constructor: the caller decides whether the override buttons and the
        /// remove button are created and shown, and sets the starting Override value.
        /// </summary>
        public MaterialSpecificationControl (string material, string palette, IMaterialControlUser userControl,
                                             [MarshalAs (UnmanagedType.U1)] bool showInternalPalette, Color backColor,
                                             [MarshalAs (UnmanagedType.U1)] bool initialOverride, [MarshalAs (UnmanagedType.U1)] bool showOverrideButtons,
                                             [MarshalAs (UnmanagedType.U1)] bool showRemoveButton)
            {
            bool    success = false;
            try
                {
	            m_materialName       = material;
                m_paletteName        = palette;
                m_userControl        = userControl;
                m_showOverrideButtons = showOverrideButtons;
                m_showInternals      = showInternalPalette;
                m_override           = initialOverride;
                m_overrideButtonClicked = false;
                m_showRemoveButton   = showRemoveButton;
                m_backColor          = backColor;

		        // GetDimensions has to run before InitializeComponent, because InitializeComponent
		        // sizes the list view and the client area from m_minimumListViewSize,
		        // m_minimumWindowSize and m_windowHeight.
		        GetDimensions ();
                
		        //
                // Required for Windows Form Designer support
                //
                InitializeComponent ();
                CreatePaletteList ();
                SelectInitialSelection();
                success = true;
                }
            finally
                {
                // success is still false only if an earlier step threw. The base control is then
                // disposed, releasing what the partial construction created, and the exception
                // carries on to the caller.
                if (false == success)
                    base.Dispose (true);
                }
            }

        /// <summary>
        /// Starts with no material or palette (empty strings) and always shows both the override
        /// buttons and the remove button.
        /// </summary>
        public MaterialSpecificationControl (IMaterialControlUser controlUser,
                                             [MarshalAs (UnmanagedType.U1)] bool showInternalPalette,
                                             [MarshalAs (UnmanagedType.U1)] bool initialOverride, Color backColor)
            {
            bool    success = false;
            try
                {
                m_materialName       = String.Empty;
                m_paletteName        = String.Empty;
                m_userControl        = controlUser;
                m_showOverrideButtons = true;
                m_showInternals      = showInternalPalette;
                m_override           = initialOverride;
                m_overrideButtonClicked = false;
                m_showRemoveButton   = true;
                m_backColor          = backColor;

                GetDimensions ();
                
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent ();
                CreatePaletteList ();
                SelectInitialSelection();
                success = true;
                }
            finally
                {
                if (false == success)
                    base.Dispose (true);
                }
            }

        /// <summary>
        /// Like the first constructor, but the override buttons and the remove button are always
        /// shown.
        /// </summary>
        public MaterialSpecificationControl (string material, string palette, IMaterialControlUser controlUser,
                                             [MarshalAs (UnmanagedType.U1)] bool showInternalPalette, Color backColor,
                                             [MarshalAs (UnmanagedType.U1)] bool initialOverride)
            {
            bool    success = false;
            try
                {
	            m_materialName       = material;
                m_paletteName        = palette;
                m_userControl        = controlUser;
                m_showOverrideButtons = true;
                m_showInternals      = showInternalPalette;
                m_override           = initialOverride;
                m_overrideButtonClicked = false;
                m_showRemoveButton   = true;
                m_backColor          = backColor;

		        GetDimensions ();
                
		        //
                // Required for Windows Form Designer support
                //
                InitializeComponent ();
                CreatePaletteList ();
                SelectInitialSelection();
                success = true;
                }
            finally
                {
                if (false == success)
                    base.Dispose (true);
                }
            }

        /// <summary>
        /// Hides the override buttons and starts with Override true; with no buttons, only a
        /// preview pick, which also sets true, can change it.
        /// </summary>
        public MaterialSpecificationControl (string material, string palette, IMaterialControlUser controlUser,
                                             [MarshalAs (UnmanagedType.U1)] bool showInternalPalette, Color backColor)
            {
            bool    success = false;
            try
                {
	            m_materialName       = material;
                m_paletteName        = palette;
                m_userControl        = controlUser;
                m_showOverrideButtons = false;
                m_showInternals      = showInternalPalette;
                m_override           = true;
                m_overrideButtonClicked = false;
                m_showRemoveButton   = true;
                m_backColor          = backColor;

		        GetDimensions ();
                
		        //
                // Required for Windows Form Designer support
                //
                InitializeComponent ();
                CreatePaletteList ();
                SelectInitialSelection();
                success = true;
                }
            finally
                {
                if (false == success)
                    base.Dispose (true);
                }
            }

        /// <summary>
        /// Same as the previous constructor, but with a fixed white background.
        /// </summary>
        public MaterialSpecificationControl (string material, string palette, IMaterialControlUser controlUser,
                                             [MarshalAs (UnmanagedType.U1)] bool showInternalPalette)
            {
            bool    success = false;
            try
                {
	            m_materialName       = material;
                m_paletteName        = palette;
                m_userControl        = controlUser;
                m_showOverrideButtons = false;
                m_showInternals      = showInternalPalette;
                m_override           = true;
                m_overrideButtonClicked = false;
                m_showRemoveButton   = true;
                m_backColor          = Color.White;

		        GetDimensions ();
                
		        //
                // Required for Windows Form Designer support
                //
                InitializeComponent ();
                CreatePaletteList ();
                SelectInitialSelection();
                success = true;
                }
            finally
                {
                if (false == success)
                    base.Dispose (true);
                }
            }

        /// <summary>
        /// Hides internal palettes and the override buttons, and uses SystemColors.Control as the
        /// background.
        /// </summary>
        public MaterialSpecificationControl (string material, string palette, IMaterialControlUser controlUser)
            {
            bool    success = false;
            try
                {
	            m_materialName       = material;
                m_paletteName        = palette;
                m_userControl        = controlUser;
                m_showOverrideButtons = false;
                m_showInternals      = false;
                m_override           = true;
                m_overrideButtonClicked = false;
                m_showRemoveButton   = true;
                m_backColor          = SystemColors.Control;

		        GetDimensions ();
                
		        //
                // Required for Windows Form Designer support
                //
                InitializeComponent ();
                CreatePaletteList ();
                SelectInitialSelection();
                success = true;
                }
            finally
                {
                if (false == success)
                    base.Dispose (true);
                }
            }

        /// <summary>
        /// Same defaults as the previous constructor, but with no initial material or palette.
        /// </summary>
        public MaterialSpecificationControl (IMaterialControlUser controlUser)
            {
            bool    success = false;
            try
                {
	            m_materialName       = String.Empty;
                m_paletteName        = String.Empty;
                m_userControl        = controlUser;
                m_showOverrideButtons = false;
                m_showInternals      = false;
                m_override           = true;
                m_overrideButtonClicked = false;
                m_showRemoveButton   = true;
                m_backColor          = SystemColors.Control;

		        GetDimensions ();
                
		        //
                // Required for Windows Form Designer support
                //
                InitializeComponent ();
                CreatePaletteList ();
                SelectInitialSelection();
                success = true;
                }
            finally
                {
                if (false == success)
                    base.Dispose (true);
                }
            }

        /// <summary>
        /// Holds the initial material until a pick replaces it, or until Remove empties it; read it
        /// once Finished has been called.
        /// </summary>
        public string MaterialName
            {
            get { return m_materialName; }
            }

        public string PaletteName
            {
            get { return m_paletteName; }
            }

        /// <summary>
        /// Set true by a preview pick or Override On, and false by Override Off; the starting value
        /// depends on the constructor used.
        /// </summary>
        public bool Override
            {
            [return: MarshalAs (UnmanagedType.U1)]
            get { return m_override; }
            }

        /// <summary>
        /// Tells the owner whether Finished came from an override button rather than from a pick or
        /// a removal. Only the two override handlers set it, and nothing here resets it.
        /// </summary>
        public bool OverrideButtonClicked
            {
            [return: MarshalAs (UnmanagedType.U1)]
            get { return m_overrideButtonClicked; }
            }

        #region MEMBER VARIABLES

        private int                 m_windowHeight;            // Height is constant because this form can not be vertically resized
        private int                 m_columnSpacing;           // Width is adjusted to be a multiple of m_columnSapacing
        private int                 m_minimumListViewSize;     // Minimum Size to accomadate 3 preview icons (Horizontal) and the scrollbar
        private int                 m_minimumWindowSize;
        private ImageComboBox       m_paletteCombo;
        private Label               m_paletteLabel;
        private ListView            m_previewListView;
        private ContextMenu         m_popUpMenu;
        private MenuItem            m_asList;
        private MenuItem            m_asLargeIcons;
        private MenuItem            m_asSmallIcons;
        private MenuItem            m_asCurrent;
        private PictureBox          m_asLargeIconsBox;
        private PictureBox          m_asListBox;
        private Button              m_removeBox;
        private Button              m_overrideOn;
        private Button              m_overrideOff;

        private Color               m_backColor;            // Color to render as the background
        private string              m_materialName;
        private string              m_paletteName;
        private bool                m_override;
        private bool                m_overrideButtonClicked;
        private bool                m_showOverrideButtons;
        private bool                m_showInternals;        // Add or reomve the internal palettes and their materials
        private bool                m_showRemoveButton;

        private IMaterialControlUser m_userControl;
        private MaterialControlState m_state;               // Restore/save the control's previous settings.

        /// <summary>
        /// Created on the first lookup and shared by every instance of the control.
        /// </summary>
        private static ResourceManager s_stringResourceManager = null;
        private static string   s_lastSelectedPalette = null;        // Restore the previous palette selection

        #endregion MEMBER VARIABLES

        #region METHODS

        /// <summary>
        /// Loads the "LocalizableStrings" resources from this assembly on first use, then delegates
        /// to the overload below.
        /// </summary>
        static private string GetLocalizedString
        (
        string  key
        )
            {
            if (null == s_stringResourceManager)
                {
                Assembly    curAssembly = Assembly.GetAssembly (typeof (Bentley.MicroStation.MaterialControl.MaterialSpecificationControl));
                s_stringResourceManager = new ResourceManager ("LocalizableStrings", curAssembly);
                }
            return GetLocalizedString (s_stringResourceManager, key);
            }

        static private string GetLocalizedString
        (
        ResourceManager     resourceManager,
        string              key
        )
            {
            string  localizedString = resourceManager.GetString (key);
            // A missing key gives a visible marker instead of null; for example, a missing
            // "Palette" displays "XX-Palette-XX".
            return (null != localizedString) ? localizedString : "XX-" + key + "-XX";
            }

        /// <summary>
        /// Works out the column spacing and the minimum list and window widths from system icon and
        /// scroll bar metrics. For example, if the adjusted column width comes to 80 and the scroll
        /// bar is 17 wide, the minimum list width is 17 + 80*3 + 7 = 264 and the minimum window
        /// width is 272.
        /// </summary>
        private void GetDimensions ()
            {
            int new_Width;

            int iconSpacing = GetSystemMetrics (SM_CXICONSPACING);
            int smallIconWidth = GetSystemMetrics (SM_CXSMICON);
            int scrollbar = GetSystemMetrics (SM_CXVSCROLL);

            // The width computed from the icon metrics goes through ApplyAspectRatio with the same
            // top-row key used to place the controls in the top row.
            new_Width = ApplyAspectRatio ((36 - smallIconWidth) * 2 + iconSpacing, "ASPECT_OVERRIDE_MATERIAL_CONTROL_TOPROW");
            
            m_columnSpacing = new_Width;
            int minimum_list_width = scrollbar + new_Width * 3 + 7;
            m_minimumListViewSize = minimum_list_width;
            m_minimumWindowSize = m_minimumListViewSize + 8;

            // The height is fixed, and HandleResize restores it on every resize, so the control
            // only grows horizontally.
            m_windowHeight = 380;
            }

        /// <summary>
        /// Ignores separator entries in the combo, so choosing a separator does not resynchronize
        /// the combo buttons.
        /// </summary>
        private void PaletteComboSelectionChanged (object sender, System.EventArgs e)
            {
            ImageComboBox   pc = sender as ImageComboBox;
            if (null != pc && typeof (Bentley.UI.Controls.WinForms.SeparatorListBoxItem) != pc.SelectedItem.GetType ())
                SynchronizeComboButtons ();
            }

        /// <summary>
        /// Wired to the list view's Click event, and acts only when exactly one item is selected.
        /// The item's Tag is parsed as a numeric address, and the material and palette names are
        /// read from it as null-terminated single-byte strings at offsets 4 and 34, decoded with
        /// the system ANSI code page. Every item's Tag has to hold such an address.
        /// </summary>
        private unsafe void PreviewListViewSelectionChanged(object sender, EventArgs e)
            {
            if (1 == m_previewListView.SelectedItems.Count)
                {
                long tag = long.Parse  (m_previewListView.SelectedItems[0].Tag.ToString());
                m_materialName = new String ((sbyte*) (tag + 4));
                m_paletteName = new String ((sbyte*) (tag + 34));
                // A pick always sets Override true, whichever override option the constructor
                // chose.
                m_override = true;
                m_userControl.Finished ();
                }
            }

        /// <summary>
        /// Leaving the control clears the palette entries, the preview items and their images, so
        /// all of them must be filled in again before the control is used again.
        /// </summary>
        private void LeaveDropDown (object sender, System.EventArgs e)
            {
            m_paletteCombo.Items.Clear ();
            m_previewListView.Items.Clear ();
            m_previewListView.LargeImageList.Images.Clear ();
            }

        /// <summary>
        /// Handles the context-menu view items. The current item is unchecked first, and the
        /// clicked item becomes current and is checked. Unlike the picture-box handlers, a choice
        /// made here is not saved to m_state. If the sender matches none of the items, the previous
        /// item is simply checked again.
        /// </summary>
        private void HandlePopUp (object sender, System.EventArgs e)
            {
            m_asCurrent.Checked = false;

            MenuItem item = sender as MenuItem;
            if (item == m_asLargeIcons)
                {
                m_previewListView.View = View.LargeIcon;
                m_asCurrent = m_asLargeIcons;
                m_asLargeIconsBox.BorderStyle = BorderStyle.Fixed3D;
                m_asListBox.BorderStyle = BorderStyle.FixedSingle;
                }
            else if (item == m_asList)
                {
                m_previewListView.View = View.List;
                m_asCurrent = m_asList;
                m_asLargeIconsBox.BorderStyle = BorderStyle.FixedSingle;
                m_asListBox.BorderStyle = BorderStyle.Fixed3D;
                }
            else if (item == m_asSmallIcons)
                {
                // Small icons shares the list box's pressed border, because there is no separate
                // small-icon picture box.
                m_previewListView.View = View.SmallIcon;
                m_asCurrent = m_asSmallIcons;
                m_asLargeIconsBox.BorderStyle = BorderStyle.FixedSingle;
                m_asListBox.BorderStyle = BorderStyle.Fixed3D;
                }

            m_asCurrent.Checked = true;
            m_previewListView.Invalidate ();
            }

        /// <summary>
        /// Snaps the width to the minimum window width plus whole multiples of the column spacing,
        /// and resets the height to m_windowHeight. For example, with a minimum of 272, a spacing
        /// of 80 and a width of 450: 450 &gt;= 352, so groups = (450 - 272) / 80 = 2 and the new
        /// width is 80*2 + 272 = 432. A width of 300 falls below 352 and snaps back to 272.
        /// </summary>
        private void HandleResize (object sender, System.EventArgs e)
            {
            int minWindowSize = m_minimumWindowSize;
	        if (this.Width >= (m_columnSpacing + minWindowSize))
	            {
	            minWindowSize = m_minimumWindowSize;
	            int minColumnSpacing = m_columnSpacing;
	            int itemGroups =  ((this.Width - minWindowSize) / minColumnSpacing);
	            Size newSize = new Size (minColumnSpacing * (itemGroups) + minWindowSize, m_windowHeight);
	            this.ClientSize = newSize;
                }
            else
                {
		        Size newSize = new Size (m_minimumWindowSize, m_windowHeight);
                this.ClientSize = newSize;
                }
            this.Invalidate ();
            }

        /// <summary>
        /// Saves 0 at once, so the next control created opens in large-icon view, then syncs the
        /// context-menu check mark with this choice.
        /// </summary>
        private void AsLargeIconsBoxClicked (object sender, System.EventArgs eventArgs)
            {
            m_asLargeIconsBox.BorderStyle = BorderStyle.Fixed3D;
            m_asListBox.BorderStyle = BorderStyle.FixedSingle;
            m_state.DisplayAsListView = 0;
            m_state.Save();

            m_asCurrent.Checked = false;
            m_previewListView.View = View.LargeIcon;
            m_asCurrent = m_asLargeIcons;
            m_asLargeIcons.Checked = true;
            m_previewListView.Invalidate ();
            }

        /// <summary>
        /// Saves 1, which makes InitializeComponent start the next control in list view, and syncs
        /// the context-menu check mark.
        /// </summary>
        private void AsListBoxClicked (object sender, System.EventArgs eventArgs)
            {
            m_asLargeIconsBox.BorderStyle = BorderStyle.FixedSingle;
            m_asListBox.BorderStyle = BorderStyle.Fixed3D;
            m_state.DisplayAsListView = 1;
            m_state.Save();

            m_asCurrent.Checked = false;
            m_previewListView.View = View.List;
            m_asCurrent = m_asList;
            m_asList.Checked = true;
            m_previewListView.Invalidate ();
            }

        /// <summary>
        /// Empty material and palette names tell the owner the material was removed; Override and
        /// OverrideButtonClicked keep their values.
        /// </summary>
        private void RemoveBoxClicked (object sender, System.EventArgs eventArgs)
            {
            m_materialName = String.Empty;
            m_paletteName = String.Empty;
            m_userControl.Finished ();
            }

        /// <summary>
        /// Sets both flags before calling Finished, so the owner sees an explicit override choice.
        /// </summary>
        private void OverrideOnClicked (object sender, System.EventArgs eventArgs)
            {
            m_override = true;
            m_overrideButtonClicked = true;
            m_userControl.Finished ();
            }

        /// <summary>
        /// Same as Override On, but turns the override off; the material and palette names stay as
        /// they were.
        /// </summary>
        private void OverrideOffClicked (object sender, System.EventArgs eventArgs)
            {
            m_override = false;
            m_overrideButtonClicked = true;
            m_userControl.Finished ();
            }
        #endregion METHODS

        #region WINFORMS DESIGNER WINDOW METHODS

        /// <summary>
        /// Required by the Windows Form Designer
        /// </summary>
        private void InitializeComponent()
            {
            m_paletteLabel = new Label ();
            m_paletteCombo = new ImageComboBox ();
            m_previewListView = new ListView ();
	        m_popUpMenu = new ContextMenu();
	        m_asList = new MenuItem ("List", new EventHandler(HandlePopUp));
	        m_asLargeIcons = new MenuItem ("Large Icons", new EventHandler(HandlePopUp));
	        m_asSmallIcons = new MenuItem ("Small Icons", new EventHandler(HandlePopUp));
	        m_asLargeIconsBox = new PictureBox ();
	        m_asListBox = new PictureBox ();
            m_state = new MaterialControlState ();
            if (m_showRemoveButton)
                m_removeBox = new Button ();
            if (m_showOverrideButtons)
                {
                m_overrideOn = new Button ();
                m_overrideOff = new Button ();
                }
            this.SuspendLayout ();
            System.Drawing.Size iconSize = new System.Drawing.Size (16, 16);
            //
            // Browse as LargeIcons
            //
            Bentley.MicroStation.WinForms.Icon  largeIconButton = new Bentley.MicroStation.WinForms.Icon ("ThumbnailView", IconType.SingleByteIcon, IconStyle.Default, ColorIndex.None, ref iconSize);
            if (null != largeIconButton)
                {
                System.Drawing.Icon  largeIcon = largeIconButton.GetIcon ();
                if (null != largeIcon)
                    m_asLargeIconsBox.Image = largeIcon.ToBitmap ();
                largeIconButton.Dispose ();
                }
            m_asLargeIconsBox.BorderStyle = BorderStyle.Fixed3D;
            m_asLargeIconsBox.Location = new System.Drawing.Point (ApplyAspectRatio(225, "ASPECT_OVERRIDE_MATERIAL_CONTROL_TOPROW"), 10);
            m_asLargeIconsBox.Name = "AsLargeIconsBox";
            m_asLargeIconsBox.Size = new System.Drawing.Size (16, 16);
            m_asLargeIconsBox.TabIndex = 3;
            m_asLargeIconsBox.Click += new EventHandler(AsLargeIconsBoxClicked);
            //
            // Browse as List Icon
            //
            Bentley.MicroStation.WinForms.Icon  listIconButton = new Bentley.MicroStation.WinForms.Icon ("ListView", IconType.SingleByteIcon, IconStyle.Default, ColorIndex.None, ref iconSize);
            if (null != listIconButton)
                {
                System.Drawing.Icon  listIcon = listIconButton.GetIcon ();
                if (null != listIcon)
                    m_asListBox.Image = listIcon.ToBitmap ();
                listIconButton.Dispose ();
                }
            m_asListBox.BorderStyle = BorderStyle.FixedSingle;
            m_asListBox.Location = new System.Drawing.Point (ApplyAspectRatio(245, "ASPECT_OVERRIDE_MATERIAL_CONTROL_TOPROW"), 10);
            m_asListBox.Name = "AsList";
            m_asListBox.Size = new System.Drawing.Size (16, 16);
            m_asListBox.TabIndex = 4;
            m_asListBox.Click += new EventHandler(AsListBoxClicked);
            //
            // Remove applied Material Icon
            //
            if (m_showRemoveButton)
                {
                Bentley.MicroStation.WinForms.Icon  removeIconButton = new Bentley.MicroStation.WinForms.Icon ("Delete", IconType.SingleByteIcon, IconStyle.Default, ColorIndex.None, ref iconSize);
                if (null != removeIconButton)
                    {
                    System.Drawing.Icon  removeIcon = removeIconButton.GetIcon ();
                    if (null != removeIcon)
                        m_removeBox.Image = removeIcon.ToBitmap ();
                    removeIconButton.Dispose ();
                    }
                m_removeBox.Location = new System.Drawing.Point (ApplyAspectRatio(275, "ASPECT_OVERRIDE_MATERIAL_CONTROL_TOPROW"), 10);
                m_removeBox.Name = "Remove";
                m_removeBox.Size = new System.Drawing.Size (16, 16);
                m_removeBox.TabIndex = 4;
                m_removeBox.Click += new EventHandler(RemoveBoxClicked);
                }

            m_popUpMenu.MenuItems.Add(m_asLargeIcons);
            m_popUpMenu.MenuItems.Add(m_asList);
            if (m_state.DisplayAsListView != 0)
                {
                m_asList.Checked = true;
                m_asCurrent = m_asList;
                m_asLargeIconsBox.BorderStyle = BorderStyle.FixedSingle;
                m_asListBox.BorderStyle = BorderStyle.Fixed3D;
                m_previewListView.View = View.List;
                }
            else
                {
                m_asLargeIcons.Checked = true;
                m_asCurrent = m_asLargeIcons;
                }
            // 
            // m_paletteLabel
            // 
            m_paletteLabel.Location = new System.Drawing.Point(4, 10);
            m_paletteLabel.Name = "PaletteLabel";
            m_paletteLabel.Size = new System.Drawing.Size(ApplyAspectRatio(58, "ASPECT_OVERRIDE_MATERIAL_CONTROL_TOPROW"), 16);
            m_paletteLabel.TabIndex = 1;
            m_paletteLabel.Text = GetLocalizedString ("Palette");
            m_paletteLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // m_paletteCombo
            // 
            m_paletteCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            m_paletteCombo.Location = new System.Drawing.Point(ApplyAspectRatio(70, "ASPECT_OVERRIDE_MATERIAL_CONTROL_TOPROW"), 8);
            m_paletteCombo.Name = "PaletteCombo";
            m_paletteCombo.Size = new System.Drawing.Size(ApplyAspectRatio(150, "ASPECT_OVERRIDE_MATERIAL_CONTROL_TOPROW"), 21);
            m_paletteCombo.TabIndex = 2;
            m_paletteCombo.SelectedIndexChanged += new EventHandler (PaletteComboSelectionChanged);
            m_paletteCombo.DropDownWidth = (m_paletteCombo.Size.Width<<1);
            // 
            // m_previewListView
            // 
            m_previewListView.Location = new System.Drawing.Point(4, 35);
            m_previewListView.Name = "PreviewListView";
            m_previewListView.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            if (m_showOverrideButtons)
                m_previewListView.Size = new System.Drawing.Size (m_minimumListViewSize, 290);
            else
                {
                m_previewListView.Size = new System.Drawing.Size (m_minimumListViewSize, 340);
                }
            m_previewListView.GridLines = true;
            m_previewListView.TabIndex = 0;
            m_previewListView.MultiSelect = false;
            m_previewListView.Activation = System.Windows.Forms.ItemActivation.OneClick;
            m_previewListView.Click += new System.EventHandler(this.PreviewListViewSelectionChanged);
            // 
            // ImageInstance
            // 
            m_previewListView.LargeImageList = new System.Windows.Forms.ImageList( new System.ComponentModel.Container() );
            m_previewListView.LargeImageList.ImageSize = new System.Drawing.Size( 72, 72 );
            m_previewListView.LargeImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;

            if (m_showOverrideButtons)
                {
                m_overrideOn.Name = "OverrideOn";
                m_overrideOn.Name = "OverrideOn";
                m_overrideOn.Size = new System.Drawing.Size(ApplyAspectRatio(100, "ASPECT_OVERRIDE_BUTTONS"), 20);
                m_overrideOff.Size = new System.Drawing.Size(ApplyAspectRatio(100, "ASPECT_OVERRIDE_BUTTONS"), 20);
                m_overrideOn.FlatStyle = FlatStyle.Standard;
                m_overrideOff.FlatStyle = FlatStyle.Standard;
                m_overrideOn.Location = new System.Drawing.Point (100, 330);
                m_overrideOff.Location = new System.Drawing.Point (100, 355);
                m_overrideOn.Text = GetLocalizedString ("OverrideOn");
                m_overrideOff.Text = GetLocalizedString ("OverrideOff");
                m_overrideOn.Click += new System.EventHandler (OverrideOnClicked);
                m_overrideOff.Click += new System.EventHandler (OverrideOffClicked);
                }

    	    this.ClientSize = new System.Drawing.Size (m_minimumWindowSize, m_windowHeight);
            this.Controls.Add(m_paletteLabel);
            this.Controls.Add(m_paletteCombo);
            this.Controls.Add(m_previewListView);
            this.Controls.Add(m_asListBox);
            this.Controls.Add(m_asLargeIconsBox);
            this.Controls.Add(m_removeBox);
            if (m_showOverrideButtons)
                {
                this.Controls.Add(m_overrideOn);
                this.Controls.Add(m_overrideOff);
                }
            this.BackColor = m_backColor;
            this.ContextMenu = m_popUpMenu;
            this.Name = "MaterialForm";
            this.Text = "Select Material";
            this.Leave += new System.EventHandler(this.LeaveDropDown);
            this.Resize += new System.EventHandler (this.HandleResize);
	        this.ResumeLayout();
            }
        #endregion
    }
}
