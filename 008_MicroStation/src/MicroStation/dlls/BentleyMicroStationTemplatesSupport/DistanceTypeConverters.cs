/*
 * Shows a distance property in the model's units and stores it in meters. The model comes from the
 * property's instance or, failing that, the active model. Entered text is parsed by
 * CoordinateFormatter, divided by UORsPerMeter, and written to every selected instance between the
 * multi-instance change events. For display, the stored value is multiplied back to UORs before
 * formatting.
 */
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Internal.MicroStation;
using System.Globalization;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// SimpleDistanceTypeConverter
    /// </summary>
    public class SimpleDistanceTypeConverter : ECCustomFormatTypeConverter // NO NEED TO USE UNIT TYPE FORMATTING
        {
        /// <summary>
        /// SimpleDistanceTypeConverter
        /// </summary>
        public SimpleDistanceTypeConverter (): base ()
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
            if (null == propVal)   // THIS GETS CALLED BEFORE PROPERTYVALUE IS FULLY CREATED.
                return null;

            Bentley.Internal.MicroStation.ModelReference? modelRef = Utils.GetModelRefFromInstance (propVal.Instance);
            if (null == modelRef)
                modelRef = Bentley.Internal.MicroStation.ModelReference.Active;

            // Parsing happens once, before the loop, so every selected instance gets the same
            // number; e.g. a parsed 3000 UORs at 1000 UORs per meter stores 3.0. Zero and negative
            // results are stored as given.
            double meters = CoordinateFormatter.CoordinateFromString (externalString, modelRef, 0, false) / modelRef.UORsPerMeter;

            ECPropertyPane.CallMultiInstanceBeforeChangeEvent (propertyDescriptor);
            foreach (IECPropertyValue instance in propertyDescriptor)
                {
                instance.DoubleValue = meters;
                }
            ECPropertyPane.CallMultiInstanceAfterChangeEvent (propertyDescriptor);

            // Returns the edited value's stored double, which is the number just written.
            return propVal.DoubleValue;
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
            if ((null != propVal) && (!propVal.IsNull))
            {
                Bentley.Internal.MicroStation.ModelReference? modelRef = Utils.GetModelRefFromInstance (propVal.Instance);
                if (null == modelRef)
                    modelRef = Bentley.Internal.MicroStation.ModelReference.Active;

                // A null value shows as an empty string. Otherwise meters × UORsPerMeter gives
                // UORs, e.g. 3.0 × 1000 = 3000, which the formatter renders in the model's units.
                return CoordinateFormatter.CoordinateToString (propVal.DoubleValue * modelRef.UORsPerMeter, modelRef, 0, false);
            }
            else
                return string.Empty;
        }
        }
    }
