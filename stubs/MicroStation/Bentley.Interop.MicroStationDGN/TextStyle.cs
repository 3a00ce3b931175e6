// Stand-in for Bentley.Interop.MicroStationDGN.TextStyle (MicroStation COM automation): a named text style.
namespace Bentley.Interop.MicroStationDGN
{
    public class TextStyle
    {
        public TextStyle(string name) { Name = name; }

        public string Name { get; }
        public MsdTextJustification Justification { get; set; }
        public bool IsBold { get; set; }
        public int Color { get; set; }
    }
}
