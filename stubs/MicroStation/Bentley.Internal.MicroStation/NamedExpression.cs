// Stand-in for Bentley.Internal.MicroStation.NamedExpression (MicroStation host API): an expression kept under a name,
// with the keywords that say where it is offered and the symbol sets it needs.
using System.Collections.Specialized;

namespace Bentley.Internal.MicroStation
{
    public class NamedExpression
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Expression { get; set; }
        public StringCollection Keywords { get; } = new StringCollection();
        public StringCollection RequiredSymbolSets { get; } = new StringCollection();
    }
}
