// Joins 004_UtilitiesDev (ECUISupport) to the host: MicroStation's EC browser, which shows EC repositories and hands its
// tool bars, commands and events to the extensions the plug-ins register. The host's Design Explorer provider of the
// active model (its element nodes carry Element domain objects) is added to 004's TreeProviderManager; the stand-in
// browser opens the Design Explorer adapter connection on it and shows it through the adapter's DEATreeDefinition; an
// element's item is the adapter's navigation node; the provider gives an element node's properties (its type as class:
// Id, Level, Color and the element's own properties).
//   host ecbrowser toolbars          the tool bars every IECToolBarProvider gives the browser
//   host ecbrowser select ID ...     selects those elements' nodes in the Design Explorer tree (the adapter raises the
//                                    browser's KeyMultiSelectedEvent)
//   host ecbrowser command CMD [KEY=VALUE ...]
//                                    clicks a command with the arguments of its tool bar item, for a command of no tool
//                                    bar those of the selected items; KEY=VALUE added (e.g. DO_ZOOM=true); prints the
//                                    display settings file if the command wrote it
//   host ecbrowser view ID           the view (content groups) the view providers lay out for that element's item
//   host ecbrowser contents ID ...   the content the content providers give for that view (the items selected together)
//   host ecbrowser commands ID ...   the browser's own commands for the items of those elements (Delete, ...)
//   host ecbrowser details           asks for the details pane (ShowECBDetailsEvent)
//   host ecbrowser help TAG          F1 in the browser (HelpRequestedEvent)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Bentley.Collections;
using Bentley.DesignExplorer;
using Bentley.EC.AbstractUI;
using Bentley.EC.Controls;
using Bentley.EC.Presentation.Navigation;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;
using Bentley.Internal.MicroStation.Elements;
using HostStandIn;

namespace Host.Joins
{
    public class ModelElementTreeProvider : AbstractTreeProvider, IChildHandler, IDomainObjectHandler, IPropertyGenerator
    {
        public override object Application => null;
        public override string Name => "Model";
        public override NavigatorNode CreateRoot() => new NavigatorNode(this, null, Session.ActiveModel.Name, Session.ActiveModel);
        public bool CanHaveChildren(NavigatorNode nodeIn) => nodeIn.Tag is ModelRecord;
        public List<NavigatorNode> GetChildren(NavigatorNode nodeIn, ChildrenType typeIn) =>
            Session.ActiveModel.Elements.Select(e => new NavigatorNode(this, nodeIn, e.Id.ToString(), e)).ToList();
        public object GetDomainObject(NavigatorNode nodeIn) => nodeIn.Tag is ElementRecord e ? Element.FromRecord(e) : null;
        public bool PassesThruChildrenProperties(NavigatorNode nodeIn) => nodeIn.Tag is ModelRecord;

        public ECInstanceList GetPropertyList(NavigatorNode nodeIn)
        {
            if (!(nodeIn.Tag is ElementRecord e)) return null;
            var values = new Dictionary<string, string> { { "Id", e.Id.ToString() }, { "Level", e.Level }, { "Color", e.Color.ToString() } };
            foreach (var p in e.Properties) values[p.Key] = p.Value;
            var ecClass = new ECClass(e.Type);
            foreach (var name in values.Keys) ecClass.Add(new ECProperty(name, Bentley.ECObjects.ECObjects.StringType));
            var instance = ecClass.CreateInstance();
            foreach (var value in values) instance[value.Key].StringValue = value.Value;
            return new ECInstanceList { instance };
        }
    }

    /// <summary>The browser's tree: the items selected in it.</summary>
    public class ECBrowserTreeSelection : IAUISelectionControl
    {
        readonly List<AUIDisplayItem> selected;
        public ECBrowserTreeSelection(List<AUIDisplayItem> selected) { this.selected = selected; }
        public void SelectIECInstances(IEnumerable<Bentley.ECObjects.Instance.IECInstance> instances) => selected.RemoveAll(i => !instances.Contains(i.IECInstance));
        public IEnumerable<AUIDisplayItem> SelectedDisplayItems => selected;
        public int SelectedDisplayItemsCount => selected.Count;
    }

    public static class ECBrowserJoin
    {
        const string AdapterPluginId = "Bentley.ECUISupport.DEAProvider";
        const string AdapterTypeSystem = "Bentley.ECUISupport.DesignExplorerNavigationAdapter";
        static readonly ECSession session = SessionManager.CreateSession();
        static readonly ModelElementTreeProvider provider = new ModelElementTreeProvider();
        static RepositoryConnection connection;
        /// <summary>The browser's tree of the adapter connection (it listens to the navigator tree's selection).</summary>
        static Bentley.ECUISupport.DesignExplorerAdapter.DEATreeDefinition tree;

        static T[] Extensions<T>() => (T[])ExtensionDirectory.GetSharedImplementationsOf(typeof(T));

        static RepositoryConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    Bentley.ECUISupport.DesignExplorerAdapter.TreeProviderManager.GetInstance().AddProvider(provider);
                    connection = RepositoryConnectionServiceFactory.GetService().Open(session, AdapterPluginId, "ActiveModel", null, ExtendedParameters.Create("ActiveModel", provider));
                    tree = new Bentley.ECUISupport.DesignExplorerAdapter.DEATreeDefinition(provider.Name, connection, new Panel(), provider.NavigatorTree, ExtendedParameters.Create());
                }
                return connection;
            }
        }

        static List<AUIDisplayItem> Items(string unparsed) =>
            unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(id =>
            {
                var element = Session.ActiveModel.Find(long.Parse(id)) ?? throw new ArgumentException("no element " + id);
                var item = new NavNode(AdapterTypeSystem, "", "", id) { Label = element.Type + " " + id };
                item.ExtendedDataValueSetter["NavigatorNode"] = new NavigatorNode(provider, null, id, element);
                return (AUIDisplayItem)item;
            }).ToList();

        static IExtendedParameters BrowserParameters()
        {
            var parameters = ExtendedParameters.Create(ECBrowser.ECBrowserId, true);
            NamedValueAccessor<RepositoryConnectionFilter, RepositoryConnectionFilter>.SetIn(parameters, new RepositoryConnectionFilter(Connection));
            NamedValueAccessor<RepositoryConnection, RepositoryConnection>.SetIn(parameters, Connection);
            return parameters;
        }

        static List<AUICommandItemList> ToolBars() =>
            Extensions<IECToolBarProvider>().Select(p => p.GetToolBars(session, BrowserParameters())).Where(b => b != null).SelectMany(b => b).Where(b => b != null).ToList();

        static void PrintForms()
        {
            foreach (Form form in Application.OpenForms)
                if (form.Visible) Session.Out.WriteLine("form shown: " + form.Text);
        }

        [HostKeyin("host ecbrowser toolbars")]
        public static void ShowToolBars(string unparsed)
        {
            var toolBars = ToolBars();
            if (toolBars.Count == 0) Session.Out.WriteLine("no tool bars");
            foreach (var toolBar in toolBars)
                Session.Out.WriteLine(toolBar.Name + ": " + string.Join(", ", toolBar.Select(i => $"{i.CommandId} '{i.Label}'" + (i.Checked ? " [on]" : "") + (i.Enabled ? "" : " (disabled)"))));
        }

        [HostKeyin("host ecbrowser select")]
        public static void Select(string unparsed)
        {
            var ids = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (Connection == null) { Session.Out.WriteLine("no Design Explorer adapter connection"); return; }
            var navigatorTree = provider.NavigatorTree;
            navigatorTree.Reload();
            navigatorTree.Root.FillChildren();
            navigatorTree.AddToSelection(navigatorTree.Root.Children.Where(n => ids.Contains(n.Name)).ToList());
            Session.Out.WriteLine("selected: " + string.Join(", ", navigatorTree.GetSelectedNavigatorNodes().Select(n => n.Name)));
        }

        [HostKeyin("host ecbrowser command")]
        public static void Command(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var id = words.FirstOrDefault() ?? "";
            var items = ToolBars().SelectMany(b => b).ToList();
            var args = items.FirstOrDefault(i => i.CommandId == id)?.CommandArgs;
            if (args == null || words.Length > 1)
            {
                var selected = items.Select(i => i.CommandArgs).FirstOrDefault(a => a.ContainsKey("displayItem"));
                args = selected == null ? ExtendedParameters.Create() : ExtendedParameters.Create("displayItem", selected["displayItem"]);
                foreach (var word in words.Skip(1).Select(w => w.Split('=')))
                    args[word[0]] = word.Length > 1 ? word[1] : "true";
            }
            var settings = Bentley.ECUISupport.DisplaySettingsManager.GetSettingsFile();
            var written = System.IO.File.GetLastWriteTimeUtc(settings);
            var handled = Extensions<IAUICommandExecutorExtension>().Any(e => e.ExecuteCommand(Connection, id, args));
            if (System.IO.File.GetLastWriteTimeUtc(settings) != written)
                Session.Out.WriteLine($"file written: {settings}\n" + System.IO.File.ReadAllText(settings));
            Session.Out.WriteLine($"command {id}: " + (handled ? "handled" : "not handled"));
            PrintForms();
        }

        [HostKeyin("host ecbrowser commands")]
        public static void Commands(string unparsed)
        {
            var items = Items(unparsed);
            foreach (var manager in Extensions<ECBrowserCommandManagerExtension>())
                Session.Out.WriteLine("commands: " + string.Join(", ", manager.GetCommandItems(session, new ECBrowserTreeSelection(items), BrowserParameters())?.Select(i => i.CommandId) ?? new string[0]));
        }

        [HostKeyin("host ecbrowser view")]
        public static void View(string unparsed)
        {
            foreach (var viewProvider in Extensions<Bentley.EC.Plugin.ViewProvider>())
            {
                var view = new Bentley.EC.Presentation.View.ECView();
                viewProvider.GetView(Connection, view, (NavNode)Items(unparsed).Single(), null, ExtendedParameters.Create());
                foreach (var group in view.ContentGroups ?? new List<Bentley.EC.Presentation.View.ContentGroup>())
                    Session.Out.WriteLine($"{viewProvider.GetType().Name}: {group.Name} ({group.DisplayType})");
            }
        }

        [HostKeyin("host ecbrowser contents")]
        public static void Contents(string unparsed)
        {
            var items = Items(unparsed);
            var parameters = items.Count > 1 ? ExtendedParameters.Create("MultiSelectionSelectedItems", items) : ExtendedParameters.Create();
            foreach (var viewProvider in Extensions<Bentley.EC.Plugin.ViewProvider>())
            {
                var view = new Bentley.EC.Presentation.View.ECView();
                viewProvider.GetView(Connection, view, (NavNode)items[0], null, parameters);
                foreach (var group in view.ContentGroups ?? new List<Bentley.EC.Presentation.View.ContentGroup>())
                    foreach (var contentProvider in Extensions<Bentley.EC.Plugin.ContentProvider>())
                    {
                        var containers = new List<Bentley.EC.Presentation.Content.ContentProviderPageableContainer>();
                        var count = contentProvider.GetContents(Connection, containers, group, (NavNode)items[0], 5, parameters);
                        Session.Out.WriteLine($"{viewProvider.GetType().Name} > {contentProvider.GetType().Name}: {group.Name} ({group.DisplayType}), {count} items");
                        foreach (var content in containers.SelectMany(c => c))
                            foreach (var instance in content as ECInstanceList ?? new ECInstanceList { (IECInstance)content })
                                Session.Out.WriteLine($"  {instance.ClassDefinition.Name}: " + string.Join(", ", instance.Select(v => v.AccessString + "=" + v.StringValue)));
                    }
            }
        }

        [HostKeyin("host ecbrowser details")]
        public static void Details(string unparsed)
        {
            new ShowECBDetailsEvent(true).Trigger(false, 0);
            PrintForms();
        }

        [HostKeyin("host ecbrowser help")]
        public static void Help(string unparsed)
        {
            using (var control = new Control())
                Session.Out.WriteLine("help handled: " + (0 != new HelpRequestedEvent(control, unparsed.Trim()).Trigger(false, 0)));
        }
    }
}
