// Stand-in for the native struct Managed::dn (MicroStation native API): a customize data node, used only through
// pointers (here naming the node's element by id).
namespace Managed
{
    public struct dn
    {
        public ulong elementId;
    }
}
