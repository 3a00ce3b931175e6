// Stand-in for Bentley.Internal.MicroStation.WinForms.LevelMaskTreeHandle (MicroStation level-mask dialog): the
// level-mask tree of a view, one entry per model shown.
using System.Collections.Generic;
using System.Linq;

namespace Bentley.Internal.MicroStation.WinForms
{
    public class LevelMaskTreeHandle
    {
        public LevelMaskTreeHandle(IEnumerable<LMTreeEntry> entries) { Entries = entries.ToList(); }

        public List<LMTreeEntry> Entries { get; }

        LMTreeEntry Find(LMTreeEntry entry) => Entries.FirstOrDefault(e => e.AttachmentID == entry.AttachmentID);

        /// <summary>Takes the level states of the entry with the same attachment.</summary>
        public void ModifyViewLevelMask(LMTreeEntry entry) => Find(entry)?.Modify(entry.GetLevelNameValueList());

        /// <summary>Takes the display state of the entry with the same attachment.</summary>
        public void ModifyReferenceState(LMTreeEntry entry)
        {
            var own = Find(entry);
            if (own != null) own.ReferenceState = entry.ReferenceState;
        }
    }
}
