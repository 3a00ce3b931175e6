// Stand-in for Bentley.Internal.MicroStation.SheetDefinition (MicroStation host API): the sheet settings of a model,
// kept as the design file's variables "<model>.SHEET.<setting>" (e.g. "config Default.SHEET.ENABLED = true").
using System.Globalization;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public class SheetDefinition
    {
        readonly ModelRecord model;

        internal SheetDefinition(ModelRecord model) { this.model = model; }

        string Get(string key, string unset) =>
            model?.File != null && model.File.ConfigVariables.TryGetValue(model.Name + ".SHEET." + key, out var value) ? value : unset;
        void Set(string key, string value) => model.File.ConfigVariables[model.Name + ".SHEET." + key] = value;
        double GetDouble(string key) => double.Parse(Get(key, "0"), CultureInfo.InvariantCulture);
        void SetDouble(string key, double value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        public bool IsEnabled { get { return bool.Parse(Get("ENABLED", "false")); } set { Set("ENABLED", value.ToString()); } }
        public uint SheetNumber { get { return uint.Parse(Get("NUMBER", "0"), CultureInfo.InvariantCulture); } set { Set("NUMBER", value.ToString(CultureInfo.InvariantCulture)); } }
        public string SheetName { get { return Get("NAME", string.Empty); } set { Set("NAME", value); } }
        /// <summary>Sheet size (UORs) and rotation (radians).</summary>
        public double Width { get { return GetDouble("WIDTH"); } set { SetDouble("WIDTH", value); } }
        public double Height { get { return GetDouble("HEIGHT"); } set { SetDouble("HEIGHT", value); } }
        public double Rotation { get { return GetDouble("ROTATION"); } set { SetDouble("ROTATION", value); } }

        /// <summary>The sheet's origin (UORs): "x,y".</summary>
        public DPoint2d Origin
        {
            get
            {
                var xy = Get("ORIGIN", "0,0").Split(',');
                return new DPoint2d(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture));
            }
            set { Set("ORIGIN", string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R}", value.X, value.Y)); }
        }

        /// <summary>The model's annotation scale: a named scale (see ScaleEnumerator) or a factor; 1:1 when unset.</summary>
        public Scale AnnotationScale
        {
            get
            {
                double factor = GetDouble("ANNOTATIONSCALE");
                return Scale.FindByFactor(factor == 0.0 ? 1.0 : factor);
            }
            set { SetDouble("ANNOTATIONSCALE", value.ScaleFactor); }
        }
    }
}
