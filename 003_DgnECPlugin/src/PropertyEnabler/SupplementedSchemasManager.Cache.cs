namespace Bentley.DGNECPlugin
{
    // The field of SupplementedSchemasManager that it uses: the adapter through which supplemental
    // schemas are found among the connection's schemas.
    internal partial class SupplementedSchemasManager
    {
        DgnSchemaCacheAdapter m_schemaCacheAdapter;
    }
}
