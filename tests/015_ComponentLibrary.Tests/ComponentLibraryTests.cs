/*
 * Writes a small BuildingMechanical schema into a temp folder once, then points every test's fresh
 * session at it. This lets BMECInstanceManager create TAP_CONNECTION, FLUID_PORT and TAP_PORT
 * instances for all parts of this partial class. The tests drive the component library's draw
 * helpers and end-preparation scripts directly. Returned ElementHolders are passed through Place
 * so that their points can be read back from the active model. Graphics types, line styles and
 * Session.Messages are checked on the helpers themselves.
 */
using System;
using System.IO;
using System.Linq;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.EndPrepScripts;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;
using HostStandIn;
using Xunit;

// The component scripts' helpers as a component calls them; 014 (ports' instances) reads a schema the tests write.
public partial class ComponentLibraryTests
{
    /// <summary>
    /// The folder sits under the system temp path and is shared by every run; the schema file in it
    /// is overwritten each time the static constructor runs.
    /// </summary>
    static readonly string SchemaDir = Path.Combine(Path.GetTempPath(), "h15-schemas");

    static ComponentLibraryTests()
    {
        Directory.CreateDirectory(SchemaDir);
        // Makes one double ECProperty element per space-separated name; these become FLUID_PORT's
        // location, direction, orientation, diameter and flange properties.
        var doubles = string.Concat("LOCATION_X LOCATION_Y LOCATION_Z DIRECTION_X DIRECTION_Y DIRECTION_Z ORIENTATION_X ORIENTATION_Y ORIENTATION_Z OUTSIDE_DIAMETER NOMINAL_DIAMETER END_PREPARATION_LENGTH OUTSIDE_DIAMETER_OF_FLANGED_END PIPE_FLANGE_THICKNESS"
            .Split(' ').Select(p => $"<ECProperty propertyName=\"{p}\" typeName=\"double\" />"));
        // The schema file name must be the primary schema name plus ".ecschema.xml" so that the
        // OPM_PRIMARY_SCHEMA value set in the constructor finds it. TAP_CONNECTION's
        // CREATION_ATTRIBUTE names the class that BMECObject.Create builds. TAP_PORT inherits all
        // FLUID_PORT properties.
        File.WriteAllText(Path.Combine(SchemaDir, "BuildingMechanical.01.00.ecschema.xml"),
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><ECSchema schemaName=\"BuildingMechanical\" nameSpacePrefix=\"bmec\" version=\"01.00\" xmlns=\"http://www.bentley.com/schemas/Bentley.ECXML.2.0\">" +
            "<ECClass typeName=\"PLANT_BASE_OBJECT\" isDomainClass=\"True\"><ECProperty propertyName=\"DESIGN_STATE\" typeName=\"string\" /></ECClass>" +
            "<ECClass typeName=\"TAP_CONNECTION\" isDomainClass=\"True\"><ECCustomAttributes><CREATION_ATTRIBUTE><ASSEMBLY_NAME>Bentley.Building.Mechanical.ComponentLibrary</ASSEMBLY_NAME>" +
            "<NAMESPACE>Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round</NAMESPACE><CLASS_NAME>TapConnection</CLASS_NAME></CREATION_ATTRIBUTE></ECCustomAttributes><BaseClass>PLANT_BASE_OBJECT</BaseClass>" +
            string.Concat("LENGTH_REFERENCE_POINT_TO_TAP_POINT REFERENCE_POINT_X REFERENCE_POINT_Y REFERENCE_POINT_Z INSULATION_THICKNESS".Split(' ').Select(p => $"<ECProperty propertyName=\"{p}\" typeName=\"double\" />")) +
            "<ECProperty propertyName=\"PDX_STATE\" typeName=\"string\" /></ECClass>" +
            "<ECClass typeName=\"FLUID_PORT\" isDomainClass=\"True\"><ECProperty propertyName=\"NAME\" typeName=\"string\" /><ECProperty propertyName=\"END_PREPARATION\" typeName=\"string\" />" +
            "<ECProperty propertyName=\"PORT_SEQUENCE_NUMBER\" typeName=\"int\" />" + doubles + "</ECClass><ECClass typeName=\"TAP_PORT\"><BaseClass>FLUID_PORT</BaseClass></ECClass>" +
            // the end preparation FLANGED: its class FLANGED_END takes DIAMETER and LENGTH from the port (a struct array of the map)
            "<ECClass typeName=\"WELD_VALUE_MAP\"><ECProperty propertyName=\"FLANGED\" typeName=\"string\"><ECCustomAttributes><END_PREPARATION_TYPE_INFORMATION_MAP>" +
            "<END_PREPARATION_TYPE_CLASS_NAME>FLANGED_END</END_PREPARATION_TYPE_CLASS_NAME><END_PREPARATION_TYPE_PROPERTY_MAP>" +
            "<E><PORT_PROPERTY>OUTSIDE_DIAMETER_OF_FLANGED_END</PORT_PROPERTY><END_PREPARATION_TYPE_PROPERTY>DIAMETER</END_PREPARATION_TYPE_PROPERTY></E>" +
            "<E><PORT_PROPERTY>PIPE_FLANGE_THICKNESS</PORT_PROPERTY><END_PREPARATION_TYPE_PROPERTY>LENGTH</END_PREPARATION_TYPE_PROPERTY></E>" +
            "</END_PREPARATION_TYPE_PROPERTY_MAP></END_PREPARATION_TYPE_INFORMATION_MAP><END_PREPARATION_SCRIPT_INFORMATION><ASSEMBLY_NAME>Bentley.Building.Mechanical.ComponentLibrary</ASSEMBLY_NAME>" +
            "<NAMESPACE>Bentley.Building.Mechanical.ComponentLibrary.EndPrepScripts</NAMESPACE><CLASS_NAME>FlangeEndPrepScript</CLASS_NAME></END_PREPARATION_SCRIPT_INFORMATION>" +
            "</ECCustomAttributes></ECProperty></ECClass><ECClass typeName=\"FLANGED_END\"><ECProperty propertyName=\"DIAMETER\" typeName=\"double\" /><ECProperty propertyName=\"LENGTH\" typeName=\"double\" /></ECClass></ECSchema>");
    }

    public ComponentLibraryTests()
    {
        // Resetting first and then assigning ActiveFile gives each test a session whose
        // configuration names this schema folder and primary schema.
        Session.Reset();
        Session.ActiveFile = DesignFile.Parse("config OPM_DIR_SCHEMAS = " + SchemaDir + "\nconfig OPM_PRIMARY_SCHEMA = BuildingMechanical.01.00\n");
        // Reading Schema here makes any schema loading failure show up at setup rather than inside
        // a test body.
        Assert.NotNull(Bentley.Building.Mechanical.Api.BMECInstanceManager.Instance.Schema); // loaded once, as OpenPlant does on start
    }

    /// <summary>
    /// Builds a port on the X axis at x, pointing along X by dirX, with Z as its orientation;
    /// Port(10, 0, -1), for example, is a diameter-10 port at the origin facing -X.
    /// </summary>
    static FluidPort Port(double diameter, double x, double dirX) =>
        new FluidPort { Diameter = diameter, Location = DPoint3d.FromXYZ(x, 0, 0), Direction = DVector3d.FromXYZ(dirX, 0, 0), Orientation = DVector3d.FromXYZ(0, 0, 1) };

    // What the host does with the ElementHolders a script hands it: writes them to the active model.
    static unsafe ElementRecord Place(ElementHolder holder) => Session.ActiveModel.Find(Mdl.mdlElmdscr_add(holder.GetElementDescr(false)));

    [Fact]
    public void PipeDrawGivesBodyAndCenterlineAndAnInsulationJacket()
    {
        var body = new PipeDraw(100, 10).Create3DElements();
        var centerline = body.Last();
        Assert.Equal(BMdGraphicsType.BMd_GT_CenterLine, centerline.GetGraphicsType());
        Assert.Equal(4, centerline.LineStyle);
        // The centerline ends at (100, 0, 0), so the first argument is the length laid out along
        // +X from the origin.
        Assert.Equal(new[] { 100.0, 0, 0 }, Place(centerline).Points.Last());
        Assert.True(body.Count > 1);

        var jacket = new PipeDraw(100, 10).CreateInsulation(2);
        // The jacket has one holder for each body holder, and every one of them is tagged
        // kInsulation.
        Assert.Equal(body.Count, jacket.Count);
        Assert.All(jacket, h => Assert.Equal(BMdGraphicsType.kInsulation, h.GetGraphicsType()));
    }

    [Fact]
    public void ElbowHelpersTagTheirInsulationAsInsulation()
    {
        var jackets = new[] {
            new DrawElbow(Port(10, 0, -1), Port(10, 0, -1), 20, 20, 90).CreateInsulation(2),
            new ReturnBends(Port(10, 0, -1), Port(10, 0, -1), 20, 20, 180).CreateInsulation(2),
            new DrawMiteredElbow(Port(10, 0, -1), Port(10, 0, -1), 20, 20, 90, 3).CreateInsulation(2) };
        Assert.All(jackets, jacket => Assert.NotEmpty(jacket));
        // The elbow-style helpers tag their jackets with Insulation, which is a different enum
        // member from the kInsulation that PipeDraw uses.
        Assert.All(jackets.SelectMany(j => j), h => Assert.Equal(BMdGraphicsType.Insulation, h.GetGraphicsType()));
    }

    [Fact]
    public void FlangeEndPrepDrawsAtItsPortAndAgainForInsulation()
    {
        var endType = new ECClass("FLANGED");
        endType.Add(new ECProperty("DIAMETER", Bentley.ECObjects.ECObjects.DoubleType));
        endType.Add(new ECProperty("LENGTH", Bentley.ECObjects.ECObjects.DoubleType));
        var typeInstance = endType.CreateInstance();
        typeInstance["DIAMETER"].DoubleValue = 20;
        typeInstance["LENGTH"].DoubleValue = 3;

        var script = new FlangeEndPrepScript { SourcePort = Port(10, 50, 1), TypeInstance = typeInstance };
        // Setup is called before any read or draw; after it, EndPrepLength holds the type
        // instance's LENGTH of 3.
        script.Setup();
        Assert.Equal(3, script.EndPrepLength);
        Assert.Equal(DPoint3d.FromXYZ(50, 0, 0), script.GetDrawOrigin());
        // The orientation's first column points along -X, opposite the port's +X direction, so the
        // flange is drawn back from the port point at X = 50.
        Assert.Equal(-1, script.EndPrepOrientation.GetColumn(0).X, 9);
        var plain = script.Create3DElements().Count;
        Assert.True(plain > 0);

        // Turning on insulation doubles the output: the flange is drawn once plain and once again
        // as insulation, and the last holder carries the Insulation tag.
        script.Insulation = 1;
        var withInsulation = script.Create3DElements();
        Assert.Equal(2 * plain, withInsulation.Count);
        Assert.Equal(BMdGraphicsType.Insulation, withInsulation.Last().GetGraphicsType());

        // With LENGTH at 0, RoundEndPrepScript returns null rather than an empty list, so callers
        // must check for null.
        typeInstance["LENGTH"].DoubleValue = 0;
        var none = new RoundEndPrepScript { SourcePort = Port(10, 0, 1), TypeInstance = typeInstance };
        none.Setup();
        Assert.Null(none.Create3DElements());
    }

    [Fact]
    public void ElbowRadiusAboveTheFittingOneIsReportedThroughTheMessageCenter()
    {
        // A sixth argument of 20 posts no Major Radius message, but 21 does, so the limit of 20
        // itself is accepted.
        new DrawElbow(Port(10, 0, -1), Port(10, 0, -1), 20, 20, 90, 20);
        Assert.Empty(Session.Messages.Where(m => m.Contains("Major Radius")));
        new DrawElbow(Port(10, 0, -1), Port(10, 0, -1), 20, 20, 90, 21);
        Assert.Contains(Session.Messages, m => m.Contains("'Major Radius' should be specified as a number greater than 0."));
    }
}
