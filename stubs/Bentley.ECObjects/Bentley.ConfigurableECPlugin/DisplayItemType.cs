// Stand-in for Bentley.ConfigurableECPlugin.DisplayItemType (EC framework): reads the kind of an EC browser display item
// ("ECBrowserSearchRoot_Item", ...) from its extended data.
using System.Collections.Generic;

namespace Bentley.ConfigurableECPlugin
{
    public sealed class DisplayItemType
    {
        /// <summary>The same key NamedValueAccessor&lt;DisplayItemType, string&gt; reads and writes.</summary>
        public const string Key = "Bentley.ConfigurableECPlugin.DisplayItemType";

        public static bool TryGetFrom(IDictionary<string, object> extendedData, out string type)
        {
            type = extendedData != null && extendedData.TryGetValue(Key, out var value) ? value as string : null;
            return type != null;
        }
    }
}
