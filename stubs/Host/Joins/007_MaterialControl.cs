// Joins 007_MaterialControl to the host: the property pane's material editor opens a MaterialSpecificationControl
// (as 008's MaterialSpecificationEditor does) on the element's material. "host material ID" opens it on element
// ID's material/palette properties and prints the palettes and the materials shown; "host material ID MATERIAL"
// also clicks that material in the preview list; the control's Finished sets the element's properties.
// "host material ID list" / "host material ID icons" click the list / icon view button (kept in MaterialControlState).
using System;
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
                Session.Out.WriteLine($"material picker finished: material={Control.MaterialName} palette={Control.PaletteName}");
            }
        }

        [HostKeyin("host material")]
        public static void Material(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var element = Session.ActiveModel.Find(long.Parse(words[0])) ?? throw new ArgumentException("no element " + words[0]);
            element.Properties.TryGetValue("material", out var material);
            element.Properties.TryGetValue("palette", out var palette);
            var user = new MaterialUser { Element = element };
            using (var picker = user.Control = new MaterialSpecificationControl(material ?? "", palette ?? "", user, true))
            {
                var combo = (ComboBox)picker.Controls.Find("PaletteCombo", true).Single();
                var list = (ListView)picker.Controls.Find("PreviewListView", true).Single();
                var shown = list.Handle; // the host shows the control: its list has a window
                Session.Out.WriteLine("palettes: " + string.Join(", ", combo.Items.Cast<object>().Select(i => i.ToString()).Where(s => s.Length > 0)));
                Session.Out.WriteLine($"palette {combo.SelectedItem}: " + string.Join(", ", list.Items.Cast<ListViewItem>().Select(i => i.Selected ? "[" + i.Text + "]" : i.Text)));
                if (words.Length < 2) return;
                if (words[1] == "list" || words[1] == "icons")
                {
                    ControlsJoin.Raise(picker.Controls.Find(words[1] == "list" ? "AsList" : "AsLargeIconsBox", true).Single(), "OnClick");
                    Session.Out.WriteLine("preview list view: " + list.View);
                    return;
                }
                var item = list.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == words[1]) ?? throw new ArgumentException("no material " + words[1]);
                list.SelectedItems.Clear();
                item.Selected = true;
                ControlsJoin.Raise(list, "OnClick");
            }
        }
    }
}
