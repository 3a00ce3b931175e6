/*
 * Checks the property pane through the manager and the host's joins. It covers the modal pane
 * opened by a key-in, values shown as text through DisplayText, and values typed with SetText or
 * through the joins. Editors are run through EditValue, using answers queued with GiveAnswer and
 * given inside an Answering scope. Unlike the element tests, Properties here also accepts
 * non-element objects and uses First, so a missing class throws instead of giving null.
 */
using System.Linq;
using PropertyManager = Bentley.Properties.PropertyManager;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Properties;
using HostStandIn;
using Xunit;

// The pane's jobs as the start runs them: the modal pane, values shown through the registered converters and
// formatters, values typed into an object's row, editors answered, a named group's links and the groups of its member
// (a struct array), a multiline's length.
[Collection("host")]
public class PaneTests
{
    static ElementRecord Add(string line) => Session.ActiveModel.Add(DesignFile.Parse("element " + line).Models[0].Elements[0]);

    /// <summary>
    /// An ElementRecord goes through GetElementProperties with every category; any other object
    /// goes through GetObjectProperties.
    /// </summary>
    static IECInstance Properties(object source, string className) =>
        (source is ElementRecord record ? PropertyManager.Instance.GetElementProperties(Element.FromRecord(record), ECPropertyPane.PropertyCategory.All, true)
            : PropertyManager.Instance.GetObjectProperties(source)).First(i => i.ClassDefinition.Name == className);

    [Fact]
    public void TheModalPaneListsTheSelectionAndCloses()
    {
        PropertyManagerTests.Load();
        // Selecting the loaded file's first element gives the modal pane something to list.
        Session.SelectionSet.Add(Session.ActiveModel.Elements[0]);
        string output;
        using (Host.Program.Answering())   // closed with Cancel, as the start answers it
            output = Session.RunKeyin("PMGR FROMSELECTIONMODAL");
        // The output lists "Class.Property = value" lines, and the 10-UOR line shows as 0.01.
        Assert.Contains("MstnLineSegments.TotalLength = 0.01", output);
    }

    [Fact]
    public void ValuesShowThroughTheirConvertersAndFormatters()
    {
        PropertyManagerTests.Load();
        // Radius 1000 UORs is 1 m and sweep 6.2831853 is a full turn, so the area is π m², shown
        // to four decimals as 3.1416 Sq m, and the sweep is shown as 360°.
        var arc = Properties(Add("Arc radius=1000 sweep=6.2831853 5,5,0"), "MstnArc");
        Assert.Equal("3.1416 Sq m", ElementPropertyPane.DisplayText(arc["Area"]));
        Assert.Equal("360°", ElementPropertyPane.DisplayText(arc["SweepAngle"]));
        // The multiline's 4000-UOR path gives 4.0, not 8.0, so its length is not summed over its
        // two profiles.
        Assert.Equal(4.0, Properties(Add("Multiline profiles=-500;500 0,0,0 4000,0,0"), "MstnLineSegments")["TotalLength"].DoubleValue, 9);
        var shape = Add("Shape fill=3 0,0,0 2000,0,0 2000,1000,0 0,0,0");
        Assert.Equal("3", ElementPropertyPane.DisplayText(Properties(shape, "MstnClosedBoundary")["Fill"])); // an ElementColor typed "Boolean"
        // Segments is a struct array; its first segment ends at 2000,0,0 UORs, shown in metres by
        // the point formatter.
        var segment = (IECStructValue)((IECArrayValue)Properties(shape, "MstnLineSegments")["Segments"])[0];
        Assert.Equal("2.0000m, 0.0000m, 0.0000m", ElementPropertyPane.DisplayText(segment["End"])); // a point: the coordinates' formatter
        // The cell origin 1000,2000,0 UORs shows as 1 m, 2 m and 0 m.
        Assert.Equal("1.0000m, 2.0000m, 0.0000m", ElementPropertyPane.DisplayText(Properties(Add("Cell name=Door 1000,2000,0"), "MstnCellProperties")["Origin"]));
        Assert.Equal("Walls", ElementPropertyPane.DisplayText(Properties(Add("Line level=Walls 0,0,0 1,0,0"), "MstnGraphHeader")["Level"]));
    }

    [Fact]
    public void ObjectValuesTypedIntoThePaneAreWrittenToTheFile()
    {
        PropertyManagerTests.Load("config TEXTSTYLES = Std\n");
        // Height typed as 2.5 is stored in the style's config variable as height=2500.
        ElementPropertyPane.SetText(Properties(TextStyle.GetAll(false)[0], "GeneralTextStyleObjProperties")["Height"], "2.5");
        Assert.Equal("height=2500", Session.ActiveFile.ConfigVariables["TEXTSTYLE_Std"]);
        // Off is typed on one attachment instance and read back from a new one, so the value
        // reached the file.
        ElementPropertyPane.SetText(Properties(new ReferenceAttachment(Session.ActiveModel, "site"), "AttachmentModelProperties")["Display"], "Off");
        Assert.Equal("Off", ElementPropertyPane.DisplayText(Properties(new ReferenceAttachment(Session.ActiveModel, "site"), "AttachmentModelProperties")["Display"]));
    }

    // Colours typed into a row ("host pmgr setelement/setobject") and picked in the colour editor's drop-down ("host pmgr
    // edit") are written: an element's colour, a level's by-level colour; an angle is typed in degrees.
    [Fact]
    public void ColoursTypedAndPickedAndAnglesTypedAreWritten()
    {
        PropertyManagerTests.Load("config LEVEL_Walls = color=2\n");
        var line = Add("Line id=70 level=Walls color=9 0,0,0 1000,0,0");
        // A typed colour index goes straight onto the line; the next edit runs the colour editor,
        // whose queued OK answer picks 12.
        Host.Joins.PropertyManagerJoin.SetElementProperty($"{line.Id} MstnGraphHeader.Color = 5");
        Assert.Equal(5, line.Color);
        Host.Program.GiveAnswer("OK Value=12");
        using (Host.Program.Answering())
            Host.Joins.PropertyManagerJoin.Edit($"{line.Id} MstnGraphHeader.Color");
        Assert.Equal(12, line.Color);
        // The by-level colour of Walls goes to the front of its LEVEL_Walls value, replacing
        // color=2, with more settings following after a space.
        Host.Joins.PropertyManagerJoin.SetObjectProperty("level Walls GeneralLevelProperties.ByLevelColor = 6");
        Assert.StartsWith("color=6 ", Session.ActiveFile.ConfigVariables["LEVEL_Walls"]);
        var arc = Add("Arc id=71 radius=1000 sweep=1 0,0,0");
        // The sweep is typed in degrees and stored in radians, so 45 becomes π/4.
        Host.Joins.PropertyManagerJoin.SetElementProperty($"{arc.Id} MstnArc.SweepAngle = 45");
        Assert.Equal(System.Math.PI / 4, double.Parse(arc.Properties["sweep"], System.Globalization.CultureInfo.InvariantCulture), 9);
    }

    [Fact]
    public void TheViewTypeEditorWritesTheTypeChosenInItsDropDown()
    {
        PropertyManagerTests.Load();
        var view = Add("View name=Front 0,0,0 10,10,0");
        // The queued answer picks Drawing in the drop-down, and EditValue returns true when the
        // edit is taken.
        Host.Program.GiveAnswer("OK Value=Drawing");
        using (Host.Program.Answering())
            Assert.True(ElementPropertyPane.EditValue(Properties(view, "MstnView")["Type"]));
        Assert.Equal("Drawing", Properties(view, "MstnView")["Type"].StringValue);
    }

    [Fact]
    public void ANamedGroupShowsItsLinksAndItsMembersTheirGroups()
    {
        PropertyManagerTests.Load();
        var member = Add("Line id=51 0,0,0 1000,0,0");
        // members holds the line's id followed by three zero fields, and link.spec gives the group
        // one design link named spec.
        var group = Add($"NamedGroup id=50 name=Beams description=steel members={member.Id}:0:0:0 link.spec=/tmp/spec.txt");
        // The group is opened from its record's element ref; the link array shows as its count, 1,
        // and its value holds the link names.
        var links = Properties(new Bentley.Internal.MicroStation.Elements.NamedGroup(Bentley.IElementRef.For(group), System.IntPtr.Zero), "NGDesignLinksProperties")["Links"];
        Assert.Equal("1", ElementPropertyPane.DisplayText(links));
        Assert.Equal(new object[] { "spec" }, links.NativeValue);
        // From the member's side, Groups shows a count text, and each entry shows the group's name
        // with its description inside the struct.
        var groups = (IECArrayValue)Properties(member, "NamedGroupInfo")["Groups"];
        Assert.Equal("Member of 1 group", ElementPropertyPane.DisplayText(groups));
        Assert.Equal("Beams", ElementPropertyPane.DisplayText(groups[0]));
        Assert.Equal("steel", ((IECStructValue)groups[0])["Description"].StringValue);
        Assert.Equal("Group Lock", ElementPropertyPane.DisplayText(((IECStructValue)groups[0])["ForwardProp"])); // standard value 0
    }

    [Fact]
    public void TheLinkEditorWritesTheEditedLinkBack()
    {
        PropertyManagerTests.Load();
        // The design-link enabler is created only when none of its type is registered; a null
        // enabler list counts as none.
        if (!(PropertyManager.Instance.ObjectPropertyEnablers?.OfType<Host.Joins.DesignLinkPropertyEnabler>().Any() ?? false))
            new Host.Joins.DesignLinkPropertyEnabler();   // the host's design-link enabler, as the start creates it
        // The queued answer replaces the Doc link's path, and the record then stores the path and
        // its kind as /tmp/b.txt|File.
        var line = Add("Line id=60 0,0,0 1000,0,0 link.Doc=/tmp/a.txt");
        Host.Program.GiveAnswer("OK Path=/tmp/b.txt");
        using (Host.Program.Answering())
            Assert.True(ElementPropertyPane.EditValue(((IECArrayValue)Properties(line, "MstnGraphHeader")["Links"])[0]));
        Assert.Equal("/tmp/b.txt|File", line.Properties["link.Doc"]);
    }
}
