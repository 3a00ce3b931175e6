// Stand-in for Bentley.ECObjects.UI.ECPropertyUITypeEditor (EC framework UI): a UITypeEditor whose painting and
// editing get the EC property value and the grid's descriptor; the grid's UITypeEditor calls are passed on to them.
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.UI
{
    public abstract class ECPropertyUITypeEditor : UITypeEditor
    {
        public virtual bool GetPaintValueSupported(ITypeDescriptorContext context, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor) => false;

        public virtual void PaintValue(PaintValueEventArgs args, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor) { }

        public virtual object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor) => value;

        static ECEnumerablePropertyDescriptor Descriptor(ITypeDescriptorContext context) => context?.PropertyDescriptor as ECEnumerablePropertyDescriptor;

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            var descriptor = Descriptor(context);
            return GetPaintValueSupported(context, descriptor?.FirstPropertyValue, descriptor);
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            var descriptor = Descriptor(e.Context);
            PaintValue(e, descriptor?.FirstPropertyValue, descriptor);
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var descriptor = Descriptor(context);
            return EditValue(context, provider, value, descriptor?.FirstPropertyValue, descriptor);
        }
    }
}
