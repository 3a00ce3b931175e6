// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.BasePropertyValuesListEditor (MicroStation property
// pane): a drop-down list editor; the list is filled by LoadPropertyList and the chosen item's value is stored in
// the property (or, for a struct property, in its member named by the constructor's argument) of every instance.
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class BasePropertyValuesListEditor : ECPropertyUITypeEditor
    {
        readonly string memberName;

        public BasePropertyValuesListEditor(string memberName) { this.memberName = memberName; }

        public virtual void LoadPropertyList(ITypeDescriptorContext context, object value, IECPropertyValue propertyValue,
            ECEnumerablePropertyDescriptor propertyDescriptor, IServiceProvider provider, ListBox pListBox) { }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.DropDown;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            var service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            var listBox = new ListBox();
            LoadPropertyList(context, value, propertyValue, propertyDescriptor, provider, listBox);
            listBox.Click += (s, e) => service?.CloseDropDown();
            service?.DropDownControl(listBox);
            if (!(listBox.SelectedItem is StandardStringPairMember chosen)) return value;
            if (propertyDescriptor == null) return chosen.ValueString;
            Bentley.ECObjects.UI.ECPropertyPane.CallMultiInstanceBeforeChangeEvent(propertyDescriptor);
            foreach (IECPropertyValue each in propertyDescriptor)
                Target(each).StringValue = chosen.ValueString;
            Bentley.ECObjects.UI.ECPropertyPane.CallMultiInstanceAfterChangeEvent(propertyDescriptor);
            return chosen.ValueString;
        }

        IECPropertyValue Target(IECPropertyValue value) =>
            string.IsNullOrEmpty(memberName) || !(value is IECValueContainer members) ? value : members[memberName];
    }
}
