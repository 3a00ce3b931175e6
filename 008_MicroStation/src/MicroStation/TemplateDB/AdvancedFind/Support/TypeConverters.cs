using System;
using System.Windows.Forms;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;
using Bentley.EC.Persistence.Query;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Internal.MicroStation;
using System.Globalization;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// Converts between a string and an ECStruct containing two coordinate values. [ie. Pattern Spacing X,Y]
    /// </summary>
    public class PatternDeltaStructTypeConverter : ECCustomFormatTypeConverter
        {
        #region Private Vars

        string m_xValuePropertyName;
        string m_yValuePropertyName;
        string m_criteriaPropertyName;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public PatternDeltaStructTypeConverter ()
            {
            m_xValuePropertyName = "X";
            m_yValuePropertyName = "Y";
            m_criteriaPropertyName = "Criteria";
            }
        #endregion

        #region ECCustomFormatTypeConverter methods

        /// <summary>
        /// Convert a string to an property value
        /// </summary>
        /// <param name="propVal">The teplated end user property value instance</param>
        /// <param name="propertyDescriptor">teplated end user property descriptor</param>
        /// <param name="unusedIndex">index of </param>
        /// <param name="culture"></param>
        /// <param name="externalString">string containing the teplated end user property's value</param>
        /// <returns>property value value</returns>
        public override Object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string externalString)
            {
            if (null == propVal)
                return null;

            // When no model can be reached from the instance, the active model supplies the units
            // for parsing.
            ModelReference modelRef = Utils.GetModelRefFromInstance (propVal.Instance);
            if (null == modelRef)
                modelRef = ModelReference.Active;

            ECPropertyPane.CallMultiInstanceBeforeChangeEvent (propertyDescriptor);
            // Every struct value the descriptor enumerates is written between the multi-instance
            // before-change and after-change events, so listeners see one change for the whole
            // set.
            foreach (IECStructValue structVal in propertyDescriptor)
                {
                // Split always returns at least one element, so the first part is always parsed.
                // The part after the first ';' is the criteria, and anything after a further ';'
                // is ignored. The same input is parsed again for each struct, so every struct
                // receives the same values.
                string[] subValues = externalString.Split (';');
                if (subValues.Length > 0)
                    {
                    // CoordinateFromString yields UORs and the division stores meters. For
                    // example, 25000 UORs at 10000 UORs per meter stores 2.5. The third argument
                    // is the axis: 0 for X, 1 for Y.
                    string[] coordStrings = subValues[0].Split (',');
                    // Exactly one comma is accepted, so "1,2,3" is rejected along with input that
                    // has no comma.
                    if (2 != coordStrings.Length) return null;
                    //bug that might exist: if user types an invalid format containing no ",", eg: "2cm" or "m 1", coordStrings.Length = 1, return null to avoid such exception.

                    structVal[m_xValuePropertyName].DoubleValue = CoordinateFormatter.CoordinateFromString (coordStrings[0], modelRef, 0) / modelRef.UORsPerMeter;
                    structVal[m_yValuePropertyName].DoubleValue = CoordinateFormatter.CoordinateFromString (coordStrings[1], modelRef, 1) / modelRef.UORsPerMeter;
                    }

                // Criteria is written only when the input contains ';'. Otherwise the stored
                // criteria is kept.
                if (subValues.Length > 1)
                    structVal[m_criteriaPropertyName].StringValue = subValues[1];
                }
            ECPropertyPane.CallMultiInstanceAfterChangeEvent (propertyDescriptor);

            // The parsed values are written into the structs in place, so nothing is returned.
            return null;
            }

        /// <summary>
        /// Builds a string from a property value
        /// </summary>
        /// <param name="propVal">property value for the property to be placed in the pane under display</param>
        /// <param name="propertyDescriptor">associated property descriptor</param>
        /// <param name="unusedIndex"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns>string</returns>
        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value)
            {
            ModelReference modelRef = Utils.GetModelRefFromInstance (propVal.Instance);
            if (null == modelRef)
                modelRef = ModelReference.Active;

            // propVal must be a struct value. The cast throws InvalidCastException otherwise.
            IECStructValue structVal = (IECStructValue) propVal;
            IECPropertyValue xValue = structVal[m_xValuePropertyName];
            IECPropertyValue yValue = structVal[m_yValuePropertyName];

            // Both X and Y must be present. If either is missing or null, the field shows an empty
            // string and the criteria is not shown.
            if (null != xValue && !xValue.IsNull && null != yValue && !yValue.IsNull)
                {
                // Stored meters are scaled back to UORs before formatting. For example, 2.5 m at
                // 10000 UORs per meter is passed as 25000.
                string xValueString = CoordinateFormatter.CoordinateToString (xValue.DoubleValue * modelRef.UORsPerMeter, modelRef, 0);
                string yValueString = CoordinateFormatter.CoordinateToString (yValue.DoubleValue * modelRef.UORsPerMeter, modelRef, 1);
                // The output is "x,y" or "x,y;criteria", the same layout ConvertFromString splits
                // on.
                string valueString = string.Format ("{0},{1}", xValueString, yValueString);

                IECPropertyValue criteriaValue = structVal[m_criteriaPropertyName];
                if (criteriaValue.IsNull)
                    return valueString;

                return string.Format ("{0};{1}", valueString, criteriaValue.StringValue);
                }

            return string.Empty;
            }

        #endregion
        }

    /// <summary>
    /// Converts between a string and an ECStruct containing a distance value and criteria.
    /// </summary>
    public class BaseDistanceStructTypeConverter : ECCustomFormatTypeConverter
        {
        #region Private Vars

        string m_valuePropertyName;
        string m_criteriaPropertyName;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public BaseDistanceStructTypeConverter (string valuePropertyName, string criteriaPropertyName)
            {
            m_valuePropertyName = valuePropertyName;
            m_criteriaPropertyName = criteriaPropertyName;
            }

        /// <summary>
        /// Constructor
        /// </summary>
        public BaseDistanceStructTypeConverter ()
            {
            m_valuePropertyName = "Value";
            m_criteriaPropertyName = "Criteria";
            }
        #endregion

        #region ECCustomFormatTypeConverter methods

        /// <summary>
        /// Convert a string to an property value
        /// </summary>
        /// <param name="propVal">The teplated end user property value instance</param>
        /// <param name="propertyDescriptor">teplated end user property descriptor</param>
        /// <param name="unusedIndex">index of </param>
        /// <param name="culture"></param>
        /// <param name="externalString">string containing the teplated end user property's value</param>
        /// <returns>property value value</returns>
        public override Object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string externalString)
            {
            if (null == propVal)
                return null;

            ModelReference modelRef = Utils.GetModelRefFromInstance (propVal.Instance);
            if (null == modelRef)
                modelRef = ModelReference.Active;

            ECPropertyPane.CallMultiInstanceBeforeChangeEvent (propertyDescriptor);
            foreach (IECStructValue structVal in propertyDescriptor)
                {
                string[] subValues = externalString.Split (';');
                if (subValues.Length > 0)
                    {
                    // The whole first part is parsed as a single distance on axis 0, with no comma
                    // check. For example, 12000 UORs at 1000 UORs per meter stores 12.
                    double newValue = CoordinateFormatter.CoordinateFromString (subValues[0], modelRef, 0) / modelRef.UORsPerMeter;
                    structVal[m_valuePropertyName].DoubleValue = newValue;
                    }

                // Criteria is written only when the input contains ';'. Otherwise the stored
                // criteria is kept.
                if (subValues.Length > 1)
                    structVal[m_criteriaPropertyName].StringValue = subValues[1];
                }
            ECPropertyPane.CallMultiInstanceAfterChangeEvent (propertyDescriptor);

            return null;
            }

        /// <summary>
        /// Builds a string from a property value
        /// </summary>
        /// <param name="propVal">property value for the property to be placed in the pane under display</param>
        /// <param name="propertyDescriptor">associated property descriptor</param>
        /// <param name="unusedIndex"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns>string</returns>
        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value)
            {
            ModelReference modelRef = Utils.GetModelRefFromInstance (propVal.Instance);
            if (null == modelRef)
                modelRef = ModelReference.Active;

            IECStructValue structVal = (IECStructValue) propVal;
            IECPropertyValue distanceValue = structVal[m_valuePropertyName];

            // With no distance value the field shows an empty string, even if a criteria is
            // stored.
            if (null != distanceValue && !distanceValue.IsNull)
                {
                // Meters are scaled back to UORs for formatting, mirroring the division in
                // ConvertFromString.
                string distanceValueString = CoordinateFormatter.CoordinateToString (distanceValue.DoubleValue * modelRef.UORsPerMeter, modelRef, 0);

                IECPropertyValue criteriaValue = structVal[m_criteriaPropertyName];
                if (criteriaValue.IsNull)
                    return distanceValueString;

                // The output is "distance;criteria", the layout ConvertFromString splits on.
                return string.Format ("{0};{1}", distanceValueString, criteriaValue.StringValue);
                }

            return string.Empty;
            }
        #endregion
        }

    /// <summary>
    /// Converts between an array string and an ECArray of struct the contains two angle values. [Crossword Rotation Angle1,Angle2]
    /// </summary>
    public class PatternAngleArrayTypeConverter : ECCustomFormatTypeConverter
        {
        public PatternAngleArrayTypeConverter ()
            : base (true)
            {
            }

        /// <summary>
        /// Convert a string to an property value
        /// </summary>
        /// <param name="propVal">The teplated end user property value instance</param>
        /// <param name="propertyDescriptor">teplated end user property descriptor</param>
        /// <param name="unusedIndex">index of </param>
        /// <param name="culture"></param>
        /// <param name="externalString">string containing the teplated end user property's value</param>
        /// <returns>property value value</returns>
        public override Object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string externalString)
            {
            if (null == propVal)
                return null;

            // array input is too complex to provide a translation at this time, TypeEditor is the better solution for now
            // return a copy of the input since we don't what to modify it

            return propVal;
            }

        /// <summary>
        /// Builds a string from a property value
        /// </summary>
        /// <param name="propVal">property value for the property to be placed in the pane under display</param>
        /// <param name="propertyDescriptor">associated property descriptor</param>
        /// <param name="unusedIndex"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns>string</returns>
        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value)
            {
            // The result stays empty for non-array values and for arrays where no entry has both
            // angles.
            string valueString = string.Empty;

            if (propVal.IsArray)
                {
                IECValueContainer arrayValue = (IECValueContainer) propVal;

                ModelReference modelRef = Utils.GetModelRefFromInstance (propVal.Instance);
                if (null == modelRef)
                    modelRef = ModelReference.Active;

                foreach (IECValueContainer angleValue in ((ECEnumerablePropertyDescriptor) propertyDescriptor)) // Use base class in order to force an evaluation for each index
                    {
                    IECPropertyValue angle1 = angleValue["Angle1"];
                    IECPropertyValue angle2 = angleValue["Angle2"];

                    // Entries missing either angle are skipped and do not count as the first shown
                    // value.
                    if (null == angle1 || angle1.IsNull || null == angle2 || angle2.IsNull)
                        continue;

                    // Convert to a string
                    string angleString1 = CoordinateFormatter.AngleToString (angle1.DoubleValue, null, modelRef);
                    string angleString2 = CoordinateFormatter.AngleToString (angle2.DoubleValue, null, modelRef);

                    // Only display the first value
                    if (valueString.Length > 0)
                        {
                        // A second complete entry only appends "..." to the first one. For
                        // example, entries (30,60) and (45,90) display as the first pair followed
                        // by "...".
                        valueString = string.Format ("{0}...", valueString);
                        break;
                        }

                    // Only reached for the first complete entry, which sets the pair shown as
                    // "angle1,angle2".
                    valueString = string.Format ("{0},{1}", angleString1, angleString2);
                    }
                }

            return valueString;
            }
        }

    /// <summary>
    /// Converts between an string and an ECStruct containing two angle values and a criteria. 
    /// [ie. Pattern Angle Range X,Y]
    /// </summary>
    public class PatternAngleStructTypeConverter : ECCustomFormatTypeConverter
        {
        #region Private Vars

        string m_xValuePropertyName;
        string m_yValuePropertyName;
        string m_criteriaPropertyName;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public PatternAngleStructTypeConverter ()
            {
            m_xValuePropertyName = "Angle1";
            m_yValuePropertyName = "Angle2";
            m_criteriaPropertyName = "Criteria";
            }
        #endregion

        #region ECCustomFormatTypeConverter methods

        /// <summary>
        /// Convert a string to an property value
        /// </summary>
        /// <param name="propVal">The teplated end user property value instance</param>
        /// <param name="propertyDescriptor">teplated end user property descriptor</param>
        /// <param name="unusedIndex">index of </param>
        /// <param name="culture"></param>
        /// <param name="externalString">string containing the teplated end user property's value</param>
        /// <returns>property value value</returns>
        public override Object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string externalString)
            {
            if (null == propVal)
                return null;

            ModelReference modelRef = Utils.GetModelRefFromInstance (propVal.Instance);
            if (null == modelRef)
                modelRef = ModelReference.Active;

            ECPropertyPane.CallMultiInstanceBeforeChangeEvent (propertyDescriptor);
            foreach (IECStructValue structVal in propertyDescriptor)
                {
                string[] subValues = externalString.Split (';');
                if (subValues.Length > 0)
                    {
                    string[] angleStrings = subValues[0].Split (',');
                    // Exactly one comma is accepted, so input with no comma or with two commas is
                    // rejected.
                    if (2 != angleStrings.Length) return null;
                    //bug that might exist: if user types an invalid format containing no ",", eg: "2cm" or "m 1", angleStrings.Length = 1, return null to avoid such exception.

                    structVal[m_xValuePropertyName].DoubleValue = CoordinateFormatter.AngleFromString (angleStrings[0], modelRef);
                    // Angles are passed through AngleFromString without any UORsPerMeter scaling,
                    // unlike the distance converters.
                    structVal[m_yValuePropertyName].DoubleValue = CoordinateFormatter.AngleFromString (angleStrings[1], modelRef);
                    }

                // Criteria is written only when the input contains ';'. Otherwise the stored
                // criteria is kept.
                if (subValues.Length > 1)
                    structVal[m_criteriaPropertyName].StringValue = subValues[1];
                }
            ECPropertyPane.CallMultiInstanceAfterChangeEvent (propertyDescriptor);

            return null;
            }

        /// <summary>
        /// Builds a string from a property value
        /// </summary>
        /// <param name="propVal">property value for the property to be placed in the pane under display</param>
        /// <param name="propertyDescriptor">associated property descriptor</param>
        /// <param name="unusedIndex"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns>string</returns>
        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value)
            {
            ModelReference modelRef = Utils.GetModelRefFromInstance (propVal.Instance);
            if (null == modelRef)
                modelRef = ModelReference.Active;

            IECStructValue structVal = (IECStructValue) propVal;
            IECPropertyValue xValue = structVal[m_xValuePropertyName];
            IECPropertyValue yValue = structVal[m_yValuePropertyName];

            // Both angles must be present. If either is missing or null, the field shows an empty
            // string and the criteria is not shown.
            if (null != xValue && !xValue.IsNull && null != yValue && !yValue.IsNull)
                {
                // Stored angles are formatted directly, with no unit scaling, matching the parse
                // in ConvertFromString.
                string xValueString = CoordinateFormatter.AngleToString (xValue.DoubleValue, null, modelRef);
                string yValueString = CoordinateFormatter.AngleToString (yValue.DoubleValue, null, modelRef);
                string valueString = string.Format ("{0},{1}", xValueString, yValueString);

                IECPropertyValue criteriaValue = structVal[m_criteriaPropertyName];
                if (criteriaValue.IsNull)
                    return valueString;

                return string.Format ("{0};{1}", valueString, criteriaValue.StringValue);
                }

            return string.Empty;
            }

        #endregion
        }

    /// <summary>
    /// Converts between an array string and an ECArray of struct the contains an angle value. [Align Text Angle1,Angle2]
    /// </summary>
    public class AngleArrayTypeConverter : ECCustomFormatTypeConverter
        {
        public AngleArrayTypeConverter ()
            : base (true)
            {
            }

        /// <summary>
        /// Convert a string to an property value
        /// </summary>
        /// <param name="propVal">The teplated end user property value instance</param>
        /// <param name="propertyDescriptor">teplated end user property descriptor</param>
        /// <param name="unusedIndex">index of </param>
        /// <param name="culture"></param>
        /// <param name="externalString">string containing the teplated end user property's value</param>
        /// <returns>property value value</returns>
        public override Object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string externalString)
            {
            if (null == propVal)
                return null;

            // array input is too complex to provide a translation at this time, TypeEditor is the better solution for now
            // return a copy of the input since we don't what to modify it

            return propVal;
            }

        /// <summary>
        /// Builds a string from a property value
        /// </summary>
        /// <param name="propVal">property value for the property to be placed in the pane under display</param>
        /// <param name="propertyDescriptor">associated property descriptor</param>
        /// <param name="unusedIndex"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns>string</returns>
        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value)
            {
            string valueString = string.Empty;

            if (propVal.IsArray)
                {
                IECValueContainer arrayValue = (IECValueContainer) propVal;

                ModelReference modelRef = Utils.GetModelRefFromInstance (propVal.Instance);
                if (null == modelRef)
                    modelRef = ModelReference.Active;

                foreach (IECValueContainer angleValue in ((ECEnumerablePropertyDescriptor) propertyDescriptor)) // Use base class in order to force an evaluation for each index
                    {
                    IECPropertyValue angle = angleValue["Value"];

                    // Entries without a Value are skipped and do not count as the first shown
                    // value.
                    if (null == angle || angle.IsNull)
                        continue;

                    // Convert to a string
                    string angleString = CoordinateFormatter.AngleToString (angle.DoubleValue, null, modelRef);

                    // Only display the first value
                    if (valueString.Length > 0)
                        {
                        // Once one angle is shown, a further entry only appends "..." and stops
                        // the loop.
                        valueString = string.Format ("{0}...", valueString);
                        break;
                        }

                    valueString = string.Format ("{0}", angleString);
                    }
                }

            return valueString;
            }
        }

    /// <summary>
    /// Converts between a string and an ECStruct containing an angle value and 
    /// optional criteria. [ie. Text Angle]
    /// </summary>
    public class AngleStructTypeConverter : ECCustomFormatTypeConverter
        {
        #region Private Vars

        string m_valuePropertyName;
        string m_criteriaPropertyName;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public AngleStructTypeConverter()
            {
            m_valuePropertyName = "Value";
            m_criteriaPropertyName = "Criteria";
            }
        #endregion

        #region ECCustomFormatTypeConverter methods

        /// <summary>
        /// Convert a string to an property value
        /// </summary>
        /// <param name="propVal">The teplated end user property value instance</param>
        /// <param name="propertyDescriptor">teplated end user property descriptor</param>
        /// <param name="unusedIndex">index of </param>
        /// <param name="culture"></param>
        /// <param name="externalString">string containing the teplated end user property's value</param>
        /// <returns>property value value</returns>
        public override Object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string externalString)
            {
            if (null == propVal)
                return null;

            ModelReference modelRef = Utils.GetModelRefFromInstance (propVal.Instance);
            if (null == modelRef)
                modelRef = ModelReference.Active;

            ECPropertyPane.CallMultiInstanceBeforeChangeEvent (propertyDescriptor);

            double value = 0;
            string criteria = null;
            // The input is parsed once before the loop, so every struct the descriptor enumerates
            // receives the same angle and criteria.
            string[] subValues = externalString.Split (';');
            if (subValues.Length > 0)
                value = CoordinateFormatter.AngleFromString (subValues[0], modelRef);

            // Text after a second ';' is ignored.
            if (subValues.Length > 1)
                criteria = subValues[1];

            foreach (IECStructValue structVal in propertyDescriptor)
                {
                // Criteria is overwritten only when the input contains ';'. The angle is always
                // overwritten.
                if (null != criteria)
                    structVal[m_criteriaPropertyName].StringValue = criteria;
                structVal[m_valuePropertyName].DoubleValue = value;
            }  
            ECPropertyPane.CallMultiInstanceAfterChangeEvent (propertyDescriptor);

            return null;
            }

        /// <summary>
        /// Builds a string from a property value
        /// </summary>
        /// <param name="propVal">property value for the property to be placed in the pane under display</param>
        /// <param name="propertyDescriptor">associated property descriptor</param>
        /// <param name="unusedIndex"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns>string</returns>
        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value)
            {
            ModelReference modelRef = Utils.GetModelRefFromInstance (propVal.Instance);
            if (null == modelRef)
                modelRef = ModelReference.Active;

            IECStructValue structVal = (IECStructValue) propVal;
            IECPropertyValue angleValue = structVal[m_valuePropertyName];

            // With no angle value the field shows an empty string, even if a criteria is stored.
            if (null != angleValue && !angleValue.IsNull)
                {
                string angleValueString = CoordinateFormatter.AngleToString (angleValue.DoubleValue, null, modelRef);

                IECPropertyValue criteriaValue = structVal[m_criteriaPropertyName];
                if (criteriaValue.IsNull)
                    return angleValueString;

                // The output is "angle;criteria", the layout ConvertFromString splits on.
                return string.Format ("{0};{1}", angleValueString, criteriaValue.StringValue);
                }

            return string.Empty;
            }
        #endregion
        }

    /// <summary>
    /// Converts between an array string and an ECArray of struct the contains and active point keyin value. [ie. Array XYZ;0;0 #2]
    /// </summary>
    public class ActivePointArrayTypeConverter : ECCustomFormatTypeConverter
        {
        public ActivePointArrayTypeConverter ()
            : base (true)
            {
            }

        /// <summary>
        /// Convert a string to an property value
        /// </summary>
        /// <param name="propVal">The teplated end user property value instance</param>
        /// <param name="propertyDescriptor">teplated end user property descriptor</param>
        /// <param name="unusedIndex">index of </param>
        /// <param name="culture"></param>
        /// <param name="externalString">string containing the teplated end user property's value</param>
        /// <returns>property value value</returns>
        public override Object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string externalString)
            {
            if (null == propVal)
                return null;

            // array input is too complex to provide a translation at this time, TypeEditor is the better solution for now
            // return a copy of the input since we don't what to modify it

            return propVal;
            }

        /// <summary>
        /// Builds a string from a property value
        /// </summary>
        /// <param name="propVal">property value for the property to be placed in the pane under display</param>
        /// <param name="propertyDescriptor">associated property descriptor</param>
        /// <param name="unusedIndex"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns>string</returns>
        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value)
            {
            string valueString = string.Empty;

            if (propVal.IsArray)
                {
                IECValueContainer arrayValue = (IECValueContainer) propVal;

                ModelReference modelRef = Utils.GetModelRefFromInstance (propVal.Instance);
                if (null == modelRef)
                    modelRef = ModelReference.Active;

                foreach (IECValueContainer pointValue in ((ECEnumerablePropertyDescriptor) propertyDescriptor)) // Use base class in order to force an evaluation for each index
                    {
                    IECPropertyValue keyinValue = pointValue["Value"];
                    IECPropertyValue typeValue = pointValue["Type"];

                    // Entries without a Type are skipped and do not count as the first shown
                    // value.
                    if (null == typeValue || typeValue.IsNull)
                        continue;

                    // Convert to a string
                    string pointString = string.Empty;
                    string localKeyinString;
                    if (null != keyinValue && !keyinValue.IsNull)
                        localKeyinString = keyinValue.StringValue;
                    else
                        localKeyinString = string.Empty;
                    string keyinString = localKeyinString;
                   
                    int type = typeValue.IntValue;
                    // Type 0 shows the localized element label in brackets, type 1 shows the keyin
                    // in single quotes, and type 2 shows the keyin as typed. Any other type gives
                    // an empty string. These forms are the ones ActivePointStructTypeConverter
                    // parses back.
                    switch ( type )
                        {
                        case 0:
                            pointString = string.Format("[{0}]", TemplateExtensionManager.GetLocalizedString("LABEL_PointType_Element"));
                            break;
                        case 1:
                            pointString = string.Format("'{0}'", keyinString);
                            break;
                        case 2:
                            pointString = string.Format("{0}", keyinString);
                            break;
                        default:
                            break;
                        }

                    // Only display the first value
                    if (valueString.Length > 0)
                        {
                        // Once one value is shown, a further entry only appends "..." and stops
                        // the loop, so at most one value is displayed.
                        valueString = string.Format ("{0}...", valueString);
                        break;
                        }

                    // If the first entry has a Type other than 0, 1 or 2, pointString is empty and
                    // valueString stays empty. The next entry is then shown in full instead of
                    // being reduced to "...".
                    valueString = string.Format ("{0}", pointString);
                    }
                }

            return valueString;
            }
        }

    /// <summary>
    /// Converts between a string and an ECStruct containing a active point keyin value and 
    /// optional criteria. [ie. Array XYZ;0;0 #2]
    /// </summary>
    public class ActivePointStructTypeConverter : ECCustomFormatTypeConverter
        {
        #region Private Vars

        string m_valuePropertyName;
        string m_typePropertyName;
        string m_criteriaPropertyName;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ActivePointStructTypeConverter()
            {
            m_valuePropertyName = "Value";
            m_typePropertyName = "Type";
            m_criteriaPropertyName = "Criteria";
            }
        #endregion

        #region ECCustomFormatTypeConverter methods

        /// <summary>
        /// Convert a string to an property value
        /// </summary>
        /// <param name="propVal">The teplated end user property value instance</param>
        /// <param name="propertyDescriptor">teplated end user property descriptor</param>
        /// <param name="unusedIndex">index of </param>
        /// <param name="culture"></param>
        /// <param name="externalString">string containing the teplated end user property's value</param>
        /// <returns>property value value</returns>
        public override Object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string externalString)
            {
            if (null == propVal)
                return null;

            ModelReference modelRef = Utils.GetModelRefFromInstance (propVal.Instance);
            if (null == modelRef)
                modelRef = ModelReference.Active;

            ECPropertyPane.CallMultiInstanceBeforeChangeEvent (propertyDescriptor);

            foreach (IECStructValue structVal in propertyDescriptor)
                {
                string keyinString = string.Empty;

                // Null or empty input resets the point to type 0 with an empty keyin. The criteria
                // is left unchanged.
                if (String.IsNullOrEmpty(externalString))
                    {
                    structVal[m_valuePropertyName].StringValue = String.Empty;
                    structVal[m_typePropertyName].IntValue = 0;
                    }
                else
                    {
                    int type;
                    string[] subValues = externalString.Split (';');
                    if (subValues.Length > 0)
                        {
                        // This label is built the same way as the type 0 display string in
                        // ConvertToString. That way the text the pane shows for an element point
                        // parses back to type 0.
                        string defaultAtStr = string.Format("[{0}]", TemplateExtensionManager.GetLocalizedString("LABEL_PointType_Element"));
                        // Text that matches the localized element label, compared
                        // case-insensitively, becomes type 0 with an empty keyin. Any other text
                        // is a keyin: type 1 when wrapped in single quotes, type 2 otherwise.
                        if (!subValues[0].StartsWith(";") && 0 != string.Compare(subValues[0], defaultAtStr, true))
                            {
                            string keyString = subValues[0];
                            keyinString = keyString;
                            type = 2;
                            // A quoted keyin is stripped to its first inner character. An unquoted
                            // keyin is stored exactly as typed, for example "XYZ" keeps type 2 and
                            // value "XYZ".
                            if (keyString.StartsWith("'") && subValues[0].EndsWith("'"))
                                {
                                // Only the single character after the opening quote is kept, so
                                // "'A'" stores "A" and "'AB'" also stores "A". A bare "''" of
                                // length 2 stores "X". ConvertToString writes type 1 back as
                                // '{0}', so single-character keyins survive a round trip.
                                if (subValues[0].Length > 2)
                                    keyinString = keyString.Substring(1, 1);
                                else
                                    keyinString = "X";
                                type = 1;
                                }

                            // Criteria is written only when the input contains ';'. Without one,
                            // the stored criteria is kept.
                            if (subValues.Length > 1)
                                structVal[m_criteriaPropertyName].StringValue = subValues[1];
                            }
                        else
                            {
                            type = 0;
                            if (subValues.Length > 1)
                                structVal[m_criteriaPropertyName].StringValue = subValues[1];
                            }
                        }
                    else
                        type = 0;

                    // On the type 0 path keyinString is still empty here, so any earlier keyin is
                    // cleared.
                    structVal[m_valuePropertyName].StringValue = keyinString;
                    structVal[m_typePropertyName].IntValue = type;
                    }
                }
            ECPropertyPane.CallMultiInstanceAfterChangeEvent (propertyDescriptor);

            return null;
            }

        /// <summary>
        /// Builds a string from a property value
        /// </summary>
        /// <param name="propVal">property value for the property to be placed in the pane under display</param>
        /// <param name="propertyDescriptor">associated property descriptor</param>
        /// <param name="unusedIndex"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns>string</returns>
        public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value)
            {
            ModelReference modelRef = Utils.GetModelRefFromInstance (propVal.Instance);
            if (null == modelRef)
                modelRef = ModelReference.Active;

            IECStructValue structVal = (IECStructValue) propVal;
            IECPropertyValue keyinValue = structVal[m_valuePropertyName];
            IECPropertyValue typeValue = structVal[m_typePropertyName];

            string keyinString;
            if (null != keyinValue && !keyinValue.IsNull)
                keyinString = keyinValue.StringValue;
            else
                keyinString = string.Empty;

            string pointString = string.Empty;
            // A missing Type gives an empty string, even when a keyin or criteria is stored.
            if (null != typeValue && !typeValue.IsNull)
                {
                int type = typeValue.IntValue;
                // The type-to-text mapping must match the array converter and the parser in
                // ConvertFromString, or displayed values will not parse back to the same type.
                switch ( type )
                    {
                    case 0:
                        pointString = string.Format("[{0}]", TemplateExtensionManager.GetLocalizedString("LABEL_PointType_Element"));
                        break;
                    case 1:
                        pointString = string.Format("'{0}'", keyinString);
                        break;
                    case 2:
                        pointString = string.Format("{0}", keyinString);
                        break;
                    default:
                        break;
                    }

                IECPropertyValue criteriaValue = structVal[m_criteriaPropertyName];
                if (criteriaValue.IsNull)
                    return pointString;

                return string.Format ("{0};{1}", pointString, criteriaValue.StringValue);
                }

            return string.Empty;
            }
        #endregion
        }
    }
