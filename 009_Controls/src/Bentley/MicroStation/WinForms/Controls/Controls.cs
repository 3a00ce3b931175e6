/*
 * A fixed-size modal form for editing a GradientKeyColor, working on the object returned by Clone
 * of the argument and handing that same object back through SelectedColor. The constructor builds
 * the designer layout first and then the color controls, because the latter are placed into the
 * designer's tab pages and display panel. Two sources write into the working color: the true color
 * picker on the first tab, and the color book combo box and name list on the second tab. Filling
 * the book combo box sets its selection, which fills the name list, whose selection in turn
 * updates the stack, the name box, the preview and the key color. Book-driven writes to the key
 * color happen only while the color book tab is the selected tab. OK and Cancel both close the
 * form and set only DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Bentley.UI.Controls.WinForms;

using Bentley.Internal.MicroStation;

namespace Bentley.MicroStation.WinForms.Controls
{

    /// <summary>
    /// An internal dialog that is used to display a dialog to allow users to edit a color using various pickers.
    /// </summary>
    internal class EditColorDialog : Adapter
        {
        private System.Windows.Forms.Panel m_colorPickersPanel;
        private System.Windows.Forms.Panel m_displayPanel;
        private System.Windows.Forms.Button m_buttonOK;
        private System.Windows.Forms.Button m_buttonCancel;
        private System.Windows.Forms.TabControl m_tabControl;
        private System.Windows.Forms.TabPage m_trueColorTabPage;
        private System.Windows.Forms.TabPage m_colorBookTabPage;
        /// <summary>
        /// Working color that every handler writes into. SelectedColor returns this same object, so
        /// changes made before Cancel remain visible on it.
        /// </summary>
        private GradientKeyColor m_keyColor;
        private TrueColorPicker m_trueColorPicker;
        private System.Windows.Forms.ComboBox m_bookNameComboBox;
        private System.Windows.Forms.ListBox m_colorNameListBox;
        /// <summary>
        /// Side control that receives the book name and the selected index from the handlers, so it
        /// follows the combo box and the name list.
        /// </summary>
        private ColorBookStack m_colorBookStack;
        private System.Windows.Forms.TextBox m_colorNameTextBox;
        private ColorDisplay m_colorDisplayControl;
        /// <summary>
        /// Initializes a new instance of the EditColorDialog class, copying the passed in color
        /// </summary>
        /// <param name="gradientKeyColor">the gradient key color to edit.</param>
        public EditColorDialog(GradientKeyColor gradientKeyColor)
            {
            // Checked before Clone so a null argument fails here rather than with a
            // NullReferenceException.
            if (gradientKeyColor == null)
                {
                throw new ArgumentException("originalColor");
                }

            // The clone must exist before InitializeColorControls runs, because the picker and the
            // preview are seeded from its KeyColor.
            this.m_keyColor = gradientKeyColor.Clone();

            // Order matters: the designer creates m_tabControl, its pages and m_displayPanel,
            // which InitializeColorControls fills.
            InitializeComponent();
            InitializeColorControls();
            }

        #region Designer Methods
        
        /// <summary>
        /// Layout: a 299-pixel picker panel docked left holds the tab control, and the display
        /// panel fills the remaining 160 pixels with OK above Cancel. Equal minimum and maximum
        /// sizes keep the form from being resized, and ControlBox false removes the title-bar
        /// buttons, leaving the two buttons as the way to close.
        /// </summary>
        private void InitializeComponent()
            {
            this.m_colorPickersPanel = new System.Windows.Forms.Panel();
            this.m_tabControl = new System.Windows.Forms.TabControl();
            this.m_trueColorTabPage = new System.Windows.Forms.TabPage();
            this.m_colorBookTabPage = new System.Windows.Forms.TabPage();
            this.m_displayPanel = new System.Windows.Forms.Panel();
            this.m_buttonCancel = new System.Windows.Forms.Button();
            this.m_buttonOK = new System.Windows.Forms.Button();
            this.m_colorPickersPanel.SuspendLayout();
            this.m_tabControl.SuspendLayout();
            this.m_displayPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_colorPickersPanel
            // 
            this.m_colorPickersPanel.Controls.Add(this.m_tabControl);
            this.m_colorPickersPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_colorPickersPanel.Location = new System.Drawing.Point(0, 0);
            this.m_colorPickersPanel.Name = "m_colorPickersPanel";
            this.m_colorPickersPanel.Size = new System.Drawing.Size(299, 392);
            this.m_colorPickersPanel.TabIndex = 0;
            // 
            // m_tabControl
            // 
            this.m_tabControl.Controls.Add(this.m_trueColorTabPage);
            this.m_tabControl.Controls.Add(this.m_colorBookTabPage);
            this.m_tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tabControl.Location = new System.Drawing.Point(0, 0);
            this.m_tabControl.Name = "m_tabControl";
            this.m_tabControl.SelectedIndex = 0;
            this.m_tabControl.Size = new System.Drawing.Size(299, 392);
            this.m_tabControl.TabIndex = 0;
            // 
            // m_trueColorTabPage
            // 
            this.m_trueColorTabPage.Location = new System.Drawing.Point(4, 22);
            this.m_trueColorTabPage.Name = "m_trueColorTabPage";
            this.m_trueColorTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.m_trueColorTabPage.Size = new System.Drawing.Size(291, 366);
            this.m_trueColorTabPage.TabIndex = 0;
            this.m_trueColorTabPage.UseVisualStyleBackColor = true;
            // 
            // m_colorBookTabPage
            // 
            this.m_colorBookTabPage.Location = new System.Drawing.Point(4, 22);
            this.m_colorBookTabPage.Name = "m_colorBookTabPage";
            this.m_colorBookTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.m_colorBookTabPage.Size = new System.Drawing.Size(291, 366);
            this.m_colorBookTabPage.TabIndex = 1;
            this.m_colorBookTabPage.UseVisualStyleBackColor = true;
            // 
            // m_displayPanel
            // 
            this.m_displayPanel.Controls.Add(this.m_buttonCancel);
            this.m_displayPanel.Controls.Add(this.m_buttonOK);
            this.m_displayPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_displayPanel.Location = new System.Drawing.Point(299, 0);
            this.m_displayPanel.Name = "m_displayPanel";
            this.m_displayPanel.Size = new System.Drawing.Size(160, 392);
            this.m_displayPanel.TabIndex = 1;
            // 
            // m_buttonCancel
            // 
            this.m_buttonCancel.AutoSize = true;
            this.m_buttonCancel.Location = new System.Drawing.Point(43, 357);
            this.m_buttonCancel.Name = "m_buttonCancel";
            this.m_buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.m_buttonCancel.TabIndex = 1;
            this.m_buttonCancel.Text = ColorControl.GetLocalizedString("ModifyColorDialog_CancelButton");
            this.m_buttonCancel.UseVisualStyleBackColor = true;
            this.m_buttonCancel.Click += new System.EventHandler(this.m_buttonCancel_Click);
            // 
            // m_buttonOK
            // 
            this.m_buttonOK.AutoSize = true;
            this.m_buttonOK.Location = new System.Drawing.Point(43, 328);
            this.m_buttonOK.Name = "m_buttonOK";
            this.m_buttonOK.Size = new System.Drawing.Size(75, 23);
            this.m_buttonOK.TabIndex = 0;
            this.m_buttonOK.Text = ColorControl.GetLocalizedString("ModifyColorDialog_OKButton");
            this.m_buttonOK.UseVisualStyleBackColor = true;
            this.m_buttonOK.Click += new System.EventHandler(this.m_buttonOK_Click);
            // 
            // EditColorDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(459, 392);
            this.ControlBox = false;
            this.Controls.Add(this.m_displayPanel);
            this.Controls.Add(this.m_colorPickersPanel);
            this.MaximumSize = new System.Drawing.Size(475, 430);
            this.MinimumSize = new System.Drawing.Size(475, 430);
            this.Name = "ModifyColorDialog";
            this.Text = ColorControl.GetLocalizedString("ModifyColorDialogText");
            this.m_colorPickersPanel.ResumeLayout(false);
            this.m_tabControl.ResumeLayout(false);
            this.m_displayPanel.ResumeLayout(false);
            this.m_displayPanel.PerformLayout();
            this.ResumeLayout(false);

            }

        /// <summary>
        /// Initializes the controls used for color selection: the tab icons, the true color picker, the color book controls and the color display.
        /// </summary>
        private void InitializeColorControls()
            {
            // Holds the two tab images. Their insertion order gives image index 0 to the true
            // color tab and index 1 to the color book tab.
            ImageList imageList = new ImageList();

            // Set the ImageList properties.
            imageList.ImageSize = new System.Drawing.Size(24, 24);
            imageList.ColorDepth = ColorDepth.Depth32Bit;

            Icon boxIcon = new Icon(IconType.Icon, IconId.PrefIconBox1, null, IconStyle.Normal, ColorIndex.Black, ColorIndex.White);

            // A bitmap is preferred and the icon form is the fallback. If neither exists nothing
            // is added, which shifts later images. For example, if the first icon fails, the
            // second lands at index 0, so tab 0 shows it and tab 1 has no image.
            if (boxIcon.GetBitmap() != null)
                {
                imageList.Images.Add(new Bitmap(boxIcon.GetBitmap()));
                }
            else if (boxIcon.GetIcon() != null)
                {
                imageList.Images.Add(boxIcon.GetIcon());
                }

            // Safe to dispose here because the bitmap branch stores a new Bitmap built from the
            // icon's image rather than that image itself.
            boxIcon.Dispose();

            boxIcon = new Icon(IconType.Icon, IconId.PrefIconBox2, null, IconStyle.Normal, ColorIndex.Black, ColorIndex.White);

            if (boxIcon.GetBitmap() != null)
                {
                imageList.Images.Add(new Bitmap(boxIcon.GetBitmap()));
                }
            else if (boxIcon.GetIcon() != null)
                {
                imageList.Images.Add(boxIcon.GetIcon());
                }

            boxIcon.Dispose();

            // Assign the ImageList to the tab control.
            m_tabControl.ImageList = imageList;
            // assign the ImageList to the tabs
            m_tabControl.TabPages[0].ImageIndex = 0;
            // Page indexes follow the Controls.Add order in InitializeComponent: 0 is true color
            // and 1 is color book.
            m_tabControl.TabPages[1].ImageIndex = 1;

            // fill the True Color tab...
            TrueColorPicker colorPicker = new TrueColorPicker(m_keyColor.KeyColor);
            colorPicker.SynchEnabledStateWithCheckbox(true);
            colorPicker.Dock = DockStyle.Fill;
            m_tabControl.TabPages[0].Controls.Add(colorPicker);

            m_trueColorPicker = colorPicker;
            // Picker edits reach the key color and the preview only through this handler.
            m_trueColorPicker.ValueChanged += new EventHandler(m_trueColorPicker_ValueChanged);

            // fill the Color Book tab...
            // add the combo box for the color book name
            ComboBox bookNamesBox = new ComboBox();
            bookNamesBox.Location = new System.Drawing.Point(5, 5);
            bookNamesBox.Width = 190;
            bookNamesBox.Name = "BookNameComboBox";
            bookNamesBox.TabIndex = 1;
            // Subscribed before population, so the selection set in BookNameComboBoxPopulate
            // already raises this event.
            bookNamesBox.SelectedIndexChanged += new EventHandler(BookNameComboBox_SelectedIndexChanged);
            // DropDownList restricts the value to the listed books; typed names are not possible.
            bookNamesBox.DropDownStyle = ComboBoxStyle.DropDownList;
            bookNamesBox.MaxDropDownItems = 15;

            m_tabControl.TabPages[1].Controls.Add(bookNamesBox);

            m_bookNameComboBox = bookNamesBox;

            // add the list box of color names
            ListBox colorListBox = new ListBox();
            colorListBox.Location = new System.Drawing.Point(5, 35);
            colorListBox.Width = 190;
            colorListBox.Height = 200;
            colorListBox.Name = "ColorNameListBox";
            colorListBox.TabIndex = 2;
            colorListBox.SelectedIndexChanged += new EventHandler(ColorNameListBox_SelectedIndexChanged);
            // OwnerDrawFixed makes ColorNameListBox_DrawItem responsible for painting every row.
            colorListBox.DrawMode = DrawMode.OwnerDrawFixed;
            colorListBox.DrawItem += new DrawItemEventHandler(ColorNameListBox_DrawItem);

            m_tabControl.TabPages[1].Controls.Add(colorListBox);

            m_colorNameListBox = colorListBox;

            // add the color book stack...
            ColorBookStack colorStack = new ColorBookStack(m_colorNameListBox);
            colorStack.Location = new System.Drawing.Point(210, 35);
            colorStack.TabIndex = 3;
            colorStack.Size = new System.Drawing.Size(21, 200);
            m_tabControl.TabPages[1].Controls.Add(colorStack);

            m_colorBookStack = colorStack;

            // add the color name box
            TextBox colorNameTextBox = new TextBox();
            colorNameTextBox.Location = new System.Drawing.Point(5, 250);
            colorNameTextBox.Width = 190;
            colorNameTextBox.Name = "ColorNameText";
            colorNameTextBox.TabIndex = 4;
            colorNameTextBox.Text = string.Empty;
            // Hooked to LostFocus, not TextChanged, so the handler runs only when the box loses
            // focus.
            colorNameTextBox.LostFocus += new EventHandler(ColorNameTextBox_TextChanged);

            m_tabControl.TabPages[1].Controls.Add(colorNameTextBox);

            m_colorNameTextBox = colorNameTextBox;

            // fill the display panel
            ColorDisplay colorDisplay = new ColorDisplay(m_keyColor.KeyColor);
            colorDisplay.Location = new System.Drawing.Point(10, 35);
            colorDisplay.Size = new System.Drawing.Size(140, 140);

            colorDisplay.CreateBitmap();
            m_displayPanel.Controls.Add(colorDisplay);

            m_colorDisplayControl = colorDisplay;

            // Must come last: the selection it sets cascades through the handlers, which use the
            // list box, stack, name box and preview created above.
            BookNameComboBoxPopulate();
            }

        /// <summary>
        /// Iterate through a list of colorbooks to fill the dialog name combo box
        /// </summary>
        /// <returns>false if there are no color books, otherwise true</returns>
        private bool BookNameComboBoxPopulate()
            {
            // -1 marks that the original book name was not found.
            int indexToSet = -1;
            int currentIndex = 0;

            string origBookName = m_keyColor.ColorBookName;

            currentIndex = 0;

            m_bookNameComboBox.Items.Clear();

            // The using block disposes the enumerator on every path, including the early return.
            using (ColorBookEnumerator bookEnum = new ColorBookEnumerator())
                {
                // With no books the combo box stays empty and unselected, and the name list is
                // never filled. The caller does not read the false result.
                if (!(bookEnum.Count > 0))
                    {
                    // bail if there is nothing to enumerate
                    return false;
                    }

                if (bookEnum.Count > 0)
                    {
                    while (bookEnum.MoveNext())
                        {
                        ColorBook book = bookEnum.Current;

                        m_bookNameComboBox.Items.Add(book);

                        // Only the first book whose name matches is taken; the null check avoids
                        // calling Equals against a missing name.
                        if (indexToSet < 0 && origBookName != null && book.Name.Equals(origBookName))
                            {
                            // if we find the original book name save the index off to our variable
                            indexToSet = bookEnum.CurrentIndex;
                            }

                        currentIndex++;
                        }
                    }
                }

            // set the index of the combobox if it is a valid index
            // otherwise default to the first book in the list.
            if (indexToSet >= 0)
                {
                m_bookNameComboBox.SelectedIndex = indexToSet;
                }
            else if (currentIndex > 0)
                {
                m_bookNameComboBox.SelectedIndex = 0;
                }

            return true;
            }

        /// <summary>
        /// Fill the color book named listbox from the color book passed in.
        /// </summary>
        /// <param name="colorBook">The ColorBook to use as the source for populating the listbox</param>
        private void ColorNameListBoxPopulate(ColorBook colorBook)
            {
            // Not in a using block; the enumerator is disposed by the explicit call at the end of
            // the method.
            ColorBookEntryEnumerator entryEnum = new ColorBookEntryEnumerator(colorBook);
            int indexToSet = -1;
            ColorBookEntry bookEntry;

            string origColorName = m_keyColor.ColorName;

            m_colorNameListBox.Items.Clear();

            // An empty book leaves the list cleared and unselected, so nothing downstream changes.
            if (entryEnum.Count > 0)
                {
                while (entryEnum.MoveNext())
                    {
                    bookEntry = entryEnum.Current;

                    m_colorNameListBox.Items.Add(bookEntry);

                    // The first entry matching the original color name wins; a null name never
                    // matches.
                    if (indexToSet < 0 && origColorName != null && bookEntry.Name.Equals(origColorName))
                        {
                        // if we find the original color name save the index off to our variable
                        indexToSet = entryEnum.CurrentIndex;
                        }
                    }

                // set the index of the listbox if it is a valid index
                // otherwise default to the first color in the book.
                if (indexToSet >= 0)
                    {
                    m_colorNameListBox.SelectedIndex = indexToSet;
                    }
                else
                    {
                    // Falling back to the first entry still raises
                    // ColorNameListBox_SelectedIndexChanged, but that handler writes the key color
                    // only while the color book tab is selected.
                    m_colorNameListBox.SelectedIndex = 0;
                    }
                }

            entryEnum.Dispose();
            }


        #endregion

        #region Events

        /// <summary>
        /// Called when the true color picker changes.  Updates the key color and the color display.
        /// </summary>
        private void m_trueColorPicker_ValueChanged(object sender, EventArgs e)
            {
            // Only KeyColor changes here; ColorBookName and ColorName keep their previous values.
            m_keyColor.KeyColor = m_trueColorPicker.SelectedColor;
            m_colorDisplayControl.Color = m_keyColor.KeyColor;
            }

        /// <summary>
        /// OK button is clicked so close dialog with an OK result
        /// </summary>
        private void m_buttonOK_Click(object sender, EventArgs e)
            {
            // The caller reads SelectedColor after this result. The key color already holds every
            // change made, because handlers write it directly.
            this.DialogResult = DialogResult.OK;
            this.Close();
            }

        /// <summary>
        /// Cancel button is clicked so close dialog with an CANCEL result
        /// </summary>
        private void m_buttonCancel_Click(object sender, EventArgs e)
            {
            // Nothing is rolled back here; m_keyColor keeps any changes already written by the
            // handlers.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
            }

        /// <summary>
        /// Called when the name combo box is changed.  Populates the name listbox and sets the current BookName if the color book page is selected.
        /// </summary>
        private void BookNameComboBox_SelectedIndexChanged(object sender, EventArgs e)
            {
            ColorBook currentBook;

            // The as cast yields null for any item that is not a ColorBook, and the null check
            // below then skips all updates.
            object selectedItem = m_bookNameComboBox.SelectedItem;
            ColorBook book = selectedItem as ColorBook;

            currentBook = book;

            if (currentBook != null)
                {
                ColorNameListBoxPopulate(currentBook);
                m_colorBookStack.BookName = currentBook.Name;
                // The dialog opens on the true color tab (SelectedIndex 0 in the designer), so the
                // initial population does not overwrite the original book name.
                if (m_colorBookTabPage == m_tabControl.SelectedTab)
                    {
                    m_keyColor.ColorBookName = currentBook.Name;
                    }
                }
            }

        /// <summary>
        /// Called when the list box is changed.  Sets the appropriate values in the KeyColor and currentBookEntry.
        /// </summary>
        private void ColorNameListBox_SelectedIndexChanged(object sender, EventArgs e)
            {
            ColorBookEntry entry = m_colorNameListBox.SelectedItem as ColorBookEntry;

            ColorBookEntry currentBookEntry = entry;

            // Both the entry and its book must be present; otherwise only the repaint at the end
            // happens.
            if (currentBookEntry != null)
                {
                object bookItem = m_bookNameComboBox.SelectedItem;
                ColorBook colorBook = bookItem as ColorBook;

                ColorBook currentBook = colorBook;

                if (currentBook != null)
                    {
                    // The name box is updated on either tab; the key color and preview are updated
                    // only on the color book tab.
                    m_colorNameTextBox.Text = currentBookEntry.Name;

                    if (m_colorBookTabPage == m_tabControl.SelectedTab)
                        {
                        m_colorDisplayControl.Color = currentBookEntry.Color;
                        // Keeps the stack's selection aligned with the list, which is possible
                        // because the stack was built over this list box.
                        m_colorBookStack.SelectedIndex = m_colorNameListBox.SelectedIndex;
                        m_keyColor.KeyColor = currentBookEntry.Color;
                        m_keyColor.ColorBookName = currentBook.Name;
                        m_keyColor.ColorName = currentBookEntry.Name;
                        }
                    }
                }

            // Repaints the owner-drawn rows so the selection frame drawn in DrawItem follows the
            // new selection.
            m_colorNameListBox.Invalidate();
            }

        /// <summary>
        /// Draw the color in the color box using a color picked from the colorbook
        /// </summary>
        private void ColorNameListBox_DrawItem(object sender, DrawItemEventArgs e)
            {
            object value = null;

            // DrawItem can be raised with index -1, for example for an empty list, and there is no
            // item to draw.
            if (e.Index >= 0)
                {
                value = m_colorNameListBox.Items[e.Index];
                }
            else
                {
                return;
                }

            ColorBookEntry entry = value as ColorBookEntry;

            ColorBookEntry drawEntry = entry;

            if (drawEntry != null)
                {
                Bentley.Internal.MicroStation.Color color;

                Bentley.Internal.MicroStation.Color drawColor = (Bentley.Internal.MicroStation.Color)drawEntry.Color;

                // A single contrast color serves both the row text and the selection frame, so
                // both stay readable on the entry's color.
                color = drawColor.GetBestContrastColor();

                // The row background is the entry's own color rather than the system highlight, so
                // selection is shown only by the frame below.
                e.Graphics.FillRectangle(new SolidBrush(drawEntry.Color), e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);

                e.Graphics.DrawString(value.ToString(), e.Font, new SolidBrush((System.Drawing.Color)color), e.Bounds.Left, e.Bounds.Top);

                if (m_colorNameListBox.SelectedIndex == e.Index)
                    {
                    Pen rectPen;

                    rectPen = new Pen((System.Drawing.Color)color);

                    // The height is reduced by one so the bottom edge of the frame falls inside
                    // the row bounds.
                    e.Graphics.DrawRectangle(rectPen, e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height - 1);
                    }
                }
            else
                {
                // Items that are not ColorBookEntry are drawn with the standard background, fore
                // color and focus rectangle.
                e.DrawBackground();
                e.Graphics.DrawString(value.ToString(), e.Font, new SolidBrush(e.ForeColor), e.Bounds.Left, e.Bounds.Top);
                e.DrawFocusRectangle();
                }
            }

        /// <summary>
        /// Called when the color name textbox loses focus.  
        /// </summary>
        private void ColorNameTextBox_TextChanged(object sender, EventArgs e)
            {
            // Applies only on the color book tab. It re-applies the entry currently selected in
            // the list and does not read the text typed into the box.
            if (m_colorBookTabPage == m_tabControl.SelectedTab)
                {
                ColorBookEntry entry = m_colorNameListBox.SelectedItem as ColorBookEntry;

                ColorBookEntry currentBookEntry = entry;

                if (currentBookEntry != null)
                    {
                    object bookItem = m_bookNameComboBox.SelectedItem;
                    ColorBook colorBook = bookItem as ColorBook;

                    ColorBook currentBook = colorBook;

                    if (currentBook != null)
                        {
                        m_colorDisplayControl.Color = currentBookEntry.Color;
                        m_keyColor.KeyColor = currentBookEntry.Color;

                        m_keyColor.ColorBookName = currentBook.Name;
                        m_keyColor.ColorName = currentBookEntry.Name;
                        }
                    }
                    }
            }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the selected color
        /// </summary>
        public GradientKeyColor SelectedColor
            {
            // Returns the working clone, which is the same object whether the dialog closed with
            // OK or Cancel.
            get
                {
                return m_keyColor;
                }
            }



        #endregion

        }
    }
