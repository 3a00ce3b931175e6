/*
 * Runs the DgnEC plugin's persistence provider against design files parsed from text, as the
 * host's key-ins do. It opens models by location, queries the instances of the element property
 * enablers, stores and finds relationships, and loads saved trees. It also shows stored instances
 * in the property pane, updates schema versions, locates elements and copies them. OpenFile
 * replaces the active file and registers the shared extensions before opening a connection. Pumps,
 * Commit and Pump build the schema versions and instances the tests store. Test parallelization is
 * turned off for the assembly because the tests share the host session's active file and output
 * writer.
 */
using System;
using System.Linq;
using System.Reflection;
using NumericUpDown = System.Windows.Forms.NumericUpDown;
using Bentley.Collections;
using Bentley.DGNECPlugin;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Transformation;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;
using Bentley.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DgnECPlugin.Tests
{
    // The plugin's jobs as the start's "host dgnec ..." and "host pmgr element" key-ins drive them, on a design file.
    public class DgnECStartJobTests
    {
        /// <summary>
        /// One provider instance is shared by every test and registered as the shared extension in
        /// OpenFile.
        /// </summary>
        static readonly DgnECPersistenceProvider Provider = DgnECPersistenceProvider.GetInstance();
        /// <summary>
        /// Each use builds a fresh, empty set of extended parameters.
        /// </summary>
        static IExtendedParameters None => ExtendedParameters.Create();

        /// <summary>
        /// An empty location opens the active file. "|NAME" opens another of its models, and
        /// "PATH|NAME" opens a model of another file.
        /// </summary>
        static RepositoryConnection Open(string location = "") =>
            DgnECRepositoryConnectionProvider.GetInstance().Open(new ECSession(), location, new DgnECConnectionOptions { AllowEditing = true }.ConnectionInfoObject, null);

        static RepositoryConnection OpenFile(string text)
        {
            // The file is given the full path of "start.dgn", so connection labels read
            // "start.dgn, MODEL".
            HostStandIn.Session.ActiveFile = HostStandIn.DesignFile.Parse(text, System.IO.Path.GetFullPath("start.dgn"));
            // The host's element enabler is added only when none is registered yet, so repeated
            // OpenFile calls don't stack copies.
            if (!(PropertyManager.Instance.ElementPropertyEnablers?.OfType<MstnElementPropertyEnabler>().Any() ?? false))
                new MstnElementPropertyEnabler();   // the host's own enablers come first
            Bentley.ECSystem.Extensibility.ExtensionDirectory.AddSharedImplementation(Provider);   // the plugin's [ECExtension]s, as the host registers them
            Bentley.ECSystem.Extensibility.ExtensionDirectory.AddSharedImplementation(DgnECRepositoryConnectionProvider.GetInstance());
            return Open();
        }

        /// <summary>
        /// Builds version 1.minor of the schema. Only a minor above zero adds HEAD, so Pumps(1) is
        /// a newer version of Pumps(0) with one more property.
        /// </summary>
        static ECSchema Pumps(int minor)
        {
            var schema = new ECSchema("Pump", 1, minor, "pm");
            var pump = new ECClass("PUMP");
            pump.Add(new ECProperty("TAG", Bentley.ECObjects.ECObjects.StringType));
            if (minor > 0) pump.Add(new ECProperty("HEAD", Bentley.ECObjects.ECObjects.DoubleType));
            var motor = new ECClass("MOTOR");
            var hasMotor = new ECRelationshipClass("PUMP_HAS_MOTOR") { Strength = StrengthType.Embedding };
            hasMotor.Source.Add(pump);
            hasMotor.Target.Add(motor);
            schema.AddClass(pump);
            schema.AddClass(motor);
            schema.AddClass(hasMotor);
            return schema;
        }

        /// <summary>
        /// Commits one new instance and returns it, so a caller can store and keep it in one
        /// expression.
        /// </summary>
        static T Commit<T>(RepositoryConnection connection, T instance) where T : IECInstance
        {
            var changeSet = new ChangeSet();
            changeSet.Add(instance, ChangeSetElementState.New);
            Provider.CommitChangeSet(connection, changeSet, "", WriteModifiers.None, null, null, new Bentley.ECSystem.Operations.BatchExecutionController<IECInstance>(), None);
            return instance;
        }

        /// <summary>
        /// Looks up PUMP in the stored "Pump.01.00", so the schema has to be imported on the
        /// connection first.
        /// </summary>
        static IECInstance Pump(RepositoryConnection connection, string tag)
        {
            var pump = Provider.GetSchema(connection, "Pump.01.00").GetClass("PUMP").CreateInstance();
            pump["TAG"].StringValue = tag;
            return Commit(connection, pump);
        }

        // host dgnec open FILE|Second, and OTHERFILE|Second (another file's model opens as a work file); a model the file
        // lacks is refused
        [Fact]
        public void AnotherModelOfTheFileOrOfAnotherOpensByName()
        {
            OpenFile("model Main\nmodel Second\n");
            Assert.Equal("start.dgn, Second", Open("|Second").DisplayLabel);
            Assert.Throws<ArgumentException>(() => Open("|Third"));
            // The work file sits in the temporary folder; its file name is what shows in the
            // connection's label.
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "work.dgn.txt");
            System.IO.File.WriteAllText(path, "model Default\nmodel Second\n");
            Assert.Equal("work.dgn.txt, Second", Open(path + "|Second").DisplayLabel);
            Assert.Throws<System.IO.IOException>(() => Open(path + "|Third"));
        }

        // host dgnec query MstnGraphHeader: the property enablers' instances of each element
        [Fact]
        public void PropertyEnablerClassIsFoundOnEachElement()
        {
            // Two elements in a single model. The instance ids below end in m0-1 and m0-2 in the
            // same order as the elements.
            var connection = OpenFile("model Main\nelement Line color=3 0,0,0 10,0,0\nelement Circle radius=2 5,5,0\n");
            var header = Provider.GetSchema(connection, "BaseElementSchema.01.00").GetClass("MstnGraphHeader");
            var found = Provider.ExecuteQuery(connection, new ECQuery(header), -1, LoadModifiers.None, None).ElementsInAllPages.ToList();
            Assert.Equal(new[] { "DGNEC::m0-1::EPE::MstnGraphHeader", "DGNEC::m0-2::EPE::MstnGraphHeader" }, found.Select(i => i.InstanceId));
            // The first element's color=3 reads back as the Color text "3".
            Assert.Equal("3", found[0]["Color"].StringValue);
        }

        // host dgnec relate, then host dgnec query PUMP_HAS_MOTOR: stored as relationship blocks, found again; stored once only
        [Fact]
        public void RelationshipIsStoredOnTheElementsAndFoundByAQuery()
        {
            var connection = OpenFile("model Main\n");
            Provider.ImportSchema(connection, Pumps(0), None);
            var schema = Provider.GetSchema(connection, "Pump.01.00");
            var hasMotor = (IECRelationshipClass)schema.GetClass("PUMP_HAS_MOTOR");
            // Commits a relationship between two stored instances through the shared connection.
            IECRelationshipInstance Relate(IECInstance source, IECInstance target)
            {
                var relationship = (IECRelationshipInstance)hasMotor.CreateInstance();
                relationship.Source = source;
                relationship.Target = target;
                return Commit(connection, relationship);
            }
            var pump = Pump(connection, "P-1");
            var motor = Commit(connection, schema.GetClass("MOTOR").CreateInstance());
            Relate(pump, motor);

            var query = new ECQuery(schema.GetClass("PUMP"));
            // Asks for each PUMP's related MOTOR forward through PUMP_HAS_MOTOR, so the pump found
            // carries the relationship instance.
            query.SelectClause.SelectedRelatedInstances.Add(new RelatedInstanceSelectCriteria(new QueryRelatedClassSpecifier(hasMotor, true, RelatedInstanceDirection.Forward, schema.GetClass("MOTOR"), true), true));
            var found = Assert.Single(Provider.ExecuteQuery(connection, query, -1, LoadModifiers.None, None).ElementsInAllPages);
            Assert.Equal(motor.InstanceId, Assert.Single(found.GetRelationshipInstances()).Target.InstanceId);
            // Committing the same pump and motor again throws instead of storing a second
            // relationship.
            Assert.Throws<InvalidOperationException>(() => Relate(pump, motor));

            // inserted by operations, a relationship to a motor not yet stored gives an error result
            var toUnstored = (IECRelationshipInstance)hasMotor.CreateInstance();
            toUnstored.Source = pump;
            toUnstored.Target = schema.GetClass("MOTOR").CreateInstance();
            var controller = new Bentley.ECSystem.Operations.BatchExecutionController<IECInstance>();
            var results = new System.Collections.Generic.List<Bentley.ECSystem.Operations.ExecutionResult<IECInstance>>();
            controller.ExecutionResultAvailable += results.Add;
            // A one-page container holding the single relationship is run through one insert
            // operation.
            Provider.ExecuteOperations(connection, new PageableContainer<IECInstance>(1, 1, new ForwardCursorDataSupplier<IECInstance>(new[] { toUnstored })), "",
                Bentley.ECSystem.Operations.OperationSequenceHelper.CreateSequence(new Bentley.EC.Persistence.Operations.InsertOperation()), LoadModifiers.None, WriteModifiers.None, controller, None);
            // The missing endpoint comes back as the error of the single execution result rather
            // than being thrown.
            Assert.IsType<RelationshipEndpointNotExistException>(Assert.Single(results).Error.Exception);
        }

        // host dgnec tree Pumps: the default tree, a saved one loaded, its options control (items limited by the config)
        [Fact]
        public void SavedTreeLoadsAndOpensItsOptionsControl()
        {
            // The file's config caps tree items at 250, which the options control must show.
            OpenFile("config ECB_TREE_HIERARCHY_MAXIMUM_NUMBER_OF_ITEMS_LIMIT = 250\nmodel Main\n");
            // Creates the plugin's AddIn only if an earlier test has not already done so.
            if (DgnECPluginAddIn.GetInstance() == null)
                Activator.CreateInstance(typeof(DgnECPluginAddIn), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero }, null);
            var supplier = DgnTreeSupplier.GetInstance();
            Assert.Single(supplier.GetDefaultTrees(new ECSession()));
            // The schema for tree definitions is read from an internal helper's static property.
            var schema = (IECSchema)typeof(DgnTreeSupplier).Assembly.GetType("Bentley.DGNECPlugin.DgnTreeSupplierHelper").GetProperty("LocalSchema").GetValue(null);
            var saved = schema.GetClass("DgnTreeDefinition").CreateInstance();
            saved["Name"].StringValue = "Pumps";
            // The location names the start file followed by the separator with no model name.
            saved["RepositoryIdentifier_Location"].StringValue = "start.dgn|";
            var tree = supplier.LoadTreeDefinition(new ECSession(), saved);
            Assert.Equal("Pumps", tree.TreeName);
            // The options control's items field holds 250, taken from the config.
            Assert.Equal(250, ((NumericUpDown)tree.GetOptionsControl(null).Controls.Find("maximumNumberOfItems_numericUpDown", true).Single()).Value);
        }

        // host pmgr element ID: the plugin's enabler puts the instance stored on the element into the pane
        [Fact]
        public void PropertyPaneShowsTheInstanceStoredOnTheElement()
        {
            var connection = OpenFile("model Main\n");
            Provider.ImportSchema(connection, Pumps(0), None);
            Pump(connection, "P-7");
            // Committing the pump wrote the model's only element; the pane is asked for that
            // element's properties.
            var element = Bentley.Internal.MicroStation.Elements.Element.FromRecord(HostStandIn.Session.ActiveModel.Elements.Single());
            var shown = PropertyManager.Instance.GetElementProperties(element, Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory.All, true);
            Assert.Equal("P-7", shown.Single(i => i.ClassDefinition.Name == "PUMP")["TAG"].StringValue);
        }

        // host dgnec update SCHEMAFILE: the stored instance becomes one of the newer version; nothing left to update then
        [Fact]
        public void SchemaUpdateTransformsTheStoredInstances()
        {
            var connection = OpenFile("model Main\n");
            Provider.ImportSchema(connection, Pumps(0), None);
            var pump = Pump(connection, "P-2");
            // Updates the stored schema from 1.00 to 1.01, which adds HEAD.
            Provider.UpdateSchema(connection, SchemaGraphFactory.Create(new[] { Pumps(1) }), null, false, None);
            // A new connection is opened so that it reads the updated schema, "Pump.01.01".
            var updated = Open();
            var found = Assert.Single(Provider.ExecuteQuery(updated, new ECQuery(Provider.GetSchema(updated, "Pump.01.01").GetClass("PUMP")), -1, LoadModifiers.None, None).ElementsInAllPages);
            // The transformed instance keeps its id and its TAG value.
            Assert.Equal(pump.InstanceId, found.InstanceId);
            Assert.Equal("P-2", found["TAG"].StringValue);
            // Updating again to the same version is refused with an EnvironmentalException.
            Assert.Throws<Bentley.Exceptions.EnvironmentalException>(() => Provider.UpdateSchema(updated, SchemaGraphFactory.Create(new[] { Pumps(1) }), null, false, None));
        }

        /// <summary>
        /// Swaps the session's output for a string writer, runs the key-in and returns its trimmed
        /// text. The old writer is restored in the finally block even when the key-in throws.
        /// </summary>
        internal static string Output(Action keyin)
        {
            var saved = HostStandIn.Session.Out;
            HostStandIn.Session.Out = new System.IO.StringWriter();
            try { keyin(); return HostStandIn.Session.Out.ToString().Trim(); }
            finally { HostStandIn.Session.Out = saved; }
        }

        // host dgnec dump and host dgnec locate ID | CLASS | CLASS ID related: the EC framework's service asks the plugin's
        // provider; the browser's class item gives its instances' elements, an instance item also its related motor's
        [Fact]
        public void ServiceAndLocatorReachTheFile()
        {
            // The line is element 1. The two pumps land on elements 2 and 3, and the motor on
            // element 4, as the located ids below show.
            var connection = OpenFile("model Main\nelement Line 0,0,0 1,1,0\n");
            Provider.ImportSchema(connection, Pumps(0), None);
            var pump = Pump(connection, "P-3");
            Pump(connection, "P-4");
            Commit(connection, Provider.GetSchema(connection, "Pump.01.00").GetClass("MOTOR").CreateInstance());
            // Relates element 2 (pump P-3) to element 4 (the motor). Its printed output is thrown
            // away.
            Output(() => Host.Joins.DgnECPluginJoin.Relate("2 4 PUMP_HAS_MOTOR"));
            Assert.Contains("Pump.01.00", PersistenceServiceFactory.GetService().GetSchemaFullNames(connection));
            // Locating the P-3 instance by id finds only element 2.
            Assert.Equal("1 element(s) 2", Output(() => Host.Joins.DgnECPluginJoin.Locate(pump.InstanceId)));
            Assert.Equal("2 element(s) 2 3", Output(() => Host.Joins.DgnECPluginJoin.Locate("PUMP")));
            // The instance item also yields its related motor, giving elements 2 and 4.
            Assert.Equal("2 element(s) 2 4", Output(() => Host.Joins.DgnECPluginJoin.Locate("PUMP " + pump.InstanceId + " related")));
        }

        // host copy 1 5,0,0 of the element holding a pump: the copy holds the pump under its own id
        [Fact]
        public void ACopiedElementKeepsItsInstance()
        {
            var connection = OpenFile("model Main\n");
            Provider.ImportSchema(connection, Pumps(0), None);
            Pump(connection, "P-9");
            // Copies element 1 by 5,0,0. The copy becomes element 2, which holds the pump under
            // instance id 1 as the original does.
            Output(() => Host.Joins.MechanicalJobsJoin.Copy("1 5,0,0"));
            var found = Provider.ExecuteQuery(connection, new ECQuery(Provider.GetSchema(connection, "Pump.01.00").GetClass("PUMP")), -1, LoadModifiers.None, None).ElementsInAllPages;
            Assert.Equal(new[] { "DGNEC::m0-1::1 P-9", "DGNEC::m0-2::1 P-9" }, found.Select(i => i.InstanceId + " " + i["TAG"].StringValue));
        }
    }
}
