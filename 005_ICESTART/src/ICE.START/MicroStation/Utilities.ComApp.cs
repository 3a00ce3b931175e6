using System;
using System.Runtime.InteropServices;

namespace Bentley.MicroStation.InteropServices
{
    public partial class Utilities
    {
        // mdlWin32_getInternalData request: the id of MicroStation's main thread
        private const int INTERNALDATA_MainThreadId = 1;

        /// <summary>
        /// Gets MicroStation's COM Application object (null outside MicroStation).
        /// </summary>
        public static unsafe Bentley.Interop.MicroStationDGN.Application ComApp
        {
            get
            {
                if (null == s_pApp && IsMicroStation)
                {
                    void* appObject = null;
                    autoDgnGetApplicationObject(&appObject);
                    if (null != appObject)
                    {
                        s_pApp = (Bentley.Interop.MicroStationDGN.Application)Marshal.GetObjectForIUnknown(new IntPtr(appObject));
                        autoDgnDecrementReferenceCount();
                    }
                }
                return s_pApp;
            }
        }

        /// <summary>
        /// Asks ustation.dll once for MicroStation's main thread; without ustation.dll this is not MicroStation.
        /// </summary>
        private static unsafe void doStaticInitialization()
        {
            if (s_setStatics)
                return;
            s_setStatics = true;
            try
            {
                int threadId = 0;
                mdlWin32_getInternalData(&threadId, sizeof(int), INTERNALDATA_MainThreadId, 0, 0);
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
