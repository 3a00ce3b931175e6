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

        public override string ToString() => Name;
    }
}
