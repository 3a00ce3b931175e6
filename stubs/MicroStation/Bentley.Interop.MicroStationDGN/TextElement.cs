// Stand-in for Bentley.Interop.MicroStationDGN.TextElement (MicroStation COM automation): a text element; its text and
// text style are kept as properties of its record.
using HostStandIn;

namespace Bentley.Interop.MicroStationDGN
{
    public class TextElement : Element
    {
        TextStyle textStyle;

        public TextElement(ElementRecord record) : base(record) { }

        public TextStyle TextStyle
        {
            get { return textStyle; }
            set { textStyle = value; Record.Properties["textstyle"] = value?.Name; }
        }
    }
}
