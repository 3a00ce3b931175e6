// Stand-in for Bentley.EC.Persistence.InstanceChangeRecord (EC framework): one changed instance of an
// instance-changed event, before and after the change.
using Bentley.ECObjects.Instance;

namespace Bentley.EC.Persistence
{
    public class InstanceChangeRecord
    {
        public InstanceChangeRecord(ChangeClassification changeClassification, IECInstance instanceAfterChange, IECInstance deletedInstance)
        {
            ChangeClassification = changeClassification;
            InstanceAfterChange = instanceAfterChange;
            DeletedInstance = deletedInstance;
        }

        public ChangeClassification ChangeClassification { get; }
        public IECInstance InstanceAfterChange { get; }
        public IECInstance DeletedInstance { get; }

        public override string ToString() => ChangeClassification + " " + (InstanceAfterChange ?? DeletedInstance);
    }
}
