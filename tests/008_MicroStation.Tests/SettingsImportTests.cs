using System.IO;
using Bentley;
using Bentley.ECObjects.Instance;
using Bentley.MicroStation.Templates.Support;
using HostStandIn;
using Xunit;
using Session = HostStandIn.Session;

// Settings Manager import: a settings file's group becomes a template group and a tool box of the active file, each of
// its components an element template holding its settings and a tool that places it (as "host setmgr import" does).
public class SettingsImportTests
{
    [Fact]
    public unsafe void SettingsGroupsBecomeTemplatesAndToolBoxes()
    {
        var path = Path.Combine(Path.GetTempPath(), "h34-walls.stg");
        // One group and one component. Level and color become the template's settings, and command
        // becomes the tool's command string.
        File.WriteAllText(path, "group Walls\ncomponent Exterior level=Walls color=3 command=\"PLACE SMARTLINE\"\n");
        NativeTemplateApiTests.LoadFile("");
        Assert.Equal(ReturnStatus.Success, new SetmgrImporter().ImportSettingsFromFile(path));
        // The template and the tool share the path group\component.
        var template = TemplateExtensionManager.ElementTemplateDataTree.FindNodeByPath("Walls\\Exterior", null);
        var levels = (IECArrayValue)template.GetECInstanceByClassName(BaseElementParamsExtender.BaseClassName)["Levels"];
        Assert.Equal("Walls", ((IECStructValue)levels[0])["Value"].StringValue);
        var tool = TemplateExtensionManager.ToolBoxDataTree.FindNodeByPath("Walls\\Exterior", null).GetECInstanceByClassName(BaseUIExtender.BaseClassName);
        Assert.Equal("PLACE SMARTLINE", tool["NamedTool.ProcessingData.CmdString"].StringValue);
        Assert.Equal("Walls\\Exterior", tool["NamedTool.ProcessingData.TemplatePath"].StringValue);
        // A file that does not exist gives Error instead of an exception.
        Assert.Equal(ReturnStatus.Error, new SetmgrImporter().ImportSettingsFromFile(path + ".missing"));
    }
}
