// Stand-in for Bentley.ECObjects.Instance.IECRelationshipInstanceCollection (EC framework): the relationship
// instances an instance takes part in.
using System.Collections.Generic;

namespace Bentley.ECObjects.Instance
{
    public interface IECRelationshipInstanceCollection : IList<IECRelationshipInstance>
    {
    }
}
