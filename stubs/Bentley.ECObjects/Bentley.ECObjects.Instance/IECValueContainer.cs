// Stand-in for Bentley.ECObjects.Instance.IECValueContainer (EC framework): something holding EC property values.
using System.Collections.Generic;

namespace Bentley.ECObjects.Instance
{
    public interface IECValueContainer : IEnumerable<IECPropertyValue>
    {
        /// <summary>The value of that property (access string), or null when there is no such property.</summary>
        IECPropertyValue this[string accessString] { get; }
        IECPropertyValue GetPropertyValue(string accessString);
    }
}
