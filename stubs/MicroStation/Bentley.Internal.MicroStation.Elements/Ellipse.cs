// Stand-in for Bentley.Internal.MicroStation.Elements.Ellipse (MicroStation host API): an ellipse or circle (a full sweep unless record property sweep says otherwise).
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    // The same conic as an arc (center, radii, rotation, sweep): a full sweep unless the record's sweep says otherwise.
    public class Ellipse : Arc
    {
        internal Ellipse(ElementRecord record) : base(record) { }
    }
}
