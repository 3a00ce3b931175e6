// Stand-in for Bentley.Internal.MicroStation.Elements.View (MicroStation host API): a saved view element; its
// non-model (record property nonmodel=NAME) is the model it lives in, if any. Its level mask has one entry, the
// master model's levels, those named in record property levelsoff=NAME;NAME off.
using Bentley.Internal.MicroStation;
using System;
using System.Linq;
using Bentley.Internal.MicroStation.WinForms;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class View : Element, ILevelMaskHost, IDynamicViewSettingsHost
    {
        internal View(ElementRecord record) : base(record) { }

        string[] LevelsOff => Record.Properties.TryGetValue("levelsoff", out var off)
            ? off.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];

        public LevelMaskTreeHandle GetLevelMask() =>
            new LevelMaskTreeHandle(new[] { new LMTreeEntry(0, Settings.LevelNames().Select((name, i) =>
                new LevelNameValueHolder((ulong)i + 1, name, !LevelsOff.Contains(name))), LMReferenceState.ReferenceDisplayCapableBackground) });

        public void SetLevelMask(LevelMaskTreeHandle levelMask) =>
            Record.Properties["levelsoff"] = string.Join(";", levelMask.Entries.Where(e => e.AttachmentID == 0)
                .SelectMany(e => e.GetLevelNameValueList().Cast<LevelNameValueHolder>()).Where(l => !l.State).Select(l => l.Name));

        // The saved view's settings, kept in the record: name, description, discipline, purpose, type (record properties),
        // origin point 0, extents (delta) point 1, camera point 2, activez, aspectratio, bgcolor, display style, flags
        // (record property flags=NAME;NAME, the flags that are on).
        public string Name { get { return Record.Get("name", string.Empty); } set { Record.Set("name", value); } }
        public new string Description { get { return Record.Get("description", string.Empty); } set { Record.Set("description", value); } }
        public string Discipline { get { return Record.Get("discipline", string.Empty); } set { Record.Set("discipline", value); } }
        public string ViewPurpose { get { return Record.Get("purpose", string.Empty); } set { Record.Set("purpose", value); } }
        public string ViewType { get { return Record.Get("viewtype", "Normal"); } set { Record.Set("viewtype", value); } }
        public Bentley.Geometry.DPoint3d Origin { get { return Record.PointAt(0); } set { Record.SetPointAt(0, value); } }
        public Bentley.Geometry.DPoint3d Delta { get { return Record.PointAt(1); } set { Record.SetPointAt(1, value); } }
        public Bentley.Geometry.DPoint3d CameraPosition { get { return Record.PointAt(2); } set { Record.SetPointAt(2, value); } }
        public double ActiveZ { get { return Record.GetDouble("activez"); } set { Record.SetDouble("activez", value); } }
        public double AspectRatio => Delta.Y == 0 ? 1.0 : Delta.X / Delta.Y;
        /// <summary>Views of drawing and sheet purposes can make callouts.</summary>
        public bool CanGenerateCallout => ViewPurpose != "Sheet";
        public ModelReference RootModelRef => GetModelReference();
        /// <summary>The model reference as the host's ModelReference(IntPtr) takes it (the model's index in its file).</summary>
        public new IntPtr ModelRef => new IntPtr(Record.Model == null ? 0 : Record.Model.File.Models.IndexOf(Record.Model));

        public ElementColor Backgroundcolor
        {
            get { var color = new ElementColor(); color.SetIndex(Record.GetInt("bgcolor"), GetModelReference()); return color; }
            set { Record.SetInt("bgcolor", value.Index); }
        }

        string[] Flags => Record.Get("flags", string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        public bool GetFlag(string name) => Flags.Contains(name, StringComparer.OrdinalIgnoreCase);

        public void SetFlag(string name, bool on) =>
            Record.Set("flags", string.Join(";", Flags.Where(f => !string.Equals(f, name, StringComparison.OrdinalIgnoreCase)).Concat(on ? new[] { name } : new string[0])));

        /// <summary>The section-clip element the view uses (record property clip=ID), or null.</summary>
        public Element GetClipElement() =>
            Record.Properties.TryGetValue("clip", out var id) && Record.Model != null ? FromRecord(Record.Model.Find(long.Parse(id))) : null;

        // IDynamicViewSettingsHost: a view with a clip element (record property clip=ID) shows by its dynamic view settings,
        // kept as record properties dvs.<setting> (e.g. dvs.ForwardDisplay=false, dvs.CutDisplayStyle=Hidden).
        public bool UsesDynamicViewSettings() => Record.Properties.ContainsKey("clip");

        public DynamicViewSettings GetDynamicViewSettings()
        {
            var settings = new DynamicViewSettings();
            foreach (var property in typeof(DynamicViewSettings).GetProperties())
                if (Record.Properties.TryGetValue("dvs." + property.Name, out var value))
                    property.SetValue(settings, property.PropertyType == typeof(bool) ? (object)bool.Parse(value) : value);
            return settings;
        }

        public void SetDynamicViewSettings(DynamicViewSettings settings)
        {
            foreach (var property in typeof(DynamicViewSettings).GetProperties())
            {
                var value = property.GetValue(settings);
                if (value == null) Record.Properties.Remove("dvs." + property.Name);
                else Record.Properties["dvs." + property.Name] = property.PropertyType == typeof(bool) ? ((bool)value ? "true" : "false") : (string)value;
            }
        }

        static readonly string[] StandardNames = { "Top", "Bottom", "Left", "Right", "Front", "Back", "Isometric", "Right Isometric" };

        /// <summary>The name of standard view N (1 top .. 8 right isometric).</summary>
        public static string GetStandardNameFromIndex(int index) => index >= 1 && index <= StandardNames.Length ? StandardNames[index - 1] : string.Empty;

        /// <summary>The disciplines of the seed views (config VIEW_DISCIPLINES = A;B).</summary>
        public static string[] GetSeedViewDisciplineValues() => ConfigList("VIEW_DISCIPLINES", "Architectural;Civil;Electrical;Mechanical;Structural");

        /// <summary>The purposes of the seed views (config VIEW_PURPOSES = A;B).</summary>
        public static string[] GetSeedViewPurposeValues() => ConfigList("VIEW_PURPOSES", "Plan;Elevation;Section;Detail;Sheet");

        static string[] ConfigList(string name, string defaults) =>
            (HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue(name, out var list) ? list : defaults).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        public ModelReference NonModelRef
        {
            get
            {
                if (!Record.Properties.TryGetValue("nonmodel", out var name) || Record.Model == null) return null;
                var model = Record.Model.File.Models.Find(m => m.Name == name);
                return model == null ? null : new ModelReference(model);
            }
        }
    }
}
