// Joins 003_DgnECPlugin (the DGN EC plugin) to the host. MicroStation creates the plugin's [ECExtension] classes (the
// connection and persistence providers, the DGN tree supplier, the element locator) and runs its AddIn; the EC
// framework then calls them. These key-ins make those calls on the active design file:
//   host dgnec open [LOCATION]       opens a "Bentley.DGNECPlugin" connection (the active model when no location)
//   host dgnec create FILE SEED      creates a new DGN repository FILE from the SEED file
//   host dgnec insert SCHEMA CLASS   imports the schema (ECSchemaXML file) into the active file and commits a new
//                                    instance of the class (stored on a new element of the active model)
//   host dgnec query CLASS           runs a query for the class on the active model's connection (persistence provider)
//   host dgnec dump [FILE]           Dumper.DumpXml of the active model's connection
//   host dgnec locate ID             the elements the element locator finds for an ECInstanceId
//   host dgnec id ID [LOCALKEY]      whether the id is a DGN EC persistent id (Utils), with the local key appended
//   host dgnec treeschema            the DGN tree supplier's schema (its saved tree definition class)
//   host dgnec changed ID [KIND]     MicroStation's change tracking of the element ID (KIND added, deleted or removed;
//                                    added when none): calls the change-track callbacks the plugin's AddIn registered
//                                    (EventCallbacks) on a connection that listens, and prints the instance changed events
// The plugin reaches the host's design file through its Module1 host functions; the relationship blocks (XAttributes)
// go through MicroStation's native functions (ustation.dll) and report that the native library is missing here.
using System;
using System.Linq;
using System.Reflection;
using Bentley.DGNECPlugin;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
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
            IECSchema schema;
            using (var stream = System.IO.File.OpenRead(args[0]))
                schema = new Bentley.ECObjects.XML.ECSchemaXmlStreamReader(stream).Deserialize();
            var connection = Open("");
            var provider = DgnECPersistenceProvider.GetInstance();
            if (!provider.GetLocalSchemaNames(connection).Contains(schema.FullName))
                provider.ImportSchema(connection, schema, Bentley.Collections.ExtendedParameters.Create());
            var instance = schema.GetClass(args[1]).CreateInstance();
            var changeSet = new ChangeSet();
            changeSet.Add(instance, ChangeSetElementState.New);
            provider.CommitChangeSet(connection, changeSet, "host dgnec insert", WriteModifiers.None, null, null, new Bentley.ECSystem.Operations.BatchExecutionController<Bentley.ECObjects.Instance.IECInstance>(), Bentley.Collections.ExtendedParameters.Create());
            Session.Out.WriteLine("inserted " + instance.InstanceId);
        }

        [HostKeyin("host dgnec query")]
        public static void Query(string unparsed)
        {
            var connection = Open("");
            var schemaName = DgnECPersistenceProvider.GetInstance().GetLocalSchemaNames(connection)
                .FirstOrDefault(n => DgnECPersistenceProvider.GetInstance().GetSchema(connection, n)?.GetClass(unparsed.Trim()) != null);
            if (schemaName == null) { Session.Out.WriteLine("no class " + unparsed.Trim()); return; }
            var query = new ECQuery(DgnECPersistenceProvider.GetInstance().GetSchema(connection, schemaName).GetClass(unparsed.Trim()));
            foreach (var instance in DgnECPersistenceProvider.GetInstance().ExecuteQuery(connection, query, -1, LoadModifiers.None, Bentley.Collections.ExtendedParameters.Create()).ElementsInAllPages)
                Session.Out.WriteLine(instance.InstanceId);
        }

        [HostKeyin("host dgnec dump")]
        public static void Dump(string unparsed) =>
            Dumper.DumpXml(Open(""), unparsed.Trim().Length == 0 ? null : unparsed.Trim());

        [HostKeyin("host dgnec locate")]
        public static void Locate(string unparsed)
        {
            var connection = Open("");
            var instance = new ECClass("Located").CreateInstance();
            instance.InstanceId = unparsed.Trim();
            var elements = new DgnElementLocator().GetElement(connection, instance, null);
            Session.Out.WriteLine((elements?.Count ?? 0) + " element(s)");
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
