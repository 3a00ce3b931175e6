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

        public bool Include { get; }
        public List<string> Providers { get; }
    }
}
