// Stand-in for Bentley.ECXRelationshipOrderId (native EC-on-DGN library (ECXAttributes), reached from mixed-mode code in namespace Bentley: the order id of a stored relationship).
namespace Bentley
{
    public struct ECXRelationshipOrderId : System.IComparable<ECXRelationshipOrderId>
    {
        public uint Value;

        public ECXRelationshipOrderId(uint value) { Value = value; }

        public static explicit operator ECXRelationshipOrderId(uint value) => new ECXRelationshipOrderId(value);
        public static explicit operator ECXRelationshipOrderId(int value) => new ECXRelationshipOrderId((uint)value);
        public static explicit operator uint(ECXRelationshipOrderId id) => id.Value;

        public int CompareTo(ECXRelationshipOrderId other) => Value.CompareTo(other.Value);
    }
}
