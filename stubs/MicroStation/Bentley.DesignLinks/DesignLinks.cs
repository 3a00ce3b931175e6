// Stand-in for Bentley.DesignLinks.DesignLinks (MicroStation design links): the manager of an element's links, made
// on first request.
namespace Bentley.DesignLinks
{
    public class DesignLinks
    {
        static DesignLinks s_manager;

        public static DesignLinks GetManager() => s_manager ?? (s_manager = new DesignLinks());

        /// <summary>The links attached to an element (see LinkTree), or null when it has none.</summary>
        public ILinkTree GetLinkTree(Bentley.Internal.MicroStation.Elements.Element element)
        {
            if (element == null) return null;
            var tree = new LinkTree(element.Record);
            return tree.GetChildCount() == 0 ? null : tree;
        }

        /// <summary>Fetches the link's target document so that it is valid: the stand-in's targets are local files, so
        /// only a message when it is missing.</summary>
        public void CopyOutDocument(ILink link)
        {
            if (!link.IsTargetValid()) HostStandIn.Session.Message("design link target not found: " + (link as FileLink)?.Path);
        }

        /// <summary>The document a file link targets, or null when the file is missing.</summary>
        public Bentley.Internal.MicroStation.MSDocument TargetDocumentFromLink(ILink link, Bentley.Ustn.MSDocumentOpenMode openMode)
        {
            var file = link as FileLink;
            return file != null && System.IO.File.Exists(file.Path) ? new Bentley.Internal.MicroStation.MSDocument(file.Path) : null;
        }
    }
}
