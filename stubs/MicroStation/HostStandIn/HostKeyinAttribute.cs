// Stand-in host: marks a static method (string unparsed) of the host stand-in that joins a host action which no
// key-in of the parts reaches (placing a component, the property pane for the selection, ...). The host registers
// it under the given key-in.
using System;

namespace HostStandIn
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class HostKeyinAttribute : Attribute
    {
        public HostKeyinAttribute(string keyin) { Keyin = keyin; }
        public string Keyin { get; }
    }
}
