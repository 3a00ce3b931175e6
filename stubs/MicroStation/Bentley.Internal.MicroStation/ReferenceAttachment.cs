// Stand-in for Bentley.Internal.MicroStation.ReferenceAttachment (MicroStation host API): a reference attached to the
// active model: its attach name and the model it shows.
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public class ReferenceAttachment : ModelReference
    {
        public ReferenceAttachment(ModelRecord model, string attachName) : base(model) { AttachName = attachName; }

        public string AttachName { get; }
    }
}
