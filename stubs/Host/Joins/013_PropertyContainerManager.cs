// Joins 013_PropertyContainerManager to the host: an application (e.g. a tool's settings) holds one
// PropertyContainerManager and hands it a property container, a catalog identifier, a view and its tool states; every
// event the manager and its container raise is printed.
//   host pcm container SCHEMA-FILE CLASS   an ECPropertyContainer of that class of the schema (its instance made lazily)
//   host pcm set PROP VALUE                sets a value of the container's instance; the manager forwards the change
//   host pcm instance [PROP=VALUE ...]     hands the container an instance of its class with these values (as 014's
//                                          BMECPropertyContainer hands its object's); the container raises ECInstanceChanged
//   host pcm catalog NAME                  a PropertyCatalogIdentifier named NAME
//   host pcm view                          hands the manager a view and tool states, shows and closes it
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.ApplicationFramework;
using Bentley.ApplicationFramework.Interfaces;
using Bentley.ECObjects.Schema;
using HostStandIn;

namespace Host.Joins
{
    public static class PropertyContainerManagerJoin
    {
        static PropertyContainerManager manager;
        static ECPropertyContainer container;

        static PropertyContainerManager Manager
        {
            get
            {
                if (manager != null) return manager;
                manager = new PropertyContainerManager();
                manager.PropertyContainerValueChanged += (s, e) => Session.Out.WriteLine($"manager: value changed {e.PropertyValue.AccessString} = {e.PropertyValue.StringValue}");
                manager.CatalogInstanceNameChanged += (s, e) => Session.Out.WriteLine("manager: catalog instance name changed to " + e.CatalogInstanceName);
                manager.PropertyContainerChanged += (s, e) => Session.Out.WriteLine("manager: property container changed");
                manager.PropertyContainerViewChanged += (s, e) => Session.Out.WriteLine("manager: view changed");
                return manager;
            }
        }

        [HostKeyin("host pcm container")]
        public static void Container(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var schema = DgnECPluginJoin.ReadSchema(words[0]);
            var made = new ECPropertyContainer(words[1]);
            made.ECSchemaChanged += (s, e) => Session.Out.WriteLine($"container: {e.GetType().Name} ({((ECPropertyContainer)s).ECSchema.FullName})");
            made.ECInstanceChanged += (s, e) => Session.Out.WriteLine($"container: {e.GetType().Name}");
            made.ECSchema = schema;
            container?.Dispose();   // the application is done with the container it replaces
            container = made;
            Manager.PropertyContainer = made;
            var located = Bentley.ECObjects.ECObjects.LocateSchema(schema.Name, schema.VersionMajor, schema.VersionMinor, SchemaMatchType.Exact, null, null);
            Session.Out.WriteLine($"schema {schema.FullName} located through the container: {located == schema}");
            Session.Out.WriteLine($"instance of {made.Instance.ClassDefinition.Name} made");
        }

        [HostKeyin("host pcm set")]
        public static void Set(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (container == null) { Session.Out.WriteLine("no property container: host pcm container SCHEMA-FILE CLASS"); return; }
            if (container.Instance[words[0]] == null) { Session.Out.WriteLine($"no property {words[0]} in {container.ClassName}"); return; }
            container.Instance[words[0]].StringValue = words.Length > 1 ? words[1] : "";
        }

        [HostKeyin("host pcm instance")]
        public static void Instance(string unparsed)
        {
            if (container == null) { Session.Out.WriteLine("no property container: host pcm container SCHEMA-FILE CLASS"); return; }
            var instance = container.ECSchema[container.ClassName].CreateInstance();
            var pairs = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Split(new[] { '=' }, 2)).ToList();
            foreach (var pair in pairs)
                if (instance[pair[0]] == null) { Session.Out.WriteLine($"no property {pair[0]} in {container.ClassName}"); return; }
                else instance[pair[0]].StringValue = pair.Length > 1 ? pair[1] : "";
            container.Instance = instance;
            Session.Out.WriteLine("container's instance: " + string.Join(", ", pairs.Select(p => p[0] + " = " + container.Instance[p[0]].StringValue)));
        }

        [HostKeyin("host pcm catalog")]
        public static void Catalog(string unparsed)
        {
            var identifier = Manager.CatalogIdentifier as PropertyCatalogIdentifier ?? new PropertyCatalogIdentifier();
            Manager.CatalogIdentifier = identifier;
            identifier.CatalogName = unparsed.Trim();
        }

        /// <summary>The host's tool settings pane, showing a property container and tool states.</summary>
        class HostView : IPropertyContainerView
        {
            IPropertyContainer shown;
            IToolStateInstanceContainer states;
            public IPropertyContainer PropertyContainer { get => shown; set { shown = value; Session.Out.WriteLine("view: shows container " + (value as ECPropertyContainer)?.ClassName); } }
            public IToolStateInstanceContainer ToolStateInstanceContainer { get => states; set { states = value; Session.Out.WriteLine("view: shows tool states"); } }
            public void Show() => Session.Out.WriteLine("view: shown");
            public void Close()
            {
                if (!Environment.HasShutdownStarted) Session.Out.WriteLine("view: closed");   // the manager's finalizer closes it too, after the console is gone
            }
        }

        class ToolStates : IToolStateInstanceContainer
        {
            readonly Dictionary<string, IToolStateInstance> states = new Dictionary<string, IToolStateInstance>();
            public IToolStateInstance this[string name] => states.TryGetValue(name, out var state) ? state : null;
            public void Add(string name, IToolStateInstance toolStateInstance) => states[name] = toolStateInstance;
            public void Remove(string name) => states.Remove(name);
        }

        [HostKeyin("host pcm view")]
        public static void View(string unparsed)
        {
            Manager.ToolStateInstanceContainer = new ToolStates();
            Manager.PropertyContainerView = new HostView();
            Manager.ShowView();
            Manager.CloseView();
        }
    }
}
