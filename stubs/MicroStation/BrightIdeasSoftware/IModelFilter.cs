// Stand-in for BrightIdeasSoftware.IModelFilter (third-party ObjectListView control): decides which rows are shown.
namespace BrightIdeasSoftware
{
    public interface IModelFilter
    {
        bool Filter(object modelObject);
    }
}
