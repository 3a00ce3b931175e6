// Stand-in for Bentley.Windowing.DockLocation (MicroStation window manager): where a docked window goes.
namespace Bentley.Windowing
{
    public enum DockLocation
    {
        Floating,
        Left,
        Right,
        Top,
        Bottom,
    }
}
