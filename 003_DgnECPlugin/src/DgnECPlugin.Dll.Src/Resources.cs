using System.Globalization;
using System.Resources;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// The plugin's localized strings, read from its embedded string table.
    /// </summary>
    public static class Resources
    {
        static ResourceManager s_resourceManager = new ResourceManager ("Bentley.DGNECPlugin.Resources", typeof (Resources).Assembly);

        public static string GetLocalizedString (LocalizedStrings key)
        {
            return s_resourceManager.GetString (key.ToString (), CultureInfo.CurrentUICulture) ?? key.ToString ();
        }
    }
}
