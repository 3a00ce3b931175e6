using System.IO;
using System.Linq;
using System.Windows.Forms;
using Bentley.MicroStation.Templates.Support;
using HostStandIn;
using Xunit;
using Session = HostStandIn.Session;

// Job 8: icons: a vector icon is a model of the design file named after it; the icon editor's list shows them.
public class IconEditorTests
{
    [Fact]
    public unsafe void NewVectorIconIsMadeOnceAndListedByTheIconEditor()
    {
        // The file name is fixed, so every run overwrites the same temp file before it is opened
        // as the active design file.
        var path = Path.Combine(Path.GetTempPath(), "h14-icons.dgn.txt");
        File.WriteAllText(path, "element Line id=1 0,0 1,1");
        Session.OpenDesignFile(path);
        // The template manager is pointed at the newly opened file first, because the icon helpers
        // work on the active file.
        TemplateExtensionManager.Instance.SetActiveDgnFile(Bentley.DgnFile.For(Session.ActiveFile));

        // The order matters. The first generate returns 0 and makes the "Wall" model, and the
        // import puts one placeholder element into it. A second generate for the same name then
        // returns nonzero.
        Assert.Equal(0, VectorIconHelper.GenerateIconModelFromSeed("Wall"));
        Assert.Equal(0, VectorIconHelper.ImportPlaceHolderIcon("Wall"));
        Assert.NotEqual(0, VectorIconHelper.GenerateIconModelFromSeed("Wall"));   // the icon exists already
        Assert.True(VectorIconHelper.ModelExistsInActiveFile("Wall"));
        Assert.Single(Session.ActiveFile.Models.Single(m => m.Name == "Wall").Elements);

        // RefreshListView fills the list from the active file's icon models, so it shows exactly
        // the one name "Wall".
        var editor = new IconEditorControl(null);
        editor.RefreshListView();
        var list = (ListView)editor.Controls.Find("IconListView", true)[0];
        Assert.Equal(new[] { "Wall" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
    }

    // Job 13: a tool's Icon row ("host namedtool edit PATH NamedTool.Icon"): the pane hands IconSpecificationEditor the
    // struct value; the icon picked in its dialog's list of the file's icons is written to the tool.
    [Fact]
    public void IconPickedInTheSpecificationEditorIsWrittenToTheTool()
    {
        var path = Path.Combine(Path.GetTempPath(), "h48-icons.dgn.txt");
        File.WriteAllText(path, "model Default\nmodel Hinge\n");
        NativeTemplateApiTests.LoadFile(File.ReadAllText(path), path);
        var tree = TemplateExtensionManager.ToolBoxDataTree;
        var tool = new ECXDataTreeNode(tree, "Door", tree.CurrentFile, -1, false);
        TemplateExtensionManager.CreateDefaultToolData(tool);
        var icon = (Bentley.ECObjects.Instance.IECStructValue)tool.GetECInstanceByClassName(BaseUIExtender.BaseClassName)["NamedTool.Icon"];
        Host.Program.GiveAnswer("OK IconListView=Hinge");
        using (Host.Program.Answering())
            Assert.True(Bentley.MicroStation.WinForms.ECPropertyPane.ElementPropertyPane.EditValue(icon));
        Assert.Equal("Hinge", icon["BitMapIcon.BitMapName"].StringValue);
    }

    // The icon source saved last time (ApplicationState.IconSelectorComboIndex) is no longer in the list: the dialog
    // still opens.
    [Fact]
    public void DialogOpensWhenTheSavedIconSourceIsGone()
    {
        NativeTemplateApiTests.LoadFile("");
        TemplateExtensionManager.ApplicationState.IconSelectorComboIndex = 99;
        try
        {
            using (var dialog = new IconSpecificationEditorDialog())
                Assert.NotNull(dialog);
        }
        finally
        {
            TemplateExtensionManager.ApplicationState.IconSelectorComboIndex = 0;
        }
    }
}
