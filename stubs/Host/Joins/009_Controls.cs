// Joins 009_Controls to the host: MicroStation's dialogs open these controls on an element and write what the user
// picks to it. "host controls color ID [INDEX]" opens the element colour picker (ColorControl) on element ID's colour;
// with INDEX it types the index and presses OK, and the picker's Finished sets the element's colour.
// "host controls fill ID [INDEX | key N]" opens it on element ID's fill colour (with its gradient tab) and types INDEX,
// or double-clicks gradient key N (the key editor that opens is answered by "host answer OK Red=.. Green=.. Blue=..");
// OK writes the fill colour to the element.
// "host controls transparency|lineweight|linestyle|priority ID VALUE" clicks the picker (for display priority, which
// has no picker, opens its drop-down) set to element ID's value, and picks VALUE in the drop-down with the pointer over
// it: types it into the drop-down's text box and presses Enter, else clicks the list item of that text; each value
// the picker takes is written to the element. "host controls dialog ID" hosts a native dialog of the host in an
// ElementPreview, sizes it and previews element ID in it. "host controls icons WORD ..." loads MicroStation icons into
// an IconCache list: NAME by name, TYPE:ID by icon type and id, dgn:NAME from the active design file.
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation.WinForms;
using Bentley.MicroStation.WinForms.Controls;
using Bentley.UI.Controls.WinForms;
using Bentley.UI.Controls.WinForms.IconPopup;
using HostStandIn;
using Icon = Bentley.MicroStation.WinForms.Icon;

namespace Host.Joins
{
    public static class ControlsJoin
    {
        class ColorUser : IColorControlUser
        {
            public ElementRecord Element;
            public ColorControl Control;
            public bool Fill;
            public bool Finished(bool update)
            {
                ElementColor color = Control.SelectedColor;
                if (update && Fill) Bentley.Internal.MicroStation.Elements.Element.FromRecord(Element).FillColor = (ElementFillColor)color;
                else if (update && color.Type == ColorType.Indexed) Element.Color = color.GetRawColorIndex(ModelReference.Active);
                Session.Out.WriteLine($"color picker finished ({(update ? "ok" : "cancel")}): {color}");
                return true;
            }
        }

        // what the user's click, key or focus change does on a control
        internal static void Raise(Control control, string handler, EventArgs args = null) =>
            control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { (args ?? EventArgs.Empty).GetType() }, null)
                .Invoke(control, new object[] { args ?? EventArgs.Empty });

        static string[] Words(string unparsed) => unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        static ElementRecord Element(string id) =>
            Session.ActiveModel.Find(long.Parse(id, CultureInfo.InvariantCulture)) ?? throw new ArgumentException("no element " + id);

        [HostKeyin("host controls color")]
        public static void Color(string unparsed) => OpenColorPicker(Words(unparsed), false);

        [HostKeyin("host controls fill")]
        public static void Fill(string unparsed) => OpenColorPicker(Words(unparsed), true);

        // the element's colour (or fill colour) in the picker; the user types an index on the index tab, or double-clicks
        // a key of the gradient tab's map (editing it in the dialog that opens), then presses OK
        static void OpenColorPicker(string[] words, bool fill)
        {
            var element = Element(words[0]);
            var color = fill ? Bentley.Internal.MicroStation.Elements.Element.FromRecord(element).FillColor : new ElementColor();
            if (!fill) color.SetIndex(element.Color, ModelReference.Active);
            var user = new ColorUser { Element = element, Fill = fill };
            using (var picker = user.Control = new ColorControl(ModelReference.Active, color, user))
            {
                var tabs = picker.Controls.OfType<TabControl>().Single();
                Session.Out.WriteLine("color picker tabs: " + string.Join(", ", tabs.TabPages.Cast<TabPage>().Select(t => t.Name)) +
                    "; buttons: " + string.Join(", ", Program.Descendants(picker).OfType<Button>().Select(b => b.Name)) + "; shows " + tabs.SelectedTab.Name + (color.Type == ColorType.None ? ", No Fill checked" : ""));
                var map = Program.Descendants(picker).OfType<GradientMap>().SingleOrDefault();
                string Keys() => string.Join(", ", map.GradientKeyColors.Select(k => FormattableString.Invariant($"{k.KeyIndex} at {k.KeyLocation:0.###} {k.KeyColor.R}/{k.KeyColor.G}/{k.KeyColor.B}{(k.ReadOnly ? " (read-only)" : "")}")));
                if (map != null) Session.Out.WriteLine("gradient keys: " + Keys());
                if (words.Length < 2) return;
                if (words[1] == "key" && map != null)
                {
                    tabs.SelectedTab = (TabPage)map.Parent;
                    if (!map.Enabled) ((CheckBox)map.Parent.Controls["NoFill"]).Checked = false;   // not filled: No Fill unchecked first
                    var key = map.GradientKeyColors.ElementAtOrDefault(int.Parse(words[2], CultureInfo.InvariantCulture));
                    if (key == null) { Session.Out.WriteLine("no gradient key " + words[2]); return; }
                    Raise(map, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 1 + (int)(key.KeyLocation * (map.ClientSize.Width - 3)), map.Height / 2, 0));
                    Session.Out.WriteLine("gradient keys: " + Keys());
                }
                else
                {
                    var text = picker.Controls.Find("ColorText", true).Single();
                    tabs.SelectedTab = (TabPage)text.Parent;
                    if (!text.Enabled) ((CheckBox)text.Parent.Controls["NoFill"]).Checked = false;   // not filled: the user unchecks No Fill first
                    text.Text = words[1];
                    Raise(text, "OnLostFocus");
                }
                Raise(picker.Controls.Find("OkButton", true).Single(), "OnClick");
                Session.Out.WriteLine(element);
            }
        }

        // the user, pointer over the open drop-down, types the value into its text box and presses Enter, else clicks
        // the list item of that text; an item the list lacks: the user clicks outside the drop-down
        static void PickInDropDown(string value)
        {
            var dropDown = Application.OpenForms.OfType<DropDownFormBase>().Last();
            var all = Program.Descendants(dropDown).ToList();
            Cursor.Position = dropDown.PointToScreen(new Point(dropDown.Width / 2, dropDown.Height / 2));
            var text = all.OfType<TextBox>().FirstOrDefault();
            if (text != null)
            {
                text.Text = value;
                Raise(text, "OnKeyUp", new KeyEventArgs(Keys.Return));
                return;
            }
            var list = all.OfType<ImageListBox>().Single();
            string Spaceless(object item) => item.ToString().Replace(" ", "");
            var item = list.Items.OfType<ImageListBoxItem>().FirstOrDefault(i => string.Equals(Spaceless(i), value, StringComparison.OrdinalIgnoreCase) ||
                Spaceless(i).EndsWith(")" + value, StringComparison.OrdinalIgnoreCase));
            Session.Out.WriteLine("drop-down: " + string.Join(", ", list.Items.OfType<ImageListBoxItem>()));
            if (item == null)
            {
                Session.Out.WriteLine("no item " + value + ": the user clicks outside the drop-down");
                Cursor.Position = dropDown.PointToScreen(new Point(dropDown.Width + 20, dropDown.Height + 20));
                dropDown.Close();
                return;
            }
            list.SelectedItem = item;
            Raise(list, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, list.GetItemRectangle(list.Items.IndexOf(item)).Top + 2, 0));
        }

        // the dialog that holds the picker shows it on the element's value and writes each new value to the element
        static void Pick(MSIconPopup picker, string[] words, Func<ElementRecord, int> read, Action<ElementRecord, int> write)
        {
            var element = Element(words[0]);
            var selected = picker.GetType().GetProperty("SelectedValue");
            using (var form = new Form())
            {
                form.Controls.Add(picker);
                form.Show();
                selected.SetValue(picker, read(element));
                picker.GetType().GetEvent("SelectedValueChanged").AddEventHandler(picker, new EventHandler((s, e) => write(element, (int)selected.GetValue(picker))));
                Session.Out.WriteLine($"{picker.GetType().Name} shows {picker.ButtonText}, icon {picker.ButtonIcon?.Width}x{picker.ButtonIcon?.Height}");
                Raise(picker, "OnClick");
                PickInDropDown(words[1]);
                Session.Out.WriteLine($"{picker.GetType().Name} shows {picker.ButtonText}");
                Session.Out.WriteLine(element);
            }
        }

        static int Property(ElementRecord element, string name) =>
            element.Properties.TryGetValue(name, out var value) ? int.Parse(value, CultureInfo.InvariantCulture) : 0;

        static void SetProperty(ElementRecord element, string name, int value) => element.Properties[name] = value.ToString(CultureInfo.InvariantCulture);

        [HostKeyin("host controls transparency")]
        public static void Transparency(string unparsed) =>
            Pick(new TransparencyPickerPopup(), Words(unparsed), e => Property(e, "transparency"), (e, v) => SetProperty(e, "transparency", v));

        [HostKeyin("host controls lineweight")]
        public static void LineWeight(string unparsed) => Pick(new LineWeightPickerPopup(), Words(unparsed), e => e.Weight, (e, v) => e.Weight = v);

        [HostKeyin("host controls linestyle")]
        public static void LineStyle(string unparsed) =>
            Pick(new LineStylePickerPopup { ModelRef = ModelReference.Active, AllowCustomLineStyles = true }, Words(unparsed), e => e.Style, (e, v) => e.Style = v);

        [HostKeyin("host controls priority")]
        public static void Priority(string unparsed)
        {
            var words = Words(unparsed);
            var element = Element(words[0]);
            var formType = typeof(MSIconPopup).Assembly.GetType("Bentley.MicroStation.WinForms.Controls.DisplayPriorityDropDownForm");
            using (var owner = new MSIconPopup())
            using (var form = new Form())
            {
                form.Controls.Add(owner);
                form.Show();
                var dropDown = (Form)Activator.CreateInstance(formType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { owner }, null);
                var selected = formType.GetProperty("SelectedValue");
                selected.SetValue(dropDown, Property(element, "priority"));
                dropDown.FormClosed += (s, e) =>
                {
                    if (!(bool)formType.GetProperty("WasPopupCancelled").GetValue(dropDown)) SetProperty(element, "priority", (int)selected.GetValue(dropDown));
                };
                dropDown.Show();
                Session.Out.WriteLine("display priority drop-down shows " + selected.GetValue(dropDown));
                PickInDropDown(words[1]);
                Session.Out.WriteLine(element);
            }
        }

        [HostKeyin("host controls dialog")]
        public static unsafe void Dialog(string unparsed)
        {
            var id = long.Parse(Words(unparsed)[0], CultureInfo.InvariantCulture);
            using (var form = new Form { ClientSize = new Size(200, 150) })
            using (var preview = new ElementPreview { Dock = DockStyle.Fill })
            {
                form.Controls.Add(preview);
                form.Show();
                Session.Out.WriteLine("dialog box host: status " + preview.LoadDialog((IntPtr)Mdl.mdlDialog_open("Element Preview"), null));
                form.ClientSize = new Size(240, 180);
                var elementRef = new Bentley.IElementRef { ElementId = id };
                var handle = new Bentley.Ustn.Element.ElemHandle(&elementRef, Mdl.ModelRefOf(Session.ActiveModel));
                var record = Bentley.IElementRef.Element(&elementRef);
                var range = record == null ? default(Bentley.Geometry.DRange3d) : Bentley.Internal.MicroStation.Elements.Element.FromRecord(record).Range;
                var delta = range.DiagonalVector;
                int status = preview.DisplayElemHandle((IntPtr)(&handle), default(Bentley.MicroStation.Interfaces.ViewFlags), preview.ClientRectangle, null,
                    range.low, new Bentley.Geometry.DPoint3d(delta.X, delta.Y, delta.Z));
                Session.Out.WriteLine("element preview: status " + status);
                if (handle.descr != null) Mdl.mdlElmdscr_freeAll(&handle.descr);
            }
        }

        [HostKeyin("host controls icons")]
        public static void Icons(string unparsed)
        {
            var cache = new IconCache();
            cache.AddIconImageList("host", 16, 16);
            foreach (var word in Words(unparsed))
            {
                var parts = word.Split(':');
                if (parts.Length == 1)
                    Session.Out.WriteLine($"icon {word}: index {cache.GetImageIndexByName(word, "host")}");
                else if (parts[0] == "dgn")
                {
                    var size = new Size(16, 16);
                    using (var icon = new Icon(Session.ActiveFile.Path, parts[1], ref size, IcoSourceType.DGNIcon))
                        Session.Out.WriteLine($"icon {word}: " + (icon.GetIcon() == null ? "none" : $"{icon.GetIcon().Width} x {icon.GetIcon().Height}"));
                }
                else
                    Session.Out.WriteLine($"icon {word}: index {cache.GetImageIndexByIdAndOwner(int.Parse(parts[1], CultureInfo.InvariantCulture), (int)Enum.Parse(typeof(IconType), parts[0], true), null, "host")}");
            }
        }
    }
}
