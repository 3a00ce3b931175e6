using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Bentley.Internal.MicroStation;
using Bentley.MicroStation.WinForms;
using Bentley.MicroStation.WinForms.Controls;
using HostStandIn;
using Xunit;
using Key = Bentley.UI.Controls.WinForms.GradientKeyColor;
using Color = System.Drawing.Color;

public class ControlsTests
{
    // job 1: the colour book strip of the colour picker shows the book's colours top to bottom
    [Fact]
    public void ColorBookStackDrawsTheBookFromTheDesignFile()
    {
        Session.ActiveFile = DesignFile.Parse("config COLORBOOK_Test = Red=255/0/0;Blue=0/0/255");
        using (var list = new ListBox())
        using (var stack = new ColorBookStack(list) { Size = new Size(21, 42) })
        {
            stack.BookName = "Test";
            var bitmap = stack.CreateBitmap();
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), bitmap.GetPixel(5, 1).ToArgb());
            Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), bitmap.GetPixel(5, 20).ToArgb());
        }
    }

    // job 1: the gradient map keeps its keys in location order, its ends follow the first and last key
    [Fact]
    public void GradientMapOrdersKeysAndFollowsItsEnds()
    {
        var keys = new List<Key> { new Key(Color.Black, 1.0, 0), new Key(Color.Red, 0.5, 1), new Key(Color.White, 0.0, 2) };
        using (var map = new GradientMap(keys, 8, Orientation.Horizontal) { Size = new Size(50, 20) })
        {
            Assert.Equal(new[] { Color.White, Color.Red, Color.Black }, map.GradientKeyColors.ConvertAll(k => k.KeyColor));
            Assert.Equal(2, map.GradientKeyColors[2].KeyIndex);
            map.UpdateKeyColorAtIndex(2, Color.Blue);
            Assert.Equal(Color.Blue, map.EndColor);
            Assert.Equal(Color.White, map.StartColor);
        }
    }

    // job 2: the pickers show MicroStation's icons, which only the host's native icon loader gives
    [Fact]
    public void PickerIconsComeFromTheHostsNativeIconLoader()
    {
        Assert.Throws<DllNotFoundException>(() => new TransparencyPickerPopup());
    }

    // job 3: without a native dialog the host reports the error status, and draws no element
    [Fact]
    public void DialogBoxHostWithoutANativeDialog()
    {
        using (var host = new ElementPreview())
        {
            Assert.Equal(32768, host.LoadDialog(IntPtr.Zero, null));
            Assert.Equal(32768, host.DisplayElementDescr(new IntPtr(1), default(Bentley.MicroStation.Interfaces.ViewFlags), Rectangle.Empty, null, default(Bentley.Geometry.DPoint3d), default(Bentley.Geometry.DPoint3d), false));
        }
    }

    // job 4: line weights and styles map to their icon ids; an unknown icon list gives no index
    [Fact]
    public void WeightAndStyleIconIds()
    {
        Assert.Equal((IconId)MSWinFormUtilities.LevelFixedIconIds.ByLevel, MSWinFormUtilities.GetIconIdByWeight((int)Weight.WeightByLevel));
        Assert.Equal((IconId)MSWinFormUtilities.LevelFixedIconIds.Weight3, MSWinFormUtilities.GetIconIdByWeight(3));
        Assert.Equal((IconId)MSWinFormUtilities.LevelFixedIconIds.Weight15, MSWinFormUtilities.GetIconIdByWeight(31));
        Assert.Equal((IconId)MSWinFormUtilities.LevelFixedIconIds.LinestyleByCell, MSWinFormUtilities.GetIconIdByLineStyle((int)LineStyleID.StyleByCell));
        Assert.Equal((IconId)MSWinFormUtilities.LineStyleIconIds.LineStyle2, MSWinFormUtilities.GetIconIdByLineStyle(2));
        Assert.Equal(-1, new IconCache().GetImageIndexByName("Delete", "none"));
    }
}
