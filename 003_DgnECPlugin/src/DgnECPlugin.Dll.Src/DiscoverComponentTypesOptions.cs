namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Which component types a DgnEC connection discovers.
    /// </summary>
    public enum DiscoverComponentTypesOptions
    {
        ENABLERS_DO_NOT_LOAD_COMPONENTS,
        DCT_StoredInFile,
        DCT_UsedInFile,
        DCT_All,
        IdentifierCode = DCT_UsedInFile,
        SearchEmbeddedDictionaryFilesOnly = DCT_StoredInFile,
    }
}
