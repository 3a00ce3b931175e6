using System;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// What the Dumper's element scan hands to its callback: GCHandles of the scan helper and of the connection, and
    /// what to dump of each element.
    /// </summary>
    internal struct DumperScanContext
    {
        public IntPtr m_scanHelper;
        public IntPtr m_connection;
        public bool m_dumpInstances;
        public Dumper.ElementInfoLevel m_elementInfoLevel;
        public Dumper.RelationshipInfoLevel m_relationshipInfoLevel;
    }
}
