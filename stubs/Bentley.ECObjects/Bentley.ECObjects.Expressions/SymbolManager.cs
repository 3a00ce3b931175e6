// Stand-in for the EC framework's expression symbol manager: the symbol providers, asked to publish into a context.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Bentley.ECObjects.Expressions
{
    public class SymbolManager : ECSymbolProviderManager
    {
        public List<IECSymbolProvider> Providers { get; } = new List<IECSymbolProvider>();

        public void AddSymbolsProvider(IECSymbolProvider provider) => Providers.Add(provider);

        /// <summary>A context holding what every provider publishes for the object.</summary>
        public ECContext CreateContext(object contextObject, StringCollection requiredSymbolSets)
        {
            var context = new ECContext();
            foreach (var provider in Providers) provider.PublishSymbols(ref context, contextObject, requiredSymbolSets);
            return context;
        }
    }
}
