using System;
using System.Diagnostics;
using Bentley.UI;
using System.Windows.Forms;

namespace Bentley.MicroStation.InteropServices
{
    /// <summary>
    /// Implements the Win32Window class
    /// </summary>
    public class MicroStationWin32 : IWin32Window
    {
        /// <summary>
        /// This is captured once at construction and reused by every Handle read.
        /// </summary>
        System.Diagnostics.Process currentProcess; 
        /// <summary>
        /// Initializes a new instance of the MicroStationWin32 class.
        /// </summary>
        public MicroStationWin32()
        {
            currentProcess = Process.GetCurrentProcess(); 
        }
        #region IWin32Window Members
        public virtual IntPtr Handle
        {
            get
            {
                // This is IntPtr.Zero when the process has no main window.
                return currentProcess.MainWindowHandle;
            }
        }
        #endregion
    }
}
