// Stand-in for Bentley.ECSystem.Repository.ConnectionState (EC framework): what a provider tells of a connection.
// Connected is an open connection that its provider serves.
using System;

namespace Bentley.ECSystem.Repository
{
    [Flags]
    public enum ConnectionState
    {
        eClosed = 1,
        eDoesNotApply = 2,
        eOpen = 4,
        Open = eOpen,
        eConnectedWithOtherProvider = 8,
        Connected = eOpen | eConnectedWithOtherProvider,
    }
}
