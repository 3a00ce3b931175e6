// Stand-in for Bentley.Internal.MicroStation.UndoMark (MicroStation host API): marks the start of a group of changes
// undone together; Clear drops an empty group. The stand-in keeps no undo history: it records the marks' names.
using System.Collections.Generic;

namespace Bentley.Internal.MicroStation
{
    public class UndoMark
    {
        public static readonly List<string> Marks = new List<string>();

        readonly string name;

        public UndoMark(string name, bool clearIfNoChanges)
        {
            this.name = name;
            Marks.Add(name);
        }

        /// <summary>Set once a change was made under the mark.</summary>
        public bool Modified { get; set; }

        /// <summary>Drops the mark when no change was made under it.</summary>
        public void Clear()
        {
            if (!Modified) Marks.Remove(name);
        }
    }
}
