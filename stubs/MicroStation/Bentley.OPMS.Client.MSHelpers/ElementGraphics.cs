// Stand-in for Bentley.OPMS.Client.MSHelpers.ElementGraphics (OpenPlant model server helpers): the active model ref as a pointer.
using System;

namespace Bentley.OPMS.Client.MSHelpers
{
    public static unsafe class ElementGraphics
    {
        public static IntPtr ActiveModelPtr => (IntPtr)Mdl.mdlModelRef_getActive();
    }
}
