using System;
using System.IO;
using Bentley.ECObjects.Instance;
using Bentley.MicroStation.MaterialControl;
using Xunit;

public class MaterialControlTests
{
    class StateIO : ApplicationStateIO
    {
        public static Stream Open(string name) => OpenDefaultStream(name, false, null);
    }

    static string UseFreshAppData()
    {
        var dir = Path.Combine(Path.GetTempPath(), "h4-material-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Bentley.General.Switchboard.StandardFileLocations.LocalUserApplicationDataPath = dir;
        return dir;
    }

    // job 1: the picker lays itself out from the system metrics, which only the native user32 gives
    [Fact]
    public void PickerLayoutNeedsNativeSystemMetrics()
    {
        UseFreshAppData();
        Assert.Throws<EntryPointNotFoundException>(() => new MaterialSpecificationControl((IMaterialControlUser)null));
    }

    // job 2: the list/icon view choice is saved to MaterialControlState.xml (in prefs/ where that exists) and read back
    [Fact]
    public void ViewChoiceIsKeptInTheStateFile()
    {
        var dir = UseFreshAppData();
        Directory.CreateDirectory(Path.Combine(dir, "prefs"));
        var state = new MaterialControlState();
        Assert.Equal(0, state.DisplayAsListView);
        state.DisplayAsListView = 1;
        state.Save();
        Assert.True(File.Exists(Path.Combine(dir, "prefs", "MaterialControlState.xml")));
        Assert.Equal(1, new MaterialControlState().DisplayAsListView);
    }

    // job 2: binary state files round-trip; an empty or missing file, or broken XML, reads as no instance
    [Fact]
    public void StateFilesReadBackOrReadAsNothing()
    {
        var dir = UseFreshAppData();
        var schema = new MaterialControlState().Schema;
        var instance = schema.GetClass("State").CreateInstance();
        instance["ShowListView"].IntValue = 7;
        ApplicationStateIO.WriteToBinaryStream("Bin", instance);
        Assert.Equal(7, ApplicationStateIO.ReadFromBinaryStream("Bin", schema)["ShowListView"].IntValue);
        StateIO.Open("Empty").Close();
        Assert.Null(ApplicationStateIO.ReadFromBinaryStream("Empty", schema));
        Assert.Null(ApplicationStateIO.ReadFromBinaryStream("Missing", schema));
        File.WriteAllText(Path.Combine(dir, "Broken.xml"), "<State");
        Assert.Null(ApplicationStateIO.ReadFromXMLStream("Broken", schema));
    }
}
