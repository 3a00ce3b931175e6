using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Bentley;
using Bentley.DGNECPlugin;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.EC.Plugin;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Transformation;
using Bentley.ECSystem;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;
using Bentley.Properties;
using Xunit;
using Utils = Bentley.DGNECPlugin.Utils;

namespace DgnECPlugin.Tests
{
    // The jobs of the DGN EC plugin, driven the way the EC framework (through the host stand-in) calls them; the parts
    // that go through MicroStation's native functions are left out.
    public class DgnECPluginJobTests
    {
        /// <summary>
        /// The plugin's assembly, used to look up internal types by their full name.
        /// </summary>
        static readonly Assembly Plugin = typeof(DgnECPersistence).Assembly;
        /// <summary>
        /// Non-public members are included so internal constructors and methods can be reached.
        /// </summary>
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// The constructor is chosen by the default binder from the runtime types of args; a null
        /// argument fits any reference-type parameter.
        /// </summary>
        static object New(string name, params object[] args) =>
            Activator.CreateInstance(Plugin.GetType("Bentley.DGNECPlugin." + name), All, null, args, null);

        /// <summary>
        /// A Type target means a static call, invoked with a null instance. Overloads are told
        /// apart only by parameter count, and the first match found wins.
        /// </summary>
        static object Call(object target, string method, params object[] args) =>
            (target as Type ?? target.GetType()).GetMethods(All).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target is Type ? null : target, args);

        static IECInstance Instance(IECClass ecClass, string id)
        {
            var instance = ecClass.CreateInstance();
            instance.InstanceId = id;
            return instance;
        }

        // Job 1: a new DGN repository is made from a seed file; an existing file or a missing one is refused.
        [Fact]
        public void CreateCopiesTheSeedAndOpenRefusesAMissingFile()
        {
            // A fresh directory per run, so an earlier run's new.dgn cannot make the first Create
            // fail.
            var dir = Path.Combine(Path.GetTempPath(), "h003-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var seed = Path.Combine(dir, "seed.dgn");
            File.WriteAllText(seed, "seed");
            var creation = new ECClass("Creation");
            creation.Add(new ECProperty("Location", Bentley.ECObjects.ECObjects.StringType));
            creation.Add(new ECProperty("Seed", Bentley.ECObjects.ECObjects.StringType));
            var properties = creation.CreateInstance();
            // The location is the target path followed by a "|" separator, with nothing after it
            // here.
            properties["Location"].StringValue = Path.Combine(dir, "new.dgn") + "|";
            properties["Seed"].StringValue = seed;

            var provider = DgnECRepositoryConnectionProvider.GetInstance();
            // Create copies the seed's bytes to the new location; the content "seed" is read back
            // to show it.
            var identifier = provider.Create(new ECSession(), properties, null);
            Assert.Equal("Bentley.DGNECPlugin", identifier.ECPluginID);
            Assert.Equal("seed", File.ReadAllText(Path.Combine(dir, "new.dgn")));
            // The file now exists, so a second Create with the same properties is refused.
            Assert.Throws<FailedToCreateException>(() => provider.Create(new ECSession(), properties, null));
            Assert.Throws<FailedToOpenException>(() => provider.Open(new ECSession(), Path.Combine(dir, "missing.dgn") + "|Default", null, null));
        }

        // Job 2: on a connection to the host's active model, a schema is imported, a new instance committed (stored on a
        // new element) and found again by a query on its class; a where clause it does not meet finds nothing.
        [Fact]
        public void CommittedInstanceIsFoundByAQueryOnTheActiveModel()
        {
            HostStandIn.Session.ActiveFile = HostStandIn.DesignFile.Parse("model Default\nelement Line 0,0,0 10,0,0\n", "persist.dgn");
            var schema = new ECSchema("Persist", 1, 0, "ps");
            var pump = new ECClass("Pump");
            pump.Add(new ECProperty("Tag", Bentley.ECObjects.ECObjects.StringType));
            schema.AddClass(pump);

            var options = new DgnECConnectionOptions { AllowEditing = true };
            var onlyECXAttributes = Bentley.Collections.ExtendedParameters.Create("ExtensionsFilter", new List<string> { "Bentley.DGNECPlugin.ECXAttributesExtension" });
            // An empty location opens the host's active model. The extensions filter restricts the
            // connection to the ECXAttributes extension.
            var connection = DgnECRepositoryConnectionProvider.GetInstance().Open(new ECSession(), "", options.ConnectionInfoObject, onlyECXAttributes);
            var provider = DgnECPersistenceProvider.GetInstance();
            // The schema has to be imported before instances of its class can be committed or
            // queried.
            provider.ImportSchema(connection, schema, Bentley.Collections.ExtendedParameters.Create());

            var instance = pump.CreateInstance();
            instance["Tag"].StringValue = "P-1";
            var changeSet = new ChangeSet();
            changeSet.Add(instance, ChangeSetElementState.New);
            provider.CommitChangeSet(connection, changeSet, "", WriteModifiers.None, null, null, new Bentley.ECSystem.Operations.BatchExecutionController<IECInstance>(), Bentley.Collections.ExtendedParameters.Create());
            // Committing replaces the instance's id with a persistent one, the "DGNEC::" form
            // checked by the Utils test.
            Assert.True(Utils.IsPersistentId(instance.InstanceId));

            // two more on the line the file started with: an element's instances are all walked, not only its first
            foreach (var tag in new[] { "P-2", "P-3" })
            {
                var more = pump.CreateInstance();
                more["Tag"].StringValue = tag;
                // These are appended straight onto the file's first element, bypassing the change
                // set.
                unsafe { ECXAttributesManager.AppendInstance((IElementRef*)IElementRef.For(HostStandIn.Session.ActiveModel.Elements[0]), more, false); }
            }

            var found = provider.ExecuteQuery(connection, new ECQuery(pump), -1, LoadModifiers.None, Bentley.Collections.ExtendedParameters.Create()).ElementsInAllPages.ToList();
            // Result order is not part of the check, so tags are sorted before comparing.
            Assert.Equal(new[] { "P-1", "P-2", "P-3" }, found.Select(i => i["Tag"].StringValue).OrderBy(t => t));
            var other = new ECQuery(pump);
            // No stored tag equals "P-4", so this where clause must yield an empty result.
            other.WhereClause.Add(new PropertyExpression(RelationalOperator.EQ, pump["Tag"], "P-4"));
            Assert.Empty(provider.ExecuteQuery(connection, other, -1, LoadModifiers.None, Bentley.Collections.ExtendedParameters.Create()).ElementsInAllPages);
            DgnECRepositoryConnectionProvider.GetInstance().Close(connection, null);
        }

        // Job 2: a query ordered by a property sorts plain numbers before text (by value among themselves); with natural
        // sorting, runs of digits in text (here Arabic-Indic ones) compare by their value.
        [Fact]
        public void OrderedQuerySortsNumbersAndDigitRuns()
        {
            HostStandIn.Session.ActiveFile = HostStandIn.DesignFile.Parse("model Default\n", "ordered.dgn");
            var schema = new ECSchema("Ordered", 1, 0, "od");
            foreach (var name in new[] { "Pump", "Valve" })
            {
                var ecClass = new ECClass(name);
                ecClass.Add(new ECProperty("Tag", Bentley.ECObjects.ECObjects.StringType));
                schema.AddClass(ecClass);
            }
            var onlyECXAttributes = Bentley.Collections.ExtendedParameters.Create("ExtensionsFilter", new List<string> { "Bentley.DGNECPlugin.ECXAttributesExtension" });
            var connection = DgnECRepositoryConnectionProvider.GetInstance().Open(new ECSession(), "", new DgnECConnectionOptions { AllowEditing = true }.ConnectionInfoObject, onlyECXAttributes);
            var provider = DgnECPersistenceProvider.GetInstance();
            provider.ImportSchema(connection, schema, Bentley.Collections.ExtendedParameters.Create());
            // Commits one instance per tag and queries them back ordered ascending by Tag. When
            // natural is set, a NATURAL_SORTED_QUERY extended-data flag is added to the query.
            string[] Sorted(string className, bool natural, params string[] tags)
            {
                var changeSet = new ChangeSet();
                foreach (var tag in tags)
                {
                    var instance = schema.GetClass(className).CreateInstance();
                    instance["Tag"].StringValue = tag;
                    changeSet.Add(instance, ChangeSetElementState.New);
                }
                provider.CommitChangeSet(connection, changeSet, "", WriteModifiers.None, null, null, new Bentley.ECSystem.Operations.BatchExecutionController<IECInstance>(), Bentley.Collections.ExtendedParameters.Create());
                var query = new ECQuery(schema.GetClass(className));
                query.OrderBy.Add("Tag", true);
                if (natural)
                    query.ExtendedDataValueSetter["NATURAL_SORTED_QUERY"] = true;
                return provider.ExecuteQuery(connection, query, -1, LoadModifiers.None, Bentley.Collections.ExtendedParameters.Create()).ElementsInAllPages.Select(i => i["Tag"].StringValue).ToArray();
            }
            // Plain sorting: "2" and "10" are whole numbers and order by value, and "1a" is text,
            // so it comes after them.
            Assert.Equal(new[] { "2", "10", "1a" }, Sorted("Pump", false, "1a", "2", "10"));
            // Natural sorting: the digit run two sorts before the digit run ten even though the
            // text differs only after the same first letter. A separate class keeps these
            // instances apart from the Pump ones.
            Assert.Equal(new[] { "\u0645-\u0662", "\u0645-\u0661\u0660" }, Sorted("Valve", true, "\u0645-\u0661\u0660", "\u0645-\u0662"));
            DgnECRepositoryConnectionProvider.GetInstance().Close(connection, null);
        }

        // Job 3: the default strategy handles its schemas; ordered relationships are "Ordered" ones whose ordered end is many.
        [Fact]
        public void DefaultStrategyHandlesItsSchemasAndOrderedRelationships()
        {
            var schema = new ECSchema("Plant", 1, 0, "p");
            var item = new ECClass("Item");
            schema.AddClass(item);
            var parts = new ECRelationshipClass("ItemHasOrderedParts");
            parts.Source.Add(item);
            parts.Target.Add(item);
            // The source end has an upper limit of 1 and the target end is left open, so only the
            // target end counts as ordered.
            parts.Source.UpperLimit = 1;
            schema.AddClass(parts);
            var plain = new ECRelationshipClass("ItemHasParts");
            // Same source limit as parts, but no "Ordered" in the name, so neither end is ordered.
            plain.Source.UpperLimit = 1;
            schema.AddClass(plain);

            var strategy = new DefaultPersistenceStrategy(new IECSchema[] { schema });
            Assert.True(strategy.SupportsSchema(schema));
            Assert.False(strategy.SupportsSchema(new ECSchema("Other", 1, 0, "o")));
            Assert.True(strategy.IsECRelationshipTargetOrdered(parts));
            Assert.False(strategy.IsECRelationshipSourceOrdered(parts));
            Assert.False(strategy.IsECRelationshipTargetOrdered(plain));

            // only the relationships of a schema a relationship-persisting strategy handles are stored as ECXAttributes
            var loose = new ECSchema("Loose", 1, 0, "l");
            // This has the same name as plain but lives in a schema no strategy handles, so the
            // answer depends on the schema, not the name.
            var looseParts = new ECRelationshipClass("ItemHasParts");
            loose.AddClass(looseParts);
            Assert.True(DgnECPersistence.IsECXRelationship(new DirectedRelationship(parts, RelatedInstanceDirection.Forward)));
            Assert.False(DgnECPersistence.IsECXRelationship(new DirectedRelationship(looseParts, RelatedInstanceDirection.Forward)));
        }

        // Job 4: a relationship set keeps the element paths of its blocks by key, ordered sets also by order id.
        [Fact]
        public void RelationshipBlockSetKeepsItsPathsByKeyAndOrder()
        {
            var set = New("RelationBlockSetCache", 7u);
            // A block tied to the set, which is passed in so descriptors can point back to it.
            var block = New("RelationBlockCache", 7u, null, 0u, 0u, 0u, true, set, false, false);
            Call(set, "AddBlock", block, null);
            // Builds a descriptor for an instance key and order id on the shared block.
            object Pep(string key, uint order) => New("PepDescriptor", key, 0, 0u, 10u, new ECXRelationshipOrderId(order), null, block);
            var second = Pep("DGNEC::m0-2", 2);
            Call(set, "AddPep", second);
            // Order 2 is added before order 1, yet the order-id map lists 1 then 2, so it keeps
            // its keys sorted.
            Call(set, "AddPep", Pep("DGNEC::m0-1", 1));

            // This is the set's own dictionary, not a copy, so the later count reflects the
            // removal.
            var byOrder = (System.Collections.IDictionary)set.GetType().GetProperty("PepByOrderId").GetValue(set);
            Assert.Equal(new uint[] { 1, 2 }, byOrder.Keys.Cast<ECXRelationshipOrderId>().Select(o => o.Value));
            // Removal clears the descriptor from both the key lookup and the order map.
            Call(set, "RemovePep", second);
            Assert.Equal(new[] { "DGNEC::m0-1" }, ((IEnumerable<string>)Call(set, "GetRelatedInstanceIds")).ToArray());
            Assert.Single(byOrder.Keys.Cast<object>());
        }

        /// <summary>
        /// The smallest adapter: a fixed extension name and label, and no cleanup work when a
        /// connection closes.
        /// </summary>
        sealed class TestAdapter : StrategyAdapterForPropertyEnabler
        {
            protected override string ExtensionName => "ECXAttributes";
            protected override string EnablerDisplayLabel => "Test Items";
            protected override void CloseConnectionPreCleanUp() { }
            protected override void CloseConnectionPostCleanUp() { }
        }

        // Job 7: a strategy adapter registers itself (once) as an element property enabler named after its class.
        [Fact]
        public void StrategyAdapterRegistersOnceWithThePropertyManager()
        {
            // the host's property manager has its enabler list (MicroStation registers its own enablers first)
            var enablers = typeof(PropertyManager).GetField("m_elementPropertyEnablers", All);
            if (enablers.GetValue(PropertyManager.Instance) == null)
                enablers.SetValue(PropertyManager.Instance, new List<IPropertyEnabler>());
            // The first adapter is constructed and discarded; only the second is expected in the
            // list, so a second construction does not add another entry.
            new TestAdapter();
            var adapter = new TestAdapter();
            var registered = PropertyManager.Instance.ElementPropertyEnablers.OfType<TestAdapter>().ToList();
            Assert.Same(adapter, Assert.Single(registered));
            Assert.Equal("TestAdapter", adapter.Name);
            Assert.Equal("Test Items", adapter.DisplayLabel);
        }

        // Job 8: the model header gatherer keeps the instances of the source schema's classes the map transforms.
        [Fact]
        public void ModelHeaderGathererKeepsTheInstancesOfTransformedClasses()
        {
            var schema = new ECSchema("Plant", 1, 0, "p");
            var moved = new ECClass("Moved");
            var kept = new ECClass("Kept");
            schema.AddClass(moved);
            schema.AddClass(kept);
            // An update map from the schema: Moved requires a transform and Kept does not.
            var map = new SchemaMap { SourceSchemaFullName = schema.FullName, MappingType = MappingType.Update };
            map.ClassMaps["Moved"] = new ClassMap { SourceClassName = "Moved", RequiresTransform = true };
            map.ClassMaps["Kept"] = new ClassMap { SourceClassName = "Kept", RequiresTransform = false };

            var gatherer = New("ModelHeaderInstanceGatherer", map, schema);
            // The callback is fed one instance of each class; only the instance whose class map
            // requires a transform is kept.
            Call(gatherer, "CollectModelHeaderInstancesCallback", Instance(moved, "1"), null);
            Call(gatherer, "CollectModelHeaderInstancesCallback", Instance(kept, "2"), null);
            var gathered = (IEnumerable<IECInstance>)gatherer.GetType().GetProperty("Instances").GetValue(gatherer);
            Assert.Equal(new[] { "1" }, gathered.Select(i => i.InstanceId));
        }

        // Job 9: the dump sorts collected instances by the properties asked for.
        [Fact]
        public void DumpSortsInstancesByTheAskedProperty()
        {
            var ecClass = new ECClass("Tag");
            ecClass.Add(new ECProperty("Number", Bentley.ECObjects.ECObjects.StringType));
            var b = Instance(ecClass, "b");
            b["Number"].StringValue = "2";
            var a = Instance(ecClass, "a");
            a["Number"].StringValue = "1";
            // A static internal method, reached by passing the Type. Instance b ("2") is listed
            // before a ("1"), and sorting by Number puts a first.
            var sorted = (IList<IECInstance>)Call(typeof(Dumper), "GetSortedInstances", new[] { "Number" }, new List<IECInstance> { b, a });
            Assert.Equal(new[] { "a", "b" }, sorted.Select(i => i.InstanceId));
            // A connection not made by this plugin is rejected with an ArgumentException.
            Assert.Throws<ArgumentException>(() => Dumper.DumpXml(new RepositoryConnection("not dgn")));
        }

        // Job 10: the Utils helpers 014 and 016 call on ECInstanceIds.
        [Fact]
        public void UtilsRecognizePersistentIdsAndLocalKeys()
        {
            Assert.True(Utils.IsPersistentId("DGNEC::m0-1A"));
            // Without the "DGNEC::" prefix an id is not persistent, and null is not either.
            Assert.False(Utils.IsPersistentId("m0-1A"));
            Assert.False(Utils.IsPersistentId(null));
            // The local key is joined on with "::" and read back by GetLocalKey.
            var withKey = Utils.AppendLocalKey("DGNEC::m0-1A", "3");
            Assert.Equal("DGNEC::m0-1A::3", withKey);
            Assert.Equal("3", Utils.GetLocalKey(withKey));
        }
    }
}
