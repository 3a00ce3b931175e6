// Stand-in for IECPropertyValue.IsReadOnly (EC framework): a value is read-only when its instance is.
namespace Bentley.ECObjects.Instance
{
    public static class ECPropertyValueExtensions
    {
        extension(IECPropertyValue value)
        {
            public bool IsReadOnly => value.Instance != null && value.Instance.IsReadOnly;
        }
    }
}
