/*
 * Compares element parameters against template and library values and tests whether an element's
 * current settings fall within the acceptable values a template lists.
 * ProcessTextOverrideStructureCompare walks the TextStyleOverrides arrays of two EC instances
 * index by index and appends formatted difference text through ref arguments. AreTextParamsEqual
 * and LineStyleParamsMatch compare raw native parameter blocks through pointers, driven by bit
 * masks. The PropertyMeets* helpers share one lookup order: first an index matched in an original
 * array, then a scan of the current array. They report a match and write a default value back
 * through a pointer or ref argument. ElementMeetsTemplateFillSpecification applies that integer
 * check to an element's fill mode.
 */
#pragma warning disable 618        // Suppress warning that we are using obsolete member in the methods.
using System;
using Bentley.ECObjects.Instance;  // Needed for access to the instance class structures/methods.
using Bentley.ECObjects.Schema;    // Needed for access to the schema class structures/methods.
using Bentley.ECObjects.UI;
using Bentley.Ustn.Element;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// Implementation of IElementParamsExtender interface to handle the Base ECClass.
    /// </summary>
    public partial class BaseElementParamsExtender : IElementParamsExtender, IApplyElementParamsToHandle, IStandardCheckProperties
        {
        /// <summary>
        /// Appends to differenceXmlText one generated entry per TextStyleOverrides member that
        /// differs between localInstance and dgnlibInstance, and sets differencesFound and
        /// fixableError when any entry is produced. It never clears these ref flags, so their
        /// starting values belong to the caller. Lengths and spacings are shown multiplied by
        /// masterPerMeter, slant is shown in degrees, and justification and on/off values are shown
        /// as names, so the report is readable rather than raw stored values.
        /// </summary>
        private unsafe void ProcessTextOverrideStructureCompare (
ref string differenceXmlText,
ref bool fixableError,
ref bool differencesFound,
IECInstance localInstance,
IECInstance dgnlibInstance,
double masterPerMeter)
            {
            // The same property name is used to read the array from both instances and, inside the
            // loop, to fetch each entry, so the two sides are always compared under one name.
            String overridesPropertyName = "TextStyleOverrides";
            IECArrayValue localInstanceOverrideArrayValue = localInstance.GetPropertyValue (overridesPropertyName) as IECArrayValue;
            IECArrayValue dgnlibInstanceOverrideArrayValue = dgnlibInstance.GetPropertyValue (overridesPropertyName) as IECArrayValue;
            // When neither instance holds a usable array there is nothing to compare, and the
            // method returns with all ref arguments untouched.
            if ((null == localInstanceOverrideArrayValue || localInstanceOverrideArrayValue.IsNull) &&
                (null == dgnlibInstanceOverrideArrayValue || dgnlibInstanceOverrideArrayValue.IsNull))
                {
                return;
                }

            string errorString = GetString ("SCPROPERTY_TextStyleOverride");
            string elementErrorString = String.Empty;

            // The loop runs over the longer of the two arrays. For example, a local array of 2
            // entries and a dgnlib array of 3 give count 3 and indices 0, 1 and 2. A side whose
            // array is null or IsNull contributes 0.
            int count = 0;
            if (null != localInstanceOverrideArrayValue && !localInstanceOverrideArrayValue.IsNull)
                {
                count = localInstanceOverrideArrayValue.Count;
                }
            if (null != dgnlibInstanceOverrideArrayValue && !dgnlibInstanceOverrideArrayValue.IsNull)
                {
                if (dgnlibInstanceOverrideArrayValue.Count > count)
                    {
                    count = dgnlibInstanceOverrideArrayValue.Count;
                    }
                }
            for (int curElementParamIndex = 0; curElementParamIndex < count; curElementParamIndex++)
                {
                // Entries are paired purely by position. Entry i of one instance is compared with
                // entry i of the other, whatever order the overrides were stored in.
                IECStructValue dgnlibInstStructValue = GetArrayEntryStructValue (curElementParamIndex, dgnlibInstance,
                                                    overridesPropertyName);

                IECStructValue localInstStructValue = GetArrayEntryStructValue (curElementParamIndex, localInstance,
                                                    overridesPropertyName);

                // Builds a label such as "<override label>[2]" for the entry. Each reported
                // difference appends "-" and the property's display label, so the report names
                // both the entry and the member.
                String parentError = String.Format ("{0}[{1}]",
                                                GetString ("SCPROPERTY_TextStyleOverride"),
                                                curElementParamIndex.ToString());
                // The properties visited come from the dgnlib entry's struct. Each one is looked
                // up by name in the local struct, so a property present only on the local side is
                // never examined.
                foreach (IECPropertyValue propValue in dgnlibInstStructValue)
                    {
                    IECProperty property = propValue.Property;
                    IECPropertyValue localPropValue = localInstStructValue.GetPropertyValue (property.Name);
                    IECPropertyValue dgnlibPropValue = propValue;

                    // Members that are null on both sides are skipped. When only one side is null,
                    // the comparison below still runs, and the null side is displayed with the
                    // SCLABEL_NotDefined string instead of a number.
                    if ((localPropValue.IsNull && dgnlibPropValue.IsNull))
                        {
                        continue;
                        }
                    String propName = property.Name;
                    // The comparison uses the raw stored doubles, and only the displayed text is
                    // scaled. For example, with masterPerMeter 1000 a stored height of 0.0025 is
                    // shown as 2.5. The comparison is exact, so even a tiny floating-point
                    // difference is reported.
                    if (propName.Equals ("TextHeight"))
                        {
                        if (localPropValue.DoubleValue != dgnlibPropValue.DoubleValue)
                            {
                            String localString;
                            if (localPropValue.IsNull)
                                localString = GetString ("SCLABEL_NotDefined");
                            else
                                localString = ((localPropValue.DoubleValue) * masterPerMeter).ToString();

                            String dgnString;
                            if (dgnlibPropValue.IsNull)
                                dgnString = GetString ("SCLABEL_NotDefined");
                            else
                                dgnString = ((dgnlibPropValue.DoubleValue) * masterPerMeter).ToString();

                            elementErrorString += GenerateElementErrorString (localString,
                                                                                dgnString,
                                                                                "BaseElementParams_TextOverrides",
                                                                                String.Format ("{0}-{1}", parentError, property.DisplayLabel));
                            differencesFound = true;
                            }
                        }
                    else if (propName.Equals ("TextWidth"))
                        {
                        // TextWidth follows the same rule as TextHeight: exact comparison of the
                        // stored doubles, with both sides shown multiplied by masterPerMeter.
                        if (localPropValue.DoubleValue != dgnlibPropValue.DoubleValue)
                            {
                            String localString;
                            if (localPropValue.IsNull)
                                localString = GetString ("SCLABEL_NotDefined");
                            else
                                localString = (localPropValue.DoubleValue * masterPerMeter).ToString();

                            String dgnString;
                            if (dgnlibPropValue.IsNull)
                                dgnString = GetString ("SCLABEL_NotDefined");
                            else
                                dgnString = (dgnlibPropValue.DoubleValue * masterPerMeter).ToString();

                            elementErrorString += GenerateElementErrorString (localString,
                                                                                dgnString,
                                                                                "BaseElementParams_TextOverrides",
                                                                                String.Format ("{0}-{1}", parentError, property.DisplayLabel));
                            differencesFound = true;
                            }
                        }
                    else if (propName.Equals ("Font"))
                        {
                        // Font names are compared case-insensitively, so "Arial" and "ARIAL" count
                        // as equal. A side whose value is null or whose string is null is
                        // displayed as not defined.
                        if (String.Compare (localPropValue.StringValue, dgnlibPropValue.StringValue, true) != 0)
                            {
                            String localString;
                            if (!localPropValue.IsNull && null != localPropValue.StringValue)
                                localString = localPropValue.StringValue;
                            else
                                localString = GetString ("SCLABEL_NotDefined");

                            String dgnString;
                            if (!dgnlibPropValue.IsNull && null != dgnlibPropValue.StringValue)
                                dgnString = dgnlibPropValue.StringValue;
                            else
                                dgnString = GetString ("SCLABEL_NotDefined");

                            elementErrorString += GenerateElementErrorString (localString,
                                                                                dgnString,
                                                                                "BaseElementParams_TextOverrides",
                                                                                String.Format ("{0}-{1}", parentError, property.DisplayLabel));
                            differencesFound = true;
                            }
                        }
                    else if (propName.Equals ("TextSlant"))
                        {
                        // Slant is compared as stored, and each side is shown multiplied by 180/π
                        // to convert radians to degrees. For example, 0.5 is displayed as about
                        // 28.65.
                        if (localPropValue.DoubleValue != dgnlibPropValue.DoubleValue)
                            {
                            String localString;
                            if (localPropValue.IsNull)
                                localString = GetString ("SCLABEL_NotDefined");
                            else
                                localString = (localPropValue.DoubleValue * (180.0 / System.Math.PI)).ToString();

                            String dgnString;
                            if (dgnlibPropValue.IsNull)
                                dgnString = GetString ("SCLABEL_NotDefined");
                            else
                                dgnString = (dgnlibPropValue.DoubleValue * (180.0 / System.Math.PI)).ToString();

                            elementErrorString += GenerateElementErrorString (localString,
                                                                                dgnString,
                                                                                "BaseElementParams_TextOverrides",
                                                                                String.Format ("{0}-{1}", parentError, property.DisplayLabel));
                            differencesFound = true;
                            }
                        }
                    else if (propName.Equals ("NodeJustification"))
                        {
                        // Integer justification codes are turned into names through the list from
                        // TextNodeJustificationTypeConverter. The report therefore shows a named
                        // value, not the raw number.
                        if (localPropValue.IntValue != dgnlibPropValue.IntValue)
                            {
                            ECStandardValueMemberArray nodeJustTypes = TextNodeJustificationTypeConverter.GetNodeJustificationList();

                            String localString;
                            if (localPropValue.IsNull)
                                localString = GetString ("SCLABEL_NotDefined");
                            else
                                localString = GetNameForValue (localPropValue.IntValue, nodeJustTypes);

                            String dgnString;
                            if (dgnlibPropValue.IsNull)
                                dgnString = GetString ("SCLABEL_NotDefined");
                            else
                                dgnString = GetNameForValue (dgnlibPropValue.IntValue, nodeJustTypes);

                            elementErrorString += GenerateElementErrorString (localString,
                                                                                dgnString,
                                                                                "BaseElementParams_TextOverrides",
                                                                                String.Format ("{0}-{1}", parentError, property.DisplayLabel));
                            differencesFound = true;
                            }
                        }
                    else if (propName.Equals ("TextJustification"))
                        {
                        // Text justification uses a different list, from
                        // TextJustificationTypeConverter, than node justification, so the same
                        // integer can map to a different name here.
                        if (localPropValue.IntValue != dgnlibPropValue.IntValue)
                            {
                            ECStandardValueMemberArray justTypes = TextJustificationTypeConverter.GetTextJustificationList();

                            String localString;
                            if (localPropValue.IsNull)
                                localString = GetString ("SCLABEL_NotDefined");
                            else
                                localString = GetNameForValue (localPropValue.IntValue, justTypes);

                            String dgnString;
                            if (dgnlibPropValue.IsNull)
                                dgnString = GetString ("SCLABEL_NotDefined");
                            else
                                dgnString = GetNameForValue (dgnlibPropValue.IntValue, justTypes);

                            elementErrorString += GenerateElementErrorString (localString,
                                                                                dgnString,
                                                                                "BaseElementParams_TextOverrides",
                                                                                String.Format ("{0}-{1}", parentError, property.DisplayLabel));
                            differencesFound = true;
                            }
                        }
                    else if (propName.Equals ("LineSpacing"))
                        {
                        // LineSpacing and, below, CharacterSpacing are handled like the other
                        // lengths: exact comparison of the stored doubles, with the displayed
                        // values multiplied by masterPerMeter.
                        if (localPropValue.DoubleValue != dgnlibPropValue.DoubleValue)
                            {
                            String localString;
                            if (localPropValue.IsNull)
                                localString = GetString ("SCLABEL_NotDefined");
                            else
                                localString = (localPropValue.DoubleValue * masterPerMeter).ToString();

                            String dgnString;
                            if (dgnlibPropValue.IsNull)
                                dgnString = GetString ("SCLABEL_NotDefined");
                            else
                                dgnString = (dgnlibPropValue.DoubleValue * masterPerMeter).ToString();

                            elementErrorString += GenerateElementErrorString (localString,
                                                                                dgnString,
                                                                                "BaseElementParams_TextOverrides",
                                                                                String.Format ("{0}-{1}", parentError, property.DisplayLabel));
                            differencesFound = true;
                            }
                        }
                    else if (propName.Equals ("CharacterSpacing"))
                        {
                        if (localPropValue.DoubleValue != dgnlibPropValue.DoubleValue)
                            {
                            String localString;
                            if (localPropValue.IsNull)
                                localString = GetString ("SCLABEL_NotDefined");
                            else
                                localString = ((localPropValue.DoubleValue) * masterPerMeter).ToString();

                            String dgnString;
                            if (dgnlibPropValue.IsNull)
                                dgnString = GetString ("SCLABEL_NotDefined");
                            else
                                dgnString = ((dgnlibPropValue.DoubleValue) * masterPerMeter).ToString();

                            elementErrorString += GenerateElementErrorString (localString,
                                                                                dgnString,
                                                                                "BaseElementParams_TextOverrides",
                                                                                String.Format ("{0}-{1}", parentError, property.DisplayLabel));
                            differencesFound = true;
                            }
                        }
                    else if (propName.Equals ("UnderlineText"))
                        {
                        // Any nonzero integer is shown as the ON string and zero as OFF. Two
                        // different nonzero values, such as 1 and 2, are still reported as a
                        // difference even though both display as ON.
                        if (localPropValue.IntValue != dgnlibPropValue.IntValue)
                            {
                            String localString;
                            if (localPropValue.IsNull)
                                localString = GetString ("SCLABEL_NotDefined");
                            else
                                {
                                if (localPropValue.IntValue != 0 )
                                    localString = GetString ("ON");
                                else
                                    localString = GetString ("OFF");
                                }

                            String dgnString;
                            if (dgnlibPropValue.IsNull)
                                dgnString = GetString ("SCLABEL_NotDefined");
                            else
                                {
                                if (dgnlibPropValue.IntValue != 0)
                                    dgnString = GetString ("ON");
                                else
                                    dgnString = GetString ("OFF");
                                }

                            elementErrorString += GenerateElementErrorString (localString,
                                                                                dgnString,
                                                                                "BaseElementParams_TextOverrides",
                                                                                String.Format ("{0}-{1}", parentError, property.DisplayLabel));
                            differencesFound = true;
                            }
                        }
                    else if (propName.Equals ("UseVerticalText"))
                        {
                        // UseVerticalText uses the same integer-to-ON/OFF display as
                        // UnderlineText.
                        if (localPropValue.IntValue != dgnlibPropValue.IntValue)
                            {
                            String localString;
                            if (localPropValue.IsNull)
                                localString = GetString ("SCLABEL_NotDefined");
                            else
                                {
                                if (localPropValue.IntValue != 0)
                                    localString = GetString ("ON");
                                else
                                    localString = GetString ("OFF");
                               }

                            String dgnString;
                            if (dgnlibPropValue.IsNull)
                                dgnString = GetString ("SCLABEL_NotDefined");
                            else
                                {
                                if (dgnlibPropValue.IntValue != 0)
                                    dgnString = GetString ("ON");
                                else
                                    dgnString = GetString ("OFF");
                                }

                            elementErrorString += GenerateElementErrorString (localString,
                                                                                dgnString,
                                                                                "BaseElementParams_TextOverrides",
                                                                                String.Format ("{0}-{1}", parentError, property.DisplayLabel));
                            differencesFound = true;
                            }
                        }
                    }
                }
            // Differences are appended only once, after all entries have been visited. Any text
            // already in differenceXmlText is kept, and a non-empty result also marks the
            // difference as fixable.
            if (elementErrorString.Length != 0)
                {
                differenceXmlText   += elementErrorString;
                fixableError         = true;
                differencesFound     = true;
                }
            return;
            }

        /// <summary>
        /// Returns false at the first field that differs, under rules set by bit masks in the
        /// override flags. When textStyleID is nonzero, it first requires both parameter blocks to
        /// mark the same members as overridden from the style. It then compares the actual values
        /// of the members that textParam1 marks as overridden. The scale arguments are compared
        /// separately from the parameter blocks.
        /// </summary>
        unsafe bool AreTextParamsEqual (
textParamWide* textParam1,
_dPoint2d* scale1,
textParamWide* textParam2,
_dPoint2d* scale2,
bool compareAsTextNode,
UInt32 textStyleID)
            {
            // When bit 0x40000 of textParam1's exFlags is clear, nothing is compared and the two
            // blocks count as equal.
            if (0 == ((*textParam1).exFlags & 0x40000)) return true;

            ushort mergedFlags;
            // compare the text overrides to the text style
            if (0 != textStyleID)
                {
                // This style section runs only for a nonzero style id, and it compares override
                // markings rather than values.
                mergedFlags = (*textParam1).overridesFromStyle;
                ushort styleFlags = (*textParam2).overridesFromStyle;
                // XOR keeps only the bits that differ between the two override words. For example,
                // 0x0009 against 0x0001 gives 0x0008, so this check returns false.
                if (0 != ((styleFlags ^ mergedFlags) & 0x0008))     return false;
                if (0 != ((styleFlags ^ mergedFlags) & 0x0004))     return false;
                if (0 != ((styleFlags ^ mergedFlags) & 0x0001))     return false;
                // This check also fails when bit 0x0008 of the two plain flags words differs, even
                // if the override bits agree.
                if (0 != ((styleFlags ^ mergedFlags) & 0x8000) ||
                    0 != (((*textParam1).flags ^ (*textParam2).flags) & 0x0008))
                                                                    return false;
                // Slant values are compared here as well as in the value section below, so a slant
                // difference fails this check whenever a style id is given.
                if (0 != ((styleFlags ^ mergedFlags) & 0x0010) ||
                    (*textParam1).slant != (*textParam2).slant)
                                                                    return false;
                // compareAsTextNode selects which override bits are checked. Bits 0x0400 and
                // 0x0020 are checked for a text node, and bit 0x0200 is checked otherwise.
                if (compareAsTextNode)
                    {
                    if (0 != ((styleFlags ^ mergedFlags) & 0x0400)) return false;
                    if (0 != ((styleFlags ^ mergedFlags) & 0x0020)) return false;
                    }
                else
                    {
                    if (0 != ((styleFlags ^ mergedFlags) & 0x0200)) return false;
                    }
                // These three bits are checked for override agreement in both node and non-node
                // mode.
                if (0 != ((styleFlags ^ mergedFlags) & 0x0040))     return false;
                if (0 != ((styleFlags ^ mergedFlags) & 0x2000))     return false;
                if (0 != ((styleFlags ^ mergedFlags) & 0x1000))     return false;
                }
            // compare the text overrides to the text chosen by the task
            mergedFlags = (*textParam1).overridesFromStyle;
            // From here on, only bits set in textParam1's override word decide which values are
            // compared. For example, an override word of 0x0011 compares only font and slant and
            // ignores the scales, justification and spacing. This section runs whether or not a
            // style id was given.
            if (0x0008 == (mergedFlags & 0x0008) &&
                        (*scale1).y != (*scale2).y)                                     return false;
            if (0x0004 == (mergedFlags & 0x0004) &&
                        (*scale1).x != (*scale2).x)                                     return false;
            if (0x0001 == (mergedFlags & 0x0001) &&
                        (*textParam1).font != (*textParam2).font)                       return false;
            if (0x8000 == (mergedFlags & 0x8000) &&
                        0 != (((*textParam1).flags ^ (*textParam2).flags) & 0x0008))    return false;
            if (0x0010 == (mergedFlags & 0x0010) &&
                        (*textParam1).slant != (*textParam2).slant)                     return false;
            // For a text node, bit 0x0400 controls the justification check and bit 0x0020 controls
            // the lineLength check. For other text, justification is controlled by bit 0x0200
            // instead.
            if (compareAsTextNode)
                {
                if (0x0400 == (mergedFlags & 0x0400) &&
                            (*textParam1).just != (*textParam2).just)                   return false;
                if (0x0020 == (mergedFlags & 0x0020) &&
                            (*textParam1).lineLength != (*textParam2).lineLength)       return false;
                }
            else
                {
                if (0x0200 == (mergedFlags & 0x0200) &&
                            (*textParam1).just != (*textParam2).just)                   return false;
                }
            if (0x0040 == (mergedFlags & 0x0040) &&
                        (*textParam1).lineSpacing != (*textParam2).lineSpacing)         return false;
            // These last two checks compare single bits of the plain flags words, 0x0004 and
            // 0x0010, rather than separate fields.
            if (0x2000 == (mergedFlags & 0x2000) &&
                        0 != (((*textParam1).flags ^ (*textParam2).flags) & 0x0004))    return false;
            if (0x1000 == (mergedFlags & 0x1000) &&
                        0 != (((*textParam1).flags ^ (*textParam2).flags) & 0x0010))    return false;
            // Reached when every check enabled by the masks passes, including when textParam1
            // marks no members as overridden.
            return true;    // no differences found
            }

        /// <summary>
        /// Only the fields that propertiesParams marks as valid in its flags are checked. Each such
        /// field must also be marked in elementParams and must hold an exactly equal value. Fields
        /// not marked on the properties side are ignored, so flags of 0 always match.
        /// </summary>
        unsafe bool LineStyleParamsMatch (
StyleParam* elementParams,
StyleParam* propertiesParams
)
            {
            // Bit meanings follow the checks below: 1 strokeScale, 2 scale, 4 phase, 8 orgWidth,
            // 16 endWidth, 32 height and 64 maxWidth.
            UInt32 validFlags = (UInt32)(*propertiesParams).flags;

            // An element that does not mark a required field fails, even if its stored value
            // happens to be equal. For example, properties flags 3 against element flags 1 fail at
            // the bit 2 test.
            if (1 == (validFlags & 1))
                {
                if (1 != ((*elementParams).flags & 1) ||
                    (*elementParams).strokeScale != (*propertiesParams).strokeScale)
                    {
                    return false;
                    }
                }
            if (2 == (validFlags & 2))
                {
                if (2 != ((*elementParams).flags & 2) ||
                    (*elementParams).scale != (*propertiesParams).scale)
                    {
                    return false;
                    }
                }
            if (4 == (validFlags & 4))
                {
                if (4 != ((*elementParams).flags & 4) ||
                    (*elementParams).phase != (*propertiesParams).phase)
                    {
                    return false;
                    }
                }
            if (8 == (validFlags & 8))
                {
                if (8 != ((*elementParams).flags & 8) ||
                    (*elementParams).orgWidth != (*propertiesParams).orgWidth)
                    {
                    return false;
                    }
                }
            if (16 == (validFlags & 16))
                {
                if (16 != ((*elementParams).flags & 16) ||
                    (*elementParams).endWidth != (*propertiesParams).endWidth)
                    {
                    return false;
                    }
                }
            if (32 == (validFlags & 32))
                {
                if (32 != ((*elementParams).flags & 32) ||
                    (*elementParams).height != (*propertiesParams).height)
                    {
                    return false;
                    }
                }
            if (64 == (validFlags & 64))
                {
                if (64 != ((*elementParams).flags & 64) ||
                    (*elementParams).maxWidth != (*propertiesParams).maxWidth)
                    {
                    return false;
                    }
                }
            return true;
            }

        /// <summary>
        /// Checks whether the pair (currentValue1, currentValue2) is acceptable according to
        /// arrayProperty, whose entries are structs holding the two named members. It writes a
        /// suggested pair through the two pointers, which must be valid whenever arrayProperty is
        /// not null. Values are compared with exact double equality.
        /// </summary>
        unsafe bool PropertyMeetsDoublePairSpecification (
IECArrayValue    arrayProperty,
IECArrayValue    originalArrayProperty,
String           value1PropertyName,
String           value2PropertyName,
double           currentValue1,
double           currentValue2,
double*          defaultValue1,
double*          defaultValue2,
bool             setDefault)
            {
            // defaultSet begins true when setDefault is false, which stops the scan below from
            // writing defaults. The index branch writes them regardless of setDefault.
            bool defaultSet = !setDefault;
            int arrayIndex = -1;

            /// If the array property isn't set, then we have a problem and no 
            /// need to do any further checking.
            if (null == arrayProperty)
                {
                // A missing array means nothing is specified, so any current value is accepted and
                // the defaults are left untouched.
                return true;
                }

            // Zeroeth priority:  If array index is supplied and it corresponds
            // in this instance to what we are checking we will be done
            if (null != originalArrayProperty)
                {
                // Loop over the elements in the Array- Do Not use the indexer for an array of primative types, it does not work.
                foreach (IECPropertyValue value in originalArrayProperty)
                    {
                    // Get values for current and possible elements.
                    IECPropertyValue localProp1 = GetPropertyInStruct (value, value1PropertyName);
                    IECPropertyValue localProp2 = GetPropertyInStruct (value, value2PropertyName);
                    // Finds the first entry in the original array whose pair equals the current
                    // pair, and keeps its ArrayIndex. That position is then used to look up the
                    // entry at the same place in arrayProperty.
                    if (null != localProp1 && null != localProp2 && currentValue1 == localProp1.DoubleValue && currentValue2 == localProp2.DoubleValue)
                        {
                        arrayIndex = value.ArrayIndex;
                        break;
                        }
                    }

                // For example, with original [(1,2),(3,4)], current (3,4) matches index 1. If
                // arrayProperty is [(5,6),(7,8)], the defaults become (7,8) and the result is
                // false. If no original entry matches, or the index is past the end of
                // arrayProperty, control falls through to the scan.
                if (arrayIndex >= 0 && arrayIndex < arrayProperty.Count)
                    {
                    IECPropertyValue specProp2 = GetPropertyInArrayByIndex (arrayProperty, arrayIndex, value2PropertyName);
                    IECPropertyValue specProp1 = GetPropertyInArrayByIndex (arrayProperty, arrayIndex, value1PropertyName);
                    if (null == specProp1 || null == specProp2)
                        {
                        return false;
                        }
                    *defaultValue1 = specProp1.DoubleValue;
                    *defaultValue2 = specProp2.DoubleValue;
                    if (currentValue1 != specProp1.DoubleValue || currentValue2 != specProp2.DoubleValue)
                        {
                        return false;
                        }
                    return true;
                    }
                }

            // First resort:  If the current property is one of the acceptable values
            // for this document then we will return.
            foreach (IECPropertyValue propValue in arrayProperty)
                {
                // The scan accepts the current pair if any entry matches it. When setDefault is
                // true, the first entry that has both members supplies the defaults, even if a
                // later entry matches.
                IECPropertyValue prop1 = GetPropertyInStruct (propValue, value1PropertyName);
                IECPropertyValue prop2 = GetPropertyInStruct (propValue, value2PropertyName);
                if (null != prop1 && null != prop2)
                    {
                    if (!defaultSet)
                        {
                        // Default is first value
                        *defaultValue1 = prop1.DoubleValue;
                        *defaultValue2 = prop2.DoubleValue;
                        defaultSet = true;
                        }

                    if (currentValue1 == prop1.DoubleValue && currentValue2 == prop2.DoubleValue)
                        {
                        return true;
                        }
                    }
                }
            // No entry matched. The defaults hold the first complete entry if setDefault was true,
            // and otherwise keep their incoming values.
            return false;
            }

        /// <summary>
        /// The string version of the same two-stage check. Empty entry strings are replaced by
        /// blankOverride before any comparison. When isActivePointSpec is true, entries whose
        /// "Type" member differs from pointTypeValue are skipped, while entries without a Type
        /// member are not filtered out. The default comes back through the ref argument.
        /// </summary>
        bool PropertyMeetsStringSpecification (
IECArrayValue    arrayProperty,
IECArrayValue    originalArrayProperty,
String           valuePropertyName,
String           currentStringValue,
ref String       defaultStringValue,
bool             ignoreCase,
bool             setDefault,
bool             isActivePointSpec,
int              pointTypeValue,
string           blankOverride)
            {
            bool defaultSet = !setDefault;
            int arrayIndex = -1;

            /// If the array property isn't set, then we have a problem and no 
            /// need to do any further checking.
            if (null == arrayProperty)
                {
                return true;
                }

            // Zeroeth priority:  If array index is supplied and it corresponds
            // in this instance to what we are checking we will be done
            if (null != originalArrayProperty)
                {
                // Loop over the elements in the Array- Do Not use the indexer for an array of primative types, it does not work.
                foreach (IECPropertyValue value in originalArrayProperty)
                    {
                    IECPropertyValue prop2 = GetPropertyInStruct (value, valuePropertyName);
                    if (null != prop2)
                        {
                        // The Type filter applies only to entries that have the value member, and
                        // only when isActivePointSpec is set.
                        if (isActivePointSpec)
                            {
                            IECPropertyValue typeProp = GetPropertyInStruct (value, "Type");
                            if (null != typeProp)
                                {
                                if (typeProp.IntValue != pointTypeValue)
                                    {
                                    continue;
                                    }
                                }
                            }

                        String localProp2;
                        // An empty stored string stands for blankOverride. For example, with
                        // blankOverride "None" an empty entry matches a current value of "None".
                        if (0 == prop2.StringValue.Length)
                            localProp2 = blankOverride;
                        else
                            localProp2 = prop2.StringValue;

                        // ignoreCase applies only to this search of the original array. The later
                        // comparisons pass true, so they always ignore case.
                        if (0 == String.Compare (localProp2, currentStringValue, ignoreCase))
                            {
                            arrayIndex = value.ArrayIndex;
                            break;
                            }
                        }
                    }

                // Same index rule as the numeric versions: the matching original position selects
                // the entry in arrayProperty, whose value, with blankOverride substituted for an
                // empty string, becomes the default.
                if (arrayIndex >= 0 && arrayIndex < arrayProperty.Count)
                    {
                    IECPropertyValue specProp = GetPropertyInArrayByIndex (arrayProperty, arrayIndex, valuePropertyName);
                    if (null == specProp)
                        {
                        return false;
                        }
                    if (0 == specProp.StringValue.Length)
                        defaultStringValue = blankOverride;
                    else
                        defaultStringValue = specProp.StringValue;

                    if (0 != String.Compare (defaultStringValue, currentStringValue, true))
                        {
                        return false;
                        }
                    return true;
                    }
                }

            // First resort:  If the current property is one of the acceptable values
            // for this document then we will return.
            foreach (IECPropertyValue propValue in arrayProperty)
                {
                IECPropertyValue prop3 = GetPropertyInStruct (propValue, valuePropertyName);

                if (null != prop3)
                    {
                    String defaultValue;
                    if (0 == prop3.StringValue.Length)
                        defaultValue = blankOverride;
                    else
                        defaultValue = prop3.StringValue;

                    // The blank substitution runs before the Type filter, but the default is set
                    // only after it. The default is therefore the first entry of the requested
                    // type, not the first entry overall.
                    if (isActivePointSpec)
                        {
                        IECPropertyValue typeProp = GetPropertyInStruct (propValue, "Type");
                        if (null != typeProp)
                            {
                            if (typeProp.IntValue != pointTypeValue)
                                {
                                continue;
                                }
                            }
                        }

                    // For example, given entries (Type 1,"A") and (Type 2,""), pointTypeValue 2,
                    // blankOverride "None" and current "none", the first entry is skipped. The
                    // second becomes "None", which is both the default and a case-insensitive
                    // match, so the result is true.
                    if (!defaultSet)
                        {
                        // Default is first value
                        defaultStringValue = defaultValue;
                        defaultSet = true;
                        }
                    if (0 == String.Compare (defaultValue, currentStringValue, true))
                        {
                        return true;
                        }
                    }
                }
            // No acceptable entry of the requested type matched the current string.
            return false;
            }

        /// <summary>
        /// The integer version of the two-stage check. It accepts when arrayProperty is null, uses
        /// the matched original index when one fits within arrayProperty, and otherwise scans for
        /// any equal entry. The default is written through defaultValue, which must be valid
        /// whenever arrayProperty is not null.
        /// </summary>
        unsafe bool PropertyMeetsIntSpecification (
IECArrayValue    arrayProperty,
IECArrayValue    originalArrayProperty,
String           valuePropertyName,
int              currentValue,
int*             defaultValue,
bool             setDefault)
            {
            bool defaultSet = !setDefault;
            int arrayIndex = -1;

            /// If the array property isn't set, then we have a problem and no 
            /// need to do any further checking.
            if (null == arrayProperty)
                {
                return true;
                }

            // Zeroeth priority:  If array index is supplied and it corresponds
            // in this instance to what we are checking we will be done
            if (null != originalArrayProperty)
                {
                // Loop over the elements in the Array- Do Not use the indexer for an array of primative types, it does not work.
                foreach (IECPropertyValue value in originalArrayProperty)
                    {
                    IECPropertyValue prop = GetPropertyInStruct (value, valuePropertyName);
                    // The first entry in the original array that is equal to currentValue fixes
                    // the position to examine. Later equal entries are ignored.
                    if (null != prop && currentValue == prop.IntValue)
                        {
                        arrayIndex = value.ArrayIndex;
                        break;
                        }
                    }

                // For example, with original [3,7], current 7 gives index 1. If arrayProperty is
                // [3,9], the default becomes 9 and the result is false.
                if (arrayIndex >= 0 && arrayIndex < arrayProperty.Count)
                    {
                    IECPropertyValue specProp = GetPropertyInArrayByIndex (arrayProperty, arrayIndex, valuePropertyName);
                    if (null == specProp)
                        {
                        return false;
                        }
                    *defaultValue = specProp.IntValue;
                    if (currentValue != specProp.IntValue)
                        {
                        return false;
                        }
                    return true;
                    }
                }

            // First resort:  If the current property is one of the acceptable values
            // for this document then we will return.
            foreach (IECPropertyValue value in arrayProperty)
                {
                IECPropertyValue prop = GetPropertyInStruct (value, valuePropertyName);

                if (null != prop)
                    {
                    // With setDefault true, the first entry that has the member becomes the
                    // default, whether or not any entry matches.
                    if (!defaultSet)
                        {
                        // Default is first value
                        *defaultValue = prop.IntValue;
                        defaultSet = true;
                        }
                    if (currentValue == prop.IntValue)
                        {
                        return true;
                        }
                    }
                }
            return false;
            }

        /// <summary>
        /// The single-double version of the same check, with exact floating-point equality in both
        /// stages. For example, 0.1+0.2 does not equal 0.3, so such values do not match.
        /// </summary>
        unsafe bool PropertyMeetsDoubleSpecification (
IECArrayValue    arrayProperty,
IECArrayValue    originalArrayProperty,
String           valuePropertyName,
double           currentValue,
double*          defaultValue,
bool             setDefault)
            {
            bool defaultSet = !setDefault;
            int arrayIndex = -1;

            /// If the array property isn't set, then we have a problem and no 
            /// need to do any further checking.
            if (null == arrayProperty)
                {
                return true;
                }

            // Zeroeth priority:  If array index is supplied and it corresponds
            // in this instance to what we are checking we will be done
            if (null != originalArrayProperty)
                {
                // Loop over the elements in the Array- Do Not use the indexer for an array of primative types, it does not work.
                foreach (IECPropertyValue value in originalArrayProperty)
                    {
                    IECPropertyValue prop = GetPropertyInStruct (value, valuePropertyName);
                    if (null != prop && currentValue == prop.DoubleValue)
                        {
                        arrayIndex = value.ArrayIndex;
                        break;
                        }
                    }

                if (arrayIndex >= 0 && arrayIndex < arrayProperty.Count)
                    {
                    IECPropertyValue specProp = GetPropertyInArrayByIndex (arrayProperty, arrayIndex, valuePropertyName);
                    if (null == specProp)
                        {
                        return false;
                        }
                    *defaultValue = specProp.DoubleValue;
                    // The default is written from arrayProperty before the comparison, so the
                    // caller receives the suggested value even when the result is false.
                    if (currentValue != specProp.DoubleValue)
                        {
                        return false;
                        }
                    return true;
                    }
                }

            // First resort:  If the current property is one of the acceptable values
            // for this document then we will return.
            foreach (IECPropertyValue value in arrayProperty)
                {
                // The scan writes the default only when setDefault was passed as true.
                IECPropertyValue prop = GetPropertyInStruct (value, valuePropertyName);
                if (null != prop)
                    {
                    if (!defaultSet)
                        {
                        // Default is first value
                        *defaultValue = prop.DoubleValue;
                        defaultSet = true;
                        }
                    if (currentValue == prop.DoubleValue)
                        {
                        return true;
                        }
                    }
                }
            return false;
            }

        /// <summary>
        /// Checks an element's fill mode against the FillModes array of localInstance, using
        /// originalInstance's FillModes to find a matching position first. fillModeSpecified is
        /// true only when the check actually ran, so on the early returns the caller knows
        /// defaultFillMode was not written.
        /// </summary>
        unsafe bool ElementMeetsTemplateFillSpecification(
SymbologyReporter*     reporter,
IECInstance            localInstance,
IECInstance            originalInstance,
int*                   defaultFillMode,
bool*                  fillModeSpecified
)
            {
            *fillModeSpecified = false;
            IECArrayValue arrayValues = GetArrayInInstance (localInstance, "FillModes");
            // With no FillModes array in localInstance, no fill mode is required and the element
            // is accepted.
            if (null == arrayValues)
                {
                return true;
                }

            // An element that is not filled passes without its fill mode being read or checked.
            if (!IsElementFilled (reporter))
                {
                return true;
                }

            int fillmode = GetElementFillMode (reporter);
            *fillModeSpecified = true;
            IECArrayValue originalArrayProperty = GetArrayInInstance (originalInstance, "FillModes");
            // setDefault is true, so when the mode is not listed, defaultFillMode receives the
            // first listed mode, or the mode from the matched original index.
            return PropertyMeetsIntSpecification (arrayValues, originalArrayProperty, "Value", fillmode, defaultFillMode, true);
            }    
        }
    }
