// Stand-in for Bentley.MicroStation.InstanceOnLoadAttribute (MicroStation host): marks a class (or a static property)
// the host creates (reads) when it loads the assembly (HostStandIn.Session does so by the attribute's name).
using System;

namespace Bentley.MicroStation
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class InstanceOnLoadAttribute : Attribute
    {
    }
}
