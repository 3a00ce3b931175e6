// Stand-in for IECPropertyValue.IsReadOnly (EC framework): a value is read-only when its instance is (a lightweight
// value asks its own rules).
namespace Bentley.ECObjects.Instance
{
    public static class ECPropertyValueExtensions
    {
        extension(IECPropertyValue value)
        {
            public bool IsReadOnly => (value as Bentley.ECObjects.Lightweight.LightweightPropertyValue)?.IsReadOnly
                ?? (value.Instance != null && value.Instance.IsReadOnly);
        }
    }
}
