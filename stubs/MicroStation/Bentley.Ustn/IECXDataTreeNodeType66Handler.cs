// Stand-in for the native interface Bentley.Ustn.IECXDataTreeNodeType66Handler (MicroStation native API), used only
// through pointers: the handler the system asks about data-tree node elements.
namespace Bentley.Ustn
{
    public struct IECXDataTreeNodeType66Handler
    {
    }
}
