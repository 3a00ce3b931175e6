using System;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Argument of BMECApi.InstanceDefinedAsClassCallback while base classes are traversed: the class name looked for
    /// and whether it was found.
    /// </summary>
    internal class InstanceDefinedAsClassCallbackArgument
    {
        public string ClassName;
        public bool InstanceDefinedAsClass;

        public InstanceDefinedAsClassCallbackArgument(string className)
        {
            this.ClassName = className;
        }
    }
}
