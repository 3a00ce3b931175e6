/*
 * Checks that VectorIconHelper reads its icon render settings from an XML file whose path is given
 * through a config variable. Each test writes the XML into a fresh temporary directory and makes
 * the active design file define ICONDIR as that directory. It then passes a $(ICONDIR) path to
 * LoadRenderSettingsFile. The loaded values are read afterwards from the helper's static
 * properties, so they outlive the call.
 */
using System.IO;
using Bentley.MicroStation.Templates.Support;
using HostStandIn;
using Xunit;

// Job 14: the render settings for vector icons, read from the XML file a config variable names.
public class VectorIconSettingsTests
{
    [Fact]
    public void RenderSettingsAreReadFromTheConfiguredFile()
    {
        // A GUID in the directory name keeps each run's files apart from other runs and from the
        // other test.
        var dir = Path.Combine(Path.GetTempPath(), "h5-icons-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "render.xml"),
            "<VectorIcons><RenderSettings><rayContrast>2.5</rayContrast><renderMode>7</renderMode></RenderSettings>" +
            "<ValidIconModelDescriptions><ModelDescription>Toolbar</ModelDescription></ValidIconModelDescriptions>" +
            "<RenderLevels><level>Icons</level></RenderLevels></VectorIcons>");
        Session.ActiveFile = DesignFile.Parse("config ICONDIR = " + dir);

        // A path whose file does not exist returns 32768, while the existing file returns 0; the
        // good file is loaded after the failed one and still fills every value.
        Assert.Equal(32768, VectorIconHelper.LoadRenderSettingsFile("$(ICONDIR)/missing.xml"));
        Assert.Equal(0, VectorIconHelper.LoadRenderSettingsFile("$(ICONDIR)/render.xml"));
        Assert.Equal(2.5, VectorIconHelper.RayContrast);
        Assert.Equal(7, VectorIconHelper.RenderMode);
        Assert.Equal(new[] { "Toolbar" }, VectorIconHelper.IconModelDescriptions);
        Assert.Equal(new[] { "Icons" }, VectorIconHelper.RenderLevelNames);
    }

    // A size entry without the "default" element is read as not the default size.
    [Fact]
    public void SizeWithoutDefaultElementIsRead()
    {
        var dir = Path.Combine(Path.GetTempPath(), "h5-icons-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "sizes.xml"),
            "<VectorIcons><Sizes><size><width>24</width><height>24</height></size></Sizes></VectorIcons>");
        Session.ActiveFile = DesignFile.Parse("config ICONDIR = " + dir);

        Assert.Equal(0, VectorIconHelper.LoadRenderSettingsFile("$(ICONDIR)/sizes.xml"));
        // Assert.Single also checks that exactly one size entry was read from the Sizes element.
        var size = Assert.Single(VectorIconHelper.IconRenderSizes);
        Assert.Equal((24, 24, false), (size.Width, size.Height, size.UseByDefault));
    }
}
