namespace Bentley.DGNECPlugin
{
    // The field of SupplementedSchemasManager the first commit uses and lacks: the adapter through which supplemental
    // schemas are found among the connection's schemas.
    internal partial class SupplementedSchemasManager
    {
        DgnSchemaCacheAdapter m_schemaCacheAdapter;
    }
}
