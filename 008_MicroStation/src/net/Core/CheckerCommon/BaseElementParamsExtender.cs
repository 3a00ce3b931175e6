/*
 * Moves line style settings from EC data into line style parameter objects, and compares a local
 * EC instance with a dgnlib instance property by property, writing any differences as formatted
 * text. SetCurrentLineStyleParam reads named members of a struct value, converts distances from
 * meters to UORs of the active model, and sets each changed field together with its modifier bit.
 * The Process*Compare methods share one pattern: find the larger of the two array counts, read
 * each entry from both instances, and render differing values for display. Distances are scaled by
 * masterPerMeter and radian angles are shown in degrees. Each difference found is appended to
 * differenceXmlText through ref parameters and raises the fixableError and differencesFound flags;
 * the callers own these values across calls.
 */
using System;

using Bentley.Internal.MicroStation;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;


namespace Bentley.MicroStation.Templates.Support
{
    public partial class BaseElementParamsExtender : IElementParamsExtender, IApplyElementParamsToHandle, IStandardCheckProperties
    {
        # region LineStyleParams
        /// <summary>
        /// Applies each member present and non-null in valueStruct to currentParams; absent or null
        /// members leave the matching field and modifier bit as they were.
        /// </summary>
        private void SetCurrentLineStyleParam (Bentley.Internal.MicroStation.LineStyleParams currentParams, IECStructValue valueStruct)
        {
            IECPropertyValue v;

            // UORs per meter in the active model; StartWidth, EndWidth and ShiftDistance are
            // multiplied by it, so with 1000 UORs per meter a StartWidth of 0.5 becomes 500.
            double masterPerMeter = TemplateExtensionManager.MetersToUORs (1.0, ModelReference.Active);

            //LineStyle parameters
            v = valueStruct.GetPropertyValue ("LSScale");
            // Each block below writes only when the value differs or its modifier bit is clear, so
            // an equal value whose bit is already set changes nothing.
            if (null != v && !v.IsNull)
            {
                double value = v.DoubleValue;
                if (currentParams.scale != value || 0 == (currentParams.modifiers & (uint) LSParamsModifiers.Scale))
                {
                    // The modifier bit marks the field as in force; setting the field without its
                    // bit would leave it unmarked in the modifiers mask.
                    currentParams.modifiers |= (uint) LSParamsModifiers.Scale;
                    currentParams.scale = value;
                }
            }
            
            v = valueStruct.GetPropertyValue ("DashScale"); 
            if (null != v && !v.IsNull)
            {
                double value = v.DoubleValue;
                if (currentParams.dashScale != value || 0 == (currentParams.modifiers & (uint) LSParamsModifiers.DashScale))
                {
                    currentParams.modifiers |= (uint) LSParamsModifiers.DashScale;
                    currentParams.dashScale = value;
                }
            }

            v = valueStruct.GetPropertyValue ("GapScale");
            if (null != v && !v.IsNull)
            {
                double value = v.DoubleValue;
                if (currentParams.gapScale != value || 0 == (currentParams.modifiers & (uint) LSParamsModifiers.GapScale))
                {
                    currentParams.modifiers |= (uint) LSParamsModifiers.GapScale;
                    currentParams.gapScale = value;
                }
            }

            v = valueStruct.GetPropertyValue ("StartWidth");
            if (null != v && !v.IsNull)
            {
                double value = v.DoubleValue;
                if (currentParams.startWidth != value || 0 == (currentParams.modifiers & (uint) LSParamsModifiers.StartWidth))
                {
                    currentParams.modifiers |= (uint) LSParamsModifiers.StartWidth;
                    // The stored width is the converted UOR value, while the test above compares
                    // the field with the raw value read from the struct.
                    currentParams.startWidth = (value * masterPerMeter);
                }
            }

            v = valueStruct.GetPropertyValue ("EndWidth");
            if (null != v && !v.IsNull)
            {
                double value = v.DoubleValue;
                if (currentParams.endWidth != value || 0 == (currentParams.modifiers & (uint) LSParamsModifiers.EndWidth))
                {
                    currentParams.modifiers |= (uint) LSParamsModifiers.EndWidth;
                    currentParams.endWidth = (value * masterPerMeter);
                }
            }

            // Records whether the distance phase was written here; ShiftFraction is read only when
            // it was not.
            bool distPhaseSet = false;
            v = valueStruct.GetPropertyValue ("ShiftDistance");
            if (null != v && !v.IsNull)
            {
                double value = v.DoubleValue;
                if (currentParams.distPhase != value || 0 == (currentParams.modifiers & (uint) LSParamsModifiers.Distphase))
                {
                    // Distance and fraction phase are mutually exclusive, so the fraction bit is
                    // cleared before the distance bit is set; unchecked lets the complemented
                    // constant convert to uint.
                    currentParams.modifiers &= unchecked ((uint) ~(uint) LSParamsModifiers.Fractphase);
                    currentParams.modifiers |= (uint) LSParamsModifiers.Distphase;
                    currentParams.distPhase = (value * masterPerMeter);
                    distPhaseSet = true;
                }
            }

            // This branch is also taken when ShiftDistance is present but already matches with its
            // bit set, so a present ShiftFraction can then switch the phase back to fraction.
            if (!distPhaseSet)
            {
                v = valueStruct.GetPropertyValue ("ShiftFraction");
                if (null != v && !v.IsNull)
                {
                    double value = v.DoubleValue;
                    if (currentParams.fractPhase != value || 0 == (currentParams.modifiers & (uint) LSParamsModifiers.Fractphase))
                    {
                        // Mirror of the distance case: the distance bit is cleared so that only
                        // the fraction phase stays in force.
                        currentParams.modifiers &= unchecked ((uint) ~(uint) LSParamsModifiers.Distphase);
                        currentParams.modifiers |= (uint) LSParamsModifiers.Fractphase;
                        currentParams.fractPhase = value;
                    }
                }
            }
        }
        # endregion

        # region Line Style Parameter Setup
        /// <summary>
        /// Compares the "Value" member of each entry of a scalar array property and appends what
        /// GenerateErrorString returns for each entry that yields non-empty text.
        /// </summary>
        private void ProcessValueCompare (ref string differenceXmlText, ref bool fixableError, ref bool differencesFound, IECInstance localInstance, IECInstance dgnlibInstance, string propertyName, string checkType, string localizedPropertyName)
        {
            IECPropertyValue v0;
            IECPropertyValue v1;

            IECArrayValue localStructArrayValue = localInstance.GetPropertyValue (propertyName) as IECArrayValue;
            IECArrayValue dgnlibStructArrayValue = dgnlibInstance.GetPropertyValue (propertyName) as IECArrayValue;

            // The "as" cast gives null when the property value is not an array, so the compare is
            // skipped only when neither side has a non-null array.
            if ((null != localStructArrayValue && !localStructArrayValue.IsNull) || (null != dgnlibStructArrayValue && !dgnlibStructArrayValue.IsNull))
            {
                // Loops to the larger count so that entries present on one side only are still
                // compared; an array that is null counts as zero entries.
                int arrayCount = 0;
                if (null != localStructArrayValue && !localStructArrayValue.IsNull)
                    arrayCount = localStructArrayValue.Count;

                if (null != dgnlibStructArrayValue && !dgnlibStructArrayValue.IsNull)
                    if (dgnlibStructArrayValue.Count > arrayCount)
                        arrayCount = dgnlibStructArrayValue.Count;

                string associatedPropErrorString;

                for (int i = 0; i < arrayCount; i++)
                {
                    v0 = GetArrayEntryPropertyValue (i, localInstance, propertyName, "Value");
                    v1 = GetArrayEntryPropertyValue (i, dgnlibInstance, propertyName, "Value");

                    string labelString = localizedPropertyName;
                    // Indexes the label only for multi-entry arrays: three entries give "Name[0]"
                    // to "Name[2]", a single entry keeps the plain name.
                    if (1 < arrayCount)
                    {
                        labelString = localizedPropertyName +  String.Format("[{0}]", i);
                    }

                    associatedPropErrorString = GenerateErrorString (v0, v1, checkType, labelString);
                    // An empty string from GenerateErrorString means the entry matched; any text
                    // is treated as a fixable difference.
                    if (associatedPropErrorString.Length != 0)
                    {
                        differenceXmlText += associatedPropErrorString;
                        fixableError = true;
                        differencesFound = true;
                    }                
                }
            }
        }

        /// <summary>
        /// Compares the LineStyleParams struct array member by member, collecting every difference
        /// in strArrayError and appending it to differenceXmlText once at the end.
        /// </summary>
        private void ProcessLineStyleParamCompare (ref string differenceXmlText, ref bool fixableError, ref bool differencesFound, IECInstance localInstance, IECInstance dgnlibInstance, string checkType, double masterPerMeter)
        {
            IECPropertyValue v0;
            IECProperty prop;

            string propertyName = "LineStyleParams";
            // Differences for all entries build up here so that fixableError is raised once, after
            // the loop, and only if some text was produced.
            string strArrayError = String.Empty;

            IECArrayValue localStructArrayValue = localInstance.GetPropertyValue (propertyName) as IECArrayValue;
            IECArrayValue dgnlibStructArrayValue = dgnlibInstance.GetPropertyValue (propertyName) as IECArrayValue;

            if ((null != localStructArrayValue && !localStructArrayValue.IsNull) || (null != dgnlibStructArrayValue && !dgnlibStructArrayValue.IsNull))
            {
                int arrayCount = 0;
                if (null != localStructArrayValue && !localStructArrayValue.IsNull)
                    arrayCount = localStructArrayValue.Count;

                if (null != dgnlibStructArrayValue && !dgnlibStructArrayValue.IsNull)
                    if (dgnlibStructArrayValue.Count > arrayCount)
                        arrayCount = dgnlibStructArrayValue.Count;

                string associatedPropErrorString;

                for (int i = 0; i < arrayCount; i++)
                {
                    string arrayMemberLabel0;
                    // The struct named localStructValue is read from dgnlibInstance and
                    // dgnlibStructValue from localInstance; the loop below iterates the first and
                    // looks names up in the second.
                    IECStructValue localStructValue = GetArrayEntryStructValue (i, dgnlibInstance, propertyName);
                    IECStructValue dgnlibStructValue = GetArrayEntryStructValue (i, localInstance, propertyName);

                    arrayMemberLabel0 = String.Format ("{0}[{1}]", GetString("SCPROPERTY_LineStyleParam"), i.ToString ());
                    // Each property of the iterated entry is looked up by name in the other entry,
                    // so both entries are expected to share the struct layout.
                    foreach (IECPropertyValue parentProperty in localStructValue)
                    {
                        prop = parentProperty.Property;
                        v0 = dgnlibStructValue.GetPropertyValue (prop.Name);
                        // A member null on both sides counts as equal and produces no text.
                        if (v0.IsNull && parentProperty.IsNull)
                            continue;

                        // Scale factors and the shift fraction have no units, so they are shown as
                        // raw doubles.
                        if (prop.Name.Equals ("LSScale") || prop.Name.Equals ("DashScale") || prop.Name.Equals ("GapScale") || prop.Name.Equals ("ShiftFraction"))
                        {
                            // The raw doubles are compared; the NotDefined label below stands in
                            // for the text of a null side.
                            if (v0.DoubleValue != parentProperty.DoubleValue)
                            {
                                string v0String, v1String;
                                if (v0.IsNull)
                                    v0String = GetString("SCLABEL_NotDefined");
                                else
                                    v0String = v0.DoubleValue.ToString ();

                                if (parentProperty.IsNull)
                                    v1String = GetString("SCLABEL_NotDefined");
                                else
                                    v1String = parentProperty.DoubleValue.ToString ();

                                // Label has the form "<localized LineStyleParam>[i]-<property
                                // display label>", so each difference names both the entry and the
                                // member.
                                associatedPropErrorString = GenerateElementErrorString (v0String, v1String, checkType, string.Format ("{0}-{1}", arrayMemberLabel0, prop.DisplayLabel));

                                strArrayError += associatedPropErrorString;
                                differencesFound = true;
                            }
                        }
                        else if (prop.Name.Equals ("StartWidth") || prop.Name.Equals ("EndWidth") || prop.Name.Equals ("ShiftDistance"))
                        {
                            // Widths and the shift distance are compared raw but shown in UORs:
                            // with masterPerMeter 1000, a value of 0.002 is shown as 2.
                            if (v0.DoubleValue != parentProperty.DoubleValue)
                            {
                                string v0String, v1String;

                                if (v0.IsNull)
                                    v0String = GetString("SCLABEL_NotDefined");
                                else
                                    v0String = (v0.DoubleValue * masterPerMeter).ToString ();

                                if (parentProperty.IsNull)
                                    v1String = GetString("SCLABEL_NotDefined");
                                else
                                    v1String = (parentProperty.DoubleValue * masterPerMeter).ToString ();

                                associatedPropErrorString = GenerateElementErrorString (v0String, v1String, checkType, string.Format ("{0}-{1}", arrayMemberLabel0, prop.DisplayLabel));
                                strArrayError += associatedPropErrorString;                                
                                differencesFound = true;
                                
                            }
                        }
                    }
                }

                // differencesFound may already be true from inside the loop; fixableError is
                // raised only here.
                if (strArrayError.Length != 0)
                {
                    differenceXmlText += strArrayError;
                    fixableError = true;
                    differencesFound = true;
                }
            }
        }

        /// <summary>
        /// Compares X/Y pairs of each array entry and shows both sides as "x,y" scaled by
        /// masterPerMeter.
        /// </summary>
        private void ProcessPatternDeltaValueCompare (ref string differenceXmlText, ref bool fixableError, ref bool differencesFound, IECInstance localInstance, IECInstance dgnlibInstance, string propertyName, string checkType, string localizedPropertyName, double masterPerMeter)
        {
            IECPropertyValue v0x;
            IECPropertyValue v0y;
            IECPropertyValue v1x;
            IECPropertyValue v1y;

            IECArrayValue localStructArrayValue = localInstance.GetPropertyValue (propertyName) as IECArrayValue;
            IECArrayValue dgnlibStructArrayValue = dgnlibInstance.GetPropertyValue (propertyName) as IECArrayValue;

            if ((null != localStructArrayValue && !localStructArrayValue.IsNull) || (null != dgnlibStructArrayValue && !dgnlibStructArrayValue.IsNull))
            {
                int arrayCount = 0;
                if (null != localStructArrayValue && !localStructArrayValue.IsNull)
                    arrayCount = localStructArrayValue.Count;

                if (null != dgnlibStructArrayValue && !dgnlibStructArrayValue.IsNull)
                    if (dgnlibStructArrayValue.Count > arrayCount)
                        arrayCount = dgnlibStructArrayValue.Count;

                for (int i = 0; i < arrayCount; i++)
                {
                    string associatedPropErrorString = String.Empty;

                    v0x = GetArrayEntryPropertyValue (i, localInstance, propertyName, "X");
                    v0y = GetArrayEntryPropertyValue (i, localInstance, propertyName, "Y");
                    v1x = GetArrayEntryPropertyValue (i, dgnlibInstance, propertyName, "X");
                    v1y = GetArrayEntryPropertyValue (i, dgnlibInstance, propertyName, "Y");
                    string labelString = localizedPropertyName;
                    if (1 < arrayCount)
                    {
                        labelString = localizedPropertyName +  String.Format("[{0}]", i);    //Localized property name in elementlibrary
                    }

                    // An entry differs if either coordinate differs; equal pairs leave
                    // associatedPropErrorString empty and add nothing.
                    if (v0x.DoubleValue != v1x.DoubleValue || v0y.DoubleValue != v1y.DoubleValue)
                    {
                        string v0String, v1String;
                        double calcValX, calcValY;

                        // Scaling is for display only: with masterPerMeter 1000, X 0.25 and Y 0.1
                        // are shown as "250,100".
                        calcValY = (v0y.DoubleValue * masterPerMeter); 
                        calcValX = v0x.DoubleValue * masterPerMeter;
                        v0String = string.Format ("{0},{1}", calcValX.ToString (), calcValY.ToString ());

                        calcValY = (v1y.DoubleValue * masterPerMeter); 
                        calcValX = v1x.DoubleValue * masterPerMeter;
                        v1String = string.Format ("{0},{1}", calcValX.ToString (), calcValY.ToString ());
                        // This method and the two angle methods build their text with
                        // FormatErrorString from already-formatted strings, not with
                        // GenerateErrorString.
                        associatedPropErrorString = FormatErrorString (v0String, v1String, checkType, labelString);
                    }

                    if (associatedPropErrorString.Length != 0)
                    {
                        differenceXmlText += associatedPropErrorString;
                        fixableError = true;
                        differencesFound = true;
                    }
                }
            }
        }               

        /// <summary>
        /// Compares the Angle1/Angle2 pair of each array entry and shows both sides in degrees as
        /// "angle1,angle2".
        /// </summary>
        private void ProcessPatternAnglesValueCompare (ref string differenceXmlText, ref bool fixableError, ref bool differencesFound, IECInstance localInstance, IECInstance dgnlibInstance, string propertyName, string checkType, string localizedPropertyName)
        {
            IECPropertyValue v0Angle1;
            IECPropertyValue v0Angle2;
            IECPropertyValue v1Angle1;
            IECPropertyValue v1Angle2;

            IECArrayValue localStructArrayValue = localInstance.GetPropertyValue (propertyName) as IECArrayValue;
            IECArrayValue dgnlibStructArrayValue = dgnlibInstance.GetPropertyValue (propertyName) as IECArrayValue;

            if ((null != localStructArrayValue && !localStructArrayValue.IsNull) || (null != dgnlibStructArrayValue && !dgnlibStructArrayValue.IsNull))
            {
                int arrayCount = 0;
                if (null != localStructArrayValue && !localStructArrayValue.IsNull)
                    arrayCount = localStructArrayValue.Count;

                if (null != dgnlibStructArrayValue && !dgnlibStructArrayValue.IsNull)
                    if (dgnlibStructArrayValue.Count > arrayCount)
                        arrayCount = dgnlibStructArrayValue.Count;

                for (int i = 0; i < arrayCount; i++)
                {
                    string associatedPropErrorString = String.Empty;

                    v0Angle1 = GetArrayEntryPropertyValue (i, localInstance, propertyName, "Angle1");
                    v0Angle2 = GetArrayEntryPropertyValue (i, localInstance, propertyName, "Angle2");
                    v1Angle1 = GetArrayEntryPropertyValue (i, dgnlibInstance, propertyName, "Angle1");
                    v1Angle2 = GetArrayEntryPropertyValue (i, dgnlibInstance, propertyName, "Angle2");
                    string labelString = localizedPropertyName;
                    if (1 < arrayCount)
                    {
                        labelString = localizedPropertyName +  String.Format("[{0}]", i);    //Localized property name in elementlibrary
                    }

                    // A change in either angle reports the whole pair for both sides.
                    if (v0Angle1.DoubleValue != v1Angle1.DoubleValue || v0Angle2.DoubleValue != v1Angle2.DoubleValue)
                    {
                        string v0String, v1String;
                        double calcVal1, calcVal2;
                        // Stored angles are radians; multiplying by 180/π converts them, so π/2 is
                        // shown as 90.
                        calcVal2 = v0Angle2.DoubleValue * (180.0 / System.Math.PI);
                        calcVal1 = v0Angle1.DoubleValue * (180.0 / System.Math.PI);
                        v0String = string.Format ("{0},{1}", calcVal1.ToString (), calcVal2.ToString ());

                        calcVal2 = v1Angle2.DoubleValue * (180.0 / System.Math.PI);
                        calcVal1 = v1Angle1.DoubleValue * (180.0 / System.Math.PI);
                        v1String = string.Format ("{0},{1}", calcVal1.ToString (), calcVal2.ToString ());

                        associatedPropErrorString = FormatErrorString (v0String, v1String, checkType, labelString);
                    }

                    if (associatedPropErrorString.Length != 0)
                    {
                        differenceXmlText += associatedPropErrorString;
                        fixableError = true;
                        differencesFound = true;
                    }
                }
            }
        }

        /// <summary>
        /// Compares the single radian "Value" member of each array entry and shows differing values
        /// in degrees.
        /// </summary>
        private void ProcessAngleValueCompare (ref string differenceXmlText, ref bool fixableError, ref bool differencesFound, IECInstance localInstance, IECInstance dgnlibInstance, string propertyName, string checkType, string localizedPropertyName)
        {
            IECPropertyValue v0;
            IECPropertyValue v1;

            IECArrayValue localStructArrayValue = localInstance.GetPropertyValue (propertyName) as IECArrayValue;
            IECArrayValue dgnlibStructArrayValue = dgnlibInstance.GetPropertyValue (propertyName) as IECArrayValue;

            if ((null != localStructArrayValue && !localStructArrayValue.IsNull) || (null != dgnlibStructArrayValue && !dgnlibStructArrayValue.IsNull))
            {
                int arrayCount = 0;
                if (null != localStructArrayValue && !localStructArrayValue.IsNull)
                    arrayCount = localStructArrayValue.Count;

                if (null != dgnlibStructArrayValue && !dgnlibStructArrayValue.IsNull)
                    if (dgnlibStructArrayValue.Count > arrayCount)
                        arrayCount = dgnlibStructArrayValue.Count;

                for (int i = 0; i < arrayCount; i++)
                {
                    string associatedPropErrorString = String.Empty;

                    v0 = GetArrayEntryPropertyValue (i, localInstance, propertyName, "Value");
                    v1 = GetArrayEntryPropertyValue (i, dgnlibInstance, propertyName, "Value");
                    string labelString = localizedPropertyName;
                    if (1 < arrayCount)
                    {
                        labelString = localizedPropertyName +  String.Format("[{0}]", i);    //Localized property name in elementlibrary
                    }

                    // The raw radian values are compared; the degree conversion affects only the
                    // text shown.
                    if (v0.DoubleValue != v1.DoubleValue)
                    {
                        string v0String, v1String;
                        // For example, a stored value of π/4 is shown as 45.
                        double calcVal = v0.DoubleValue * (180.0 / System.Math.PI);
                        v0String = string.Format ("{0}", calcVal.ToString ());
                        calcVal = v1.DoubleValue * (180.0 / System.Math.PI);
                        v1String = string.Format ("{0}", calcVal.ToString ());

                        associatedPropErrorString = FormatErrorString (v0String, v1String, checkType, labelString);
                    }

                    // Each differing entry is appended on its own, so a multi-entry array can add
                    // several lines of text to differenceXmlText in one call.
                    if (associatedPropErrorString.Length != 0)
                    {
                        differenceXmlText += associatedPropErrorString;
                        fixableError = true;
                        differencesFound = true;
                    }
                }
            }
        }

        # endregion
    }
}
