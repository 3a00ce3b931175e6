using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// ActivePointSpecificationEditor
    /// </summary>
    public class ActivePointSpecificationEditor : ECPropertyUITypeEditor
        {
        /// <summary>
        /// ActivePointSpecificationEditor
        /// </summary>
        public ActivePointSpecificationEditor () : base ()
            {
            }

        /// <summary>
        /// Sets whether the UITypeEditor supports painting a value.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="propertyValue"></param>
        /// <param name="propertyDescriptor"></param>
        /// <returns>
        /// true if the UITypeEditor supports painting the representation of the specified Instance.Value; otherwise, false.
        /// </returns>
        [return: MarshalAs (UnmanagedType.U1)]
        public override bool GetPaintValueSupported (ITypeDescriptorContext? context, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            // No preview swatch is drawn, so PaintValue below is left empty.
            return false;
            }

        /// <summary>
        /// Paints a representative value using the specified System.Drawing.Graphics object within the specified bounds of a System.Drawing.Rectangle object.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="propertyValue"></param>
        /// <param name="propertyDescriptor"></param>
        /// <returns>
        /// This method does nothing by default.
        /// </returns>
        public override void PaintValue (PaintValueEventArgs args, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            }

        /// <summary>
        /// Gets the editing style used by the EditValue(ITypeDescriptorContext, IServiceProvider, Object) method.
        /// </summary>
        /// <param name="context">the context in which you want to look for an editor </param>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle (ITypeDescriptorContext? context)
            {
            // DropDown makes the grid host ActivePointSpecificationForm under the property instead
            // of opening a modal dialog.
            return UITypeEditorEditStyle.DropDown;
            }

        /// <summary>
        /// Edits the specified Instance.Value using the specified object and service provider.
        /// </summary>
        /// <param name="context">the context in which you want to look for an editor </param>
        /// <param name="provider">the service provider used to obtain the editor service</param>
        /// <param name="value">the Instance.Value to edit</param>
        /// <param name="propertyValue"></param>
        /// <param name="propertyDescriptor"></param>
        /// <returns> The new Instance.Value of the object. If the value of the object has not changed, this should return the same object it was passed.</returns>
        public override object? EditValue (ITypeDescriptorContext? context, IServiceProvider? provider, object? value, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            // A null value skips the editor and is handed back unchanged.
            if (null != value)
                {
                // provider is dereferenced without a check, so callers must supply one whenever
                // value is non-null.
                IWindowsFormsEditorService? wfes = provider!.GetService (typeof (IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                if (null != wfes)
                    {
                    ActivePointSpecificationForm dialog = new ActivePointSpecificationForm (wfes, propertyValue);
                    // DropDownControl returns only after the drop-down closes, so the dialog's
                    // choices are final when read below.
                    wfes.DropDownControl (dialog);

                    // The before and after change events bracket the writes to every struct in the
                    // descriptor. Keep all edits between them.
                    ECPropertyPane.CallMultiInstanceBeforeChangeEvent (propertyDescriptor);
                    foreach (IECStructValue structInstance in propertyDescriptor)
                        {
                        // Type 0 clears Value, 1 stores the point character and 2 stores the cell
                        // name. Any other ActivePointType leaves the struct untouched.
                        switch (dialog.ActivePointType)
                            {
                            case 0:
                                structInstance["Type"].IntValue = 0;
                                structInstance["Value"].StringValue = string.Empty;
                                break;

                            case 1:
                                structInstance["Type"].IntValue = 1;
                                structInstance["Value"].StringValue = dialog.PointCharacter;
                                break;

                            case 2:
                                structInstance["Type"].IntValue = 2;
                                structInstance["Value"].StringValue = dialog.PointCellName;
                                break;
                            }
                        }
                    ECPropertyPane.CallMultiInstanceAfterChangeEvent (propertyDescriptor);
                    dialog?.Dispose ();
                    // Returns propertyValue, not value, after the structs have been rewritten in
                    // place.
                    return propertyValue;
                    }
                }
            return value;
            }
        }
    }
