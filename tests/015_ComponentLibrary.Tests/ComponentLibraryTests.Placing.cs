/*
 * Places a TAP_CONNECTION instance through BMECObject.Create. The test checks that the
 * TapConnection class named by the schema is built, that its port gets its end preparation, and
 * that its elements are appended to the active model.
 */
using System.Linq;
using HostStandIn;
using Xunit;

// Placing a component as 014's BMECObject.Create does for "host bmec place CLASS" (the schema of ComponentLibraryTests
// names TapConnection in TAP_CONNECTION's CREATION_ATTRIBUTE).
public partial class ComponentLibraryTests
{
    [Fact]
    public void PlacingATapConnectionRunsItsScriptAndPutsItsElementsInTheModel()
    {
        var manager = Bentley.Building.Mechanical.Api.BMECInstanceManager.Instance;
        var tap = manager.CreateECInstance("TAP_CONNECTION");
        tap["LENGTH_REFERENCE_POINT_TO_TAP_POINT"].DoubleValue = 30;
        // The element count taken before placing marks where the new elements start, so
        // Skip(before) below picks up only what this placement added.
        var before = Session.ActiveModel.Elements.Count;
        var placed = new Bentley.Building.Mechanical.Api.BMECObject(tap);
        // Create returns 0 here, and after it the component built from the schema's creation
        // attribute is available on placed.Component.
        Assert.Equal(0, placed.Create());
        var component = Assert.IsType<Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round.TapConnection>(placed.Component);
        Assert.Equal("TAP", component.Ports[0].Instance["END_PREPARATION"].StringValue);
        var added = Session.ActiveModel.Elements.Skip(before).ToList();
        Assert.True(added.Count > 1);
        // The last added element starts 30 back along X, the reference-to-tap length set above,
        // while the instance's REFERENCE_POINT_X is left at 0.
        Assert.Equal(new[] { -30.0, 0, 0 }, added.Last().Points[0]);
        Assert.Equal(0.0, tap["REFERENCE_POINT_X"].DoubleValue);
    }
}
