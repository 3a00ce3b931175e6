// Stand-in for the native struct Bentley.Ustn.HitPath (MicroStation native API), used only through pointers.
namespace Bentley.Ustn
{
    public struct HitPath
    {
    }
}
