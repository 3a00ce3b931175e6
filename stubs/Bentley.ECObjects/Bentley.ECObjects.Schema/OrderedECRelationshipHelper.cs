// Stand-in for Bentley.ECObjects.Schema.OrderedECRelationshipHelper (EC framework): keeps the order id of an ordered
// relationship instance at one of its ends, in the instance's extended data.
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Schema
{
    public static class OrderedECRelationshipHelper
    {
        public enum OrderEnd
        {
            Source,
            Target,
        }

        /// <summary>The extended data key of the order id at that end.</summary>
        static string OrderIdKey(OrderEnd end) => "ECObjects.OrderId." + end;

        public static void SetRelationshipOrderId(IECRelationshipInstance relationship, object orderId, OrderEnd end) =>
            relationship.ExtendedDataValueSetter[OrderIdKey(end)] = orderId;
    }
}
