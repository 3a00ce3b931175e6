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

        /// <summary>A change to a relationship taken in a direction (the direction is kept).</summary>
        public ECRelationshipChangeInfo(TransactionType transactionType, ChangeSetElementState changeAction, Bentley.DirectedRelationship relationship, string sourceInstanceId, string targetInstanceId)
            : this(transactionType, changeAction, relationship?.RelationshipClass, sourceInstanceId, targetInstanceId)
        {
            Relationship = relationship;
        }

        public Bentley.DirectedRelationship Relationship { get; }
        public IECRelationshipClass RelationshipClass { get; }
        public string SourceInstanceId { get; }
        public string TargetInstanceId { get; }
    }
}
