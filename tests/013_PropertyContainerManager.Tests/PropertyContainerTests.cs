/*
 * Checks the property container framework on its own, with no host session. A manager forwards a
 * container's changes to its events and to a view. A container builds an instance of its named
 * class and makes its schema locatable. Serialization commits a repository change set. View and
 * ToolStates are minimal implementations of the interfaces the manager takes, and Schema builds a
 * one-class schema under a name each test picks, so the tests' schemas never clash when located.
 */
using System;
using System.Reflection;
using Bentley.ApplicationFramework;
using Bentley.ApplicationFramework.Interfaces;
using Bentley.EC.Persistence;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem.Repository;
using Xunit;
using EC = Bentley.ECObjects.ECObjects;

public class PropertyContainerTests
{
    // The view and tool-state container are handed in by the application that uses the framework.
    class View : IPropertyContainerView
    {
        /// <summary>
        /// These count the manager's Show and Close calls on this view, for the assertions to
        /// check.
        /// </summary>
        public int Shown, Closed;
        public IPropertyContainer PropertyContainer { get; set; }
        public IToolStateInstanceContainer ToolStateInstanceContainer { get; set; }
        public void Show() => Shown++;
        public void Close() => Closed++;
    }

    class ToolStates : IToolStateInstanceContainer
    {
        /// <summary>
        /// Lookups give null, and Add and Remove do nothing; the manager only has to pass this
        /// object on to the view.
        /// </summary>
        public IToolStateInstance this[string name] => null;
        public void Add(string name, IToolStateInstance toolStateInstance) { }
        public void Remove(string name) { }
    }

    static ECSchema Schema(string name)
    {
        // Version 1.0 matters, because the container test locates the schema by name and by
        // exactly that version.
        var schema = new ECSchema(name, 1, 0, "p");
        var valve = new ECClass("Valve");
        valve.Add(new ECProperty("SIZE", EC.DoubleType));
        schema.AddClass(valve);
        return schema;
    }

    [Fact]
    public void ManagerWiresContainerViewToolStatesAndCatalog()
    {
        // The container's class name Valve has to exist in the schema it is given, or the
        // assignment throws.
        var container = new ECPropertyContainer("Valve") { ECSchema = Schema("Wiring") };
        var view = new View();
        var states = new ToolStates();
        var manager = new PropertyContainerManager { PropertyContainerView = view, ToolStateInstanceContainer = states };
        int containerChanges = 0;
        IECPropertyValue changed = null;
        string catalogName = null;
        manager.PropertyContainerChanged += (s, e) => containerChanges++;
        manager.PropertyContainerValueChanged += (s, e) => changed = e.PropertyValue;
        manager.CatalogInstanceNameChanged += (s, e) => catalogName = e.CatalogInstanceName;

        // Assigning the container raises PropertyContainerChanged once and passes both the
        // container and the tool states to the view.
        manager.PropertyContainer = container;
        Assert.Equal(1, containerChanges);
        Assert.Same(container, view.PropertyContainer);
        Assert.Same(states, view.ToolStateInstanceContainer);

        // A value set inside the container's instance reaches PropertyContainerValueChanged
        // carrying the changed property.
        container.Instance["SIZE"].DoubleValue = 2.5;
        Assert.Equal(2.5, changed.DoubleValue);

        var catalog = new PropertyCatalogIdentifier();
        manager.CatalogIdentifier = catalog;
        // The catalog is renamed after it is assigned, and the manager still reports the new name,
        // so it follows the catalog it holds.
        catalog.CatalogName = "Gate";
        Assert.Equal("Gate", catalogName);

        manager.ShowView();
        Assert.Equal(1, view.Shown);
        var second = new View();
        // Replacing the view closes the old one once and hands the current container to the new
        // one.
        manager.PropertyContainerView = second;
        Assert.Equal(1, view.Closed);
        Assert.Same(container, second.PropertyContainer);

        // a replaced container no longer reaches the manager
        manager.PropertyContainer = new ECPropertyContainer("Valve") { ECSchema = Schema("Other") };
        // changed is cleared after the swap, so a null here shows that the old container raised
        // nothing.
        changed = null;
        container.Instance["SIZE"].DoubleValue = 4;
        Assert.Null(changed);

        // Dispose closes the current view, the second one, once.
        manager.Dispose();
        Assert.Equal(1, second.Closed);
    }

    [Fact]
    public void ContainerCreatesInstanceOfItsClassAndLocatesItsSchema()
    {
        var schema = Schema("Located");
        // Pump is not in the schema, so assigning the schema throws
        // ClassDoesNotExistInSchemaException.
        Assert.Throws<ClassDoesNotExistInSchemaException>(() => new ECPropertyContainer("Pump").ECSchema = schema);

        var container = new ECPropertyContainer("Valve");
        int schemaChanges = 0, instanceChanges = 0;
        container.ECSchemaChanged += (s, e) => schemaChanges++;
        container.ECInstanceChanged += (s, e) => instanceChanges++;
        // Setting the schema raises ECSchemaChanged once, makes the schema locatable by exact name
        // and version, and creates a Valve instance.
        container.ECSchema = schema;
        Assert.Equal(1, schemaChanges);
        Assert.Same(schema, EC.LocateSchema("Located", 1, 0, SchemaMatchType.Exact, null, null));
        Assert.Equal("Valve", container.Instance.ClassDefinition.Name);

        var other = schema.GetClass("Valve").CreateInstance();
        // Assigning an instance replaces the one that was created and raises ECInstanceChanged
        // once.
        container.Instance = other;
        Assert.Equal(1, instanceChanges);
        Assert.Same(other, container.Instance);

        container.Dispose();   // a container done with no longer locates its schema
        Assert.Null(EC.LocateSchema("Located", 1, 0, SchemaMatchType.Exact, null, null));
    }

    [Fact]
    public void SerializeCommitsChangeSetAndReportsATerminatedBatch()
    {
        var container = new ECPropertyContainer("Valve") { ECSchema = Schema("Serialized") };
        var connection = new RepositoryConnection("plant");
        var changes = new ChangeSet();
        changes.Add(container.Instance);
        // nothing in the part creates it: its only constructor is private
        var serializer = (ECPropertySerialization)Activator.CreateInstance(typeof(ECPropertySerialization),
            BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { new PersistenceService(), connection, changes }, null);
        container.Serialization = serializer;

        var manager = new PropertyContainerManager { PropertyContainer = container };
        // Serialize commits the change set holding the container's instance to the connection.
        Assert.True(manager.Serialize());
        Assert.Contains(container.Instance, connection.Instances);

        connection.Close();
        // Once the connection is closed, both the serializer and the manager report false.
        Assert.False(serializer.Serialize());
        Assert.False(manager.Serialize());
    }
}
