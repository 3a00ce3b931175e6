// Stand-in for Bentley.Internal.MicroStation.Elements.ColorSupport (MicroStation host API): which kinds of colour an
// element colour offers.
namespace Bentley.Internal.MicroStation.Elements
{
    [System.Flags]
    public enum ColorSupport
    {
        DisplayIndex = 1,
        TrueColor = 2,
        ColorBook = 4,
        All = DisplayIndex | TrueColor | ColorBook,
    }
}
