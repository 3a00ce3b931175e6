// Stand-in for Bentley.ECPlugin.Common.ECInstanceChangeInfo (EC plugin common library: change records of an EC
// repository): a change to an instance (its values, or only its class and id when they are gone).
using Bentley.EC.Persistence;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Ustn.Element;

namespace Bentley.ECPlugin.Common
{
    public class ECInstanceChangeInfo : ChangeInfo
    {
        public ECInstanceChangeInfo(TransactionType transactionType, ChangeSetElementState changeAction, IECInstance instance)
            : base(transactionType, changeAction)
        {
            Instance = instance;
            ECClass = instance?.ClassDefinition;
            InstanceId = instance?.InstanceId;
        }

        public ECInstanceChangeInfo(TransactionType transactionType, ChangeSetElementState changeAction, IECClass ecClass, string instanceId)
            : base(transactionType, changeAction)
        {
            ECClass = ecClass;
            InstanceId = instanceId;
        }

        public IECInstance Instance { get; }
        public IECClass ECClass { get; }
        public string InstanceId { get; }

        public override bool Equals(object obj) => obj is ECInstanceChangeInfo other && other.InstanceId == InstanceId && other.ChangeAction == ChangeAction;
        public override int GetHashCode() => (InstanceId ?? "").GetHashCode() ^ ChangeAction.GetHashCode();
    }
}
