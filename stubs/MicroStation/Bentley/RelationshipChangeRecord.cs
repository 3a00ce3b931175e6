// Stand-in for Bentley.RelationshipChangeRecord (native EC-on-DGN library (ECXAttributes), reached from mixed-mode code
// in namespace Bentley): a change made to a relationship: the relationship instance, or, when it is not at hand, its
// class, id and the ids and classes of its source and target.
using System.Collections.Generic;
using Bentley.EC.Persistence;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley
{
    public class RelationshipChangeRecord
    {
        public RelationshipChangeRecord(ChangeSetElementState changeAction, IECRelationshipInstance relationshipInstance)
        {
            ChangeAction = changeAction;
            RelationshipInstance = relationshipInstance;
            InstanceIdBeforeChange = relationshipInstance?.InstanceId;
        }

        public RelationshipChangeRecord(ChangeSetElementState changeAction, IECRelationshipClass relationshipClass, string relationshipInstanceId,
            string sourceInstanceId, IECClass sourceClass, string targetInstanceId, IECClass targetClass)
        {
            ChangeAction = changeAction;
            RelationshipClass = relationshipClass;
            InstanceIdBeforeChange = relationshipInstanceId;
            SourceInstanceId = sourceInstanceId;
            SourceClass = sourceClass;
            TargetInstanceId = targetInstanceId;
            TargetClass = targetClass;
        }

        public ChangeSetElementState ChangeAction { get; }
        public IECRelationshipInstance RelationshipInstance { get; }
        public IECRelationshipClass RelationshipClass { get; }
        public string InstanceIdBeforeChange { get; }
        public string SourceInstanceId { get; }
        public IECClass SourceClass { get; }
        public string TargetInstanceId { get; }
        public IECClass TargetClass { get; }
        public IDictionary<string, object> ExtendedDataValueSetter { get; } = new Bentley.Collections.ExtendedParameters();
    }
}
