using System;
using Bentley;
using Bentley.Internal.MicroStation;
using Bentley.MicroStation.Templates.Support;
using Bentley.Ustn.Element;
using HostStandIn;
using Xunit;
using Session = HostStandIn.Session;

// Jobs 1-3: element templates kept as data nodes of the active file, made from the active settings by the
// element-parameters extender, applied to an element and compared with it (as "host template ..." does).
public class ElementTemplateTests
{
    static unsafe ECXDataTreeNode NewTemplate(string name)
    {
        // Registered only when absent, because every test calls this and the manager keeps the
        // extender between tests.
        if (null == TemplateExtensionManager.GetCustomizeExtenderByClassName(BaseElementParamsExtender.BaseClassName))
            TemplateExtensionManager.Instance.AddTemplateExtender(new BaseElementParamsExtender());
        var activeFile = DgnFile.For(Session.ActiveFile);
        // The manager must know the active file before the tree is loaded from it and before the
        // node is tied to tree.CurrentFile.
        TemplateExtensionManager.Instance.SetActiveDgnFile(activeFile);
        var tree = TemplateExtensionManager.ElementTemplateDataTree;
        TemplateExtensionManager.LoadDataTree(tree, activeFile, false, false);
        var node = new ECXDataTreeNode(tree, name, tree.CurrentFile, -1, false);
        // Default data is taken from the active settings at this moment, so tests set Settings
        // before calling.
        TemplateExtensionManager.CreateDefaultTemplateData(node);
        // A zero result from the write is the expected success value.
        Assert.Equal(0, node.WriteToDesignFile(false));
        return node;
    }

    [Fact]
    public unsafe void TemplateFromActiveSettingsIsAppliedToAnElementAndCompared()
    {
        Session.ActiveFile = DesignFile.Parse("element Line id=7 0,0 1,1");
        // These settings are captured into the template by NewTemplate below and then applied to
        // the line.
        Settings.LevelName = "Walls";
        Settings.ActiveColor = 3;
        Settings.LineWeight = 2;
        var template = NewTemplate("Wall");

        var element = Session.ActiveModel.Find(7);
        var handle = new EditElemHandle((IElementRef*)IElementRef.For(element), Mdl.ModelRefOf(element.Model));
        // Applying the template copies its level, color and weight onto the element.
        Assert.True(TemplateExtensionManager.ApplySymbologyToElement(&handle, template));
        Assert.Equal(("Walls", 3, 2), (element.Level, element.Color, element.Weight));
        // The element records the template's ElementID, which is how the template's name "Wall" is
        // found from the element.
        TemplateReferenceAttributes.Set(IElementRef.For(element), template.ElementID);
        Assert.Equal("Wall", Bentley.Internal.MicroStation.Elements.Element.FromRecord(element).ReferencedTemplate);   // as 010's pane shows it

        // The standards report names the template, its file and the values that differ.
        var check = new ElemHandle((IElementRef*)IElementRef.For(element), null);
        string report = "";
        bool fixable = false;
        // False means no difference: the element was just given the template's values.
        Assert.False(TemplateExtensionManager.Instance.CompareElementData(&check, template, ref report, null, ref fixable));
        element.Weight = 5;
        // After the weight is changed to 5, the comparison reports a difference that can be fixed
        // by reapplying the template.
        Assert.True(TemplateExtensionManager.Instance.CompareElementData(&check, template, ref report, null, ref fixable));
        Assert.True(fixable);
        // The report names the template and its source file; a file parsed without a name is
        // "untitled.dgn".
        Assert.Contains("<Row name=\"Wall\" source=\"untitled.dgn\" />", report);
        Assert.Contains("<ActualValue>5</ActualValue><ExpectedValue>2</ExpectedValue>", report);
        // With this filter argument the weight difference is not reported, so the result is false
        // again.
        Assert.False(TemplateExtensionManager.Instance.CompareElementData(&check, template, ref report, "BaseElementParams_Level|", ref fixable));
    }

    [Fact]
    public unsafe void TemplatesAreReadBackFromTheFilesDataNodes()
    {
        Session.ActiveFile = DesignFile.Parse("");
        Settings.LevelName = "Doors";
        var written = NewTemplate("Door");

        var tree = TemplateExtensionManager.ElementTemplateDataTree;
        // Reloading reads the template back from the file's data nodes; the count is 1 here for
        // the one template written.
        Assert.Equal(1, tree.ReLoadFileData(tree.CurrentFile));
        var read = tree.FindNodeByPath("Door", null);
        // A different node object with the same element id, so it was rebuilt from stored data and
        // not reused from the cache.
        Assert.NotSame(written, read);
        Assert.Equal(written.ElementID, read.ElementID);
        var instance = read.GetECInstanceByClassName(BaseElementParamsExtender.BaseClassName);
        // The level name is kept as the Value of the first struct in the Levels array.
        var levels = (Bentley.ECObjects.Instance.IECArrayValue)instance["Levels"];
        Assert.Equal("Doors", ((Bentley.ECObjects.Instance.IECStructValue)levels[0])["Value"].StringValue);
    }

    // Templates gathered into a list of no owner (as the merged task list gathers its tasks) sort by their tree.
    [Fact]
    public void TemplatesGatheredIntoAListOfTheirOwnAreSorted()
    {
        Session.ActiveFile = DesignFile.Parse("");
        var door = NewTemplate("Door");
        var wall = NewTemplate("Wall");
        var gathered = new ECXDataTreeNodeCollection();
        // Added in reverse order; sorting must put Door before Wall.
        gathered.AddOrphan(wall);
        gathered.AddOrphan(door);
        gathered.SortDataNodes();
        Assert.Same(door, gathered[0]);
        Assert.Same(wall, gathered[1]);
    }

    // Job 9: the customize XML export and import: a file's templates written as XML and read into another file.
    [Fact]
    public unsafe void TemplatesExportedAsXmlAreImportedIntoAnotherFile()
    {
        Session.ActiveFile = DesignFile.Parse("");
        Settings.LevelName = "Stairs";
        NewTemplate("Stair");
        var tree = TemplateExtensionManager.ElementTemplateDataTree;
        var text = new System.IO.StringWriter();
        var writer = new System.Xml.XmlTextWriter(text);
        tree.ExportDataToXml(writer, false);
        // Without the flush, the StringWriter may not yet hold all of the XML.
        writer.Flush();

        Session.ActiveFile = DesignFile.Parse("");
        var otherFile = DgnFile.For(Session.ActiveFile);
        TemplateExtensionManager.Instance.SetActiveDgnFile(otherFile);
        // A new empty file with the tree reloaded from it, so "Stair" must be absent before the
        // import.
        TemplateExtensionManager.LoadDataTree(tree, otherFile, false, false);
        Assert.Null(tree.FindNodeByPath("Stair", tree.CurrentFile));
        var xml = new System.Xml.XmlDocument();
        xml.LoadXml(text.ToString());
        // The import recreates the template, with its level, in the new file.
        tree.ProcessImportDataFromXmlNode(tree.CurrentFile, xml.DocumentElement, true, 0);

        var imported = tree.FindNodeByPath("Stair", tree.CurrentFile);
        var levels = (Bentley.ECObjects.Instance.IECArrayValue)imported.GetECInstanceByClassName(BaseElementParamsExtender.BaseClassName)["Levels"];
        Assert.Equal("Stairs", ((Bentley.ECObjects.Instance.IECStructValue)levels[0])["Value"].StringValue);
    }

    // Job 10: the template reference editor's drop-down lists the file's templates; the one clicked is the value.
    [Fact]
    public void TemplateRefEditorGivesTheTemplatePickedInItsTree()
    {
        Session.ActiveFile = DesignFile.Parse("");
        NewTemplate("Wall");
        NewTemplate("Door");
        var tool = new Bentley.ECObjects.Schema.ECClass("Tool");
        tool.Add(new Bentley.ECObjects.Schema.ECProperty("TemplatePath", Bentley.ECObjects.ECObjects.StringType));
        var value = tool.CreateInstance()["TemplatePath"];
        // The current value is "Wall" and the simulated click picks "Door", which the editor must
        // return; Listed records the order the drop-down showed.
        var picker = new TreePicker { Pick = "Door" };
        Assert.Equal("Door", new TemplateRefEditor().EditValue(null, picker, "Wall", value, null));
        Assert.Equal(new[] { "Wall", "Door" }, picker.Listed);
    }

    // The user's click on the node named Pick in the drop-down's tree.
    class TreePicker : IServiceProvider, System.Windows.Forms.Design.IWindowsFormsEditorService
    {
        public string Pick;
        public string[] Listed;
        /// <summary>
        /// Returns itself for any service type, so the editor receives this object as its editor
        /// service.
        /// </summary>
        public object GetService(Type serviceType) => this;
        public void CloseDropDown() { }
        public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.Form dialog) => System.Windows.Forms.DialogResult.Cancel;
        public void DropDownControl(System.Windows.Forms.Control control)
        {
            // Searches the drop-down's child controls recursively for the tree by its control
            // name.
            var tree = (System.Windows.Forms.TreeView)control.Controls.Find("m_tvTreeView", true)[0];
            var nodes = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<System.Windows.Forms.TreeNode>(tree.Nodes));
            Listed = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(nodes, n => n.Text));
            var node = System.Array.Find(nodes, n => n.Text == Pick);
            // Calls the tree's protected click handler by reflection, as a left click on the named
            // node would.
            typeof(System.Windows.Forms.TreeView).GetMethod("OnNodeMouseClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(tree, new object[] { new System.Windows.Forms.TreeNodeMouseClickEventArgs(node, System.Windows.Forms.MouseButtons.Left, 1, 0, 0) });
        }
    }
}
