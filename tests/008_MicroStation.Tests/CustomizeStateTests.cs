/*
 * Saves the Customize dialog's state to Customize.xml in the local application-data folder and
 * reads it back into a fresh CustomizeState.
 */
using System.IO;
using Bentley.General.Switchboard;
using Bentley.MicroStation.Templates.Support;
using HostStandIn;
using Xunit;

// Job 17: the Customize dialog's state, kept in the user's preferences folder.
public class CustomizeStateTests
{
    [Fact]
    public void StateIsSavedAndReadBack()
    {
        var folder = Path.Combine(Path.GetTempPath(), "h5-customize-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        StandardFileLocations.LocalUserApplicationDataPath = folder;
        // MS_VECTORICONOUTPUTDIR refers to ROOT, defined on the next config line, yet the default
        // icon folder still expands to /data/icons.
        Session.ActiveFile = DesignFile.Parse("config MS_VECTORICONOUTPUTDIR = $(ROOT)/icons\nconfig ROOT = /data");

        var state = new CustomizeState();
        Assert.Equal(0, state.TabIndex);
        Assert.Equal("/data/icons", state.VectorIconOuputDir);
        state.TabIndex = 3;
        state.ImportIconShapesIcoDirectory = "/ico";
        state.Save();

        Assert.True(File.Exists(Path.Combine(folder, "Customize.xml")));
        // A new instance reads the saved values rather than defaults.
        var again = new CustomizeState();
        Assert.Equal(3, again.TabIndex);
        Assert.Equal("/ico", again.ImportIconShapesIcoDirectory);
    }
}
