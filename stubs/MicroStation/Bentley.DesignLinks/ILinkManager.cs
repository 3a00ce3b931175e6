// Stand-in for Bentley.DesignLinks.ILinkManager (MicroStation design links): reads and writes the link trees of
// elements given by their element refs (DesignLinks is the manager).
using System;

namespace Bentley.DesignLinks
{
    public interface ILinkManager
    {
        /// <summary>0 and the element's annotation-link tree, or an error (1) when the element has no links.</summary>
        int ReadAnnotationLinkTree(ref ILinkTree tree, IntPtr elementRef, bool onlyThisModelRef);
        /// <summary>Writes the tree back to the element it was read from.</summary>
        void WriteLinkTree(ILinkTree tree);
        /// <summary>Writes the tree to the element of the element ref; 0 on success.</summary>
        int WriteAnnotationLinkTreeDirect(ILinkTree tree, IntPtr elementRef, IntPtr modelRef);
    }
}
