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

        static void Report(Action action)
        {
            try { action(); }
            catch (Exception e) { e = (e as TargetInvocationException)?.InnerException ?? e; Session.Out.WriteLine($"{e.GetType().Name}: {e.Message}"); }
        }

        /// <summary>A connection that allows editing (the user's choice in MicroStation's connection dialog).</summary>
        static RepositoryConnection Open(string location) =>
            DgnECRepositoryConnectionProvider.GetInstance().Open(session, location ?? "", new DgnECConnectionOptions { AllowEditing = true }.ConnectionInfoObject, null);

        [HostKeyin("host dgnec open")]
        public static void OpenConnection(string unparsed) =>
            Report(() => Session.Out.WriteLine("connection " + Open(unparsed.Trim()).DisplayLabel));

        [HostKeyin("host dgnec create")]
        public static void CreateRepository(string unparsed) => Report(() =>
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
        });

        [HostKeyin("host dgnec insert")]
        public static void Insert(string unparsed) => Report(() =>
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
        });

        [HostKeyin("host dgnec query")]
        public static void Query(string unparsed) => Report(() =>
        {
            var connection = Open("");
            var schemaName = DgnECPersistenceProvider.GetInstance().GetLocalSchemaNames(connection)
                .FirstOrDefault(n => DgnECPersistenceProvider.GetInstance().GetSchema(connection, n)?.GetClass(unparsed.Trim()) != null);
            if (schemaName == null) { Session.Out.WriteLine("no class " + unparsed.Trim()); return; }
            var query = new ECQuery(DgnECPersistenceProvider.GetInstance().GetSchema(connection, schemaName).GetClass(unparsed.Trim()));
            foreach (var instance in DgnECPersistenceProvider.GetInstance().ExecuteQuery(connection, query, -1, LoadModifiers.None, Bentley.Collections.ExtendedParameters.Create()).ElementsInAllPages)
                Session.Out.WriteLine(instance.InstanceId);
        });

        [HostKeyin("host dgnec dump")]
        public static void Dump(string unparsed) =>
            Report(() => Dumper.DumpXml(Open(""), unparsed.Trim().Length == 0 ? null : unparsed.Trim()));

        [HostKeyin("host dgnec locate")]
        public static void Locate(string unparsed) => Report(() =>
        {
            var connection = Open("");
            var instance = new ECClass("Located").CreateInstance();
            instance.InstanceId = unparsed.Trim();
            var elements = new DgnElementLocator().GetElement(connection, instance, null);
            Session.Out.WriteLine((elements?.Count ?? 0) + " element(s)");
        });

        [HostKeyin("host dgnec id")]
        public static void InstanceId(string unparsed)
        {
            var args = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length == 0) return;
            Session.Out.WriteLine(args[0] + (Utils.IsPersistentId(args[0]) ? " is" : " is not") + " a DGN EC persistent id");
            if (args.Length > 1) Session.Out.WriteLine(Utils.AppendLocalKey(args[0], args[1]));
        }

        [HostKeyin("host dgnec treeschema")]
        public static void TreeSchema(string unparsed) => Report(() =>
        {
            var helper = typeof(DgnECPersistence).Assembly.GetType("Bentley.DGNECPlugin.DgnTreeSupplierHelper");
            var schema = (IECSchema)helper.GetProperty("LocalSchema", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
            Session.Out.WriteLine(schema.FullName);
            foreach (var ecClass in schema.GetClasses())
                Session.Out.WriteLine("  " + ecClass.Name + ": " + string.Join(", ", ecClass.Select(p => p.Name)));
        });
    }
}
