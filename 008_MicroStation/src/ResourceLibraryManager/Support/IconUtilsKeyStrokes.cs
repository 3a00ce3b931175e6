using System;
using System.Runtime.InteropServices;

namespace Bentley.MicroStation.Templates.Support
{
    // The input manager's key strokes (native): the character the user presses for the entry at the index.
    public partial class IconUtils
    {
        [DllImport ("ustation.dll", EntryPoint = "mdlInputManager_getKeyStroke")]
        private static extern ushort mdlInputManager_getKeyStroke (int index);

        private static Nullable<char> GetInputManagerKeyStroke (int index)
        {
            ushort keyStroke = mdlInputManager_getKeyStroke (index);
            return 0 == keyStroke ? (Nullable<char>)null : (char)keyStroke;
        }
    }
}
