/*
 * Property-grid type converters that turn EC property values from templates into display text, and
 * for one struct type parse edited text back. The array converters walk an array of structs and
 * show the first non-null "Value" member, adding "..." when another non-null one follows. Some
 * converters also swap reserved numbers for the localized "ByCell" or "ByLevel" labels, or look a
 * number up in a name list. The list converters rebuild their localized choice lists on each call
 * from fixed numbers. Each converter here except the two criteria converters and the font-name
 * list converter answers false to CanConvertFromString and returns null from ConvertFromString, so
 * those properties are read-only as text.
 */
using System;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Generic array summary converter. It shows the raw string of the first non-null "Value"
    /// member, with no substitution of reserved numbers.
    /// </summary>
    public class ValueArrayTypeConverter : ECCustomFormatTypeConverter
    {
        public ValueArrayTypeConverter ()
            : base(true) { }

        /// <summary>
        /// For an array of [null, 5, 7, 9] this returns "5...": 5 is stored first, then 7 finds the
        /// string non-empty, so "..." is added and the loop ends. A non-array value, or one with no
        /// non-null members, gives an empty string.
        /// </summary>
        public string BuildArrayValueStringFromProperty(IECPropertyValue propVal, string valueMemberName)
            {
            string buildValueString = string.Empty;
            if (propVal.IsArray)
                {
                // Each array member is cast to IECValueContainer, so members must be struct-like
                // containers that expose the named member.
                foreach (IECPropertyValue arrayMember in (IECValueContainer)propVal)
                    {
                    IECPropertyValue structValue = ((IECValueContainer)arrayMember).GetPropertyValue(valueMemberName);
                    // Null or IsNull members are skipped, so leading empty entries don't count
                    // toward the "..." check.
                    if (null != structValue && !structValue.IsNull)
                        {
                        // A non-empty string means one value is already stored. The loop stops at
                        // the second non-null value, so at most one value and the ellipsis are
                        // shown. A first value whose StringValue is empty doesn't trip this check,
                        // so a later value can replace it.
                        if (buildValueString.Length != 0)
                            {
                            buildValueString = buildValueString + "...";
                            break;
                            }
                        buildValueString = structValue.StringValue;
                        }
                    }
                }
            return buildValueString;
            }

        /// <summary>
        /// Text entry is not supported: this returns null, and CanConvertFromString below reports
        /// false.
        /// </summary>
        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, string externalString)
            {
            return null;
            }

        public override bool CanConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
            {
            return false;
            }

        /// <summary>
        /// The value argument is ignored. The text always comes from the "Value" member of each
        /// array entry of propVal.
        /// </summary>
        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, object value)
            {
            return BuildArrayValueStringFromProperty (propVal, "Value");
            }
        }

    //----------------- Line Style -------------------
    public class LineStyleValueArrayTypeConverter : ECCustomFormatTypeConverter
        {
        public LineStyleValueArrayTypeConverter()
            : base(true) { }

        /// <summary>
        /// Same first-value-plus-ellipsis walk as the generic converter. The shown value is checked
        /// against two reserved numbers and swapped for a localized label.
        /// </summary>
        public string BuildArrayValueStringFromProperty (IECPropertyValue propVal, string valueMemberName)
            {
            string buildValueString = string.Empty;

            if (propVal.IsArray)
                {
                foreach (IECPropertyValue arrayMember in (IECValueContainer)propVal)
                    {
                    IECPropertyValue structValue = ((IECValueContainer)arrayMember).GetPropertyValue(valueMemberName);
                    if (null != structValue && !structValue.IsNull)
                        {
                        if (buildValueString.Length != 0)
                            {
                            buildValueString = buildValueString + "...";
                            break;
                            }
                        // The reserved numbers are compared as strings, so only an exact decimal
                        // match counts. "2147483646" becomes "ByCell" and "2147483647"
                        // (Int32.MaxValue) becomes "ByLevel". Any other text, such as "3", passes
                        // through unchanged.
                        Int32 mixedInt = 2147483646;
                        Int32 mixedInt2 = Int32.MaxValue;
                        if (structValue.StringValue.Equals(mixedInt.ToString()))
                            buildValueString = TemplateExtensionManager.GetLocalizedString ("ByCell");
                        else if (structValue.StringValue.Equals(mixedInt2.ToString()))
                            buildValueString = TemplateExtensionManager.GetLocalizedString ("ByLevel");
                        else
                            buildValueString = structValue.StringValue;
                        }
                    }
                }
            return buildValueString;
            }

        public override object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, string externalString)
            {
            return null;
            }

        public override bool CanConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
            {
            return false;
            }

        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, object value)
            {
            return BuildArrayValueStringFromProperty (propVal, "Value");
            }
        }

    //----------------- LineWeight -------------------
    public class LineWeightValueArrayTypeConverter : ECCustomFormatTypeConverter
        {
        public LineWeightValueArrayTypeConverter()
            : base(true) { }

        /// <summary>
        /// Same walk as the other array converters. Reserved weights are checked through IntValue,
        /// not through the string.
        /// </summary>
        public string BuildArrayValueStringFromProperty(IECPropertyValue propVal, string valueMemberName)
            {
            string buildValueString = string.Empty;

            if (propVal.IsArray)
                {
                foreach (IECPropertyValue arrayMember in (IECValueContainer)propVal)
                    {
                    IECPropertyValue structValue = ((IECValueContainer)arrayMember).GetPropertyValue (valueMemberName);
                    if (null != structValue && !structValue.IsNull)
                        {
                        if (buildValueString.Length != 0)
                            {
                            buildValueString = buildValueString + "...";
                            break;
                            }
                        // -2 shows the localized "ByCell" and -1 shows "ByLevel". Any other value,
                        // such as 4, shows its StringValue "4".
                        if (-2 == structValue.IntValue)
                            buildValueString = TemplateExtensionManager.GetLocalizedString("ByCell");
                        else if (-1 == structValue.IntValue)
                            buildValueString = TemplateExtensionManager.GetLocalizedString("ByLevel");
                        else
                            buildValueString = structValue.StringValue;
                        }
                    }
                }
            return buildValueString;
            }

        public override object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, string externalString)
            {
            return null;
            }

        public override bool CanConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
            {
            return false;
            }

        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, object value)
            {
            return BuildArrayValueStringFromProperty (propVal, "Value");
            }
        }

    /// <summary>
    /// Array converter that shows a name instead of a number for the first non-null "Value" member.
    /// </summary>
    public class ClassValueArrayTypeConverter : ECCustomFormatTypeConverter
        {
        public ClassValueArrayTypeConverter()
            : base(true) { }

        public string BuildArrayValueStringFromProperty (IECPropertyValue propVal, string valueMemberName)
            {
            string buildValueString = string.Empty;
            if (propVal.IsArray)
                {
                foreach (IECPropertyValue arrayMember in (IECValueContainer)propVal)
                    {
                    IECPropertyValue structValue = ((IECValueContainer)arrayMember).GetPropertyValue(valueMemberName);
                    if (null != structValue && !structValue.IsNull)
                        {
                        if (buildValueString.Length != 0)
                            {
                            buildValueString = buildValueString + "...";
                            break;
                            }
                        // The class list is fetched inside the loop, but only once per call,
                        // because the loop stops at the second non-null member. GetNameForValue
                        // maps the member's IntValue to a display name from that list.
                        ECStandardValueMemberArray members = ElementClassTypeConverter.GetClassList (false);
                        buildValueString = BaseElementParamsExtender.GetNameForValue (structValue.IntValue, members);
                        }
                    }
                }
            return buildValueString;
            }

        public override object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, string externalString)
            {
            return null;
            }

        public override bool CanConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
            {
            return false;
            }

        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, object value)
            {
            return BuildArrayValueStringFromProperty (propVal, "Value");
            }
        }

    /// <summary>
    /// Formats a point setting by reading the sibling "Type" and "Value" members of the struct that
    /// holds propVal.
    /// </summary>
    public class ActivePointValueTypeConverter : ECCustomFormatTypeConverter
        {
        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, object value)
            {
            // A null or IsNull propVal yields null. A present propVal whose struct has no usable
            // "Type" yields an empty string.
            if (null != propVal && !propVal.IsNull)
                {
                string pointString = string.Empty;
                // The Container of propVal is the struct holding it, so "Type" and "Value" are
                // looked up as its siblings.
                IECValueContainer ecStruct = propVal.Container;
                IECPropertyValue pointTypeProp = ecStruct["Type"];
                IECPropertyValue valueProp = ecStruct["Value"];
                if (null != pointTypeProp && !pointTypeProp.IsNull)
                    {
                    pointString = string.Empty;
                    string valueString;
                    // A missing or null "Value" becomes an empty string, so types 1 and 2 then
                    // show "''" and "" respectively.
                    if (null != valueProp && !valueProp.IsNull)
                        valueString = valueProp.StringValue;
                    else
                        valueString = string.Empty;

                    // Type 0 ignores Value and shows a bracketed localized label. Type 1 wraps
                    // Value in single quotes, so "P1" shows as "'P1'". Type 2 shows Value as is.
                    // Any other type falls to default and leaves the empty string.
                    switch (pointTypeProp.IntValue)
                        {
                        case 0:
                            pointString = string.Format ("[{0}]", TemplateExtensionManager.GetLocalizedString("LABEL_PointType_Element"));
                            break;
                        case 1:
                            pointString = string.Format("'{0}'", valueString);
                            break;
                        case 2:
                            pointString = string.Format("{0}", valueString);
                            break;
                        default:
                            break;
                        }
                    return pointString;
                    }
                else
                    return string.Empty;
                }
            return null;
            }

        public override object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, string externalString)
            {
            return null;
            }

        public override bool CanConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
            {
            return false;
            }
        }

    public class SnapModeTypeConverter : ECSimpleListTypeConverter
        {
        protected override ECStandardValueMemberArray GetStandardValueMemberArray (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            // Capacity 17 matches the seventeen entries added below. Each entry's number is a
            // distinct power of two, from 1 (bit 0) through 65536 (bit 16), so each mode occupies
            // its own bit.
            ECStandardValueMemberArray members = new ECStandardValueMemberArray (17);
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_Nearest"), 1));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_Keypoint"), 2));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_Midpoint"), 4));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_Center"), 8));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_Origin"), 16));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_Bisector"), 32));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_Intersection"), 64));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_Tangency"), 128));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_TangentPoint"), 256));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_Perpendicular"), 512));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_PerpendicularPoint"), 1024));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_Parallel"), 2048));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_PointThrough"), 4096));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_PointOn"), 8192));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_Multi1"), 16384));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_Multi2"), 32768));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("SNAPMODE_Multi3"), 65536));
            // TrimExcess drops any unused capacity. With exactly 17 entries added it has nothing
            // to remove unless the capacity was rounded up.
            members.TrimExcess();
            return members;
            }
        }

    public class GridModeTypeConverter : ECSimpleListTypeConverter
        {
        protected override ECStandardValueMemberArray GetStandardValueMemberArray (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            ECStandardValueMemberArray members = new ECStandardValueMemberArray (3);
            // The list order is Orthogonal, Isometric, Offset, but the stored numbers are 0, 2, 1.
            // Display order and numeric order differ on purpose of the mapping, so reordering
            // lines must keep each label with its number.
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("GRIDMODE_Orthogonal"), 0));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("GRIDMODE_Isometric"), 2));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("GRIDMODE_Offset"), 1));
            return members;
            }
        }

    public class GridOrientationTypeConverter : ECSimpleListTypeConverter
        {
        protected override ECStandardValueMemberArray GetStandardValueMemberArray (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            ECStandardValueMemberArray members = new ECStandardValueMemberArray (5);
            // Five orientations numbered 0 to 4 in list order.
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("GRIDORIENTATION_View"), 0));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("GRIDORIENTATION_WorldXY"), 1));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("GRIDORIENTATION_WorldYZ"), 2));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("GRIDORIENTATION_WorldZX"), 3));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("GRIDORIENTATION_Auxillary"), 4));
            return members;
            }
        }

    public class SurfaceCapModeTypeConverter : ECSimpleListTypeConverter
        {
        protected override ECStandardValueMemberArray GetStandardValueMemberArray (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            ECStandardValueMemberArray members = new ECStandardValueMemberArray (2);
            // Two states: 0 shows the localized uncapped label and 1 the capped one.
            members.Add (new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString ("CAPMODE_UnCapped"), 0));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("CAPMODE_Capped"), 1));
            return members;
            }
        }

    public class IsoPlaneModeTypeConverter : ECSimpleListTypeConverter
        {
        protected override ECStandardValueMemberArray GetStandardValueMemberArray (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            ECStandardValueMemberArray members = new ECStandardValueMemberArray (4);
            // Numbering starts at 1, not 0: Top 1, Left 2, Right 3, All 4.
            members.Add (new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString ("ISOPLANEMODE_Top"), 1));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("ISOPLANEMODE_Left"), 2)); 
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("ISOPLANEMODE_Right"), 3));
            members.Add(new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("ISOPLANEMODE_All"), 4));
            return members;
            }
        }

    public class FontNameTypeConverter : ECSimpleStringListTypeConverter
        {
        /// <summary>
        /// Returning true marks the standard values as exclusive in .NET TypeConverter terms, so
        /// the grid offers a fixed drop-down and free text outside the list is not accepted.
        /// </summary>
        public override bool GetStandardValuesExclusive (System.ComponentModel.ITypeDescriptorContext context)
            {
            return true;
            }
        }

    /// <summary>
    /// Edits and shows a struct with a "Value" member and an optional "Criteria" member as one text
    /// of the form value;criteria.
    /// </summary>
    public class CriteriaStructTypeConverter : ECCustomFormatTypeConverter
        {
        public CriteriaStructTypeConverter()
            : base(false) { }

        /// <summary>
        /// The same text is written into every struct value the descriptor enumerates, so all
        /// selected instances receive the edit. Nothing is converted into a return value, and null
        /// is returned.
        /// </summary>
        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, string externalString)
            {
            // The before-change event is raised once before any struct is modified, and the
            // matching after-change event once after the loop, so both bracket all instance edits
            // together.
            Bentley.ECObjects.UI.ECPropertyPane.CallMultiInstanceBeforeChangeEvent(propertyDescriptor);
            foreach (IECStructValue structVal in propertyDescriptor)
            {
                // Splitting with a count of 2 keeps later semicolons in the criteria. "5;a;b"
                // gives "5" and "a;b", and "5" alone gives just "5".
                string[] parts = externalString.Split(new char[]{';'}, 2);

                // String.Split always returns at least one element, so the Value branch runs for
                // every struct, even when the text is empty.
                if(parts.Length > 0)
                {
                    IECPropertyValue value = structVal["Value"] ;
                    // The member's primitive CLR type decides how parts[0] is stored. Double.Parse
                    // and Int32.Parse use the current culture and throw on text they can't read.
                    // Any other primitive type, or a non-primitive type, is stored as the raw
                    // string.
                    IECPrimitiveType prim = value.Type as IECPrimitiveType;
                    if(null != prim)
                    {
                        if (prim.NativeCLRType == typeof(double))
                        {
                            double doubleFromString = System.Double.Parse(parts[0]);
                            value.DoubleValue = doubleFromString;
                        }
                        else if (prim.NativeCLRType == typeof(Int32))
                        {
                            int intFromString = System.Int32.Parse(parts[0]);
                            value.IntValue = intFromString;
                        }
                        else
                        {
                            value.StringValue = parts[0];
                        }
                    }
                    else
                    {
                          value.StringValue = parts[0];
                    }

                }

                // Criteria is written only when a semicolon was present. Text without one leaves
                // the existing criteria unchanged rather than clearing it.
                if(parts.Length > 1)
                {
                    structVal["Criteria"].StringValue = parts[1];
                }

             }
             Bentley.ECObjects.UI.ECPropertyPane.CallMultiInstanceAfterChangeEvent(propertyDescriptor);
            return null;
            }

        /// <summary>
        /// propVal is cast directly to IECStructValue, so this converter must only be attached to
        /// struct properties.
        /// </summary>
        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, object value)
            {
            IECStructValue structVal = (IECStructValue)propVal;
            IECPropertyValue valueProp = structVal["Value"];
            if (!valueProp.IsNull)
            {
                IECPropertyValue criteria = structVal["Criteria"];

                // With no criteria only the value is shown. Otherwise Value 3 with Criteria "x"
                // shows as "3;x", which ConvertFromString splits back into the same two parts.
                if (criteria.IsNull)
                {
                    return valueProp.StringValue;
                }
                else
                {
                    return String.Format("{0};{1}", valueProp.StringValue, criteria.StringValue);
                }
            }
             return string.Empty;
            }
        }

    /// <summary>
    /// Weight variant of the criteria converter. It shows reserved weights as labels, and it
    /// overrides both parsing methods so the text can't be edited.
    /// </summary>
    public class WeightCriteriaStructTypeConverter : CriteriaStructTypeConverter
        {
        /// <summary>
        /// The base constructor with no arguments is chained implicitly, so this converter gets the
        /// same base(false) setting as its parent.
        /// </summary>
        public WeightCriteriaStructTypeConverter()
            { }

        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, object value)
            {
            string weightString;
            IECStructValue structVal = (IECStructValue)propVal;
            IECPropertyValue valueProp = structVal["Value"];
            if (null != valueProp && !valueProp.IsNull)
                {
                weightString = string.Empty;
                int valueInt = valueProp.IntValue;
                // -2 shows "ByCell" and -1 shows "ByLevel", as in the line-weight array converter.
                // With criteria "c", a value of -1 shows as the localized ByLevel label followed
                // by ";c".
                if (-2 == valueInt)
                    weightString = TemplateExtensionManager.GetLocalizedString("ByCell");
                else if (-1 == valueInt)
                    weightString = TemplateExtensionManager.GetLocalizedString("ByLevel");
                else
                    weightString = valueProp.StringValue;
                // Unlike the value member, criteria is not null-checked before IsNull is read.
                IECPropertyValue criteria = structVal["Criteria"];
                if (criteria.IsNull)
                    return weightString;
                else 
                    return string.Format ("{0};{1}", weightString, criteria.StringValue);
                }
                // A missing or null value hides any criteria, and an empty string is shown.
                return string.Empty;
            }

        public override object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, string externalString)
            {
            return null;
            }

        public override bool CanConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
            {
            return false;
            }
        }

    /// <summary>
    /// Single-value line-style display using the same string comparison against the two reserved
    /// numbers as the line-style array converter.
    /// </summary>
    public class LineStyleNameTypeConverter : ECCustomFormatTypeConverter
        {
        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, object value)
            {
            // Null or IsNull input shows an empty string. This converter never returns null from
            // ConvertToString.
            if (null != propVal && !propVal.IsNull)
                {
                string buildValueString = string.Empty;
                Int32 mixedInt = 2147483646;
                Int32 mixedInt2 = Int32.MaxValue;
                // "2147483646" shows "ByCell", "2147483647" shows "ByLevel", and any other stored
                // string is shown unchanged.
                if (propVal.StringValue.Equals(mixedInt.ToString()))
                    buildValueString = TemplateExtensionManager.GetLocalizedString("ByCell");
                else if (propVal.StringValue.Equals(mixedInt2.ToString()))
                    buildValueString = TemplateExtensionManager.GetLocalizedString("ByLevel");
                else
                    buildValueString = propVal.StringValue;
                return buildValueString;
                }
            return string.Empty;
            }

        /// <summary>
        /// Text entry is rejected: parsing returns null and CanConvertFromString reports false.
        /// </summary>
        public override object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, string externalString)
            {
            return null;
            }

        public override bool CanConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
            {
            return false;
            }
        }
    }
