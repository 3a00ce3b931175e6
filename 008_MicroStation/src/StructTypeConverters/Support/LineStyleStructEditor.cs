/*
 * Lets the inherited line style editor work on the "Value" member of a template line style struct
 * instead of on the struct itself. Painting and editing are forwarded with that member, and a
 * value picked in the editor is copied into the "Value" member of every struct the property
 * descriptor enumerates, between the pane's before- and after-change events.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using System.ComponentModel;
using Bentley.ECObjects.UI;
using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Line style editor for the template line style struct value
    /// </summary>
    public class LineStyleStructEditor : LineStyleNameEditor
    {
        #region Methods
        public override bool GetPaintValueSupported
        (
            System.ComponentModel.ITypeDescriptorContext context,
            IECPropertyValue propertyValue,
            ECEnumerablePropertyDescriptor propertyDescriptor
        )
        {
            // Painting is reported as supported only when the struct yields a "Value" member.
            IECPropertyValue lineStylePropVal = GetLineStylePropertyValue(propertyValue);
            if (null != lineStylePropVal)
                return base.GetPaintValueSupported(context, lineStylePropVal, propertyDescriptor);
            else
                return false;
        }

        public override void PaintValue
        (
            PaintValueEventArgs args,
            IECPropertyValue propertyValue,
            ECEnumerablePropertyDescriptor propertyDescriptor
        )
        {
            IECPropertyValue lineStylePropVal = GetLineStylePropertyValue(propertyValue);
            if (null != lineStylePropVal)
                base.PaintValue(args, lineStylePropVal, propertyDescriptor);
        }

        public override object EditValue
        (
            ITypeDescriptorContext context,
            System.IServiceProvider provider,
            object value,
            IECPropertyValue propertyValue,
            ECEnumerablePropertyDescriptor propertyDescriptor
        )
        {
            // The base edits the shown struct's member only; a null result, which also follows
            // when that member is missing, leaves all structs unchanged.
            object result = null;
            IECPropertyValue lineStylePropVal = GetLineStylePropertyValue(propertyValue);
            if (null != lineStylePropVal)
            {
                result = base.EditValue(context, provider, value, lineStylePropVal, propertyDescriptor);
            }
            if (null != result)
            {
                // This cannot be handled in the line style pane since it does not know which property 
                // value is being represented here
                ECPropertyPane.CallMultiInstanceBeforeChangeEvent(propertyDescriptor);
                // Each selected instance receives the same result object; structs whose "Value"
                // lookup yields null are skipped without stopping the rest.
                foreach (IECStructValue structValue in propertyDescriptor)
                {
                    lineStylePropVal = GetLineStylePropertyValue(structValue);

                    if (null != lineStylePropVal)
                        lineStylePropVal.NativeValue = result;
                }
                ECPropertyPane.CallMultiInstanceAfterChangeEvent(propertyDescriptor);
            }

            return null;  // return null to prevent further editing
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The argument must be a struct value, or the cast throws InvalidCastException.
        /// </summary>
        private IECPropertyValue GetLineStylePropertyValue(IECPropertyValue lineStyleStructPropertyValue)
        {
            IECStructValue structValue = (IECStructValue)lineStyleStructPropertyValue;
            return structValue["Value"];
        }
        #endregion
    }
}
