// Joins 020_MicroStation2022 (the plant utilities library) to the host. OpenPlant's commands and windows (not in the
// repository) call its entries on the plant schema (loaded with "host plantschema FILE", e.g. the
// OpenPlant_3D.PlantUtilities.ecschema.xml beside the program) and on the plant instances of the DGN:
//   host plant write CLASS [PROP=VALUE ...] [PORT=x,y,z[/dx,dy,dz] ... [PORT.PROP=VALUE ...]]
//        writes a new instance to the DGN (DgnUtilities), with a PORT for each PORT= (sequence 1.., location, direction,
//        related by PIPING_COMPONENT_HAS_PORT)
//   host plant list CLASS             the DGN's instances of the class and its subclasses (GetAllInstancesFromDgn)
//   host plant connectivity           the connectivity check (ConnectivityChecker.Execute) of the DGN's piping components
//   host plant joint NAME1 NAME2      validates the joint of the first ports of two components (JointValidation, as
//                                     014's placement does: a mismatch of OPM_ATTRIBUTESTOCHECK opens its dialog)
//   host plant expression ATTRIBUTE.PROPERTY CLASS [PROP=VALUE ...]   fills a new instance's properties from the
//                                     expressions that attribute holds (ECExpressionEvaluator)
//   host plant listview CLASS [TEXT]  the list window of the DGN's instances (EnhancedECListView2), filtered by TEXT
//   host plant toolbar CLASS zoom|isolate|highlight|select ...   the component view tool bar on those instances
//   host plant rss                    opens the RSS feed window (OpenPlantRSSFeed; config OPM_RSS_FEED names the feed)
//   host plant pane ID                the element's properties as the pane shows them once the application created
//                                     its property enabler (PlantPropertyManager): its filter hides or locks them
//   host plant hook                   registers the instance change hook on the DGN connection; then prints what it hears
//   host plant settings | host plant specgroup CLASS KEY   the settings folder, a spec group of the project
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Plant.Utilities;
using BrightIdeasSoftware;
using HostStandIn;

namespace Host.Joins
{
    public static class PlantUtilitiesJoin
    {
        static string[] Words(string unparsed) => unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        static DgnUtilities Dgn => DgnUtilities.GetInstance();

        /// <summary>OpenPlant's application: when the host opens another design file, its file-open handler drops 020's
        /// connection to the old one (SetDGNConnection), so that the next use opens one on the file that is open.</summary>
        class OpenPlantAddIn : Bentley.MicroStation.AddIn
        {
            /// <summary>
            /// MicroStation constructs an AddIn with the descriptor of the application it loaded;
            /// this one is given zero.
            /// </summary>
            OpenPlantAddIn() : base(IntPtr.Zero) { }

            public override int Run(string[] commandLine)
            {
                NewDesignFileEvent += (sender, e) => { if (e.WhenCode == NewDesignFileEventArgs.When.Before) Dgn.SetDGNConnection(null); };
                return 0;
            }
        }

        /// <summary>The DGN connection, its file holding the plant schema (the application imports it into each DGN).</summary>
        internal static Bentley.ECSystem.Repository.RepositoryConnection Connection
        {
            get
            {
                var connection = Dgn.GetDGNConnection();
                var provider = Bentley.DGNECPlugin.DgnECPersistenceProvider.GetInstance();
                if (SchemaUtilities.PlantSchema != null && !provider.GetLocalSchemaNames(connection).Contains(SchemaUtilities.PlantSchema.FullName))
                    provider.ImportSchema(connection, SchemaUtilities.PlantSchema, Bentley.Collections.ExtendedParameters.Create());
                return connection;
            }
        }

        internal static void Set(IECInstance instance, System.Collections.Generic.IEnumerable<string> pairs)
        {
            foreach (var pair in pairs.Where(w => w.Contains('=')))
                instance[pair.Substring(0, pair.IndexOf('='))].StringValue = pair.Substring(pair.IndexOf('=') + 1);
        }

        static string Text(IECInstance instance) =>
            instance.ClassDefinition.Name + " " + SchemaUtilities.GetDisplayNameForECInstance(instance, true);

        static void Print(IECInstance instance) =>
            Session.Out.WriteLine(Text(instance) + " (" + instance.InstanceId + "): " + string.Join(", ",
                instance.Where(v => v != null && v.IsPrimitive && !v.IsNull).Select(v => v.AccessString + "=" + v.StringValue)));

        static IECClass Class(string name)
        {
            var ecClass = SchemaUtilities.PlantSchema?.GetClass(name ?? "");
            if (ecClass == null) Session.Out.WriteLine("no plant class " + name);
            return ecClass;
        }

        static ECInstanceList Instances(string className) => Dgn.GetInstancesFromDgn(Class(className), Connection, true);

        /// <summary>The component's first port.</summary>
        static IECInstance Port(IECInstance component) =>
            Dgn.GetRelatedInstances(component, (IECRelationshipClass)Class("PIPING_COMPONENT_HAS_PORT"), Class("PORT"), Connection).Cast<IECInstance>()
                .OrderBy(p => p["PORT_SEQUENCE_NUMBER"].IntValue).FirstOrDefault();

        [HostKeyin("host plant write")]
        public static void Write(string unparsed)
        {
            var words = Words(unparsed);
            var ecClass = Class(words.FirstOrDefault());
            if (ecClass == null) return;
            var instance = ecClass.CreateInstance();
            Set(instance, words.Skip(1).Where(w => !w.StartsWith("PORT")));
            var written = new ArrayList { instance };
            var ports = words.Where(w => w.StartsWith("PORT=")).ToArray();
            for (int i = 0; i < ports.Length; i++)
            {
                var port = SchemaUtilities.PlantSchema.GetClass("PORT").CreateInstance();
                port["PORT_SEQUENCE_NUMBER"].IntValue = i + 1;
                var point = ports[i].Substring(5).Split('/');
                Set(port, point[0].Split(',').Select((v, n) => "LOCATION_" + "XYZ"[n] + "=" + v));
                if (point.Length > 1) Set(port, point[1].Split(',').Select((v, n) => "DIRECTION_" + "XYZ"[n] + "=" + v));
                Set(port, words.Where(w => w.StartsWith("PORT.")).Select(w => w.Substring(5)));
                var hasPort = (IECRelationshipInstance)SchemaUtilities.PlantSchema.GetClass("PIPING_COMPONENT_HAS_PORT").CreateInstance();
                hasPort.Source = instance;
                hasPort.Target = port;
                written.Add(port);
                written.Add(hasPort);
            }
            Dgn.WriteECInstancesToDgn(written, Connection);
            Print(instance);
        }

        [HostKeyin("host plant list")]
        public static void List(string unparsed)
        {
            if (Class(unparsed.Trim()) == null) return;
            _ = Connection;   // the plant schema in the file before the list asks, as the other joins have it
            foreach (IECInstance instance in Dgn.GetAllInstancesFromDgn(unparsed.Trim(), true))
                Print(instance);
        }

        [HostKeyin("host plant connectivity")]
        public static void Connectivity(string unparsed)
        {
            var components = Instances("PIPING_COMPONENT");
            if (components == null) return;
            var hasPorts = Dgn.GetRelationshipInstances("PIPING_COMPONENT", "PORT", "PIPING_COMPONENT_HAS_PORT", Connection);
            var hasJoints = Dgn.GetRelationshipInstances("PORT", "JOINT", "PORT_HAS_JOINT", Connection);
            var checker = new ConnectivityChecker(components, hasPorts, hasJoints, new ECInstanceList());
            bool foundErrors = false;
            var report = checker.Execute(true, ref foundErrors);
            Session.Out.WriteLine($"{components.Count} components, {checker.PortDataList.Count} ports: " + (foundErrors ? "errors found" : "no errors"));
            foreach (ConnectivityReportEntry entry in report)
                Session.Out.WriteLine(entry.ErrorCode + ": " + entry.Port1?.GetDescription() + (entry.Port2 == null ? "" : " / " + entry.Port2.GetDescription()));
        }

        [HostKeyin("host plant joint")]
        public static void Joint(string unparsed)
        {
            var names = Words(unparsed);
            var components = Instances("PIPING_COMPONENT");
            if (components == null || names.Length < 2) { Session.Out.WriteLine("host plant joint NAME1 NAME2"); return; }
            var found = names.Take(2).Select(n => components.Cast<IECInstance>().FirstOrDefault(c => SchemaUtilities.GetDisplayNameForECInstance(c, true) == n)).ToArray();
            if (found.Contains(null)) { Session.Out.WriteLine("no component " + names[Array.IndexOf(found, null)]); return; }
            bool valid = JointValidation.ValidateComponents(found[0], Port(found[0]), found[1], Port(found[1]), JointValidation.WarningDialogOptions.ShowOnAttributeMismatch, false, true);
            Session.Out.WriteLine(valid ? "valid joint" : "not valid: " + JointValidation.JointValidationError);
        }

        [HostKeyin("host plant expression")]
        public static void Expression(string unparsed)
        {
            var words = Words(unparsed);
            var ecClass = words.Length < 2 || !words[0].Contains('.') ? null : Class(words[1]);
            if (ecClass == null) { Session.Out.WriteLine("host plant expression ATTRIBUTE.PROPERTY CLASS [PROP=VALUE ...]"); return; }
            var instance = ecClass.CreateInstance();
            Set(instance, words.Skip(2));
            var attribute = words[0].Split('.');
            new ECExpressionEvaluator(attribute[0], attribute[1]).Evaluate(ecClass, instance);
            Print(instance);
        }

        [HostKeyin("host plant listview")]
        public static void ListView(string unparsed)
        {
            var words = Words(unparsed);
            var instances = Instances(words.FirstOrDefault());
            if (instances == null) return;
            using (var view = new EnhancedECListView2(Class(words[0])))
            {
                view.LoadECInstances(new ArrayList(instances));
                if (words.Length > 1) view.FilterObjects(words[1]);
                var columns = view.Columns.Cast<OLVColumn>().ToList();
                Session.Out.WriteLine(string.Join(" | ", columns.Select(c => c.Text)));
                foreach (ListViewItem item in view.Items)
                    Session.Out.WriteLine(string.Join(" | ", columns.Select(c => c.GetStringValue(((OLVListItem)item).RowObject))));
            }
        }

        [HostKeyin("host plant toolbar")]
        public static void Toolbar(string unparsed)
        {
            var words = Words(unparsed);
            var instances = Instances(words.FirstOrDefault());
            if (instances == null) return;
            using (var toolbar = new ComponentViewToolbar())
            {
                toolbar.AddComponentsToFeaturedView(instances);
                foreach (var button in words.Skip(1).Select(w => w.ToLowerInvariant()))
                {
                    if (button == "zoom") toolbar.Zoom = true;
                    else if (button == "isolate") toolbar.Isolate = true;
                    else if (button == "highlight") toolbar.HighLight = true;
                    else if (button == "select")
                    {
                        toolbar.ShowSelect = true;
                        toolbar.Controls.OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>().Single(b => b.Text == "Select").PerformClick();
                    }
                    else Session.Out.WriteLine("no button " + button);
                }
                Session.Out.WriteLine($"{instances.Count} components; selected: " + string.Join(", ", Session.SelectionSet.Select(e => e.Id)));
            }
        }

        [HostKeyin("host plant rss")]
        public static void Rss(string unparsed)
        {
            var page = WorkspaceUtilities.GetSettingFolder() + "rss.html";
            var before = System.IO.File.Exists(page) ? System.IO.File.GetLastWriteTimeUtc(page) : DateTime.MinValue;
            new OpenPlantRSSFeed().Show();
            if (System.IO.File.Exists(page) && System.IO.File.GetLastWriteTimeUtc(page) > before)
                Session.Out.WriteLine(page + ":\n" + System.IO.File.ReadAllText(page));
        }

        static PlantPropertyManager enabler;

        [HostKeyin("host plant pane")]
        public static void Pane(string unparsed)
        {
            var record = long.TryParse(unparsed.Trim(), out var id) ? Session.ActiveModel.Find(id) : null;
            if (record == null) { Session.Out.WriteLine("no element " + unparsed.Trim()); return; }
            if (enabler == null)
                Bentley.Properties.PropertyManager.Instance.AddElementPropertyEnabler(enabler = new PlantPropertyManager());
            var instances = Bentley.Properties.PropertyManager.Instance.GetElementProperties(
                Bentley.Internal.MicroStation.Elements.Element.FromRecord(record), ECPropertyPane.PropertyCategory.All, true);
            var set = new ECInstanceListSet { instances };
            foreach (IECInstance instance in instances)
                foreach (IECPropertyValue value in instance)
                {
                    var shown = Bentley.Properties.PropertyManager.Instance.PropertyFilters.FilterProperty("ElementPropertyPane", "ListView", instance.Enabler?.Name, null, "", value, set);
                    if (shown != PresentationFilterReturnValue.HiddenProperty)
                        Session.Out.WriteLine($"{instance.ClassDefinition.Name}.{value.AccessString} = {ElementPropertyPane.DisplayText(value)}"
                            + (shown == PresentationFilterReturnValue.ReadOnlyProperty ? " (read-only)" : ""));
                }
        }

        /// <summary>Prints what the hook traces.</summary>
        class Heard : TraceListener
        {
            public override void Write(string message) => Session.Out.Write(message);
            public override void WriteLine(string message) => Session.Out.WriteLine(message);
        }

        static InstanceChangeEventHook hook;

        [HostKeyin("host plant hook")]
        public static void Hook(string unparsed)
        {
            if (hook != null) { Session.Out.WriteLine("hook already registered"); return; }
            Trace.Listeners.Add(new Heard());
            hook = new InstanceChangeEventHook(Connection);
            Session.Out.WriteLine("hook registered on " + hook.DGNConnection.DisplayLabel);
        }

        [HostKeyin("host plant settings")]
        public static void Settings(string unparsed) => Session.Out.WriteLine(WorkspaceUtilities.GetSettingFolder());

        [HostKeyin("host plant specgroup")]
        public static void SpecGroup(string unparsed)
        {
            var words = Words(unparsed).Concat(new[] { "", "" }).ToArray();
            Session.Out.WriteLine(string.Join(", ", WorkspaceUtilities.GetSpecGroup(words[0], words[1]).Cast<string>()));
        }
    }
}
