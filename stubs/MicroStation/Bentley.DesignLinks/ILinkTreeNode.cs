// Stand-in for Bentley.DesignLinks.ILinkTreeNode (MicroStation design links): a node of an element's link tree.
namespace Bentley.DesignLinks
{
    public interface ILinkTreeNode
    {
        string Name { get; }
        string GetName();
        /// <summary>The tree the node belongs to.</summary>
        ILinkTree GetTree();
    }
}
