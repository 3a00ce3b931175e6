// Stand-in for the native struct Bentley.Ustn.FenceParams (MicroStation native API), used only through pointers.
namespace Bentley.Ustn
{
    public struct FenceParams
    {
    }
}
