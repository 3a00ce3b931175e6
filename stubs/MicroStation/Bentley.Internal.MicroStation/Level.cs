// Stand-in for Bentley.Internal.MicroStation.Level (MicroStation host API): a level of the level table (see
// Settings). Its symbology comes from the design file's config variable LEVEL_<name>, e.g.
// "config LEVEL_Walls = color=3 weight=2 style=1"; missing values are 0.
using System;
using System.Globalization;
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public class Level
    {
        public string Name { get; }
        public uint ElementColor { get; }
        public uint ElementWeight { get; }
        public int ElementStyle { get; }
        public uint Code { get; }
        public string DisplayName => Name;

        public Level(ModelReference modelRef, LevelID id)
        {
            var names = Settings.LevelNames();
            int index = (int)id - 1;
            if (index < 0 || index >= names.Count) throw new ArgumentException("no level with id " + (uint)id);
            Name = names[index];
            Code = (uint)id;
            var file = modelRef?.Model?.File ?? HostStandIn.Session.ActiveFile;
            if (!file.ConfigVariables.TryGetValue("LEVEL_" + Name, out var symbology)) return;
            foreach (var pair in symbology.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=');
                if (kv.Length != 2) continue;
                var value = int.Parse(kv[1], CultureInfo.InvariantCulture);
                switch (kv[0].ToLowerInvariant())
                {
                    case "color": ElementColor = (uint)value; break;
                    case "weight": ElementWeight = (uint)value; break;
                    case "style": ElementStyle = value; break;
                }
            }
        }
    }
}
