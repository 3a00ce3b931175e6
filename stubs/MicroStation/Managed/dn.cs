// Stand-in for the native struct Managed::dn (MicroStation native API): a customize data node, used only through
// pointers.
namespace Managed
{
    public struct dn
    {
    }
}
