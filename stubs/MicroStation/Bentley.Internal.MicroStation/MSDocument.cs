// Stand-in for Bentley.Internal.MicroStation.MSDocument (MicroStation document management): a document (file) the
// host has fetched, with the time it was last committed (saved).
using System;

namespace Bentley.Internal.MicroStation
{
    public class MSDocument : IDisposable
    {
        public MSDocument() { }

        public MSDocument(string fileName) { FileName = fileName; }

        public string FileName { get; }

        public string GetFileName() => FileName;

        /// <summary>The last save time of the file, in seconds since 1970 (0 when it does not exist).</summary>
        public int GetCommitTime(int options) =>
            FileName != null && System.IO.File.Exists(FileName)
                ? (int)(System.IO.File.GetLastWriteTimeUtc(FileName) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds : 0;

        public void Dispose() { }
    }
}
