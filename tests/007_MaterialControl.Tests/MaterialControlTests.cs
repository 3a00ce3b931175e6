using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.MicroStation.MaterialControl;
using Xunit;

public class MaterialControlTests
{
    /// <summary>
    /// Subclassed only to reach OpenDefaultStream, which is used to create an empty state file.
    /// </summary>
    class StateIO : ApplicationStateIO
    {
        public static Stream Open(string name) => OpenDefaultStream(name, false, null);
    }

    static string UseFreshAppData()
    {
        // A fresh folder per test, so a state file written by another test cannot change what this
        // one reads.
        var dir = Path.Combine(Path.GetTempPath(), "h4-material-" + Guid.NewGuid().ToString("N"));
        Bentley.General.Switchboard.StandardFileLocations.LocalUserApplicationDataPath = dir;
        return dir;
    }

    class User : IMaterialControlUser
    {
        public MaterialSpecificationControl Control;
        public string Result;
        /// <summary>
        /// Records palette/material/override/button-clicked, for example "Woods/Walnut/True/False".
        /// </summary>
        public void Finished() => Result = $"{Control.PaletteName}/{Control.MaterialName}/{Control.Override}/{Control.OverrideButtonClicked}";
    }

    // opens the picker as the host's material editor does, on two palettes and an internal one
    static User Open(string material, string palette, bool overrideButtons = false)
    {
        // Palettes come from MATERIALPALETTE_<name> variables. A name starting with an underscore
        // is internal.
        HostStandIn.Session.ActiveFile = HostStandIn.DesignFile.Parse(
            "config MATERIALPALETTE_Woods = Oak;Pine;Walnut\nconfig MATERIALPALETTE_Metals = Steel;Copper\nconfig MATERIALPALETTE__Inner = Glass\nmodel Default\n");
        var user = new User();
        user.Control = new MaterialSpecificationControl(material, palette, user, true, Color.White, true, overrideButtons, true);
        _ = Find<ListView>(user.Control, "PreviewListView").Handle; // shown: the list has a window
        return user;
    }

    static T Find<T>(Control control, string name) => control.Controls.Find(name, true).OfType<T>().Single();

    /// <summary>
    /// OnClick is not public, so it is called by reflection. This raises Click without showing any
    /// form.
    /// </summary>
    static void Click(Control control) =>
        control.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });

    // job 1: palettes listed (internal ones after a separator), the element's material selected, a click hands on
    // the material and its palette
    [Fact]
    public void PickerSelectsTheMaterialAndHandsOnTheClickedOne()
    {
        UseFreshAppData();
        var user = Open("Pine", "Woods");
        // Palettes are sorted by name, then an empty separator item, then the internal ones.
        Assert.Equal(new[] { "Metals", "Woods", "", "_Inner" }, Find<ComboBox>(user.Control, "PaletteCombo").Items.Cast<object>().Select(i => i.ToString()));
        var list = Find<ListView>(user.Control, "PreviewListView");
        Assert.Equal("Pine", list.SelectedItems.Cast<ListViewItem>().Single().Text);
        list.SelectedItems.Clear();
        // Items follow the palette's order (Oak, Pine, Walnut), so index 2 is Walnut.
        list.Items[2].Selected = true;
        Click(list);
        Assert.Equal("Woods/Walnut/True/False", user.Result);
    }

    // job 2: remove clears the material; the override buttons set the override
    [Fact]
    public void RemoveAndOverrideButtons()
    {
        UseFreshAppData();
        var user = Open("Copper", "Metals", true);
        // OverrideOff clears the override and marks that an override button was clicked.
        Click(user.Control.Controls.OfType<Button>().Last()); // Remove, OverrideOn, OverrideOff
        Assert.Equal("Metals/Copper/False/True", user.Result);
        Click(Find<Button>(user.Control, "Remove"));
        // Remove clears palette and material. The override values stay as they were.
        Assert.Equal("//False/True", user.Result);
    }

    // job 3: the list/icon view choice is saved to MaterialControlState.xml (its folder created) and read back
    [Fact]
    public void ViewChoiceIsKeptInTheStateFile()
    {
        var dir = UseFreshAppData();
        // Each Open builds a new control, so the second one reads the view choice back from the
        // saved file.
        Click(Find<PictureBox>(Open("", "").Control, "AsList"));
        Assert.True(File.Exists(Path.Combine(dir, "MaterialControlState.xml")));
        Assert.Equal(View.List, Find<ListView>(Open("", "").Control, "PreviewListView").View);
    }

    // job 3: state files go to prefs/ where that exists; binary ones round-trip; an empty or missing file, or broken
    // XML, reads as no instance
    [Fact]
    public void StateFilesReadBackOrReadAsNothing()
    {
        var dir = UseFreshAppData();
        // Because prefs exists, state files are written into it.
        Directory.CreateDirectory(Path.Combine(dir, "prefs"));
        var schema = new MaterialControlState().Schema;
        var instance = schema.GetClass("State").CreateInstance();
        instance["ShowListView"].IntValue = 7;
        ApplicationStateIO.WriteToBinaryStream("Bin", instance);
        Assert.Equal(7, ApplicationStateIO.ReadFromBinaryStream("Bin", schema)["ShowListView"].IntValue);
        Assert.True(File.Exists(Path.Combine(dir, "prefs", "Bin")));
        // Creates an empty file, which must read as no instance.
        StateIO.Open("Empty").Close();
        Assert.Null(ApplicationStateIO.ReadFromBinaryStream("Empty", schema));
        Assert.Null(ApplicationStateIO.ReadFromBinaryStream("Missing", schema));
        File.WriteAllText(Path.Combine(dir, "prefs", "Broken.xml"), "<State");
        Assert.Null(ApplicationStateIO.ReadFromXMLStream("Broken", schema));
    }
}
