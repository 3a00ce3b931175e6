// Stand-in for Bentley.MicroStation.AddInAttribute (MicroStation host): marks an AddIn class with its key-in table
// resource (KeyinTree) and its MDL task id. The host stand-in reads KeyinTree (HostStandIn.Session).
using System;

namespace Bentley.MicroStation
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AddInAttribute : Attribute
    {
        public string KeyinTree { get; set; }
        public string MdlTaskID { get; set; }
    }
}
