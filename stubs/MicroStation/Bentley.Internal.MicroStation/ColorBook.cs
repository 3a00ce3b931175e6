// Stand-in for Bentley.Internal.MicroStation.ColorBook (MicroStation host API): a named colour book. The stand-in's
// books are the design file's config variables COLORBOOK_<name>, each "Entry=r/g/b;Entry=r/g/b;...".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public class ColorBook
    {
        const string Prefix = "COLORBOOK_";

        public string Name { get; }
        internal List<ColorBookEntry> Entries { get; } = new List<ColorBookEntry>();

        public ColorBook(string name)
        {
            Name = name;
            if (name == null || !HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue(Prefix + name, out var text)) return;
            foreach (var entry in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = entry.IndexOf('=');
                var rgb = entry.Substring(eq + 1).Split('/').Select(v => int.Parse(v.Trim(), CultureInfo.InvariantCulture)).ToArray();
                Entries.Add(new ColorBookEntry(entry.Substring(0, eq).Trim(), System.Drawing.Color.FromArgb(rgb[0], rgb[1], rgb[2])));
            }
        }

        internal static List<string> BookNames() =>
            HostStandIn.Session.ActiveFile.ConfigVariables.Keys.Where(k => k.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
                .Select(k => k.Substring(Prefix.Length)).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();

        public override string ToString() => Name;
    }
}
