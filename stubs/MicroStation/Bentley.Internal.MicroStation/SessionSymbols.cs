// Stand-in for Bentley.Internal.MicroStation.SessionSymbols (MicroStation host API): facts about the active file.
// The stand-in's file is read-only when the file on disk is; its models follow the file.
namespace Bentley.Internal.MicroStation
{
    public static class SessionSymbols
    {
        public static bool IsReadOnlyFile()
        {
            var path = HostStandIn.Session.ActiveFile.Path;
            return System.IO.File.Exists(path) && new System.IO.FileInfo(path).IsReadOnly;
        }

        public static bool IsActiveModelReadOnly() => IsReadOnlyFile();

        /// <summary>
        /// Always true in this stub, whatever the active file's format; the host reports a V7 DGN
        /// or a DWG file as not V8.
        /// </summary>
        public static bool IsActiveFileV8Dgn() => true;
    }
}
