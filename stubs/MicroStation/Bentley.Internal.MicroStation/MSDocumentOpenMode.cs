// Stand-in for Bentley.Internal.MicroStation.MSDocumentOpenMode (MicroStation document management): how a file
// picked in a file dialog is opened.
namespace Bentley.Internal.MicroStation
{
    public enum MSDocumentOpenMode
    {
        ReadWrite = 0,
        ReadOnly = 1,
        READ_ONLY = ReadOnly,
        MSDocumentOpenMode_WithDefaultDgnSettingsForImportExport = 2,
    }
}
