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

        /// <summary>The model the style's distances are measured in: the active model.</summary>
        public ModelReference AssociatedModelReference => ModelReference.Active;

        // The style's properties the property pane shows (ECPaneProperty) and reads to decide which are read-only.
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 100, ExtendedType = Bentley.ECObjects.UI.ECPropertyPane.PropertyExtendedType.Double)]
        public double Height { get; set; } = 1.0;
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 99)]
        public MstnFont Font { get; set; }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 98)]
        public MstnFont ShxBigFont { get; set; }
        /// <summary>A style of an attached library, not of the file: read-only.</summary>
        public bool IsLibraryStyle { get; set; }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 97)]
        public bool Italics { get; set; }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 96)]
        public bool ColorFlag { get; set; }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 95)]
        public bool Vertical { get; set; }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 94)]
        public bool Fractions { get; set; }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 93)]
        public bool Underline { get; set; }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 92)]
        public bool Underlinestyleflag { get; set; }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 91)]
        public bool Overline { get; set; }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 90)]
        public bool Overlinestyleflag { get; set; }
        [Bentley.ECObjects.UI.ECPaneProperty(SortPriority = 89)]
        public bool Backgroundstyleflag { get; set; }
        public Bentley.MicroStation.Text.LineSpacingType LineSpacingType { get; set; }

        /// <summary>A distance (UORs), or for Automatic spacing a factor of the height.</summary>
        public double LineSpacing { get; set; }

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
