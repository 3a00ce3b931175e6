/*
 * Converts the Value member of a dialog item struct between stored and displayed text, and lists
 * the localized choices for its Type member. The sibling Type member decides whether the text is
 * handled as a literal, a distance, an area or a volume. Numbers are stored as invariant-culture
 * strings in meters, square meters or cubic meters, and shown in the model's units. The model
 * comes from the property's instance, or else the active model. ConvertFromString writes all
 * selected instances between the multi-instance change events, and ConvertToString reverses the
 * scaling.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// DialogItemValueTypeConverter
    /// </summary>
    public class DialogItemValueTypeConverter : ECCustomFormatTypeConverter // NO NEED TO USE UNIT TYPE FORMATTING
        {
        /// <summary>
        /// DialogItemValueTypeConverter
        /// </summary>
        public DialogItemValueTypeConverter ()
            : base ()
            {
            }

        /// <summary>
        /// ConvertFromString
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="propertyDescriptor"></param>
        /// <param name="unusedIndex"></param>
        /// <param name="culture"></param>
        /// <param name="externalString"></param>
        /// <returns></returns>
        public override object? ConvertFromString (IECPropertyValue? propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo? culture, string externalString)
            {
            // Without a property value there is nothing to write, so null is returned.
            if (null == propVal)
                return null;

            // Empty text returns the current stored string and leaves every instance unchanged,
            // without firing change events.
            if (externalString.Length < 1)    // IF THERE'S NOTHING THERE, DON'T DO ANYTHING.
                return propVal.StringValue;

            // The model is found once from the edited value and used for every selected instance,
            // so all of them are scaled by its units.
            Bentley.Internal.MicroStation.ModelReference? modelRef = Utils.GetModelRefFromInstance (propVal.Instance);
            if (null == modelRef)
                modelRef = Bentley.Internal.MicroStation.ModelReference.Active;

            // The events bracket the whole loop, so a multi-selection counts as one change.
            ECPropertyPane.CallMultiInstanceBeforeChangeEvent (propertyDescriptor);
            foreach (IECPropertyValue instance in propertyDescriptor)
                {
                // Type is read from each instance's own struct, so in a mixed selection the same
                // text may be stored differently per instance.
                IECStructValue structInstance = (IECStructValue) instance.Container;

                DialogItemTypeValue dts = DialogItemTypeValue.Literal;
                IECPropertyValue? prop = structInstance.GetPropertyValue ("Type");
                // A missing or null Type takes the else branch and stores the text as typed. A
                // Type that matches none of the four cases leaves the instance unchanged.
                if (null != prop && !prop.IsNull)
                    {
                    dts = (DialogItemTypeValue) prop.IntValue;
                    switch (dts)
                        {
                        case DialogItemTypeValue.Literal:
                            {
                            instance.StringValue = externalString;
                            break;
                            }

                        case
                            DialogItemTypeValue.Distance:
                            {
                            // The parsed coordinate is divided by UORsPerMeter to give meters;
                            // e.g. 2500 at 1000 UORs per meter becomes 2.5, stored in invariant
                            // form.
                            double meters = CoordinateFormatter.CoordinateFromString (externalString, modelRef, 0, false) / modelRef.UORsPerMeter;
                            instance.StringValue = meters.ToString (NumberFormatInfo.InvariantInfo);
                            break;
                            }

                        case
                            DialogItemTypeValue.Area:
                            {
                            // units is master units per meter. With a millimetre master unit, 1000
                            // UORs per meter divided by 1 UOR per master unit gives 1000.
                            double units = modelRef.UORsPerMeter / modelRef.UORsPerMasterUnit;
                            double squareMeters = 1.0;
                            try
                                {
                                // The text is parsed with the current culture as square master
                                // units; text that is not a number becomes 1.0 instead of being
                                // rejected.
                                squareMeters = double.Parse (externalString);
                                }
                            catch (System.FormatException)
                                {
                                squareMeters = 1.0;
                                }
                            // E.g. 5000000 square millimetres / (1000 × 1000) = 5 square meters.
                            squareMeters = squareMeters / (units * units);
                            instance.StringValue = squareMeters.ToString (NumberFormatInfo.InvariantInfo);
                            break;
                            }

                        case
                            DialogItemTypeValue.Volume:
                            {
                            double units = modelRef.UORsPerMeter / modelRef.UORsPerMasterUnit;
                            double cubicMeters = 1.0;
                            try
                                {
                                cubicMeters = double.Parse (externalString);
                                }
                            catch (System.FormatException)
                                {
                                cubicMeters = 1.0;
                                }
                            // E.g. 2000000000 cubic millimetres / 1000³ = 2 cubic meters; text
                            // that is not a number again counts as 1.0.
                            cubicMeters = cubicMeters / (units * units * units);
                            instance.StringValue = cubicMeters.ToString (NumberFormatInfo.InvariantInfo);
                            break;
                            }
                        }
                    }
                else {      // EITHER THERE WAS NO "Type" PROPERTY, OR IT WAS NULL. THIS SHOULD NEVER HAPPEN, BUT IF IT DOES...
                    instance.StringValue = externalString;
                    }
                }  // FOREACH
            ECPropertyPane.CallMultiInstanceAfterChangeEvent (propertyDescriptor);
            // The property value object is returned, not the converted string.
            return propVal;
            }

        /// <summary>
        /// ConvertToString
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="propertyDescriptor"></param>
        /// <param name="unusedIndex"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override string ConvertToString (IECPropertyValue? propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo? culture, object? value)
            {
            // propVal is assumed non-null here, and the model falls back to the active one as in
            // ConvertFromString.
            Bentley.Internal.MicroStation.ModelReference? mr = Utils.GetModelRefFromInstance (propVal!.Instance);
            if (null == mr)
                    mr = Bentley.Internal.MicroStation.ModelReference.Active;

            IECStructValue structInstance = (IECStructValue) propVal.Container;
            string? stringVal;
            DialogItemTypeValue dts = DialogItemTypeValue.Literal;
            IECPropertyValue? prop = structInstance.GetPropertyValue ("Type");
            if ((null != prop) && (!prop.IsNull))
                dts = (DialogItemTypeValue) prop.IntValue;
            stringVal = string.Empty;

            // A null or empty stored value shows as an empty string, whatever the Type.
            if ((!propVal.IsNull) && (propVal.StringValue.Length >= 1))
                {
                switch (dts)
                    {
                    case DialogItemTypeValue.Literal:
                        {
                        stringVal = propVal.StringValue;
                        break;
                        }

                    case
                    DialogItemTypeValue.Distance:
                        {
                        // Meters are scaled back to UORs so the formatter can show the model's
                        // units: 2.5 × 1000 = 2500.
                        stringVal =
                            CoordinateFormatter.CoordinateToString (propVal.DoubleValue * mr.UORsPerMeter, mr, 0, false);
                        break;
                        }

                    case
                    DialogItemTypeValue.Area:
                        {
                        double units = mr.UORsPerMeter / mr.UORsPerMasterUnit;
                        double squareMeters = 1.0;
                        try
                            {
                            // Invariant parsing matches how ConvertFromString wrote the string;
                            // unparseable text displays as if it were 1 square meter.
                            squareMeters = double.Parse (propVal.StringValue, NumberFormatInfo.InvariantInfo);
                            }
                        catch (System.FormatException)
                            {
                            squareMeters = 1.0;
                            }
                        // E.g. 5 × 1000 × 1000 = 5000000 square master units, formatted in the
                        // current culture.
                        double squareUnits = (units * units) * squareMeters;
                        stringVal = squareUnits.ToString ();
                        break;
                        }

                    case
                    DialogItemTypeValue.Volume:
                        {
                        double units = mr.UORsPerMeter / mr.UORsPerMasterUnit;
                        double cubicMeters = 1.0;
                        try
                            {
                            cubicMeters = double.Parse (propVal.StringValue, NumberFormatInfo.InvariantInfo);
                            }
                        catch (System.FormatException)
                            {
                            cubicMeters = 1.0;
                            }
                        // E.g. 2 × 1000³ = 2000000000 cubic master units, formatted in the current
                        // culture.
                        double cubicUnits = (units * units * units) * cubicMeters;
                        stringVal = cubicUnits.ToString ();
                        break;
                        }
                    }   // SWITCH
                }
            return stringVal;
            }
        }

    /// <summary>
    /// DialogItemValueTypeTypeConverter
    /// </summary>
    public class DialogItemValueTypeTypeConverter : ECSimpleListTypeConverter
        {
        /// <summary>
        /// DialogItemValueTypeTypeConverter
        /// </summary>
        public DialogItemValueTypeTypeConverter ()
            : base ()
            {
            }

        /// <summary>
        /// GetStandardValueMemberArray
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="propertyDescriptor"></param>
        /// <returns></returns>
        protected override ECStandardValueMemberArray GetStandardValueMemberArray (IECPropertyValue? propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            // Four localized choices valued 0 to 3. The chosen integer is what both methods above
            // read from the Type member and cast to DialogItemTypeValue.
            ECStandardValueMemberArray array = new ECStandardValueMemberArray (4);
            array.Add (new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString ("DIALOGITEMTYPEVALUE_Literal"), 0));
            array.Add (new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString ("DIALOGITEMTYPEVALUE_Distance"), 1));
            array.Add (new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString ("DIALOGITEMTYPEVALUE_Area"), 2));
            array.Add (new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString ("DIALOGITEMTYPEVALUE_Volume"), 3));
            return array;
            }
        }
    }
