// Stand-in for the member IExtendable.ExtendedDataValueSetter (Bentley collections): the writable face of an extendable
// object's extended data (the same named values as ExtendedData). Kept beside ECInstanceExtensions, where the EC code
// that writes an instance's extended data through IExtendable finds it.
using System.Collections.Generic;
using Bentley.Collections;

namespace Bentley.ECObjects.Instance
{
    public static class ExtendableExtensions
    {
        extension(IExtendable extendable)
        {
            public IDictionary<string, object> ExtendedDataValueSetter => extendable.ExtendedData;
        }
    }
}
