using System.Linq;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.MicroStation.Templates.Support;
using HostStandIn;
using Xunit;
using EC = Bentley.ECObjects.ECObjects;

// Job 12: property-grid type converters.
public class ConverterTests
{
    [Fact]
    public void LevelConverterOffersTheLevelsOfTheFile()
    {
        Session.ActiveFile = DesignFile.Parse("element Line level=Walls 0,0 1,1\nelement Line level=Doors 0,0 1,1\nelement Arc level=Walls");
        // The expected list puts Default ahead of the file's own levels, then Walls and Doors in
        // the order they first appear; the second Walls element adds no entry.
        var names = new LevelTypeConverter().GetStandardValueMemberArray().Select(m => m.ValueString);
        Assert.Equal(new[] { "Default", "Walls", "Doors" }, names);
    }

    [Fact]
    public void MaterialConverterShowsTheMaterialHalf()
    {
        var converter = new MaterialTypeConverter();
        // For a "shader;material" pair only the part after the semicolon is shown; a string
        // without a semicolon comes back as it is.
        Assert.Equal("bentley/materials/wood_0", converter.ConvertToString(null, null, 0, null, "bindable/shaders/mat_shd_0;bentley/materials/wood_0"));
        Assert.Equal("wood", converter.ConvertToString(null, null, 0, null, "wood"));
        Assert.Null(converter.ConvertFromString(null, null, 0, null, "x;y"));
    }

    [Fact]
    public void DistanceConverterWritesMetersToEveryInstance()
    {
        Session.ActiveFile = DesignFile.Parse("");
        var cls = new ECClass("Dimension");
        cls.Add(new ECProperty("Offset", EC.DoubleType));
        var values = new[] { cls.CreateInstance()["Offset"], cls.CreateInstance()["Offset"] };
        var descriptor = new ECEnumerablePropertyDescriptor("Offset", values);
        var converter = new SimpleDistanceTypeConverter();

        Assert.Null(converter.ConvertFromString(null, descriptor, 0, null, "3"));   // not yet created
        // Converting through the first value writes 2.5 into every value the descriptor
        // enumerates, so both hold 2.5.
        Assert.Equal(2.5, converter.ConvertFromString(values[0], descriptor, 0, null, "2.5"));
        Assert.All(values, v => Assert.Equal(2.5, v.DoubleValue));
        Assert.Equal("2.5", converter.ConvertToString(values[1], descriptor, 0, null, null));
    }

    // A distance shown with its criteria ("value;criteria") is edited: both are stored.
    [Fact]
    public void DistanceStructKeepsValueAndCriteria()
    {
        Session.ActiveFile = DesignFile.Parse("");
        var offset = new ECClass("Offset", true);
        offset.Add(new ECProperty("Value", EC.DoubleType));
        offset.Add(new ECProperty("Criteria", EC.StringType));
        var cls = new ECClass("Dimension");
        cls.Add(new ECProperty("Offset", offset));
        var value = cls.CreateInstance()["Offset"];
        var converter = new BaseDistanceStructTypeConverter();

        // "2.5;Level == 1" is split at the semicolon into the struct's Value and Criteria, and
        // ConvertToString joins them back.
        converter.ConvertFromString(value, new ECEnumerablePropertyDescriptor("Offset", new[] { value }), 0, null, "2.5;Level == 1");
        Assert.Equal("2.5;Level == 1", converter.ConvertToString(value, null, 0, null, null));
    }
}
