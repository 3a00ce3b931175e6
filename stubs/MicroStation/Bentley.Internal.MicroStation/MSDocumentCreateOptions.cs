// Stand-in for Bentley.Internal.MicroStation.MSDocumentCreateOptions (MicroStation document management): only named by the print API's
// contracts; no member is used in the repository.
namespace Bentley.Internal.MicroStation
{
    public enum MSDocumentCreateOptions
    {
        MSDocumentCreateOption_Default = 0,
        MSDocumentCreateOption_WithAsk = 1,
    }
}
