// Stand-in for the MicroStation host's summary information of a non-DGN file (what it hands the property manager for
// a generic file): the file's name and times from the file system; the OLE summary fields are empty.
using System;
using System.IO;

namespace Bentley.General
{
    public class FileSummaryInformation : ISummaryInformation
    {
        readonly FileInfo file;

        public FileSummaryInformation(string path) { file = new FileInfo(path); }

        public bool Initialized => file.Exists;
        public string FileName => file.FullName;
        public string Title => "";
        public string Subject => "";
        public string Author => "";
        public string LastAuthor => "";
        public string Keywords => "";
        public string Comments => "";
        public string Category => "";
        public string Company => "";
        public string Manager => "";
        public string AppName => "";
        public string RevNumber => "";
        public DateTime Created => file.CreationTime;
        public DateTime LastPrinted => DateTime.MinValue;
        public DateTime LastSave => file.LastWriteTime;
    }
}
