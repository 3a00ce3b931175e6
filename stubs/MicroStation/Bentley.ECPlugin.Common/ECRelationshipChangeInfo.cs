// Stand-in for Bentley.ECPlugin.Common.ECRelationshipChangeInfo (EC plugin common library: change records of an EC
// repository): a change to a relationship between a source and a target instance.
using Bentley.EC.Persistence;
using Bentley.ECObjects.Schema;
using Bentley.Ustn.Element;

namespace Bentley.ECPlugin.Common
{
    public class ECRelationshipChangeInfo : ChangeInfo
    {
        public ECRelationshipChangeInfo(TransactionType transactionType, ChangeSetElementState changeAction, IECRelationshipClass relationshipClass, string sourceInstanceId, string targetInstanceId)
            : base(transactionType, changeAction)
        {
            RelationshipClass = relationshipClass;
            SourceInstanceId = sourceInstanceId;
            TargetInstanceId = targetInstanceId;
        }

        public IECRelationshipClass RelationshipClass { get; }
        public string SourceInstanceId { get; }
        public string TargetInstanceId { get; }
    }
}
