using System;

namespace Bentley.MicroStation.Diagnostics
    {
    public partial class ProcessInformation
        {
        // mdlWin32_getInternalData request: the id of MicroStation's main thread
        private const int INTERNALDATA_MainThreadId = 1;

        /// <summary>
        /// Asks ustation.dll once for MicroStation's main thread; without ustation.dll this is not MicroStation.
        /// </summary>
        private static unsafe void doStaticInitialization ()
            {
            if (s_setStatics)
                return;
            s_setStatics = true;
            try
                {
                int threadId = 0;
                mdlWin32_getInternalData (&threadId, sizeof (int), INTERNALDATA_MainThreadId, 0, 0);
                s_mainMicroStationThread = threadId;
                s_isMicroStation = true;
                }
            catch (DllNotFoundException)
                {
                s_isMicroStation = false;
                }
            }
        }
    }
