/*
 * Gives the module one shared logger, created on first use.
 */
using Bentley.Logging;

namespace Bentley.ECUISupport
{
    /// <summary>
    /// The logger of the ECUISupport module.
    /// </summary>
    public sealed class ECUISupportLogger
    {
        private static ILogger s_log;

        private ECUISupportLogger()
        {
        }

        public static ILogger Log
        {
            get
            {
                // Created on the first read of Log and returned unchanged on every later read.
                if (null == s_log)
                    s_log = LoggerManager.CreateLogger("Bentley.ECUISupport");
                return s_log;
            }
        }
    }
}
