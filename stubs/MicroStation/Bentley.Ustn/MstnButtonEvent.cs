// Stand-in for the native struct Bentley.Ustn.MstnButtonEvent (MicroStation native API): a button event of the host's
// tool loop, its design point, its view point (screen pixels), the view it happened in and the qualifier keys held
// (qualifierMask: 1 Shift, 2 Ctrl, 4 Alt).
using System;

namespace Bentley.Ustn
{
    public struct MstnButtonEvent
    {
        public _dPoint3d point;
        public _dPoint3d viewPoint;
        public IntPtr viewport;
        public uint qualifierMask;
    }
}
