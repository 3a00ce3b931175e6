// Stand-in for the native interface Bentley.Ustn.IDetailingSymbolStyleHandler (MicroStation detailing-symbol API): the
// handler of one kind of detailing-symbol style, used only through pointers.
namespace Bentley.Ustn
{
    public struct IDetailingSymbolStyleHandler
    {
    }
}
