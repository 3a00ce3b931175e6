// Stand-in for Bentley.Internal.MicroStation.Elements.Note (MicroStation host API): a note (text plus leader), a cell-typed element here: its text is the component
// text element (or record property text).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Note : Cell
    {
        internal Note(ElementRecord record) : base(record) { }

        public Element TextElement => Children.FirstOrDefault(c => c.Type == ElementType.Text || c.Type == ElementType.TextNode);
        public string TextString
        {
            get { return TextElement is Text text ? text.TextString : Record.Get("text", string.Empty); }
            set { if (TextElement is Text text) text.TextString = value; else Record.Set("text", value); }
        }

    }
}
