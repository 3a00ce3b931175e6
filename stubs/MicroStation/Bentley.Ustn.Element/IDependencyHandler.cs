// Stand-in for Bentley.Ustn.Element.IDependencyHandler (native MicroStation dependency handler, used only through pointers; its change statuses).
namespace Bentley.Ustn.Element
{
    public struct IDependencyHandler
    {
        public enum ChangeStatus
        {
            Added,
            Changed,
            Deleted,
            Copied,
            Moved,
            Connect,
            Disconnect,
            Delete,
        }
    }
}
