/*
 * Adapts the inherited display priority editor to a template struct by handing it the struct's
 * "Value" member for painting and editing. When the editor returns a new priority, that object is
 * stored as the native value of "Value" in every struct enumerated by the property descriptor,
 * with the multi-instance before- and after-change events raised around the writes.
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
    /// Display priority editor for the template priority struct value
    /// </summary>
    public class PriorityStructEditor : DisplayPriorityEditor
    {
        #region Methods
        public override bool GetPaintValueSupported
        (
            System.ComponentModel.ITypeDescriptorContext context,
            IECPropertyValue propertyValue,
            ECEnumerablePropertyDescriptor propertyDescriptor
        )
        {
            // If the struct gives no "Value" member, painting is reported as unsupported, and
            // PaintValue below checks the same condition again.
            IECPropertyValue priorityPropVal = GetPriorityPropertyValue(propertyValue);
            if (null != priorityPropVal)
                return base.GetPaintValueSupported(context, priorityPropVal, propertyDescriptor);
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
            IECPropertyValue priorityPropVal = GetPriorityPropertyValue(propertyValue);
            if (null != priorityPropVal)
                base.PaintValue(args, priorityPropVal, propertyDescriptor);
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
            // result stays null unless the base editor returned a value, and a null result means
            // no struct is touched.
            object result = null;
            IECPropertyValue priorityPropVal = GetPriorityPropertyValue(propertyValue);
            if (null != priorityPropVal)
            {
                result = base.EditValue(context, provider, value, priorityPropVal, propertyDescriptor);
            }
            if (null != result)
            {
                // This cannot be handled in the priority pane since it does not know which property 
                // value is being represented here
                ECPropertyPane.CallMultiInstanceBeforeChangeEvent(propertyDescriptor);
                // The descriptor may enumerate several selected structs; each gets the same result
                // object, and any without a "Value" member is passed over.
                foreach (IECStructValue structValue in propertyDescriptor)
                {
                    priorityPropVal = GetPriorityPropertyValue(structValue);

                    if (null != priorityPropVal)
                        priorityPropVal.NativeValue = result;
                }
                ECPropertyPane.CallMultiInstanceAfterChangeEvent(propertyDescriptor);
            }

            return null;  // return null to prevent further editing
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Casting fails with InvalidCastException when the property value is not a struct.
        /// </summary>
        private IECPropertyValue GetPriorityPropertyValue(IECPropertyValue priorityStructPropertyValue)
        {
            IECStructValue structValue = (IECStructValue)priorityStructPropertyValue;
            return structValue["Value"];
        }
        #endregion
    }
}
