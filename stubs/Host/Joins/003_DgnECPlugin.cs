// Joins 003_DgnECPlugin (the DGN EC plugin) to the host. MicroStation creates the plugin's [ECExtension] classes (the
// connection and persistence providers, the DGN tree supplier, the element locator) and runs its AddIn; the EC
// framework then calls them. These key-ins make those calls on the active design file:
//   host dgnec open [LOCATION]       opens a "Bentley.DGNECPlugin" connection (the active model when no location)
//   host dgnec create FILE SEED      creates a new DGN repository FILE from the SEED file
//   host dgnec insert SCHEMA CLASS [PROP=VALUE ...]
//                                    imports the schema (ECSchemaXML file) into the active file unless it is there, and
//                                    commits a new instance of the class with those values (on a new element of the model)
//   host dgnec update SCHEMA         updates the file's schemas to the newer version read from SCHEMA (provider's update)
//   host dgnec relate SOURCEID TARGETID RELCLASS
//                                    commits a relationship instance of RELCLASS from the instance on element SOURCEID to
//                                    the one on element TARGETID (stored as relationship-block XAttributes)
//   host dgnec query CLASS           runs a query for the class on the active model's connection (persistence provider); for
//                                    a relationship class, of its source class selecting the instances related through it
//   host dgnec dump [FILE]           Dumper.DumpXml of the active model's connection
//   host dgnec locate ID             the ids of the elements the element locator finds for an ECInstanceId
//   host dgnec locate CLASS [ID] [related]   ... for the EC browser's item of the class (its instances), or of the instance
//                                    ID of the class; "related": with the elements of their related instances
//   host dgnec id ID [LOCALKEY]      whether the id is a DGN EC persistent id (Utils), with the local key appended
//   host dgnec treeschema            the DGN tree supplier's schema (its saved tree definition class)
//   host dgnec tree [NAME]           the DGN tree supplier's default trees; with NAME, loads the saved tree definition
//                                    of that name on the active file and opens its options control
//   host dgnec treecommands ITEMTYPE [COMMAND]   the commands the browser's extensions offer for an item of that kind
//                                    (e.g. ECBrowserTooManyResultsItem) of the default DGN tree; runs COMMAND, whose
//                                    dialog "host answer" answers, and prints the tree's maximum number of items
//   host dgnec changed ID [KIND]     MicroStation's change tracking of the element ID (KIND added, deleted or removed;
//                                    added when none): calls the change-track callbacks the plugin's AddIn registered
//                                    (EventCallbacks) on a connection that listens, and prints the instance changed events
// The plugin reaches the host's design file through its Module1 host functions (the global Mdl functions).
using System;
using System.Linq;
using System.Reflection;
using Bentley.DGNECPlugin;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;
using HostStandIn;

namespace Host.Joins
{
    public static class DgnECPluginJoin
    {
        static readonly ECSession session = new ECSession();

        /// <summary>A connection that allows editing (the user's choice in MicroStation's connection dialog).</summary>
        static RepositoryConnection Open(string location) =>
            DgnECRepositoryConnectionProvider.GetInstance().Open(session, location ?? "", new DgnECConnectionOptions { AllowEditing = true }.ConnectionInfoObject, null);

        [HostKeyin("host dgnec open")]
        public static void OpenConnection(string unparsed) =>
            Session.Out.WriteLine("connection " + Open(unparsed.Trim()).DisplayLabel);

        [HostKeyin("host dgnec create")]
        public static void CreateRepository(string unparsed)
        {
            var args = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var properties = new ECClass("DgnRepositoryCreation");
            properties.Add(new ECProperty("Location", Bentley.ECObjects.ECObjects.StringType));
            properties.Add(new ECProperty("Seed", Bentley.ECObjects.ECObjects.StringType));
            var instance = properties.CreateInstance();
            instance["Location"].StringValue = args.Length > 0 ? args[0] + "|" : "";
            instance["Seed"].StringValue = args.Length > 1 ? args[1] : "";
            var identifier = DgnECRepositoryConnectionProvider.GetInstance().Create(session, instance, null);
            Session.Out.WriteLine("created repository " + identifier.Location);
        }

        [HostKeyin("host dgnec insert")]
        public static void Insert(string unparsed)
        {
            var args = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var schema = ReadSchema(args[0]);
            var connection = Open("");
            var provider = DgnECPersistenceProvider.GetInstance();
            if (!provider.GetLocalSchemaNames(connection).Contains(schema.FullName))
                provider.ImportSchema(connection, schema, Bentley.Collections.ExtendedParameters.Create());
            schema = provider.GetSchema(connection, schema.FullName);
            var ecClass = schema.GetClass(args[1]);
            if (ecClass == null) { Session.Out.WriteLine("no class " + args[1] + " in " + schema.FullName); return; }
            var instance = ecClass.CreateInstance();
            foreach (var pair in args.Skip(2).Select(a => a.Split(new[] { '=' }, 2)))
                if (instance[pair[0]] == null) { Session.Out.WriteLine("no property " + pair[0]); return; }
                else instance[pair[0]].StringValue = pair.Length > 1 ? pair[1] : "";
            Commit(connection, instance, "host dgnec insert");
            Session.Out.WriteLine("inserted " + instance.InstanceId);
        }

        static void Commit(RepositoryConnection connection, IECInstance instance, string description)
        {
            var provider = DgnECPersistenceProvider.GetInstance();
            var changeSet = new ChangeSet();
            changeSet.Add(instance, ChangeSetElementState.New);
            provider.CommitChangeSet(connection, changeSet, description, WriteModifiers.None, null, null, new Bentley.ECSystem.Operations.BatchExecutionController<IECInstance>(), Bentley.Collections.ExtendedParameters.Create());
        }

        /// <summary>The class of that name in the schemas of the connection's file; null when none has it.</summary>
        static IECClass FindClass(RepositoryConnection connection, string name)
        {
            var provider = DgnECPersistenceProvider.GetInstance();
            return provider.GetLocalSchemaNames(connection).Select(n => provider.GetSchema(connection, n)?.GetClass(name)).FirstOrDefault(c => c != null);
        }

        /// <summary>The instance (its class and id) stored on the element of the active model that the relationship end takes;
        /// a new unstored one of the end's class when the element holds none.</summary>
        static unsafe IECInstance InstanceOn(RepositoryConnection connection, string elementId, ECRelationshipConstraint end)
        {
            var element = long.TryParse(elementId, out var id) ? Session.ActiveModel.Find(id) : null;
            var keys = element == null ? new System.Collections.Generic.List<ECInstanceKey>()
                : DgnECPersistence.GetLinkedInstanceKeys(Utils.GetDgnRepositoryConnection(connection), (Bentley.IElementRef*)Bentley.IElementRef.For(element), Mdl.ModelRefOf(element.Model));
            var key = keys.FirstOrDefault(k => end.SupportsClass(k.ECClass));
            var instance = (key?.ECClass ?? end.GetClasses()[0].Class).CreateInstance();
            if (key != null) instance.InstanceId = key.InstanceId;
            return instance;
        }

        internal static IECSchema ReadSchema(string path)
        {
            using (var stream = System.IO.File.OpenRead(path))
                return new Bentley.ECObjects.XML.ECSchemaXmlStreamReader(stream).Deserialize();
        }

        // What an application does to bring the file's schemas to a newer version: the provider's schema update to the
        // graph of the schema read (its instances are transformed to the new classes); prints the file's schemas then.
        [HostKeyin("host dgnec update")]
        public static unsafe void Update(string unparsed)
        {
            var schema = ReadSchema(unparsed.Trim());
            var connection = Open("");
            var provider = DgnECPersistenceProvider.GetInstance();
            provider.UpdateSchema(connection, Bentley.ECObjects.Transformation.SchemaGraphFactory.Create(new[] { schema }), null, false, Bentley.Collections.ExtendedParameters.Create());
            Session.Out.WriteLine("updated to " + schema.FullName + "; schemas of the file: " + string.Join(", ",
                Bentley.ECXAttributesManager.GetStoredSchemas(Utils.GetDgnRepositoryConnection(connection).RootDgnCache).Select(s => s.FullName)));
        }

        [HostKeyin("host dgnec relate")]
        public static void Relate(string unparsed)
        {
            var args = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length < 3) { Session.Out.WriteLine("host dgnec relate SOURCEID TARGETID RELCLASS"); return; }
            var connection = Open("");
            var relationshipClass = FindClass(connection, args[2]) as IECRelationshipClass;
            if (relationshipClass == null) { Session.Out.WriteLine("no relationship class " + args[2]); return; }
            var relationship = (IECRelationshipInstance)relationshipClass.CreateInstance();
            relationship.Source = InstanceOn(connection, args[0], relationshipClass.Source);
            relationship.Target = InstanceOn(connection, args[1], relationshipClass.Target);
            Commit(connection, relationship, "host dgnec relate");
            Session.Out.WriteLine("related " + relationship.InstanceId);
        }

        [HostKeyin("host dgnec query")]
        public static void Query(string unparsed)
        {
            var connection = Open("");
            var ecClass = FindClass(connection, unparsed.Trim());
            if (ecClass == null) { Session.Out.WriteLine("no class " + unparsed.Trim()); return; }
            // a relationship class: its source class, selecting the target class's instances related through it
            var relationshipClass = ecClass as IECRelationshipClass;
            var query = new ECQuery(relationshipClass?.Source.GetClasses()[0].Class ?? ecClass);
            if (relationshipClass != null)
                query.SelectClause.SelectedRelatedInstances.Add(new RelatedInstanceSelectCriteria(new QueryRelatedClassSpecifier(relationshipClass, true, RelatedInstanceDirection.Forward, relationshipClass.Target.GetClasses()[0].Class, true), true));
            foreach (var instance in DgnECPersistenceProvider.GetInstance().ExecuteQuery(connection, query, -1, LoadModifiers.None, Bentley.Collections.ExtendedParameters.Create()).ElementsInAllPages)
                if (relationshipClass == null) Session.Out.WriteLine(instance.InstanceId);
                else foreach (var relationship in instance.GetRelationshipInstances().Where(r => r.ClassDefinition == relationshipClass && r.Source == instance))
                    Session.Out.WriteLine(relationship.InstanceId + ": " + relationship.Source.InstanceId + " -> " + relationship.Target.InstanceId);
        }

        [HostKeyin("host dgnec dump")]
        public static void Dump(string unparsed)
        {
            Dumper.DumpXml(Open(""), unparsed.Trim().Length == 0 ? null : unparsed.Trim());
            Session.Out.WriteLine();
        }

        [HostKeyin("host dgnec locate")]
        public static unsafe void Locate(string unparsed)
        {
            var args = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var connection = Open("");
            var ecClass = args.Length == 0 || Utils.IsPersistentId(args[0]) ? null : FindClass(connection, args[0]);
            var instance = new ECClass("Located").CreateInstance();
            instance.InstanceId = unparsed.Trim();
            var elements = ecClass == null ? new DgnElementLocator().GetElement(connection, instance, null) : null;
            if (ecClass != null)
            {
                // the browser's class item, or instance item, with the display settings of the key-in
                var id = args.Skip(1).FirstOrDefault(a => a != "related");
                var item = new Bentley.EC.AbstractUI.AUIDisplayItem(new Bentley.EC.AbstractUI.AUIDisplayItemKey(id == null ? "ECClass" : "ECInstance", ecClass.Schema.Name, ecClass.Name, id ?? ""));
                Bentley.Collections.NamedValueAccessor<Bentley.ConfigurableECPlugin.StandardDisplayItemType, string>.SetIn((object)item.ExtendedData, id == null ? "ECClass_Item" : "ECInstance_Item");
                var settings = new Bentley.ECUISupport.DisplaySettingsData { AddClassChildElements = true, AddRelatedChildElements = args.Contains("related") };
                elements = new DgnElementLocator().GetElement(connection, item, Bentley.Collections.ExtendedParameters.Create(Bentley.ECUISupport.DisplaySettingsData.ExtendedParametersKey, settings));
            }
            Session.Out.WriteLine((elements?.Count ?? 0) + " element(s)" + string.Concat((elements ?? new IntPtr[0]).Select(e => " " + ((Bentley.Ustn.Element.ElemHandle*)e)->GetElementRef()->ElementId)));
        }

        [HostKeyin("host dgnec id")]
        public static void InstanceId(string unparsed)
        {
            var args = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length == 0) return;
            Session.Out.WriteLine(args[0] + (Utils.IsPersistentId(args[0]) ? " is" : " is not") + " a DGN EC persistent id");
            if (args.Length > 1) Session.Out.WriteLine(Utils.AppendLocalKey(args[0], args[1]));
        }

        /// <summary>The action codes of MicroStation's changeTrackInfo for an element.</summary>
        static readonly System.Collections.Generic.Dictionary<string, int> changeActions =
            new System.Collections.Generic.Dictionary<string, int> { { "deleted", 1 }, { "added", 2 }, { "removed", 6 } };

        class InstanceChangedListener : Bentley.ECSystem.Extensibility.IEventHookHandler
        {
            public int Count;
            public string[] ApplicationTypes => new[] { InstanceChangedEvent.ApplicationKey };
            public bool EventCallback(string application, int hookCode, object args, ref int returnCode)
            {
                if (args is InstanceChangedEvent changed)
                    foreach (var record in changed.Arguments.InstanceChangeRecords)
                    {
                        Count++;
                        Session.Out.WriteLine("instance changed: " + record.InstanceChangeType + " " + record.InstanceIdBeforeChange);
                    }
                return false;
            }
        }

        [HostKeyin("host dgnec changed")]
        public static unsafe void ElementChanged(string unparsed)
        {
            var args = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var element = args.Length == 0 ? null : Session.ActiveModel.Find(long.Parse(args[0]));
            if (element == null) { Session.Out.WriteLine("no element " + (args.Length == 0 ? "" : args[0])); return; }
            if (!changeActions.TryGetValue(args.Length > 1 ? args[1].ToLowerInvariant() : "added", out var action)) { Session.Out.WriteLine("no change kind " + args[1]); return; }

            var connection = Open("");
            InstanceChangeEventOptions.GetInstanceChangeEventOptions(connection).GetInstanceChangeEventOptionsById("host").ListenToInstanceChangeEvents = true;
            var nativeMethods = typeof(DgnECPersistence).Assembly.GetType("Bentley.DGNECPlugin.NativeMethods");
            Func<CHANGE_TRACK_Callbacks, IntPtr> registered = kind => (IntPtr)nativeMethods.GetMethod("GetChangeTrackFunction", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { kind });
            var changedCallback = registered(CHANGE_TRACK_Callbacks.Changed);
            if (changedCallback == IntPtr.Zero) { Session.Out.WriteLine("no change-track callback registered"); return; }

            var listener = new InstanceChangedListener();
            Bentley.ECSystem.Extensibility.EventHookManager.RegisterEventHook(listener);
            try
            {
                var descr = new msElementDescr();
                descr.h.elementRef = (Bentley.IElementRef*)Bentley.IElementRef.For(element);
                descr.h.redlineModelRefP = Mdl.ModelRefOf(Session.ActiveModel);
                int cantBeUndone = 0;
                var before = action == 2 ? null : &descr;
                ((delegate* unmanaged[Cdecl]<msElementDescr*, msElementDescr*, changeTrackInfo*, int*, void>)changedCallback)(action == 2 ? &descr : null, before, (changeTrackInfo*)&action, &cantBeUndone);
                var mark = registered(CHANGE_TRACK_Callbacks.Mark);
                if (mark != IntPtr.Zero) ((delegate* unmanaged[Cdecl]<void>)mark)();
            }
            finally
            {
                Bentley.ECSystem.Extensibility.EventHookManager.UnregisterEventHook(listener);
                DgnECRepositoryConnectionProvider.GetInstance().Close(connection, null);
            }
            if (listener.Count == 0) Session.Out.WriteLine("no instance changed");
        }

        // What the EC browser does with the DGN tree supplier: lists its default trees; with a NAME, loads the tree that a
        // saved definition of that name (an instance of the supplier's schema, on the active file) describes and opens
        // its options control (printed: each option with its state).
        [HostKeyin("host dgnec tree")]
        public static void Tree(string unparsed)
        {
            var supplier = DgnTreeSupplier.GetInstance();
            foreach (var tree in supplier.GetDefaultTrees(session))
                Session.Out.WriteLine("default tree " + tree.TreeName + " (" + tree.RepositoryIdentifier?.Location + ")");
            if (unparsed.Trim().Length == 0) return;
            var helper = typeof(DgnECPersistence).Assembly.GetType("Bentley.DGNECPlugin.DgnTreeSupplierHelper");
            var schema = (IECSchema)helper.GetProperty("LocalSchema", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
            var saved = schema.GetClass("DgnTreeDefinition").CreateInstance();
            saved["TreeID"].StringValue = saved["Name"].StringValue = unparsed.Trim();
            saved["RepositoryIdentifier_Location"].StringValue = Session.ActiveFile.Path + "|";
            var loaded = supplier.LoadTreeDefinition(session, saved);
            Session.Out.WriteLine("loaded tree " + loaded.TreeName + " (" + loaded.RepositoryIdentifier.Location + ")");
            PrintControl(loaded.GetOptionsControl(null), "  ");
        }

        // What the EC browser does on a right click in its DGN tree: asks the command manager's extensions for the commands
        // of an item of that kind in the tree's context (the default tree of the DGN tree supplier the browser found, connected
        // to the active model); with COMMAND, the command executor's extensions run it on the tree's connection.
        [HostKeyin("host dgnec treecommands")]
        public static void TreeCommands(string unparsed)
        {
            var args = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length == 0) { Session.Out.WriteLine("host dgnec treecommands ITEMTYPE [COMMAND]"); return; }
            var browserSupplier = ((Bentley.EC.Controls.TreeSupplier[])Bentley.ECSystem.Extensibility.ExtensionDirectory.GetSharedImplementationsOf(typeof(Bentley.EC.Controls.TreeSupplier))).OfType<DgnTreeSupplier>().First();
            var tree = browserSupplier.GetDefaultTrees(session)[0];
            if (tree.IsConnectionNullOrClosed) tree.Activate(session);
            var item = new Bentley.EC.AbstractUI.AUIDisplayItem(new Bentley.EC.AbstractUI.AUIDisplayItemKey(args[0], "", "", ""));
            item.ExtendedDataValueSetter[Bentley.ConfigurableECPlugin.DisplayItemType.Key] = args[0];
            var lists = Bentley.EC.AbstractUI.AUICommandManager.GetInstance().GetCommandItems(session, item, tree.ExtendedParameters);
            foreach (var list in lists) Session.Out.WriteLine(list.Name + ": " + string.Join(", ", list.Select(i => i.CommandId + " '" + i.Label + "'")));
            if (lists.Count == 0) Session.Out.WriteLine("no commands for " + args[0]);
            if (args.Length < 2) return;
            var handled = Bentley.EC.AbstractUI.AUICommandExecutor.GetInstance().ExecuteCommand(tree.Connection, args[1], tree.ExtendedParameters);
            Session.Out.WriteLine("command " + args[1] + ": " + (handled ? "handled" : "not handled") + "; maximum number of items " + tree.PresentationOptions[0]["MaximumNumberOfItems"].StringValue);
        }

        static void PrintControl(System.Windows.Forms.Control control, string indent)
        {
            if (control is System.Windows.Forms.NumericUpDown number) { Session.Out.WriteLine(indent + control.Name + " = " + number.Value); return; }
            var state = control is System.Windows.Forms.CheckBox box ? (box.Checked ? " [x]" : " [ ]") + (box.Enabled ? "" : " disabled") : "";
            Session.Out.WriteLine(indent + control.Name + (string.IsNullOrEmpty(control.Text) ? "" : " \"" + control.Text + "\"") + state);
            foreach (System.Windows.Forms.Control child in control.Controls)
                PrintControl(child, indent + "  ");
        }

        [HostKeyin("host dgnec treeschema")]
        public static void TreeSchema(string unparsed)
        {
            var helper = typeof(DgnECPersistence).Assembly.GetType("Bentley.DGNECPlugin.DgnTreeSupplierHelper");
            var schema = (IECSchema)helper.GetProperty("LocalSchema", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
            Session.Out.WriteLine(schema.FullName);
            foreach (var ecClass in schema.GetClasses())
                Session.Out.WriteLine("  " + ecClass.Name + ": " + string.Join(", ", ecClass.Select(p => p.Name)));
        }
    }
}
