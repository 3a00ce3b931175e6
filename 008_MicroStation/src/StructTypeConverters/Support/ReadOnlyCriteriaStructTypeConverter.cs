using System.Diagnostics;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;
using System.Globalization;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Custom ECXA%ttribute  StructTypeConverter that consolidates criterion  
    /// stored as two struct value sub-properties into 1 criteria. 
    /// 1 criteria = <string1> + ';' + <string2>
    /// Note: this is a ReadOnly property.
    /// </summary>
    public class ReadOnlyCriteriaStructTypeConverter : CriteriaStructTypeConverter
    {
        #region Constructor/Destructor
        public ReadOnlyCriteriaStructTypeConverter()
            : base()
        { }
        #endregion

        #region Methods

        /// <summary>
        /// Read-only property: returns null without parsing. CanConvertFromString is always false,
        /// so the assert never fails. It states that callers are expected to check
        /// CanConvertFromString first.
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
            Debug.Assert(!CanConvertFromString(propVal, propertyDescriptor, unusedIndex));
            return null;
        }
        #endregion

        #region CanConvertFromString
        /// <summary>
        /// This is a read only property
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="propertyDescriptor"></param>
        /// <param name="unusedIndex"></param>
        /// <returns></returns>
        public override bool CanConvertFromString
        (
            IECPropertyValue propVal,
            ECEnumerablePropertyDescriptor propertyDescriptor,
            int unusedIndex
        )
        {
            // Always false, so the property is offered for display only.
            return false;
        }
        #endregion
    }
}
