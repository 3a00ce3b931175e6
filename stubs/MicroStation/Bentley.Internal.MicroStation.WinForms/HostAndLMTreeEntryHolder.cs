// Stand-in for Bentley.Internal.MicroStation.WinForms.HostAndLMTreeEntryHolder (MicroStation level-mask dialog): what
// the dialog hands the property pane for a selected tree entry: the element whose level mask it is and the entry.
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.Internal.MicroStation.WinForms
{
    public class HostAndLMTreeEntryHolder
    {
        public HostAndLMTreeEntryHolder(Element host, LMTreeEntry entry) { Host = host; Entry = entry; }

        public Element Host { get; }
        public LMTreeEntry Entry { get; }
    }
}
