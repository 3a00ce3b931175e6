// Stand-in for the native interface Bentley.Ustn.IPropMask (MicroStation detailing-symbol API): a property mask, used only
// through pointers (its bits, as DetailingSymbolStylePropMask holds them).
namespace Bentley.Ustn
{
    public struct IPropMask
    {
        public ulong bits;
    }
}
