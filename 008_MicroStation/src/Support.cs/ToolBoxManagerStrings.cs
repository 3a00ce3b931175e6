using System;
using System.Runtime.InteropServices;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class ToolBoxManager
    {
        /// <summary>
        /// A wide string in native memory for the menu and tool data handed to the host, which keeps it.
        /// </summary>
        public static unsafe char* GetReturnStringPointer(string value)
        {
            return (char*)Marshal.StringToHGlobalUni(value ?? string.Empty).ToPointer();
        }
    }
}
