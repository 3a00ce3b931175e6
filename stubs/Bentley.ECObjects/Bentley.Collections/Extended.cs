// Stand-in for Bentley.Collections.Extended (EC framework): typed reads of extended parameters with a default.
namespace Bentley.Collections
{
    public static class Extended
    {
        /// <summary>The value under the key; the default when the parameters are null or hold none of that type.</summary>
        public static T Get<T>(IExtendedParameters parameters, string key, T defaultValue) =>
            parameters != null && parameters.TryGetValueAs(key, out T value) ? value : defaultValue;
    }
}
