// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.ColorEditor (MicroStation property pane): edits an
// element colour (an index of the active model's colour table, giving an ElementColor) and paints its swatch.
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class ColorEditor : BaseRangePropertyValueEditor
    {
        public ColorEditor() : base(null, 0, 255, 1, 16) { }

        protected override object ToValue(int number)
        {
            var color = new ElementColor();
            color.SetIndex(number, ModelReference.Active);
            return color;
        }

        protected override int ToNumber(IECPropertyValue value) => value.NativeValue is ElementColor color ? color.Index : base.ToNumber(value);

        public override bool GetPaintValueSupported(ITypeDescriptorContext context, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor) =>
            propertyValue != null && !propertyValue.IsNull;

        public override void PaintValue(PaintValueEventArgs args, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            var color = propertyValue?.NativeValue as ElementColor;
            var rgb = color != null ? color.RGB : ElementColor.IndexToRgb(propertyValue?.IntValue ?? 0, ModelReference.Active);
            using (var brush = new SolidBrush(rgb)) args.Graphics.FillRectangle(brush, args.Bounds);
        }

        /// <summary>Adds a tab page of its own to the colour picker's tab control; true if it added one.</summary>
        public virtual bool AddUniqueTabPage(TabControl tabControl) => false;
    }
}
