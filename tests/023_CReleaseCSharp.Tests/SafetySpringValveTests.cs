using System;
using System.IO;
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using HostStandIn;
using Xunit;

// The safety spring valve placed as "host bmec place SAFETY_SPRING_VALVE ..." places it (014's BMECObject.Create), from the
// shipped schema (023_CReleaseCSharp/Schemas), with its two port instances related as the catalog hands them.
public class SafetySpringValveTests
{
    [Fact]
    public void PlacingASafetySpringValveDrawsItsBodyFlangeAndCenterLinesAndPlacesItsRunPort()
    {
        // Reset first so elements left by other tests do not skew the Max and Single checks below.
        Session.Reset();
        Session.ActiveFile = DesignFile.Parse("config OPM_DIR_SCHEMAS = " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schemas") +
            "\nconfig OPM_PRIMARY_SCHEMA = SafetySpringValve.01.00\n");
        var manager = BMECInstanceManager.Instance;
        Assert.NotNull(manager.Schema); // loaded once, as OpenPlant does on start
        var valve = manager.CreateECInstance("SAFETY_SPRING_VALVE");
        foreach (var (name, value) in new[] { ("COMP_HEIGHT", 120.0), ("NOMINAL_DIAMETER", 10.0), ("NOMINAL_DIAMETER_RUN_END", 10.0),
            ("DESIGN_LENGTH_CENTER_TO_OUTLET_END", 40.0), ("DESIGN_LENGTH_CENTER_TO_RUN_END", 30.0), ("FLNG_TH_M", 2.0), ("FLNG_OD_M", 26.0), ("WALL_THICKNESS", 1.0) })
            valve[name].DoubleValue = value;
        valve["END_COND_M"].StringValue = "FL";
        valve["END_COND_R"].StringValue = "BW";
        // Ports get sequence numbers 1 and 2, and GetClass must find PIPING_COMPONENT_HAS_PORT in
        // the loaded schema.
        for (int i = 1; i <= 2; i++)
        {
            var port = manager.CreateECInstance("FLUID_PORT");
            port["PORT_SEQUENCE_NUMBER"].IntValue = i;
            var relationship = (IECRelationshipInstance)((ECRelationshipClass)manager.Schema.GetClass("PIPING_COMPONENT_HAS_PORT")).CreateInstance();
            relationship.Source = valve;
            relationship.Target = port;
        }

        var placed = new BMECObject(valve);
        Assert.Equal(0, placed.Create());
        Assert.Equal("SafetySpringValve.SAFETY_SPRING_VALVE", placed.Component.GetType().FullName);
        var run = placed.Component.Ports[1];
        // The run port lands at DESIGN_LENGTH_CENTER_TO_RUN_END along X and
        // DESIGN_LENGTH_CENTER_TO_OUTLET_END along Y, giving (30, 40, 0).
        Assert.Equal(new[] { 30.0, 40, 0 }, new[] { run.Location.X, run.Location.Y, run.Location.Z });
        Assert.Equal(1, run.Direction.X);

        var elements = Session.ActiveModel.Elements;
        // The 6 is decimal places of precision, not a tolerance in drawing units.
        Assert.Equal(120, elements.SelectMany(e => e.Points).Max(p => p[1]), 6);   // the spring cylinder reaches COMP_HEIGHT
        Assert.Contains(elements, e => e.Type == "Line" && e.Style == 4 && e.Points[0][1] == 0 && e.Points[1][1] == 120); // the centre line
        // the main port's flange: FLNG_TH_M thick, FLNG_OD_M and the walls across; none at the run port (not flanged)
        Assert.Single(elements, e => e.Type == "Solid" && e.Properties["end1Width"] == "28" && e.Points[1][1] == 2);
        Assert.Equal(0, ((Bentley.Building.Mechanical.Components.FluidPort)run).Diameter);
    }
}
