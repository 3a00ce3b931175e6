// Stand-in for the native struct Bentley::ComponentView::ComponentViewContext (MicroStation component view library,
// frame2d), used only through pointers.
namespace Bentley.ComponentView
{
    public struct ComponentViewContext
    {
    }
}
