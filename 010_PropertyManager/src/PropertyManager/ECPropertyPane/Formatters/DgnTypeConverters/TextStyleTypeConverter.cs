using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel;
using Bentley.UI;
using Bentley.Interop;
using Bentley.MicroStation;

using Bentley.Internal;
using Bentley.Internal.MicroStation;
using Bentley.ECObjects;
using Bentley.ECObjects.Expressions;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.Properties
    {
    /// <summary>
    /// TextStyle converter allows a list of names separated by commas in addition
    /// to listing the available options from the GetStandardValueMemberArray method.
    /// </summary>
    internal class TextStyleTypeConverter : SimpleStringListConverterFormatter
        {
        /// <summary>
        /// Sentinel ids: 0 is shown as "None" and -1 as "Varies Across". ConvertTo and ConvertFrom
        /// must map them the same way in both directions.
        /// </summary>
        private const int DefaultTextStyleID = 0;
        private const int InvalidTextStyleID = -1;
        /// <summary>
        /// Capability id passed to Session.IsCapabilityEnabled; it decides whether the "None" entry
        /// is added to the list.
        /// </summary>
        private const int TextStylesExtendedCapability = 347;

        /// <summary>
        /// The parameter cantCache is passed to the base (ECRichTypeConverter) constructor. 
        /// It indicates whether it is possible to store the collection returned by
        /// GetStandardValueMemberArray for later use. 
        /// </summary>
        public TextStyleTypeConverter() : base(true)
            {
            }

        /// <summary>
        /// Create an ArrayList of standard values - the names of all of the textstyles plus None.
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="propertyDescriptor"></param>
        /// <returns></returns>
        protected override ICollection GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            ModelReference model = PropertyManager.GetModelRefFromInstance(propVal.Instance);
            if (null == model)
                model = ModelReference.Active;

            // Styles are fetched on every call. The base is constructed with cantCache true,
            // because the list depends on the current styles and capability.
            List<TextStyle> textStyles = TextStyle.GetAll(true);

            bool useAdvancedStyles = Session.Instance.IsCapabilityEnabled(TextStylesExtendedCapability);

            // Without advanced styles, just return the collection
            if (!useAdvancedStyles)
                return textStyles;

            // For advanced styles, also add "None"
            ArrayList al = new ArrayList(textStyles);

            // With advanced styles the list mixes TextStyle objects with this string. ConvertTo
            // must handle both, and ConvertFrom compares against the same localized text to map it
            // back to 0.
            al.Add(PropertyManager.GetLocalizedString("ParensNone"));

            return al;
            }

        /// <summary>
        /// Override this method to allow ECPropertyPane to convert a textstyle object to a string.
        /// this is necessary because we are datatype string even though setting textstyle objects.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
            // Any destination type other than string yields an empty string rather than an
            // exception.
            if (destinationType != typeof(string))
                return string.Empty;

            //value should be the old value of the instance...
            if (value is TextStyle)
                return (value as TextStyle).Name;
            else if (value is int)
                {
                // An int means an id, not a style. Only 0 and -1 have text; any other id becomes
                // an empty string, with no lookup by id.
                int valueAsInt = (int)value;
                if (valueAsInt == DefaultTextStyleID)
                    return PropertyManager.GetLocalizedString("ParensNone");
                else if (valueAsInt == InvalidTextStyleID)
                    return PropertyManager.GetLocalizedString("VariesAcross");
                else return String.Empty;
                }
            else if (value is string)
                return value;
            else
                return string.Empty;


            }


        /// <summary>
        /// Override this method to allow ECPropertyPane to convert values entered into the textstyle name, or none, or varies.
        /// this is necessary because we are datatype string even though setting textstyle objects.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
            ModelReference modelRef = ModelReference.Active;

            ArrayList alTextStyles = new ArrayList(TextStyle.GetAll(true));
            string valueStr = value as String;

            // Sentinel texts are tested before style names, so a style named exactly like the
            // localized "None" or "Varies" text resolves to the sentinel id, not to the style.
            if (valueStr == PropertyManager.GetLocalizedString("VariesAcross"))
                return InvalidTextStyleID;

            if (valueStr == PropertyManager.GetLocalizedString("ParensNone"))
                return DefaultTextStyleID;

            // Exact, case-sensitive name match, first hit wins. Text that matches nothing goes to
            // the base converter. A non-string value leaves valueStr null, and it also falls
            // through to the base.
            foreach (TextStyle ts in alTextStyles)
                {
                if (ts.Name == valueStr)
                    return ts;
                }

            return base.ConvertFrom(context, culture, value);
            }

        }// end TextStyleTypeConverter
    }// end Bentley.Properties namespace
