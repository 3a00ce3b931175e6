// Stand-in for Bentley.Internal.RealDwg.DwgFileWrapper (MicroStation RealDWG host API): an open DWG file; its header
// system variables (by name) are the design file's variables of the same name.
using System;
using System.Globalization;
using Bentley.Geometry;
using Bentley.Internal.MicroStation;

namespace Bentley.Internal.RealDwg
{
    public class DwgFileWrapper : DgnFileObject
    {
        public DwgFileWrapper(ModelReference modelReference) : base(modelReference) { }

        string Get(string name) => File.ConfigVariables.TryGetValue(name, out var value) ? value : null;
        void Set(string name, object value) => File.ConfigVariables[name] = Convert.ToString(value, CultureInfo.InvariantCulture);

        public int GetInteger(string name) => Get(name) == null ? 0 : int.Parse(Get(name), CultureInfo.InvariantCulture);
        public void SetInteger(string name, int value) => Set(name, value);
        public string GetString(string name) => Get(name) ?? string.Empty;
        public void SetString(string name, string value) => Set(name, value);
        public double GetDouble(string name) => Get(name) == null ? 0.0 : double.Parse(Get(name), CultureInfo.InvariantCulture);
        public void SetDouble(string name, double value) => Set(name, value);
        public bool GetBoolean(string name) => Get(name) != null && (Get(name) == "1" || bool.TryParse(Get(name), out var b) && b);
        public void SetBoolean(string name, bool value) => Set(name, value ? "1" : "0");

        public DPoint3d GetDPoint3d(string name)
        {
            var point = new DPoint3d();
            var parts = (Get(name) ?? "0,0,0").Split(',');
            point.x = double.Parse(parts[0], CultureInfo.InvariantCulture);
            point.y = double.Parse(parts[1], CultureInfo.InvariantCulture);
            point.z = parts.Length > 2 ? double.Parse(parts[2], CultureInfo.InvariantCulture) : 0.0;
            return point;
        }

        public void SetDPoint3d(string name, DPoint3d value) =>
            Set(name, string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", value.x, value.y, value.z));
    }
}
