// Stand-in for Bentley.ECObjects.UI.CategoryId (EC framework): names for the property pane's standard categories.
namespace Bentley.ECObjects.UI
{
    public static class CategoryId
    {
        public const ECPropertyPane.PropertyCategory NamedGroups = ECPropertyPane.PropertyCategory.NamedGroup;
    }
}
