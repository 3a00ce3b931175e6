// Stand-in for Bentley.Interop.MicroStationDGN.TextStyles (MicroStation COM automation): the user text styles of a
// design file, by name.
using System.Collections.Generic;
using System.Linq;

namespace Bentley.Interop.MicroStationDGN
{
    public class TextStyles
    {
        readonly List<TextStyle> styles = new List<TextStyle>();

        /// <summary>The style of that name (after the given one when it is not null), or null.</summary>
        public TextStyle Find(string name, TextStyle after)
        {
            var start = after == null ? 0 : styles.IndexOf(after) + 1;
            return styles.Skip(start).FirstOrDefault(s => s.Name == name);
        }

        public TextStyle this[object index] => index is int i ? styles[i] : Find(index as string, null) ?? throw new KeyNotFoundException("no text style " + index);

        /// <summary>Adds a style of that name, copying the base style when one is given.</summary>
        public TextStyle Add(TextStyle baseStyle, string name)
        {
            var style = new TextStyle(name);
            if (baseStyle != null)
            {
                style.Justification = baseStyle.Justification;
                style.IsBold = baseStyle.IsBold;
                style.Color = baseStyle.Color;
            }
            styles.Add(style);
            return style;
        }
    }
}
