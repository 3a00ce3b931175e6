using System;
using Bentley.MicroStation;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// The DGN EC plugin's application: when MicroStation runs it, it hands itself to the persistence provider, which
    /// starts the EventManager (change tracking, file, model and reference events).
    /// </summary>
    [AddIn (MdlTaskID = "DgnECPlugin")]
    public sealed class DgnECPluginAddIn : AddIn
    {
        static DgnECPluginAddIn s_instance;
        readonly IntPtr m_mdlDesc;

        private DgnECPluginAddIn (IntPtr mdlDesc) : base (mdlDesc)
        {
            m_mdlDesc = mdlDesc;
            s_instance = this;
        }

        /// <summary>
        /// The application (null until MicroStation loads it).
        /// </summary>
        public static DgnECPluginAddIn GetInstance ()
        {
            return s_instance;
        }

        /// <summary>
        /// The MDL descriptor MicroStation gave the application (native callbacks are registered under it).
        /// </summary>
        public IntPtr GetMdlDesc ()
        {
            return m_mdlDesc;
        }

        public override int Run (string[] commandLine)
        {
            DgnECPersistenceProvider.SetAddIn (this);
            return 0;
        }
    }
}
