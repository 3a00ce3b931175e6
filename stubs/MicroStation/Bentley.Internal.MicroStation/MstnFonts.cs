// Stand-in for Bentley.Internal.MicroStation.MstnFonts (MicroStation host API): the font table: font 0..n from the
// design file's config variable FONTS (';'-separated names), else the standard fonts; big fonts from BIGFONTS.
using System;
using System.Collections.Generic;
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public static class MstnFonts
    {
        static List<MstnFont> Table(string configVar, string defaults, bool big)
        {
            var names = HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue(configVar, out var list) ? list : defaults;
            var fonts = new List<MstnFont>();
            uint number = 0;
            foreach (var entry in names.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // NAME or NAME:TYPE (rsc, shx, truetype; rsc when not said)
                var parts = entry.Split(':');
                var type = MstnFontType.Rsc;
                if (parts.Length > 1) Enum.TryParse(parts[1].Trim(), true, out type);
                fonts.Add(new MstnFont(number++, parts[0].Trim(), type, big));
            }
            return fonts;
        }

        static List<MstnFont> Fonts => Table("FONTS", "STANDARD;WORKING;FANCY;ENGINEERING;Arial:TrueType;txt:Shx", false);

        /// <summary>
        /// Ignores dgnFile in this stub: the list always comes from the active file, unlike the
        /// host, which reads the given file's fonts.
        /// </summary>
        public static void GetFontList(List<MstnFont> fonts, IntPtr dgnFile) => fonts.AddRange(Fonts);
        public static void GetBigFontList(List<MstnFont> fonts, IntPtr dgnFile) => fonts.AddRange(Table("BIGFONTS", "", true));

        /// <summary>The font of that number, or null.</summary>
        public static MstnFont GetFontFromNumber(uint number, IntPtr dgnFile) => Fonts.Find(f => f.Number == number);

        /// <summary>The font of that name (any case), or null.</summary>
        public static MstnFont GetFontFromName(string name, IntPtr dgnFile) =>
            Fonts.Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>The font of that name, with its number in number; null (number unchanged) when there is none.</summary>
        public static MstnFont GetFontFromName(ref uint number, string name, IntPtr dgnFile)
        {
            var font = GetFontFromName(name, dgnFile);
            if (font != null) number = font.Number;
            return font;
        }

        /// <summary>The number of the font in the file's font table (the stand-in's numbers are the table's).</summary>
        public static MstnFont ResolveFontNumber(uint number, IntPtr dgnFile) => GetFontFromNumber(number, dgnFile);
    }
}
