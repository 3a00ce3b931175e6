using System;
using System.Collections.Generic;

namespace Bentley.MicroStation.Templates.Support
{
    // The customize data fragments: an element holds the fragment of a data-tree node when it is the node's element
    // (its "ecx:major"/"ecx:minor" name the tree's handler); the fragment's text is the node's name.
    public partial class FragmentAttributes
    {
        private static bool HandlerInitialized;

        public static void InitializeHandler()
        {
            HandlerInitialized = true;
        }

        /// <summary>0 when the element holds the handler's fragment (its text in result), else 1.</summary>
        public static unsafe int Extract(ref string result, int fragmentId, int offset, int length, ushort handlerIdMajor, ushort handlerIdMinor, IntPtr elemRefPtr)
        {
            IDictionary<string, string> values = Mdl.elementRef_getProperties((Bentley.IElementRef*)elemRefPtr.ToPointer());
            if (null == values ||
                !values.TryGetValue("ecx:major", out string major) || major != handlerIdMajor.ToString() ||
                !values.TryGetValue("ecx:minor", out string minor) || minor != handlerIdMinor.ToString())
                return 1;
            values.TryGetValue("ecx:name", out result);
            return 0;
        }
    }
}
