/*
 * Exercises the property manager after its assembly is loaded into a reset host session. It checks
 * the pane registry, keyins, converters, formatters, filters, the symbol provider and the object
 * enablers. Each test starts with Load, which writes a user filter file into a data folder under
 * the temp path and parses a design file with one model holding two lines, so no test relies on
 * another's state. EnablerTests reuses Load with extra config lines to shape the file. ModelValue
 * builds a one-property instance tied to the active model for the converters and filters to read.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Bentley.ECObjects;
using Bentley.ECObjects.Expressions;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Internal.MicroStation;
using Bentley.Properties;
using Bentley.Windowing;
using HostStandIn;
using Xunit;

/// <summary>
/// Joining the "host" collection stops xUnit from running these tests in parallel with others in
/// it, since every test resets and rebuilds the one static Session.
/// </summary>
[Collection("host")]
public class PropertyManagerTests
{
    /// <summary>
    /// Load hands this folder to the design file as _USTN_OUT, so files written by keyins land
    /// where the tests read them back, as pmgrstyles.xml does below.
    /// </summary>
    static string Out => Path.GetTempPath();

    // Loads the part as the host does, on a design file with two lines; MS_DATA holds a user filter hiding Probe.Value.
    internal static void Load(string extra = "")
    {
        // The filter file goes under the folder named by MS_DATA; its one line names Probe.Value,
        // the class and property ModelValue builds, which is why the filter test sees that value
        // hidden.
        var data = Path.Combine(Out, "pmgrdata");
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "PropertyManagerFilter.txt"), "Probe.Value # hidden\n");
        // Reset runs before the file is set and the assembly loaded, so those two steps act on a
        // fresh session in each test.
        Session.Reset();
        // extra is spliced between the config lines and the model section, so callers pass whole
        // config lines ending in a newline, e.g. "config GLOBAL_ORIGIN = 1000,0,0\n"; the model
        // holds a line of length 10 along X and one of length 5 along Y.
        Session.ActiveFile = DesignFile.Parse("config _USTN_OUT = " + Out + "\nconfig MS_DATA = " + data + "\n" + extra
            + "model Default\nelement Line 0,0,0 10,0,0\nelement Line 0,0,0 0,5,0\n");
        // The assembly is loaded after the file is set, so it loads against a file that already
        // holds MS_DATA and _USTN_OUT.
        Session.LoadAssembly(typeof(PropertyManager).Assembly);
    }

    // A value of a property of the active model (the reference object the converters read units from).
    static IECPropertyValue ModelValue(object value)
    {
        var ecClass = new ECClass("Probe");
        // The property type follows the value: ModelValue(2.5) makes a DoubleType property, while
        // any value that is not a double makes a StringType one.
        ecClass.Add(new ECProperty("Value", value is double ? ECObjects.DoubleType : ECObjects.StringType));
        var instance = ecClass.CreateInstance();
        instance.ReferenceObject = ModelReference.Active;
        instance["Value"].NativeValue = value;
        // The property value is returned rather than the instance, as that is what the converters
        // and filters take.
        return instance["Value"];
    }

    [Fact]
    public void LoadingTheManagerRegistersThePaneConvertersFormattersAndSymbols()
    {
        Load();
        Assert.NotNull(PropertyManager.Instance);
        // Only the registered converter type's name is compared, so the test needs no reference to
        // the converter classes themselves.
        Assert.Equal("DistanceTypeConverter", ECPropertyPane.GetExtendedTypeInfo("Distance").TypeConverter.Name);
        Assert.Equal("DirectionAngleTypeConverter", ECPropertyPane.GetExtendedTypeInfo("DirectionAngle").TypeConverter.Name);
        Assert.IsType<BooleanPropertyFormatter>(ECPropertyPane.GetPropertyValueFormatter("boolean"));
        // The part's SymbolProvider has to be among the evaluator's providers; the symbol test
        // further down relies on it.
        Assert.Contains(Bentley.Internal.MicroStation.NamedExpressionManager.ExpressionEvaluator.SymbolManager.Providers, p => p is SymbolProvider);
        Assert.Contains("PMGR DUMPALLSTYLES", Session.Keyins);
    }

    [Fact]
    public void DumpAllStylesWritesTheFormatterSchemaAndFormatInstances()
    {
        Load();
        // The argument names the output file: pmgrstyles becomes pmgrstyles.xml in the _USTN_OUT
        // folder, which Load set to the temp path.
        Session.RunKeyin("PMGR DUMPALLSTYLES pmgrstyles");
        var text = File.ReadAllText(Path.Combine(Out, "pmgrstyles.xml"));
        Assert.Contains("schemaName=\"MstnPropertyFormatter\"", text);
        // Distance and file size formats each appear as an instance of their own format class in
        // the dumped XML.
        Assert.Contains("<DistanceClass instanceID=", text);
        Assert.Contains("<FilesizeClass instanceID=", text);
    }

    [Fact]
    public void FromSelectionDocksAPaneAndTestDropOpensADropTarget()
    {
        Load();
        // Selecting the first line gives FROMSELECTION something to show in the pane it docks.
        Session.SelectionSet.Add(Session.ActiveModel.Elements[0]);
        var output = Session.RunKeyin("PMGR FROMSELECTION");
        Assert.Contains("docked window 'BentleyPropertyManager' at Left", output);
        // The last content the window manager holds is taken to be the pane that was just docked.
        var window = WindowManager.GetForMicroStation().Contents.Last();
        Assert.Equal("BentleyPropertyManager", window.Form.Name);
        // The pane is closed before TESTDROP runs; the drop keyin only has to report no failure.
        window.Form.Close();
        Assert.DoesNotContain("failed", Session.RunKeyin("PMGR TESTDROP"));
    }

    [Fact]
    public void ANamedImageWithoutItsIconFormIsAddedFromItsBitmap()
    {
        Load();
        var list = new Bentley.UI.Controls.WinForms.NamedImageList();
        int index = PropertyManager.Instance.AddNamedImage(list, "Delete_24x24");   // the host's icons hold it as a bitmap only
        // The list starts empty, so the first image added lands at index 0, and the bitmap is
        // scaled to a width of 16.
        Assert.Equal(0, index);
        Assert.Equal(16, list.ImageList.Images[index].Width);
        // The icon form takes the next slot, index 1, and is also 16 wide.
        Assert.Equal(1, PropertyManager.Instance.AddNamedImage(list, "Delete"));   // its icon form
        Assert.Equal(16, list.ImageList.Images[1].Width);
    }

    [Fact]
    public void DistanceConverterWritesAndReadsMasterUnits()
    {
        Load();
        // The pane registers only the converter's Type, so the test builds an instance itself;
        // true allows a nonpublic constructor.
        var converter = (ECCustomFormatTypeConverter)Activator.CreateInstance(ECPropertyPane.GetExtendedTypeInfo("Distance").TypeConverter, true);
        var value = ModelValue(2.5);
        // Under the invariant culture, 2.5 formats with four decimals as "2.5000", and "0.75"
        // reads back as 0.75 to six places.
        Assert.Equal("2.5000", converter.ConvertToString(value, null, 0, CultureInfo.InvariantCulture, 2.5));
        Assert.Equal(0.75, (double)converter.ConvertFromString(value, null, 0, CultureInfo.InvariantCulture, "0.75"), 6);
        // Text that is not a number is refused with NotSupportedException.
        Assert.Throws<NotSupportedException>(() => converter.ConvertFromString(value, null, 0, CultureInfo.InvariantCulture, "abc"));
    }

    [Fact]
    public void VolumeConverterReadsBackTheVolumeItWrites()
    {
        Load();
        var converter = (ECCustomFormatTypeConverter)Activator.CreateInstance(ECPropertyPane.GetExtendedTypeInfo("Volume").TypeConverter, true);
        var value = ModelValue(2.5);
        // This is the same round trip as for distance; the volume converter must read back in the
        // units it writes.
        Assert.Equal("2.5000", converter.ConvertToString(value, null, 0, CultureInfo.InvariantCulture, 2.5));
        Assert.Equal(0.75, (double)converter.ConvertFromString(value, null, 0, CultureInfo.InvariantCulture, "0.75"), 6);
    }

    [Fact]
    public void TheDwgFormatStringSuppressesTheZerosSetToHide()
    {
        Load();
        var formatter = ECPropertyPane.GetPropertyValueFormatter("Angle");
        var control = formatter.GetFormatControl(1, false);   // a DWG format
        control["LeadingZero"].IntValue = 1;                  // Show
        control["TrailingZeros"].IntValue = 0;                // Hide
        // The version out value goes unchecked; the DWG string has to carry %zs8 for leading zeros
        // shown and trailing zeros hidden.
        Assert.Contains("%zs8", formatter.GetDWGFormatString(out int version, 16, null, control));
    }

    [Fact]
    public void CoordinatesAreWrittenRelativeToTheGlobalOrigin()
    {
        Load("config GLOBAL_ORIGIN = 1000,0,0\n");
        // The global origin is subtracted and the rest shown in master units to four places:
        // 13345.678 - 1000 = 12345.678 stored units, which is 12.345678 and shows as 12.3457;
        // reading back adds the origin again.
        Assert.Equal("12.3457", Bentley.Properties.CoordinateFormatter.CoordinateToString(13345.678, ModelReference.Active, 0, true));
        Assert.Equal(13345.678, Bentley.Properties.CoordinateFormatter.CoordinateFromString("12.345678", ModelReference.Active, 0, true), 3);
    }

    [Fact]
    public void SymbolProviderPublishesTheActiveAndSelectedSets()
    {
        Load();
        // With nothing selected, the context built from all providers publishes only ActiveModel
        // and ActiveFile, in that order.
        var context = Bentley.Internal.MicroStation.NamedExpressionManager.ExpressionEvaluator.SymbolManager.CreateContext(null, null);
        Assert.Equal(new[] { "ActiveModel", "ActiveFile" }, context.SymbolNames.ToArray());
        Session.SelectionSet.Add(Session.ActiveModel.Elements[1]);
        // A new context is built after the selection changes; the first one came from the empty
        // selection.
        context = Bentley.Internal.MicroStation.NamedExpressionManager.ExpressionEvaluator.SymbolManager.CreateContext(null, null);
        Assert.Contains("SelectedModel", context.SymbolNames);
        // The model name Default is joined with the selected second line's element id 2, giving
        // "Default/2".
        Assert.Equal("Default/2", NamedExpressionManager.EvaluateExpression("ActiveModel.Name & \"/\" & SelectedElement.ElementID", null, null));
    }

    [Fact]
    public void FiltersHideZOf2DDataAndTheUsersHiddenProperties()
    {
        Load();
        var filters = PropertyManager.Instance.PropertyFilters;
        var value = ModelValue(1.0);
        // filter wraps FilterProperty with fixed test arguments, so only the instance list and the
        // value vary between calls.
        Func<ECInstanceList, IECPropertyValue, PresentationFilterReturnValue> filter = (list, v) =>
            filters.FilterProperty("test", "grid", null, null, null, v, new ECInstanceListSet { list });
        // Probe.Value is hidden even with an empty list, by the user filter line that Load wrote.
        Assert.Equal(PresentationFilterReturnValue.HiddenProperty, filter(new ECInstanceList(), value));
        var point = new ECClass("Point");
        point.Add(new ECProperty("Z", ECObjects.DoubleType));
        var z = point.CreateInstance()["Z"];
        // Z is hidden for a list holding 2D data; with 3D data the filter has no opinion.
        Assert.Equal(PresentationFilterReturnValue.HiddenProperty, filter(new ECInstanceList { Has2DData = true }, z));
        Assert.Equal(PresentationFilterReturnValue.NoOpinion, filter(new ECInstanceList { Has3DData = true }, z));
    }
}

/// <summary>
/// Shares the host collection and PropertyManagerTests.Load, so each enabler test also starts from
/// a freshly parsed design file.
/// </summary>
[Collection("host")]
public class EnablerTests
{
    [Fact]
    public void ObjectPropertiesComeFromTheEnablersTheHostCreated()
    {
        // MODEL_3D = false makes the model 2D, so the first line's property list reports 2D data
        // and no 3D data.
        PropertyManagerTests.Load("config MODEL_3D = false\n");
        var line = Bentley.Internal.MicroStation.Elements.Element.FromRecord(Session.ActiveModel.Elements[0]);
        var list = PropertyManager.Instance.GetElementProperties(line, ECPropertyPane.PropertyCategory.All, true);
        Assert.True(list.Has2DData && !list.Has3DData);

        // A real temp file supplies the path; both the instance's FileName and
        // EvaluateObjectProperty must give that path back.
        var path = System.IO.Path.GetTempFileName();
        var file = PropertyManager.Instance.GetObjectProperties(new Bentley.General.FileSummaryInformation(path));
        var properties = file.First(i => i.ClassDefinition.Name == "GenericFileProperties"); // each Load adds the enablers again
        Assert.Equal(path, properties["FileName"].StringValue);
        Assert.Equal(path, PropertyManager.Instance.EvaluateObjectProperty(null, "GenericFileProperties", "FileName", new Bentley.General.FileSummaryInformation(path)));
        // Author is read-only in the generic file properties, so setting it throws ReadOnly.
        Assert.Throws<Bentley.ECObjects.ECObjectsException.ReadOnly>(() => properties["Author"].StringValue = "me");
    }

    [Fact]
    public void LevelPropertiesReadAndRewriteTheLevel()
    {
        // The Default level starts with weight 2 and the description "Base level"; both are read
        // through the level's properties.
        PropertyManagerTests.Load("config LEVEL_Default = color=3 weight=2 desc=Base level\n");
        var level = new Level(ModelReference.Active, (LevelID)1);
        var props = PropertyManager.Instance.GetObjectProperties(level).First(i => i.ClassDefinition.Name == "GeneralLevelProperties");
        Assert.Equal("Base level", props["Description"].StringValue);
        Assert.Equal(2, props["ByLevelWeight"].IntValue);
        // The override flag is set before the rename. Renaming moves every element to Walls and
        // the config to LEVEL_Walls, keeps the flag as colorflag=1 and removes LEVEL_Default.
        props["OverrideColorFlag"].NativeValue = true;
        props["Name"].StringValue = "Walls";
        Assert.All(Session.ActiveModel.Elements, e => Assert.Equal("Walls", e.Level));
        Assert.Contains("colorflag=1", Session.ActiveFile.ConfigVariables["LEVEL_Walls"]);
        Assert.False(Session.ActiveFile.ConfigVariables.ContainsKey("LEVEL_Default"));
    }

    [Fact]
    public void LevelMaskPropertiesSwitchTheViewsLevels()
    {
        PropertyManagerTests.Load();
        // A View record is added so that FromRecord yields a View whose level mask can be wrapped.
        var record = Session.ActiveModel.Add(new ElementRecord { Type = "View" });
        var view = (Bentley.Internal.MicroStation.Elements.View)Bentley.Internal.MicroStation.Elements.Element.FromRecord(record);
        // The holder pairs the view with the first entry of its level mask, which is what the
        // enabler reads.
        var holder = new Bentley.Internal.MicroStation.WinForms.HostAndLMTreeEntryHolder(view, view.GetLevelMask().Entries[0]);
        var mask = PropertyManager.Instance.GetObjectProperties(holder).First(i => i.ClassDefinition.Name == "GeneralLevelMaskProperties");
        // Levels_1 starts On; setting it false writes Default into the view's levelsoff property
        // and then shows Off.
        Assert.Equal("On", ElementPropertyPane.DisplayText(mask["Levels_1"]));
        mask["Levels_1"].NativeValue = false;
        Assert.Equal("Default", record.Properties["levelsoff"]);
        Assert.Equal("Off", ElementPropertyPane.DisplayText(mask["Levels_1"]));
        // The mask properties have no Display property, so the indexer gives null.
        Assert.Null(mask["Display"]);
    }

    [Fact]
    public void TextStylePropertiesAreReflectedWithUnitsAndReadOnlyRules()
    {
        // Height is stored at 1000 units per shown unit: 3500 shows as 3.5, and writing 2.0 stores
        // height=2000.
        PropertyManagerTests.Load("config TEXTSTYLES = Std\nconfig TEXTSTYLE_Std = height=3500 font=Arial vertical=true\n");
        var style = TextStyle.GetAll(false)[0];
        var props = PropertyManager.Instance.GetObjectProperties(style).First(i => i.ClassDefinition.Name == "GeneralTextStyleObjProperties");
        Assert.Equal(new[] { "3.5", "Arial", "True" }, new[] { "Height", "Font", "Vertical" }.Select(p => ElementPropertyPane.DisplayText(props[p])));
        props["Height"].DoubleValue = 2.0;
        Assert.Contains("height=2000", Session.ActiveFile.ConfigVariables["TEXTSTYLE_Std"]);
        // Fractions is read-only, and Vertical is editable until the style becomes a library
        // style; props, fetched before that change, still reflect it.
        Assert.True(props["Fractions"].IsReadOnly);
        Assert.False(props["Vertical"].IsReadOnly);
        style.IsLibraryStyle = true;
        Assert.True(props["Vertical"].IsReadOnly);
    }

    [Fact]
    public void ATextStyleWithoutAFontKeepsItsFontReadOnlyRules()
    {
        PropertyManagerTests.Load("config TEXTSTYLES = Plain\nconfig TEXTSTYLE_Plain = height=3500\n");
        var props = PropertyManager.Instance.GetObjectProperties(TextStyle.GetAll(false)[0]).First(i => i.ClassDefinition.Name == "GeneralTextStyleObjProperties");
        // A style with a height but no font still has ShxBigFont read-only.
        Assert.True(props["ShxBigFont"].IsReadOnly);
    }

    [Fact]
    public void DgnFilePropertiesReadAndWriteTheFileAndListItsDesignHistory()
    {
        // DESIGN_HISTORY holds revisions separated by ';', each with fields separated by '|':
        // number, author, a middle field and a comment.
        PropertyManagerTests.Load("config Author = Ann\nconfig DESIGN_HISTORY = 1|Ann|2024-01-02|first;2|Bob|2024-02-03|second\n");
        var file = PropertyManager.Instance.GetObjectProperties(DgnFileObject.GetMasterFile()).First(i => i.ClassDefinition.Name == "DgnFileProperties");
        Assert.Equal("Ann", file["Author"].StringValue);
        file["Title"].StringValue = "Plan";
        Assert.Equal("Plan", Session.ActiveFile.ConfigVariables["Title"]);
        // The two entries in DESIGN_HISTORY give a revision count of 2.
        Assert.Equal(2, file["DesignRevisionCount"].IntValue);
        // Each revision is listed as its number, a field the pattern leaves open, the author and
        // the comment, with revisions joined by "; ".
        Assert.Matches("^1, .*, Ann, first; 2, .*, Bob, second$", file["DesignRevisions"].StringValue);
        // DesignRevisions is derived from the history and read-only.
        Assert.Throws<Bentley.ECObjects.ECObjectsException.ReadOnly>(() => file["DesignRevisions"].StringValue = "x");
    }
}
