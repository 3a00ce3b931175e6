// Part of the host stand-in (no Bentley type): typed reads and writes of a design-file record's properties and points,
// used by the element stand-ins (Bentley.Internal.MicroStation.Elements.*) to keep their data in the record.
using System.Globalization;
using Bentley.Geometry;

namespace HostStandIn
{
    public static class RecordValues
    {
        public static string Get(this ElementRecord record, string key, string defaultValue = null) =>
            record.Properties.TryGetValue(key, out var value) ? value : defaultValue;

        public static void Set(this ElementRecord record, string key, string value) => record.Properties[key] = value;

        public static double GetDouble(this ElementRecord record, string key, double defaultValue = 0.0) =>
            record.Properties.TryGetValue(key, out var value) ? double.Parse(value, CultureInfo.InvariantCulture) : defaultValue;

        public static void SetDouble(this ElementRecord record, string key, double value) =>
            record.Properties[key] = value.ToString("R", CultureInfo.InvariantCulture);

        public static int GetInt(this ElementRecord record, string key, int defaultValue = 0) =>
            record.Properties.TryGetValue(key, out var value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;

        public static void SetInt(this ElementRecord record, string key, int value) =>
            record.Properties[key] = value.ToString(CultureInfo.InvariantCulture);

        public static bool GetBool(this ElementRecord record, string key, bool defaultValue = false) =>
            record.Properties.TryGetValue(key, out var value) ? (value == "1" || bool.Parse(value)) : defaultValue;

        public static void SetBool(this ElementRecord record, string key, bool value) => record.Properties[key] = value ? "true" : "false";

        /// <summary>A point kept as "x,y,z" in a property.</summary>
        public static DPoint3d GetPoint(this ElementRecord record, string key, DPoint3d defaultValue)
        {
            if (!record.Properties.TryGetValue(key, out var value)) return defaultValue;
            var xyz = value.Split(',');
            double At(int i) => i < xyz.Length ? double.Parse(xyz[i], CultureInfo.InvariantCulture) : 0.0;
            return new DPoint3d(At(0), At(1), At(2));
        }

        public static void SetPoint(this ElementRecord record, string key, DPoint3d point) =>
            record.Properties[key] = string.Join(",", point.X.ToString("R", CultureInfo.InvariantCulture),
                point.Y.ToString("R", CultureInfo.InvariantCulture), point.Z.ToString("R", CultureInfo.InvariantCulture));

        /// <summary>The record's point N (the origin when it has fewer points).</summary>
        public static DPoint3d PointAt(this ElementRecord record, int index) =>
            index >= 0 && index < record.Points.Count ? new DPoint3d(record.Points[index][0], record.Points[index][1], record.Points[index][2]) : DPoint3d.Zero;

        public static void SetPointAt(this ElementRecord record, int index, DPoint3d point)
        {
            while (record.Points.Count <= index) record.Points.Add(new double[3]);
            record.Points[index] = new[] { point.X, point.Y, point.Z };
        }
    }
}
