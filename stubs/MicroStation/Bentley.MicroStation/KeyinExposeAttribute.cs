// Stand-in for Bentley.MicroStation.KeyinExposeAttribute (MicroStation host): marks a static method the host offers as
// the key-in "ClassName MethodName" (HostStandIn.Session registers it by the attribute's name).
using System;

namespace Bentley.MicroStation
{
    [AttributeUsage(AttributeTargets.Method)]
    public class KeyinExposeAttribute : Attribute
    {
    }
}
