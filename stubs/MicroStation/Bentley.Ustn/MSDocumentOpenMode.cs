// Stand-in for Bentley.Ustn.MSDocumentOpenMode (MicroStation document management): how a fetched document is opened.
namespace Bentley.Ustn
{
    public enum MSDocumentOpenMode
    {
        ReadWrite = 0,
        ReadOnly = 1,
        Reference = 2,
    }
}
