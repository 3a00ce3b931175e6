// Stand-in for Bentley.DesignLinks.DesignLinks (MicroStation design links): the manager of an element's links, made
// on first request.
namespace Bentley.DesignLinks
{
    public class DesignLinks : ILinkManager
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

        public unsafe int ReadAnnotationLinkTree(ref ILinkTree tree, System.IntPtr elementRef, bool onlyThisModelRef)
        {
            var record = Bentley.IElementRef.Element((Bentley.IElementRef*)elementRef);
            if (record == null) return 1;
            tree = new LinkTree(record);
            return tree.GetRoot().GetChildCount() == 0 ? 1 : 0;
        }

        public void WriteLinkTree(ILinkTree tree) => (tree as LinkTree)?.Write();

        public unsafe int WriteAnnotationLinkTreeDirect(ILinkTree tree, System.IntPtr elementRef, System.IntPtr modelRef)
        {
            var record = Bentley.IElementRef.Element((Bentley.IElementRef*)elementRef);
            if (record == null || !(tree is LinkTree links)) return 1;
            links.Write(record);
            return 0;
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
