using System;

namespace Bentley.MicroStation.Templates.Support
{
    // The input manager's key strokes (the host's): the character the user presses for the entry at the index.
    public partial class IconUtils
    {
        private static ushort mdlInputManager_getKeyStroke (int index)
        {
            return Mdl.mdlInputManager_getKeyStroke (index);
        }

        private static Nullable<char> GetInputManagerKeyStroke (int index)
        {
            ushort keyStroke = mdlInputManager_getKeyStroke (index);
            return 0 == keyStroke ? (Nullable<char>)null : (char)keyStroke;
        }
    }
}
