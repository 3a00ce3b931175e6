// Stand-in for Bentley.Internal.MicroStation.Elements.ColorSource (MicroStation host API): where an element's colour
// comes from.
namespace Bentley.Internal.MicroStation.Elements
{
    public enum ColorSource
    {
        Element = 0,
        ByLevel = 1,
        ByCell = 2,
    }
}
