// Stand-in for the native class Bentley::ElementRefAppData (MicroStation native API): application data attached to an
// element in its cache, used only through pointers.
namespace Bentley
{
    public struct ElementRefAppData
    {
    }
}
