// Stand-in for Bentley.Internal.MicroStation.TextStyle (MicroStation host API): a text style of the active file; the
// styles are named by the design file's config variable TEXTSTYLES (';'-separated), the values of style N are kept in
// TEXTSTYLE_N as KEY=VALUE words: height, font, bigfont, linespacingtype, linespacing, and the flags (true|false)
// italics, colorflag, vertical, fractions, underline, overline, underlinestyleflag, overlinestyleflag,
// backgroundstyleflag, library.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Bentley.Internal.MicroStation
{
    public class TextStyle
    {
        public TextStyle(string name) { Name = name; }

        public string Name { get; set; }

        /// <summary>The model the style's distances are measured in: the active model.</summary>
        public ModelReference AssociatedModelReference => ModelReference.Active;

        // The style's properties the property pane shows (ECPaneProperty) and reads to decide which are read-only.
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 100, ExtendedType = Bentley.ECObjects.UI.ECPropertyPane.PropertyExtendedType.Double)]
        public double Height { get { return double.Parse(Get("height", "1"), CultureInfo.InvariantCulture); } set { Set("height", value); } }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 99)]
        public MstnFont Font { get { return MstnFonts.GetFontFromName(Get("font", ""), IntPtr.Zero); } set { Set("font", value?.Name); } }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 98)]
        public MstnFont ShxBigFont
        {
            get { var fonts = new List<MstnFont>(); MstnFonts.GetBigFontList(fonts, IntPtr.Zero); return fonts.Find(f => f.Name == Get("bigfont", "")); }
            set { Set("bigfont", value?.Name); }
        }
        /// <summary>A style of an attached library, not of the file: read-only.</summary>
        public bool IsLibraryStyle { get { return Flag("library"); } set { Set("library", value); } }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 97)]
        public bool Italics { get { return Flag("italics"); } set { Set("italics", value); } }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 96)]
        public bool ColorFlag { get { return Flag("colorflag"); } set { Set("colorflag", value); } }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 95)]
        public bool Vertical { get { return Flag("vertical"); } set { Set("vertical", value); } }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 94)]
        public bool Fractions { get { return Flag("fractions"); } set { Set("fractions", value); } }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 93)]
        public bool Underline { get { return Flag("underline"); } set { Set("underline", value); } }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 92)]
        public bool Underlinestyleflag { get { return Flag("underlinestyleflag"); } set { Set("underlinestyleflag", value); } }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 91)]
        public bool Overline { get { return Flag("overline"); } set { Set("overline", value); } }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 90)]
        public bool Overlinestyleflag { get { return Flag("overlinestyleflag"); } set { Set("overlinestyleflag", value); } }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 89)]
        public bool Backgroundstyleflag { get { return Flag("backgroundstyleflag"); } set { Set("backgroundstyleflag", value); } }
        public Bentley.MicroStation.Text.LineSpacingType LineSpacingType
        {
            get { return (Bentley.MicroStation.Text.LineSpacingType)Enum.Parse(typeof(Bentley.MicroStation.Text.LineSpacingType), Get("linespacingtype", "Exact"), true); }
            set { Set("linespacingtype", value); }
        }

        /// <summary>A distance (UORs), or for Automatic spacing a factor of the height.</summary>
        public double LineSpacing { get { return double.Parse(Get("linespacing", "0"), CultureInfo.InvariantCulture); } set { Set("linespacing", value); } }

        Dictionary<string, string> Values()
        {
            var values = new Dictionary<string, string>();
            if (HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue("TEXTSTYLE_" + Name, out var text))
                foreach (var pair in text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    if (pair.IndexOf('=') > 0) values[pair.Substring(0, pair.IndexOf('=')).ToLowerInvariant()] = pair.Substring(pair.IndexOf('=') + 1);
            return values;
        }

        string Get(string key, string defaultValue) => Values().TryGetValue(key, out var value) ? value : defaultValue;
        bool Flag(string key) => bool.Parse(Get(key, "false"));

        void Set(string key, object value)
        {
            var values = Values();
            values[key] = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            HostStandIn.Session.ActiveFile.ConfigVariables["TEXTSTYLE_" + Name] = string.Join(" ", values.Select(v => v.Key + "=" + v.Value));
        }

        /// <summary>The style's line spacing measured as the line spacing type typeValue asks (a factor of the height
        /// for Automatic, else a distance).</summary>
        public double ConvertLineSpacingValue(uint typeValue)
        {
            var automatic = Bentley.MicroStation.Text.LineSpacingType.Automatic;
            bool toFactor = (uint)automatic == typeValue, isFactor = LineSpacingType == automatic;
            if (toFactor == isFactor) return LineSpacing;
            return toFactor ? LineSpacing / Height : LineSpacing * Height;
        }

        /// <summary>The active file's text styles (with those of its libraries when includeLibraries).</summary>
        public static List<TextStyle> GetAll(bool includeLibraries)
        {
            var styles = new List<TextStyle>();
            if (HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue("TEXTSTYLES", out var names))
                foreach (var name in names.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    styles.Add(new TextStyle(name.Trim()));
            return styles;
        }

        /// <summary>The style's number in the file: its place in TEXTSTYLES, from 1 (0 when not in the file).</summary>
        public uint ID => (uint)(GetAll(false).FindIndex(t => t.Name == Name) + 1);

        /// <summary>The file's style with that number, or null (the stand-in's file is the active one).</summary>
        public static TextStyle GetByIDInFile(uint id, IntPtr dgnFile)
        {
            var styles = GetAll(false);
            return id >= 1 && id <= styles.Count ? styles[(int)id - 1] : null;
        }

        public static TextStyle GetByNameInFile(string name, IntPtr dgnFile) => GetAll(false).Find(t => t.Name == name);

        public bool IsStylePresentInFile(IntPtr dgnFile) => ID != 0;

        /// <summary>Adds the style to the file's styles (TEXTSTYLES) and returns the file's copy.</summary>
        public TextStyle CopyToFile(IntPtr dgnFile)
        {
            var variables = HostStandIn.Session.ActiveFile.ConfigVariables;
            variables["TEXTSTYLES"] = variables.TryGetValue("TEXTSTYLES", out var names) && names.Trim().Length > 0 ? names + ";" + Name : Name;
            return GetByNameInFile(Name, dgnFile);
        }

        /// <summary>The style a text-style table entry stands for (the entry's name), or null.</summary>
        public static explicit operator TextStyle(Elements.Element entry) =>
            entry is Elements.TableEntry tableEntry ? new TextStyle(tableEntry.Name) : null;

        public override string ToString() => Name;
    }
}
