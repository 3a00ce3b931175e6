// Stand-in for Bentley.Internal.MicroStation.Elements.ElementColor (MicroStation host API): an element colour as the
// colour picker edits it: an index into the model's colour table, a true colour, or a colour-book entry, or
// ByLevel/ByCell. The stand-in's colour table: the config variable COLORTABLE_<index> ("r/g/b") where set, else a
// 16 x 16 table of 16 hues (columns) in 16 shades (rows).
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class ElementColor : ICloneable
    {
        public ElementColor() { }

        /// <summary>The colour of an element's raw colour index (an index into its model's colour table).</summary>
        public unsafe ElementColor(uint rawColor, Bentley.Ustn.DgnModelRef* modelRef)
        {
            Index = (int)rawColor;
            // The model reference is ignored here, so the index is looked up in the active file's
            // colour table. MicroStation takes the colour from the table of the model given.
            RGB = IndexToRgb(Index, null);
        }

        /// <summary>The raw colour index an element stores for this colour (-1 ByLevel, -2 ByCell).</summary>
        public int GetRawColorIndex(ModelReference modelRef) =>
            Source == ColorSource.ByLevel ? -1 : Source == ColorSource.ByCell ? -2 : Index;

        /// <summary>A colour offering the kinds the support names.</summary>
        public ElementColor(ColorSupport support) { }

        public ElementColor(ColorSupport support, int index) : this(support) { Index = index; }

        /// <summary>Takes the session's active colour.</summary>
        public void MatchActiveSettings()
        {
            Type = ColorType.Indexed;
            Source = ColorSource.Element;
            Index = Settings.ActiveColor;
        }

        [Flags]
        public enum SupportedType
        {
            Indexed = 1,
            TrueColor = 2,
            ColorBook = 4,
            Gradient = 8,
            NoFill = 16,
            NoByLevel = 32,
            NoByCell = 64,
        }

        public ColorType Type { get; set; } = ColorType.Indexed;
        public ColorSource Source { get; set; } = ColorSource.Element;
        public SupportedType SupportedTypes { get; set; } = SupportedType.Indexed | SupportedType.TrueColor | SupportedType.ColorBook;
        public bool ShowIndexedTab { get; set; } = true;
        public bool ShowByLevelButton { get; set; } = true;
        public bool ShowTrueColorTab { get; set; } = true;
        public bool ShowBookTab { get; set; } = true;
        public bool ShowGradientTab { get; set; } = true;
        public int Index { get; set; }
        public System.Drawing.Color RGB { get; set; } = System.Drawing.Color.Black;
        public string BookName { get; set; }
        public string ColorName { get; set; }

        /// <summary>Sets the colour to a colour-table index of the model; -1 is ByLevel, -2 is ByCell.</summary>
        public void SetIndex(int index, ModelReference modelRef)
        {
            if (index == -1 || index == -2)
            {
                Source = index == -1 ? ColorSource.ByLevel : ColorSource.ByCell;
                if (index == -1)
                    RGB = IndexToRgb(new Level(modelRef, (LevelID)Settings.GetLevelIdFromName(Settings.Level)).ElementColor.Index, modelRef);
                return;
            }
            if (index < 0 || index > 255) throw new ArgumentOutOfRangeException(nameof(index));
            Source = ColorSource.Element;
            Type = Type == ColorType.Grayscale ? ColorType.Grayscale : ColorType.Indexed;
            Index = index;
            RGB = Type == ColorType.Grayscale ? System.Drawing.Color.FromArgb(index, index, index) : IndexToRgb(index, modelRef);
        }

        /// <summary>The colour of an entry of the model's colour table.</summary>
        public static System.Drawing.Color IndexToRgb(int index, ModelReference modelRef)
        {
            var file = modelRef?.Model?.File ?? HostStandIn.Session.ActiveFile;
            if (file.ConfigVariables.TryGetValue("COLORTABLE_" + index, out var text))
            {
                var rgb = text.Split('/').Select(v => int.Parse(v.Trim(), CultureInfo.InvariantCulture)).ToArray();
                return System.Drawing.Color.FromArgb(rgb[0], rgb[1], rgb[2]);
            }
            double hue = (index % 16) * 360.0 / 16, shade = 1.0 - (index / 16) / 16.0;
            int sector = (int)(hue / 60) % 6;
            double f = hue / 60 - System.Math.Floor(hue / 60);
            int v = (int)(255 * shade), p = 0, q = (int)(v * (1 - f)), t = (int)(v * f);
            switch (sector)
            {
                case 0: return System.Drawing.Color.FromArgb(v, t, p);
                case 1: return System.Drawing.Color.FromArgb(q, v, p);
                case 2: return System.Drawing.Color.FromArgb(p, v, t);
                case 3: return System.Drawing.Color.FromArgb(p, q, v);
                case 4: return System.Drawing.Color.FromArgb(t, p, v);
                default: return System.Drawing.Color.FromArgb(v, p, q);
            }
        }

        public virtual object Clone() => MemberwiseClone();

        /// <summary>The colour as the pane shows it (same text as ToString).</summary>
        public string Format() => ToString();

        public override string ToString()
        {
            if (Source != ColorSource.Element) return Source.ToString();
            switch (Type)
            {
                case ColorType.None: return "None";
                case ColorType.Book: return $"{BookName}:{ColorName}";
                case ColorType.True: return $"{RGB.R},{RGB.G},{RGB.B}";
                default: return Index.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
