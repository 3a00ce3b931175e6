// Stand-in for Bentley.General.Switchboard.StandardFileLocations (Bentley framework): the standard folders of the
// user. The stand-in's local application-data folder is <LocalApplicationData>/Bentley, and the host may point it
// elsewhere; the folder is created when asked for, as the framework's folders exist.
using System;
using System.IO;

namespace Bentley.General.Switchboard
{
    public static class StandardFileLocations
    {
        static string localUserApplicationDataPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Bentley");

        public static string LocalUserApplicationDataPath
        {
            get { Directory.CreateDirectory(localUserApplicationDataPath); return localUserApplicationDataPath; }
            set { localUserApplicationDataPath = value; }
        }
    }
}
