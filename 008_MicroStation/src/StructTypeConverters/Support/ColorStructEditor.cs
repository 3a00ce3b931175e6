using System;
using System.Drawing.Design;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using System.ComponentModel;
using Bentley.ECObjects.UI;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Colors editor for the xaTemplateElementColor class
    /// </summary>
    public class ColorStructEditor : ColorEditor
    {
        #region Methods
        /// <summary>
        /// The struct itself has no paint value, so painting is delegated to its "Value" member. A
        /// struct whose "Value" lookup yields null reports no paint support.
        /// </summary>
        public override bool GetPaintValueSupported
        (
            System.ComponentModel.ITypeDescriptorContext context,
            IECPropertyValue propertyValue,
            ECEnumerablePropertyDescriptor propertyDescriptor
        )
        {
            IECPropertyValue colorPropVal = GetColorPropertyValue(propertyValue);
            if (null != colorPropVal)
                return base.GetPaintValueSupported(context, colorPropVal, propertyDescriptor);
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
            IECPropertyValue colorPropVal = GetColorPropertyValue(propertyValue);
            if (null != colorPropVal)
                base.PaintValue(args, colorPropVal, propertyDescriptor);
        }

        /// <summary>
        /// The base color editor sees only the "Value" member of the clicked struct. Its result is
        /// then written into the "Value" member of every selected instance.
        /// </summary>
        public override object EditValue
        (
            ITypeDescriptorContext context,
            System.IServiceProvider provider,
            object value,
            IECPropertyValue propertyValue,
            ECEnumerablePropertyDescriptor propertyDescriptor
        )
        {
            object retVal = null;
            IECPropertyValue colorPropVal = GetColorPropertyValue(propertyValue);
            if (null != colorPropVal)
            {
                retVal = base.EditValue(context, provider, value, colorPropVal, propertyDescriptor);
            }
            // Only an ElementColor result is applied. A null result, or a result of any other
            // type, leaves every instance unchanged.
            ElementColor newColor = retVal as ElementColor;
            if (null != newColor)
            {
                // This cannot be handled in the color pane since it does not know which property 
                // value is being represented here
                ECPropertyPane.CallMultiInstanceBeforeChangeEvent(propertyDescriptor);
                // The descriptor yields the struct value of each selected instance. One pick
                // therefore updates all of them inside a single before/after change pair.
                foreach (IECStructValue structValue in propertyDescriptor)
                {
                    colorPropVal = GetColorPropertyValue(structValue);

                    if (null != colorPropVal)
                        colorPropVal.NativeValue = newColor;
                }
                ECPropertyPane.CallMultiInstanceAfterChangeEvent(propertyDescriptor);
            }

            return null;  // return null to prevent further editing
        }

        /// <summary>
        /// Adds a unique tab page to the tab control; this editor adds none.
        /// </summary>
        /// <param name="tabControl">The tab control to add a unique tab page to.</param>
        /// <returns>true if if a custom tab page was added, else false.</returns>
        public override bool AddUniqueTabPage(TabControl tabControl)
        {
            return false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Precondition: the argument must be an IECStructValue, or the cast throws
        /// InvalidCastException. Callers check only the result of the "Value" lookup for null.
        /// </summary>
        private IECPropertyValue GetColorPropertyValue(IECPropertyValue colorStructPropertyValue)
        {
            IECStructValue structValue = (IECStructValue)colorStructPropertyValue;
            return structValue["Value"];
        }
        #endregion
    }
}
