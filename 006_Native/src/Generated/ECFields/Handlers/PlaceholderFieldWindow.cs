/*
 * Wraps the host application's main native window as an IWin32Window, so Windows Forms code can
 * use it where an owner window is expected.
 */
using System;
using System.Windows.Forms;

namespace ObneVik
{
  public class ProcessWindow : System.Windows.Forms.IWin32Window
    {
     #region Public Methods

     // Constructor for the NativeWindow helper.
     public ProcessWindow()
       {
       currentProcess = System.Diagnostics.Process.GetCurrentProcess();
       }

     // Property for returning the window handle.
     virtual unsafe public IntPtr Handle
     {
       get 
       {
         // The handle is fetched anew on every access, and the native pointer is wrapped in an
         // IntPtr.
         return new System.IntPtr((void*)Mdl.mdlNativeWindow_getMainHandle(0));
       }
     }

    #endregion Public Methods

    #region Private Fields
    private System.Diagnostics.Process currentProcess;
    #endregion Private Fields
  }
}
