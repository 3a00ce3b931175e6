// Stand-in for Bentley.ECObjects.UI.PresentationFilterReturnValue (EC framework UI): what a presentation filter says of
// a property.
namespace Bentley.ECObjects.UI
{
    public enum PresentationFilterReturnValue
    {
        NoOpinion = 0,
        ShowProperty = 1,
        ReadOnlyProperty = 2,
        HiddenProperty = 3,
        Hide = HiddenProperty,
    }
}
