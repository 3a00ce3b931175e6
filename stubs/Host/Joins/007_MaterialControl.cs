// Joins 007_MaterialControl to the host: the property pane's material editor opens a MaterialSpecificationControl
// (as 008's MaterialSpecificationEditor does) on the element's material. "host material ID" opens it on element
// ID's material/palette properties and prints the palettes, the materials shown and the view; "host material ID
// MATERIAL" (or "PALETTE;MATERIAL", choosing that palette first) also clicks that material in the preview list; the
// control's Finished sets the element's properties. "host material ID list" / "host material ID icons" click the
// list / icon view button (kept in MaterialControlState); "host material ID remove" clicks the remove button;
// "host material ID override on|off" opens the control with its override buttons (initial override from the
// element's "override" property, default on) and clicks one; Finished then also sets "override".
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Bentley.MicroStation.MaterialControl;
using HostStandIn;

namespace Host.Joins
{
    public static class MaterialControlJoin
    {
        class MaterialUser : IMaterialControlUser
        {
            public ElementRecord Element;
            public MaterialSpecificationControl Control;
            public void Finished()
            {
                Element.Properties["material"] = Control.MaterialName;
                Element.Properties["palette"] = Control.PaletteName;
                var over = "";
                if (Control.OverrideButtonClicked)
                    over = " override=" + (Element.Properties["override"] = Control.Override ? "on" : "off");
                Session.Out.WriteLine($"material picker finished: material={Control.MaterialName} palette={Control.PaletteName}{over}");
            }
        }

        [HostKeyin("host material")]
        public static void Material(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var element = Session.ActiveModel.Find(long.Parse(words[0])) ?? throw new ArgumentException("no element " + words[0]);
            element.Properties.TryGetValue("material", out var material);
            element.Properties.TryGetValue("palette", out var palette);
            element.Properties.TryGetValue("override", out var initial);
            var user = new MaterialUser { Element = element };
            var command = words.Length > 1 ? words[1] : "";
            using (var picker = user.Control = command == "override"
                ? new MaterialSpecificationControl(material ?? "", palette ?? "", user, true, Color.White, initial != "off", true, true)
                : new MaterialSpecificationControl(material ?? "", palette ?? "", user, true))
            {
                var combo = (ComboBox)picker.Controls.Find("PaletteCombo", true).Single();
                var list = (ListView)picker.Controls.Find("PreviewListView", true).Single();
                var shown = list.Handle; // the host shows the control: its list has a window
                Action print = () => Session.Out.WriteLine($"palette {combo.SelectedItem} ({list.View}): " +
                    string.Join(", ", list.Items.Cast<ListViewItem>().Select(i => i.Selected ? "[" + i.Text + "]" : i.Text)));
                Session.Out.WriteLine("palettes: " + string.Join(", ", combo.Items.Cast<object>().Select(i => i.ToString()).Where(s => s.Length > 0)));
                print();
                if (command == "") return;
                if (command == "list" || command == "icons")
                {
                    ControlsJoin.Raise(picker.Controls.Find(command == "list" ? "AsList" : "AsLargeIconsBox", true).Single(), "OnClick");
                    Session.Out.WriteLine("preview list view: " + list.View);
                    return;
                }
                if (command == "remove" || command == "override")
                {
                    var on = words.Length > 2 && words[2] == "on";
                    var button = command == "remove" ? picker.Controls.Find("Remove", true).Single()
                        : picker.Controls.OfType<Button>().Where(b => b.Name != "Remove").ElementAt(on ? 0 : 1); // OverrideOn, OverrideOff
                    ControlsJoin.Raise(button, "OnClick");
                    return;
                }
                var chosen = command.Split(';');
                if (chosen.Length == 2)
                {
                    combo.SelectedItem = chosen[0];
                    print();
                }
                list.SelectedItems.Clear();
                foreach (var item in list.Items.Cast<ListViewItem>().Where(i => i.Text == chosen.Last()))
                    item.Selected = true;
                ControlsJoin.Raise(list, "OnClick");
                Session.Out.WriteLine("element: " + element);
            }
        }
    }
}
