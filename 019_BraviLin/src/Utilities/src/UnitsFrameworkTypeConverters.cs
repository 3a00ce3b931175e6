using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using System.Data.OleDb;

using Bentley.ECObjects.UI;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

using Bentley.Plant.Utilities;
using Bentley.EC.Presentation.Content;

namespace Bentley.Plant.TypeConverters
{
    /// <summary>
    /// The NominalDiameterTypeConverter class provides a type converter for Nominal Diameter 
    /// Values in a drop down box within the Property Grid. This class returns only those values which
    /// are valid for a particular specification
    /// </summary>
    public class NominalDiameterTypeConverter : UnitsFrameworkTypeConverter
    {
        /// <summary>
        /// Shared by every instance of this converter, so all property grids see the list for
        /// whichever specification was filled last.
        /// </summary>
        private static ArrayList values = new ArrayList();

        /// <summary>
        /// Cache key for values. It starts empty, so the first fill for an instance with no
        /// specification returns early with an empty list and never calls GetSizes.
        /// </summary>
        private static string lastSpec = string.Empty;
        private bool FillValues (IECPropertyValue propVal)
        {
            // This function adds Diameters corresponding to a Specification. The method is registered as an event
            // handler. When user changes the value of a Specification property in Property Grid
            IECPropertyValue specVal = ((IECValueContainer) propVal.Instance).GetPropertyValue ("SPECIFICATION");
            string specValue = (null == specVal || specVal.IsNull) ? string.Empty : specVal.StringValue;
            // Remove before adding so repeated fills never attach this handler twice to the same
            // instance.
            propVal.Instance.ECPropertyValueChanged -= new ECPropertyValueChangedHandler ((Instance_ECPropertyValueChanged));
            propVal.Instance.ECPropertyValueChanged += new ECPropertyValueChangedHandler ((Instance_ECPropertyValueChanged));
            // Do not fill out the values, if it is already filled out.
            if (lastSpec == specValue)
            {
                return false;
            }

            // Cleared before refilling. If the new specification has no sizes, the list stays
            // empty instead of keeping the old sizes.
            values.Clear();
            lastSpec = specValue;
            System.Collections.ArrayList sizes = DatabaseUtilities.SpecReader.GetSizes(specValue);
       
            if(sizes.Count > 0)
            {
                 for (int i = 0; i < sizes.Count; i++)
                {
                    // Stored as strings, so the later IndexOf lookups need an exact text match.
                    // For example, "2" does not match "2.0".
                    values.Add(sizes[i].ToString());
                }

                DoubleComparer doubleComparer = new DoubleComparer ();
                // Sorting after the fill makes the drop-down order come from DoubleComparer rather
                // than the order GetSizes returns.
                values.Sort (doubleComparer);
            }
            return true;
        }

        private void Instance_ECPropertyValueChanged (object sender, ECPropertyValueChangedEventArgs args)
        {
            // Any property change lands here. Work is done only when the specification differs
            // from the cached one.
            if (!FillValues (args.PropertyValue))
            {
                return;
            }

            // When the new specification does not offer the current diameter, the diameter is
            // reset to the first listed size.
            if (values.Count > 0)
            {
                IECPropertyValue myPropVal = ((IECValueContainer) args.PropertyValue.Instance).GetPropertyValue ("NOMINAL_DIAMETER");
                int index = values.IndexOf (myPropVal.StringValue);

                if (index >= 0)
                {
                    myPropVal.StringValue = values[index].ToString();
                }
                else
                {
                    myPropVal.StringValue = values[0].ToString();
                }
            }
        }

        public override StandardValuesCollection GetStandardValues (ITypeDescriptorContext context)
        {
            IECPropertyValue pipeInstance = ECMultiInstancePropertyAdapter.GetPropertyValueFromContext (context);
            // The return value is ignored here. The call only makes sure values matches this
            // instance's specification.
            FillValues(pipeInstance);
            return new System.ComponentModel.TypeConverter.StandardValuesCollection(values);
        }

        public override bool GetStandardValuesSupported (ITypeDescriptorContext context)
        {          
            ////We need to return true - otherwise the Property Grid will not show the drop down even 
            // if we implement GetStandardValues method
            return true;
        }

        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int coordinateIndex, System.Globalization.CultureInfo culture, object value)
        {

            if (null == propVal || propVal.IsNull)
            {
                return string.Empty;
            }
          
            IECPropertyValue heavyweightPropVal = LightweightHelper.GetHeavyweightPropertyValue(propVal);

            Bentley.Units.Core.UnitSpecification unitSpec = base.GetUnitSpecificationForPropertyValue (heavyweightPropVal);

            // Without a schema the base path is bypassed and the display string is built locally.
            if (((IECNamedValueContainer) propVal.Instance).ClassDefinition.Schema == null)
            {
                return WriteDisplayString (propVal, value, unitSpec, propertyDescriptor, coordinateIndex, culture);
            }
            else
            {
                return base.ConvertToString(propVal, propertyDescriptor, coordinateIndex, culture, value);
           }
        }

        protected override string WriteDisplayString (IECPropertyValue propVal, object value, Bentley.Units.Core.UnitSpecification propValUnitSpecification, ECEnumerablePropertyDescriptor propertyDescriptor, int coordinateIndex, System.Globalization.CultureInfo culture)
        {
            FillValues(propVal);

            // A value missing from the list is shown as the first listed size. With an empty list
            // the raw value is shown.
            int index = values.IndexOf(value.ToString());
            string displayString = value.ToString();
            if (index >= 0)
            {
                displayString = values[index] as string;
            }
            else if (values.Count > 0)
            {
                displayString = values[0] as string;
            }
            
            if (null == propValUnitSpecification)
            {
                return displayString;
            }

            if (null == propValUnitSpecification.Unit)
            {
                return displayString;
            }

            string shortLabel = propValUnitSpecification.Unit.ShortLabel;
            // For example, "6" with the short label "in" gives "6 in".
            return displayString + " " + shortLabel;

        }

        public override object ConvertFrom (ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string tempString = value as string;
            // Keeps only the text before the first space, undoing the format from
            // WriteDisplayString. For example, "6 in" becomes 6.0, parsed with the current
            // culture.
            string[] strArray = tempString.Split (new char[] { ' ' });
            return Convert.ToDouble (strArray[0]);
        }
       
        /// <summary>
        /// If a user never envisions a value to be anything other than a member of this list, the class that
        /// extends TypeConverter may override GetStandardValuesExclusive to return true and override 
        /// GetStandardValuesSupported to return true. This will cause smart clients to display the values 
        /// created in GetStandardValues in a dropdown list box.
        /// 
        /// In our case we are overriding GetStandardValuesExclusive() to return true. So users are not allowed
        /// to type a value in the text box of a cell of the property grid
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetStandardValuesExclusive (ITypeDescriptorContext context)
        {
            return true;
        }
    }

    public class PWDesignStateTypeConverter : ECCustomFormatTypeConverter
    {
        private List<string> m_dStateList = new List<string> ();

        private PWDesignStatesProvider m_pwDStateProvider = new PWDesignStatesProvider ();

        public override StandardValuesCollection GetStandardValues (ITypeDescriptorContext context)
        {
            // Loaded on first use. An empty result is fetched again on every later call.
            if (m_dStateList.Count == 0)
            {
                m_dStateList = m_pwDStateProvider.DesignStates;
            }
            return new StandardValuesCollection (m_dStateList);
        }

        public override bool GetStandardValuesSupported (ITypeDescriptorContext context)
        {
            ////We need to return true - otherwise the Property Grid will not show the drop down even 
            // if we implement GetStandardValues method
            return true;
        }

        public override object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int coordinateIndex, System.Globalization.CultureInfo culture, string value)
        {
            if (m_dStateList.Count == 0)
            {
                m_dStateList = m_pwDStateProvider.DesignStates;
            }
            // A null value is always returned unchanged. Blank text is accepted only when no
            // design states exist; otherwise it must be in the list or the call throws.
            if (value == null || (value.Trim () == "" && m_dStateList.Count == 0))
            {
                //Design States is not mandatory property. Design store does not have any states. Return the incoming value
                return value;
            }

            if (m_dStateList.Contains (value))
            {
                return value;
            }

            throw new ArgumentException ("Invalid Property Value"); // Bentley.ECObjects.ECObjectsException is a namespace in the EC stand-in (010 imports it as one)
        }

        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int coordinateIndex, System.Globalization.CultureInfo culture, object value)
        {
            if (value != null)
            {
                return value.ToString ();
            }
            return null;
        }
    }
}
