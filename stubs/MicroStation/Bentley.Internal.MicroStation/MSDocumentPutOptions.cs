// Stand-in for Bentley.Internal.MicroStation.MSDocumentPutOptions (MicroStation document management): only named by the print API's
// contracts; no member is used in the repository.
namespace Bentley.Internal.MicroStation
{
    public enum MSDocumentPutOptions
    {
    }
}
