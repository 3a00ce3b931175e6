/*
 * Tracks one native DGN model reference together with the set of repository connections currently
 * using it, so callers can tell when the model is no longer in use. Connections are added and
 * removed by identity as found by List.Contains, and the holder keeps the raw model pointer
 * without changing it.
 */
namespace Bentley.DGNECPlugin
{
    using Bentley.Ustn;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    internal class DgnModelRefHolder
    {
        private List<DgnRepositoryConnection> m_connections;
        private unsafe DgnModelRef* m_modelRef;

        public unsafe DgnModelRefHolder(DgnModelRef* model)
        {
            this.m_modelRef = model;
            this.m_connections = new List<DgnRepositoryConnection>();
        }

        public void AddConnection(DgnRepositoryConnection connection)
        {
            // The Contains check makes the list behave as a set: adding the same connection twice
            // still leaves one entry, so a single RemoveConnection later clears it.
            if (!this.m_connections.Contains(connection))
            {
                this.m_connections.Add(connection);
            }
        }

        public void RemoveConnection(DgnRepositoryConnection connection)
        {
            if (this.m_connections.Contains(connection))
            {
                this.m_connections.Remove(connection);
            }
        }

        public bool ContainsAnyConnection
        {
            // The bool result is marshalled as a one-byte value (U1).
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // True while at least one connection is registered; once every added connection
                // has been removed this drops to false.
                return (this.m_connections.Count > 0);
            }
        }

        public unsafe DgnModelRef* ModelRef
        {
            get
            {
                return this.m_modelRef;
            }
        }
    }
}
