/*
 * Supplies a cable tray depth dropdown. The depths come from the spec database for the instance's
 * SPECIFICATION and NOMINAL_DIAMETER, are sorted, and are cached in static fields that every
 * converter object shares. FillValues rebuilds the cache only when the spec or diameter differs
 * from the previous call. It also attaches a property-change handler that resets DEPTH to the
 * first listed value after a rebuild. Display strings snap the value to a listed entry and add the
 * unit's short label, and parsing keeps only the text before the first space.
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
    public class DepthTypeConverter : UnitsFrameworkTypeConverter
    {
        /// <summary>
        /// Cached depth strings shared by all instances of this converter; FillValues rebuilds
        /// them.
        /// </summary>
        static ArrayList values = new ArrayList();
        /// <summary>
        /// The spec and diameter the cache was built for. Empty strings also stand for null
        /// properties, so an instance with both values null matches the initial state and runs no
        /// query until one of them differs.
        /// </summary>
        static string lastSpec = string.Empty;
        static string lastWidth = string.Empty;
        
        private bool FillValues(IECPropertyValue propVal)
        {
            // Read Specification;
            IECPropertyValue specValue = ((IECValueContainer)propVal.Instance).GetPropertyValue("SPECIFICATION");
            string spec = specValue.IsNull ? string.Empty : specValue.StringValue;

            // Read Nominal Diameter
            IECPropertyValue widthValue = ((IECValueContainer)propVal.Instance).GetPropertyValue("NOMINAL_DIAMETER");
            string width = widthValue.IsNull ? string.Empty : widthValue.StringValue;

            // Removing the handler before adding it keeps this converter's handler attached at
            // most once per instance, however often FillValues runs.
            propVal.Instance.ECPropertyValueChanged -= new ECPropertyValueChangedHandler(Instance_ECPropertyValueChanged);
            propVal.Instance.ECPropertyValueChanged += new ECPropertyValueChangedHandler(Instance_ECPropertyValueChanged);
            // Returns false when the cache already matches, for example a second call for spec "A"
            // and diameter "4" right after one with the same pair. Callers use the result to tell
            // whether the list was just rebuilt.
            if (lastSpec == spec && lastWidth == width)
                return false;

            values.Clear();
            lastSpec = spec;
            lastWidth = width;

            string lookAtColumn = "CABLETRAY_COMPONENT.DEPTH";
            // The diameter text goes into the condition unchanged, so a width of "4" gives
            // [NOMINAL_DIAMETER] = 4.
            string searchCondition = "[NOMINAL_DIAMETER] = " + width.ToString();


            ArrayList lstSize = DatabaseUtilities.SpecReader.GetValuesByStringQuery(spec, lookAtColumn, searchCondition);
            if (lstSize.Count > 0)
            {
                for (int i = 0; i < lstSize.Count; i++)
                    values.Add(lstSize[i].ToString());

                DoubleComparer comparerObj = new DoubleComparer();
                // The entries stay strings but are ordered with DoubleComparer.
                values.Sort(comparerObj);
            }
            // Returns true even when the query found nothing; the cache is then left empty.
            return true;
        }

        /// <summary>
        /// Runs on every property change of the instance. Setting DEPTH below raises the event
        /// again, but FillValues then sees the same spec and width and returns false, so the
        /// handler does not recurse.
        /// </summary>
        void Instance_ECPropertyValueChanged(object sender, ECPropertyValueChangedEventArgs args)
        {
            if (!FillValues(args.PropertyValue))
                return;

            // default to use first one in the list
            if (values.Count > 0)
            {
                IECPropertyValue propVal = ((IECValueContainer)args.PropertyValue.Instance).GetPropertyValue("DEPTH");
                if (propVal != null)
                    propVal.StringValue = values[0].ToString();
            }
        }

        /// <summary>
        /// Refreshes the shared cache for the edited instance and hands that same list to the
        /// dropdown.
        /// </summary>
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            IECPropertyValue propVal = ECMultiInstancePropertyAdapter.GetPropertyValueFromContext(context);
            FillValues(propVal);
            return new TypeConverter.StandardValuesCollection(values);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int coordinateIndex, System.Globalization.CultureInfo culture, object value)
        {
            if (propVal == null || propVal.IsNull)
                return string.Empty;

            IECPropertyValue heavyweightPropVal = LightweightHelper.GetHeavyweightPropertyValue(propVal);
            UnitSpecification unitSpec = GetUnitSpecificationForPropertyValue(heavyweightPropVal);
            // An instance whose class has no schema is formatted here directly; otherwise the base
            // units framework formats it.
            if (propVal.Instance.ClassDefinition.Schema == null)
                return WriteDisplayString(propVal, value, unitSpec, propertyDescriptor, coordinateIndex, culture);

            return base.ConvertToString(propVal, propertyDescriptor, coordinateIndex, culture, value);
        }

        protected override string WriteDisplayString(IECPropertyValue propVal, object value, UnitSpecification propValUnitSpecification, ECEnumerablePropertyDescriptor propertyDescriptor, int coordinateIndex, System.Globalization.CultureInfo culture)
        {
            if (propVal == null || propVal.IsNull)
                return "";

            FillValues(propVal);

            // Snaps the value to the list: a listed value is shown as is, an unlisted one shows
            // the first entry, and an empty list keeps the raw value. For example, value "150"
            // with list {"100","150"} and unit label "mm" gives "150 mm".
            int iIndex = values.IndexOf(value.ToString());

            string sDisplayVal;
            sDisplayVal = value.ToString();

            if (iIndex >= 0)
                sDisplayVal = values[iIndex] as string;
            else if (values.Count > 0)
                sDisplayVal = values[0] as string;
            if (propValUnitSpecification.Unit == null)
                return sDisplayVal;

            return sDisplayVal + " " + propValUnitSpecification.Unit.ShortLabel;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Parses a display string by taking the text before the first space, so "150 mm"
            // becomes 150.0.
            string t = value as string;
            string[] x = t.Split(' ');
            return Convert.ToDouble(x[0]);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
