// Stand-in for Bentley.EC.Persistence.Query.ECInstanceIdExpression (EC framework): the instance has one of the ids.
using System.Linq;
using Bentley.ECObjects.Instance;

namespace Bentley.EC.Persistence.Query
{
    public class ECInstanceIdExpression : WhereCriterion
    {
        readonly string[] instanceIds;

        public ECInstanceIdExpression(string[] instanceIds)
        {
            this.instanceIds = instanceIds;
        }

        public string[] InstanceIdSet => instanceIds;

        public override bool Matches(IECInstance instance) => instanceIds.Contains(instance.InstanceId);
    }
}
