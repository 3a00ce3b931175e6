// Joins 015_ComponentLibrary to the host: OpenPlant's nozzle manager (not in the repository) places a nozzle or lugs on
// equipment. It places the equipment, takes the datum its script draws (a line string named "~NAME" through the datum's
// Z axis point, origin and Y axis point: 022's DatumStructure) that the nozzle's DATUM names (else the first), computes
// the nozzle's parameters from the port it is to connect to (015's NozzleLocation of its TYPE_FOR_DATUM), then its
// points on that datum (015's Calculate*Points, CalculateLugsPoints for lugs), prints them, moves them from the datum's
// frame into the model and hands them to the script as the instance's ReferenceObject. 014's join calls it for
// "host bmec place NOZZLE|LUGS ... ON=EQUIPMENT [ON.PROPERTY=VALUE ...] [TO=x,y,z:dx,dy,dz]" (TO: the port to connect to).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using HostStandIn;
using OPMCommon.Equipment;

namespace Host.Joins
{
    public static class NozzleManagerJoin
    {
        delegate void Calculator(Dictionary<string, DPoint3d> points, IECInstance nozzle, DPoint3d origin, DPoint3d zAxis, DPoint3d yAxis);
        delegate NozzleLocation Locator(DatumStructure datum, Port port, IECInstance nozzle);

        static readonly Dictionary<string, Calculator> Calculators = new Dictionary<string, Calculator>(StringComparer.OrdinalIgnoreCase)
        {
            ["Axial"] = (p, n, o, z, y) => new CalculateAxialPoints(p, n, o, z, y),
            ["Radial"] = (p, n, o, z, y) => new CalculateRadialPoints(p, n, o, z, y),
            ["Radial extended"] = (p, n, o, z, y) => new CalculateRadialExtendedPoints(p, n, o, z, y),
            ["Skew radial"] = (p, n, o, z, y) => new CalculateSkewRadialPoints(p, n, o, z, y),
            ["Offset skew"] = (p, n, o, z, y) => new CalculateOffsetSkewPoints(p, n, o, z, y),
            ["Tangential"] = (p, n, o, z, y) => new CalculateTangentialPoints(p, n, o, z, y),
            ["Block top"] = (p, n, o, z, y) => new CalculateBlockTopPoints(p, n, o, z, y),
            ["Axial elbow"] = (p, n, o, z, y) => new CalculateAxialElbowPoints(p, n, o, z, y),
            ["Offset radial elbow"] = (p, n, o, z, y) => new CalculateOffsetRadialElbowPoints(p, n, o, z, y),
            ["Radial elbow"] = (p, n, o, z, y) => new CalculateRadialElbowPoints(p, n, o, z, y),
            ["Lugs"] = (p, n, o, z, y) => new Bentley.Building.Mechanical.ComponentLibrary.Lugs.CalculateLugsPoints(p, n, o, z, y),
        };

        static readonly Dictionary<string, Locator> Locators = new Dictionary<string, Locator>(StringComparer.OrdinalIgnoreCase)
        {
            ["Axial"] = (d, p, n) => new AxialNozzleLocation(d, p, n, 1, false),
            ["Radial"] = (d, p, n) => new RadialNozzleLocation(d, p, n, 1, false),
            ["Radial extended"] = (d, p, n) => new RadialExtendedNozzleLocation(d, p, n, 1, false),
            ["Skew radial"] = (d, p, n) => new SkewRadialNozzleLocation(d, p, n, 1, false),
            ["Offset skew"] = (d, p, n) => new OffsetSkewNozzleLocation(d, p, n, 1, false),
            ["Tangential"] = (d, p, n) => new TangentialNozzleLocation(d, p, n, 1, false),
            ["Block top"] = (d, p, n) => new BlockTopNozzleLocation(d, p, n, 1, false),
        };

        static DPoint3d Point(double[] xyz) => DPoint3d.FromXYZ(xyz[0], xyz[1], xyz[2]);

        internal static DPoint3d Point(string xyz)
        {
            var v = xyz.Split(',').Select(t => double.Parse(t, CultureInfo.InvariantCulture)).Concat(new[] { 0.0, 0.0 }).ToArray();
            return DPoint3d.FromXYZ(v[0], v[1], v[2]);
        }

        static string Text(IECInstance instance, string name)
        {
            var value = instance.FindPropertyValue(name, true, false, false);
            return value == null || value.IsNull || value.StringValue == "" ? null : value.StringValue;
        }

        /// <summary>Places the equipment and hands the nozzle or lugs their points on its datum; false (told) when they
        /// can't be placed.</summary>
        public static bool PlaceOnEquipment(BMECObject placed, IECInstance equipment, string to)
        {
            var lugs = placed.Component is Bentley.Building.Mechanical.ComponentLibrary.Lugs.Lugs;
            if (!lugs && !(placed.Component is Bentley.Building.Mechanical.ComponentLibrary.Nozzles.BaseNozzle)) return true;
            var nozzle = placed.Instance;
            MechanicalJoin.ImportSchema();   // as for any component OpenPlant places
            var before = Session.ActiveModel.Elements.Count;
            new BMECObject(equipment).Create();
            var datums = Session.ActiveModel.Elements.Skip(before)
                .Where(e => e.Points.Count == 3 && e.Properties.TryGetValue("linkage48814", out var name) && name.StartsWith("~"))
                .Select(e => new DatumStructure { DatumName = e.Properties["linkage48814"].Substring(1), ZAxisPt = Point(e.Points[0]), Origin = Point(e.Points[1]), YAxisPt = Point(e.Points[2]) })
                .ToList();
            if (datums.Count == 0) { Session.Out.WriteLine("no datum on " + equipment.ClassDefinition.Name); return false; }
            var datum = datums.FirstOrDefault(d => d.DatumName == Text(nozzle, "DATUM"));
            if (datum.DatumName == null) datum = datums[0];
            Session.Out.WriteLine($"datum {datum.DatumName}: origin {datum.Origin}, Z axis {datum.ZAxis}, Y axis {datum.YAxis}");

            var type = lugs ? "Lugs" : Text(nozzle, "TYPE_FOR_DATUM") ?? "Radial";
            if (!Calculators.TryGetValue(type, out var calculate)) { Session.Out.WriteLine("no nozzle type " + type); return false; }
            if (to != null && Locators.TryGetValue(type, out var locate))
            {
                var at = to.Split(':');
                var direction = at.Length > 1 ? Point(at[1]) - DPoint3d.Zero : DVector3d.UnitX;
                var port = new FluidPort { Location = Point(at[0]), Direction = direction, Orientation = direction.CrossProduct(DVector3d.UnitZ).Magnitude > 1e-9 ? DVector3d.UnitZ : DVector3d.UnitX };
                if (!locate(datum, port, nozzle).ComputeNozzleLocationParameters()) { Session.Out.WriteLine($"a {type} nozzle on datum {datum.DatumName} can't reach the port at {to}"); return false; }
            }

            var points = new Dictionary<string, DPoint3d>();
            calculate(points, nozzle, datum.Origin, (DPoint3d)datum.ZAxis, (DPoint3d)datum.YAxis);
            if (points.Count == 0) return false;
            // the datum's frame: X = Y x Z, Y, Z (NozzleLocation's axes), at its origin
            DVector3d z = datum.ZAxis.Normalize(), y = datum.YAxis.Normalize(), x = y.CrossProduct(z).Normalize();
            foreach (var key in points.Keys.ToList())
            {
                var local = points[key];
                var world = x * local.X + y * local.Y + z * local.Z;
                points[key] = key.Contains("Direction") ? DPoint3d.Zero + world : datum.Origin + world;
                Session.Out.WriteLine($"{key} {points[key]}");
            }
            nozzle.ReferenceObject = points;
            return true;
        }
    }

    // OpenPlant's route tool (not in the repository) hands a flexible component (IFlexible: FlexibleHose, HvacFlexibleDuct)
    // the path drawn for it, a line string through its points, once the component is set up (its ports made); the script
    // takes its place and LENGTH from it. 014's join calls it for "host bmec place CLASS PATH=x,y,z;x,y,z;... [PROPERTY=VALUE ...]".
    public static class RouteToolJoin
    {
        public static bool HandPath(BMECObject placed, string path)
        {
            if (!(placed.Component is IFlexible flexible)) { Session.Out.WriteLine(placed.Instance.ClassDefinition.Name + " takes no path"); return false; }
            var points = path.Split(';').Select(NozzleManagerJoin.Point).ToArray();
            placed.Component.Setup();
            using (var app = new BMApplication()) flexible.PathElement = app.CreateLineStringElement(points);
            Session.Out.WriteLine("path " + string.Join(" ", points));
            return true;
        }
    }
}
