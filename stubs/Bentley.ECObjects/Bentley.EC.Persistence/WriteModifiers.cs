// Stand-in for Bentley.EC.Persistence.WriteModifiers (EC framework): options of a write to a repository.
using System;

namespace Bentley.EC.Persistence
{
    [Flags]
    public enum WriteModifiers
    {
        None = 0,
    }
}
