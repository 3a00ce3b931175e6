using System.Diagnostics;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;
using System.Globalization;
using Bentley.ECObjects.Schema;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Internal.MicroStation;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Custom ECXA%ttribute  StructTypeConverter that converts a DeltaXYArray properties.
    /// Note: this is a ReadOnly property.
    /// </summary>
    public class DeltaXYArrayTypeConverter : ECCustomFormatTypeConverter
    {
        #region Fields
        /// <summary>
        /// Member names read from each point struct in the array.
        /// </summary>
        private string _xValuePropertyName;
        private string _yValuePropertyName;
        #endregion

        #region Constructor/Destructor
        public DeltaXYArrayTypeConverter()
            : base(true)
        {
            _xValuePropertyName = "X";
            _yValuePropertyName = "Y";
        }
        #endregion

        #region Methods
        /// <summary>
        /// Read-only property: nothing is parsed from externalString. propVal is handed back
        /// unchanged, which is null when propVal is null.
        /// </summary>
        public override object ConvertFromString
        (
            IECPropertyValue propVal,
            ECEnumerablePropertyDescriptor propertyDescriptor,
            int unusedIndex,
            CultureInfo culture,
            string externalString
        )
        {
            // This is a read only property, so this should not be called
            Debug.Assert(null == propVal);
            if (null == propVal)
                return null;
            else
                return propVal;
        }

        /// <summary>
        /// Always false, so the property is offered for display only.
        /// </summary>
        public override bool CanConvertFromString
        (
            IECPropertyValue propVal,
            ECEnumerablePropertyDescriptor propertyDescriptor,
            int unusedIndex
        )
        {
            return false;
        }

        /// <summary>
        /// Shows the first point whose X and Y are both set, as "x,y". If a later point also has
        /// both set, "..." is appended. A value that is not an array, or an array with no complete
        /// point, gives "".
        /// </summary>
        public override string ConvertToString
        (
            IECPropertyValue propVal,
            ECEnumerablePropertyDescriptor propertyDescriptor,
            int unusedIndex,
            CultureInfo culture,
            object value
        )
        {
            string retVal = string.Empty;

            Debug.Assert(propVal.IsArray);
            if (propVal.IsArray)
            {
                IECValueContainer arrayValueContainer = (IECValueContainer)propVal;

                ModelReference modelRef = Utils.GetModelRefFromInstance(propVal.Instance);
                // Since this is only supporting converting points (not distances), use the active model if there was not a model reference
                if (null == modelRef)
                    modelRef = ModelReference.Active;

                foreach (IECPropertyValue pointStructPropVal in arrayValueContainer)
                {
                    IECPropertyValue xPropVal, yPropVal;
                    IECStructValue structValue = (IECStructValue)pointStructPropVal;
                    xPropVal = structValue[_xValuePropertyName];
                    yPropVal = structValue[_yValuePropertyName];
                    // A point missing either coordinate, or with a null one, is skipped and does
                    // not count as the first point.
                    if (null != xPropVal && !xPropVal.IsNull && null != yPropVal && !yPropVal.IsNull)
                    {
                        // Get the values in the proper order and string format
                        string xText, yText;
                        // Note: must multiply xValue and yValue by UORsPerMeter since the Point structure 
                        // holds values in meters. Would not otherwise be able to use MicroStation formatting.
                        xText = CoordinateFormatter.CoordinateToString(xPropVal.DoubleValue * modelRef.UORsPerMeter, modelRef, 0/*iAxis*/, false/*showAxisLabel*/);
                        // With UORsPerMeter of 10000, for example, a stored 2.5 becomes 25000
                        // before formatting.
                        yText = CoordinateFormatter.CoordinateToString(yPropVal.DoubleValue * modelRef.UORsPerMeter, modelRef, 1/*iAxis*/, false/*showAxisLabel*/);

                        // retVal is non-empty only once a point has been written. For three
                        // complete points the result is "x1,y1..." and the loop stops at the
                        // second.
                        if (0 < retVal.Length)
                        {
                            // Only listing the first point; further points are shown as "..."
                            retVal = string.Format("{0}...", retVal);
                            break;
                        }
                        else
                        {
                            retVal = string.Format("{0},{1}", xText, yText);
                        }
                    }
                }
            }
            return retVal;
        }
        #endregion
    }
}
