// Stand-in for Bentley.Internal.MicroStation.MstnFontType (MicroStation host API): the kind of a font.
namespace Bentley.Internal.MicroStation
{
    public enum MstnFontType
    {
        NoFont = 0,
        Rsc = 1,
        Shx = 2,
        TrueType = 3,
        True = TrueType,
        rsc = Rsc,
        shx = Shx,
        ttf = TrueType,
    }
}
