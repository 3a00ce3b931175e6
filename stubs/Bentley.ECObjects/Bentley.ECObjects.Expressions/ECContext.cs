// Stand-in for Bentley.ECObjects.Expressions.ECContext (EC framework): the named symbols an expression can use.
using System.Collections.Generic;

namespace Bentley.ECObjects.Expressions
{
    public class ECContext
    {
        readonly Dictionary<string, object> symbols = new Dictionary<string, object>();

        public ECContext() { }

        /// <summary>A context over the given instances.</summary>
        public ECContext(Bentley.ECObjects.Instance.ECInstanceList instances) { Instances = instances; }

        public Bentley.ECObjects.Instance.ECInstanceList Instances { get; }

        public void AddSymbol(InstanceListSymbol symbol) => symbols[symbol.Name] = symbol;

        /// <summary>The symbol of that name, or null.</summary>
        public object GetSymbol(string name) => symbols.TryGetValue(name, out var symbol) ? symbol : null;

        public IEnumerable<string> SymbolNames => symbols.Keys;
    }
}
