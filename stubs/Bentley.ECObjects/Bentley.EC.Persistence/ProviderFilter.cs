// Stand-in for Bentley.EC.Persistence.ProviderFilter (EC framework): restricts a call to (or away from) the named
// persistence providers.
using System.Collections.Generic;

namespace Bentley.EC.Persistence
{
    public class ProviderFilter
    {
        public ProviderFilter(bool include, List<string> providers)
        {
            Include = include;
            Providers = providers;
        }

        public ProviderFilter(bool include, string[] providers) : this(include, new List<string>(providers)) { }

        public bool Include { get; }
        public List<string> Providers { get; }

        /// <summary>Puts the filter in the extended parameters of a request.</summary>
        public static void SetIn(Bentley.Collections.IExtendedParameters parameters, ProviderFilter filter) =>
            Bentley.Collections.NamedValueAccessor<ProviderFilter, ProviderFilter>.SetIn(parameters, filter);
    }
}
