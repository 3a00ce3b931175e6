// Stand-in for Bentley.ECSystem.Extensibility.ECExtensionAttribute (EC framework): marks a class that the host
// creates on load and registers with the ExtensionDirectory.
using System;

namespace Bentley.ECSystem.Extensibility
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ECExtensionAttribute : Attribute
    {
    }
}
