// Stand-in for the native class Bentley.Ustn.Font (MicroStation native API): a font of a design file, used only
// through pointers.
namespace Bentley.Ustn
{
    public struct Font
    {
    }
}
