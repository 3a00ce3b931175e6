// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.BaseRangePropertyValueEditor (MicroStation property
// pane): a drop-down numeric editor limited to Min..Max; the value chosen is stored in the property (or its member
// named by the constructor's argument) of every instance shown.
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class BaseRangePropertyValueEditor : ECPropertyUITypeEditor
    {
        readonly string memberName;
        readonly int increment, largeIncrement;

        public BaseRangePropertyValueEditor(string memberName, int min, int max, int increment, int largeIncrement)
        {
            this.memberName = memberName;
            Min = min;
            Max = max;
            this.increment = increment;
            this.largeIncrement = largeIncrement;
        }

        public int Min { get; set; }
        public int Max { get; set; }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.DropDown;

        /// <summary>Turns the number chosen into the property's value.</summary>
        protected virtual object ToValue(int number) => number;

        /// <summary>The number the property's value stands for.</summary>
        protected virtual int ToNumber(IECPropertyValue value) => value.IntValue;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            var service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (service == null) return value;
            var target = Target(propertyValue);
            var upDown = new NumericUpDown { Minimum = Min, Maximum = Max, Increment = increment };
            upDown.Value = Math.Max(Min, Math.Min(Max, target == null || target.IsNull ? 0 : ToNumber(target)));
            service.DropDownControl(upDown);
            var result = ToValue((int)upDown.Value);
            if (propertyDescriptor == null) return result;
            Bentley.ECObjects.UI.ECPropertyPane.CallMultiInstanceBeforeChangeEvent(propertyDescriptor);
            foreach (IECPropertyValue each in propertyDescriptor)
                Target(each).NativeValue = result;
            Bentley.ECObjects.UI.ECPropertyPane.CallMultiInstanceAfterChangeEvent(propertyDescriptor);
            return result;
        }

        IECPropertyValue Target(IECPropertyValue value) =>
            string.IsNullOrEmpty(memberName) || !(value is IECValueContainer members) ? value : members[memberName];
    }
}
