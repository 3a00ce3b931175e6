using System.Runtime.InteropServices;

namespace Bentley.MicroStation.Diagnostics
    {
    /// <summary>
    /// Class to determine information about the current process.
    /// </summary>
    public partial class ProcessInformation
        {
        /// <summary>
        /// Private constructor.
        /// </summary>
        private ProcessInformation ()
            {
            // No-op
            }

        /// <summary>
        /// Native call to mdlWin32_getInternalData
        /// </summary>
        [DllImport ("ustation.dll", EntryPoint = "mdlWin32_getInternalData", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe void mdlWin32_getInternalData (int* id, int maxBuf, int requestType, int unused1, int unused2);

        /// <summary>
        /// GetCurrentThreadId in kernel32.dll
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetCurrentThreadId();

        /// <summary>
        /// Determines if we are currently a MicroStation process.
        /// </summary>
        /// <value>True if running inside MicroStation.</value>
        public static bool IsMicroStation
            {
            get
                {
                // The static constructor also calls this, so calling it again on every read must
                // be harmless.
                doStaticInitialization ();
                return s_isMicroStation;
                }
            }   // IsMicroStation

        /// <summary>
        /// True if we are in the main MicroStation thread.
        /// </summary>
        /// <value>
        /// True if this is the main MicroStation thread. 
        /// </value>
        public static bool IsMicroStationMainThread
            {
            get
                {
                // Outside MicroStation there is no main thread to compare against, so this is
                // always false.
                if (IsMicroStation)
                    {
                    // GetCurrentThreadId returns the native Win32 thread id, not the managed
                    // thread id, so s_mainMicroStationThread must hold a native id for this
                    // comparison to match.
                    int current = GetCurrentThreadId ();
                    return (current == s_mainMicroStationThread) ? true : false;
                    }
                return false;
                }
            }   // IsMicroStationMainThread

        /// <summary>
        /// These are filled in by doStaticInitialization and read by the properties above.
        /// </summary>
        private static bool s_isMicroStation;
        private static int s_mainMicroStationThread;
        private static bool s_setStatics;

        /// <summary>
        /// Static initialization.
        /// </summary>
        static ProcessInformation ()
            {
            doStaticInitialization ();
            }   // static

        }   // class ProcessInformation
    }   // namespace
