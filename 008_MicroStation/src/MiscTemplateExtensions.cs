/*
 * Supplies fixed, localized pick lists of integer codes for EC properties shown in MicroStation
 * property panes. Each converter or editor builds a new list on every call, pairing a string from
 * TemplateExtensionManager.GetLocalizedString with the integer that is stored for the property.
 * Simple converters return the list from GetStandardValueMemberArray. Struct converters hand
 * theirs to BaseListAndCriteriaStructTypeConverterInt, and the matching editors put the same pairs
 * into a WinForms ListBox. Some converters expose a public static builder so that a second class
 * can reuse the list, and no state is held between calls.
 */
using System;
using System.ComponentModel;

using System.Windows.Forms;
using System.Drawing;

using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;




namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Maps localized context-menu priority names to their numeric priorities; the stored property
    /// value is the integer, not the label.
    /// </summary>
    public class ContextMenuPriorityTypeConverter : ECSimpleListTypeConverter
    {
        /// <summary>
        /// Returning true tells the standard TypeConverter contract that the list is closed, so the
        /// grid offers only these entries and no typed-in values.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// The entries go in the order added, which is not numeric order: user and common
        /// priorities 700 down to 0 come first, then the top groups 950 to 900, then the bottom
        /// groups -2 to -10. Picking the "PRIORITY_Delete" label, for example, stores 100.
        /// </summary>
        protected override ECStandardValueMemberArray GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            ECStandardValueMemberArray list = new ECStandardValueMemberArray();

            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_UserCommon"), 700));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_CommonManipulation"), 500));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_ElementSpecific"), 400));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_UserSelection"), 350));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_Selection"), 300));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_UserClipboard"), 250));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_Clipboard"), 200));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_UserDelete"), 150));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_Delete"), 100));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_UserProperties"), 50));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_Properties"), 0));
            // The top groups sit above every earlier value, since the highest earlier value is
            // 700, and each step down is 10 except the last, which is 20 (920 to 900).
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_TopGroup1"), 950));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_TopGroup2"), 940));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_TopGroup3"), 930));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_TopGroup4"), 920));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_TopGroup5"), 900));
            // The bottom groups are negative and step by 2, so they all rank below
            // "PRIORITY_Properties" at 0.
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_BottomGroup1"), -2));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_BottomGroup2"), -4));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_BottomGroup3"), -6));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_BottomGroup4"), -8));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PRIORITY_BottomGroup5"), -10));

            return list;
        }
    }

    /// <summary>
    /// Offers element class codes as a closed list, and shares the builder with
    /// ElementClassStructTypeConverter.
    /// </summary>
    public class ElementClassTypeConverter : ECSimpleListTypeConverter
    {
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// With false the list holds only Primary (0) and Construction (2). With true five more
        /// classes are appended, giving seven entries in the value order 0, 2, 1, 3, 4, 5, 6. Both
        /// calls shown pass false.
        /// </summary>
        public static ECStandardValueMemberArray GetClassList(bool loadAllClassTypes)
        {
            ECStandardValueMemberArray list = new ECStandardValueMemberArray();
            // The class codes are not contiguous in the short list: Construction is 2 because 1
            // belongs to PatternComponent, which is added only when the full list is requested.
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("Primary"), 0));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("Construction"), 2));

            // Entries added here come after Construction in display order even though
            // PatternComponent's code, 1, is lower.
            if (loadAllClassTypes)
            {
                list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PatternComponent"), 1));
                list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("Dimension"), 3));
                list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("PrimaryRule"), 4));
                list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("LinearPatterned"), 5));
                list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("ConstructionRule"), 6));
            }

            return list;
        }

        /// <summary>
        /// Uses the short list, so the property grid offers only Primary and Construction.
        /// </summary>
        protected override ECStandardValueMemberArray GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            return GetClassList(false);
        }
    }

    /// <summary>
    /// Struct form of the element class list. The base class receives the list through the override
    /// below.
    /// </summary>
    public class ElementClassStructTypeConverter : BaseListAndCriteriaStructTypeConverterInt
    {
        /// <summary>
        /// Passes "Value" and "Criteria" to the base. The same "Value" string is passed to the base
        /// of the struct editors below.
        /// </summary>
        public ElementClassStructTypeConverter() : base("Value", "Criteria")
        {
        }

        /// <summary>
        /// Reuses GetClassList(false), so this converter and ElementClassTypeConverter offer the
        /// same two entries.
        /// </summary>
        public override ECStandardValueMemberArray GetStandardValueMemberArray()
        {
            return ElementClassTypeConverter.GetClassList(false);
        }
    }

    /// <summary>
    /// Converter for the Icons of Active Command
    /// </summary>
    public class IconTypeTypeConverter : ECSimpleListTypeConverter
    {
        /// <summary>
        /// Closed list: only the five icon kinds below can be chosen.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Apart from 0, the values are large literal codes that are stored as they stand. Any code
        /// that reads this property must compare against these exact numbers.
        /// </summary>
        protected override ECStandardValueMemberArray GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            ECStandardValueMemberArray list = new ECStandardValueMemberArray();
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("SmallOrLarge"), 0)); //small or large
            // The trailing comments on these lines restate the localized keys. The integers
            // themselves are what gets written to the property.
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("Custom"), 1231253358)); //single custom
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("WindowsICO"), 1464427374));  //windows ICO
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("Bitmap"), 1114207309));   //bitmap
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("SmallOrLargeBitmap"), 1114919756));   //small or large bitmap
            return list;
        }
    }


    /// <summary>
    /// Converter generating a list of justifications for the shareable note node.
    /// </summary>
    public class TextNodeJustificationTypeConverter : ECSimpleListTypeConverter
    {
        /// <summary>
        /// Delegates to the public static builder so the same list can be fetched without a
        /// converter instance.
        /// </summary>
        protected override ECStandardValueMemberArray GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            return GetNodeJustificationList();
        }

        /// <summary>
        /// Builds 25 entries with contiguous codes 0 through 24. Codes 0–14 cover the left,
        /// left-margin, center, right-margin and right columns in groups of three (top, center,
        /// bottom). Codes 15–24 add a cap and a descender variant for each of those five columns.
        /// </summary>
        public static ECStandardValueMemberArray GetNodeJustificationList()
        {
            ECStandardValueMemberArray list = new ECStandardValueMemberArray();
            // The key string, here "LeftTop", only selects the localized label; the value 0 is
            // what gets stored.
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("LeftTop"), 0));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("LeftCenter"), 1));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("LeftBottom"), 2));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("LeftMarginTop"), 3));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("LeftMarginCenter"), 4));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("LeftMarginBottom"), 5));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("CenterTop"), 6));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("CenterCenter"), 7));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("CenterBottom"), 8));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("RightMarginTop"), 9));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("RightMarginCenter"), 10));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("RightMarginBottom"), 11));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("RightTop"), 12));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("RightCenter"), 13));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("RightBottom"), 14));
            // Cap and descender codes alternate per column, so for example CenterCap is 19 and
            // CenterDescender is 20.
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("LeftCap"), 15));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("LeftDescender"), 16));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("LeftMarginCap"), 17));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("LeftMarginDescender"), 18));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("CenterCap"), 19));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("CenterDescender"), 20));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("RightMarginCap"), 21));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("RightMarginDescender"), 22));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("RightCap"), 23));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("RightDescender"), 24));

            return list;
        }
    }


    /// <summary>
    /// Converter generating a list of justifications for the shareable note text.
    /// </summary>
    public class TextJustificationTypeConverter : ECSimpleListTypeConverter
    {
        /// <summary>
        /// Unlike the first converters, this one does not override GetStandardValuesExclusive, so
        /// the base class decides whether values outside the list may be typed.
        /// </summary>
        protected override ECStandardValueMemberArray GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            return GetTextJustificationList();
        }

        /// <summary>
        /// Returns a nine-entry subset of the node list that keeps the same codes for the same
        /// labels, leaving gaps at 3–5, 9–11 and 15 and above. The margin, cap and descender
        /// variants are omitted.
        /// </summary>
        public static ECStandardValueMemberArray GetTextJustificationList()
        {
            ECStandardValueMemberArray list = new ECStandardValueMemberArray();

            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("LeftTop"), 0));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("LeftCenter"), 1));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("LeftBottom"), 2));
            // The jump from 2 to 6 keeps CenterTop equal to its code in GetNodeJustificationList,
            // so a value such as CenterCenter = 7 means the same position in both lists.
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("CenterTop"), 6));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("CenterCenter"), 7));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("CenterBottom"), 8));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("RightTop"), 12));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("RightCenter"), 13));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("RightBottom"), 14));

            return list;
        }
    }

    /// <summary>
    /// Three-way fill choice. The same label and value pairs are also built separately in
    /// AreaFillStructTypeConverter and AreaFillStructEditor, so all three must be kept in step when
    /// an entry changes.
    /// </summary>
    public class AreaFillTypeConverter : ECSimpleListTypeConverter
    {
        protected override ECStandardValueMemberArray GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            return GetFillTypeList();
        }

        /// <summary>
        /// Builds NotFilled = 0, Filled = 1 and Outlined = 2, and is exposed as a public static so
        /// the list can be obtained without a converter instance.
        /// </summary>
        public static ECStandardValueMemberArray GetFillTypeList()
        {
            ECStandardValueMemberArray list = new ECStandardValueMemberArray();

            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("AREAFILL_NotFilled"), 0));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("AREAFILL_Filled"), 1));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("AREAFILL_Outlined"), 2));

            return list;
        }
    }

    /// <summary>
    /// Struct form of the fill choice. It builds its own list instead of calling GetFillTypeList,
    /// though the contents are identical.
    /// </summary>
    public class AreaFillStructTypeConverter : BaseListAndCriteriaStructTypeConverterInt
    {
        public AreaFillStructTypeConverter() : base("Value", "Criteria")
        {
        }

        /// <summary>
        /// Called by the base class to get the choices for the struct's value. The codes must match
        /// those in GetFillTypeList and AreaFillStructEditor.
        /// </summary>
        public override ECStandardValueMemberArray GetStandardValueMemberArray()
        {
            ECStandardValueMemberArray list = new ECStandardValueMemberArray();
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("AREAFILL_NotFilled"), 0));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("AREAFILL_Filled"), 1));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("AREAFILL_Outlined"), 2));

            return list;
        }
    }

    /// <summary>
    /// Implements the editor for the "AreaFillStructTypeConverter"
    /// </summary>
    public class AreaFillStructEditor : BasePropertyValuesListEditor
    {
        /// <summary>
        /// "Value" matches the first string the struct converter passes to its base.
        /// </summary>
        public AreaFillStructEditor() : base("Value")
        {
        }

        /// <summary>
        /// Adds the three fill entries straight into the supplied ListBox. The other parameters are
        /// not used here, so the choices do not depend on the current value or context.
        /// </summary>
        public override void LoadPropertyList(ITypeDescriptorContext context, object value, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor, IServiceProvider provider, ListBox pListBox)
        {
            pListBox.Items.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("AREAFILL_NotFilled"), 0));
            pListBox.Items.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("AREAFILL_Filled"), 1));
            pListBox.Items.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("AREAFILL_Outlined"), 2));
        }


    }

    /// <summary>
    /// Two-way choice between a solid area (0) and a hole (1). The same pairs are repeated in the
    /// struct converter and the editor below.
    /// </summary>
    public class AreaModeTypeConverter : ECSimpleListTypeConverter
    {
        protected override ECStandardValueMemberArray GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            ECStandardValueMemberArray list = new ECStandardValueMemberArray();
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("AREAMODE_Solid"), 0));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("AREAMODE_Hole"), 1));
            return list;
        }
    }

    /// <summary>
    /// Struct form of the solid or hole choice, with the same "Value" and "Criteria" strings as the
    /// other struct converters.
    /// </summary>
    public class AreaModeStructTypeConverter : BaseListAndCriteriaStructTypeConverterInt
    {
        public AreaModeStructTypeConverter() : base("Value", "Criteria")
        {
        }

        /// <summary>
        /// Builds the same two entries as AreaModeTypeConverter. A change to one must be repeated
        /// here and in AreaModeStructEditor.
        /// </summary>
        public override ECStandardValueMemberArray GetStandardValueMemberArray()
        {
            ECStandardValueMemberArray list = new ECStandardValueMemberArray();
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("AREAMODE_Solid"), 0));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("AREAMODE_Hole"), 1));
            return list;
        }
    }

    /// <summary>
    /// Implements the editor for the "AreaModeStructTypeConverter"
    /// </summary>
    public class AreaModeStructEditor : BasePropertyValuesListEditor
    {
        /// <summary>
        /// Passes the same "Value" string as AreaFillStructEditor.
        /// </summary>
        public AreaModeStructEditor() : base("Value")
        {
        }

        /// <summary>
        /// Puts the two area mode entries into the ListBox as ECStandardValueMember objects, so
        /// each item carries both its label and its integer code.
        /// </summary>
        public override void LoadPropertyList(ITypeDescriptorContext context, object value, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor, IServiceProvider provider, ListBox pListBox)
        {
            pListBox.Items.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("AREAMODE_Solid"), 0));
            pListBox.Items.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("AREAMODE_Hole"), 1));
        }
    }
    /// <summary>
    /// Choice of when a template association applies.
    /// </summary>
    public class AssociateTemplateTypeConverter : ECSimpleListTypeConverter
    {
        protected override ECStandardValueMemberArray GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            ECStandardValueMemberArray list = new ECStandardValueMemberArray();
            // The entries are listed Always, Never, UseAssociationLock, but their codes are 1, 0
            // and 2, so display position does not equal the stored value. Choosing Never stores 0.
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("ASSOCIATE_Always"), 1));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("ASSOCIATE_Never"), 0));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("ASSOCIATE_UseAssociationLock"), 2));
            return list;
        }
    }

    /// <summary>
    /// Offers which dimensionality a setting targets.
    /// </summary>
    public class DimensionTypeConverter : ECSimpleListTypeConverter
    {
        protected override ECStandardValueMemberArray GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            ECStandardValueMemberArray list = new ECStandardValueMemberArray();
            // The codes are 0, 2 and 3, with no entry for 1. Both stores 0, while 2D and 3D store
            // a code equal to their dimension count.
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("DIMENSION_Both"), 0));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("DIMENSION_2D"), 2));
            list.Add(new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("DIMENSION_3D"), 3));
            return list;
        }
    }


}
