using System;
using System.IO;
using System.Runtime.InteropServices;

using Bentley.Internal.MicroStation.Interop;

namespace Bentley.ECUISupport
{
    public sealed partial class DisplaySettingsManager
    {
        static unsafe DisplaySettingsManager()
        {
            SETTINGS_FILE_NAME = "ECUISupportDisplaySettings.xml";
            // Kept as an ANSI sbyte* string in unmanaged memory and turned back into a string on
            // each GetSettingsFile call.
            SETTINGS_DIRECTRY_VARIABLE = (sbyte*)(Marshal.StringToHGlobalAnsi("_USTN_USERPREF"));
        }

        /// <summary>
        /// The settings file: in the directory the configuration variable names, else in the user's local application data.
        /// </summary>
        public static unsafe string GetSettingsFile()
        {
            string directory = MdlConfigVar.GetExpandedConfigVar(new string(SETTINGS_DIRECTRY_VARIABLE));
            // When the variable is unset or expands to empty, the file goes under
            // LocalApplicationData instead.
            if (String.IsNullOrEmpty(directory))
                directory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return Path.Combine(directory, SETTINGS_FILE_NAME);
        }
    }
}
