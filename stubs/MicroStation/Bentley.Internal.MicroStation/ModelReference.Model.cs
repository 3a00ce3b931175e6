// Stand-in for Bentley.Internal.MicroStation.ModelReference (MicroStation host API), the model's own settings: its
// name, type, cell settings, description, default reference logical name, kept as the design file's variables
// "<model>.<setting>" (e.g. "config Default.TYPE = Sheet", "config Default.CELLTYPE = Point").
using System;
using System.Globalization;

namespace Bentley.Internal.MicroStation
{
    public partial class ModelReference
    {
        public enum ModelType { Normal = 0, Design = 0, Sheet = 1, Redline = 2, Drawing = 3 }
        public enum CellLibType { Graphic = 0, Header = 1, Point = 3, Parametric = 5 }

        string Setting(string key, string unset) =>
            Model?.File != null && Model.File.ConfigVariables.TryGetValue(Model.Name + "." + key, out var value) ? value : unset;
        void SetSetting(string key, string value) => Model.File.ConfigVariables[Model.Name + "." + key] = value;

        public string Name => Model?.Name ?? string.Empty;
        public string Description { get { return Setting("DESCRIPTION", string.Empty); } set { SetSetting("DESCRIPTION", value); } }
        public string DefaultRefLogical { get { return Setting("DEFAULTREFLOGICAL", string.Empty); } set { SetSetting("DEFAULTREFLOGICAL", value); } }

        /// <summary>The model's type (ModelType) as a number.</summary>
        public int ExtendedType
        {
            get { return (int)(ModelType)Enum.Parse(typeof(ModelType), Setting("TYPE", "Design"), true); }
            set { SetSetting("TYPE", ((ModelType)value).ToString()); }
        }

        /// <summary>A 2D model shown as 3D: "<model>.TREATAS3D = true".</summary>
        public bool TreatAs3D => Is3D || bool.Parse(Setting("TREATAS3D", "false"));

        public bool CanBePlacedAsCell { get { return bool.Parse(Setting("PLACEASCELL", "false")); } set { SetSetting("PLACEASCELL", value.ToString()); } }
        public CellLibType CellType
        {
            get { return (CellLibType)Enum.Parse(typeof(CellLibType), Setting("CELLTYPE", "Graphic"), true); }
            set { SetSetting("CELLTYPE", value.ToString()); }
        }
    }
}
