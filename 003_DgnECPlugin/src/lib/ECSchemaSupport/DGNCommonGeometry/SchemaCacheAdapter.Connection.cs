namespace Bentley.DGNECPlugin
    {
    // The field of DgnSchemaCacheAdapter that it uses: the connection whose schemas it finds.
    internal partial class DgnSchemaCacheAdapter
        {
        /// <summary>
        /// The connection whose schemas this adapter finds; this part declares only this field.
        /// </summary>
        DgnRepositoryConnection m_connection;
        }
    }
