using System;
using Bentley.MicroStation;

namespace Bentley.Properties
{
    /// <summary>
    /// The Property Manager application: the add-in the host loads; its key-in table ("PMGR ...") leads to the
    /// PropertyManager key-ins, its message center shows the enablers' errors.
    /// </summary>
    [AddIn(KeyinTree = "Bentley.PropertyManager.Commands.xml", MdlTaskID = "PMGR")]
    public sealed class PropertyManagerApp : AddIn
    {
        private static PropertyManagerApp s_instance;

        private PropertyManagerApp(IntPtr mdlDesc) : base(mdlDesc)
        {
            s_instance = this;
        }

        /// <summary>The loaded add-in.</summary>
        public static PropertyManagerApp Instance
        {
            get { return s_instance; }
        }

        public override int Run(string[] commandLine)
        {
            return 0;
        }
    }
}
