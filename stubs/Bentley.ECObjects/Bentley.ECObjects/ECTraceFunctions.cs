// Stand-in for Bentley.ECObjects.ECTraceFunctions (EC framework): marks the start (false) and end (true) of a change
// made to a value outside the property pane, for the change trace; the stand-in keeps the values changed.
using System.Collections.Generic;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects
{
    public static class ECTraceFunctions
    {
        public static readonly List<IECValueContainer> Changed = new List<IECValueContainer>();

        public static bool InChange { get; private set; }

        public static void ECTraceSetChange(bool changeDone, IECValueContainer changedItem)
        {
            InChange = !changeDone;
            if (changeDone && changedItem != null) Changed.Add(changedItem);
        }
    }
}
