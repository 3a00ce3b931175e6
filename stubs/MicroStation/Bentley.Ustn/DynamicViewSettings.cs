// Stand-in for the native struct DynamicViewSettings (MicroStation host: clip-volume display settings), only passed by
// pointer: whether the view's clip volume is promoted, and whether it shows line-style centre lines.
namespace Bentley.Ustn
{
    public struct DynamicViewSettings
    {
        public int promoted;
        public int showCenterlines;
    }
}
