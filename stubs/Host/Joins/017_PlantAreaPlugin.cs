// Joins 017_PlantAreaPlugin to the host. The Plant Area Browser is an EC tree window: the host creates its providers on
// load ([ECExtension]); the window asks the tree supplier for its tree, the navigation provider for the nodes, the view
// and content providers for the selected node's property pane, the context menu for commands; adding a volume ends in
// a locate, where the user picks an element. These key-ins do what the window and the user do:
//   host plantschema [FILE]       the plant schema that 014's BMECInstanceManager hands to SchemaUtilities, from a file
//                                 (default OpenPlant_3D.PlantAreas.ecschema.xml beside the program); imported into the
//                                 active DGN on first use, as the application does
//   host plantarea tree           the supplier's default tree and its nodes
//   host plantarea select LABEL   selects the node: its view and property-pane content
//   host plantarea menu           the context menu of the selected node (of the tree when none) and the tool bar
//   host plantarea command ID     runs a command of the menu (ADD_ROOT_OBJECT, ADD_CHILD_OBJECT;CLASS open the instance
//                                 dialog, then a locate; DELETE_OBJECT asks before deleting the volume and its children);
//                                 the window shows the tree again when the browser asks it to refresh (TreeRefreshEvent)
//   host plantarea file           the browser's check of the plant-area file (CheckIfPlantAreaFileLoaded) on the active file
//   host locate ELEMENT-ID        the user picks that element of the active model for the current locate command
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Bentley.Collections;
using Bentley.EC.AbstractUI;
using Bentley.EC.Presentation.Content;
using Bentley.EC.Presentation.Navigation;
using Bentley.EC.Presentation.View;
using Bentley.ECObjects.Instance;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;
using Bentley.Interop.MicroStationDGN;
using Bentley.Plant.PlantAreaBrowser;
using Bentley.Plant.Utilities;
using HostStandIn;

namespace Host.Joins
{
    public static class PlantAreaJoin
    {
        static readonly ECSession ecSession = new ECSession();
        static object menu;

        // The browser window: shows the tree again when the EC framework asks the trees to refresh.
        class RefreshHook : IEventHookHandler
        {
            public string[] ApplicationTypes => new[] { TreeRefreshEvent.ApplicationName };

            public bool EventCallback(string application, int hookCode, object args, ref int returnCode)
            {
                if (!(args is TreeRefreshEvent)) return false;
                Session.Out.WriteLine("tree refreshed:");
                PrintNodes();
                return true;
            }
        }

        static PlantAreaJoin() => EventHookManager.RegisterEventHook(new RefreshHook());

        static T Provider<T>() where T : new() => Session.Loaded.OfType<T>().FirstOrDefault() ?? new T();

        /// <summary>The DGN connection, its file holding the plant schema (the application imports it into each DGN).</summary>
        static RepositoryConnection Connection
        {
            get
            {
                var connection = DgnUtilities.GetInstance().GetDGNConnection();
                var provider = Bentley.DGNECPlugin.DgnECPersistenceProvider.GetInstance();
                if (!provider.GetLocalSchemaNames(connection).Contains(SchemaUtilities.PlantSchema.FullName))
                    provider.ImportSchema(connection, SchemaUtilities.PlantSchema, ExtendedParameters.Create());
                return connection;
            }
        }

        /// <summary>The browser's context menu and tool bar (internal to 017; the EC browser creates it as an extension).</summary>
        static object Menu => menu ?? (menu = Activator.CreateInstance(typeof(PlantAreaUtilities).Assembly.GetType("Bentley.Plant.PlantAreaBrowser.ContextMenu"), true));

        [HostKeyin("host plantschema")]
        public static void LoadSchema(string unparsed)
        {
            var path = unparsed.Trim().Length > 0 ? unparsed.Trim() : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OpenPlant_3D.PlantAreas.ecschema.xml");
            SchemaUtilities.Initialize(DgnECPluginJoin.ReadSchema(path));
            Session.Out.WriteLine($"plant schema {SchemaUtilities.PlantSchema.FullName}: {SchemaUtilities.PlantSchema.GetClasses().Length} classes");
        }

        static IEnumerable<(NavNode node, int depth)> Nodes()
        {
            var navigation = Provider<PlantAreaNavigationProvider>();
            IEnumerable<(NavNode, int)> Below(NavNode node, int depth)
            {
                yield return (node, depth);
                if (!node.HasChildren) yield break;
                foreach (var child in navigation.GetChildren(Connection, node, -1, ExtendedParameters.Create()) ?? Enumerable.Empty<NavNode>())
                    foreach (var below in Below(child, depth + 1)) yield return below;
            }
            return navigation.GetRootNodes(Connection, ExtendedParameters.Create()).SelectMany(root => Below(root, 0));
        }

        [HostKeyin("host plantarea tree")]
        public static void Tree(string unparsed)
        {
            var tree = new PlantAreaTypeSupplier().GetDefaultTrees(ecSession).FirstOrDefault();
            Session.Out.WriteLine("tree: " + tree?.TreeName);
            PrintNodes();
        }

        static void PrintNodes()
        {
            foreach (var (node, depth) in Nodes())
                Session.Out.WriteLine(new string(' ', 2 * depth) + node.Label + " (" + node.IECInstance.ClassDefinition.Name + ", " + node.CollapsedImageID + ")");
        }

        [HostKeyin("host plantarea select")]
        public static void Select(string unparsed)
        {
            var node = Nodes().Select(n => n.node).FirstOrDefault(n => n.Label == unparsed.Trim());
            if (node == null) { Session.Out.WriteLine("no node " + unparsed.Trim()); return; }
            var view = new ECView();
            Provider<PlantAreaViewProvider>().GetView(Connection, view, node, null, ExtendedParameters.Create());
            foreach (var group in view.ContentGroups)
            {
                var containers = new List<ContentProviderPageableContainer>();
                Provider<PlantAreaContentProvider>().GetContents(Connection, containers, group, node, 10, ExtendedParameters.Create());
                foreach (IECInstance instance in containers.SelectMany(c => c))
                {
                    Session.Out.WriteLine(group.DisplayType + ": " + instance.ClassDefinition.DisplayLabel + " " + instance.InstanceId);
                    foreach (IECPropertyValue value in instance)
                        Session.Out.WriteLine("  " + value.AccessString + " = " + (value.IsNull ? "" : value.StringValue));
                }
            }
        }

        static void Print(AUICommandItemList list)
        {
            foreach (var item in list ?? new AUICommandItemList("", ""))
                Session.Out.WriteLine(item.CommandId == "" ? "  ----" : $"  {item.CommandId}: {item.Label}{(item.Enabled ? "" : " (disabled)")}" +
                    (item.ImageId != null && item.CommandArgs.TryGetValue(item.ImageId, out var image) && image is Bitmap icon ? $" [icon {icon.Width}x{icon.Height}]" : ""));
        }

        [HostKeyin("host plantarea menu")]
        public static void ShowMenu(string unparsed)
        {
            Session.Out.WriteLine("context menu:");
            Print(((IAUICommandManagerExtension)Menu).GetCommandItems(ecSession, PlantAreaContentProvider.CurrentSelectedNode, ExtendedParameters.Create()));
            foreach (var toolBar in ((IECToolBarProvider)Menu).GetToolBars(ecSession, ExtendedParameters.Create()))
            {
                Session.Out.WriteLine("tool bar " + toolBar.Description + ":");
                Print(toolBar);
            }
        }

        [HostKeyin("host plantarea command")]
        public static void Command(string unparsed) =>
            Session.Out.WriteLine(((IAUICommandExecutorExtension)Menu).ExecuteCommand(Connection, unparsed.Trim(), ExtendedParameters.Create()) ? "done" : "failed");

        [HostKeyin("host plantarea file")]
        public static void PlantAreaFile(string unparsed)
        {
            var loaded = new PlantAreaUtilities().CheckIfPlantAreaFileLoaded();
            Session.Out.WriteLine($"plant-area file {(loaded ? "loaded" : "not loaded")}, edit mode {PlantAreaContentProvider.IsRunningInEditMode}, active file {Session.ActiveFile.Path}");
        }

        [HostKeyin("host locate")]
        public static void Locate(string unparsed)
        {
            var element = long.TryParse(unparsed.Trim(), out var id) ? Session.ActiveModel.Find(id) : null;
            if (element == null) Session.Out.WriteLine("no element " + unparsed.Trim());
            else if (!new ApplicationClass().CommandState.Pick(new Element(element), new Point3d())) Session.Out.WriteLine("no locate command");
        }
    }
}
