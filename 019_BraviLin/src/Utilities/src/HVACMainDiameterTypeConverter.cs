/*
 * Supplies an HVAC main diameter dropdown for instances of class HVAC_NETWORK_SYSTEM. Sizes come
 * from the spec database for the instance's SPECIFICATION, are sorted, and are cached in static
 * fields that all converter objects share. FillValues reloads only when the spec differs from the
 * previous one, and it attaches a change handler. After a reload, that handler keeps MAIN_DIAMETER
 * if it is still listed and otherwise moves it to the first size. Display strings snap to a listed
 * size and add the unit label, and parsing reads the number before the first space.
 */
using System;
using System.ComponentModel;
using System.Collections;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Lightweight;
using Bentley.Units;
using Bentley.EC.Presentation;
using Bentley.EC.Presentation.Content;
using Bentley.EC.Persistence.Query;
using Bentley.Units.Core;
using Bentley.Plant.Utilities;
using Bentley.Plant.SpecReader;
namespace Bentley.Plant.TypeConverters
{
    public class HVACMainDiameterTypeConverter : UnitsFrameworkTypeConverter
    {
        /// <summary>
        /// The shared cache of size strings and the spec it was loaded for. An empty spec,
        /// including a missing or null SPECIFICATION, matches the initial state and so loads
        /// nothing at first.
        /// </summary>
        static ArrayList values = new ArrayList();
        static string lastSpec = string.Empty;

        private bool FillValues(IECPropertyValue propVal)
        {
            // Read Specification;
            IECPropertyValue specValue = ((IECValueContainer)propVal.Instance).GetPropertyValue("SPECIFICATION");
            string spec = ((specValue == null) || (specValue.IsNull)) ? string.Empty : specValue.StringValue;

            // Detaching and then attaching keeps this converter's handler registered once per
            // instance.
            propVal.Instance.ECPropertyValueChanged -= new ECPropertyValueChangedHandler(Instance_ECPropertyValueChanged);
            propVal.Instance.ECPropertyValueChanged += new ECPropertyValueChangedHandler(Instance_ECPropertyValueChanged);
            // A false result means the cache already belongs to this spec and nothing was
            // reloaded.
            if (lastSpec == spec)
                return false;

            values.Clear();
            lastSpec = spec;

            // Sizes for the spec's MAIN_DIAMETER column; they stay strings but are sorted with
            // DoubleComparer below.
            ArrayList lstSize = DatabaseUtilities.SpecReader.GetHVACSizes(spec, "MAIN_DIAMETER");
            if (lstSize.Count > 0)
            {
                for (int i = 0; i < lstSize.Count; i++)
                    values.Add(lstSize[i].ToString());

                DoubleComparer comparerObj = new DoubleComparer();
                values.Sort(comparerObj);
            }
            return true;
        }

        /// <summary>
        /// Raised for every property change on the instance. Writing MAIN_DIAMETER here raises it
        /// again, but the spec is unchanged, so FillValues returns false and the handler stops.
        /// </summary>
        void Instance_ECPropertyValueChanged(object sender, ECPropertyValueChangedEventArgs args)
        {
            if (!FillValues(args.PropertyValue))
                return;

            // keep the current value if it is in the list, otherwise use the first one
            if (values.Count > 0)
            {
                IECPropertyValue propVal = ((IECValueContainer)args.PropertyValue.Instance).GetPropertyValue("MAIN_DIAMETER");
                // For example, with list {"200","300"} a current value of "300" is kept, while
                // "250" becomes "200".
                int iIndex = values.IndexOf(propVal.StringValue);
                if (iIndex >= 0)
                    propVal.StringValue = values[iIndex].ToString();
                else
                    propVal.StringValue = values[0].ToString();
            }
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            IECPropertyValue propVal = ECMultiInstancePropertyAdapter.GetPropertyValueFromContext(context);

            FillValues(propVal);
            return new TypeConverter.StandardValuesCollection(values);
        }

        /// <summary>
        /// The dropdown is offered only for instances of class HVAC_NETWORK_SYSTEM;
        /// GetStandardValuesExclusive applies the same test.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            IECPropertyValue propVal = ECMultiInstancePropertyAdapter.GetPropertyValueFromContext(context);
            IECClass ecclass = propVal.Instance.ClassDefinition;
            if (ecclass.Name == "HVAC_NETWORK_SYSTEM")
                return true;
            return false;
        }

        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int coordinateIndex, System.Globalization.CultureInfo culture, object value)
        {
            if (propVal == null || propVal.IsNull)
                return string.Empty;

            IECPropertyValue heavyweightPropVal = LightweightHelper.GetHeavyweightPropertyValue(propVal);
            UnitSpecification unitSpec = GetUnitSpecificationForPropertyValue(heavyweightPropVal);
            // Without a schema on the class, the string is built here; otherwise the base units
            // framework formats it.
            if (propVal.Instance.ClassDefinition.Schema == null)
                return WriteDisplayString(propVal, value, unitSpec, propertyDescriptor, coordinateIndex, culture);

            return base.ConvertToString(propVal, propertyDescriptor, coordinateIndex, culture, value);
        }

        protected override string WriteDisplayString(IECPropertyValue propVal, object value, UnitSpecification propValUnitSpecification, ECEnumerablePropertyDescriptor propertyDescriptor, int coordinateIndex, System.Globalization.CultureInfo culture)
        {
            FillValues(propVal);

            // An unlisted value is shown as the first size, or left raw when no sizes were loaded.
            // The unit's short label is appended when there is one, so "300" becomes "300 mm".
            int iIndex = values.IndexOf(value.ToString());

            string sDisplayVal;
            sDisplayVal = value.ToString();
            if (iIndex >= 0)
                sDisplayVal = values[iIndex] as string;
            else if (values.Count > 0)
                sDisplayVal = values[0] as string;
            if (propValUnitSpecification == null)
                return sDisplayVal;
            if (propValUnitSpecification.Unit == null)
                return sDisplayVal;
            return sDisplayVal + " " + propValUnitSpecification.Unit.ShortLabel;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string t = value as string;
            string[] x = t.Split(' ');
            // An empty first token, as for "" or " mm", yields 0.0 instead of a parse.
            if (x.GetLength(0) > 0 && x[0].Length > 0)
                return Convert.ToDouble(x[0]);
            else
                return 0.0;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            IECPropertyValue propVal = ECMultiInstancePropertyAdapter.GetPropertyValueFromContext(context);
            IECClass ecclass = propVal.Instance.ClassDefinition;
            if (ecclass.Name == "HVAC_NETWORK_SYSTEM")
                return true;
            return false;
        }
    }
}
