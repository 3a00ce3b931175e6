// Stand-in for the EC framework's ECClass attribute flags (Bentley.ECObjects).
using System;

namespace Bentley.ECObjects
{
    [Flags]
    public enum ECClassFlags
    {
        None = 0,
        Custom = 1
    }
}
