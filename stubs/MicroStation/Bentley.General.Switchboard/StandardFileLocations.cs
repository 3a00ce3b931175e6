// Stand-in for Bentley.General.Switchboard.StandardFileLocations (Bentley framework): the standard folders of the
// user. The stand-in's local application-data folder is <LocalApplicationData>/Bentley, and the host may point it
// elsewhere.
using System;
using System.IO;

namespace Bentley.General.Switchboard
{
    public static class StandardFileLocations
    {
        public static string LocalUserApplicationDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Bentley");
    }
}
