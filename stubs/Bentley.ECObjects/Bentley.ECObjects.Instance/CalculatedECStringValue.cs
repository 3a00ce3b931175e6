// Stand-in for Bentley.ECObjects.Instance.CalculatedECStringValue (EC framework): the value of a calculated string
// property, with its calculation state.
namespace Bentley.ECObjects.Instance
{
    public class CalculatedECStringValue : ECPropertyValue, IECCalculatedPropertyValue
    {
        public CalculatedECStringValue(StandaloneECInstance instance, Bentley.ECObjects.Schema.IECProperty property)
            : base(instance, property)
        {
        }

        public CalculatedPropertyState State { get; set; }
    }
}
