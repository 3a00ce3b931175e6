// Stand-in for the native struct DynamicViewSettings (MicroStation host: clip-volume display settings), only passed by pointer.
namespace Bentley.Ustn
{
    public struct DynamicViewSettings
    {
    }
}
