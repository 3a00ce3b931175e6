// Stand-in for Bentley.Internal.MicroStation.Elements.LevelEntryElement (MicroStation host API): an entry of the level
// table (a TableEntry record on level LevelIDs.Tables.Level), named by record property name=...; its symbology and
// flags are those of that level (Level, from config LEVEL_<name>), snap and by-cell from record properties snap=,
// bycell= (1 or 0; snap on, by-cell off unless given).
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class LevelEntryElement : TableEntry
    {
        internal LevelEntryElement(ElementRecord record) : base(record) { }

        Level Level => new Level(GetModelReference(), (LevelID)Settings.GetLevelIdFromName(Name));

        bool Flag(string key, bool unset) => Record.Properties.TryGetValue(key, out var value) ? value.Trim() != "0" : unset;

        public new string Description => Level.Description;
        public uint Code => Level.Code;
        public int Style => Level.Style;
        public int ElementStyle => Level.ElementStyle;
        public uint Weight => Level.Weight;
        public uint ElementWeight => Level.ElementWeight;
        public ElementColor Color => Level.Color;
        public ElementColor ElementColor => Level.ElementColor;
        /// <summary>1 when the level is locked, else 0.</summary>
        public int ElementAccess => Level.IsLocked ? 1 : 0;
        public bool Display => Level.GlobalDisplay;
        public bool Frozen => Level.GlobalFreeze;
        public bool Plot => Level.Plot;
        public bool Snap => Flag("snap", true);
        public bool ByCell => Flag("bycell", false);
        public bool External => Level.IsExternal;
        public bool ReadOnly => Level.IsReadOnly;
        public bool Hidden => Level.IsHidden;
        public bool ColorFlag => Level.ColorOverride;
        public bool StyleFlag => Level.StyleOverride;
        public bool WeightFlag => Level.WeightOverride;
    }
}
