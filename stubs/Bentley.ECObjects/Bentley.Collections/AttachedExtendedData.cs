// Stand-in for the extended data that EC framework objects carry (instances, connections): for an object that holds
// none of its own, the extended parameters are kept beside it, for as long as it lives.
using System.Runtime.CompilerServices;

namespace Bentley.Collections
{
    public static class AttachedExtendedData
    {
        static readonly ConditionalWeakTable<object, ExtendedParameters> table = new ConditionalWeakTable<object, ExtendedParameters>();

        /// <summary>The extended data of the object: a connection's own, else the data kept beside the object.</summary>
        public static System.Collections.Generic.IDictionary<string, object> Of(object owner)
        {
            if (owner is IExtendedParameters parameters) return parameters;
            if (owner is System.Collections.Generic.IDictionary<string, object> data) return data; // an item's own extended data
            if (owner is Bentley.ECSystem.Repository.RepositoryConnection connection) return connection.ExtendedDataValueSetter;
            return table.GetValue(owner, o => new ExtendedParameters());
        }
    }
}
