// Stand-in for the getter delegates of the third-party ObjectListView control (BrightIdeasSoftware), which no registry serves.
namespace BrightIdeasSoftware
{
    public delegate object AspectGetterDelegate(object rowObject, OLVColumn column);

    public delegate object GroupKeyGetterDelegate(object rowObject);

    public delegate string GroupKeyToTitleConverterDelegate(object groupKey);
}
