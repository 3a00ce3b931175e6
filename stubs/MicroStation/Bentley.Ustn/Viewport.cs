// Stand-in for the native struct Bentley.Ustn.Viewport (MicroStation native API), used only through pointers.
namespace Bentley.Ustn
{
    public struct Viewport
    {
    }
}
