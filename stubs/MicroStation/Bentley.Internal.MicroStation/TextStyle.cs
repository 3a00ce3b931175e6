// Stand-in for Bentley.Internal.MicroStation.TextStyle (MicroStation host API): a text style of the active file; the
// styles are named by the design file's config variable TEXTSTYLES (';'-separated).
using System;
using System.Collections.Generic;

namespace Bentley.Internal.MicroStation
{
    public class TextStyle
    {
        public TextStyle(string name) { Name = name; }

        public string Name { get; set; }

        /// <summary>The active file's text styles (with those of its libraries when includeLibraries).</summary>
        public static List<TextStyle> GetAll(bool includeLibraries)
        {
            var styles = new List<TextStyle>();
            if (HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue("TEXTSTYLES", out var names))
                foreach (var name in names.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    styles.Add(new TextStyle(name.Trim()));
            return styles;
        }

        public override string ToString() => Name;
    }
}
