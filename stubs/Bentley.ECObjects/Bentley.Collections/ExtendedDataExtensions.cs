// Stand-in for Bentley.Collections' typed reads of extended data (EC framework): a named value of a dictionary, if it
// is of the asked type.
using System.Collections.Generic;

namespace Bentley.Collections
{
    public static class ExtendedDataExtensions
    {
        /// <summary>Sets the named value (adding or replacing it).</summary>
        public static void Set(this IDictionary<string, object> data, string key, object value) => data[key] = value;

        public static bool TryGetValueAs<T>(this IDictionary<string, object> data, string key, out T value)
        {
            if (data != null && data.TryGetValue(key, out var found) && found is T typed)
            {
                value = typed;
                return true;
            }
            value = default(T);
            return false;
        }

        /// <summary>Stores the value under its type's name (as NamedValueAccessor&lt;T, T&gt; does).</summary>
        public static void Set<T>(this IExtendedParameters parameters, T value) => NamedValueAccessor<T, T>.SetIn(parameters, value);

        public static void SetIn<T>(this IExtendedParameters parameters, T value) => NamedValueAccessor<T, T>.SetIn(parameters, value);
    }
}
