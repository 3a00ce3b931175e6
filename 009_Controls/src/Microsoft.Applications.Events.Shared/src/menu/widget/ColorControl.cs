/*
 * Runs a tabbed color picker that edits one ElementColor object in place and reports back to an
 * IColorControlUser through Finished(true) or Finished(false). The constructor builds only the
 * tabs that the color's SupportedTypes bits and Show properties allow: indexed swatches, true
 * color, color books (only when at least one book exists) and a gradient fill tab (only for an
 * ElementFillColor). The tab handlers write straight into m_elementColor.
 * SynchronizeWithElementColor then pushes the element's RGB back to the true color picker and the
 * preview square, and sets m_synchronizing while it does so. The No Fill checkboxes on the
 * existing tabs are kept in step and switch the color type to None and back, and the gradient
 * preview replaces the plain preview while the fill tab is selected.
 */
namespace Bentley.MicroStation.WinForms.Controls
{

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.UI.Controls.WinForms;
using Color = System.Drawing.Color;
using GradientKeyColor = Bentley.UI.Controls.WinForms.GradientKeyColor;
using Icon = Bentley.MicroStation.WinForms.Icon;

/// <summary>
/// Callers get the edited object back through SelectedColor, which returns the same instance the
/// constructor received. CancelClicked reports whether the Cancel button left its marker since the
/// last synchronization.
/// </summary>
public class ColorControl : UserControl
    {
    /// <summary>
    /// Model passed to each SetIndex call and to the color table constructors.
    /// </summary>
    private ModelReference      m_modelRef;
    /// <summary>
    /// Receives Finished(true) from OK, ByLevel, ByCell and swatch clicks, and Finished(false) from
    /// Cancel; this control only reports through it.
    /// </summary>
    private IColorControlUser   m_controlUser;
    /// <summary>
    /// The caller's color object, edited in place by the handlers. It is assigned only in the
    /// constructor, so the gradient handlers' ElementFillColor casts give the same answer every
    /// time.
    /// </summary>
    private ElementColor        m_elementColor;
    /// <summary>
    /// Clone taken at construction; read only to restore the index and its text when a typed index
    /// is out of range.
    /// </summary>
    private ElementColor        m_saveColor;
    /// <summary>
    /// Set by callers through ByLevelColor; the setter also paints its RGB into the preview square.
    /// </summary>
    private ElementColor        m_byLevelColor;
    /// <summary>
    /// Type restored when No Fill is cleared. It starts as the incoming type, with None replaced by
    /// Indexed, so clearing No Fill on a color that began as no-fill yields an indexed color.
    /// </summary>
    private ColorType           m_lastColorType;

    // Indexed control members.
    private TextBox             m_colorTextBox;
    private ColorTable          m_colorTableControl;
    private Button              m_byLevelButton;
    private Button              m_byCellButton;
    private CheckBox            m_noFillIndexTabCheckbox;

    // True color control members.
    private TrueColorPicker     m_trueColorPicker;
    private CheckBox            m_noFillColorMapTabCheckbox;

    // Color book control members.
    private ComboBox            m_bookNameComboBox;
    private ListBox             m_colorNameListBox;
    private ColorBookStack      m_colorBookStack;
    private TextBox             m_colorNameTextBox;

    // Container for all tabs.
    private TabPage             m_indexTabPage;
    private TabPage             m_trueColorTabPage;
    private TabPage             m_colorBookTabPage;
    private TabControl          m_tabControl;

    // Common control members on color page.
    private ColorDisplay        m_colorDisplayControl;
    /// <summary>
    /// Gradient preview. It shares the preview square's location and size and is swapped into
    /// Controls in place of m_colorDisplayControl while the fill tab is selected.
    /// </summary>
    private GradientDisplayControl m_gradientDisplayControl;
    private Button              m_okButton;
    private Button              m_cancelButton;

    /// <summary>
    /// True while SynchronizeWithElementColor runs or while the index text box is being reset; the
    /// index text handler ignores input while it is set.
    /// </summary>
    private bool                m_synchronizing;
    /// <summary>
    /// Control that triggered the current synchronization, or the Cancel button after Cancel is
    /// clicked. The index text handler uses it to skip its own echo, and CancelClicked compares it
    /// with the Cancel button.
    /// </summary>
    private Control             m_synchronizeSourceControl;

    private CheckBox            m_noFillColorBookTabCheckbox;

    private TabPage             m_fillColorTabPage;
    private Label               m_gradientColorModeLabel;
    private ComboBox            m_gradientColorModeComboBox;
    private Label               m_gradientModeLabel;
    private ComboBox            m_gradientModeComboBox;
    private Label               m_gradientAngleLabel;
    private Label               m_gradientShiftLabel;
    private TextBox             m_gradientAngleTextBox;
    private TextBox             m_gradientShiftTextBox;
    private CheckBox            m_gradientModeInvert;
    private CheckBox            m_gradientModeCenter;
    /// <summary>
    /// Editable key strip on the fill tab; its GradientKeyColors list is the working set that gets
    /// converted into element gradient keys.
    /// </summary>
    private GradientMap         m_gradientMap;
    /// <summary>
    /// Tint slider for single-color gradients, scaled 0 to 100 for a tint of 0.0 to 1.0.
    /// </summary>
    private HScrollBar          m_gradientTintHScrollBar;
    private CheckBox            m_noFillGradientTabCheckbox;
    /// <summary>
    /// Re-entrancy guard for NoFillCheckbox_CheckedChanged, because setting the other tabs'
    /// checkboxes raises that same handler.
    /// </summary>
    private bool m_processingCheckboxChange;

    // ustation.dll, forwarded to the host
    static bool mdlLevelList_allowByCell () { return Mdl.mdlLevelList_allowByCell (); }

    /// <summary>
    /// Host queries read once in the constructor to decide whether the ByLevel and ByCell buttons
    /// are created at all.
    /// </summary>
    static bool mdlLevelList_allowByLevel () { return Mdl.mdlLevelList_allowByLevel (); }

/// <summary>
/// Builds the whole UI from currentColor's flags, and the order matters. Tabs are created first,
/// then the preview is synced and a tab is chosen. The book page is added only after its combo is
/// filled, the gradient page is appended last, and the tab-change handler is attached at the very
/// end so these setup selections don't trigger it.
/// </summary>
public ColorControl(ModelReference modelRef, ElementColor currentColor, IColorControlUser controlUser)
    {
    m_modelRef      = modelRef;
    m_elementColor  = currentColor;
    m_saveColor     = (ElementColor) currentColor.Clone();
    m_controlUser   = controlUser;
    m_lastColorType = currentColor.Type;

    if (ColorType.None == m_lastColorType)
        m_lastColorType = ColorType.Indexed;

    this.Size = new System.Drawing.Size (345, 410);
    this.BackColor = System.Drawing.Color.FromKnownColor (System.Drawing.KnownColor.Control);

    // The four icons are added in a fixed order (swatches, true color, books, fill) because the
    // tab pages refer to them by ImageIndex 0 to 3.
    ImageList imageList = new ImageList();
    imageList.ImageSize = new System.Drawing.Size (24, 24);
    imageList.ColorDepth = ColorDepth.Depth32Bit;
    Icon icon;

    // Each icon prefers its bitmap, which is copied into a new Bitmap before the Icon is disposed;
    // otherwise it falls back to the icon form.
    icon = new Icon (IconType.Icon, IconId.Swatches24, null, IconStyle.Normal, ColorIndex.Background, ColorIndex.Foreground);
    if (icon.GetBitmap () != null)
        imageList.Images.Add (new System.Drawing.Bitmap(icon.GetBitmap ()));
    else if (icon.GetIcon () != null)
        imageList.Images.Add (icon.GetIcon ());
    icon.Dispose ();

    icon = new Icon (IconType.Icon, IconId.TrueColor24, null, IconStyle.Normal, ColorIndex.Background, ColorIndex.Foreground);
    if (icon.GetBitmap () != null)
        imageList.Images.Add (new System.Drawing.Bitmap(icon.GetBitmap ()));
    else if (icon.GetIcon () != null)
        imageList.Images.Add (icon.GetIcon ());
    icon.Dispose ();

    icon = new Icon (IconType.Icon, IconId.ColorBooks24, null, IconStyle.Normal, ColorIndex.Background, ColorIndex.Foreground);
    if (icon.GetBitmap () != null)
        imageList.Images.Add (new System.Drawing.Bitmap(icon.GetBitmap ()));
    else if (icon.GetIcon () != null)
        imageList.Images.Add (icon.GetIcon ());
    icon.Dispose ();

    icon = new Icon (IconType.Icon, IconId.FillTab24, null, IconStyle.Normal, ColorIndex.Background, ColorIndex.Foreground);
    if (icon.GetBitmap () != null)
        imageList.Images.Add (new System.Drawing.Bitmap(icon.GetBitmap ()));
    else if (icon.GetIcon () != null)
        imageList.Images.Add (icon.GetIcon ());
    icon.Dispose ();

    m_synchronizeSourceControl = null;
    m_synchronizing = false;

    // The indexed tab needs both the Indexed bit and ShowIndexedTab. When either is missing, the
    // indexed fields stay null, and SynchEnabledStateWithCheckbox null-checks each of them.
    if (0 != (currentColor.SupportedTypes & ElementColor.SupportedType.Indexed) && currentColor.ShowIndexedTab)
        {
        // A no-fill color (type None) starts with this tab's editing controls disabled; the No
        // Fill checkbox stays usable to turn them back on.
        bool indexTabControlsEnabled = (ColorType.None != currentColor.Type);

        m_indexTabPage = new TabPage();
        m_indexTabPage.Name      = "indexTabPage";
        m_indexTabPage.Size      = new System.Drawing.Size (250, 390);
        m_indexTabPage.TabIndex  = 0;
        m_indexTabPage.ImageIndex = 0;

        m_colorTextBox = new TextBox();
        m_colorTextBox.Location  = new System.Drawing.Point (5, 5);
        m_colorTextBox.Width     = 50;
        m_colorTextBox.Name      = "ColorText";
        m_colorTextBox.TabIndex  = 1;
        m_colorTextBox.Text      = GetColorText (m_elementColor);
        // The typed index is committed on LostFocus rather than on each keystroke, so partial
        // input such as "2" on the way to "25" is not applied.
        m_colorTextBox.LostFocus+= new System.EventHandler(this.ColorTextBox_TextChanged);
        m_colorTextBox.Enabled   = indexTabControlsEnabled;
        m_indexTabPage.Controls.Add (m_colorTextBox);

        // A grayscale color gets the grayscale variant of the swatch table; any other type gets
        // the standard table.
        if (ColorType.Grayscale == (ColorType) currentColor.Type)
            m_colorTableControl = new GrayscaleColorTable(modelRef, m_elementColor);
        else
            m_colorTableControl = new ColorTable (modelRef, m_elementColor);

        m_colorTableControl.Location        = new System.Drawing.Point (5, 30);
        m_colorTableControl.TabIndex        = 2;
        m_colorTableControl.Size            = new System.Drawing.Size (225, 225);
        m_colorTableControl.ForeColorChanged+= new System.EventHandler(this.ColorTableColorChanged);
        m_colorTableControl.Enabled         = indexTabControlsEnabled;

        m_indexTabPage.Controls.Add (m_colorTableControl);

        // The ByLevel button needs three things: the host allows it, the NoByLevel bit is clear,
        // and ShowByLevelButton is set.
        if (mdlLevelList_allowByLevel () && 0 == (currentColor.SupportedTypes & ElementColor.SupportedType.NoByLevel) && currentColor.ShowByLevelButton)
            {
            m_byLevelButton = new Button();
            m_byLevelButton.Location = new System.Drawing.Point (5, 265);
            m_byLevelButton.Name = "ByLevelButton";
            m_byLevelButton.TabIndex = 3;
            m_byLevelButton.Text = GetLocalizedString ("ByLevel");
            m_byLevelButton.FlatStyle = FlatStyle.System;
            m_byLevelButton.Click += new System.EventHandler(this.ByLevelButtonClick);
            m_byLevelButton.Enabled = indexTabControlsEnabled;

            m_indexTabPage.Controls.Add (m_byLevelButton);
            }

        // The ByCell button has no Show property; it depends only on the host and the NoByCell
        // bit.
        if (mdlLevelList_allowByCell () && 0 == (currentColor.SupportedTypes & ElementColor.SupportedType.NoByCell))
            {
            m_byCellButton = new Button();
            m_byCellButton.Location = new System.Drawing.Point (5, 295);
            m_byCellButton.Name    = "ByCellButton";
            m_byCellButton.TabIndex = 4;
            m_byCellButton.Text    = GetLocalizedString ("ByCell");
            m_byCellButton.FlatStyle = FlatStyle.System;
            m_byCellButton.Click+= new System.EventHandler(this.ByCellButtonClick);
            m_byCellButton.Enabled = indexTabControlsEnabled;

            m_indexTabPage.Controls.Add (m_byCellButton);
            }

        // The No Fill checkbox exists only when the NoFill bit is set, and its initial state
        // mirrors whether the color is currently type None.
        if (0 != (currentColor.SupportedTypes & ElementColor.SupportedType.NoFill))
            {
            m_noFillIndexTabCheckbox = new CheckBox ();
            m_noFillIndexTabCheckbox.Location = new System.Drawing.Point (5, 345);
            m_noFillIndexTabCheckbox.Width = 190;
            m_noFillIndexTabCheckbox.Name = "NoFill";
            m_noFillIndexTabCheckbox.TabIndex = 3;
            m_noFillIndexTabCheckbox.FlatStyle = FlatStyle.System;
            m_noFillIndexTabCheckbox.Text = GetLocalizedString ("NoFill");
            m_noFillIndexTabCheckbox.Checked = (ColorType.None == currentColor.Type);
            m_noFillIndexTabCheckbox.CheckedChanged+= new System.EventHandler(this.NoFillCheckbox_CheckedChanged);

            m_indexTabPage.Controls.Add (m_noFillIndexTabCheckbox);
            }
        }
    // The true color tab follows the same pattern: the TrueColor bit plus ShowTrueColorTab.
    if (0 != (currentColor.SupportedTypes & ElementColor.SupportedType.TrueColor) && currentColor.ShowTrueColorTab)
        {
        bool         trueColorTabControlsEnabled = (ColorType.None != currentColor.Type);

        m_trueColorTabPage = new TabPage();
        m_trueColorTabPage.Name      = "trueColorTabPage";
        m_trueColorTabPage.Size      = new System.Drawing.Size (250, 405);
        m_trueColorTabPage.TabIndex  = 0;
        m_trueColorTabPage.ImageIndex = 1;

        // The picker starts at the current RGB, and its ValueChanged event writes each change
        // straight into the element and the preview.
        m_trueColorPicker = new TrueColorPicker (currentColor.RGB);
        m_trueColorPicker.ValueChanged+= new System.EventHandler(this.TrueColorChanged);
        // The picker's enabled state goes through its own SynchEnabledStateWithCheckbox method,
        // here and in this control's method of the same name, instead of a plain Enabled
        // assignment.
        m_trueColorPicker.SynchEnabledStateWithCheckbox (trueColorTabControlsEnabled);

        m_trueColorTabPage.Controls.Add (m_trueColorPicker);

        if (0 != (currentColor.SupportedTypes & ElementColor.SupportedType.NoFill))
            {
            m_noFillColorMapTabCheckbox = new CheckBox ();
            m_noFillColorMapTabCheckbox.Location = new System.Drawing.Point (5, 345);
            m_noFillColorMapTabCheckbox.Width = 190;
            m_noFillColorMapTabCheckbox.Name = "NoFill";
            m_noFillColorMapTabCheckbox.TabIndex = 3;
            m_noFillColorMapTabCheckbox.FlatStyle = FlatStyle.System;
            m_noFillColorMapTabCheckbox.Text = GetLocalizedString ("NoFill");
            m_noFillColorMapTabCheckbox.Checked = (ColorType.None == currentColor.Type);
            m_noFillColorMapTabCheckbox.CheckedChanged+= new System.EventHandler(this.NoFillCheckbox_CheckedChanged);

            m_trueColorTabPage.Controls.Add (m_noFillColorMapTabCheckbox);
            }
        }
    // The color book page is built now but added to the tab control only later, once
    // BookNameComboBoxPopulate finds at least one book.
    if (0 != (currentColor.SupportedTypes & ElementColor.SupportedType.ColorBook) && currentColor.ShowBookTab)
        {
        bool        colorBookTabControlsEnabled = (ColorType.None != currentColor.Type);

        m_colorBookTabPage = new TabPage();
        m_colorBookTabPage.Name      = "colorBookTabPage";
        m_colorBookTabPage.Size      = new System.Drawing.Size (250, 395);
        m_colorBookTabPage.TabIndex  = 0;
        m_colorBookTabPage.ImageIndex = 2;

        m_bookNameComboBox = new ComboBox();
        m_bookNameComboBox.Location = new System.Drawing.Point (5, 5);
        m_bookNameComboBox.Width = 190;
        m_bookNameComboBox.Name = "BookNameComboBox";
        m_bookNameComboBox.TabIndex = 1;
        m_bookNameComboBox.SelectedIndexChanged+= new System.EventHandler(this.BookNameComboBox_SelectedIndexChanged);
        m_bookNameComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        m_bookNameComboBox.MaxDropDownItems = 15;
        m_bookNameComboBox.Enabled = colorBookTabControlsEnabled;

        m_colorBookTabPage.Controls.Add (m_bookNameComboBox);

        m_colorNameListBox = new ListBox();
        m_colorNameListBox.Location = new System.Drawing.Point (5, 35);
        m_colorNameListBox.Width = 190;
        m_colorNameListBox.Height = 200;
        m_colorNameListBox.Name = "ColorNameListBox";
        m_colorNameListBox.TabIndex = 2;
        m_colorNameListBox.SelectedIndexChanged+= new System.EventHandler(this.ColorNameListBox_SelectedIndexChanged);
        // Owner drawn so that each entry is painted as a swatch of its own color; see
        // ColorNameListBox_DrawItem.
        m_colorNameListBox.DrawMode = DrawMode.OwnerDrawFixed;
        m_colorNameListBox.DrawItem+= new System.Windows.Forms.DrawItemEventHandler (this.ColorNameListBox_DrawItem);
        m_colorNameListBox.Enabled = colorBookTabControlsEnabled;

        m_colorBookTabPage.Controls.Add (m_colorNameListBox);

        // The stack is given the list box at construction, and its BookName and SelectedIndex are
        // kept in step with the combo and the list by the handlers below.
        m_colorBookStack = new ColorBookStack (m_colorNameListBox);
        m_colorBookStack.Location = new System.Drawing.Point (210, 35);
        m_colorBookStack.TabIndex = 3;
        m_colorBookStack.Size = new System.Drawing.Size (21, 200);
        m_colorBookStack.Enabled = colorBookTabControlsEnabled;

        m_colorBookTabPage.Controls.Add (m_colorBookStack);

        m_colorNameTextBox = new TextBox();
        m_colorNameTextBox.Location = new System.Drawing.Point (5, 250);
        m_colorNameTextBox.Width = 190;
        m_colorNameTextBox.Name = "ColorNameText";
        m_colorNameTextBox.TabIndex = 4;
        m_colorNameTextBox.Text = "";
        // Also committed on LostFocus; the handler applies the list's selected entry, not the
        // typed text.
        m_colorNameTextBox.LostFocus+= new System.EventHandler(this.ColorNameTextBox_TextChanged);
        m_colorNameTextBox.Enabled = colorBookTabControlsEnabled;

        m_colorBookTabPage.Controls.Add (m_colorNameTextBox);

        if (0 != (currentColor.SupportedTypes & ElementColor.SupportedType.NoFill))
            {
            m_noFillColorBookTabCheckbox = new CheckBox ();
            m_noFillColorBookTabCheckbox.Location = new System.Drawing.Point (5, 345);
            m_noFillColorBookTabCheckbox.Width = 190;
            m_noFillColorBookTabCheckbox.Name = "NoFill";
            m_noFillColorBookTabCheckbox.TabIndex = 3;
            m_noFillColorBookTabCheckbox.FlatStyle = FlatStyle.System;
            m_noFillColorBookTabCheckbox.Text = GetLocalizedString ("NoFill");
            m_noFillColorBookTabCheckbox.Checked = (ColorType.None == currentColor.Type);
            m_noFillColorBookTabCheckbox.CheckedChanged+= new System.EventHandler(this.NoFillCheckbox_CheckedChanged);

            m_colorBookTabPage.Controls.Add (m_noFillColorBookTabCheckbox);
            }
        }

    // Only the indexed and true color pages are added here, in that order. The book and fill pages
    // are appended later, so the final tab order is index, true color, book, fill for whichever of
    // them exist.
    m_tabControl = new TabControl();
    m_tabControl.Location = new System.Drawing.Point (0, 0);
    m_tabControl.Name = "tabControl";
    m_tabControl.SelectedIndex = 0;
    m_tabControl.Size = new System.Drawing.Size (250, 405);
    m_tabControl.TabIndex = 0;
    if (m_indexTabPage != null)
        m_tabControl.Controls.Add (m_indexTabPage);
    if (m_trueColorTabPage != null)
        m_tabControl.Controls.Add (m_trueColorTabPage);
    m_tabControl.ImageList = imageList;

    this.Controls.Add (m_tabControl);

    // SelectedColor returns m_elementColor, so the preview starts at the incoming color's RGB.
    m_colorDisplayControl = new ColorDisplay (SelectedColor.RGB); 
    m_colorDisplayControl.Location = new System.Drawing.Point (260, 50);
    m_colorDisplayControl.Size = new System.Drawing.Size (72, 72);
    m_colorDisplayControl.CreateBitmap ();
    this.Controls.Add (m_colorDisplayControl);

    m_okButton = new Button();
    m_okButton.Location = new System.Drawing.Point (260, 200);
    m_okButton.Name = "OkButton";
    m_okButton.TabIndex = 4;
    m_okButton.Text = GetLocalizedString ("OK");
    m_okButton.FlatStyle = FlatStyle.System;
    m_okButton.Click += new System.EventHandler(this.OkButtonClick);

    this.Controls.Add (m_okButton);

    m_cancelButton = new Button();
    m_cancelButton.Location = new System.Drawing.Point (260, 230);
    m_cancelButton.Name    = "CancelButton";
    m_cancelButton.TabIndex = 5;
    m_cancelButton.Text    = GetLocalizedString ("Cancel");
    m_cancelButton.FlatStyle = FlatStyle.System;
    m_cancelButton.Click+= new System.EventHandler(this.CancelButtonClick);

    this.Controls.Add (m_cancelButton);

    // synchronize the controls and action with the input element color 
    SynchronizeWithElementColor (null);

    // Tab choice: a ByLevel or ByCell source opens the indexed tab, and otherwise the color type
    // decides. A book or fill color is selected again below once its page has been added.
    if ((ColorSource.ByLevel == m_elementColor.Source) || (ColorSource.ByCell == m_elementColor.Source))
        m_tabControl.SelectedTab = m_indexTabPage;
    else if (ColorType.Indexed == m_elementColor.Type)
        m_tabControl.SelectedTab = m_indexTabPage;
    else if (ColorType.True == m_elementColor.Type)
        m_tabControl.SelectedTab = m_trueColorTabPage;
    else if (ColorType.Book== m_elementColor.Type)
        m_tabControl.SelectedTab = m_colorBookTabPage;

    // Filling the combo selects a book, which raises BookNameComboBox_SelectedIndexChanged and
    // fills the name list. With no books the page is never added.
    if (null != m_colorBookTabPage && BookNameComboBoxPopulate())
        {
        m_tabControl.Controls.Add (m_colorBookTabPage);

        if (ColorType.Book == m_elementColor.Type)
            m_tabControl.SelectedTab = m_colorBookTabPage;
        }

    // The fill tab needs the Gradient bit, ShowGradientTab and an ElementFillColor. In the last
    // case AddGradientTab returns false without adding a page, and m_fillColorTabPage stays null.
    if (0 != (currentColor.SupportedTypes & ElementColor.SupportedType.Gradient) && currentColor.ShowGradientTab)
        {
        AddGradientTab (m_tabControl);

        if (ColorType.FillColor == m_elementColor.Type)
            {
            m_tabControl.SelectedTab = m_fillColorTabPage;
            // The tab-change handler is not attached yet, so the preview swap for an initially
            // selected fill tab is done here by hand.
            if (null != m_colorDisplayControl && this.Controls.Contains(m_colorDisplayControl))
                this.Controls.Remove(m_colorDisplayControl);
            if (null != m_gradientDisplayControl && !this.Controls.Contains(m_gradientDisplayControl))
                this.Controls.Add(m_gradientDisplayControl);
            }
        }

    m_tabControl.SelectedIndexChanged+= new System.EventHandler(this.m_tabControl_SelectedIndexChanged);
}

/// <summary>
/// Swaps the preview squares by page Name, so "FillColorTabPage" must match the name set in
/// AddGradientTab. The Contains checks keep each add and remove from happening twice however often
/// the tabs change.
/// </summary>
void m_tabControl_SelectedIndexChanged(object sender, EventArgs e)
    {
    if (m_tabControl.SelectedTab.Name.Equals("FillColorTabPage", System.StringComparison.Ordinal))
        {
        if (null != m_colorDisplayControl && this.Controls.Contains(m_colorDisplayControl))
            this.Controls.Remove(m_colorDisplayControl);
        if (null != m_gradientDisplayControl && !this.Controls.Contains(m_gradientDisplayControl))
            this.Controls.Add(m_gradientDisplayControl);
        }
    else
        {
        if (null != m_gradientDisplayControl && this.Controls.Contains(m_gradientDisplayControl))
            this.Controls.Remove(m_gradientDisplayControl);
        if (null != m_colorDisplayControl && !this.Controls.Contains(m_colorDisplayControl))
            this.Controls.Add(m_colorDisplayControl);

        }
    }

/// <summary>
/// Returns the live object the constructor received, with all edits already applied.
/// </summary>
public ElementColor SelectedColor {get{return m_elementColor;}}
/// <summary>
/// Setting it paints the by-level color into the preview, which exists once the constructor has
/// run.
/// </summary>
public ElementColor ByLevelColor
    {
    set
        {
        m_byLevelColor = value;
        m_colorDisplayControl.Color = m_byLevelColor.RGB;
        }

    get
        {
        return m_byLevelColor;
        }
    }

/// <summary>
/// Formats a color for the index text box: ByLevel becomes "-1", ByCell becomes "-2", and anything
/// else becomes the numeric Index, so index 7 gives "7". ColorTextBox_TextChanged accepts the same
/// two negative codes back.
/// </summary>
string GetColorText (ElementColor color)
    {
    string s;
    if (ColorSource.ByLevel == color.Source)
        s = "-1";
    else if (ColorSource.ByCell == color.Source)
        s = "-2";
    else
        {
        int colorValue = (int) color.Index;
        s = colorValue.ToString();
        }

    return s;
    }

/// <summary>
/// Marks the color as an indexed ByLevel color and finishes at once with acceptance; there is no
/// separate OK step.
/// </summary>
void ByLevelButtonClick(object sender, EventArgs e)
    {
    m_elementColor.Source = ColorSource.ByLevel;
    m_elementColor.Type   = ColorType.Indexed;

    m_controlUser.Finished (true);
    }

/// <summary>
/// Same as ByLevel, but with the ByCell source.
/// </summary>
void ByCellButtonClick(object sender, EventArgs e)
    {
    m_elementColor.Source = ColorSource.ByCell;
    m_elementColor.Type   = ColorType.Indexed;

    m_controlUser.Finished (true);
    }

/// <summary>
/// The fill tab's mode and keys are written into the element only when OK is pressed on that tab
/// with No Fill cleared. The checkbox is read only after the tab test, and AddGradientTab creates
/// it together with the page.
/// </summary>
void OkButtonClick(object sender, EventArgs e)
    {
    if (m_fillColorTabPage == m_tabControl.SelectedTab && !m_noFillGradientTabCheckbox.Checked)
        SyncGradientColor();

    m_controlUser.Finished (true);
    }

/// <summary>
/// Makes the element a FillColor gradient with the mode shown in the combo. If the element holds no
/// keys yet, the color mode handler is run by hand so that it stores the map's keys.
/// </summary>
void SyncGradientColor()
    {
    Bentley.Internal.MicroStation.Elements.ElementFillColor fillElementColor = m_elementColor as Bentley.Internal.MicroStation.Elements.ElementFillColor;
    if (fillElementColor == null)
        return;

    if (Bentley.Internal.MicroStation.Elements.ColorType.FillColor != fillElementColor.Type)
        fillElementColor.Type = Bentley.Internal.MicroStation.Elements.ColorType.FillColor;

    // Combo items carry the mode as an int, which is narrowed through byte to the element's
    // GradientMode.
    Bentley.Internal.MicroStation.Elements.GradientMode currentGradientMode = (Bentley.Internal.MicroStation.Elements.GradientMode)(byte)((GradientComboBoxItem)m_gradientModeComboBox.SelectedItem).IntValue;
    if (fillElementColor.GradientMode != currentGradientMode)
        {
        fillElementColor.GradientMode = currentGradientMode;
        }
    if (0 >= fillElementColor.NumGradientKeys)
        GradientColorModeComboBox_SelectedIndexChanged(m_gradientColorModeComboBox, new System.EventArgs());
    }

/// <summary>
/// Leaves a marker in m_synchronizeSourceControl for CancelClicked, then finishes without
/// acceptance. Edits already written into the element are not undone here.
/// </summary>
void CancelButtonClick(object sender, EventArgs e)
    {
    m_synchronizeSourceControl = m_cancelButton;
    m_controlUser.Finished (false);
    }

/// <summary>
/// True once Cancel has been clicked, until a later SynchronizeWithElementColor resets the marker
/// to null.
/// </summary>
public bool CancelClicked ()
    {
    return m_synchronizeSourceControl == m_cancelButton;
    }

/// <summary>
/// Enables or disables the editing controls of each tab that exists, null-checking every field
/// because tabs are optional. The No Fill checkboxes are not touched, so they stay clickable to
/// undo no-fill.
/// </summary>
private void SynchEnabledStateWithCheckbox (bool state)
    {
    if (null != m_colorTextBox)
        m_colorTextBox.Enabled = state;

    if (null != m_colorTableControl)
        m_colorTableControl.Enabled = state;

    if (null != m_byLevelButton)
        m_byLevelButton.Enabled = state;

    if (null != m_byCellButton)
        m_byCellButton.Enabled = state;

    if (null != m_trueColorPicker)
        m_trueColorPicker.SynchEnabledStateWithCheckbox(state);

    if (null != m_bookNameComboBox)
        m_bookNameComboBox.Enabled = state;

    if (null != m_colorNameListBox)
        m_colorNameListBox.Enabled = state;

    if (null != m_colorBookStack)
        m_colorBookStack.Enabled = state;

    if (null != m_colorNameTextBox)
        m_colorNameTextBox.Enabled = state;

    if (null != m_gradientColorModeLabel)
        m_gradientColorModeLabel.Enabled = state;

    if (null != m_gradientColorModeComboBox)
        m_gradientColorModeComboBox.Enabled = state;

    if (null != m_gradientModeLabel)
        m_gradientModeLabel.Enabled = state;

    if (null != m_gradientModeComboBox)
        m_gradientModeComboBox.Enabled = state;

    if (null != m_gradientAngleLabel)
        m_gradientAngleLabel.Enabled = state;

    if (null != m_gradientAngleTextBox)
        m_gradientAngleTextBox.Enabled = state;

    if (null != m_gradientModeInvert)
        m_gradientModeInvert.Enabled = state;

    if (null != m_gradientModeCenter)
        m_gradientModeCenter.Enabled = state;

    if (null != m_gradientMap)
        m_gradientMap.Enabled = state;

    if (null != m_gradientTintHScrollBar)
        m_gradientTintHScrollBar.Enabled = state;
    }

/// <summary>
/// Handles a click on any tab's No Fill checkbox. Checking it saves the current type and sets None,
/// and clearing it restores the saved type, so a True color becomes None and then True again. The
/// other tabs' checkboxes are then set to match.
/// </summary>
private void NoFillCheckbox_CheckedChanged(object sender, System.EventArgs e)
    {
    CheckBox thisBox = sender as CheckBox;
    // Returns at once for the nested events raised by the mirroring below.
    if (thisBox == null || m_processingCheckboxChange)
        return;

    bool      checkState = thisBox.Checked;
    m_processingCheckboxChange = true;

    SynchEnabledStateWithCheckbox (!checkState);

    if (checkState)
        {
        m_lastColorType = m_elementColor.Type;
        m_elementColor.Type = ColorType.None;
        }
    else
        m_elementColor.Type = m_lastColorType;

    // Setting Checked raises this handler again for each mirrored box, and the guard flag makes
    // those calls return without touching the type.
    if (null != m_noFillIndexTabCheckbox && sender != m_noFillIndexTabCheckbox)
        m_noFillIndexTabCheckbox.Checked = checkState;

    if (null != m_noFillColorMapTabCheckbox && sender != m_noFillColorMapTabCheckbox)
        m_noFillColorMapTabCheckbox.Checked = checkState;

    if (null != m_noFillColorBookTabCheckbox && sender != m_noFillColorBookTabCheckbox)
        m_noFillColorBookTabCheckbox.Checked = checkState;

    if (null != m_noFillGradientTabCheckbox && sender != m_noFillGradientTabCheckbox)
        m_noFillGradientTabCheckbox.Checked = checkState;

    m_processingCheckboxChange = false;
    }

/// <summary>
/// Runs when the index text box loses focus. Valid input is 0 to 255, or -1 and -2 for ByLevel and
/// ByCell; anything else restores the saved index.
/// </summary>
private void ColorTextBox_TextChanged(object sender, System.EventArgs e)
    {
    // Skips the case where the text box is itself the source of the current synchronization.
    if (m_colorTextBox == m_synchronizeSourceControl)
        return;

    int          colorValue;
    string       colorText = m_colorTextBox.Text;

    try
        {
        // Empty text is ignored, and so is any event raised while the box is being reset below.
        if (!m_synchronizing && colorText.Length > 0)
            {
            colorValue = 0;
            try
                {
                // Text that is not a number throws FormatException, which the outer catch
                // swallows, and the element is left unchanged. A number too large for int, such as
                // "99999999999", becomes int.MaxValue and so fails the range test.
                colorValue = int.Parse (colorText);
                }
            catch (System.OverflowException)
                {
                colorValue = int.MaxValue;
                }

            // For example, "12" passes index 12 to SetIndex, "-1" is passed as is, and "300" falls
            // to the error branch.
            if ((colorValue >= 0 && colorValue <= 255) ||
                (colorValue == -1 || colorValue == -2))
                {
                m_elementColor.SetIndex (colorValue, m_modelRef);
                SynchronizeWithElementColor (m_colorTextBox);
                }
            else
                {
                // After the error message the text is put back to the saved color's form under the
                // synchronizing flag. The saved index is then applied, so the element and the text
                // agree again.
                m_synchronizing = true;
                Bentley.MicroStation.Application.MessageCenter.ShowErrorMessage (GetLocalizedString ("BadColorText"), GetLocalizedString ("BadColorTextDetail"), false);
                m_colorTextBox.Text = GetColorText (m_saveColor);
                m_synchronizing = false;

                m_elementColor.SetIndex (m_saveColor.Index, m_modelRef);
                SynchronizeWithElementColor (m_colorTextBox);
                }
            }
        }
    catch (System.FormatException)
        {
        }
    }

/// <summary>
/// A swatch pick is applied and finishes with acceptance immediately.
/// </summary>
private void ColorTableColorChanged(object sender, System.EventArgs e)
    {
    m_elementColor.SetIndex (m_colorTableControl.SelectedColorIndex, m_modelRef);

    m_controlUser.Finished (true);
    }

/// <summary>
/// Copies each picker change into the element and the preview without finishing; OK confirms it.
/// </summary>
private void TrueColorChanged(object sender, System.EventArgs e)
    {
    System.Drawing.Color   newColor = m_trueColorPicker.SelectedColor;

    m_elementColor.RGB = newColor;
    m_colorDisplayControl.Color = newColor;
    }

/// <summary>
/// Pushes the element's RGB out to the picker and the preview. changeSourceControl is recorded for
/// the duration so the originating control can recognize its own echo, and the flag tells the index
/// text handler to ignore events.
/// </summary>
private void SynchronizeWithElementColor (Control changeSourceControl)
    {
    System.Drawing.Color    newColor = m_elementColor.RGB;

    m_synchronizeSourceControl = changeSourceControl;
    m_synchronizing = true;

    // This is the same condition that created the picker, since the element is the constructor's
    // currentColor, so the picker exists whenever this branch runs.
    if (0 != (m_elementColor.SupportedTypes & ElementColor.SupportedType.TrueColor) && m_elementColor.ShowTrueColorTab)
        m_trueColorPicker.SelectedColor = newColor;

    // Update the preview button.
    if (null != m_colorDisplayControl && m_colorDisplayControl.Visible)
        {
        m_colorDisplayControl.Color = newColor;
        m_colorDisplayControl.CreateBitmap ();
        }

    // Clearing the source here also clears the Cancel marker, so CancelClicked turns false after
    // any later synchronization.
    m_synchronizeSourceControl = null;
    m_synchronizing = false;
    }

/// <summary>
/// Fills the book combo from a ColorBookEnumerator and selects the element's current book, or the
/// first book. Returns false when there are no books, which keeps the book page out of the tab
/// control.
/// </summary>
private bool BookNameComboBoxPopulate()
    {
    int matchedBookIndex = -1;

    // A book name is matched only when the element is a Book color; otherwise the first book gets
    // selected.
    string currentBookName = (ColorType.Book == m_elementColor.Type) ? m_elementColor.BookName : null;

    int numBook = 0;
    m_bookNameComboBox.Items.Clear();
    using (ColorBookEnumerator books = new ColorBookEnumerator())
        {
        // The early return leaves the combo empty, and the using block still disposes the
        // enumerator.
        if (0 >= books.Count)
            return false;

        if (0 < books.Count)
            {
            while (books.MoveNext())
                {
                ColorBook book = books.Current;
                m_bookNameComboBox.Items.Add (book);
                // Only the first book with a matching name is taken, and its index comes from the
                // enumerator's CurrentIndex.
                if ((matchedBookIndex < 0) && (null != currentBookName) && book.Name.Equals(currentBookName))
                    matchedBookIndex = books.CurrentIndex;

                numBook++;
                }
            }
        }
    // Setting SelectedIndex raises BookNameComboBox_SelectedIndexChanged, which fills the color
    // name list for that book.
    if (matchedBookIndex >= 0)
        m_bookNameComboBox.SelectedIndex = matchedBookIndex;
    else if (0 < numBook)
        m_bookNameComboBox.SelectedIndex = 0;

    return true;
    }

/// <summary>
/// Rebuilds the gradient keys for the chosen color mode (index 0 single color, 1 two colors,
/// anything else multiple colors). It then applies the keys to the map, the preview and the
/// element. The element receives numKeys keys, so in single mode the map shows two keys but the
/// element stores only the first.
/// </summary>
private void GradientColorModeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    GradientComboBoxItem gradientItem = m_gradientColorModeComboBox.SelectedItem as GradientComboBoxItem;
    if (null != gradientItem)
        {
        // Gradient tint only applies if selected map mode is [Single Color] Mode.
        m_gradientTintHScrollBar.Visible = 0 == gradientItem.IntValue ? true : false;

        Bentley.Internal.MicroStation.Elements.ElementFillColor fillColor = m_elementColor as Bentley.Internal.MicroStation.Elements.ElementFillColor;
        if (null != fillColor)
            {
            List<GradientKeyColor> keys = m_gradientMap.GradientKeyColors;

            int numKeys = -1;
            Bentley.Internal.MicroStation.Elements.GradientKeyColor[] colors;

            switch (m_gradientColorModeComboBox.SelectedIndex)
                {
                case 0:
                    m_gradientModeInvert.Checked = false;

                    // A negative tint is treated as 0, which GetSecondColorFromTint turns into
                    // black.
                    float tint = 0.0 <= fillColor.GradientTint ? (float)fillColor.GradientTint : 0.0f;
                    numKeys = 1;
                    keys = new List<GradientKeyColor>(2);
                    keys.Add(m_gradientMap.GradientKeyColors[0]);

                    Color secondKeyColor = GetSecondColorFromTint(keys[0].KeyColor, tint);

                    // The second key is derived from the first, fixed at location 1.0 and made
                    // ReadOnly, so the user edits only the first color while the tint slider
                    // changes the second.
                    keys.Add(new GradientKeyColor(secondKeyColor, 1.0, 0));
                    keys[1].ReadOnly = true;

                    // Only the first key goes into the element, with its location, R, G, B, book
                    // name and color name copied.
                    colors = new Bentley.Internal.MicroStation.Elements.GradientKeyColor[1];
                    colors[0] = new Bentley.Internal.MicroStation.Elements.GradientKeyColor(keys[0].KeyLocation, keys[0].KeyColor.R, keys[0].KeyColor.G, keys[0].KeyColor.B);
                    ((Bentley.Internal.MicroStation.Elements.ElementColor)colors[0]).BookName = keys[0].ColorBookName;
                    ((Bentley.Internal.MicroStation.Elements.ElementColor)colors[0]).ColorName = keys[0].ColorName;

                    m_gradientMap.MaximumNumberOfKeys = 2;
                    if (!m_gradientTintHScrollBar.Visible)
                        m_gradientTintHScrollBar.Visible = true;
                    m_gradientModeInvert.Enabled = false;
                    break;

                case 1:

                    numKeys = 2;
                    keys = new List<GradientKeyColor>(2);
                    keys.Add(m_gradientMap.GradientKeyColors[0]);
                    // Two-color mode keeps the first and last map keys. Of four keys at 0, 0.3,
                    // 0.6 and 1.0, it keeps the ones at 0 and 1.0 and drops the middle ones.
                    keys.Add(m_gradientMap.GradientKeyColors[m_gradientMap.GradientKeyColors.Count - 1]);
                    keys[1].ReadOnly = false;

                    colors = new Bentley.Internal.MicroStation.Elements.GradientKeyColor[2];
                    colors[0] = new Bentley.Internal.MicroStation.Elements.GradientKeyColor(keys[0].KeyLocation, keys[0].KeyColor.R, keys[0].KeyColor.G, keys[0].KeyColor.B);
                    ((Bentley.Internal.MicroStation.Elements.ElementColor)colors[0]).BookName = keys[0].ColorBookName;
                    ((Bentley.Internal.MicroStation.Elements.ElementColor)colors[0]).ColorName = keys[0].ColorName;

                    colors[1] = new Bentley.Internal.MicroStation.Elements.GradientKeyColor(keys[1].KeyLocation, keys[1].KeyColor.R, keys[1].KeyColor.G, keys[1].KeyColor.B);
                    ((Bentley.Internal.MicroStation.Elements.ElementColor)colors[1]).BookName = keys[1].ColorBookName;
                    ((Bentley.Internal.MicroStation.Elements.ElementColor)colors[1]).ColorName = keys[1].ColorName;

                    m_gradientMap.MaximumNumberOfKeys = 2;
                    if (m_gradientTintHScrollBar.Visible)
                        m_gradientTintHScrollBar.Visible = false;
                    m_gradientModeInvert.Enabled = true;
                    break;

                // Multiple-color mode takes every current map key as it is and unlocks the last
                // one, which single mode had made ReadOnly; up to 8 keys are then allowed.
                default:
                    numKeys = keys.Count;
                    keys[keys.Count-1].ReadOnly = false;

                    colors = new Bentley.Internal.MicroStation.Elements.GradientKeyColor[keys.Count];
                    for (int i=0; i < keys.Count; i++)
                        {
                        colors[i] = new Bentley.Internal.MicroStation.Elements.GradientKeyColor(keys[i].KeyLocation, keys[i].KeyColor.R, keys[i].KeyColor.G, keys[i].KeyColor.B);
                        ((Bentley.Internal.MicroStation.Elements.ElementColor)colors[i]).BookName = keys[i].ColorBookName;
                        ((Bentley.Internal.MicroStation.Elements.ElementColor)colors[i]).ColorName = keys[i].ColorName;
                        }
                    m_gradientMap.MaximumNumberOfKeys = 8;
                    if (m_gradientTintHScrollBar.Visible)
                        m_gradientTintHScrollBar.Visible = false;

                    m_gradientModeInvert.Enabled = true;
                    break;
                }

            if (0 < numKeys)
                {
                m_gradientMap.SetGradientKeyColors(keys);
                // The preview shows the mirrored keys when Invert is checked, while the map and
                // the element keep the unmirrored order.
                if (m_gradientModeInvert.Checked)
                    m_gradientDisplayControl.SetGradientKeyColors(InvertGradient(keys));
                else
                    m_gradientDisplayControl.SetGradientKeyColors(keys);
                fillColor.SetGradientKeyColors(numKeys, colors);
                }
            }
        }
    }

/// <summary>
/// Loads the selected book's colors into the list and points the stack at the book. The element's
/// book name changes only while the book tab is selected.
/// </summary>
private void BookNameComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    object                  selectedItem = m_bookNameComboBox.SelectedItem;
    ColorBook               selectedBook;

    if ( null != (selectedBook = (selectedItem as ColorBook)) )
        {
        ColorNameListBoxPopulate (selectedBook);
        m_colorBookStack.BookName = selectedBook.Name;

        if (m_colorBookTabPage == m_tabControl.SelectedTab)
            m_elementColor.BookName = selectedBook.Name;
        }
    }

/// <summary>
/// Fills the list with the book's entries and selects the element's current color name if it is a
/// Book color, or else the first entry. The selection raises ColorNameListBox_SelectedIndexChanged.
/// An empty book leaves the list empty with nothing selected.
/// </summary>
private void ColorNameListBoxPopulate (ColorBook colorBook)
    {
    ColorBookEntryEnumerator  entries = new ColorBookEntryEnumerator(colorBook);
    int matchedEntryIndex = -1;

    string currentEntryName = (ColorType.Book == m_elementColor.Type) ? m_elementColor.ColorName : null;

    m_colorNameListBox.Items.Clear();

    if (0 < entries.Count)
        {

        while (entries.MoveNext())
            {
            ColorBookEntry entry = entries.Current;
            m_colorNameListBox.Items.Add (entry);
            if ((matchedEntryIndex < 0) && (null != currentEntryName) && entry.Name.Equals (currentEntryName))
                matchedEntryIndex = entries.CurrentIndex;
            }

        if (matchedEntryIndex >= 0)
            {
            m_colorNameListBox.SelectedIndex = matchedEntryIndex;
            }
        else
            m_colorNameListBox.SelectedIndex = 0;
        }
    // This enumerator is not in a using block, so it is disposed explicitly here.
    entries.Dispose();
    }

/// <summary>
/// Always shows the entry name in the text box. Only while the book tab is selected does it also
/// update the preview, the stack, and the element's RGB, book name and color name.
/// </summary>
private void ColorNameListBox_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    ColorBookEntry thisEntry = m_colorNameListBox.SelectedItem as ColorBookEntry;
    if (null != thisEntry)
        {
        ColorBook currentBook = m_bookNameComboBox.SelectedItem as ColorBook;

        if (null != currentBook)
            {
            m_colorNameTextBox.Text = thisEntry.Name;
            if (m_colorBookTabPage == m_tabControl.SelectedTab)
                {
                m_colorDisplayControl.Color = thisEntry.Color;
                m_colorBookStack.SelectedIndex = m_colorNameListBox.SelectedIndex;
                m_elementColor.RGB = thisEntry.Color;
                m_elementColor.BookName = currentBook.Name;
                m_elementColor.ColorName = thisEntry.Name;
                }
            }
        }
    }

/// <summary>
/// Owner draw for the name list: each entry is filled with its own color and labeled in a color
/// taken from it. Items that are not ColorBookEntry objects get the default look.
/// </summary>
private void ColorNameListBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
    {
    Bentley.Internal.MicroStation.Color textColor;
    Object      item = null;

    // A negative index has no item behind it, so nothing is drawn.
    if (e.Index >= 0)
        item = m_colorNameListBox.Items[e.Index];
    else
        return;     // MSCpp performed "no default action" so we mimic it here.

    ColorBookEntry entry = item as ColorBookEntry;
    if (null != entry)
        {
        // Both the label and the border color come from GetBestContrastColor of the entry's color.
        textColor = ((Bentley.Internal.MicroStation.Color) entry.Color).GetBestContrastColor();
        e.Graphics.FillRectangle(new SolidBrush(entry.Color), e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
        e.Graphics.DrawString(entry.ToString(), e.Font, new SolidBrush((Color) textColor), (float)e.Bounds.Left, (float)e.Bounds.Top);

        // While the list has focus, only the focus item is outlined, and only if the focus
        // rectangle isn't suppressed. Without focus, the selected item keeps a rectangle outline
        // so the selection stays visible.
        if (m_colorNameListBox.Focused)
            {
            if (((e.State & System.Windows.Forms.DrawItemState.Focus) == System.Windows.Forms.DrawItemState.Focus) &&
                ((e.State & System.Windows.Forms.DrawItemState.NoFocusRect) != System.Windows.Forms.DrawItemState.NoFocusRect))
                ControlPaint.DrawBorder(e.Graphics, e.Bounds, (Color) textColor, ButtonBorderStyle.Solid);
            }
        else if (m_colorNameListBox.SelectedIndex == e.Index)
            {
            // DrawRectangle covers width+1 by height+1 pixels, so the height is reduced by one to
            // keep the bottom edge inside the item bounds.
            Pen border = new Pen((Color) textColor);
            e.Graphics.DrawRectangle(border, e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height - 1);
            }
        }
    else
        {
        e.DrawBackground ();
        e.Graphics.DrawString(item.ToString(), e.Font, new SolidBrush(e.ForeColor), (float)e.Bounds.Left, (float)e.Bounds.Top);
        e.DrawFocusRectangle();
        }
    }

/// <summary>
/// Runs on LostFocus of the name text box. The typed text isn't read: while the book tab is
/// selected, the element takes the list's selected entry.
/// </summary>
private void ColorNameTextBox_TextChanged(object sender, System.EventArgs e)
    {
    if (m_colorBookTabPage == m_tabControl.SelectedTab)
        {
        ColorBookEntry thisEntry = m_colorNameListBox.SelectedItem as ColorBookEntry;
        if (null != thisEntry)
            {
            ColorBook currentBook = m_bookNameComboBox.SelectedItem as ColorBook;

            if (null != currentBook)
                {
                m_colorDisplayControl.Color = thisEntry.Color;
                m_elementColor.RGB = thisEntry.Color;
                m_elementColor.BookName = currentBook.Name;
                m_elementColor.ColorName = thisEntry.Name;
                }
            }
        }
    }

/// <summary>
/// Builds the fill page and appends it to tabControl, returning false without changes when the
/// element isn't an ElementFillColor. The controls are filled from the element first. The change
/// handlers of both mode combos and the tint bar are attached only at the end, so these initial
/// selections don't write back into the element.
/// </summary>
public bool AddGradientTab(TabControl tabControl)
    {
    Bentley.Internal.MicroStation.Elements.ElementFillColor fillColor = m_elementColor as Bentley.Internal.MicroStation.Elements.ElementFillColor;
    if (null == fillColor)
        return false;

    m_fillColorTabPage = new TabPage();
    m_fillColorTabPage.Name = "FillColorTabPage";
    m_fillColorTabPage.Size = new System.Drawing.Size(250, 375);
    m_fillColorTabPage.TabIndex = 0;
    m_fillColorTabPage.ImageIndex = 3;

    m_gradientModeLabel = new Label();
    m_gradientModeLabel.Location = new System.Drawing.Point(5, 5);
    m_gradientModeLabel.Name = "gradientModeLabel";
    m_gradientModeLabel.Text = GetLocalizedString("Type");
    m_gradientModeLabel.AutoSize = true;
    m_fillColorTabPage.Controls.Add(m_gradientModeLabel);

    m_gradientModeComboBox = new ComboBox();
    m_gradientModeComboBox.Location = new System.Drawing.Point(5, 22);
    m_gradientModeComboBox.Width = 150;
    m_gradientModeComboBox.Name = "gradientColor";
    m_gradientModeComboBox.TabIndex = 2;
    m_gradientModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
    m_gradientModeComboBox.MaxDropDownItems = 15;
    // Items are added in the order Linear, Curved, Cylindrical, Spherical, Hemispherical, and both
    // mode switches below rely on that index order.
    AddGradientMode(m_gradientModeComboBox, Bentley.Internal.MicroStation.GradientMode.Linear, GetLocalizedString("GradientModeLinear"));
    AddGradientMode(m_gradientModeComboBox, Bentley.Internal.MicroStation.GradientMode.Curved, GetLocalizedString("GradientModeCurved"));
    AddGradientMode(m_gradientModeComboBox, Bentley.Internal.MicroStation.GradientMode.Cylindrical, GetLocalizedString("GradientModeCylindrical"));
    AddGradientMode(m_gradientModeComboBox, Bentley.Internal.MicroStation.GradientMode.Spherical, GetLocalizedString("GradientModeSpherical"));
    AddGradientMode(m_gradientModeComboBox, Bentley.Internal.MicroStation.GradientMode.Hemispherical, GetLocalizedString("GradientModeHemispherical"));

    System.Windows.Forms.ToolTip modeComboBoxToolTip = new System.Windows.Forms.ToolTip();
    modeComboBoxToolTip.SetToolTip(m_gradientModeComboBox, GetLocalizedString("GradientModeComboBoxToolTip"));

    m_fillColorTabPage.Controls.Add(m_gradientModeComboBox);

    m_gradientColorModeLabel = new Label();
    m_gradientColorModeLabel.Location = new System.Drawing.Point(5, 52);
    m_gradientColorModeLabel.Name = "gradientColorModeLabel";
    m_gradientColorModeLabel.Text = GetLocalizedString("ColorMode");
    m_gradientColorModeLabel.AutoSize = true;
    m_fillColorTabPage.Controls.Add(m_gradientColorModeLabel);

    m_gradientColorModeComboBox = new ComboBox();
    m_gradientColorModeComboBox.Location = new System.Drawing.Point(5, 69);
    m_gradientColorModeComboBox.Width = 150;
    m_gradientColorModeComboBox.Name = "gradientColorMode";
    m_gradientColorModeComboBox.TabIndex = 1;
    m_gradientColorModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
    m_gradientColorModeComboBox.MaxDropDownItems = 15;
    // The values 0, 1 and 2 match the combo indexes that
    // GradientColorModeComboBox_SelectedIndexChanged switches on.
    AddGradientColorMode(m_gradientColorModeComboBox, 0, GetLocalizedString("GradientColorModeSingleColor"));
    AddGradientColorMode(m_gradientColorModeComboBox, 1, GetLocalizedString("GradientColorModeTwoColors"));
    AddGradientColorMode(m_gradientColorModeComboBox, 2, GetLocalizedString("GradientColorModeMultipleColors"));

    System.Windows.Forms.ToolTip colorModeComboBoxToolTip = new System.Windows.Forms.ToolTip();
    colorModeComboBoxToolTip.SetToolTip(m_gradientColorModeComboBox, GetLocalizedString("GradientColorModeComboBoxToolTip"));
    m_fillColorTabPage.Controls.Add(m_gradientColorModeComboBox);

    m_gradientAngleLabel = new Label();
    m_gradientAngleLabel.Location = new System.Drawing.Point(5, 99);
    m_gradientAngleLabel.Width = 65;
    m_gradientAngleLabel.Name = "gradientAngleLabel";
    m_gradientAngleLabel.Text = GetLocalizedString("Angle");
    m_gradientAngleLabel.TextAlign = ContentAlignment.MiddleLeft;
    m_fillColorTabPage.Controls.Add(m_gradientAngleLabel);

    m_gradientAngleTextBox = new TextBox();
    m_gradientAngleTextBox.Location = new System.Drawing.Point(75, 99);
    m_gradientAngleTextBox.Width = 50;
    m_gradientAngleTextBox.Name = "gradientAngleTextBox";
    m_gradientAngleTextBox.TabIndex = 1;
    // Both text boxes share the KeyPress filter. Unlike the combo handlers, their TextChanged
    // handlers are attached now, so setting their text below already writes the angle and the
    // shift back into the element.
    m_gradientAngleTextBox.KeyPress += new KeyPressEventHandler(GradientShiftAngleTextBox_KeyPress);
    m_gradientAngleTextBox.TextChanged += new EventHandler(m_gradientAngleTextBox_TextChanged);
    m_gradientAngleTextBox.Validating += new System.ComponentModel.CancelEventHandler(GradientAngleTextBox_Validating);

    System.Windows.Forms.ToolTip angleTextBoxToolTip = new System.Windows.Forms.ToolTip();
    angleTextBoxToolTip.SetToolTip(m_gradientAngleTextBox, GetLocalizedString("GradientAngleToolTip"));
    m_fillColorTabPage.Controls.Add(m_gradientAngleTextBox);

    m_gradientShiftLabel = new Label();
    m_gradientShiftLabel.Location = new System.Drawing.Point(5, 125);
    m_gradientShiftLabel.Width = 65;
    m_gradientShiftLabel.Name = "gradientAngleLabel";
    m_gradientShiftLabel.Text = GetLocalizedString("Shift");
    m_gradientShiftLabel.TextAlign = ContentAlignment.MiddleLeft;
    m_fillColorTabPage.Controls.Add(m_gradientShiftLabel);

    m_gradientShiftTextBox = new TextBox();
    m_gradientShiftTextBox.Location = new System.Drawing.Point(75, 125);
    m_gradientShiftTextBox.Width = 50;
    m_gradientShiftTextBox.Name = "gradientAngleTextBox";
    m_gradientShiftTextBox.TabIndex = 1;
    m_gradientShiftTextBox.KeyPress += new KeyPressEventHandler(GradientShiftAngleTextBox_KeyPress);
    m_gradientShiftTextBox.Validating += new System.ComponentModel.CancelEventHandler(GradientShiftTextBox_Validating);
    m_gradientShiftTextBox.TextChanged += new EventHandler(m_gradientShiftTextBox_TextChanged);

    System.Windows.Forms.ToolTip shiftTextBoxToolTip = new System.Windows.Forms.ToolTip();
    shiftTextBoxToolTip.SetToolTip(m_gradientShiftTextBox, GetLocalizedString("ShiftTextBoxToolTip"));
    m_fillColorTabPage.Controls.Add(m_gradientShiftTextBox);

    m_gradientModeInvert = new CheckBox();
    m_gradientModeInvert.Location = new System.Drawing.Point(5, 149);
    m_gradientModeInvert.Width = 190;
    m_gradientModeInvert.Name = "GradientModeInvert";
    m_gradientModeInvert.TabIndex = 3;
    m_gradientModeInvert.CheckedChanged += new System.EventHandler(this.m_gradientModeInvert_CheckedChanged);
    m_gradientModeInvert.FlatStyle = FlatStyle.System;
    m_gradientModeInvert.Text = GetLocalizedString("Invert");

    System.Windows.Forms.ToolTip gradInvertToolTip = new System.Windows.Forms.ToolTip();
    gradInvertToolTip.SetToolTip(m_gradientModeInvert, GetLocalizedString("GradientModeInvertToolTip"));
    m_fillColorTabPage.Controls.Add(m_gradientModeInvert);

    m_gradientModeCenter = new CheckBox();
    m_gradientModeCenter.Location = new System.Drawing.Point(5, 169);
    m_gradientModeCenter.Width = 190;
    m_gradientModeCenter.Name = "GradientModeCenter";
    m_gradientModeCenter.TabIndex = 4;
    m_gradientModeCenter.FlatStyle = FlatStyle.System;
    m_gradientModeCenter.Text = GetLocalizedString("Center");
    m_gradientModeCenter.CheckedChanged += new System.EventHandler(this.m_gradientModeCenter_CheckedChanged);

    System.Windows.Forms.ToolTip gradCenterToolTip = new System.Windows.Forms.ToolTip();
    gradCenterToolTip.SetToolTip(m_gradientModeCenter, GetLocalizedString("GradientModeCenterToolTip"));
    m_fillColorTabPage.Controls.Add(m_gradientModeCenter);

    // A negative tint is treated as 0, both for the second key color and for the slider position.
    double gradientTint = 0.0 <= fillColor.GradientTint ? fillColor.GradientTint : 0.0;
    List<GradientKeyColor> keys = new List<GradientKeyColor>();

    //this construction logic would usually be done in the GradientControl class, but we are doing this manipulation before constructing it, so it is here.
    if (fillColor.NumGradientKeys > 0)
        {
        // Each stored key becomes a map key carrying its RGB, location, index, color name and book
        // name.
        for (int i = 0; i < fillColor.NumGradientKeys; ++i)
            {
            Bentley.Internal.MicroStation.Elements.GradientKeyColor key = fillColor.GetGradientKey(i) as Bentley.Internal.MicroStation.Elements.GradientKeyColor;
            GradientKeyColor colorKey = new GradientKeyColor(key.RGB, key.Location, i);
            colorKey.ColorName = key.ColorName;
            colorKey.ColorBookName = key.BookName;
            keys.Add(colorKey);
            }

        // A single stored key is pinned to location 0 and paired with a derived ReadOnly key at
        // 1.0, so the map shows a two-key span. For example, tint 0.5 gives a second key equal to
        // the first color.
        if (1 == keys.Count)
            {
            keys[0].KeyLocation = 0.0;
            Color secondKeyColor = GetSecondColorFromTint(keys[0].KeyColor, gradientTint);
            keys.Add(new GradientKeyColor(secondKeyColor, 1.0, 1));
            keys[1].ReadOnly = true;
            }
        }
    else
        {
        // An element without keys starts from a white-to-black default.
        keys.Add(new GradientKeyColor(Color.White, 0.0, 0));
        keys.Add(new GradientKeyColor(Color.Black, 1.0, 1));
        }

    // Key limit: 2 when the element had one or two keys, otherwise 8. A new white-to-black default
    // therefore allows up to 8 keys even though it starts with two.
    m_gradientMap = new GradientMap(keys, (keys.Count <= 2 && fillColor.NumGradientKeys != 0) ? 2 : 8, System.Windows.Forms.Orientation.Horizontal);
    m_gradientMap.Location = new System.Drawing.Point(5, 210);
    m_gradientMap.TabIndex = 0;
    m_gradientMap.Size = new System.Drawing.Size(220, 75);
    m_gradientMap.SliderThumbSize = 9;
    m_gradientMap.GradientMapChanged += new System.EventHandler<System.EventArgs>(this.m_gradientMap_GradientMapChanged);
    m_gradientMap.GradientKeyDoubleClick += new System.EventHandler<GradientKeyEventArgs>(this.m_gradientMap_GradientKeyDoubleClick);
    m_fillColorTabPage.Controls.Add(m_gradientMap);

    // Created at the same place as the plain preview but not added to Controls here; the
    // constructor or the tab-change handler swaps it in.
    m_gradientDisplayControl = new GradientDisplayControl(keys, GradientDisplayMode.Linear, (float)fillColor.GradientAngle, (float)fillColor.GradientShift);
    m_gradientDisplayControl.Location = new System.Drawing.Point(260, 50);
    m_gradientDisplayControl.Size = new System.Drawing.Size(72, 72);

    m_gradientTintHScrollBar = new HScrollBar();
    m_gradientTintHScrollBar.Location = new System.Drawing.Point(10, 289);
    m_gradientTintHScrollBar.TabIndex = 2;
    m_gradientTintHScrollBar.Size = new System.Drawing.Size(210, 19);
    // With LargeChange 1, the highest reachable value equals Maximum, so the slider spans the full
    // range from 0 to 100.
    m_gradientTintHScrollBar.LargeChange = 1;
    m_gradientTintHScrollBar.Maximum = 100;
    m_gradientTintHScrollBar.Name = "gradientTintHScrollBar";
    // For example, a tint of 0.35 places the slider at 35.
    m_gradientTintHScrollBar.Value = (int) (gradientTint * 100.0);
    m_fillColorTabPage.Controls.Add(m_gradientTintHScrollBar);

    // The page is appended after any existing tabs, which makes it the last tab.
    tabControl.Controls.Add(m_fillColorTabPage);

    // Any other stored mode falls back to Linear in both the combo and the preview.
    switch (fillColor.GradientMode)
        {
        case Bentley.Internal.MicroStation.Elements.GradientMode.Linear:
            m_gradientModeComboBox.SelectedIndex = 0;
            m_gradientDisplayControl.DisplayMode = GradientDisplayMode.Linear;
            break;
        case Bentley.Internal.MicroStation.Elements.GradientMode.Curved:
            m_gradientModeComboBox.SelectedIndex = 1;
            m_gradientDisplayControl.DisplayMode = GradientDisplayMode.Curved;
            break;
        case Bentley.Internal.MicroStation.Elements.GradientMode.Cylindrical:
            m_gradientModeComboBox.SelectedIndex = 2;
            m_gradientDisplayControl.DisplayMode = GradientDisplayMode.Cylindrical;
            break;
        case Bentley.Internal.MicroStation.Elements.GradientMode.Spherical:
            m_gradientModeComboBox.SelectedIndex = 3;
            m_gradientDisplayControl.DisplayMode = GradientDisplayMode.Spherical;
            break;
        case Bentley.Internal.MicroStation.Elements.GradientMode.Hemispherical:
            m_gradientModeComboBox.SelectedIndex = 4;
            m_gradientDisplayControl.DisplayMode = GradientDisplayMode.Hemispherical;
            break;
        default:
            m_gradientModeComboBox.SelectedIndex = 0;
            m_gradientDisplayControl.DisplayMode = GradientDisplayMode.Linear;
            break;
        }

    // The angle is stored in radians and shown in degrees with a ° suffix, so π/4 becomes "45°".
    // The TextChanged handler strips the suffix and converts back.
    m_gradientAngleTextBox.Text = (fillColor.GradientAngle * 180.0 / System.Math.PI).ToString() + "°";
    m_gradientShiftTextBox.Text = fillColor.GradientShift.ToString();

    // The color mode follows the key count: 1 gives single color, 2 gives two colors, and 0 or 3
    // and more give multiple colors. Single mode also clears and disables Invert.
    switch (fillColor.NumGradientKeys)
        {
        case 1:
            m_gradientColorModeComboBox.SelectedIndex = 0;
            m_gradientModeInvert.Checked = false;
            m_gradientModeInvert.Enabled = false;
            break;

        case 2:
            m_gradientColorModeComboBox.SelectedIndex = 1;
            m_gradientModeInvert.Enabled = true;
            break;

        default:
            m_gradientColorModeComboBox.SelectedIndex = 2;
            m_gradientModeInvert.Enabled = true;
            break;
        }

    // Hide the gradient tint scroll bar unless a single color gradient is being sampled
    m_gradientTintHScrollBar.Visible = 1 == fillColor.NumGradientKeys;

    // Setting Checked raises m_gradientModeInvert_CheckedChanged, which is already attached and
    // updates the preview from the element's Invert flag.
    m_gradientModeInvert.Checked = (1 == ((int)fillColor.GradientFlags & (int)Bentley.Internal.MicroStation.Elements.GradientFlags.Invert));

    // The checkbox is created even when NoFill is unsupported, then left hidden and unchecked, so
    // OkButtonClick can read its Checked state on this tab either way.
    m_noFillGradientTabCheckbox = new CheckBox();
    m_noFillGradientTabCheckbox.Location = new System.Drawing.Point(5, 342);
    m_noFillGradientTabCheckbox.Width = 190;
    m_noFillGradientTabCheckbox.Name = "NoFill";
    m_noFillGradientTabCheckbox.TabIndex = 3;
    m_noFillGradientTabCheckbox.FlatStyle = FlatStyle.System;
    m_noFillGradientTabCheckbox.Text = GetLocalizedString("NoFill");
    GetLocalizedString("NoFill");

    if (0 != (m_elementColor.SupportedTypes & Bentley.Internal.MicroStation.Elements.ElementColor.SupportedType.NoFill))
        {
        m_noFillGradientTabCheckbox.Visible = true;
        m_noFillGradientTabCheckbox.Checked = (Bentley.Internal.MicroStation.Elements.ColorType.None == m_elementColor.Type);
        m_noFillGradientTabCheckbox.CheckedChanged += new System.EventHandler(this.NoFillCheckbox_CheckedChanged);
        m_fillColorTabPage.Controls.Add(m_noFillGradientTabCheckbox);
        }
    else
        {
        m_noFillGradientTabCheckbox.Visible = false;
        m_noFillGradientTabCheckbox.Checked = false;
        }

    m_gradientModeComboBox.SelectedIndexChanged += new System.EventHandler(this.GradientModeComboBox_SelectedIndexChanged);
    m_gradientColorModeComboBox.SelectedIndexChanged += new System.EventHandler(this.GradientColorModeComboBox_SelectedIndexChanged);
    m_gradientTintHScrollBar.ValueChanged += new System.EventHandler(this.GradientTintHScrollBar_ValueChanged);

    // A no-fill color starts with the editing controls disabled, including the gradient controls
    // just created.
    if (m_noFillGradientTabCheckbox.Checked)
        SynchEnabledStateWithCheckbox(false);

    return true;
    }

/// <summary>
/// Opens a modal editor for a double-clicked key. In single mode the map's own update is cancelled,
/// and the pair is rebuilt from the edited color plus the tint-derived second key, with only the
/// first key stored in the element. In other modes the edited key is handed back through
/// e.GradientKey with Cancel false. Closing the dialog without OK cancels the edit.
/// </summary>
private void m_gradientMap_GradientKeyDoubleClick(object sender, GradientKeyEventArgs e)
    {
    using (EditColorDialog editor = new EditColorDialog(e.GradientKey))
        {
        editor.Modal = true;
        editor.AttachAsTopLevelForm(null, true);
        if (DialogResult.OK == editor.ShowDialog())
            {
            if (m_gradientColorModeComboBox.SelectedIndex == 0)
                {
                // fillColor is non-null here, because this handler is attached only inside
                // AddGradientTab, which returns early for any other element type.
                e.Cancel = true;
                Bentley.Internal.MicroStation.Elements.ElementFillColor fillColor = m_elementColor as Bentley.Internal.MicroStation.Elements.ElementFillColor;
                float tint = 0.0 <= fillColor.GradientTint ? (float)fillColor.GradientTint : 0.0f;
                int numKeys = 1;
                List<GradientKeyColor> keys = new List<GradientKeyColor>(2);
                keys.Add(editor.SelectedColor);

                Color secondKeyColor = GetSecondColorFromTint(keys[0].KeyColor, tint);

                keys.Add(new GradientKeyColor(secondKeyColor, 1.0, 0));
                keys[1].ReadOnly = true;

                Bentley.Internal.MicroStation.Elements.GradientKeyColor[] colors = new Bentley.Internal.MicroStation.Elements.GradientKeyColor[1];
                colors[0] = new Bentley.Internal.MicroStation.Elements.GradientKeyColor(keys[0].KeyLocation, keys[0].KeyColor.R, keys[0].KeyColor.G, keys[0].KeyColor.B);
                ((Bentley.Internal.MicroStation.Elements.ElementColor)colors[0]).BookName = keys[0].ColorBookName;
                ((Bentley.Internal.MicroStation.Elements.ElementColor)colors[0]).ColorName = keys[0].ColorName;

                m_gradientMap.MaximumNumberOfKeys = 2;
                if (!m_gradientTintHScrollBar.Visible)
                    m_gradientTintHScrollBar.Visible = true;

                m_gradientMap.SetGradientKeyColors(keys);
                m_gradientDisplayControl.SetGradientKeyColors(keys);
                fillColor.SetGradientKeyColors(numKeys, colors);
                }
            else
                {
                e.Cancel = false;
                e.GradientKey = editor.SelectedColor;
                }
            }
        else
            {
            e.Cancel = true;
            }
        }
    }

/// <summary>
/// Center forces a shift of 0.0, which reaches the element through the shift TextChanged handler,
/// and locks the box. Unchecking only unlocks the box and keeps the value.
/// </summary>
private void m_gradientModeCenter_CheckedChanged(object sender, System.EventArgs e)
    {
    if (m_gradientModeCenter.Checked)
        {
        m_gradientShiftTextBox.Text = "0.0";
        m_gradientShiftTextBox.Enabled = false;
        }
    else
        m_gradientShiftTextBox.Enabled = true;
    }

/// <summary>
/// On leaving the angle box, empty text becomes "0" and a missing ° is appended, so "30" becomes
/// "30°". AppendText raises TextChanged again, and that handler parses the number without the
/// suffix.
/// </summary>
private void GradientAngleTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
    if(string.IsNullOrEmpty(m_gradientAngleTextBox.Text))
        m_gradientAngleTextBox.Text = "0";

    string textContent = m_gradientAngleTextBox.Text;
    char degreeSymbol = '°';
    if (!textContent.EndsWith(degreeSymbol.ToString(), System.StringComparison.OrdinalIgnoreCase))
        m_gradientAngleTextBox.AppendText(degreeSymbol.ToString());
    }

/// <summary>
/// Empty shift text becomes "0.0", which TextChanged then stores as a shift of 0.
/// </summary>
private void GradientShiftTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
    if (string.IsNullOrEmpty(m_gradientShiftTextBox.Text))
        m_gradientShiftTextBox.Text = "0.0";
    }

/// <summary>
/// Derives the second key of a single-color gradient. With p = 1 - tint, a p below 0.5 blends
/// toward white by 1 - 2p, and otherwise the color blends toward black by 2p - 1. So tint 0 gives
/// black, 0.5 gives the first color unchanged, and 1.0 gives white; tint 0.75 gives p = 0.25 and a
/// half blend toward white.
/// </summary>
private Color GetSecondColorFromTint(Color firstColor, double tint)
    {
    double secondColorPercent = 1.0 - tint;
    if (secondColorPercent < 0.5)
        {
        // The first color is linearly interpolated towards White for the second color.
        double interpolationPercent = 1.0 - 2.0 * secondColorPercent;
        return InterpolateColor(firstColor, Color.White, interpolationPercent);
        }
    else
        {
        // The first color is linearly interpolated towards Black for the second color.
        double interpolationPercent = 2.0 * secondColorPercent - 1.0;
        return InterpolateColor(firstColor, Color.Black, interpolationPercent);
        }
    }

/// <summary>
/// Blends each channel linearly, where fraction 0 gives source and 1 gives endColor; the int cast
/// truncates, and alpha is always 255. For example, (200, 100, 0) halfway to white gives (227, 177,
/// 127).
/// </summary>
private Color InterpolateColor(Color source, Color endColor, double fraction)
    {
    double sourceFraction = 1.0 - fraction;

    int r = (int)(endColor.R * fraction + source.R * sourceFraction);
    int g = (int)(endColor.G * fraction + source.G * sourceFraction);
    int b = (int)(endColor.B * fraction + source.B * sourceFraction);
    return Color.FromArgb(255, r, g, b);
    }

/// <summary>
/// Invert changes only the preview and the element's Invert flag bit, and the map keeps its
/// unmirrored keys. The bit is set with OR and cleared with AND NOT through byte casts, which
/// leaves the other flag bits as they were.
/// </summary>
private void m_gradientModeInvert_CheckedChanged(object sender, System.EventArgs e)
    {
    Bentley.Internal.MicroStation.Elements.ElementFillColor colorGradient = m_elementColor as Bentley.Internal.MicroStation.Elements.ElementFillColor;
    if (null != colorGradient && null != m_gradientMap)
        {
        if (m_gradientModeInvert.Checked)
            {
            m_gradientDisplayControl.SetGradientKeyColors(InvertGradient(m_gradientMap.GradientKeyColors));
            if (1 != ((int)colorGradient.GradientFlags & (int)Bentley.Internal.MicroStation.Elements.GradientFlags.Invert))
                colorGradient.GradientFlags = (Bentley.Internal.MicroStation.Elements.GradientFlags)(byte)((int)colorGradient.GradientFlags | (int)Bentley.Internal.MicroStation.Elements.GradientFlags.Invert);
            }
        else
            {
            m_gradientDisplayControl.SetGradientKeyColors(m_gradientMap.GradientKeyColors);
            if (1 == ((int)colorGradient.GradientFlags & (int)Bentley.Internal.MicroStation.Elements.GradientFlags.Invert))
                colorGradient.GradientFlags = (Bentley.Internal.MicroStation.Elements.GradientFlags)(byte)((int)colorGradient.GradientFlags & ~(byte)(int)Bentley.Internal.MicroStation.Elements.GradientFlags.Invert);
            }
        }
    }

/// <summary>
/// Mirrors key positions around the middle, so 0.25 becomes 0.75 and 0 becomes 1. The locations are
/// set on the Clone() results rather than on the passed keys, and the list order is kept.
/// </summary>
private List<GradientKeyColor> InvertGradient(List<GradientKeyColor> gradientKeys)
    {
    List<GradientKeyColor> invertedKeys = new List<GradientKeyColor>(gradientKeys.Count);

    for (int i = 0; i < gradientKeys.Count; i++)
        {
        invertedKeys.Add(gradientKeys[i].Clone());
        invertedKeys[i].KeyLocation = 1.0 - invertedKeys[i].KeyLocation;
        }

    return invertedKeys;
    }

/// <summary>
/// Lets through control keys such as Backspace, digits and '.'. Other typed characters, including
/// '-' and '°', are discarded.
/// </summary>
private void GradientShiftAngleTextBox_KeyPress(object sender, KeyPressEventArgs e)
    {
    if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '.')
        e.Handled = true;
    }

/// <summary>
/// Parses the angle in degrees after dropping a trailing °, then sets the preview in degrees and
/// the element in radians, so "90°" gives 90 and π/2. Text that fails to parse, such as "." in
/// mid-edit, is ignored.
/// </summary>
private void m_gradientAngleTextBox_TextChanged(object sender, System.EventArgs e)
    {
    if (!string.IsNullOrEmpty(m_gradientAngleTextBox.Text))
        {
        string textContent = m_gradientAngleTextBox.Text;

        // Make sure our ° unit won't count as part of the number
        char degreeSymbol = '°';
        if (textContent.EndsWith(degreeSymbol.ToString(), System.StringComparison.OrdinalIgnoreCase))
            textContent = textContent.Substring(0, textContent.Length - 1);

        double angleValue = 0.0;
        if (double.TryParse(textContent, out angleValue))
            {
            m_gradientDisplayControl.GradientAngleDegrees = (float)angleValue;

            Bentley.Internal.MicroStation.Elements.ElementFillColor colorGradient = m_elementColor as Bentley.Internal.MicroStation.Elements.ElementFillColor;
            if (null != colorGradient)
                colorGradient.GradientAngle = System.Math.PI * angleValue / 180.0;
            }
        }
    }

/// <summary>
/// Parses the shift and writes it to the preview and the element; text that fails to parse leaves
/// both unchanged.
/// </summary>
private void m_gradientShiftTextBox_TextChanged(object sender, System.EventArgs e)
    {
    if (!string.IsNullOrEmpty(m_gradientShiftTextBox.Text))
        {
        double angleValue = 0.0;
        if (double.TryParse(m_gradientShiftTextBox.Text.ToString(), out angleValue))
            {
            m_gradientDisplayControl.GradientShift = (float)angleValue;

            Bentley.Internal.MicroStation.Elements.ElementFillColor colorGradient = m_elementColor as Bentley.Internal.MicroStation.Elements.ElementFillColor;
            if (null != colorGradient)
                colorGradient.GradientShift = angleValue;
            }
        }
    }

/// <summary>
/// After a key edit in the map, refreshes the preview, mirrored if Invert is checked. It then
/// replaces the element's gradient keys with the map's keys, setting the count first and then the
/// full array, and finally synchronizes and repaints.
/// </summary>
private void m_gradientMap_GradientMapChanged(object sender, System.EventArgs e)
    {
    GradientMap gradientMap = sender as GradientMap;
    if (null != gradientMap && null != m_gradientDisplayControl)
        {
        if (m_gradientModeInvert.Checked)
            m_gradientDisplayControl.SetGradientKeyColors(InvertGradient(m_gradientMap.GradientKeyColors));
        else
            m_gradientDisplayControl.SetGradientKeyColors(m_gradientMap.GradientKeyColors);

        Bentley.Internal.MicroStation.Elements.ElementFillColor fillColor = m_elementColor as Bentley.Internal.MicroStation.Elements.ElementFillColor;
        if (null != fillColor)
            {
            fillColor.NumGradientKeys = m_gradientMap.GradientKeyColors.Count;

            Bentley.Internal.MicroStation.Elements.GradientKeyColor[] colors = new Bentley.Internal.MicroStation.Elements.GradientKeyColor[fillColor.NumGradientKeys];
            for (int i = 0; i < fillColor.NumGradientKeys; i++)
                {
                colors[i] = new Bentley.Internal.MicroStation.Elements.GradientKeyColor(m_gradientMap.GradientKeyColors[i].KeyLocation, m_gradientMap.GradientKeyColors[i].KeyColor.R, m_gradientMap.GradientKeyColors[i].KeyColor.G, m_gradientMap.GradientKeyColors[i].KeyColor.B);
                ((Bentley.Internal.MicroStation.Elements.ElementColor)colors[i]).BookName = m_gradientMap.GradientKeyColors[i].ColorBookName;
                ((Bentley.Internal.MicroStation.Elements.ElementColor)colors[i]).ColorName = m_gradientMap.GradientKeyColors[i].ColorName;
                }
            fillColor.SetGradientKeyColors(m_gradientMap.GradientKeyColors.Count, colors);
            // The map is named as the source, and SynchronizeWithElementColor refreshes the picker
            // and the preview from the element's RGB.
            SynchronizeWithElementColor(m_gradientMap);
            }
        m_gradientDisplayControl.Invalidate();
        }
    }

/// <summary>
/// A slider value v becomes a tint of v/100, so 35 gives 0.35. Key 1 of the map is recomputed from
/// key 0 with that tint, and the preview is given the map's keys.
/// </summary>
private void GradientTintHScrollBar_ValueChanged(object sender, System.EventArgs e)
    {
    Bentley.Internal.MicroStation.Elements.ElementFillColor fillColor = m_elementColor as Bentley.Internal.MicroStation.Elements.ElementFillColor;
    if (null != fillColor)
        {
        fillColor.GradientTint = m_gradientTintHScrollBar.Value / 100.0;
        m_gradientMap.UpdateKeyColorAtIndex(1, GetSecondColorFromTint(m_gradientMap.GradientKeyColors[0].KeyColor, fillColor.GradientTint));
        m_gradientDisplayControl.SetGradientKeyColors(m_gradientMap.GradientKeyColors);
        SynchronizeWithElementColor(m_gradientTintHScrollBar);
        }
    }

/// <summary>
/// Maps combo indexes 0 to 4 onto the element's gradient mode and the preview mode, in the order
/// the items were added. Any other index leaves both unchanged but still repaints.
/// </summary>
private void GradientModeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    Bentley.Internal.MicroStation.Elements.ElementFillColor fillColor = m_elementColor as Bentley.Internal.MicroStation.Elements.ElementFillColor;
    if (null != fillColor && null != m_gradientDisplayControl)
        {
        int gradientComboBox = m_gradientModeComboBox.SelectedIndex;
        switch (gradientComboBox)
            {
            case 0:
                fillColor.GradientMode = Bentley.Internal.MicroStation.Elements.GradientMode.Linear;
                m_gradientDisplayControl.DisplayMode = GradientDisplayMode.Linear;
                break;
            case 1:
                fillColor.GradientMode = Bentley.Internal.MicroStation.Elements.GradientMode.Curved;
                m_gradientDisplayControl.DisplayMode = GradientDisplayMode.Curved;
                break;
            case 2:
                fillColor.GradientMode = Bentley.Internal.MicroStation.Elements.GradientMode.Cylindrical;
                m_gradientDisplayControl.DisplayMode = GradientDisplayMode.Cylindrical;
                break;
            case 3:
                fillColor.GradientMode = Bentley.Internal.MicroStation.Elements.GradientMode.Spherical;
                m_gradientDisplayControl.DisplayMode = GradientDisplayMode.Spherical;
                break;
            case 4:
                fillColor.GradientMode = Bentley.Internal.MicroStation.Elements.GradientMode.Hemispherical;
                m_gradientDisplayControl.DisplayMode = GradientDisplayMode.Hemispherical;
                break;
            }

        m_gradientDisplayControl.Invalidate();
        }
    }

/// <summary>
/// Wraps a value and a label as a combo item; GradientColorModeComboBox_SelectedIndexChanged reads
/// the value back through IntValue.
/// </summary>
private void AddGradientColorMode(ComboBox comboBox, int intValue, string label)
    {
    GradientComboBoxItem item = new GradientComboBoxItem(intValue, label);
    comboBox.Items.Add(item);
    }

/// <summary>
/// Stores the mode cast to int, which SyncGradientColor reads back through IntValue.
/// </summary>
private void AddGradientMode(ComboBox comboBox, Bentley.Internal.MicroStation.GradientMode mode, string label)
    {
    GradientComboBoxItem item = new GradientComboBoxItem((int)mode, label);
    comboBox.Items.Add(item);
    }

/// <summary>
/// Looks up a UI string in the resources. A missing key yields a visible marker such as
/// "XX-NoFill-XX" instead of null.
/// </summary>
internal static string GetLocalizedString(string key)
    {
    string localized = Bentley.MicroStation.WinForms.Controls.Properties.Resources.ResourceManager.GetString(key);
    return (null == localized) ? string.Format("XX-{0}-XX", key) : localized;
    }
}
}
