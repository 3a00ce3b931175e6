// Stand-in for Bentley.DesignLinks.ILinkTreeBranch (MicroStation design links): a folder of a link tree.
namespace Bentley.DesignLinks
{
    public interface ILinkTreeBranch : ILinkTreeNode
    {
        int GetChildCount();
        ILinkTreeNode GetChild(int index);
    }
}
