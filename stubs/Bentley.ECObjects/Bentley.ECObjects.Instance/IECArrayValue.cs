// Stand-in for Bentley.ECObjects.Instance.IECArrayValue (EC framework): the value of an array property, its members.
namespace Bentley.ECObjects.Instance
{
    public interface IECArrayValue : IECPropertyValue
    {
        int Count { get; }
        IECPropertyValue this[int index] { get; }
        void RemoveAt(int index);
    }
}
