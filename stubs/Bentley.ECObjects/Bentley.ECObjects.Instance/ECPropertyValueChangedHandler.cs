// Stand-in for Bentley.ECObjects.Instance.ECPropertyValueChangedHandler (EC framework).
namespace Bentley.ECObjects.Instance
{
    public delegate void ECPropertyValueChangedHandler(object sender, ECPropertyValueChangedEventArgs args);
}
