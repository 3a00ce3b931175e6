// Stand-in for Bentley.DesignLinks.ILinkTree (MicroStation design links): the links attached to an element.
namespace Bentley.DesignLinks
{
    public interface ILinkTree
    {
        ILinkTreeBranch GetRoot();
        /// <summary>The node at a '/'-separated path of node names, or null.</summary>
        ILinkTreeNode FindNode(string path, bool ignoreCase);
    }
}
