using System;

using Bentley.EC.AbstractUI;
using Bentley.EC.Controls;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Session;
using Bentley.MicroStation;

namespace Bentley.ECUISupport
{
    /// <summary>
    /// The ECUISupport application: registers the EC browser extensions of this module, creates the component view
    /// context the display commands act through, and holds the EC session of the application.
    /// </summary>
    [AddIn(MdlTaskID = "ECUISupport")]
    public sealed class ECUISupportAddIn : AddIn
    {
        private static ECSession s_globalECSession;

        private ECUISupportAddIn(IntPtr mdlDesc) : base(mdlDesc)
        {
        }

        /// <summary>
        /// The EC session shared by the application.
        /// </summary>
        public static ECSession GlobalECSession
        {
            get
            {
                if (null == s_globalECSession)
                    s_globalECSession = SessionManager.CreateSession();
                return s_globalECSession;
            }
        }

        /// <summary>
        /// Registers the command manager (it fills the command list the tool bar shows), the tool bars, the command
        /// executor (it hooks the browser events) and the delete-command filter; then creates the component view context.
        /// </summary>
        public override int Run(string[] commandLine)
        {
            ExtensionDirectory.AddSharedImplementation(new MSAUICommandManagerExtension());
            ExtensionDirectory.AddSharedImplementation(new ToolBarProvider());
            ExtensionDirectory.AddSharedImplementation(new DPToolBarProvider());
            ExtensionDirectory.AddSharedImplementation(new CommandExecutor());
            ExtensionDirectory.AddSharedImplementation(new MSAUIDeleteCommandExtension());
            MicrostationCommands.CreateContext();
            return 0;
        }
    }
}
