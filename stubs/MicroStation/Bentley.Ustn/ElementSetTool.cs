// Stand-in for the native struct Bentley.Ustn.ElementSetTool (MicroStation native API), used only through pointers.
namespace Bentley.Ustn
{
    public struct ElementSetTool
    {
    }
}
