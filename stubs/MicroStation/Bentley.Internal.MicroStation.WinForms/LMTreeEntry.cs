// Stand-in for Bentley.Internal.MicroStation.WinForms.LMTreeEntry (MicroStation level-mask dialog): one entry of a
// view's level-mask tree: the master model (AttachmentID 0) or a reference attachment, its levels' on/off states and
// (for a reference) whether it shows.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Bentley.Internal.MicroStation.WinForms
{
    public class LMTreeEntry
    {
        readonly List<LevelNameValueHolder> levels;

        public LMTreeEntry(ulong attachmentID, IEnumerable<LevelNameValueHolder> levels, LMReferenceState referenceState)
        {
            AttachmentID = attachmentID;
            this.levels = levels.ToList();
            ReferenceState = referenceState;
        }

        public ulong AttachmentID { get; }
        public LMReferenceState ReferenceState { get; set; }

        /// <summary>A copy of the entry's levels.</summary>
        public ArrayList GetLevelNameValueList() =>
            new ArrayList(levels.Select(l => new LevelNameValueHolder(l.Index, l.Name, l.State)).ToList());

        /// <summary>Takes the on/off states of the listed levels.</summary>
        public void Modify(ArrayList levelList)
        {
            foreach (LevelNameValueHolder changed in levelList)
                foreach (var level in levels.Where(l => l.Index == changed.Index))
                    level.State = changed.State;
        }
    }
}
