// Stand-in for MicroStation's print surrogates: an object standing for a print definition or print set in the
// property manager, holding named property values (none when it is empty).
using System.Collections.Generic;

namespace Bentley.Internal.MicroStation
{
    public class PrintSurrogate
    {
        public PrintSurrogate(string kind) { Kind = kind; }

        /// <summary>"PrintDefinition" or "PrintSet".</summary>
        public string Kind { get; }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }
}
