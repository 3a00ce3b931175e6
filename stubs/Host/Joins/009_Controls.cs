// Joins 009_Controls to the host: MicroStation's dialogs open these controls. "host controls color ID [INDEX]" opens
// the element colour picker (ColorControl) on element ID's colour; with INDEX it types the index and presses OK, and
// the picker's Finished sets the element's colour. "host controls transparency N", "... lineweight N",
// "... linestyle N" and "... priority N" open a picker (or the display-priority drop-down), set its value and print
// what it shows. "host controls dialog" hosts the native dialog the host has open (none in the stand-in) in a
// DialogBoxHost. "host controls icons NAME ..." loads MicroStation icons by name into an IconCache list.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation.WinForms.Controls;
using HostStandIn;

namespace Host.Joins
{
    public static class ControlsJoin
    {
        class ColorUser : IColorControlUser
        {
            public ElementRecord Element;
            public ColorControl Control;
            public bool Finished(bool update)
            {
                ElementColor color = Control.SelectedColor;
                if (update && color.Source == ColorSource.Element && color.Type == ColorType.Indexed) Element.Color = color.Index;
                Session.Out.WriteLine($"color picker finished ({(update ? "ok" : "cancel")}): {color}");
                return true;
            }
        }

        // what the user's click or focus change does on a control
        internal static void Raise(Control control, string handler) =>
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });

        static int[] Numbers(string unparsed) =>
            unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(w => int.Parse(w, CultureInfo.InvariantCulture)).ToArray();

        [HostKeyin("host controls color")]
        public static void Color(string unparsed)
        {
            var numbers = Numbers(unparsed);
            var element = Session.ActiveModel.Find(numbers[0]) ?? throw new ArgumentException("no element " + numbers[0]);
            var color = new ElementColor();
            color.SetIndex(element.Color, ModelReference.Active);
            var user = new ColorUser { Element = element };
            using (var picker = user.Control = new ColorControl(ModelReference.Active, color, user))
            {
                var tabs = picker.Controls.OfType<TabControl>().Single();
                Session.Out.WriteLine("color picker tabs: " + string.Join(", ", tabs.TabPages.Cast<TabPage>().Select(t => t.Name)));
                if (numbers.Length < 2) return;
                var text = picker.Controls.Find("ColorText", true).Single();
                text.Text = numbers[1].ToString(CultureInfo.InvariantCulture);
                Raise(text, "OnLostFocus");
                Raise(picker.Controls.Find("OkButton", true).Single(), "OnClick");
            }
        }

        static void Picker(Control picker, int value)
        {
            using (var form = new Form())
            {
                form.Controls.Add(picker);
                picker.GetType().GetProperty("SelectedValue").SetValue(picker, value);
                Session.Out.WriteLine($"{picker.GetType().Name} shows {((Bentley.UI.Controls.WinForms.IconPopup.IconPopupButton)picker).ButtonText}");
            }
        }

        [HostKeyin("host controls transparency")]
        public static void Transparency(string unparsed) => Picker(new TransparencyPickerPopup(), Numbers(unparsed)[0]);

        [HostKeyin("host controls lineweight")]
        public static void LineWeight(string unparsed) => Picker(new LineWeightPickerPopup(), Numbers(unparsed)[0]);

        [HostKeyin("host controls linestyle")]
        public static void LineStyle(string unparsed) => Picker(new LineStylePickerPopup { ModelRef = ModelReference.Active, AllowCustomLineStyles = true }, Numbers(unparsed)[0]);

        [HostKeyin("host controls priority")]
        public static void Priority(string unparsed)
        {
            var formType = typeof(MSIconPopup).Assembly.GetType("Bentley.MicroStation.WinForms.Controls.DisplayPriorityDropDownForm");
            using (var owner = new MSIconPopup())
            using (var form = (Form)Activator.CreateInstance(formType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { owner }, null))
            {
                var selected = formType.GetProperty("SelectedValue");
                selected.SetValue(form, Numbers(unparsed)[0]);
                Session.Out.WriteLine("display priority " + selected.GetValue(form));
            }
        }

        [HostKeyin("host controls dialog")]
        public static void Dialog(string unparsed)
        {
            using (var host = new DialogBoxHost(false))
                Session.Out.WriteLine("dialog box host: status " + host.LoadDialog(IntPtr.Zero, null));
        }

        [HostKeyin("host controls icons")]
        public static void Icons(string unparsed)
        {
            var cache = new IconCache();
            cache.AddIconImageList("host", 16, 16);
            foreach (var name in unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                Session.Out.WriteLine($"icon {name}: index {cache.GetImageIndexByName(name, "host")}");
        }
    }
}
