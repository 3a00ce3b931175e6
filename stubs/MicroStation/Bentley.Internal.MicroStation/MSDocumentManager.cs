// Stand-in for Bentley.Internal.MicroStation.MSDocumentManager (MicroStation document management): makes and compares
// document monikers (full paths; compared without case, as Windows file names).
using System;
using System.IO;

namespace Bentley.Internal.MicroStation
{
    public class MSDocumentManager
    {
        static readonly MSDocumentManager s_instance = new MSDocumentManager();

        public static MSDocumentManager GetInstance() => s_instance;

        public MSDocumentMoniker CreateDocumentMoniker(string fileName, string searchPath, string basePath, bool fullPathFirst) =>
            string.IsNullOrEmpty(fileName) ? null : new MSDocumentMoniker(Path.GetFullPath(Path.Combine(basePath ?? "", fileName)));

        /// <summary>The file the user picks in the next file dialog (set by the host; null: the dialog is cancelled).</summary>
        public static string NextDialogFile { get; set; }

        /// <summary>The file dialog: the document the user picked, or null when cancelled.</summary>
        public MSDocument OpenDocumentDialog(MSDocumentOpenDialogParams dialogParams, FileListAttr attributes, MSDocumentOpenMode openMode) => PickFile();

        public MSDocument CreateNewDocumentDialog(MSDocumentOpenDialogParams dialogParams, MSDocumentCreateOptions options) => PickFile();

        static MSDocument PickFile()
        {
            var file = NextDialogFile;
            NextDialogFile = null;
            return file == null ? null : new MSDocument(file);
        }

        public int CompareMonikers(MSDocumentMoniker first, MSDocumentMoniker second) =>
            string.Compare(first?.FullPath, second?.FullPath, StringComparison.OrdinalIgnoreCase);
    }
}
