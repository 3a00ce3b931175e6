// Stand-in for Bentley.General.ISummaryInformation (Bentley general library): a file's document summary information
// (the OLE summary properties: title, author, dates ...).
using System;

namespace Bentley.General
{
    public interface ISummaryInformation
    {
        bool Initialized { get; }
        string FileName { get; }
        string Title { get; }
        string Subject { get; }
        string Author { get; }
        string LastAuthor { get; }
        string Keywords { get; }
        string Comments { get; }
        string Category { get; }
        string Company { get; }
        string Manager { get; }
        string AppName { get; }
        string RevNumber { get; }
        DateTime Created { get; }
        DateTime LastPrinted { get; }
        DateTime LastSave { get; }
    }
}
