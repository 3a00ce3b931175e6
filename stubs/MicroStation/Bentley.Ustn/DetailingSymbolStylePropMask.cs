// Stand-in for the native class Bentley.Ustn.DetailingSymbolStylePropMask (MicroStation detailing-symbol API): which
// properties of a detailing-symbol style are set (a bit each); used only through pointers.
namespace Bentley.Ustn
{
    public struct DetailingSymbolStylePropMask
    {
        public ulong bits;
    }
}
