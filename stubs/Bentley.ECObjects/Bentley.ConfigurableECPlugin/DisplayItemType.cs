// Stand-in for Bentley.ConfigurableECPlugin.DisplayItemType (EC framework): reads the kind of an EC browser display item
// ("ECBrowserSearchRoot_Item", ...) from its extended data.
using System.Collections.Generic;

namespace Bentley.ConfigurableECPlugin
{
    public static class DisplayItemType
    {
        public const string Key = "DisplayItemType";

        public static bool TryGetFrom(IDictionary<string, object> extendedData, out string type)
        {
            type = extendedData != null && extendedData.TryGetValue(Key, out var value) ? value as string : null;
            return type != null;
        }
    }
}
