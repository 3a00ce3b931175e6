/*
 * Checks the property classes the manager gives for table-entry elements and for
 * customization-data application elements. Each test loads a design file through
 * PropertyManagerTests.Load and adds an element record to the active model. It then asks
 * PropertyManager.Instance for all of the record's properties and picks one class by name. A null
 * result means the element did not get that class.
 */
using System.Linq;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Properties;
using HostStandIn;
using Xunit;

// The element enablers of table entries and customization data, as the host asks the manager for an element's properties.
[Collection("host")]
public class ElementEnablerTests
{
    /// <summary>
    /// Builds a record of the given type from "key=value" strings; each string must contain an '=',
    /// only the text between the first and second '=' becomes the value, and a repeated key
    /// overwrites the earlier one.
    /// </summary>
    static ElementRecord Add(string type, params string[] properties)
    {
        var record = new ElementRecord { Type = type };
        foreach (var pair in properties.Select(p => p.Split('='))) record.Properties[pair[0]] = pair[1];
        return Session.ActiveModel.Add(record);
    }

    /// <summary>
    /// Asks for every property category and returns the first instance whose class has the given
    /// name, or null when there is none.
    /// </summary>
    static IECInstance Properties(ElementRecord record, string className) =>
        PropertyManager.Instance.GetElementProperties(Element.FromRecord(record), ECPropertyPane.PropertyCategory.All, true)
            .FirstOrDefault(i => i.ClassDefinition.Name == className);

    [Fact]
    public void LevelTableEntryShowsTheLevelsSymbologyAndFlags()
    {
        PropertyManagerTests.Load("config LEVEL_Default = color=3 ocolor=5 lock=1 desc=Base\n");
        // The level table's level id makes the record a level entry; its name Default ties it to
        // LEVEL_Default, so color, ocolor, lock and desc show up as ByLevelColor, OverrideColor,
        // Lock and Description, while ByCell comes from the record itself.
        var entry = Properties(Add("TableEntry", "levelid=" + (uint)LevelIDs.Tables.Level, "name=Default", "bycell=1"), "LevelTableProperties");
        Assert.Equal("Base", entry["Description"].StringValue);
        Assert.Equal(true, entry["Lock"].NativeValue);
        Assert.Equal(true, entry["ByCell"].NativeValue);
        Assert.Equal(3, ((ElementColor)entry["ByLevelColor"].NativeValue).Index);
        Assert.Equal(5, ((ElementColor)entry["OverrideColor"].NativeValue).Index);
    }

    [Fact]
    public void TableEntriesShowTheStyleTheyStandForReadOnly()
    {
        PropertyManagerTests.Load("config TEXTSTYLES = Notes;Titles\nconfig LINESTYLE_12 = Dashed\n");
        var text = Properties(Add("TableEntry", "levelid=" + (uint)LevelIDs.Tables.TextStyle, "name=Titles"), "TextStyleTableProperties");
        Assert.Equal("Titles", text["Name"].StringValue);
        Assert.True(text["Name"].IsReadOnly);
        // The line-style entry is found by styleid: 12 matches LINESTYLE_12, so its Name reads
        // Dashed.
        var line = Properties(Add("TableEntry", "levelid=" + (uint)LevelIDs.Tables.LineStyleDef, "styleid=12"), "LineStyleTableProperties");
        Assert.Equal("Dashed", line["Name"].StringValue);
        // With level id 7 in place of the text-style table's id, no TextStyleTableProperties
        // instance is given.
        Assert.Null(Properties(Add("TableEntry", "levelid=7", "name=X"), "TextStyleTableProperties"));
    }

    [Fact]
    public void CustomizationDataNamesTheKindOfItsFragment()
    {
        PropertyManagerTests.Load();
        var appInfo = "levelid=" + (uint)LevelIDs.ApplicationInfo;
        // Signature and ecx:major both set to 22587 with minor 32 give a header whose DataType is
        // Menu, and minor 1 gives Template; SortValue comes back as the string "4".
        var menu = Properties(Add("ApplicationElement", appInfo, "signature=22587", "ecx:major=22587", "ecx:minor=32", "ecx:name=Tools", "ecx:sort=4", "ecx:group=true"),
            "CustomizationHeaderProperties");
        Assert.Equal("Menu", menu["DataType"].StringValue);
        Assert.Equal("Tools", menu["Name"].StringValue);
        Assert.Equal("4", menu["SortValue"].StringValue);
        Assert.Equal("Template", Properties(Add("ApplicationElement", appInfo, "signature=22587", "ecx:major=22587", "ecx:minor=1", "ecx:name=T"),
            "CustomizationHeaderProperties")["DataType"].StringValue);
        // With signature 1, no customization header is given even though ecx:major still matches.
        Assert.Null(Properties(Add("ApplicationElement", appInfo, "signature=1", "ecx:major=22587", "ecx:minor=1"), "CustomizationHeaderProperties"));
    }

    [Fact]
    public void TextPropertiesReadAndWriteTheTextBlock()
    {
        PropertyManagerTests.Load();
        // The stored height 2000 reads as 2.0, and writing 3.0 stores 3000, so the property is the
        // stored value divided by 1000.
        var record = Add("Text", "text=Hello", "height=2000", "width=1000", "italics=true", "slant=0.5");
        var text = Properties(record, "MstnText");
        Assert.Equal("Hello", text["TextString"].StringValue);
        Assert.Equal(2.0, text["Height"].DoubleValue, 6);
        text["Height"].DoubleValue = 3.0;
        Assert.Equal(3000.0, double.Parse(record.Properties["height"], System.Globalization.CultureInfo.InvariantCulture), 6);
        // Writing a negative height leaves the stored 3000 unchanged.
        text["Height"].DoubleValue = -1.0;
        Assert.Equal(3000.0, double.Parse(record.Properties["height"], System.Globalization.CultureInfo.InvariantCulture), 6);
        // SlantAngle is editable while italics is on and turns read-only on the same instance once
        // Italics is set to 0.
        Assert.False(text["SlantAngle"].IsReadOnly);
        text["Italics"].IntValue = 0;
        Assert.True(text["SlantAngle"].IsReadOnly);
    }
}
