// Stand-in for Bentley.Collections.IExtendedParameters (EC framework): named values passed along with an EC call.
using System.Collections.Generic;

namespace Bentley.Collections
{
    public interface IExtendedParameters : IDictionary<string, object>
    {
        bool TryGetValueAs<T>(string key, out T value);
    }
}
