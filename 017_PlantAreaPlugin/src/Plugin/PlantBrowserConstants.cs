/*
 * Holds the provider id that the toolbar's command list is created with, plus display names for
 * the toolbar and for the editable and read-only browser tree.
 */
namespace Bentley.Plant.PlantAreaBrowser
{
    public class PlantAreaPluginConstants
    {
        public PlantAreaPluginConstants() { }
        public static string PROVIDER_ID = "PlantAreaNavigationProvider";
        public static string TOOLBAR_DISPLAY_STRING = "Plant Area Tools";

        public static string TreeName = "Plant Area Browser";
        public static string TreeNameReadOnly = "Plant Area Browser [ReadOnly]";
    }
}
