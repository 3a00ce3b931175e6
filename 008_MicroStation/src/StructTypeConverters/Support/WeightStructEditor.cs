/*
 * Adapts the inherited weight editor to a template weight struct by passing it the struct's
 * "Value" member for painting and editing. A weight returned by the editor is stored as the native
 * value of "Value" in each struct the property descriptor enumerates, between the multi-instance
 * before- and after-change events of the property pane.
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
    /// Weight editor for the template weight struct value
    /// </summary>
    public class WeightStructEditor : WeightEditor
    {
        #region Methods
        public override bool GetPaintValueSupported
        (
            System.ComponentModel.ITypeDescriptorContext context,
            IECPropertyValue propertyValue,
            ECEnumerablePropertyDescriptor propertyDescriptor
        )
        {
            // Paint support is claimed only if the struct provides a "Value" member; otherwise
            // false is returned without asking the base.
            IECPropertyValue weightPropVal = GetWeightPropertyValue(propertyValue);
            if (null != weightPropVal)
                return base.GetPaintValueSupported(context, weightPropVal, propertyDescriptor);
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
            IECPropertyValue weightPropVal = GetWeightPropertyValue(propertyValue);
            if (null != weightPropVal)
                base.PaintValue(args, weightPropVal, propertyDescriptor);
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
            // A null result, whether from a missing "Value" member or from the base editor, skips
            // the write-back and raises no change events.
            object result = null;
            IECPropertyValue weightPropVal = GetWeightPropertyValue(propertyValue);
            if (null != weightPropVal)
            {
                result = base.EditValue(context, provider, value, weightPropVal, propertyDescriptor);
            }
            if (null != result)
            {
                // This cannot be handled in the weight pane since it does not know which property 
                // value is being represented here
                ECPropertyPane.CallMultiInstanceBeforeChangeEvent(propertyDescriptor);
                // Every selected struct gets the same weight object; one without a "Value" member
                // is left as it is and the loop goes on.
                foreach (IECStructValue structValue in propertyDescriptor)
                {
                    weightPropVal = GetWeightPropertyValue(structValue);

                    if (null != weightPropVal)
                        weightPropVal.NativeValue = result;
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
        private IECPropertyValue GetWeightPropertyValue(IECPropertyValue weightStructPropertyValue)
        {
            IECStructValue structValue = (IECStructValue)weightStructPropertyValue;
            return structValue["Value"];
        }
        #endregion
    }
}
