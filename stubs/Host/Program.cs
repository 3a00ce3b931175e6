// The start: stands in for the MicroStation executable. It opens a design-file stand-in, loads the part
// assemblies beside it, creates what the host creates, then runs the key-ins given as arguments and those typed
// on standard input ("exit" ends it), printing what each produced.
//   mono Host.exe [--file design.dgn.txt] ["key-in" ...]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;
using HostStandIn;

namespace Host
{
    public static class Program
    {
        static readonly string[] standIns = { "Host", "Bentley.Geometry", "Bentley.ECObjects", "MicroStation.StandIn", "Bentley.MicroStation.PrintManager", "plotdlg", "Bentley.Catalog.OpenPlantPhysical.OPPtoEC" };

        public static int Main(string[] args)
        {
            var here = AppDomain.CurrentDomain.BaseDirectory;
            var file = Path.Combine(here, "example.dgn.txt");
            var keyins = args.ToList();
            if (keyins.Count >= 2 && keyins[0] == "--file")
            {
                file = keyins[1];
                keyins.RemoveRange(0, 2);
            }
            Session.OpenDesignFile(file);
            Console.WriteLine($"design file {Session.ActiveFile.Path}, model {Session.ActiveModel.Name}, {Session.ActiveModel.Elements.Count} elements");
            var parts = Directory.GetFiles(here, "*.dll").Select(Path.GetFileNameWithoutExtension)
                .Where(name => !standIns.Contains(name) && File.Exists(Path.Combine(here, name + ".pdb"))).OrderBy(n => n);
            foreach (var name in parts)
            {
                Console.WriteLine("loading " + name);
                Session.LoadAssembly(Assembly.Load(name));
            }
            Session.LoadAssembly(typeof(Program).Assembly);
            foreach (var keyin in keyins) Run(keyin);
            string line;
            while ((line = Console.In.ReadLine()) != null && line.Trim() != "exit")
                if (line.Trim().Length > 0) Run(line);
            return 0;
        }

        // The answers given by "host answer" for the dialogs of the next key-in, in the order they open.
        static readonly Queue<string[]> answers = new Queue<string[]>();

        // A modal dialog, message box or form run with Application.Run that a key-in opens is printed and closed with
        // the next answer given by "host answer" (Cancel when none is left), so that the start runs unattended.
        static void Run(string keyin)
        {
            Console.WriteLine("> " + keyin);
            var before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            using (Answering(before))
                Session.RunKeyin(keyin);
            if (!keyin.Trim().StartsWith("host answer", StringComparison.OrdinalIgnoreCase)) answers.Clear();
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => before.Add(f)).ToList())
                Console.WriteLine($"window opened: {form.Text} ({form.GetType().Name})");
        }

        // Until disposed, each such form that opens (not in BEFORE, the forms open now when none is given; taken into it)
        // is answered with the next answer given by "host answer".
        public static IDisposable Answering(HashSet<Form> before = null)
        {
            before = before ?? new HashSet<Form>(Application.OpenForms.Cast<Form>());
            var timer = new Timer { Interval = 250 };
            timer.Tick += (sender, e) =>
            {
                var opened = Application.OpenForms.Cast<Form>().Where(f => f.Visible && !before.Contains(f)).ToList();
                var dialogs = opened.Where(f => f.Modal).ToList();
                foreach (var form in dialogs.Count > 0 ? dialogs : opened.Where(RunByApplication).ToList())
                {
                    before.Add(form);
                    Answer(form, answers.Count > 0 ? answers.Dequeue() : new[] { "Cancel" });
                }
            };
            timer.Start();
            return timer;
        }

        // Mono keeps the context of Application.Run on the form it runs.
        static bool RunByApplication(Form form) =>
            typeof(Form).GetField("context", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form) != null;

        [HostKeyin("host answer")]
        public static void GiveAnswer(string unparsed)
        {
            var words = System.Text.RegularExpressions.Regex.Matches(unparsed, "[^\\s=\"]+=\"[^\"]*\"|[^\\s\"]+|\"[^\"]*\"")
                .Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value.Replace("\"", "")).ToArray();
            if (words.Length == 0 || !Enum.TryParse(words[0], true, out DialogResult result))
            {
                Session.Out.WriteLine("usage: host answer OK|Yes|No|Cancel|Abort|Retry|Ignore [FIELD=VALUE ...]");
                return;
            }
            answers.Enqueue(words);
            Session.Out.WriteLine($"the next dialog is answered {result}");
        }

        // Fills the dialog's fields with the answer's values, then answers it as its button of that result would.
        static void Answer(Form form, string[] answer)
        {
            var result = (DialogResult)Enum.Parse(typeof(DialogResult), answer[0], true);
            var message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form) as string;
            Console.WriteLine($"dialog opened: {form.Text} ({form.GetType().Name}){(message == null ? "" : ": " + message)}, answered {result}");
            foreach (var value in answer.Skip(1).Where(w => w.Contains("=")))
            {
                var equals = value.IndexOf('=');
                try
                {
                    if (!Fill(form, value.Substring(0, equals), value.Substring(equals + 1)))
                        Console.WriteLine($"no field {value.Substring(0, equals)} in {form.GetType().Name}");
                }
                catch (Exception e) { Console.WriteLine($"{value.Substring(0, equals)} not filled: {e.GetBaseException().Message}"); }
            }
            var buttons = Descendants(form).OfType<Button>().ToList();
            var button = buttons.FirstOrDefault(b => b.Text.Replace("&", "").Equals(result.ToString(), StringComparison.OrdinalIgnoreCase))
                ?? buttons.FirstOrDefault(b => b.DialogResult == result)
                ?? (result == DialogResult.OK ? form.AcceptButton as Button : result == DialogResult.Cancel ? form.CancelButton as Button : null);
            if (button != null && !button.Enabled)
            {
                Console.WriteLine($"the {result} button is disabled; closed with Cancel");
                result = DialogResult.Cancel;
                button = null;
            }
            button?.PerformClick();
            if (form.IsDisposed || !form.Visible || form.DialogResult != DialogResult.None) return;
            if (button != null)
            {
                Console.WriteLine($"the dialog stays open after {result}; closed with Cancel");
                result = DialogResult.Cancel;
            }
            form.DialogResult = result;
            if (!form.Modal) form.Close();
        }

        internal static IEnumerable<Control> Descendants(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        // A control of that name (or held in the form's field of that name; a list view: its item of that text), a grid row whose first cell is that name,
        // a value a property pane (not one picking a property) lists by that access string, or a property of the object a property grid shows or of the form itself.
        static bool Fill(Form form, string field, string value)
        {
            var control = Descendants(form).FirstOrDefault(c => string.Equals(c.Name, field, StringComparison.OrdinalIgnoreCase))
                ?? form.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase)?.GetValue(form) as Control;
            var tree = control as TreeView ?? (control is UserControl ? Descendants(control).OfType<TreeView>().FirstOrDefault() : null);
            if (tree != null && !Pick(tree, tree.Nodes, value)) Console.WriteLine($"no item {value} in the tree");
            if (tree != null) return true;
            if (control is CheckBox check) check.Checked = bool.Parse(value);
            else if (control is RadioButton radio) radio.Checked = bool.Parse(value);
            else if (control is NumericUpDown number) number.Value = decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            else if (control is ComboBox combo && combo.DropDownStyle == ComboBoxStyle.DropDownList) combo.SelectedIndex = combo.FindStringExact(value);
            else if (control is ListView list) // the item of that text is selected, as the user clicks it
            {
                foreach (ListViewItem item in list.Items) item.Selected = item.Text == value;
                if (list.SelectedItems.Count == 0) Console.WriteLine($"no item {value} in the list");
            }
            else if (control != null) control.Text = value;
            if (control != null) return true;
            foreach (var grid in Descendants(form).OfType<DataGridView>())
                foreach (DataGridViewRow row in grid.Rows)
                    if (row.Cells.Count > 1 && string.Equals(Convert.ToString(row.Cells[0].Value), field, StringComparison.OrdinalIgnoreCase))
                    {
                        row.Cells[1].Value = value;
                        return true;
                    }
            foreach (var shown in Descendants(form).OfType<Bentley.ECObjects.UI.ECPropertyPane>().Where(p => !p.SelectionMode).SelectMany(p => p.ShownProperties))
                if (string.Equals(shown.AccessString, field, StringComparison.OrdinalIgnoreCase))
                {
                    shown.StringValue = value;
                    return true;
                }
            foreach (var target in Descendants(form).OfType<PropertyGrid>().Select(g => g.SelectedObject).Where(o => o != null).Concat(new object[] { form }))
            {
                var property = System.ComponentModel.TypeDescriptor.GetProperties(target).Find(field, true);
                if (property == null || property.IsReadOnly) continue;
                property.SetValue(target, property.Converter.ConvertFromInvariantString(value));
                return true;
            }
            return false;
        }

        // A tree's node of that path or text is selected and clicked, as the user picks it.
        static bool Pick(TreeView tree, TreeNodeCollection nodes, string value)
        {
            foreach (TreeNode node in nodes)
            {
                if (string.Equals(node.FullPath, value, StringComparison.OrdinalIgnoreCase) || string.Equals(node.Text, value, StringComparison.OrdinalIgnoreCase))
                {
                    tree.SelectedNode = node;
                    typeof(TreeView).GetMethod("OnNodeMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0) });
                    return true;
                }
                if (Pick(tree, node.Nodes, value)) return true;
            }
            return false;
        }

        // A copy of the element, for another model or the same one.
        internal static ElementRecord Copy(ElementRecord e) => new ElementRecord { Type = e.Type, Level = e.Level, Color = e.Color, Weight = e.Weight, Style = e.Style,
            Points = e.Points.Select(p => (double[])p.Clone()).ToList(), Properties = new Dictionary<string, string>(e.Properties, StringComparer.OrdinalIgnoreCase) };

        [HostKeyin("host keyins")]
        public static void ListKeyins(string unparsed)
        {
            foreach (var keyin in Session.Keyins) Session.Out.WriteLine(keyin);
        }

        [HostKeyin("host elements")]
        public static void ListElements(string unparsed)
        {
            foreach (var element in Session.ActiveModel.Elements) Session.Out.WriteLine(element);
        }
    }
}
