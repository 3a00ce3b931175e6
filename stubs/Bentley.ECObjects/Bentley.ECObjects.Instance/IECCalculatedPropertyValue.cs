// Stand-in for Bentley.ECObjects.Instance.IECCalculatedPropertyValue (EC framework): a property value computed from others.
namespace Bentley.ECObjects.Instance
{
    public interface IECCalculatedPropertyValue : IECPropertyValue
    {
        CalculatedPropertyState State { get; set; }
    }
}
