// Stand-in for Bentley.ECObjects.Instance.IECNamedValueContainer (EC framework): property values that can be walked,
// optionally including null ones.
using System.Collections;

namespace Bentley.ECObjects.Instance
{
    public interface IECNamedValueContainer
    {
        IEnumerator GetEnumerator(bool includeNulls);
        /// <summary>The class of the values' container.</summary>
        Bentley.ECObjects.Schema.IECClass ClassDefinition { get; }
    }
}
