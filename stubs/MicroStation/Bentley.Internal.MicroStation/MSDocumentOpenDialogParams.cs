// Stand-in for Bentley.Internal.MicroStation.MSDocumentOpenDialogParams (MicroStation document management): what a
// file dialog shows.
namespace Bentley.Internal.MicroStation
{
    public class MSDocumentOpenDialogParams : System.IDisposable
    {
        public void Dispose() { }

        public string DialogTitle, FilterInfo, DefaultFilter, SuggestedFileName;
        public int DefFileId;
        public FileListAttr OpenCreate;
        public bool PreIncludeCADFileOpenFilters, PostIncludeCADFileOpenFilters;

        public void SetDialogTitle(string title) => DialogTitle = title;
        public void SetFilterInfoString(string filter) => FilterInfo = filter;
        public void SetDefaultFilter(string filter) => DefaultFilter = filter;
        public void SetSuggestedFileName(string fileName) => SuggestedFileName = fileName;
        public void SetDefFileId(int id) => DefFileId = id;
        public void SetOpenCreate(FileListAttr attributes) => OpenCreate = attributes;
        public void SetPreIncludeCADFileOpenFilters(bool include) => PreIncludeCADFileOpenFilters = include;
        public void SetPostIncludeCADFileOpenFilters(bool include) => PostIncludeCADFileOpenFilters = include;
    }
}
