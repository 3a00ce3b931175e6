using System.IO;
using System.Linq;
using Bentley;
using Bentley.Internal.MicroStation;
using Bentley.MicroStation.Templates.Support;
using HostStandIn;
using Xunit;
using Session = HostStandIn.Session;

// Job 4: the UI extender's tools: a tool made with the default tool data, activated through the template manager,
// makes its settings and locks the active ones and starts its command.
public class ToolActivationTests
{
    [Fact]
    public unsafe void ActivatedToolAppliesItsSettingsAndLocksAndStartsItsCommand()
    {
        NativeTemplateApiTests.LoadFile("");
        var tree = TemplateExtensionManager.ToolBoxDataTree;
        var tool = new ECXDataTreeNode(tree, "Place Wall", tree.CurrentFile, -1, false);
        TemplateExtensionManager.CreateDefaultToolData(tool);
        var instance = tool.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
        // Property paths are dotted through the NamedTool struct. Settings, locks and command are
        // set on the default tool data before activation.
        instance["NamedTool.Tool_Settings.Settings.GridUnit"].DoubleValue = 2.5;
        instance["NamedTool.Tool_Settings.Locks.Snap"].IntValue = 1;
        instance["NamedTool.ProcessingData.CmdString"].StringValue = "PLACE SMARTLINE";

        var output = new StringWriter();
        // Output is redirected so the started command can be seen, then restored before the
        // checks.
        Session.Out = output;
        // The snap lock is cleared first, so the assert shows activation turned it on.
        Locks.SnapLockEnabled = false;
        Assert.Equal(0, TemplateExtensionManager.ActivateToolInstance(tool));
        Session.Out = System.Console.Out;

        Assert.Equal(2.5, Settings.GridUnits);
        Assert.True(Locks.SnapLockEnabled);
        Assert.Contains("PLACE SMARTLINE", output.ToString());
    }

    // Job 5: tool boxes opened by their path hash (as the native task navigation asks), accelerators shown as text.
    [Fact]
    public unsafe void ToolBoxIsOpenedByItsPathHashAndAcceleratorsReadAsText()
    {
        NativeTemplateApiTests.LoadFile("");
        var tree = TemplateExtensionManager.ToolBoxDataTree;
        var toolBox = new ECXDataTreeNode(tree, "Walls", tree.CurrentFile, -1, true);

        var output = new StringWriter();
        Session.Out = output;
        // The tool box is looked up by its path hash rather than its name. The message shows it
        // opened in view 2, the view passed here.
        ToolBoxManager.LoadToolBoxTreeModelByPathHash(toolBox.PathHash, 2, false);
        Session.Out = System.Console.Out;
        Assert.Contains("Tool box Walls opened in view 2", output.ToString());

        // Modifier flags are ORed with the key character, and the result reads as modifiers joined
        // by '+' ahead of the key.
        Assert.Equal("Ctrl+Shift+S", ToolBoxManager.ConvertAcceleratorToString(0x0800 | 0x1000 | 'S'));
        Assert.Equal("Alt+1", ToolBoxManager.ConvertAcceleratorToString(0x0400 | '1'));
    }

    // Menus: a menu of the active file is merged into MicroStation's menu bar after the menu it names.
    [Fact]
    public unsafe void FileMenuIsMergedIntoTheMenuBarAfterItsRelativeMenu()
    {
        NativeTemplateApiTests.LoadFile("");   // the active file's tool boxes say whether its menus count
        var tree = TemplateExtensionManager.MenuDataTree;
        var menu = new ECXDataTreeNode(tree, "Reports", tree.CurrentFile, -1, true);
        // This instance makes the node an AppMenu placed relative to the menu named "Tools".
        var instance = TemplateExtensionManager.GetSchemaByClassName(BaseUIExtender.BaseClassName).GetClass(BaseUIExtender.BaseClassName).CreateInstance();
        instance["UIType"].StringValue = "AppMenu";
        instance["AppMenu.ModificationData.RelativeItem"].StringValue = "Tools";
        menu.ECInstanceList.Add(instance);

        // Rebuilding merges the file's menus into the "__MicroStation__" entry, which stands for
        // the menu bar.
        TemplateExtensionManager.ConstructMenuDataTree();
        var bar = tree.GetFileEntryByName("__MicroStation__").Nodes.Cast<ECXDataTreeNode>().Select(n => n.Name).ToList();
        Assert.Equal(bar.IndexOf("Tools") + 1, bar.IndexOf("Reports"));
        // The cached menu data is shared, so it is cleared to keep the merged Reports menu out of
        // later tests.
        TemplateExtensionManager.ClearCachedMenuData();
    }
}
