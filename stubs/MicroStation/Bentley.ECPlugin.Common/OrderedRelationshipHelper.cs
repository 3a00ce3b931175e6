// Stand-in for Bentley.ECPlugin.Common.OrderedRelationshipHelper (EC-on-DGN library): keeps the order id of an ordered
// relationship instance at one of its ends, in the instance's extended data.
using Bentley.ECObjects.Instance;

namespace Bentley.ECPlugin.Common
{
    public static class OrderedRelationshipHelper
    {
        public enum OrderEnd
        {
            Source,
            Target,
        }

        /// <summary>The extended data key of the order id at that end.</summary>
        public static string OrderIdKey(OrderEnd end) => "ECPlugin.Common.OrderId." + end;

        public static void SetRelationshipOrderId(IECRelationshipInstance relationship, object orderId, OrderEnd end) =>
            relationship.ExtendedDataValueSetter[OrderIdKey(end)] = orderId;
    }
}
