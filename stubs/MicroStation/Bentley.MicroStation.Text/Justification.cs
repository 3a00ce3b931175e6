// Stand-in for Bentley.MicroStation.Text.Justification (MicroStation text API): where text sits on its origin (the
// MicroStation text justification codes).
namespace Bentley.MicroStation.Text
{
    public enum Justification
    {
        LeftTop = 0, LeftMiddle = 1, LeftBaseline = 2, LeftDescender = 3,
        CenterTop = 6, CenterMiddle = 7, CenterBaseline = 8, CenterDescender = 9,
        RightTop = 12, RightMiddle = 13, RightBaseline = 14, RightDescender = 15,
        LeftMarginTop = 16, LeftMarginMiddle = 17, LeftMarginBaseline = 18,
        RightMarginTop = 22, RightMarginMiddle = 23, RightMarginBaseline = 24,
        LeftCap = 20, CenterCap = 21, RightCap = 25,
    }
}
