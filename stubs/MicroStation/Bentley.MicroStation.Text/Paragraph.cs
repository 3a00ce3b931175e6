// Stand-in for Bentley.MicroStation.Text.Paragraph (MicroStation text API): the paragraph properties of a text block:
// justification and line spacing (a factor of the text height for Fixed spacing, else a distance in UORs).
namespace Bentley.MicroStation.Text
{
    public class Paragraph
    {
        internal Justification Justification;
        internal LineSpacingType LineSpacingType;
        internal double LineSpacing;

        public Justification GetJustification() => Justification;
        public LineSpacingType GetLineSpacingType() => LineSpacingType;
        public double GetLineSpacing() => LineSpacing;
    }
}
