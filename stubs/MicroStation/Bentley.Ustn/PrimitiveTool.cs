// Stand-in for the native struct Bentley.Ustn.PrimitiveTool (MicroStation native API), used only through pointers.
namespace Bentley.Ustn
{
    public struct PrimitiveTool
    {
    }
}
