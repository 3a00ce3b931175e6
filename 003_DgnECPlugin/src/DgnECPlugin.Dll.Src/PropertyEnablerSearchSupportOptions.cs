namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Which property enablers a DgnEC connection searches for EC data.
    /// </summary>
    public enum PropertyEnablerSearchSupportOptions
    {
        PESS_None,
        PESS_EC,
        PESS_NonEC,
        PESS_All,
        ON = PESS_All,
        Supported = PESS_All,
        SearchEmbeddedDictionaryFilesOnly = PESS_EC,
    }
}
