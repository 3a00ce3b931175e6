// Stand-in for Bentley.DesignLinks.DesignLinks (MicroStation design links): the manager of an element's links, made
// on first request.
namespace Bentley.DesignLinks
{
    public class DesignLinks
    {
        static DesignLinks s_manager;

        public static DesignLinks GetManager() => s_manager ?? (s_manager = new DesignLinks());
    }
}
