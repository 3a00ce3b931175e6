// Stand-in for Bentley.Internal.MicroStation.Elements.TableEntry (MicroStation host API): an entry of one of the design
// file's tables (levels, text styles, dimension styles, line styles): a "TableEntry" element record, its table given
// by its level id (LevelIDs.Tables), its name and description by record properties name=... and description=...
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class TableEntry : Element
    {
        internal TableEntry(ElementRecord record) : base(record) { }

        public string Name
        {
            get { return Record.Properties.TryGetValue("name", out var name) ? name : string.Empty; }
            set { Record.Properties["name"] = value; }
        }

        public string Description
        {
            get { return Record.Properties.TryGetValue("description", out var description) ? description : string.Empty; }
            set { Record.Properties["description"] = value; }
        }
    }
}
