/*
 * Supplies the grid's list of main widths and keeps MAIN_WIDTH consistent with the instance's
 * SPECIFICATION. GetStandardValues and the property-changed handler both call FillValues, which
 * rereads sizes only when the specification differs from the one last read. The static list and
 * last specification form one cache shared by all converter objects and all edited instances. When
 * the specification changes, a width absent from the new list becomes the first listed value.
 */
using System;
using System.ComponentModel;
using System.Collections;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.Plant.Utilities;
namespace Bentley.Plant.TypeConverters
{
    /// <summary>
    /// MAINWIDTH_LIST (registered by BMECInstanceManager.SetUpTypeConverters): the HVAC main widths (MAIN_WIDTH) of
    /// the current SPECIFICATION, for HVAC_NETWORK_SYSTEM only, as HVACMainDiameterTypeConverter gives the diameters;
    /// a change of SPECIFICATION keeps the value if listed, else takes the first.
    /// </summary>
    public class HVACWidthTypeConverter : UnitsFrameworkTypeConverter
    {
        static ArrayList values = new ArrayList();
        /// <summary>
        /// An instance with no specification yields an empty string, which equals this initial
        /// value, so no list is read for it.
        /// </summary>
        static string lastSpec = string.Empty;

        private bool FillValues(IECPropertyValue propVal)
        {
            IECPropertyValue specValue = ((IECValueContainer)propVal.Instance).GetPropertyValue("SPECIFICATION");
            string spec = ((specValue == null) || (specValue.IsNull)) ? string.Empty : specValue.StringValue;
            // Unsubscribing first prevents this converter from attaching its handler twice to the
            // same instance.
            propVal.Instance.ECPropertyValueChanged -= new ECPropertyValueChangedHandler(Instance_ECPropertyValueChanged);
            propVal.Instance.ECPropertyValueChanged += new ECPropertyValueChangedHandler(Instance_ECPropertyValueChanged);
            // Returning false tells the handler the list is unchanged, so any property edit,
            // including MAIN_WIDTH itself, passes without resetting the width.
            if (lastSpec == spec)
                return false;

            values.Clear();
            lastSpec = spec;

            ArrayList lstSize = DatabaseUtilities.SpecReader.GetHVACSizes(spec, "MAIN_WIDTH");
            for (int i = 0; i < lstSize.Count; i++)
                values.Add(lstSize[i].ToString());
            values.Sort(new DoubleComparer());
            return true;
        }

        void Instance_ECPropertyValueChanged(object sender, ECPropertyValueChangedEventArgs args)
        {
            if (!FillValues(args.PropertyValue) || values.Count == 0)
                return;
            IECPropertyValue propVal = ((IECValueContainer)args.PropertyValue.Instance).GetPropertyValue("MAIN_WIDTH");
            // Matching is by exact string, so "300.0" does not match a listed "300".
            if (propVal != null && values.IndexOf(propVal.StringValue) < 0)
                propVal.StringValue = values[0].ToString();
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            FillValues(ECMultiInstancePropertyAdapter.GetPropertyValueFromContext(context));
            return new TypeConverter.StandardValuesCollection(values);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            IECClass ecclass = ECMultiInstancePropertyAdapter.GetPropertyValueFromContext(context).Instance.ClassDefinition;
            return ecclass.Name == "HVAC_NETWORK_SYSTEM";
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return GetStandardValuesSupported(context);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Only the first space-separated word is parsed: "450 mm" gives 450.0, and an empty
            // string or a leading space gives 0.0.
            string[] x = (value as string).Split(' ');
            if (x.Length > 0 && x[0].Length > 0)
                return Convert.ToDouble(x[0]);
            return 0.0;
        }
    }
}
