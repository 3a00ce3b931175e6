// Stand-in for the native class Bentley.Ustn.Font (MicroStation native API): a font of a design file, used only
// through pointers (here its number in the font table).
namespace Bentley.Ustn
{
    public struct Font
    {
        public uint number;
    }
}
