// Stand-in for BrightIdeasSoftware.FastObjectListView (third-party ObjectListView control): the virtual-list flavour.
namespace BrightIdeasSoftware
{
    public class FastObjectListView : ObjectListView
    {
        public FastObjectListView() { VirtualMode = true; }
    }
}
