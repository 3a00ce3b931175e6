using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.HvacComponents;
using Bentley.ECObjects.Schema;
using Xunit;

// HVAC duct fittings placed as "host bmec place CLASS" places them (014's BMECObject.Create), with the helpers of
// PipingTests.cs; their gas ports take the default port instance that OpenPlant's instance file gives.
public partial class ComponentLibraryTests
{
    static void GasPortClass(string name)
    {
        var schema = (ECSchema)BMECInstanceManager.Instance.Schema;
        if (null != schema.GetClass(name)) return;
        var port = new ECClass(name, schema.GetClass("FLUID_PORT"), false);
        foreach (var p in new[] { "NOMINAL_WIDTH", "NOMINAL_HEIGHT", "END_PREPARATION_SIZE" }) port.Add(new ECProperty(p, Bentley.ECObjects.ECObjects.DoubleType));
        schema.AddClass(port);
        BMECInstanceManager.Instance.Instances[name] = new BMECInstance { Name = name, ClassName = name, Default = true };
    }

    [Fact]
    public void PlacingARectangularFlatDamperDrawsItAtItsPortOfThatSize()
    {
        GasPortClass("RECTANGULAR_GAS_PORT");
        var added = PlaceScript(Piping("RECTANGULAR_FLAT_INLINE_DAMPER", "HvacComponents.RectangularFlatInlineDamper", 0, ("MAIN_HEIGHT", 10), ("MAIN_WIDTH", 20), ("BLADE_ANGLE", 30)), out var placed);
        var damper = Assert.IsType<RectangularFlatInlineDamper>(placed.Component);
        var port = Assert.IsType<Bentley.Building.Mechanical.Components.RectangularGasPort>(Assert.Single(damper.Ports));
        Assert.Equal(20, port.Width);
        Assert.NotEmpty(added);
    }

    [Fact]
    public void PlacingARoundElbowTurnsItsRunPortByTheAngle()
    {
        GasPortClass("ROUND_GAS_PORT");
        var added = PlaceScript(Piping("ROUND_ELBOW", "HvacComponents.RoundElbow", 0, ("MAIN_DIAMETER", 10), ("RUN_DIAMETER", 10), ("ANGLE", 90), ("RADIUS_TO_DIAMETER", 1.5), ("RADIUS", 0)), out var placed);
        var elbow = Assert.IsType<RoundElbow>(placed.Component);
        Assert.Equal(2, elbow.Ports.Count);
        Assert.Equal(0, ((Bentley.Building.Mechanical.Components.GasPort)elbow.Ports[0]).Direction.DotProduct(((Bentley.Building.Mechanical.Components.GasPort)elbow.Ports[1]).Direction), 9);
        Assert.Equal(15, placed.GetDoubleValue("RADIUS"));
        Assert.NotEmpty(added);
    }
}
