// Stand-in for Bentley.Collections.ExtendedParameters (EC framework): a dictionary of named values.
using System.Collections.Generic;

namespace Bentley.Collections
{
    public class ExtendedParameters : Dictionary<string, object>, IExtendedParameters, IAddAndSetNamedValues<object>, IReadAndRemoveNamedValues<object>
    {
        public static IExtendedParameters Create() => new ExtendedParameters();

        public static IExtendedParameters Create(string key, object value) => new ExtendedParameters { { key, value } };

        /// <summary>A copy of the parameters (empty when null).</summary>
        public static IExtendedParameters Create(IDictionary<string, object> source)
        {
            var copy = new ExtendedParameters();
            if (source != null) foreach (var pair in source) copy[pair.Key] = pair.Value;
            return copy;
        }

        public bool TryGetValueAs<T>(string key, out T value)
        {
            if (TryGetValue(key, out var found) && found is T typed)
            {
                value = typed;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
