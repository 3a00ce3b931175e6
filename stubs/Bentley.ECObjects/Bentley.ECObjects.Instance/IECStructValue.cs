// Stand-in for Bentley.ECObjects.Instance.IECStructValue (EC framework): the value of a struct property: a property
// value that holds the values of the struct's members.
namespace Bentley.ECObjects.Instance
{
    public interface IECStructValue : IECPropertyValue, IECValueContainer
    {
    }
}
