// Stand-in for Bentley.ECObjects.Expressions.IECSymbolProvider (EC framework): publishes named symbols into an
// expression context.
using System.Collections.Specialized;
using System.Xml;

namespace Bentley.ECObjects.Expressions
{
    public interface IECSymbolProvider
    {
        string Name { get; }
        void DocumentSymbols(XmlTextWriter writer);
        void PublishSymbols(ref ECContext context, object contextObject, StringCollection requiredSymbolSets);
        void SymbolUsageComplete(StringCollection contextStrings);
    }
}
