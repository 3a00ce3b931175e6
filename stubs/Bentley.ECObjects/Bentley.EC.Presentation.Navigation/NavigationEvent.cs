// Stand-in for Bentley.EC.Presentation.Navigation.NavigationEvent (EC framework): the application of the navigation events.
namespace Bentley.EC.Presentation.Navigation
{
    public static class NavigationEvent
    {
        public const string APPLICATION = "Bentley.EC.Presentation.Navigation";
    }
}
