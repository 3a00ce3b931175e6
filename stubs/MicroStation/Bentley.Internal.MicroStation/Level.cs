// Stand-in for Bentley.Internal.MicroStation.Level (MicroStation host API): a level of the level table (see
// Settings). Its symbology comes from the design file's config variable LEVEL_<name>, e.g.
// "config LEVEL_Walls = color=3 weight=2 style=1"; missing values are 0. The same variable keeps the level's override
// symbology (ocolor, oweight, ostyle), its flags (lock, display, frozen, plot, readonly, hidden, colorflag, styleflag,
// weightflag: 1 or 0), its code and its description (desc, last, to the end); Rewrite writes them back (and renames
// the elements' level when Name changed).
using System;
using System.Globalization;
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public class Level
    {
        public string Name { get; set; }
        public Elements.ElementColor ElementColor { get; set; } = new Elements.ElementColor();
        public uint ElementWeight { get; set; }
        public int ElementStyle { get; set; }
        public uint Code { get; set; }
        public Elements.ElementColor Color { get; set; } = new Elements.ElementColor();
        public uint Weight { get; set; }
        public int Style { get; set; }
        public bool IsLocked { get; set; }
        public bool GlobalDisplay { get; set; } = true;
        public bool GlobalFreeze { get; set; }
        public bool Plot { get; set; } = true;
        public bool IsExternal => false;
        public bool IsReadOnly { get; set; }
        public bool IsHidden { get; set; }
        public bool ColorOverride { get; set; }
        public bool StyleOverride { get; set; }
        public bool WeightOverride { get; set; }
        public string Description { get; set; } = string.Empty;
        string tableName;
        readonly DesignFile file;
        public string DisplayName => Name;

        public Level(ModelReference modelRef, LevelID id)
        {
            var names = Settings.LevelNames();
            int index = (int)id - 1;
            if (index < 0 || index >= names.Count) throw new ArgumentException("no level with id " + (uint)id);
            Name = names[index];
            Code = (uint)id;
            tableName = Name;
            file = modelRef?.Model?.File ?? HostStandIn.Session.ActiveFile;
            if (!file.ConfigVariables.TryGetValue("LEVEL_" + Name, out var symbology)) return;
            int desc = symbology.IndexOf("desc=", StringComparison.Ordinal);
            if (desc >= 0) { Description = symbology.Substring(desc + 5); symbology = symbology.Substring(0, desc); }
            foreach (var pair in symbology.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=');
                if (kv.Length != 2) continue;
                var value = int.Parse(kv[1], CultureInfo.InvariantCulture);
                switch (kv[0].ToLowerInvariant())
                {
                    case "color": ElementColor.Index = value; break;
                    case "ocolor": Color.Index = value; break;
                    case "oweight": Weight = (uint)value; break;
                    case "ostyle": Style = value; break;
                    case "code": Code = (uint)value; break;
                    case "lock": IsLocked = value != 0; break;
                    case "display": GlobalDisplay = value != 0; break;
                    case "frozen": GlobalFreeze = value != 0; break;
                    case "plot": Plot = value != 0; break;
                    case "readonly": IsReadOnly = value != 0; break;
                    case "hidden": IsHidden = value != 0; break;
                    case "colorflag": ColorOverride = value != 0; break;
                    case "styleflag": StyleOverride = value != 0; break;
                    case "weightflag": WeightOverride = value != 0; break;
                    case "weight": ElementWeight = (uint)value; break;
                    case "style": ElementStyle = value; break;
                }
            }
        }

        /// <summary>Writes the level back to the design file.</summary>
        public void Rewrite()
        {
            if (Name != tableName)
            {
                file.ConfigVariables.Remove("LEVEL_" + tableName);
                foreach (var model in file.Models)
                    foreach (var element in model.Elements)
                        if (element.Level == tableName) element.Level = Name;
                tableName = Name;
            }
            Func<bool, int> b = flag => flag ? 1 : 0;
            file.ConfigVariables["LEVEL_" + Name] = string.Format(CultureInfo.InvariantCulture,
                "color={0} weight={1} style={2} ocolor={3} oweight={4} ostyle={5} code={6} lock={7} display={8} frozen={9} plot={10} readonly={11} hidden={12} colorflag={13} styleflag={14} weightflag={15} desc={16}",
                ElementColor?.Index ?? 0, ElementWeight, ElementStyle, Color?.Index ?? 0, Weight, Style, Code, b(IsLocked), b(GlobalDisplay), b(GlobalFreeze),
                b(Plot), b(IsReadOnly), b(IsHidden), b(ColorOverride), b(StyleOverride), b(WeightOverride), Description);
        }
    }
}
