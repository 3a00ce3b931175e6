// Stand-in for the EC framework's ECClass attribute (Bentley.ECObjects): names the EC class that a .NET class stands for.
using System;

namespace Bentley.ECObjects
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ECClassAttribute : Attribute
    {
        public ECClassAttribute(string name) { Name = name; }

        public string Name { get; }

        public ECClassFlags Flags { get; set; }
    }
}
