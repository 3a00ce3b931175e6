// Stand-in for Bentley.Collections.IReadAndRemoveNamedValues<T> (Bentley collections): named values that can be read
// (as a given type) and removed.
using System.Collections.Generic;

namespace Bentley.Collections
{
    public interface IReadAndRemoveNamedValues<T> : IDictionary<string, T>
    {
        /// <summary>The value of that name when it is of type U.</summary>
        bool TryGetValueAs<U>(string key, out U value);
    }
}
