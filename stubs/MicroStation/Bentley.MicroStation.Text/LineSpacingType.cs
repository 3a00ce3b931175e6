// Stand-in for Bentley.MicroStation.Text.LineSpacingType (MicroStation text API): how a text's line spacing is measured.
namespace Bentley.MicroStation.Text
{
    public enum LineSpacingType
    {
        Exact = 0,
        Automatic = 1,
        ExactFromLineTop = 2,
        AtLeast = 3,
        Fixed = Exact,
    }
}
