/*
 * Supplies the type converters, drop-down editors and value formatters that the text property pane
 * uses to show and edit text settings such as flags, distances, colors, enumerations and fonts. A
 * setting that differs among the edited elements is marked by a sentinel:
 * TextPropertyStates.VARIES for flags, -1 for enum values and font numbers, -1.0 for distances, a
 * null font value, or the static TextColorTypeConverter.ColorVaries flag for color. Most of these
 * classes turn the sentinel into the localized VariesAcross text. The enum converters build a
 * localized name-to-value table at construction and use it in both directions. FontNameEditor
 * lists the fonts of the design file behind the edited instance, shows that list through the
 * Windows Forms editor service, and returns the font that the list event handlers store in a field
 * before the drop-down closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Globalization;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

using Bentley.Geometry;

using Bentley.MicroStation;
using Bentley.MicroStation.Text;
using Bentley.MicroStation.WinForms;
using Bentley.MicroStation.WinForms.ECPropertyPane;

using Bentley.Units;

using Bentley.Internal.MicroStation;

using Bentley.UI;
using Bentley.UI.Controls;
using Bentley.UI.Controls.WinForms;

using Icon = Bentley.MicroStation.WinForms.Icon;
using Color = System.Drawing.Color;


namespace Bentley.Properties.TextProperties
    {
    #region "Type Converters"

    /// <summary>
    /// Shows an integer-backed flag as a localized True or False choice and limits the stored
    /// values to 0 and 1.
    /// </summary>
    class TextBoolTypeConverter : ECBaseStandardValuesTypeConverter
        {
        public override bool GetStandardValuesExclusive (ITypeDescriptorContext context)
            {
            // Exclusive, so the property grid limits input to the listed values instead of
            // accepting free text.
            return true;
            }

        public override StandardValuesCollection GetStandardValues (ITypeDescriptorContext context)
            {
            // The standard values are ints, not bools, so a chosen entry is written back as 0 or 1
            // and is displayed through the int branch of ConvertTo.
            int[] BoolVals = { 0, 1 };
            return new StandardValuesCollection (BoolVals);
            }

        // Converts the given value object to the specified destination type.
        public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
            // Only string output is handled here; any other destination type goes to the base
            // converter.
            if (destinationType != typeof (string))
                return base.ConvertTo (context, culture, value, destinationType);


            if (value is bool)
                {
                bool boolVal = (bool) value;
                if (boolVal == false)
                    return PropertyManager.GetLocalizedString ("False");

                return PropertyManager.GetLocalizedString ("True");
                }
            else if (value is int)
                {
                // The varies sentinel is checked first, so it shows VariesAcross instead of
                // passing through Convert.ToBoolean.
                if (TextPropertyStates.VARIES == (TextPropertyStates) value)
                    return PropertyManager.GetLocalizedString ("VariesAcross");

                // Any nonzero int reads as True and only 0 reads as False; for example, 2 displays
                // as True.
                bool boolVal = Convert.ToBoolean (value);
                if (boolVal == false)
                    return PropertyManager.GetLocalizedString ("False");

                return PropertyManager.GetLocalizedString ("True");
                }

            return base.ConvertTo (context, culture, value, destinationType);
            }

        // Converts the given object to the type of this converter, using the specified context and culture information.
        public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
            {
            // Non-string input goes straight to the base converter.
            if (!(value is string))
                return base.ConvertFrom (context, culture, value);

            string strVal = (string) value;

            // The text is compared exactly and case-sensitively with the localized words, so True
            // gives 1 and False gives 0; any other text, including VariesAcross, falls through to
            // the base converter.
            if (strVal.Equals (PropertyManager.GetLocalizedString ("True")))
                return 1;

            if (strVal.Equals (PropertyManager.GetLocalizedString ("False")))
                return 0;

            return base.ConvertFrom (context, culture, value);
            }
        }

    /// <summary>
    /// Distance converter that treats -1.0 as the varies sentinel and shows VariesAcross for it;
    /// every other number uses the formatting of DistanceTypeConverter.
    /// </summary>
    class TextPositiveNumTypeConverter : DistanceTypeConverter
        {
        // convert to text display string
        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, object value)
            {
            // Strings pass through unchanged, so text that is already formatted is not converted
            // again; any other value is unboxed as a double for the sentinel test.
            if (value.GetType () == typeof (string))
                {
                return value as string;
                }
            else if ((double) value == -1.0)
                {
                return PropertyManager.GetLocalizedString ("VariesAcross");
                }

            return base.ConvertToString (propVal, propertyDescriptor, unusedIndex, culture, value);
            }
        }

    class TextColorTypeConverter : ColorTypeConverter
        {
        /// <summary>
        /// Static, so one flag is shared by every TextColorTypeConverter instance and by
        /// TextColorPropertyFormatter, and it keeps its value until it is assigned again.
        /// </summary>
        static private bool m_colorVaries = false;

        static public bool ColorVaries
            {
            get { return m_colorVaries; }
            set { m_colorVaries = value; }
            }

        // convert to text display string
        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, object value)
            {
            if (value.GetType () == typeof (string))
                {
                return value as string;
                }
            else if (m_colorVaries)
                {
                return PropertyManager.GetLocalizedString ("VariesAcross");
                }

            return base.ConvertToString (propVal, propertyDescriptor, unusedIndex, culture, value);
            }
        }

    /// <summary>
    /// String formatter for the color property that reads the same static ColorVaries flag as
    /// TextColorTypeConverter, so the grid cell and the formatted string agree on when colors
    /// differ.
    /// </summary>
    class TextColorPropertyFormatter : StringPropertyFormatter
        {
        public override string GetFormattedString (IECPropertyValue propVal, IECInstance formatControl)
            {
            // The VariesAcross text still goes through StringFormatProvider, so it gets the same
            // formatting as an ordinary value.
            if (TextColorTypeConverter.ColorVaries)
                return StringFormatProvider.GetFormattedString (PropertyManager.GetLocalizedString ("VariesAcross"), formatControl);

            return base.GetFormattedString (propVal, formatControl);
            }
        }

    /// <summary>
    /// Maps values of the enum type given to the constructor to and from their localized names; it
    /// builds the value list and the name-to-value lookup once, at construction.
    /// </summary>
    class LocalizedEnumTypeConverter : TypeConverter
        {
        /// <summary>
        /// Enum values offered in the drop-down, in Enum.GetValues order.
        /// </summary>
        private StandardValuesCollection m_StandardValueList;
        /// <summary>
        /// Maps each localized name to its enum integer; ConvertFrom uses it to turn displayed text
        /// back into a value.
        /// </summary>
        private Hashtable m_StandardValueTable;

        private Type m_enumType;

        public LocalizedEnumTypeConverter (Type enumType)
            {
            m_enumType = enumType;
            // Calls the virtual GetStandardEnumValues, so a subclass override runs here before the
            // subclass constructor body has run; only m_enumType is assigned at this point.
            GetStandardEnumValues (out m_StandardValueList, out m_StandardValueTable);
            }

        public override StandardValuesCollection GetStandardValues (ITypeDescriptorContext context)
            {
            // The constructor normally fills the list already; this rebuild runs only if the list
            // is null.
            if (m_StandardValueList == null)
                GetStandardEnumValues (out m_StandardValueList, out m_StandardValueTable);

            return m_StandardValueList;
            }

        public virtual void GetStandardEnumValues (out StandardValuesCollection standardValueList, out Hashtable standardValueTable)
            {
            standardValueTable = new Hashtable ();
            ArrayList values = new ArrayList ();
            // The int loop variable unboxes each enum value to int, so the enum's underlying type
            // must be int.
            foreach (int val in Enum.GetValues (m_enumType))
                {
                string name = PropertyManager.GetLocalizedString (Enum.GetName (m_enumType, val));
                // If two values localize to the same name, the first keeps the table entry and
                // converting that name back yields the first value; both values still appear in
                // the list.
                if (standardValueTable[name] == null)
                    standardValueTable[name] = val;
                values.Add (val);
                }

            // Exception value
            standardValueTable[PropertyManager.GetLocalizedString ("VariesAcross")] = -1;

            // The VariesAcross text is added to the lookup table as -1 but not to the value list,
            // so it can be converted back from text but is never offered as a choice.
            standardValueList = new StandardValuesCollection (values);
            }

        public override bool CanConvertTo (ITypeDescriptorContext context, Type destinationType)
            {
            if (destinationType == typeof (string))
                {
                return true;
                }

            return base.CanConvertTo (context, destinationType);
            }

        public override bool CanConvertFrom (ITypeDescriptorContext context, Type sourceType)
            {
            if (sourceType == typeof (string))
                {
                return true;
                }

            return base.CanConvertFrom (context, sourceType);
            }

        public override bool GetStandardValuesSupported (ITypeDescriptorContext context)
            {
            return true;
            }

        public override bool GetStandardValuesExclusive (ITypeDescriptorContext context)
            {
            return true;
            }

        public override object ConvertTo (ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
            if (destinationType != typeof (string))
                {
                return base.ConvertTo (context, culture, value, destinationType);
                }

            // Strings are returned as they are.
            if (value is string)
                return value;

            // Unsigned values are narrowed to int, so they resolve to a name through the same
            // integer as the enum member.
            if (value is UInt32)
                {
                int val = Convert.ToInt32 (value);
                return PropertyManager.GetLocalizedString (val == -1 ? "VariesAcross" : Enum.GetName (m_enumType, val));
                }

            if (value is int)
                {
                // -1 is the varies sentinel; any other int is looked up by enum member name and
                // then localized.
                return PropertyManager.GetLocalizedString ((int) value == -1 ? "VariesAcross" : Enum.GetName (m_enumType, value));
                }

            if (value.GetType () == m_enumType)
                {
                return PropertyManager.GetLocalizedString (Enum.GetName (m_enumType, value));
                }

            return base.ConvertTo (context, culture, value, destinationType);
            }

        public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
            {
            // The lookup uses the exact localized name; text missing from the table yields null
            // rather than an exception, and the VariesAcross text yields -1 when the table holds
            // it.
            if (value.GetType () == typeof (string))
                {
                return m_StandardValueTable[value];
                }

            return base.ConvertFrom (context, culture, value);
            }
        }


    /// <summary>
    /// Localized enum converter for the line spacing type.
    /// </summary>
    class TextLineSpacingTypeConverter : LocalizedEnumTypeConverter
        {
        public TextLineSpacingTypeConverter () : base (typeof (LineSpacingType)) { }
        }


    /// <summary>
    /// Localized converter for text justification that leaves some justification members out of the
    /// choices.
    /// </summary>
    class TextJustificationTypeConverter : LocalizedEnumTypeConverter
        {
        public TextJustificationTypeConverter () : base (typeof (Bentley.MicroStation.Text.Justification)) { }

        private bool filterJustification (string name)
            {
            // Names that end in CAP or contain MARGIN are hidden from the drop-down; the test is
            // case-sensitive and uses the enum member name before localization.
            if (name.EndsWith ("CAP") || name.Contains ("MARGIN"))
                return true;

            return false;
            }

        /// <summary>
        /// Builds the list and table directly from the justification enum and skips filtered names;
        /// unlike the base version it adds no VariesAcross entry, so ConvertFrom returns null for
        /// that text.
        /// </summary>
        public override void GetStandardEnumValues (out StandardValuesCollection standardValueList, out Hashtable standardValueTable)
            {
            standardValueTable = new Hashtable ();
            ArrayList values = new ArrayList ();
            foreach (int val in Enum.GetValues (typeof (Bentley.MicroStation.Text.Justification)))
                {
                string name = Enum.GetName (typeof (Bentley.MicroStation.Text.Justification), val);
                if (filterJustification (name))
                    continue;

                name = PropertyManager.GetLocalizedString (name);
                values.Add (val);

                if (standardValueTable[name] == null)
                    standardValueTable[name] = val;
                }

            standardValueList = new StandardValuesCollection (values);
            }
        }

    /// <summary>
    /// Converts a font property, held as a font number, an MstnFont or a name, to a display name,
    /// and parses typed text back into a font number for the design file of the edited instance.
    /// </summary>
    class FontNameTypeConverter : ECCustomFormatTypeConverter
        {
        public FontNameTypeConverter () : base (false) { }

        // convert to text display string
        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, object value)
            {
            // A null value is a varies case, as is the int -1.
            if (value == null)
                return PropertyManager.GetLocalizedString ("VariesAcross");

            if (value.GetType () == typeof (int))  // font number?
                {
                if ((int) value == -1)
                    return PropertyManager.GetLocalizedString ("VariesAcross");
                else
                    {
                    // Font numbers belong to a design file, so the number is resolved through the
                    // file of the model that owns the instance; if no font matches, the number
                    // falls through and is shown as its ToString text, for example an unknown 17
                    // shows as "17".
                    ModelReference modelRef = PropertyManager.GetModelRefFromInstance (propVal.Instance);
                    MstnFont font = MstnFonts.GetFontFromNumber (Convert.ToUInt32 ((int) value), modelRef.MSDgnFileIntPtr);
                    if (font != null)
                        {
                        return font.GetName ();
                        }
                    }
                }
            if (value is MstnFont)
                {
                return (value as MstnFont).GetName ();
                }
            if (value is string)
                {
                return value as string;
                }
            return value.ToString ();
            }

        // convert from text display string
        public override object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, string externalString)
            {
            ModelReference modelRef = PropertyManager.GetModelRefFromInstance (propVal.Instance);
            IntPtr msDgnFilePtr = modelRef.MSDgnFileIntPtr;

            // font number?
            uint number = (uint) propVal.IntValue;
            // The current number is passed by ref into the name lookup. The text is tried as a
            // font name first, and only when no font has that name is it parsed as a number, which
            // is accepted only if a font exists under it. Text that cannot be parsed or is out of
            // range, such as a negative number, throws inside Convert.ToUInt32; the exception is
            // caught and the value stays unchanged.
            try
                {
                MstnFont font = MstnFonts.GetFontFromName (ref number, externalString, msDgnFilePtr);

                if (font != null)
                    {
                    // A font found by name is returned as its number in this file, not as the font
                    // object.
                    return font.FindNumberInFile (msDgnFilePtr, true);
                    }
                else  // if number check validity of number
                    {
                    number = Convert.ToUInt32 (externalString);
                    font = MstnFonts.GetFontFromNumber (number, msDgnFilePtr);
                    if (font != null)
                        return number;
                    }
                }
            catch (OverflowException) { }
            catch (FormatException) { }

            // Every failed case falls back to the current integer value, so the property keeps its
            // old font.
            return propVal.IntValue;
            }
        }

    #endregion

    #region "String and Value Formatters"


    /// <summary>
    /// Drop-down editor that lists the fonts available to the instance's design file with an icon
    /// for each font type, paints the current font's type icon in the grid cell, and returns the
    /// chosen font.
    /// </summary>
    class FontNameEditor : ECPropertyUITypeEditor
    {
        /// <summary>
        /// The first image list slot is one below the lowest font type value, so this is subtracted
        /// from the type to get an image index.
        /// </summary>
        private const int enumDifference = 1;
        /// <summary>
        /// GetFontListBox sets this to the current font, and a click or Enter in the list
        /// overwrites it; EditValue reads it after the drop-down closes.
        /// </summary>
        private MstnFont m_selectedFont = null;
        /// <summary>
        /// Kept so that the list event handlers can close the drop-down they were opened from.
        /// </summary>
        private IWindowsFormsEditorService m_edSvc = null;
        /// <summary>
        /// Built once in the constructor with three images, indexed by font type minus
        /// enumDifference.
        /// </summary>
        private ImageList m_fontIconList = null;

        // Derived classes can override to return different item subsets (i.e. IDO, SORA, kfont)
        protected virtual List<MstnFont> GetFontList (IntPtr dgnfilePtr)
        {
            List<MstnFont> fonts = new List<MstnFont> ();
            MstnFonts.GetFontList (fonts, dgnfilePtr);

            // Remove any unselectable typefaces
            List<MstnFont> lst = new List<MstnFont> ();
            // Three session capability flags decide whether RSC, SHX and TrueType fonts may be
            // offered; a font whose type is disabled is left out of the returned list.
            bool rsc = Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled (51);
            bool shx = Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled (52);
            bool trueType = Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled (53);

            // A font of any other type passes all three checks and is kept.
            foreach (MstnFont mstnFont in fonts)
            {
                if (!rsc && MstnFontType.Rsc == mstnFont.GetType ())
                    continue;

                if (!shx && MstnFontType.Shx == mstnFont.GetType ())
                    continue;

                if (!trueType && MstnFontType.TrueType == mstnFont.GetType ())
                    continue;

                lst.Add (mstnFont);
            }

            return lst;
        }

        // Derived classes can override to return different item appearances (i.e. iconic w/background colors /fonts)
        protected virtual EnterKeyImageListBox GetFontListBox (List<MstnFont> fontList, IECPropertyValue propertyValue)
        {
            EnterKeyImageListBox fontListBox = new EnterKeyImageListBox ();

            MstnFont currentFont = null;
            uint currentFontPtr = 0;
            // Only a non-null value has a current font; for a null or varies value nothing is
            // preselected and m_selectedFont keeps the null that EditValue set.
            if (!propertyValue.IsNull && propertyValue.NativeValue != null)
            {
                currentFont = GetCurrentFont (propertyValue);
                // The native font pointer is what identifies list entries, because the font from
                // the property may be a different object from the one in the list.
                currentFontPtr = currentFont.GetFontPtr ();

                // Note: currentFont can be a hidden font, and since we use the font list to pick items
                //  then the selectedItem will never be identified. Fix by adding the selected
                //  font to the list. 
                if (currentFont.IsHidden ())
                    fontList.Add (currentFont);
            }

            // Iterate the font list and add to the list box.
            foreach (MstnFont font in fontList)
            {
                // NB: To support hidden fonts that are not in the font table we have to add
                //  them to the list, but using the hidden font to pick may not find them.
                //  Exploit knowledge that pointers are the same.
                ImageListBoxItem lbi = new ImageListBoxItem (font.GetName ());

                // account for not-used enum = the -1 offset.
                lbi.ImageIndex = (int) font.GetType () - enumDifference;
                // Each item keeps its MstnFont, which ProcessSelectedListItem reads back; its
                // image index is the type minus enumDifference, so a type value of 2 shows image
                // 1.
                lbi.UserData = font;
                // Fonts that are not present are drawn in red.
                lbi.ForeColor = font.IsPresent () ? Color.Black : Color.Red;

                fontListBox.Items.Add (lbi);

                // A pointer match both preselects the current font and stores it in
                // m_selectedFont, so closing without picking returns the current font.
                if (currentFont != null && currentFontPtr == font.GetFontPtr ())
                {
                    m_selectedFont = font;
                    fontListBox.SelectedItem = lbi;
                }
            }
            return fontListBox;
        }

        public FontNameEditor ()
        {
            // Builds the three-entry icon list; the order in which images are added decides which
            // font type each image stands for.
            ImageList imageList = new ImageList ();

            Size size = new Size (16, 16);
            // draw w/black char and white background.
            Icon icon = new Icon ("BentleyB", (IconType) 0x5749636E, 0, unchecked((ColorIndex) (-1)), ref size);

            Bitmap iconBitmap = icon.GetBitmap ();
            // If the icon has no bitmap form, its Windows icon is converted instead.
            if (iconBitmap == null)
                iconBitmap = icon.GetIcon ().ToBitmap ();

            // set image list size and color re: icons.
            imageList.ImageSize = iconBitmap.Size;
            imageList.ColorDepth = ColorDepth.Depth32Bit;

            // The bitmap is copied before the icon is disposed, so the image list holds a bitmap
            // that outlives the icon.
            Bitmap clonedIcon = new Bitmap (iconBitmap);
            imageList.Images.Add (clonedIcon);

            icon.Dispose ();

            // Get additional imagery for the Fonts dropdown icons, one per remaining font type.
            for (int i = 0; i < 2; ++i)
            {
                // The loop loads icon ids -6303 and then -6304, which become image slots 1 and 2.
                icon = new Icon ((IconType) 0x49636F6E, (IconId) (-6303 - i), (string) null, 0, 0, (ColorIndex) 7);
                iconBitmap = icon.GetBitmap ();
                clonedIcon = new Bitmap (iconBitmap);

                // Note: Offset by 1 to account for the lack of a MstnFontType None
                imageList.Images.Add (clonedIcon);
                icon.Dispose ();
            }

            m_fontIconList = imageList;
        }

        public override bool GetPaintValueSupported (ITypeDescriptorContext context, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            return true;
        }

        private MstnFont GetCurrentFont (IECPropertyValue propertyValue)
        {
            // A value that already holds an MstnFont is used as is; otherwise the integer is
            // resolved as a font number in the instance's design file.
            if (!propertyValue.IsNull && propertyValue.NativeValue is MstnFont)
            {
                return propertyValue.NativeValue as MstnFont;
            }

            ModelReference modelRef = PropertyManager.GetModelRefFromInstance (propertyValue.Instance);

            return MstnFonts.ResolveFontNumber ((uint) propertyValue.IntValue, modelRef.MSDgnFileIntPtr);
        }

        public override void PaintValue (PaintValueEventArgs args, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            Graphics g = args.Graphics;

            // A null value paints nothing.
            if (propertyValue.IsNull)
                return;

            Rectangle bounds = args.Bounds;

            Rectangle rect = new Rectangle (bounds.Location, new Size (args.Bounds.Width, args.Bounds.Height));

            // Check for Varies Across and display if found.
            if (propertyValue.NativeValue == null || (!(propertyValue.NativeValue is MstnFont) && -1 == propertyValue.IntValue))
            {
                // A null native value or a font number of -1 is the varies case, and the cell is
                // filled red instead of showing an icon.
                SolidBrush brush = new SolidBrush (Color.Red);
                g.FillRectangle (brush, rect);
                return;
            }

            MstnFont currentFont = GetCurrentFont (propertyValue);
            // The icon is chosen with the same index rule used for list items: type minus
            // enumDifference.
            Image fontIcon = m_fontIconList.Images[(int) currentFont.GetType () - enumDifference]; // MstnFontType.NoFont offset
            g.DrawImage (fontIcon, rect);
        }

        public override UITypeEditorEditStyle GetEditStyle (ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue (ITypeDescriptorContext context, IServiceProvider provider, object value, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            // Without an instance or an editor service, the value comes back unchanged and no
            // drop-down is shown.
            IECInstance inst = propertyValue.Instance;
            if (null == inst)
                return value;

            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService) provider.GetService (typeof (IWindowsFormsEditorService));
            if (edSvc == null)
                return value;

            ModelReference modelRef = PropertyManager.GetModelRefFromInstance (propertyValue.Instance);
            // Uses the active model when the instance gives no model reference.
            if (null == modelRef)
                modelRef = ModelReference.Active;

            IntPtr msDgnFilePtr = modelRef.MSDgnFileIntPtr;

            // Cleared before each edit so that a pick from an earlier drop-down cannot carry into
            // this one; GetFontListBox may then set it to the current font.
            m_selectedFont = null;
            // These are virtual calls, so BigFontNameEditor can replace the list contents and add
            // entries.
            List<MstnFont> fontList = GetFontList (msDgnFilePtr);
            EnterKeyImageListBox fontListBox = GetFontListBox (fontList, propertyValue);

            // Handle list events.
            fontListBox.ImageList = m_fontIconList;
            // Both mouse-up and Enter commit the highlighted item through ProcessSelectedListItem.
            fontListBox.MouseUp += new MouseEventHandler (OnClickInList);
            fontListBox.EnterPressed += new EventHandler (OnEnterPressedInList);
            fontListBox.Height = 300;

            // Show the panel.
            m_edSvc = edSvc;
            // m_edSvc must be assigned before this call because the handlers close the drop-down
            // through it. DropDownControl blocks until the drop-down closes. After that, an
            // MstnFont is returned when the value was null or already an MstnFont; otherwise the
            // result is the chosen font's number in this file, or the incoming value when nothing
            // is selected.
            edSvc.DropDownControl (fontListBox);

            // user may have cancelled.
            if (propertyValue.IsNull || propertyValue.NativeValue is MstnFont || propertyValue.NativeValue == null)
                return m_selectedFont; // Return the MstnFont so it refreshes across multiple models.
            else
                return value = (null == m_selectedFont) ? value : (int) m_selectedFont.FindNumberInFile (msDgnFilePtr, true);
        }

        private void ProcessSelectedListItem (ListBox listBox)
        {
            object selectedItem = listBox.SelectedItem;
            // Only an item of exactly type ImageListBoxItem whose UserData is exactly an MstnFont
            // updates the selection; the drop-down closes in either case.
            if (selectedItem != null && selectedItem.GetType () == typeof (ImageListBoxItem))
            {
                ImageListBoxItem ilbItem = (ImageListBoxItem) selectedItem;
                if (null != ilbItem.UserData && ilbItem.UserData.GetType () == typeof (MstnFont))
                {
                    m_selectedFont = (MstnFont) ilbItem.UserData;
                }
            }

            m_edSvc.CloseDropDown ();
        }

        private void OnClickInList (object sender, MouseEventArgs e)
        {
            ProcessSelectedListItem (sender as ListBox);
        }

        private void OnEnterPressedInList (object sender, EventArgs e)
        {
            ProcessSelectedListItem (sender as ListBox);
        }
    }

    // Hook derived class to control contents without requiring overriding the interface again.
    class BigFontNameEditor : FontNameEditor
    {
        // Overridden to return only bigfonts.
        protected override List<MstnFont> GetFontList (IntPtr dgnfilePtr)
        {
            // Returns the big font list without the capability filtering that the base class
            // applies.
            List<MstnFont> bigFonts = new List<MstnFont> ();
            MstnFonts.GetBigFontList (bigFonts, dgnfilePtr);
            return bigFonts;
        }

        // Overridden to add a 'none' entry.
        protected override EnterKeyImageListBox GetFontListBox (List<MstnFont> fontList, IECPropertyValue propertyValue)
        {
            // The base class builds and preselects the list first; a None entry holding font
            // number 0 from this file is then inserted at the top, with no image index set.
            EnterKeyImageListBox fontListBox = base.GetFontListBox (fontList, propertyValue);
            ImageListBoxItem lbi = new ImageListBoxItem (PropertyManager.GetLocalizedString ("None"));
            lbi.ForeColor = Color.Black;

            ModelReference modelRef = PropertyManager.GetModelRefFromInstance (propertyValue.Instance);
            IntPtr msDgnFilePtr = modelRef.MSDgnFileIntPtr;

            MstnFont font = MstnFonts.GetFontFromNumber (0, msDgnFilePtr);
            lbi.UserData = font;

            fontListBox.Items.Insert (0, lbi);

            return fontListBox;
        }

        public BigFontNameEditor ()
            : base ()
        {
        }
    }

    // Returns an MstnFont
    class FontNameValueFormatter : BasePropertyFormatter
        {
        public override IECInstance GetFormatControl (int mode, bool initializeAll)
            {
            return StringFormatProvider.CreateFormatControllerInstance (mode, initializeAll);
            }

        // Derived classes can override to return different appearances (i.e. iconic w/background colors /fonts)
        //  * Plus we need to format a string, so get the name, and pass it to the string provider 
        public override string GetFormattedString (IECPropertyValue propVal, IECInstance formatControl)
            {
            // Any exception while resolving or formatting yields an empty string, for example when
            // a font number has no font and GetName is called on null.
            try
                {
                // An MstnFont value is formatted by its name, a null value or -1 is the varies
                // case, and any other integer is looked up as a font number in the instance's
                // design file.
                if (propVal.NativeValue is MstnFont)
                    {
                    MstnFont ele = propVal.NativeValue as MstnFont;
                    return StringFormatProvider.GetFormattedString( ele.GetName (), formatControl );
                    }

                else if( null == propVal.NativeValue || -1 == propVal.IntValue )
                    return StringFormatProvider.GetFormattedString (PropertyManager.GetLocalizedString ("VariesAcross"), formatControl);

                else
                    {
                    ModelReference modelRef = PropertyManager.GetModelRefFromInstance (propVal.Instance);
                    IntPtr msDgnFilePtr = modelRef.MSDgnFileIntPtr;
                    MstnFont font = MstnFonts.GetFontFromNumber( (uint) propVal.IntValue, msDgnFilePtr );
                    return StringFormatProvider.GetFormattedString( font.GetName (), formatControl);
                    }
                }
            catch (System.Exception)
                {
                return string.Empty;
                }
            }
        }

    class TextPositiveNumValueFormatter : BasePropertyFormatter
        {
        public override IECInstance GetFormatControl (int mode, bool initializeAll)
            {
            return DoubleFormatProvider.CreateFormatControllerInstance (mode, initializeAll);
            }

        public override string GetFormattedString (IECPropertyValue propVal, IECInstance formatControl)
            {
            // -1.0 returns the localized VariesAcross text directly, without the double format
            // controls; all other values go through DoubleFormatProvider.
            if ((double) propVal.DoubleValue == -1.0)
                return PropertyManager.GetLocalizedString ("VariesAcross");

            return DoubleFormatProvider.GetFormattedDouble (propVal.DoubleValue, formatControl);
            }
        }

    /// <summary>
    /// Formats an enum-valued property as its localized member name; the constructor is protected,
    /// so only subclasses that name an enum type create it.
    /// </summary>
    class LocalizedEnumValueFormatter : BasePropertyFormatter
        {
        protected LocalizedEnumValueFormatter (Type enumType)
            {
            m_EnumType = enumType;
            }

        public override IECInstance GetFormatControl (int mode, bool initializeAll)
            {
            return StringFormatProvider.CreateFormatControllerInstance (mode, initializeAll);
            }

        public override string GetFormattedString (IECPropertyValue propVal, IECInstance formatControl)
            {
            string str;

            // -1 is the varies sentinel and is checked before any enum lookup.
            if (propVal.IntValue == -1)
                str = PropertyManager.GetLocalizedString ("VariesAcross");
            else
                {
                try
                    {
                    // If the name lookup or localization throws, the property's own string value
                    // is shown instead; either result then goes through StringFormatProvider.
                    str = PropertyManager.GetLocalizedString (System.Enum.GetName (m_EnumType, propVal.IntValue));
                    }
                catch (System.Exception)
                    {
                    str = propVal.StringValue;
                    }
                }

            return StringFormatProvider.GetFormattedString (str, formatControl);
            }

        /// <summary>
        /// Enum type whose member names are looked up; the constructor sets it once.
        /// </summary>
        private Type m_EnumType;
        }

    /// <summary>
    /// Formats justification values by their localized member names.
    /// </summary>
    class JustificationValueFormatter : LocalizedEnumValueFormatter
        {
        public JustificationValueFormatter () : base (typeof (Bentley.MicroStation.Text.Justification)) { }
        }

    class LineSpacingTypeValueFormatter : LocalizedEnumValueFormatter
        {
        public LineSpacingTypeValueFormatter () : base (typeof (LineSpacingType)) { }
        }

    #endregion
    }
