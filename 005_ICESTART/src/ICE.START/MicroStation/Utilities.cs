/*
 * Reports whether the add-in runs inside MicroStation and whether the caller is on its main
 * thread, using process facts held in static fields. Both properties call doStaticInitialization
 * before reading those fields.
 */
using System.Runtime.InteropServices;

namespace Bentley.MicroStation.InteropServices
{
    public partial class Utilities
    {
        // MicroStation's Application object from the 'AutomationDGN' assembly.
        private static Bentley.Interop.MicroStationDGN.Application s_pApp;
        private static bool s_isMicroStation;
        private static int s_mainMicroStationThread;
        private static bool s_setStatics;

        [DllImport("ustation.dll", EntryPoint = "mdlWin32_getInternalData", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe void mdlWin32_getInternalData(int* id, int maxBuf, int requestType, int unused1, int unused2);

        [DllImport("AutomationDGN.dll", EntryPoint = "autoDgnGetApplicationObject")]
        private static extern unsafe int autoDgnGetApplicationObject(void** appObject);

        [DllImport("AutomationDGN.dll", EntryPoint = "autoDgnDecrementReferenceCount")]
        private static extern int autoDgnDecrementReferenceCount();

        [DllImport("kernel32", EntryPoint = "GetCurrentThreadId")]
        private static extern int GetCurrentThreadId();

        private Utilities()
        {
        }

        /// <summary>
        /// Gets whether the AddIn is running in MicroStation.
        /// </summary>
        public static bool IsMicroStation
        {
            get
            {
                // Runs before the read so a first caller does not see the field's default of
                // false.
                doStaticInitialization();
                return s_isMicroStation;
            }
        }

        /// <summary>
        /// Gets whether the caller is running in MicroStation's main thread.
        /// </summary>
        public static bool IsMicroStationMainThread
        {
            get
            {
                doStaticInitialization();
                if (IsMicroStation)
                {
                    // Compares Win32 thread ids from kernel32, not managed thread ids, so the
                    // stored id must come from the same source.
                    return GetCurrentThreadId() == s_mainMicroStationThread;
                }
                // Outside MicroStation no thread counts as its main thread, so this returns false.
                return false;
            }
        }
    }
}
