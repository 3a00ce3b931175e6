/*
 * Adapts the inherited transparency editor to a template transparency struct by passing it the
 * struct's "Value" member whenever it paints or edits. A transparency returned by the editor is
 * then written as the native value of "Value" in each struct the property descriptor enumerates,
 * and the pane's multi-instance before- and after-change events bracket those writes.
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
    /// Transparency editor for the template transparency struct value
    /// </summary>
    public class TransparencyStructEditor : TransparencyEditor
    {
        #region Methods
        public override bool GetPaintValueSupported
        (
            System.ComponentModel.ITypeDescriptorContext context,
            IECPropertyValue propertyValue,
            ECEnumerablePropertyDescriptor propertyDescriptor
        )
        {
            // A struct lacking a "Value" member reports no paint support, so the base never sees
            // the struct itself.
            IECPropertyValue transparencyPropVal = GetTransparencyPropertyValue(propertyValue);
            if (null != transparencyPropVal)
                return base.GetPaintValueSupported(context, transparencyPropVal, propertyDescriptor);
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
            IECPropertyValue transparencyPropVal = GetTransparencyPropertyValue(propertyValue);
            if (null != transparencyPropVal)
                base.PaintValue(args, transparencyPropVal, propertyDescriptor);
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
            // result remains null when the struct has no "Value" member or the base editor returns
            // null, and then nothing is written.
            object result = null;
            IECPropertyValue transparencyPropVal = GetTransparencyPropertyValue(propertyValue);
            if (null != transparencyPropVal)
            {
                result = base.EditValue(context, provider, value, transparencyPropVal, propertyDescriptor);
            }
            if (null != result)
            {
                // This cannot be handled in the transparency pane since it does not know which property 
                // value is being represented here
                ECPropertyPane.CallMultiInstanceBeforeChangeEvent(propertyDescriptor);
                // All structs in the selection receive the same result object; a struct whose
                // "Value" lookup yields null is skipped while the loop carries on.
                foreach (IECStructValue structValue in propertyDescriptor)
                {
                    transparencyPropVal = GetTransparencyPropertyValue(structValue);

                    if (null != transparencyPropVal)
                        transparencyPropVal.NativeValue = result;
                }
                // The after-change event follows the loop, so it is raised once, after every
                // write.
                ECPropertyPane.CallMultiInstanceAfterChangeEvent(propertyDescriptor);
            }

            return null;  // return null to prevent further editing
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The argument must be a struct value, or the cast throws InvalidCastException.
        /// </summary>
        private IECPropertyValue GetTransparencyPropertyValue(IECPropertyValue transparencyStructPropertyValue)
        {
            IECStructValue structValue = (IECStructValue)transparencyStructPropertyValue;
            return structValue["Value"];
        }
        #endregion
    }
}
