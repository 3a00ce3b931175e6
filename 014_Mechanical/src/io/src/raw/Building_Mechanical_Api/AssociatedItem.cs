using System;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// An item associated with new components (BMECApi.AssociatedItems): the parent instance and the relationship to create.
    /// </summary>
    public class AssociatedItem
    {
        public AssociatedItem(IECInstance parentInstance, IECRelationshipClass relationship)
        {
            ParentInstance = parentInstance;
            Relationship = relationship;
        }

        public IECInstance ParentInstance { get; private set; }
        public IECRelationshipClass Relationship { get; private set; }
    }
}
