// Stand-in for Bentley.Interop.MicroStationDGN.CellElement (MicroStation COM automation): a named cell grouping
// component elements (their ids, or their types when not in a model yet, are kept as the record's "components").
using HostStandIn;

namespace Bentley.Interop.MicroStationDGN
{
    public class CellElement : Element
    {
        public CellElement(ElementRecord record, Element[] components) : base(record) { Components = components; }

        public Element[] Components { get; }
    }
}
