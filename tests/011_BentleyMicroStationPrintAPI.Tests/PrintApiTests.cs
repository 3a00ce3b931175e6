/*
 * Checks the print API: the proxy returns the same print manager and print-dialog print set on
 * every call, the standard expressions map to fixed strings, and the value types clone
 * independently and keep sensible defaults. Each test builds its own objects and shares no state
 * with the others.
 */
using Bentley.MicroStation.Print;
using Xunit;

public class PrintApiTests
{
    [Fact]
    public void ProxyLoadsTheHostPrintManagerByName()
    {
        var manager = PrintManagerProxy.GetLocalPrintManager();
        Assert.Equal("Bentley.MicroStation.PrintManager", manager.GetType().Assembly.GetName().Name);
        // Getting the very same object on a second call shows the proxy caches the manager rather
        // than loading it again.
        Assert.Same(manager, PrintManagerProxy.GetLocalPrintManager());
        Assert.True(manager.IsPsetFile(new Bentley.Print.FileSpec("/plots/sheets.pset")));
    }

    [Fact]
    public void ProxyReturnsThePrintDialogPrintSet()
    {
        var printSet = PrintManagerProxy.GetPrintDialogPrintSet();
        Assert.Equal(PrintSetItemType.PrintSet, printSet.ItemType);
        Assert.Same(printSet, PrintManagerProxy.GetPrintDialogPrintSet());
    }

    [Fact]
    public void StandardExpressionsNameTheirSources()
    {
        Assert.Equal("PrintDefinition.MasterModelName", OutputFileNameExpression.GetStandardExpression(StandardOutputFileNameExpression.Model));
        Assert.Equal("PrintDefinition.SheetName", PrintDefNameExpression.GetStandardExpression(StandardPrintDefNameExpression.SheetName));
        // A value outside the enum's defined members yields null rather than an exception.
        Assert.Null(PrintDefNameExpression.GetStandardExpression((StandardPrintDefNameExpression)999));
        // Formatting a PrintStyleName gives only the style name, not the library file it came
        // from.
        Assert.Equal("Half size", string.Format("{0}", new PrintStyleName("styles.dgnlib", "Half size")));
    }

    [Fact]
    public void ClonedValuesAreIndependentAndPublishingPrintsAtLeastOneCopy()
    {
        var area = new SettingsAutoArea { Mode = AutoAreaMode.Shape, IsColorsDefined = true };
        area.Colors[3] = true;
        area.Levels.Add("Piping");
        var copy = (SettingsAutoArea)area.Clone();
        // Clearing and then changing the original after cloning shows that the copy holds its own
        // Colors and Levels.
        area.Clear();
        area.Colors[3] = false;
        Assert.Equal(AutoAreaMode.Shape, copy.Mode);
        Assert.True(copy.IsColorsDefined);
        Assert.True(copy.Colors[3]);
        Assert.Equal(new[] { "Piping" }, copy.Levels);

        var point = new PointMuSuPu(new CoordinateMuSuPu(1, 2, 3), new CoordinateMuSuPu(4, 5, 6), new CoordinateMuSuPu(7, 8, 9));
        var pointCopy = (PointMuSuPu)point.Clone();
        Assert.Equal(5, pointCopy.Y.SU);
        var scale = (PrintScale)new PrintScale(100, 1).Clone();
        Assert.Equal(100, scale.MasterUnits);

        var publishing = new PublishingParams { NumCopies = 0, UseSeparateJobs = true };
        // A NumCopies of 0 reads back as 1, so the property never holds fewer than one copy.
        Assert.Equal(1, publishing.NumCopies);
        Assert.False(publishing.StopOnError);
    }
}
