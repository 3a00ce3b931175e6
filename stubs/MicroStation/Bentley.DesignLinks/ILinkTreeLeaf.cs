// Stand-in for Bentley.DesignLinks.ILinkTreeLeaf (MicroStation design links): a link of a link tree, with the key of
// the handler that made it and user data stored under sub-IDs.
namespace Bentley.DesignLinks
{
    public interface ILinkTreeLeaf : ILinkTreeNode
    {
        string GetHandlerKey();
        ILink GetLink();
        string GetUserData(uint subId);
    }
}
