using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Bentley.ECUISupport
{
    /// <summary>
    /// A list of element handles (ElemHandle*) that the element locators allocated with Marshal.AllocHGlobal;
    /// disposing the list frees them.
    /// </summary>
    public class DisposableElemHandleCollection : List<IntPtr>, IDisposable
    {
        public void Dispose()
        {
            foreach (IntPtr ptr in this)
            {
                if (IntPtr.Zero != ptr)
                    Marshal.FreeHGlobal(ptr);
            }
            Clear();
        }
    }
}
