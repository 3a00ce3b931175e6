/*
 * Checks the element property enabler through the manager. It covers which classes each element
 * type gets, how stored values are read in metres, and how edits in an instance are written back
 * to the record. Add parses one element line into a separate design file and adds that element to
 * the active model. Properties asks for every category and picks one class by name.
 */
using System.Linq;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Properties;
using HostStandIn;
using Xunit;

// Job 3: MstnElementPropertyEnabler, as the host asks the manager for an element's properties ("host pmgr element ID")
// and the pane writes an edited value ("host pmgr setelement ID Class.Property = value"). Design-file units: 1 UOR = 1 mm.
[Collection("host")]
public class MstnElementPropertyEnablerTests
{
    /// <summary>
    /// The line must parse into at least one model with at least one element; only the first
    /// element of the first model is added.
    /// </summary>
    static ElementRecord Add(string line) => Session.ActiveModel.Add(DesignFile.Parse("element " + line).Models[0].Elements[0]);

    static IECInstance Properties(ElementRecord record, string className) =>
        PropertyManager.Instance.GetElementProperties(Element.FromRecord(record), ECPropertyPane.PropertyCategory.All, true)
            .FirstOrDefault(i => i.ClassDefinition.Name == className);

    [Fact]
    public void ListsALinesPropertiesAndWritesAnEditBackToTheElement()
    {
        PropertyManagerTests.Load();
        var line = Session.ActiveModel.Elements[0];   // Line 0,0,0 10,0,0
        // The 10-UOR line is 10 mm long, so TotalLength reads 0.01 m.
        Assert.Equal(0.01, Properties(line, "MstnLineSegments")["TotalLength"].DoubleValue, 9);
        // Weight is written as a string and lands on the record as the integer 4.
        Properties(line, "MstnGraphHeader")["Weight"].StringValue = "4";
        Assert.Equal(4, line.Weight);
        // the enabler's schema, as a repository connection (003) asks the manager for it: each class under its own name
        Assert.Contains(PropertyManager.Instance.SchemaList, s => s.Name == "BaseElementSchema" && null != s.GetClass("MstnComplexString"));
    }

    [Fact]
    public void EachElementTypeGetsTheClassesOfItsKind()
    {
        PropertyManagerTests.Load();
        // The arc gets the arc and rotation classes but no closed-boundary class.
        var arc = Add("Arc radius=2 sweep=1.5707963 5,5,0");
        Assert.NotNull(Properties(arc, "MstnArc"));
        Assert.NotNull(Properties(arc, "MstnRotation"));
        Assert.Null(Properties(arc, "MstnClosedBoundary"));
        // The 4 by 3 rectangle covers 12 square UORs, that is 12 mm², read as 1.2e-5 m².
        Assert.Equal(1.2e-5, Properties(Add("Shape 0,0 4,0 4,3 0,3 0,0"), "MstnClosedBoundary")["Area"].DoubleValue, 12);
        // A cell of kind hatch gets the hatch-region class instead of the plain cell class.
        var hatch = Add("Cell kind=hatch hatchname=ANSI31 0,0");
        Assert.Equal("ANSI31", Properties(hatch, "MstnHatchRegion")["HatchName"].StringValue);
        Assert.Null(Properties(hatch, "MstnCell"));
    }

    [Fact]
    public void GeometrySettersConvertMetersToTheElementsUnits()
    {
        PropertyManagerTests.Load();
        var arc = Add("Arc radius=2 sweep=1.5707963 5,5,0");
        // 0.003 m is written as 3 UORs, seen on the Arc as its primary radius, and PrimaryVector's
        // X then reads back 0.003 m.
        Properties(arc, "MstnArc")["PrimaryAxis"].DoubleValue = 0.003;
        Assert.Equal(3.0, Element.FromRecord(arc) is Arc a ? a.Primary : 0, 9);
        Assert.Equal(0.003, Properties(arc, "MstnArc")["PrimaryVector"].NativeValue is Bentley.Geometry.DPoint3d v ? v.X : 0, 9);
    }

    [Fact]
    public void ALineStylesGlobalWidthIsReadInTheUnitsItIsStoredIn()
    {
        PropertyManagerTests.Load();
        var line = Add("Line lsmodifiers=8 lsstartwidth=2 0,0 1,1");   // a constant width, in master units (no UOR flag)
        var lineStyle = (IECInstance)Properties(line, "MstnGraphHeader")["LineStyleParams"].NativeValue;
        // Without the UOR flag, the stored 2 is not scaled, so both the start width and the global
        // width read 2.0.
        Assert.Equal(2.0, lineStyle["LSStartWidth"].DoubleValue, 9);
        Assert.Equal(2.0, lineStyle["LSGlobalWidth"].DoubleValue, 9);
    }

    [Fact]
    public void ALocalRotationAngleLeavesARotationThatIsNoLocalOneAsItIs()
    {
        PropertyManagerTests.Load();
        var arc = Add("Arc radius=2 sweep=1.5707963 rotation=0.3,0,0 5,5,0");   // rotated about X
        // After RotationAngle is set, RotationX still reads 0.3.
        Properties(arc, "MstnRotation")["RotationAngle"].DoubleValue = 0.5;
        Assert.Equal(0.3, Properties(arc, "MstnRotation")["RotationX"].DoubleValue, 9);
    }

    [Fact]
    public void ALockedElementsValuesAreReadOnly()
    {
        PropertyManagerTests.Load();
        var line = Add("Line locked=true 0,0 1,1");
        // The write throws the read-only exception and leaves the record's weight at 0.
        Assert.Throws<Bentley.ECObjects.ECObjectsException.ReadOnly>(() => Properties(line, "MstnGraphHeader")["Weight"].StringValue = "2");
        Assert.Equal(0, line.Weight);
    }

    [Fact]
    public void AViewsPresentationFlagsAreWrittenToTheViewAndItsNameMustNotBeEmpty()
    {
        PropertyManagerTests.Load();
        var view = Add("View name=Front 0,0 10,8");
        var props = Properties(view, "MstnView");
        // Setting Grid writes the flag's name into the record's flags property; an empty name
        // throws an ArgumentException and leaves the name Front.
        props["Grid"].NativeValue = true;
        Assert.Equal("Grid", view.Properties["flags"]);
        Assert.ThrowsAny<System.ArgumentException>(() => props["Name"].StringValue = "");
        Assert.Equal("Front", props["Name"].StringValue);
    }
    [Fact]
    public void ACurveHidesTheSurfaceValuesAndTheWeightsUnlessRational()
    {
        PropertyManagerTests.Load();
        // Takes the first pole out of the control-point struct array. For a non-rational curve,
        // Point has a value while UPoint and Weight are null. Giving weights makes Weight
        // readable, 2.0 for the first pole.
        IECInstance FirstPole(ElementRecord curve) =>
            ((IECInstance[])((IECInstance)Properties(curve, "MstnBSplineCurve")["ControlPointData"].NativeValue)["ControlPointsWeights"].NativeValue)[0];
        var plain = FirstPole(Add("BsplineCurve 0,0 1,2 3,2 4,0"));
        Assert.False(plain["Point"].IsNull);
        Assert.True(plain["UPoint"].IsNull);
        Assert.True(plain["Weight"].IsNull);
        Assert.Equal(2.0, FirstPole(Add("BsplineCurve weights=2;1;1;1 0,0 1,2 3,2 4,0"))["Weight"].DoubleValue);
    }

    [Fact]
    public void AClippedViewShowsItsDynamicViewSettingsAndWritesThemBack()
    {
        PropertyManagerTests.Load();
        // A view without clip gets no dynamic-view class; with clip=99 it does, reading the
        // record's dvs.* properties and writing edits back as strings such as "false".
        Assert.Null(Properties(Add("View name=Plain 0,0 10,8"), "DynamicViewSettings"));
        var view = Add("View name=Section clip=99 dvs.CutDisplay=false 0,0 10,8");
        var settings = Properties(view, "DynamicViewSettings");
        Assert.Equal(false, settings["CutDisplay"].NativeValue);
        settings["ForwardDisplay"].NativeValue = false;
        Assert.Equal("false", view.Properties["dvs.ForwardDisplay"]);
    }
}
