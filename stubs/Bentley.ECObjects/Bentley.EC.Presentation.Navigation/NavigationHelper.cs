// Stand-in for Bentley.EC.Presentation.Navigation.NavigationHelper (EC framework): walks display items of a tree.
using Bentley.EC.AbstractUI;

namespace Bentley.EC.Presentation.Navigation
{
    public static class NavigationHelper
    {
        public static AUIDisplayItem GetParentNode(AUIDisplayItem displayItem) => displayItem?.Parent;
    }
}
