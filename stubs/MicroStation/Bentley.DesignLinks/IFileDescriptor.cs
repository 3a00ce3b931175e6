// Stand-in for Bentley.DesignLinks.IFileDescriptor (MicroStation design links): a link whose target is a file.
using Bentley.Internal.MicroStation;

namespace Bentley.DesignLinks
{
    public interface IFileDescriptor
    {
        MSDocumentMoniker CreateMonikerObject();
    }
}
