// Stand-in for the design-link tree MicroStation keeps for an element: read from the element record's properties
// "link" or "link.NAME" = the target file's path (optionally "path|handlerKey|userKey"); each is a file link leaf of
// the root branch.
using System.Collections.Generic;
using System.Linq;
using HostStandIn;

namespace Bentley.DesignLinks
{
    public class LinkTree : ILinkTree, ILinkTreeBranch
    {
        readonly List<ILinkTreeNode> children = new List<ILinkTreeNode>();
        readonly ElementRecord element;

        public LinkTree(ElementRecord element)
        {
            this.element = element;
            foreach (var property in element.Properties.Where(p => p.Key == "link" || p.Key.StartsWith("link.")).OrderBy(p => p.Key))
            {
                var parts = property.Value.Split('|');
                var name = property.Key == "link" ? System.IO.Path.GetFileName(parts[0]) : property.Key.Substring(5);
                children.Add(new FileLink(name, parts[0], parts.Length > 1 ? parts[1] : "File", parts.Length > 2 ? parts[2] : null) { Tree = this });
            }
        }

        public string Name => string.Empty;
        public string GetName() => Name;
        public ILinkTree GetTree() => this;

        /// <summary>Writes the file links back to the element's record (to another element's when given).</summary>
        public void Write(ElementRecord target = null)
        {
            target = target ?? element;
            foreach (var key in target.Properties.Keys.Where(k => k == "link" || k.StartsWith("link.")).ToList()) target.Properties.Remove(key);
            foreach (var link in children.OfType<FileLink>()) link.WriteTo(target);
        }
        public ILinkTreeBranch GetRoot() => this;
        public int GetChildCount() => children.Count;
        public ILinkTreeNode GetChild(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public ILinkTreeNode FindNode(string path, bool ignoreCase)
        {
            ILinkTreeNode node = this;
            foreach (var name in path.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                var branch = node as ILinkTreeBranch;
                if (branch == null) return null;
                node = Enumerable.Range(0, branch.GetChildCount()).Select(branch.GetChild)
                    .FirstOrDefault(c => string.Compare(c.Name, name, ignoreCase) == 0);
                if (node == null) return null;
            }
            return node;
        }
    }
}
