// Joins 010_PropertyManager to the host: what the user does in MicroStation before the property manager shows
// something. "host pmgr select ID ..." makes elements of the active model the selection set (then "PMGR FROMSELECTION"
// shows them); "host pmgr element ID" prints the properties the element enablers give for an element; the object
// enablers' properties of an object: "host pmgr file PATH" (a non-DGN file), "host pmgr dgnfile" (the active design
// file), "host pmgr level NAME", "host pmgr textstyle NAME" (config TEXTSTYLES), "host pmgr model [NAME]",
// "host pmgr modelitem NAME" (a model as the Models dialog lists it),
// "host pmgr reference MODEL NAME", "host pmgr namedgroup ID", "host pmgr levelmask VIEW [LEVEL=on|off ...]" (the
// level-mask dialog's entry of a view). "host pmgr setelement ID Class.Property = value" and "host pmgr setobject KIND
// NAME Class.Property = value" type a value into the pane; "host pmgr edit ID Class.Property" runs the property's
// editor (its "..." or drop-down button); "host pmgr symbols [EXPRESSION]" evaluates the expression symbols.
// Values print as the pane shows them (ElementPropertyPane.DisplayText: converter or formatter of the property).
using System;
using System.Globalization;
using System.Linq;
using Bentley.ECObjects.Expressions;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.UI;
using Bentley.General;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Properties;
using Session = HostStandIn.Session;
using PropertyManager = Bentley.Properties.PropertyManager;
using Form = System.Windows.Forms.Form;
using TextBox = System.Windows.Forms.TextBox;
using Button = System.Windows.Forms.Button;
using DialogResult = System.Windows.Forms.DialogResult;
using DockStyle = System.Windows.Forms.DockStyle;
using ElementRecord = HostStandIn.ElementRecord;
using HostKeyinAttribute = HostStandIn.HostKeyinAttribute;

namespace Host.Joins
{
    public static class PropertyManagerJoin
    {
        static void Print(ECInstanceList instances, string className = null)
        {
            foreach (IECInstance instance in instances)
                if (className == null || instance.ClassDefinition.Name == className)
                    foreach (IECPropertyValue value in instance)
                        Print(instance.ClassDefinition.Name + "." + value.AccessString, value);
        }

        // A row, then, as the pane's expanded row shows them, an array's members and a struct member's shown values.
        static void Print(string name, IECPropertyValue value)
        {
            Session.Out.WriteLine($"{name} = {ElementPropertyPane.DisplayText(value)}");
            for (int i = 0; i < Count(value); i++)
            {
                var member = Member(value, i);
                Print($"{name}[{i}]", member);
                foreach (var field in member as IECStructValue ?? Enumerable.Empty<IECPropertyValue>())
                    if (!ECPropertyPane.GetSettings(field.Property).Hidden) Print($"{name}[{i}].{field.AccessString}", field);
            }
        }

        // The members of an array of structs or of values with a member type (the pane expands those), else none.
        static int Count(IECPropertyValue value)
        {
            try { return value is IECArrayValue array && (value.Type is LightweightArrayType { StructClass: not null } || ECPropertyPane.GetSettings(value.Property).MemberExtendedType != null) ? array.Count : 0; }
            catch (Exception) { return 0; }
        }

        static IECPropertyValue Member(IECPropertyValue array, int index) => (array as IECArrayValue)?[index];

        static string[] Words(string text) => text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        // An element of the active model by its id, else says there is none.
        static ElementRecord Record(string id)
        {
            var record = long.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) ? Session.ActiveModel.Find(number) : null;
            if (record == null) Session.Out.WriteLine("no element " + id);
            return record;
        }

        // The value "Class.Property" (or "Class.Property[N]", member N of an array) of the instances, else says there is none.
        static IECPropertyValue Value(ECInstanceList instances, string name)
        {
            int dot = name.IndexOf('.'), bracket = name.IndexOf('[');
            var access = dot < 0 ? name : name.Substring(dot + 1, (bracket < 0 ? name.Length : bracket) - dot - 1);
            var instance = instances.Cast<IECInstance>().FirstOrDefault(i => dot > 0 && i.ClassDefinition.Name == name.Substring(0, dot) && i[access] != null);
            var value = instance?[access];
            if (value != null && bracket > 0) // a member past the array's end is no row either
                value = int.TryParse(name.Substring(bracket + 1).TrimEnd(']'), NumberStyles.Integer, CultureInfo.InvariantCulture, out var index)
                    && index >= 0 && index < ((value as IECArrayValue)?.Count ?? 0) ? Member(value, index) : null;
            if (value == null) Session.Out.WriteLine("no property " + name);
            return value;
        }

        static ECInstanceList ElementProperties(ElementRecord record) =>
            PropertyManager.Instance.GetElementProperties(Element.FromRecord(record), ECPropertyPane.PropertyCategory.All, true);

        // The object KIND NAME names: dgnfile, file PATH, level NAME, textstyle NAME, model [NAME], modelitem NAME,
        // reference MODEL NAME, namedgroup ID; null (said) when there is none.
        static object Object(string kind, string[] names)
        {
            object found = null;
            var name = string.Join(" ", names);
            switch (kind.ToLowerInvariant())
            {
                case "dgnfile": found = DgnFileObject.GetMasterFile(); break;
                case "file": found = new FileSummaryInformation(name); break;
                case "level": found = Settings.GetLevelIdFromName(name) == 0 ? null : new Level(ModelReference.Active, (LevelID)Settings.GetLevelIdFromName(name)); break;
                case "textstyle": found = TextStyle.GetAll(true).FirstOrDefault(t => t.Name == name); break;
                case "model":
                    var model = name.Length == 0 ? Session.ActiveModel : Session.ActiveFile.Models.FirstOrDefault(m => m.Name == name);
                    found = model == null ? null : new ModelReference(model);
                    break;
                case "modelitem": // an entry of the Models dialog's list
                    var item = Session.ActiveFile.Models.FirstOrDefault(m => m.Name == name);
                    found = item == null ? null : new ModelItem(item);
                    break;
                case "reference":
                    var master = names.Length == 2 ? Session.ActiveFile.Models.FirstOrDefault(m => m.Name == names[0]) : null;
                    found = master == null ? null : new ReferenceAttachment(master, names[1]);
                    break;
                case "namedgroup":
                    var group = Session.ActiveModel.Find(long.TryParse(name, out var id) ? id : -1);
                    found = group == null || !string.Equals(group.Type, "NamedGroup", StringComparison.OrdinalIgnoreCase) ? null
                        : new Bentley.Internal.MicroStation.Elements.NamedGroup(Bentley.IElementRef.For(group), new IntPtr(Session.ActiveFile.Models.IndexOf(Session.ActiveModel)));
                    break;
            }
            if (found == null) Session.Out.WriteLine($"no {kind} {name}");
            return found;
        }

        static void PrintObject(string kind, string unparsed)
        {
            var found = Object(kind, Words(unparsed));
            if (found != null) Print(PropertyManager.Instance.GetObjectProperties(found));
        }

        [HostKeyin("host pmgr select")]
        public static void Select(string unparsed)
        {
            Session.SelectionSet.Clear();
            foreach (var record in Words(unparsed).Select(Record).Where(r => r != null))
                Session.SelectionSet.Add(record);
            Session.Out.WriteLine($"{Session.SelectionSet.Count} selected");
        }

        [HostKeyin("host pmgr element")]
        public static void ElementProperties(string unparsed)
        {
            var record = Record(unparsed.Trim());
            if (record != null) Print(ElementProperties(record));
        }

        // What the user does typing a value into the property pane for one element: "host pmgr setelement ID
        // Class.Property = value" types it into the row (read by the row's converter, as setobject does; the element
        // enablers' setters write it back to the element), then prints the element as the design file now holds it.
        [HostKeyin("host pmgr setelement")]
        public static void SetElementProperty(string unparsed)
        {
            var eq = unparsed.IndexOf('=');
            var words = Words(unparsed.Substring(0, Math.Max(eq, 0)));
            if (words.Length != 2) { Session.Out.WriteLine("host pmgr setelement ID Class.Property = value"); return; }
            var record = Record(words[0]);
            var value = record == null ? null : Value(ElementProperties(record), words[1]);
            if (value == null) return;
            ElementPropertyPane.SetText(value, unparsed.Substring(eq + 1).Trim());
            Session.Out.WriteLine($"{words[1]} = {ElementPropertyPane.DisplayText(value)}");
            Session.Out.WriteLine(record.ToString());
        }

        // The same for an object: "host pmgr setobject KIND NAME Class.Property = value" (KIND and NAME as the listing
        // key-ins take them) types the value into the pane, then prints the object's class as the design file now holds it.
        [HostKeyin("host pmgr setobject")]
        public static void SetObjectProperty(string unparsed)
        {
            var eq = unparsed.IndexOf('=');
            var words = Words(unparsed.Substring(0, Math.Max(eq, 0)));
            if (words.Length < 2) { Session.Out.WriteLine("host pmgr setobject KIND NAME Class.Property = value"); return; }
            var names = words.Skip(1).Take(words.Length - 2).ToArray();
            var found = Object(words[0], names);
            var value = found == null ? null : Value(PropertyManager.Instance.GetObjectProperties(found), words.Last());
            if (value == null) return;
            var text = unparsed.Substring(eq + 1).Trim();
            ElementPropertyPane.SetText(value, text);
            // a renamed level is read anew by its new name
            var again = Object(words[0], words[0].ToLowerInvariant() == "level" && value.AccessString == "Name" ? new[] { text } : names);
            if (again != null) Print(PropertyManager.Instance.GetObjectProperties(again), value.Instance.ClassDefinition.Name);
        }

        // The level-mask dialog's entry for a view (by id or name): one On/Off row per level (named by its label);
        // LEVEL=on|off switches a level as the user does in the dialog's property pane, written to the view.
        [HostKeyin("host pmgr levelmask")]
        public static void LevelMask(string unparsed)
        {
            var words = Words(unparsed);
            var record = Session.ActiveModel.Elements.FirstOrDefault(e => e.Type == "View" && words.Length > 0
                && (e.Id.ToString(CultureInfo.InvariantCulture) == words[0] || (e.Properties.TryGetValue("name", out var n) && n == words[0])));
            if (record == null) { Session.Out.WriteLine("no view " + (words.Length > 0 ? words[0] : "")); return; }
            var view = (Bentley.Internal.MicroStation.Elements.View)Element.FromRecord(record);
            var holder = new Bentley.Internal.MicroStation.WinForms.HostAndLMTreeEntryHolder(view, view.GetLevelMask().Entries[0]);
            var mask = PropertyManager.Instance.GetObjectProperties(holder).Cast<IECInstance>().First();
            foreach (var pair in words.Skip(1).Select(w => w.Split('=')))
            {
                var value = mask.FirstOrDefault(v => v.Property.DisplayLabel == pair[0]);
                if (value == null || pair.Length != 2 || (pair[1] != "on" && pair[1] != "off"))
                    Session.Out.WriteLine(value == null ? "no level " + pair[0] : "LEVEL=on|off");
                else
                    value.NativeValue = pair[1] == "on";
            }
            foreach (var value in mask)
                Session.Out.WriteLine($"{mask.ClassDefinition.Name}.{value.AccessString} ({value.Property.DisplayLabel}) = {ElementPropertyPane.DisplayText(value)}");
            Session.Out.WriteLine(record.ToString());
        }

        // The expression symbols the property manager publishes (ActiveModel, ActiveFile, with a selection SelectedElement,
        // SelectedFile, SelectedModel), each evaluated by the host's expression evaluator; or the value of one expression.
        [HostKeyin("host pmgr symbols")]
        public static void Symbols(string unparsed)
        {
            if (unparsed.Trim().Length > 0)
            {
                Session.Out.WriteLine($"{unparsed.Trim()} = {NamedExpressionManager.EvaluateExpression(unparsed.Trim(), null, null) ?? "<no value>"}");
                return;
            }
            var context = NamedExpressionManager.ExpressionEvaluator.SymbolManager.CreateContext(null, null);
            foreach (var symbol in context.SymbolNames)
                foreach (var access in ((InstanceListSymbol)context.GetSymbol(symbol)).Instances.Cast<IECInstance>().SelectMany(i => i).Select(v => v.AccessString).Distinct())
                {
                    object result;
                    try { result = new ECEvaluator(context).EvaluateValueExpression(symbol + "." + access).NativeValue; }
                    catch (Exception e) { result = "<" + e.GetType().Name + ": " + e.Message + ">"; }
                    if (result is IConvertible) // arrays and structs are no values of an expression
                        Session.Out.WriteLine($"{symbol}.{access} = {Convert.ToString(result, CultureInfo.InvariantCulture)}");
                }
        }

        // What the "..." or drop-down button of a row does: "host pmgr edit ID Class.Property[N]" runs the editor registered
        // for the property (its dialog or drop-down answered by "host answer"), then prints the value and the element.
        [HostKeyin("host pmgr edit")]
        public static void Edit(string unparsed)
        {
            var words = Words(unparsed);
            if (words.Length != 2) { Session.Out.WriteLine("host pmgr edit ID Class.Property"); return; }
            var record = Record(words[0]);
            var value = record == null ? null : Value(ElementProperties(record), words[1]);
            if (value == null) return;
            if (!ElementPropertyPane.EditValue(value)) { Session.Out.WriteLine("no editor for " + words[1]); return; }
            Session.Out.WriteLine($"{words[1]} = {ElementPropertyPane.DisplayText(value)}");
            Session.Out.WriteLine(record.ToString());
        }

        [HostKeyin("host pmgr dgnfile")]
        public static void DgnFileProperties(string unparsed) => PrintObject("dgnfile", unparsed);

        [HostKeyin("host pmgr level")]
        public static void LevelProperties(string unparsed) => PrintObject("level", unparsed);

        [HostKeyin("host pmgr textstyle")]
        public static void TextStyleProperties(string unparsed) => PrintObject("textstyle", unparsed);

        // A model of the active file (the active model when no name is given): its properties as the model dialog shows them.
        [HostKeyin("host pmgr model")]
        public static void ModelProperties(string unparsed) => PrintObject("model", unparsed);

        // A model of the active file as an item of the Models dialog's list: the properties its pane shows.
        [HostKeyin("host pmgr modelitem")]
        public static void ModelItemProperties(string unparsed) => PrintObject("modelitem", unparsed);

        // "host pmgr reference MODEL NAME": a reference attachment NAME of the active model showing model MODEL.
        [HostKeyin("host pmgr reference")]
        public static void ReferenceProperties(string unparsed) => PrintObject("reference", unparsed);

        // A named group (an element "NamedGroup name=..." of the active model) by its element id.
        [HostKeyin("host pmgr namedgroup")]
        public static void NamedGroupProperties(string unparsed) => PrintObject("namedgroup", unparsed);

        [HostKeyin("host pmgr file")]
        public static void FileProperties(string unparsed) => PrintObject("file", unparsed);

        // The host's text editor ("edit text", which 010's text-string editor sends): edits the text of the current
        // located path in a modal dialog whose field Text holds the text; OK writes it to the element.
        [HostKeyin("edit text")]
        public static void EditText(string unparsed)
        {
            var text = global::Mdl.CurrentLocatePath == null ? null : Element.FromRecord(global::Mdl.CurrentLocatePath) as Text;
            if (text == null) { Session.Out.WriteLine("edit text: no text element located"); return; }
            using (var form = new Form { Text = "Text Editor" })
            {
                var box = new TextBox { Name = "Text", Text = text.TextString, Dock = DockStyle.Top };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(box);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog() == DialogResult.OK) text.TextString = box.Text;
            }
        }
    }

    // Stand-in for the host's design-link add-in enabler: the properties of a link of an element's link set (what
    // 010's annotation-link editor shows in its GenericPropertyForm): the link's Name and Path.
    [Bentley.MicroStation.InstanceOnLoad]
    public sealed class DesignLinkPropertyEnabler : BaseObjectPropertyEnabler
    {
        public DesignLinkPropertyEnabler() : base("DesignLinkPropertyEnabler", "Design Link") { PropertyManager.Instance.AddObjectPropertyEnabler(this); }

        public override Bentley.ECObjects.Schema.IECSchema Schema => null;

        public override PropertyStatus GetProperties(ECInstanceList instanceList, object srcObject)
        {
            var link = (srcObject as MstnElementPropertyEnabler.LinkElementWrapper)?.LinkNode as Bentley.DesignLinks.FileLink;
            if (link == null) return PropertyStatus.NoProperties;
            instanceList.Add(link.ToECInstance());
            return PropertyStatus.Success;
        }
    }
}
