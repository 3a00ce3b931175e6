// Stand-in for Bentley.DesignLinks.ILinkTargetSpec (MicroStation design links): what a link points at.
namespace Bentley.DesignLinks
{
    public interface ILinkTargetSpec
    {
        string GetAncestryKey();
    }
}
