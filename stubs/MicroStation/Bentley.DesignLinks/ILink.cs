// Stand-in for Bentley.DesignLinks.ILink (MicroStation design links): a link from an element to a target (a document).
using Bentley.ECObjects.Instance;

namespace Bentley.DesignLinks
{
    public interface ILink
    {
        bool IsTargetValid();
        object GetTargetObject();
        object GetTargetObject(string ancestorKey);
        void ReleaseTargetObject(object target);
        void ReleaseTargetObject(object target, string ancestorKey);
        IECInstance ToECInstance();
        ILinkTargetSpec GetTargetSpec();
        /// <summary>The index of the link type's icon in the image list (added on first use), or -1.</summary>
        int GetImageIndex(Bentley.UI.Controls.WinForms.NamedImageList imageList, object owner);
    }
}
