// Stand-in for the native struct Bentley.Ustn.ViewContext (MicroStation native API), used only through pointers.
namespace Bentley.Ustn
{
    public struct ViewContext
    {
    }
}
