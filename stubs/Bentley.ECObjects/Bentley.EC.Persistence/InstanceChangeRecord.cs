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

        /// <summary>A change of that kind to the instance (of that id; the instance is null when it was deleted).</summary>
        public InstanceChangeRecord(ChangeSetElementState instanceChangeType, string instanceIdBeforeChange, IECInstance instance)
        {
            InstanceChangeType = instanceChangeType;
            InstanceIdBeforeChange = instanceIdBeforeChange;
            if (instanceChangeType == ChangeSetElementState.Deleted) DeletedInstance = instance; else InstanceAfterChange = instance;
        }

        /// <summary>A change of that kind to the instance of that class and id, whose values are not at hand.</summary>
        public InstanceChangeRecord(ChangeSetElementState instanceChangeType, Bentley.ECObjects.Schema.IECClass ecClass, string instanceIdBeforeChange)
        {
            InstanceChangeType = instanceChangeType;
            ECClass = ecClass;
            InstanceIdBeforeChange = instanceIdBeforeChange;
        }

        public ChangeSetElementState InstanceChangeType { get; }
        /// <summary>The change to the resource (the element) that holds the instance.</summary>
        public ChangeSetElementState ResourceChangeType { get; set; }
        public string InstanceIdBeforeChange { get; }
        public Bentley.ECObjects.Schema.IECClass ECClass { get; }
        public System.Collections.Generic.IDictionary<string, object> ExtendedDataValueSetter { get; } = new Bentley.Collections.ExtendedParameters();

        public ChangeClassification ChangeClassification { get; }
        public IECInstance InstanceAfterChange { get; }
        public IECInstance DeletedInstance { get; }

        public override string ToString() => InstanceAfterChange != null || DeletedInstance != null
            ? ChangeClassification + " " + (InstanceAfterChange ?? DeletedInstance)
            : InstanceChangeType + " " + ECClass?.Name + " " + InstanceIdBeforeChange;
    }
}
