// Stand-in for the native struct Bentley.Ustn.Native.IViewport (MicroStation native API): a wrapper holding the
// native viewport pointer in its first field.
using System;

namespace Bentley.Ustn.Native
{
    public struct IViewport
    {
        public IntPtr _tag0;
    }
}
