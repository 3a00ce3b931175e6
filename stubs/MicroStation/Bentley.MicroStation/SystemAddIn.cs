// Stand-in for Bentley.MicroStation.SystemAddIn (MicroStation host): the add-in that stands for MicroStation itself;
// host dialogs are attached to it.
using System;

namespace Bentley.MicroStation
{
    public sealed class SystemAddIn : AddIn
    {
        static SystemAddIn s_instance;

        SystemAddIn() : base(IntPtr.Zero) { }

        public static SystemAddIn Instance => s_instance ?? (s_instance = new SystemAddIn());

        public override int Run(string[] commandLine) => 0;
    }
}
