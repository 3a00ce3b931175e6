// Stand-in for BrightIdeasSoftware.BaseRenderer (third-party ObjectListView control): draws the cells of a column.
namespace BrightIdeasSoftware
{
    public class BaseRenderer
    {
    }
}
