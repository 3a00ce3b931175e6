// Stand-in for the native struct Bentley.Ustn.Viewport (MicroStation native API), used only through pointers: the view
// of the host (1 to 8) it shows.
namespace Bentley.Ustn
{
    public struct Viewport
    {
        public int viewNumber;
    }
}
