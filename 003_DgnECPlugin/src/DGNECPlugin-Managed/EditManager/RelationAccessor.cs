using Bentley;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// One stored relationship path inside a relationship block XAttribute: where it starts in the block's data, its
    /// size, the block that holds it and its order id.
    /// </summary>
    public class RelationAccessor
    {
        uint m_offsetAddress;
        int m_size;
        RelationBlockCache m_ownerBlock;
        ECXRelationshipOrderId m_orderId;

        internal RelationAccessor (uint offsetAddress, int size, RelationBlockCache ownerBlock, ECXRelationshipOrderId orderId)
        {
            m_offsetAddress = offsetAddress;
            m_size = size;
            m_ownerBlock = ownerBlock;
            m_orderId = orderId;
        }

        public uint OffsetAddress { get { return m_offsetAddress; } set { m_offsetAddress = value; } }
        public int Size { get { return m_size; } }
        public ECXRelationshipOrderId OrderId { get { return m_orderId; } }
        internal RelationBlockCache OwnerBlock { get { return m_ownerBlock; } }
    }
}
