namespace Bentley.DGNECPlugin
    {
    // The field of DgnSchemaCacheAdapter the first commit uses and lacks: the connection whose schemas it finds.
    internal partial class DgnSchemaCacheAdapter
        {
        DgnRepositoryConnection m_connection;
        }
    }
